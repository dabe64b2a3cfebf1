/*
 * Adds the weld and layout marking options to the user settings class as more user-scoped,
 * enum-valued properties. Because they belong to the same partial class, they sit in its
 * Properties collection and the Save override covers them.
 */
namespace TALLENEX.Applications.StruWalker.Core.Properties
{
    /// <summary>
    /// The weld and layout marking settings that MarkingProperties reads and the options form sets.
    /// </summary>
    public sealed partial class StruWalkerSettings
    {
        /// <summary>
        /// Each default text here is turned into the enum by member name, so renaming a member that
        /// the text names makes the default unreadable.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SI")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum WeldScribeMarkBlock
        {
            // The string key has to match the property name exactly; a key with no matching
            // setting property throws SettingsPropertyNotFoundException.
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum)(this["WeldScribeMarkBlock"])); }
            set { this["WeldScribeMarkBlock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SI")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum WeldTextMarkBlock
        {
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum)(this["WeldTextMarkBlock"])); }
            set { this["WeldTextMarkBlock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SI")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum LayoutScribeMarkBlock
        {
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvScribeBlockEnum)(this["LayoutScribeMarkBlock"])); }
            set { this["LayoutScribeMarkBlock"] = value; }
        }

        /// <summary>
        /// Unlike the three block settings above, this one uses DstvTextBlockEnum, so its default
        /// text must name a member of that enum.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SI")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvTextBlockEnum LayoutTextMarkBlock
        {
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.DstvTextBlockEnum)(this["LayoutTextMarkBlock"])); }
            set { this["LayoutTextMarkBlock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.ExcludeAll ExcludeAllSiteOrShopWelds
        {
            // The stored value comes back as an object; the cast unboxes it and would throw if
            // something of another type had been stored.
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.ExcludeAll)(this["ExcludeAllSiteOrShopWelds"])); }
            set { this["ExcludeAllSiteOrShopWelds"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exclude")]
        public global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.ExcludeFilterType ExcludeWeldFilterType
        {
            get { return ((global::TALLENEX.Applications.StruWalker.Controls.WeldMarking.ExcludeFilterType)(this["ExcludeWeldFilterType"])); }
            // The setter only changes the value in memory; it reaches user.config on the next
            // Save.
            set { this["ExcludeWeldFilterType"] = value; }
        }
    }
}
