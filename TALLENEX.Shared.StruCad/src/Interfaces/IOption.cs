namespace TALLENEX.Shared.StruCad.Interfaces
{
    /// <summary>
    /// Represents an option of the application.
    /// </summary>
    public interface IOption
    {
        /// <summary>
        /// Gets or sets the secondary control container.
        /// </summary>
        /// <value>
        /// The secondary control container.
        /// </value>
        string SecondaryControlContainer { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; set; }

        /// <summary>
        /// Gets or sets the help tip.
        /// </summary>
        /// <value>
        /// The help tip.
        /// </value>
        string HelpTip { get; set; }

        /// <summary>
        /// Gets the left margin.
        /// </summary>
        /// <value>
        /// The left margin.
        /// </value>
        string LeftMargin { get; }

        /// <summary>
        /// Gets the right margin.
        /// </summary>
        /// <value>
        /// The right margin.
        /// </value>
        string RightMargin { get; }

        /// <summary>
        /// Gets or sets the system option identifier.
        /// </summary>
        /// <value>
        /// The system option identifier.
        /// </value>
        int SystemOptionID { get; set; }

        /// <summary>
        /// Gets or sets the system module identifier.
        /// </summary>
        /// <value>
        /// The system module identifier.
        /// </value>
        int SystemModuleID { get; set; }

        /// <summary>
        /// Gets or sets the label key.
        /// </summary>
        /// <value>
        /// The label key.
        /// </value>
        string LabelKey { get; set; }

        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        short DataType { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        string Value { get; set; }

        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        /// <value>
        /// The type of the control.
        /// </value>
        short ControlType { get; set; }

        /// <summary>
        /// Gets or sets the system.
        /// </summary>
        /// <value>
        /// The system.
        /// </value>
        byte System { get; set; }

        /// <summary>
        /// Gets or sets the system option group identifier.
        /// </summary>
        /// <value>
        /// The system option group identifier.
        /// </value>
        int SystemOptionGroupID { get; set; }

        /// <summary>
        /// Gets or sets the edition.
        /// </summary>
        /// <value>
        /// The edition.
        /// </value>
        int Edition { get; set; }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        string DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the name of the lookup.
        /// </summary>
        /// <value>
        /// The name of the lookup.
        /// </value>
        string LookupName { get; set; }

        /// <summary>
        /// Gets or sets the type of the lookup.
        /// </summary>
        /// <value>
        /// The type of the lookup.
        /// </value>
        int? LookupType { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        int? SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the help key.
        /// </summary>
        /// <value>
        /// The help key.
        /// </value>
        string HelpKey { get; set; }

        /// <summary>
        /// Gets or sets the type of the secondary control.
        /// </summary>
        /// <value>
        /// The type of the secondary control.
        /// </value>
        short SecondaryControlType { get; set; }

        /// <summary>
        /// Gets or sets the indent.
        /// </summary>
        /// <value>
        /// The indent.
        /// </value>
        int? Indent { get; set; }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <value>
        /// The font.
        /// </value>
        string Font { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IOption"/> is hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if hidden; otherwise, <c>false</c>.
        /// </value>
        bool Hidden { get; set; }
    }
}
