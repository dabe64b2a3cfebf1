using System.Collections.Generic;

namespace TALLENEX.Shared.StruCad.Interfaces
{
    /// <summary>
    /// Represents a group of options.
    /// </summary>
    public interface IOptionGroup
    {
        /// <summary>
        /// Gets the i options.
        /// </summary>
        /// <value>
        /// The i options.
        /// </value>
        IList<IOption> IOptions { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the system option group identifier.
        /// </summary>
        /// <value>
        /// The system option group identifier.
        /// </value>
        int SystemOptionGroupID { get; set; }

        /// <summary>
        /// Gets or sets the name key.
        /// </summary>
        /// <value>
        /// The name key.
        /// </value>
        string NameKey { get; set; }

        /// <summary>
        /// Gets or sets the description key.
        /// </summary>
        /// <value>
        /// The description key.
        /// </value>
        string DescriptionKey { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        int SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the system.
        /// </summary>
        /// <value>
        /// The system.
        /// </value>
        byte System { get; set; }

        /// <summary>
        /// Gets or sets the icon key for the left menu
        /// </summary>
        /// <value>
        /// The icon key.
        /// </value>
        string IconKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IOptionGroup" /> is show.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show; otherwise, <c>false</c>.
        /// </value>
        bool Show { get; set; }
    }
}
