namespace TALLENEX.Shared.StruCad.Interfaces
{ 
    /// <summary>
    /// Interface that defines a Lookup value.
    /// </summary>
    public interface ILookupValue
    {
        /// <summary>
        /// Gets or sets the lookup value identifier.
        /// </summary>
        /// <value>
        /// The lookup value identifier.
        /// </value>
        int LookupValueID { get; set; }

        /// <summary>
        /// Gets or sets the lookup value key.
        /// </summary>
        /// <value>
        /// The lookup value key.
        /// </value>
        int? LookupValueKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [lookup value key specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [lookup value key specified]; otherwise, <c>false</c>.
        /// </value>
        bool LookupValueKeySpecified { get; set; }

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
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [description specified].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [description specified]; otherwise, <c>false</c>.
        /// </value>
        bool DescriptionSpecified { get; set; }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        byte Default { get; set; }

        /// <summary>
        /// Gets or sets the system.
        /// </summary>
        /// <value>
        /// The system.
        /// </value>
        byte System { get; set; }
    }
}
