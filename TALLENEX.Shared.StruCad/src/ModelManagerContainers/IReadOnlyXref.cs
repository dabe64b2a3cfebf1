using System;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents an external reference used in a model. 
    /// </summary>
    public interface IReadOnlyXref
    {
        /// <summary>
        /// Unsaved records have an ID of 0.
        /// </summary>
        int UniqueRecordID { get; }

        /// <summary>
        /// The XRef model file name ( without .model ) .
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The XRef relative path.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Position relative to the WC
        /// </summary>
        double[] InsertionPoint { get; }

        /// <summary>
        /// Scaling factors for each axis
        /// </summary>
        double[] Scaling { get; }

        /// <summary>
        /// Rotation of the XRef
        /// </summary>
        double Rotation { get; }

        /// <summary>
        /// Determines whether the specified <see cref="IReadOnlyXref" /> is equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        bool IsEqual(IReadOnlyXref other);

        /// <summary>
        /// Gets a value indicating whether this <see cref="IReadOnlyXref" /> is deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if deleted; otherwise, <c>false</c>.
        /// </value>
        bool Deleted { get; }

        /// <summary>
        /// The database identifier.
        /// </summary>
        /// <value>
        /// The database identifier.
        /// </value>
        int DatabaseID { get; set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is new.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is new; otherwise, <c>false</c>.
        /// </value>
        bool IsNew { get; }
    }
}
