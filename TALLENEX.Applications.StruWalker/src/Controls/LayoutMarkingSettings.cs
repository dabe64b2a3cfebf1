/*
 * Loads the marking layout options from a shared XML options file and exposes them as properties
 * for the marking code. GatherLayoutSettings must be called after construction. Until then the
 * three profile dictionaries are empty and every other value holds its type default. Each stored
 * profile entry is an underscore-separated string: its first token names a Shape and the remaining
 * tokens pick faces or a marking option. The three Mark... methods turn the single
 * NumberingOnMainPart choice into yes/no answers about which numbers go on a main part.
 */
using System;
using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.DSTV;
using static TALLENEX.DSTV.DstvUtility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal class LayoutMarkingSettings
    {
        /// <summary>
        /// Maps each profile shape to the faces flagged True in its entry, in the fixed order
        /// OnPlate, OnWeb, OnWebTop, OnWebBottom, OnWebRight, OnFlange, OnFlangeLeft,
        /// OnFlangeRight. A face whose token is absent or not True is left out.
        /// </summary>
        public Dictionary<Shape, List<Shape>> Profiles { get; }
        /// <summary>
        /// Marking option per profile for parts without holes, read from "ProfileWithoutHolesList".
        /// </summary>
        public Dictionary<Shape, PROFILEMARKINGWITHOUTHOLES> ProfilesWithoutHoles { get; }
        /// <summary>
        /// Marking option per profile for parts with holes, read from "ProfileWithHolesList".
        /// </summary>
        public Dictionary<Shape, PROFILEMARKINGWITHHOLES> ProfilesWithHoles { get; }

        public double PlateCentreLineLength { get; private set; }
        public double OthersCentrelineLength { get; private set; }

        public double MinDistanceToHole { get; private set; }
        public double MinDistanceToEdge { get; private set; }

        public double ToolDiameter { get; private set; }
        public double ToolSafetyMargin { get; private set; }

        public bool LayoutSIForTextChecked { get; private set; }
        public double PreferredTextHeight { get; private set; }

        public NumbersOnMainPart NumberingOnMainPart { get; private set; }

        private double countermarkerLength;
        private double scribinglineMinLength;
        private double scribinglineLength;
        private double scribinglineSpacelength;

        private bool layoutSIForTextChecked;
        private bool marksUBackside;
        private bool marksBlindMiddle;

        /// <summary>
        /// Changed by GatherLayoutSettings only when the stored block is SI or PU.
        /// </summary>
        public DstvScribeContour.MarkType ScribingMarkType { get; set; }

        internal WeldMarking.ExtendedMarksOptionsEnum ExtendedMarksOption { get; set; }

        /// <summary>
        /// Set from the application settings, not from the XML file. It is SI when
        /// WeldScribeMarkBlock is SI and PU for every other value.
        /// </summary>
        public DstvScribeContour.MarkType ScribingStampMarkType { get; set; }

        /// <summary>
        /// Only creates empty dictionaries; every other value waits for GatherLayoutSettings.
        /// </summary>
        public LayoutMarkingSettings()
        {
            this.Profiles = new Dictionary<Shape, List<Shape>>();
            ProfilesWithoutHoles = new Dictionary<Shape, PROFILEMARKINGWITHOUTHOLES>();
            ProfilesWithHoles = new Dictionary<Shape, PROFILEMARKINGWITHHOLES>();
        }

        /// <summary>
        /// Because the dictionaries are filled with Add, a second call on the same instance throws
        /// ArgumentException on the first repeated shape. Call it once per instance.
        /// </summary>
        public void GatherLayoutSettings()
        {
            // The file is read from the machine-wide common application data folder, so all users
            // on the machine share the same options.
            var settingsfile = new SettingsFile(System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "BrivoRix Ltd\\BIMReview\\"), "BIMReviewOptions.xml"));
            // A key the file does not hold keeps the setting's default.
            T Setting<T>(string key, T value) => settingsfile.HasKey(key) ? (T)settingsfile[key] : value;
            // If Read fails, nothing from the file is applied. Only PreferredTextHeight and
            // ScribingStampMarkType are set below.
            if (settingsfile.Read())
            {
                // A profile entry whose tokens after the shape are True, False, True yields
                // OnPlate and OnWebTop. The comparison with bool.TrueString is case-sensitive, so
                // "true" counts as not set.
                foreach (var item in Setting("ProfileAttachmentList", new List<string>()))
                {
                    var values = new List<Shape>();
                    var splittedStrings = item.Split('_');
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // that is not a Shape member.
                    var profile = (Shape)(Enum.Parse(typeof(Shape), splittedStrings[0]));
                    if (splittedStrings.Length > 1 && splittedStrings[1] == bool.TrueString)
                    {
                        values.Add(Shape.OnPlate);
                    }

                    if (splittedStrings.Length > 2 && splittedStrings[2] == bool.TrueString)
                    {
                        values.Add(Shape.OnWeb);
                    }
                    if (splittedStrings.Length > 3 && splittedStrings[3] == bool.TrueString)
                    {
                        values.Add(Shape.OnWebTop);
                    }
                    if (splittedStrings.Length > 4 && splittedStrings[4] == bool.TrueString)
                    {
                        values.Add(Shape.OnWebBottom);
                    }
                    if (splittedStrings.Length > 5 && splittedStrings[5] == bool.TrueString)
                    {
                        values.Add(Shape.OnWebRight);
                    }
                    if (splittedStrings.Length > 6 && splittedStrings[6] == bool.TrueString)
                    {
                        values.Add(Shape.OnFlange);
                    }
                    if (splittedStrings.Length > 7 && splittedStrings[7] == bool.TrueString)
                    {
                        values.Add(Shape.OnFlangeLeft);
                    }
                    if (splittedStrings.Length > 8 && splittedStrings[8] == bool.TrueString)
                    {
                        values.Add(Shape.OnFlangeRight);
                    }
                    // A shape listed twice makes Add throw.
                    this.Profiles.Add(profile, values);
                }

                // Each entry must be "shape_option". If the second token is missing,
                // splittedStrings[1] throws IndexOutOfRangeException.
                foreach (var item in Setting("ProfileWithoutHolesList", new List<string>()))
                {
                    var splittedStrings = item.Split('_');
                    var profile = (Shape)(Enum.Parse(typeof(Shape), splittedStrings[0]));
                    var markingoption = (PROFILEMARKINGWITHOUTHOLES)(Enum.Parse(typeof(PROFILEMARKINGWITHOUTHOLES), splittedStrings[1]));
                    ProfilesWithoutHoles.Add(profile, markingoption);
                }

                // Same "shape_option" format as the list above, parsed against
                // PROFILEMARKINGWITHHOLES.
                foreach (var item in Setting("ProfileWithHolesList", new List<string>()))
                {
                    var splittedStrings = item.Split('_');
                    var profile = (Shape)(Enum.Parse(typeof(Shape), splittedStrings[0]));
                    var markingoption = (PROFILEMARKINGWITHHOLES)(Enum.Parse(typeof(PROFILEMARKINGWITHHOLES), splittedStrings[1]));
                    ProfilesWithHoles.Add(profile, markingoption);
                }

                // Each scalar passes its current value as the fallback, so an absent key leaves it
                // unchanged. A stored value of another type makes the cast in Setting throw
                // InvalidCastException.
                NumberingOnMainPart = Setting("NumbersOnMainPart", NumberingOnMainPart);
                PlateCentreLineLength = Setting("PlateCentrelineLength", PlateCentreLineLength);
                OthersCentrelineLength = Setting("OthersCentrelineLength", OthersCentrelineLength);
                countermarkerLength = Setting("CountermarkerLength", countermarkerLength);
                scribinglineMinLength = Setting("ScribinglineMinLength", scribinglineMinLength);
                scribinglineLength = Setting("ScribinglineLength", scribinglineLength);
                scribinglineSpacelength = Setting("ScribinglineSpacelength", scribinglineSpacelength);
                LayoutSIForTextChecked = Setting("LayoutSIForText", LayoutSIForTextChecked);
                marksUBackside = Setting("MarksUBackside", marksUBackside);
                marksBlindMiddle = Setting("MarksBlindMiddle", marksBlindMiddle);

                var scribemarkblock = Setting("LayoutScribeMarkBlock", WeldMarking.DstvScribeBlockEnum.KO);
                ExtendedMarksOption = Setting("ExtendedScribingOption", ExtendedMarksOption);

                // Only SI and PU are mapped. Any other block value, KO when the file holds none,
                // leaves ScribingMarkType at whatever it held before, which on a fresh instance is
                // the MarkType default.
                if (scribemarkblock == WeldMarking.DstvScribeBlockEnum.SI)
                {
                    ScribingMarkType = DstvScribeContour.MarkType.SI;
                }
                else if (scribemarkblock == WeldMarking.DstvScribeBlockEnum.PU)
                {
                    ScribingMarkType = DstvScribeContour.MarkType.PU;
                }

                // Hole, edge and tool clearances are read last but follow the same keep-if-absent
                // rule.
                MinDistanceToHole = Setting("MinimumHoleDistance", MinDistanceToHole);
                MinDistanceToEdge = Setting("MinimumEdgeDistance", MinDistanceToEdge);
                ToolDiameter = Setting("ToolDiameter", ToolDiameter);
                ToolSafetyMargin = Setting("ToolSafetyMargin", ToolSafetyMargin);
            }

            // Read from the application settings whether or not the file was read.
            PreferredTextHeight = StruWalkerSettings.Default.PreferredTextHeight;


            ScribingStampMarkType = StruWalkerSettings.Default.WeldScribeMarkBlock == WeldMarking.DstvScribeBlockEnum.SI
                ? DstvScribeContour.MarkType.SI
                : DstvScribeContour.MarkType.PU;
        }

        /// <summary>
        /// True for the three choices that put secondary part numbers on the main part. A
        /// NumberingOnMainPart value outside the five named members throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool MarkSecondaryPartsOnMain()
        {
            switch (NumberingOnMainPart)
            {
                case NumbersOnMainPart.MainPartAndSecondaryPart:
                case NumbersOnMainPart.OnlySecondaryPartNumbers:
                case NumbersOnMainPart.AssemblyNumberAndSecondaryPart:
                    return true;
                case NumbersOnMainPart.OnlyMainPartNumber:
                case NumbersOnMainPart.OnlyAssemblyNumber:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// True only for the two choices that include the assembly number. Other values outside the
        /// five members throw as above.
        /// </summary>
        public bool MarkAssemblyNameOnMainPart()
        {
            switch (NumberingOnMainPart)
            {
                case NumbersOnMainPart.AssemblyNumberAndSecondaryPart:
                case NumbersOnMainPart.OnlyAssemblyNumber:
                    return true;
                case NumbersOnMainPart.MainPartAndSecondaryPart:
                case NumbersOnMainPart.OnlyMainPartNumber:
                case NumbersOnMainPart.OnlySecondaryPartNumbers:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For example, OnlySecondaryPartNumbers gives false here and from
        /// MarkAssemblyNameOnMainPart, but true from MarkSecondaryPartsOnMain.
        /// </summary>
        public bool MarkMarkNameOnMainPart()
        {
            switch (NumberingOnMainPart)
            {
                case NumbersOnMainPart.OnlyMainPartNumber:
                case NumbersOnMainPart.MainPartAndSecondaryPart:
                    return true;
                case NumbersOnMainPart.OnlyAssemblyNumber:
                case NumbersOnMainPart.AssemblyNumberAndSecondaryPart:
                case NumbersOnMainPart.OnlySecondaryPartNumbers:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
