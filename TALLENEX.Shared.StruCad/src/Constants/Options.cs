namespace TALLENEX.Shared.StruCad.Constants
{
    /// <summary>
    /// Columns of the options grid. A column key is the name of the option property bound to it.
    /// </summary>
    public static class OptionColumns
    {
        public const string LeftMarginColumnKey = "LeftMargin";
        public const string LabelColumnKey = "Label";
        public const string ValueColumnKey = "Value";
        public const string SecondaryControlContainerColumnKey = "SecondaryControlContainer";
        public const string RightMarginColumnKey = "RightMargin";
        public const string HelpTipColumnKey = "HelpTip";
        public const string FontColumnKey = "Font";
        public const string LookupNameColumnKey = "LookupName";

        public const int LeftMarginColumnPosition = 0;
        public const int LabelColumnPosition = 1;
        public const int ValueColumnPosition = 2;
        public const int SecondaryControlContainerColumnPosition = 3;
        public const int RightMarginColumnPosition = 4;

        public const int MarginWidth = 10;
        public const int LabelColumnWidth = 250;
        public const int SecondaryControlContainerColumnWidth = 30;
    }

    /// <summary>
    /// Columns of a lookup drop down. A column key is the name of the lookup value property bound
    /// to it.
    /// </summary>
    public static class LookupValueColumns
    {
        public const string LookupValueColumnKey = "LookupValueKey";
        public const string NameColumnKey = "Name";
        public const string DescriptionColumnKey = "Description";
    }

    /// <summary>
    /// The editor an option is shown with, stored in its ControlType.
    /// </summary>
    public enum ControlTypes
    {
        ReadOnly,
        ValueList,
        ComboBox
    }

    public enum SystemOptionGroupIdentifiers
    {
        General
    }

    /// <summary>
    /// Identifies an option by its SystemOptionID.
    /// </summary>
    public enum SystemOptionIdentifiers
    {
    }
}
