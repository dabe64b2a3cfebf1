using System;
using System.Collections.Generic;

namespace TALLENEX.Shared.StruCad.Interfaces
{
    /// <summary>
    /// Interface that defines a Lookup.
    /// </summary>
    public interface ILookup
    {
        /// <summary>
        /// Gets the lookup lookup values.
        /// </summary>
        /// <value>
        /// The lookup values.
        /// </value>
        List<ILookupValue> LookupValues { get; }

        /// <summary>
        /// Gets or sets the lookup identifier.
        /// </summary>
        /// <value>
        /// The lookup identifier.
        /// </value>
        int LookupID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the created by.
        /// </summary>
        /// <value>
        /// The name of the created by.
        /// </value>
        string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>
        /// The created on.
        /// </value>
        DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the name of the updated by.
        /// </summary>
        /// <value>
        /// The name of the updated by.
        /// </value>
        string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>
        /// The updated on.
        /// </value>
        DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        int Version { get; set; }

        /// <summary>
        /// Gets or sets the system.
        /// </summary>
        /// <value>
        /// The system.
        /// </value>
        int System { get; set; }
    }
}
