using System.IO;
using System.IO.Compression;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// A model file kept in the database: its contents held deflate-compressed.
    /// </summary>
    public class ModelFile : IReadOnlyModelFile
    {
        /// <summary>
        /// The kinds of file a model keeps in the database.
        /// </summary>
        public enum FileClass
        {
            UserCatalogue,
            ModelParameters
        }

        public string Filename { get; set; }
        public int Version { get; set; }
        public int Hash { get; set; }
        public bool Deleted { get; set; }
        public bool Uncontrolled { get; set; }
        public byte[] CompressedData { get; set; }
        public int UncompressedSize { get; set; }
        public int UniqueRecordID { get; set; }
        public int DatabaseID { get; set; }
        public FileDescriptor Descriptor { get; set; }
        public FileClass FileType { get; set; }

        /// <summary>
        /// A file that has no database identifier yet has not been saved.
        /// </summary>
        public bool IsNew
        {
            get { return DatabaseID == 0; }
        }

        public bool IsEqual(byte[] compressedData, int uncompressedSize)
        {
            if (uncompressedSize != UncompressedSize)
            {
                return false;
            }
            if (compressedData == null || CompressedData == null)
            {
                return compressedData == CompressedData;
            }
            if (compressedData.Length != CompressedData.Length)
            {
                return false;
            }

            for (int i = 0; i < compressedData.Length; i++)
            {
                if (compressedData[i] != CompressedData[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inflates the compressed data; a file with no data gives no bytes.
        /// </summary>
        public byte[] GetUncompressedData()
        {
            if (CompressedData == null)
            {
                return new byte[0];
            }

            using (MemoryStream output = new MemoryStream(UncompressedSize))
            {
                using (DeflateStream inflate = new DeflateStream(new MemoryStream(CompressedData), CompressionMode.Decompress))
                {
                    inflate.CopyTo(output);
                }
                return output.ToArray();
            }
        }

        public void WriteLocalFile(string fullFilePath)
        {
            File.WriteAllBytes(fullFilePath, GetUncompressedData());
        }
    }

    /// <summary>
    /// Describes a file stored with a model; it travels with the file from one copy to the next.
    /// </summary>
    public class FileDescriptor
    {
    }

    /// <summary>
    /// The model that an entity belongs to.
    /// </summary>
    public class ModelData
    {
    }
}
