using TALLENEX.Shared.StruCad.Interfaces;

namespace TALLENEX.Shared.StruCad.DataContainers
{
    /// <summary>
    /// An option of the application as held in memory, one row of the options grid.
    /// </summary>
    public class Option : IOption
    {
        public string SecondaryControlContainer { get; set; }
        public string Label { get; set; }
        public string HelpTip { get; set; }

        /// <summary>
        /// The empty margin column left of the label.
        /// </summary>
        public string LeftMargin
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The empty margin column right of the value.
        /// </summary>
        public string RightMargin
        {
            get { return string.Empty; }
        }

        public int SystemOptionID { get; set; }
        public int SystemModuleID { get; set; }
        public string LabelKey { get; set; }
        public short DataType { get; set; }
        public string Value { get; set; }
        public short ControlType { get; set; }
        public byte System { get; set; }
        public int SystemOptionGroupID { get; set; }
        public int Edition { get; set; }
        public string DefaultValue { get; set; }
        public string LookupName { get; set; }
        public int? LookupType { get; set; }
        public int? SortOrder { get; set; }
        public string HelpKey { get; set; }
        public short SecondaryControlType { get; set; }
        public int? Indent { get; set; }
        public string Font { get; set; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
    }
}
