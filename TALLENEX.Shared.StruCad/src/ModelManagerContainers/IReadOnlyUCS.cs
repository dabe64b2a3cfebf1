using System;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a UCS.
    /// </summary>
    public interface IReadOnlyUCS
    {
        /// <summary>
        /// The version number starts at 1 and is incremented each time this record is saved.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// The name of the UCS.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The origin of the UCS.
        /// </summary>
        double[] Origin { get; }

        /// <summary>
        /// The x-axis direction.
        /// </summary>
        double[] XAxis { get; }

        /// <summary>
        /// The y axis direction.
        /// </summary>
        double[] YAxis { get; }

        /// <summary>
        /// A unique number to identify unsaved records in memory.
        /// </summary>
        int UniqueRecordID { get; }

        /// <summary>
        /// Flag to indicate if the object is deleted.
        /// </summary>
        bool Deleted { get; }

        /// <summary>
        /// Determines whether the specified <see cref="IReadOnlyUCS" /> is equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        bool IsEqual(IReadOnlyUCS other);

        /// <summary>
        /// A number to identify unsaved records in the database.
        /// </summary>
        int DatabaseID { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IReadOnlyUCS" /> is new.
        /// </summary>
        /// <value>
        ///   <c>true</c> if new; otherwise, <c>false</c>.
        /// </value>
        bool IsNew { get; }
    }
}
