/*
 * Exposes each user option as a typed property over the string-keyed store of
 * ApplicationSettingsBase: a getter reads this[name] and casts the result, and a setter writes the
 * value back under the same name. On first read, a value absent from the user's file is built from
 * the DefaultSettingValue text, by the type's converter or, for the string collections, by XML
 * deserialization. Default gives one shared instance, marked by Synchronized so that access to its
 * values is locked. Save turns every value still on its default into an explicit one before the
 * base Save writes them out.
 */
namespace TALLENEX.Applications.StruWalker.Core.Properties
{
    /// <summary>
    /// The user's StruWalker settings: display, units, recent files, clash colours and the welding
    /// and marking options. Saved per user by the standard settings provider (user.config).
    /// </summary>
    public sealed partial class StruWalkerSettings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this instance so that reads and writes of its values are locked,
        /// which lets the shared instance be used from more than one thread. The field is set once,
        /// before the class is first used.
        /// </summary>
        private static StruWalkerSettings defaultInstance = ((StruWalkerSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new StruWalkerSettings())));

        /// <summary>
        /// Every caller gets the same instance, so a value set through one reference is seen by all
        /// and saved together.
        /// </summary>
        public static StruWalkerSettings Default
        {
            get
            {
                // Returns the instance made in the static field, never a new one.
                return defaultInstance;
            }
        }

        /// <summary>
        /// Mono's settings provider writes a setting that still holds its default as an empty
        /// value, which reads back as nothing on the next start; so each such setting is first
        /// given its default value explicitly.
        /// </summary>
        public override void Save()
        {
            // Properties holds one entry per setting property of the whole partial class, the
            // marking options included.
            foreach (global::System.Configuration.SettingsProperty property in Properties)
            {
                // Reading the value first loads the stored values into PropertyValues, which the
                // next line looks up by name.
                object current = this[property.Name];
                // UsingDefaultValue is true when the value was built from the DefaultSettingValue
                // text rather than read from the user's file.
                if (PropertyValues[property.Name].UsingDefaultValue)
                {
                    // Writing the same value back marks it as set and no longer using the default;
                    // the value itself does not change.
                    this[property.Name] = current;
                }
            }
            // Only after the loop does the base class hand the values to the settings provider.
            base.Save();
        }

        /// <summary>
        /// The default text is parsed by name, so it must stay a member name of UnitsOfMeasurement.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        public global::TALLENEX.Shared.Utility.UnitsOfMeasurement Units
        {
            get
            {
                return ((global::TALLENEX.Shared.Utility.UnitsOfMeasurement)(this["Units"]));
            }
            set
            {
                this["Units"] = value;
            }
        }

        /// <summary>
        /// Stored independently of Units: nothing here stops any length unit from being paired with
        /// any mass unit.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Kilograms")]
        public global::TALLENEX.Shared.Utility.UnitsOfMass UnitsOfMass
        {
            get
            {
                return ((global::TALLENEX.Shared.Utility.UnitsOfMass)(this["UnitsOfMass"]));
            }
            set
            {
                this["UnitsOfMass"] = value;
            }
        }

        /// <summary>
        /// Kept even while Units is metric; nothing here ties the two settings together.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sixteenth")]
        public global::TALLENEX.Shared.Utility.ImperialDenominators ImperialPrecision
        {
            get
            {
                return ((global::TALLENEX.Shared.Utility.ImperialDenominators)(this["ImperialPrecision"]));
            }
            set
            {
                this["ImperialPrecision"] = value;
            }
        }

        /// <summary>
        /// A plain int with no range check here: any value set is stored and returned as it is.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Language
        {
            get
            {
                // The unboxing cast needs the exact type, so a stored value of another numeric
                // type would throw instead of converting.
                return ((int)(this["Language"]));
            }
            set
            {
                this["Language"] = value;
            }
        }

        /// <summary>
        /// The default is XML for an empty string array, so the first read gives an empty
        /// collection rather than null.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection MRU
        {
            get
            {
                // The collection returned is the stored object itself, so adding to it changes the
                // setting without going through the setter.
                return ((global::System.Collections.Specialized.StringCollection)(this["MRU"]));
            }
            set
            {
                this["MRU"] = value;
            }
        }

        /// <summary>
        /// A bool default text is parsed as True or False; any other text could not be converted.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LiteMode
        {
            get
            {
                return ((bool)(this["LiteMode"]));
            }
            set
            {
                this["LiteMode"] = value;
            }
        }

        /// <summary>
        /// Held separately from RenderAPI below; nothing in this class makes one depend on the
        /// other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OpenGLSafeMode
        {
            get
            {
                return ((bool)(this["OpenGLSafeMode"]));
            }
            set
            {
                this["OpenGLSafeMode"] = value;
            }
        }

        /// <summary>
        /// An enum from the graphics library; its default text must remain one of its member names.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OpenGL")]
        public global::TALLENEX.Shared.Graphics3D.RenderAPI RenderAPI
        {
            get
            {
                return ((global::TALLENEX.Shared.Graphics3D.RenderAPI)(this["RenderAPI"]));
            }
            set
            {
                this["RenderAPI"] = value;
            }
        }

        /// <summary>
        /// The enum comes from the Infragistics Win library; its default must name one of its
        /// members.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Blue")]
        public global::Infragistics.Win.Office2007ColorScheme ColorScheme
        {
            get
            {
                return ((global::Infragistics.Win.Office2007ColorScheme)(this["ColorScheme"]));
            }
            set
            {
                this["ColorScheme"] = value;
            }
        }

        /// <summary>
        /// Like the other flags, the getter unboxes the stored object and throws
        /// InvalidCastException if it is not a bool.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayMiniToolbar
        {
            get
            {
                return ((bool)(this["DisplayMiniToolbar"]));
            }
            set
            {
                this["DisplayMiniToolbar"] = value;
            }
        }

        /// <summary>
        /// The setter does not save; the value outlasts the session only if Save is called
        /// afterwards.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FilterModelOnLoad
        {
            get
            {
                return ((bool)(this["FilterModelOnLoad"]));
            }
            set
            {
                this["FilterModelOnLoad"] = value;
            }
        }

        /// <summary>
        /// Each setter goes through the base indexer, which raises SettingChanging first; a handler
        /// that cancels it leaves the old value in place.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CadViewAnimation
        {
            get
            {
                return ((bool)(this["CadViewAnimation"]));
            }
            set
            {
                this["CadViewAnimation"] = value;
            }
        }

        /// <summary>
        /// Paired in name with AxesColour below, but each is stored and read on its own.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayAxes
        {
            get
            {
                return ((bool)(this["DisplayAxes"]));
            }
            set
            {
                this["DisplayAxes"] = value;
            }
        }

        /// <summary>
        /// GridColour holds the colour; the flag and the colour are saved independently.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayGrid
        {
            get
            {
                return ((bool)(this["DisplayGrid"]));
            }
            set
            {
                this["DisplayGrid"] = value;
            }
        }

        /// <summary>
        /// Independent of DisplayClashResultLabels and ClashResultsAlwaysOnTop; turning this off
        /// leaves their stored values unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayClashes
        {
            get
            {
                return ((bool)(this["DisplayClashes"]));
            }
            set
            {
                this["DisplayClashes"] = value;
            }
        }

        /// <summary>
        /// The key text matches the property name, because the base class looks settings up by that
        /// name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayPlanes
        {
            get
            {
                return ((bool)(this["DisplayPlanes"]));
            }
            set
            {
                this["DisplayPlanes"] = value;
            }
        }

        /// <summary>
        /// The colour lives in GroundPlaneColour; each keeps its value whatever the other holds.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayGroundPlane
        {
            get
            {
                return ((bool)(this["DisplayGroundPlane"]));
            }
            set
            {
                this["DisplayGroundPlane"] = value;
            }
        }

        /// <summary>
        /// While this is still on its default, Save writes the value out explicitly, as it does for
        /// every setting here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayShadows
        {
            get
            {
                return ((bool)(this["DisplayShadows"]));
            }
            set
            {
                this["DisplayShadows"] = value;
            }
        }

        /// <summary>
        /// After a successful set, the base class raises PropertyChanged with the property's name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayReflections
        {
            get
            {
                return ((bool)(this["DisplayReflections"]));
            }
            set
            {
                this["DisplayReflections"] = value;
            }
        }

        /// <summary>
        /// Both accessors use the same key string; changing one key without the other would split
        /// the setting in two.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayTerrain
        {
            get
            {
                return ((bool)(this["DisplayTerrain"]));
            }
            set
            {
                this["DisplayTerrain"] = value;
            }
        }

        /// <summary>
        /// Stored as text in user.config and parsed back as a bool on the next start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayClashResultLabels
        {
            get
            {
                return ((bool)(this["DisplayClashResultLabels"]));
            }
            set
            {
                this["DisplayClashResultLabels"] = value;
            }
        }

        /// <summary>
        /// User-scoped, so each user keeps their own value and the setter is allowed; an
        /// application-scoped setting would be read-only.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClashResultsAlwaysOnTop
        {
            get
            {
                return ((bool)(this["ClashResultsAlwaysOnTop"]));
            }
            set
            {
                this["ClashResultsAlwaysOnTop"] = value;
            }
        }

        /// <summary>
        /// Colour defaults are colour names, which the colour converter turns into Color values
        /// when first read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color AxesColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["AxesColour"]));
            }
            set
            {
                this["AxesColour"] = value;
            }
        }

        /// <summary>
        /// Color is a value type, so the getter hands out a copy, and changing the setting needs
        /// the setter.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Gray")]
        public global::System.Drawing.Color GridColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["GridColour"]));
            }
            set
            {
                this["GridColour"] = value;
            }
        }

        /// <summary>
        /// As with the other colour settings, the stored object is unboxed to Color, and a value of
        /// another type would throw here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color EdgeColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["EdgeColour"]));
            }
            set
            {
                this["EdgeColour"] = value;
            }
        }

        /// <summary>
        /// Holds only the colour; whether the plane is shown is the separate DisplayGroundPlane
        /// flag.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DarkGreen")]
        public global::System.Drawing.Color GroundPlaneColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["GroundPlaneColour"]));
            }
            set
            {
                this["GroundPlaneColour"] = value;
            }
        }

        /// <summary>
        /// Spelled Color where the other colour settings use Colour; the key string repeats that
        /// spelling and must keep matching it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public global::System.Drawing.Color HighlightColor
        {
            get
            {
                return ((global::System.Drawing.Color)(this["HighlightColor"]));
            }
            set
            {
                this["HighlightColor"] = value;
            }
        }

        /// <summary>
        /// Kept even while BackgroundGradient is on; this class stores all three background colours
        /// whatever the flag holds.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DarkBlue")]
        public global::System.Drawing.Color BackgroundColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["BackgroundColour"]));
            }
            set
            {
                this["BackgroundColour"] = value;
            }
        }

        /// <summary>
        /// Stored apart from TopColour and BottomColour; this class sets none of them from the
        /// others.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool BackgroundGradient
        {
            get
            {
                return ((bool)(this["BackgroundGradient"]));
            }
            set
            {
                this["BackgroundGradient"] = value;
            }
        }

        /// <summary>
        /// Changing it does not touch BottomColour or BackgroundColour; each colour has its own
        /// key.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SteelBlue")]
        public global::System.Drawing.Color TopColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["TopColour"]));
            }
            set
            {
                this["TopColour"] = value;
            }
        }

        /// <summary>
        /// A name the colour converter does not know would make the default fail to convert on
        /// first read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color BottomColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["BottomColour"]));
            }
            set
            {
                this["BottomColour"] = value;
            }
        }

        /// <summary>
        /// The first of six clash status colours, each under its own key; nothing here keeps them
        /// distinct, so two may be set alike.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color ClashNotReviewedColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashNotReviewedColour"]));
            }
            set
            {
                this["ClashNotReviewedColour"] = value;
            }
        }

        /// <summary>
        /// Set through the base indexer like the rest, so PropertyChanged listeners see a change to
        /// this key by name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Orange")]
        public global::System.Drawing.Color ClashReviewedColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashReviewedColour"]));
            }
            set
            {
                this["ClashReviewedColour"] = value;
            }
        }

        /// <summary>
        /// Shares its default with HighlightColor, but the two are stored separately.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public global::System.Drawing.Color ClashLoggedColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashLoggedColour"]));
            }
            set
            {
                this["ClashLoggedColour"] = value;
            }
        }

        /// <summary>
        /// A value already in the user's file takes precedence; the default text is used only when
        /// none is stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Magenta")]
        public global::System.Drawing.Color ClashCriticalColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashCriticalColour"]));
            }
            set
            {
                this["ClashCriticalColour"] = value;
            }
        }

        /// <summary>
        /// Unboxed straight to Color, with no fallback if the stored value cannot be read as one.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Blue")]
        public global::System.Drawing.Color ClashNoActionColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashNoActionColour"]));
            }
            set
            {
                this["ClashNoActionColour"] = value;
            }
        }

        /// <summary>
        /// The last of the clash status colours; like the others, it is saved only when Save runs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Green")]
        public global::System.Drawing.Color ClashResolvedColour
        {
            get
            {
                return ((global::System.Drawing.Color)(this["ClashResolvedColour"]));
            }
            set
            {
                this["ClashResolvedColour"] = value;
            }
        }

        /// <summary>
        /// A plain string with no check that it is well formed; whatever is set is returned as it
        /// is.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/")]
        public string BuyStruWalkerURL
        {
            get
            {
                // A reference cast, so a stored null comes back as null rather than throwing.
                return ((string)(this["BuyStruWalkerURL"]));
            }
            set
            {
                this["BuyStruWalkerURL"] = value;
            }
        }

        /// <summary>
        /// Stored apart from the template and the value list below; this class does not clear them
        /// when the flag is off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AddTailInformation
        {
            get
            {
                return ((bool)(this["AddTailInformation"]));
            }
            set
            {
                this["AddTailInformation"] = value;
            }
        }

        /// <summary>
        /// Free text, with no format check in this class.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WeldTailInformationTemplate
        {
            get
            {
                return ((string)(this["WeldTailInformationTemplate"]));
            }
            set
            {
                this["WeldTailInformationTemplate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        // One entry per Weld.WeldTailInformationEnum member, none ticked: the options form lists them.
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>WeldProcess_0</string>\r\n  <string>ElectrodeClassification_0</string>\r\n  <string>ElectrodeStrength_0</string>\r\n  <string>ElectrodeCoefficient_0</string>\r\n  <string>NDTInspection_0</string>\r\n  <string>ReferenceText_0</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection WeldTailInformationValues
        {
            get
            {
                // As with MRU, the getter returns the stored collection itself, so edits to it
                // change the setting in memory.
                return ((global::System.Collections.Specialized.StringCollection)(this["WeldTailInformationValues"]));
            }
            set
            {
                this["WeldTailInformationValues"] = value;
            }
        }

        /// <summary>
        /// Starts as an empty collection from the XML default; its entries are plain strings with
        /// no format check here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection ExcludedWeldSizeList
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["ExcludedWeldSizeList"]));
            }
            set
            {
                this["ExcludedWeldSizeList"] = value;
            }
        }

        /// <summary>
        /// Stored independently of ExcludedWeldSizeList; setting one does not change the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeAllWeldSizes
        {
            get
            {
                return ((bool)(this["IncludeAllWeldSizes"]));
            }
            set
            {
                this["IncludeAllWeldSizes"] = value;
            }
        }

        /// <summary>
        /// Parsed from True or False text like the other flags; renaming the property means the key
        /// string in both accessors must follow.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RootOpeningInWeldMark
        {
            get
            {
                return ((bool)(this["RootOpeningInWeldMark"]));
            }
            set
            {
                this["RootOpeningInWeldMark"] = value;
            }
        }

        /// <summary>
        /// Any int is accepted, negative values included; nothing in this class limits it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int NumberOfDecimalPlacesInWeldMark
        {
            get
            {
                return ((int)(this["NumberOfDecimalPlacesInWeldMark"]));
            }
            set
            {
                this["NumberOfDecimalPlacesInWeldMark"] = value;
            }
        }

        /// <summary>
        /// A plain flag; because Default was marked synchronized, access to its value is locked.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IndicateAdditionalSides
        {
            get
            {
                return ((bool)(this["IndicateAdditionalSides"]));
            }
            set
            {
                this["IndicateAdditionalSides"] = value;
            }
        }

        /// <summary>
        /// Independent of UseDashedScribeLines; both may be on at once.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExtendedScribing
        {
            get
            {
                return ((bool)(this["ExtendedScribing"]));
            }
            set
            {
                this["ExtendedScribing"] = value;
            }
        }

        /// <summary>
        /// Stored apart from the scribe line lengths further down; setting it does not change them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDashedScribeLines
        {
            get
            {
                return ((bool)(this["UseDashedScribeLines"]));
            }
            set
            {
                this["UseDashedScribeLines"] = value;
            }
        }

        /// <summary>
        /// Sits beside LayoutTextMarkBlock in the other part of this class; neither sets the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LayoutSIForText
        {
            get
            {
                return ((bool)(this["LayoutSIForText"]));
            }
            set
            {
                this["LayoutSIForText"] = value;
            }
        }

        /// <summary>
        /// A flag with no link to the profile include flags below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarksBlindMiddle
        {
            get
            {
                return ((bool)(this["MarksBlindMiddle"]));
            }
            set
            {
                this["MarksBlindMiddle"] = value;
            }
        }

        /// <summary>
        /// Stored separately from IncludeUProfiles; clearing that flag leaves this one as it was.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarksUBackside
        {
            get
            {
                return ((bool)(this["MarksUBackside"]));
            }
            set
            {
                this["MarksUBackside"] = value;
            }
        }

        /// <summary>
        /// The first of six profile include flags, each with its own key; all six may be off at
        /// once, since nothing here requires one to be set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeIProfiles
        {
            get
            {
                return ((bool)(this["IncludeIProfiles"]));
            }
            set
            {
                this["IncludeIProfiles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeUProfiles
        {
            get
            {
                return ((bool)(this["IncludeUProfiles"]));
            }
            set
            {
                this["IncludeUProfiles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeLProfiles
        {
            get
            {
                return ((bool)(this["IncludeLProfiles"]));
            }
            set
            {
                this["IncludeLProfiles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeBProfiles
        {
            get
            {
                return ((bool)(this["IncludeBProfiles"]));
            }
            set
            {
                this["IncludeBProfiles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeMProfiles
        {
            get
            {
                return ((bool)(this["IncludeMProfiles"]));
            }
            set
            {
                this["IncludeMProfiles"] = value;
            }
        }

        /// <summary>
        /// The last include flag; like the others, it is written out by Save whether or not it has
        /// left its default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeROProfiles
        {
            get
            {
                return ((bool)(this["IncludeROProfiles"]));
            }
            set
            {
                this["IncludeROProfiles"] = value;
            }
        }

        /// <summary>
        /// Stored apart from DefaultNotchRoundingRadius; turning it off keeps the radius.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DrillHolesAtNotchRoundingRadius
        {
            get
            {
                return ((bool)(this["DrillHolesAtNotchRoundingRadius"]));
            }
            set
            {
                this["DrillHolesAtNotchRoundingRadius"] = value;
            }
        }

        /// <summary>
        /// A double parsed from its default text, with no lower bound, so zero or a negative radius
        /// can be set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double DefaultNotchRoundingRadius
        {
            get
            {
                // Unboxing needs the exact type: a stored float or int could not be read back as a
                // double here.
                return ((double)(this["DefaultNotchRoundingRadius"]));
            }
            set
            {
                this["DefaultNotchRoundingRadius"] = value;
            }
        }

        /// <summary>
        /// Together with MachineMitreMaxCutAngle it gives a range of -45 to 45 by default; nothing
        /// here keeps the minimum below the maximum.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-45")]
        public double MachineMitreMinCutAngle
        {
            get
            {
                return ((double)(this["MachineMitreMinCutAngle"]));
            }
            set
            {
                this["MachineMitreMinCutAngle"] = value;
            }
        }

        /// <summary>
        /// Set on its own; lowering it below MachineMitreMinCutAngle is not refused here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("45")]
        public double MachineMitreMaxCutAngle
        {
            get
            {
                return ((double)(this["MachineMitreMaxCutAngle"]));
            }
            set
            {
                this["MachineMitreMaxCutAngle"] = value;
            }
        }

        /// <summary>
        /// A length value with no check on sign or size in this class.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double CountermarkerLength
        {
            get
            {
                return ((double)(this["CountermarkerLength"]));
            }
            set
            {
                this["CountermarkerLength"] = value;
            }
        }

        /// <summary>
        /// Shares its default with PlateCentrelineLength, but each is stored under its own key.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double OthersCentrelineLength
        {
            get
            {
                return ((double)(this["OthersCentrelineLength"]));
            }
            set
            {
                this["OthersCentrelineLength"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double PlateCentrelineLength
        {
            get
            {
                return ((double)(this["PlateCentrelineLength"]));
            }
            set
            {
                this["PlateCentrelineLength"] = value;
            }
        }

        /// <summary>
        /// With the defaults, ScribinglineMinLength at 5 is a quarter of this 20; nothing here
        /// keeps the minimum below it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public double ScribinglineLength
        {
            get
            {
                return ((double)(this["ScribinglineLength"]));
            }
            set
            {
                this["ScribinglineLength"] = value;
            }
        }

        /// <summary>
        /// Not checked against ScribinglineLength, so it may be set above it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double ScribinglineMinLength
        {
            get
            {
                return ((double)(this["ScribinglineMinLength"]));
            }
            set
            {
                this["ScribinglineMinLength"] = value;
            }
        }

        /// <summary>
        /// The key keeps the property's lower-case spelling of length; the two must stay identical.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double ScribinglineSpacelength
        {
            get
            {
                return ((double)(this["ScribinglineSpacelength"]));
            }
            set
            {
                this["ScribinglineSpacelength"] = value;
            }
        }

        /// <summary>
        /// Shares its default of 10 with MinimumHoleDistance; the two are not linked.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double MinimumEdgeDistance
        {
            get
            {
                return ((double)(this["MinimumEdgeDistance"]));
            }
            set
            {
                this["MinimumEdgeDistance"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double MinimumHoleDistance
        {
            get
            {
                return ((double)(this["MinimumHoleDistance"]));
            }
            set
            {
                this["MinimumHoleDistance"] = value;
            }
        }

        /// <summary>
        /// By default half of PreferredTextHeight (5 against 10); nothing here stops the minimum
        /// from being set above the preferred height.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double MinimumTextHeight
        {
            get
            {
                return ((double)(this["MinimumTextHeight"]));
            }
            set
            {
                this["MinimumTextHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double PreferredTextHeight
        {
            get
            {
                return ((double)(this["PreferredTextHeight"]));
            }
            set
            {
                this["PreferredTextHeight"] = value;
            }
        }

        /// <summary>
        /// Stored without any check against ToolSafetyMargin.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double ToolDiameter
        {
            get
            {
                return ((double)(this["ToolDiameter"]));
            }
            set
            {
                this["ToolDiameter"] = value;
            }
        }

        /// <summary>
        /// The last setting; like every other one here, it is saved only when Save is called, with
        /// the default written out if still in use.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double ToolSafetyMargin
        {
            get
            {
                return ((double)(this["ToolSafetyMargin"]));
            }
            set
            {
                this["ToolSafetyMargin"] = value;
            }
        }
    }
}
