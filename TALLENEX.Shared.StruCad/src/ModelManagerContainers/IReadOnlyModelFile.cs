using System;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a model saved to the database.
    /// </summary>
    public interface IReadOnlyModelFile
    {
        /// <summary>
        /// The model file name.
        /// </summary>
        string Filename { get; }

        /// <summary>
        /// The model file revision number.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// A number that doesn't need to match on different machines eg, used to compare 2 models or the model and the version in the database.
        /// </summary>
        int Hash { get; }

        /// <summary>
        /// Flag has no meaning, version number is used to determine deletions.
        /// </summary>
        bool Deleted { get; }

        /// <summary>
        /// Flag to determine if a model is uncontrolled.
        /// </summary>
        bool Uncontrolled { get; }

        /// <summary>
        /// The compressed data.
        /// </summary>
        byte[] CompressedData { get; }

        /// <summary>
        /// The uncompressed data size in bytes.
        /// </summary>
        int UncompressedSize { get; }

        /// <summary>
        /// A memory identification number.
        /// </summary>
        int UniqueRecordID { get; }

        /// <summary>
        /// The database identifier. Unlike most members of this contract it has a setter, so it can
        /// be assigned through this otherwise read-only view.
        /// </summary>
        int DatabaseID { get; set; }

        /// <summary>
        /// The descriptor of the stored file. It is also settable through this read-only view.
        /// </summary>
        FileDescriptor Descriptor { get; set; }

        /// <summary>
        /// The class of the stored file, taken from the ModelFile.FileClass values.
        /// </summary>
        ModelFile.FileClass FileType { get; }

        /// <summary>
        /// Gets a value indicating whether this file is new. Elsewhere in these contracts the same
        /// flag marks records not yet saved to the database.
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// Determines whether the specified compressed data and size are equal.
        /// </summary>
        /// <param name="compressedData">The compressed data.</param>
        /// <param name="uncompressedSize">Size of the uncompressed.</param>
        /// <returns></returns>
        bool IsEqual(byte[] compressedData, int uncompressedSize);

        /// <summary>
        /// Gets the uncompressed data.
        /// </summary>
        /// <returns></returns>
        byte[] GetUncompressedData();

        /// <summary>
        /// Writes the local file.
        /// </summary>
        /// <param name="fullFilePath">The full file path.</param>
        void WriteLocalFile(string fullFilePath);
    }
}
