/*
 * Builds a weld symbol as a list of marking strokes: a leader arrow ending at a given tip, a
 * reference line, weld type symbols with their sizes, stitch details, field and all-round flags,
 * and optional tail text with its forked tail. Draw is the entry point. It first builds the
 * symbol, size and stitch groups around the origin and uses their extents to size the arrow and
 * the reference line. It then translates each group into place beside the reference line and
 * gathers them into Strokes, with AboveStrokes and BelowStrokes as intermediate collections. The
 * leader placement fixed in the constructor drives most of the sign and side choices. After
 * layout, the whole drawing may be mirrored for rear faces, turned vertical, and scaled about the
 * arrow tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using ElectrodeType = TALLENEX.Applications.StruWalker.Controls.Welding.Weld.WeldElectrodeClassificationEnum;
using NDTInspection = TALLENEX.Applications.StruWalker.Controls.Welding.Weld.WeldNDTInspectionEnum;
using WeldProcessEnum = TALLENEX.Applications.StruWalker.Controls.Welding.Weld.WeldProcessEnum;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// One instance draws one weld. DrawStitchWeld receives this instance so it can share the text
    /// helpers, and the stroke lists held in fields carry state between the steps of Draw.
    /// </summary>
    public class DrawWeldDiagram
    {
        /// <summary>
        /// Layout sizes are in drawing units before Options.Scale is applied. Angles are in degrees
        /// and are converted with MathUtility.DegreesToRadians where they are used.
        /// </summary>
        private const double TAILANGLE = 45;
        private const double TAILHORIZONTALLENGTH = 5;
        /// <summary>
        /// Added to ARROWHEADANGLE in DrawArrowHead, so one barb sits at 65 degrees and the other
        /// at 25 degrees, 20 degrees either side of the 45 degree leader.
        /// </summary>
        private const double ARROWMINIMUMMANGLE = 45;
        private const double ARROWLENGTH = 20;
        private const double ARROWHEADLENGTH = 5;
        private const double ARROWHEADANGLE = 20;
        private const double REFERENCELENGTH = 25;
        private const double ALLROUNDWELDRADIUS = 5;
        private const double INITIALSPACE = 3;
        private const double BASEOFFSET = 2;
        private const double SPACEBETWEENELEMENTS = 2;

        /// <summary>
        /// The tail text layout assumes each line is DEFAULTTEXTHEIGHT tall with SPACEBETWEENLINES
        /// between lines; see TailTextStackHeight and DrawTailText.
        /// </summary>
        private const double DEFAULTTEXTHEIGHT = 10;
        private const double SPACEBETWEENLINES = 5;

        /// <summary>
        /// Works out to 10 / 22, about 0.4545, so capital letters come out about DEFAULTTEXTHEIGHT
        /// tall. A const may refer to one declared later in C#, so the declaration order here does
        /// not matter.
        /// </summary>
        private const double TEXTSCALE = DEFAULTTEXTHEIGHT / NOMINALHEIGHTOFCAPITALINHERSHEYFONT;
        private const double NOMINALHEIGHTOFCAPITALINHERSHEYFONT = 22.0;
        /// <summary>
        /// Set once; Vertical makes Draw rotate everything about the arrow tip as its
        /// second-to-last step.
        /// </summary>
        private readonly WeldOrientation WeldOrientation;

        public List<Marking.Stroke> Strokes { get; private set; }

        /// <summary>
        /// Holds the placement after any left/right swap for rear faces. Every layout method reads
        /// this swapped value, not the value that was passed in.
        /// </summary>
        private LeaderPointPlacement LeaderPointPlacement;
        /// <summary>
        /// Fixed end of the leader and the pivot for both rotation and scaling, so these two steps
        /// never move the tip itself.
        /// </summary>
        private readonly Marking.PointF arrowTip;

        public Welding.Weld Weld1 { get; private set; }

        public WeldMarkingDisplayOptions Options { get; private set; }

        public XDirection Direction { get; private set; }
        private readonly Marking.ScribeDataCreator scribingData;


        /// <summary>
        /// These start as empty strokes and are only replaced when the weld is a field weld or an
        /// all-round weld. Otherwise the width helpers measure these empty strokes.
        /// </summary>
        private Marking.Stroke fieldStroke;
        private Marking.Stroke allRoundStroke;
        private List<Marking.Stroke> tailTextStrokes;


        /// <summary>
        /// Built around the origin by ProcessWeldStrokes and ProcessWeldSizes, then shifted beside
        /// the reference line by AddWeldSymbolStrokes and AddWeldSizeStrokes.
        /// </summary>
        private List<Marking.Stroke> weldSizeAboveStrokes;
        private List<Marking.Stroke> weldSizeBelowStrokes;
        private List<Marking.Stroke> weldSymbolAboveStrokes;
        private List<Marking.Stroke> weldSymbolBelowStrokes;

        /// <summary>
        /// Replaced only when the matching path exists. Otherwise they keep the empty lists from
        /// the constructor, which makes bIsStaggered false in Draw.
        /// </summary>
        private List<Marking.Stroke> stitchAboveStrokes;
        private List<Marking.Stroke> stitchBelowStrokes;

        /// <summary>
        /// Both are derived from the placement. bMirrorText is true for top placements and is
        /// passed as flipText for tail lines. bTailTextLeft is true for right placements.
        /// </summary>
        private bool bMirrorText;
        private bool bTailTextLeft;
        private readonly bool bOtherFace;
        private readonly WeldDiagramUtilities weldDiagramUtilities;

        public WeldDiagramUtilities WeldDiagramUtilities
        {
            get { return weldDiagramUtilities; }
        }

        /// <summary>
        /// These are the weld paths as seen from the side the arrow points at. They are swapped
        /// relative to the weld's own arrow and other sides when the arrow points at the lower
        /// path.
        /// </summary>
        private Welding.WeldPath ArrowSidePath;
        private Welding.WeldPath OtherSidePath;

        /// <summary>
        /// Appended after the settings-driven tail items, but only when tail information is enabled
        /// in the settings.
        /// </summary>
        private readonly string AdditionalTailText;

        /// <summary>
        /// The rear-face swap must happen before SetXDirection, SetIfTextIsToBeMirrored and
        /// SetTailTextDirection, because all three read LeaderPointPlacement.
        /// </summary>
        public DrawWeldDiagram(Welding.Weld weld, WeldOrientation orientation, Marking.PointF arrowTip, WeldMarkingDisplayOptions options, LeaderPointPlacement leaderPointPlacement, string additionalTailText, bool isAbovePath, bool bFaceXAxisToLeft)
        {
            AdditionalTailText = additionalTailText;
            this.arrowTip = arrowTip;
            this.Weld1 = weld;
            this.Options = options;

            // Rear faces mirror the drawing horizontally at the end of Draw, so the layout is done
            // with the opposite left/right placement. For example, TopLeft is laid out as
            // TopRight.
            if (bFaceXAxisToLeft)
            {
                SetLeaderPointForRearFaces(leaderPointPlacement);
            }
            else
            {
                this.LeaderPointPlacement = leaderPointPlacement;
            }

            WeldOrientation = orientation;
            bOtherFace = bFaceXAxisToLeft;

            fieldStroke = new Marking.Stroke();
            allRoundStroke = new Marking.Stroke();
            tailTextStrokes = new List<Marking.Stroke>();


            weldSizeAboveStrokes = new List<Marking.Stroke>();
            weldSizeBelowStrokes = new List<Marking.Stroke>();
            stitchAboveStrokes = new List<Marking.Stroke>();
            stitchBelowStrokes = new List<Marking.Stroke>();

            weldSymbolAboveStrokes = new List<Marking.Stroke>();
            weldSymbolBelowStrokes = new List<Marking.Stroke>();
            Strokes = new List<Marking.Stroke>();

            scribingData = new Marking.ScribeDataCreator();

            // Above-side drawing always comes from ArrowSidePath and below-side drawing from
            // OtherSidePath, whichever weld path they map to.
            SetPathsBasedUponWhichPathWeArePointingTo(isAbovePath);

            SetXDirection();
            SetIfTextIsToBeMirrored();
            SetTailTextDirection();

            weldDiagramUtilities = new WeldDiagramUtilities();

            // Collect placed strokes for each side of the reference line. Draw adds them to
            // Strokes separately so the below group can be shifted on its own for AISC staggered
            // welds.
            this.AboveStrokes = new List<Marking.Stroke>();
            this.BelowStrokes = new List<Marking.Stroke>();

        }


        /// <summary>
        /// isAbovePath true keeps the weld's own arrow and other sides; false swaps them.
        /// </summary>
        private void SetPathsBasedUponWhichPathWeArePointingTo(bool isAbovePath)
        {
            if (isAbovePath)
            {
                ArrowSidePath = this.Weld1.ArrowSidePath;
                OtherSidePath = this.Weld1.OtherSidePath;
            }
            else
            {
                ArrowSidePath = this.Weld1.OtherSidePath;
                OtherSidePath = this.Weld1.ArrowSidePath;
            }
        }


        /// <summary>
        /// With a right placement the reference line runs toward negative X from the arrow base, so
        /// its tail and text lie on the left.
        /// </summary>
        private void SetTailTextDirection()
        {
            if (LeaderPointPlacement == LeaderPointPlacement.BottomRight ||
                LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                bTailTextLeft = true;
            }
            else
            {
                bTailTextLeft = false;
            }
        }

        /// <summary>
        /// Bottom placements lay text and symbols out toward positive X, and top placements toward
        /// negative X. CreateDrawingTextFromString reverses and mirrors text for Left.
        /// </summary>
        private void SetXDirection()
        {
            if (this.LeaderPointPlacement == LeaderPointPlacement.BottomLeft ||
                LeaderPointPlacement == LeaderPointPlacement.BottomRight)
            {
                Direction = XDirection.Right;
            }
            else
            {
                Direction = XDirection.Left;
            }
        }

        /// <summary>
        /// Top placements get true. The flag only affects tail text, where it suppresses the
        /// MirrorY step.
        /// </summary>
        private void SetIfTextIsToBeMirrored()
        {
            if (LeaderPointPlacement == LeaderPointPlacement.BottomLeft ||
                LeaderPointPlacement == LeaderPointPlacement.BottomRight)
            {
                bMirrorText = false;
            }
            else
            {
                bMirrorText = true;
            }
        }

        /// <summary>
        /// Swaps left and right but keeps top and bottom, because the later horizontal reflection
        /// puts the drawing back on the original side.
        /// </summary>
        private void SetLeaderPointForRearFaces(LeaderPointPlacement leaderPointPlacement)
        {
            switch (leaderPointPlacement)
            {
                case LeaderPointPlacement.TopLeft:
                    this.LeaderPointPlacement = LeaderPointPlacement.TopRight;
                break;
                case LeaderPointPlacement.TopRight:
                    this.LeaderPointPlacement = LeaderPointPlacement.TopLeft;
                    break;
                case LeaderPointPlacement.BottomLeft:
                    this.LeaderPointPlacement = LeaderPointPlacement.BottomRight;
                    break;
                case LeaderPointPlacement.BottomRight:
                    this.LeaderPointPlacement = LeaderPointPlacement.BottomLeft;
                    break;
            }
        }

        /// <summary>
        /// The order matters: arrowLength must be set before anything measures from the arrow base,
        /// and referenceLineLength must be set before the tail is drawn. Returns the Strokes list
        /// itself, not a copy.
        /// </summary>
        public List<Marking.Stroke> Draw()
        {
            double initialSpace = INITIALSPACE;


            Strokes.Clear();

            // When the settings flag is off, ExtractTailText returns null and no tail is drawn.
            var bAddTailInformation = TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.AddTailInformation;
                string tailText = ExtractTailText(bAddTailInformation);

            var weldSizePosition = new Marking.PointF(0, 0);
            // Symbol stacks are built first because CalculateArrowLength uses the height of the
            // below stack.
            ProcessWeldStrokes(weldSizePosition);


            // Fixes arrowLength, which CalculateBaseOfArrowHead uses. Every later step that
            // measures from the arrow base depends on this call.
            CalculateArrowLength(tailText);

            var stitchWeldPosition = new Marking.PointF(0, 0);
            ProcessStitchWelds(stitchWeldPosition);

            // The all-round circle is centred on the arrow base, so it must be built after the
            // arrow length is known.
            if (Weld1.Around)
            {
                allRoundStroke = DrawAllRoundSymbol();
                Strokes.Add(allRoundStroke);
            }

            // ShopWeld false means a field weld, so the flag is drawn at the arrow base.
            if (Weld1.ShopWeld == false)
            {
                fieldStroke = DrawFieldWeldSymbol();
                Strokes.Add(fieldStroke);

                // The offset is only applied for TopRight and BottomLeft. These are the placements
                // where sizes start from the arrow-base end of the reference line; see
                // WidthOfStartingElements.
                var widthOffset = fieldStroke.Width + initialSpace;
                if (LeaderPointPlacement == LeaderPointPlacement.TopRight)
                {
                    stitchWeldPosition.X = -widthOffset;
                }
                else if (LeaderPointPlacement == LeaderPointPlacement.BottomLeft)
                {
                    stitchWeldPosition.X = widthOffset;
                }
            }

            // DrawWeldSize moves each size's minimum X to zero, so only the Y of this position
            // reaches the drawn text.
            ProcessWeldSizes(stitchWeldPosition);

            // Stored in the field because CalculateBaseOfReferenceLine, used by the tail text and
            // tail end, reads it instead of taking a parameter.
            double referenceLineLength = ReferenceLineLengthRequired();
            this.referenceLineLength = referenceLineLength;
            var referenceLineStrokes = DrawReferenceLine(referenceLineLength);
            // As used throughout, index 0 and 1 are the X extent and index 2 and 3 the Y extent.
            // The reference line is horizontal, so its index 2 and 3 are the same Y value.
            var minMaxOfReferenceLine = WeldDiagramUtilities.MaxMinPointsOfStrokes(referenceLineStrokes);
            
            bool bIsStaggered = (stitchAboveStrokes.Count > 0 || stitchBelowStrokes.Count > 0);

           
            Strokes.AddRange(referenceLineStrokes);

            var arrowStrokes = DrawArrow();
            Strokes.AddRange(arrowStrokes);

            // Adds the sizes and then the symbols to AboveStrokes and BelowStrokes, positioned
            // from the reference line extents.
            AddWeldSymbolStrokes(minMaxOfReferenceLine);

            
            // The tail is only drawn when the assembled tail text is non-empty. DrawTailText
            // already adds its strokes to Strokes.
            if (!string.IsNullOrEmpty(tailText))
            {
                tailTextStrokes = DrawTailText(tailText);

                if (tailText.Length > 0)
                {
                    DrawTailEnd();
                }
            }

            // Stitch groups are placed only when at least one stitch stroke was produced.
            if (bIsStaggered)
            {
                AddStitchDetails(minMaxOfReferenceLine);
            }

            Strokes.AddRange(AboveStrokes);

            // For AISC staggered welds, the below group is pushed along the line by the widest
            // size plus 2. For example, a size 8 wide shifts it by 10, or by -10 on a rear face
            // where the drawing is later mirrored. ReferenceLineLengthRequired reserves this extra
            // room.
            if (IsAISCStaggeredWeld())
            {
                double dTranslateX = this.MinMaxOfWeldSizeStrokes() + 2;
                if (bOtherFace)
                    dTranslateX *= -1.0;

                WeldDiagramUtilities.Translate(BelowStrokes, dTranslateX, 0.0);
                
            }
             Strokes.AddRange(BelowStrokes);

            // Each of the last three steps runs over all of Strokes, so everything must be added
            // before this point.
            if (bOtherFace)
            {
                ConvertWeldToFaceWithXAxisToLeft();
            }

            if (WeldOrientation == WeldOrientation.Vertical)
            {
                MakeWeldVertical();
            }

            // A scale within 0.001 of 1 is treated as 1 and skipped.
            if (Math.Abs(Options.Scale - 1.0) > 0.001)
            {
                double sScale = Options.Scale;
                ScaleWeldDiagram(sScale);
            }

            return Strokes;
        }

        /// <summary>
        /// Each settings entry has the form Name_Flag. Name must parse as a WeldTailInformationEnum
        /// value, or Enum.Parse throws. The item is only included when the part after the
        /// underscore is exactly "1". For example, "NDTInspection_1" adds the inspection value,
        /// while "ReferenceText_0" or "ReferenceText" adds nothing.
        /// </summary>
        private string ExtractTailText(bool bAddTailInfomation)
        {
            string TailText = null;
            if (bAddTailInfomation)
            {
                StringBuilder sbTailInformation = new StringBuilder();
                foreach (string sTailTextValue in TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.WeldTailInformationValues)
                {
                    var sTailTextSuppliedValues = sTailTextValue.Split('_');
                    Welding.Weld.WeldTailInformationEnum weldTailType =   (Welding.Weld.WeldTailInformationEnum)
                        Enum.Parse(typeof(Welding.Weld.WeldTailInformationEnum), sTailTextSuppliedValues[0]);

                    var bAddTailInfo = (sTailTextSuppliedValues.Length > 1  &&
                          sTailTextSuppliedValues[1] == "1");
                    if (bAddTailInfo)
                    {
                        var sAddingString = ExtractWeldTailParameterValue(weldTailType);
                        if (!string.IsNullOrEmpty(sAddingString))
                        {
                            // Items are space-separated. The trailing space is removed by the Trim
                            // below, which also turns an all-empty result into an empty string
                            // rather than null.
                            sbTailInformation.Append(sAddingString + " ");
                        }
                    }
                    
                }

                if (!string.IsNullOrEmpty(AdditionalTailText))
                {
                    sbTailInformation.Append(AdditionalTailText);
                }

                TailText = sbTailInformation.ToString().Trim();
            }
            return TailText;
        }

        /// <summary>
        /// Returns null when the chosen item has no meaningful value, so the caller skips it.
        /// </summary>
        private string ExtractWeldTailParameterValue(Welding.Weld.WeldTailInformationEnum weldTailType)
        {
            string sAddingString = null;
            switch (weldTailType)
            {
                    // Reads the weld's own arrow and other side paths, not the swapped fields. If
                    // both sides give the same process, it appears once; if they differ, both
                    // appear as "arrow other". An Undefined process contributes nothing.
                    case Welding.Weld.WeldTailInformationEnum.WeldProcess:
                        string sProcessArrowSide = "";
                        string sProcessOtherSide = "";
                        if (Weld1.ArrowSidePath != null &&
                            Weld1.ArrowSidePath.WeldProcess != WeldProcessEnum.Undefined)
                        {
                            sProcessArrowSide = Weld1.ArrowSidePath.WeldProcess.ToString();
                        }

                        if (Weld1.OtherSidePath != null &&
                            Weld1.OtherSidePath.WeldProcess != WeldProcessEnum.Undefined)
                        {
                            sProcessOtherSide = Weld1.OtherSidePath.WeldProcess.ToString();
                        }

                        if (!string.IsNullOrEmpty(sProcessArrowSide))
                        {
                            sAddingString = sProcessArrowSide;
                        }

                        if (!string.IsNullOrEmpty(sProcessOtherSide))
                        {
                            if (string.IsNullOrEmpty(sAddingString))
                            {
                                sAddingString = sProcessOtherSide;

                            }
                            else if (!string.Equals(sProcessArrowSide, sProcessOtherSide))
                            {
                                sAddingString = sAddingString + " " + sProcessOtherSide;
                            }
                        }
                        break;


                    case Welding.Weld.WeldTailInformationEnum.ElectrodeClassification:
                        if (Weld1.ElectrodeClassification != ElectrodeType.Undefined)
                        {
                            sAddingString = TALLENEX.Shared.StruCad.SystemStringHandler.GetLocalisedEnumValue(Weld1.ElectrodeClassification.ToString());
                        }
                        break;

                    // Values within 0.001 of zero are treated as unset. The number is formatted
                    // with the current culture, so the decimal separator follows the user's
                    // locale.
                    case Welding.Weld.WeldTailInformationEnum.ElectrodeStrength:
                        if (Math.Abs(Weld1.ElectrodeStrength) > 0.001)
                        {
                            sAddingString = Weld1.ElectrodeStrength.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        }
                        break;

                    case Welding.Weld.WeldTailInformationEnum.ElectrodeCoefficient:
                        if (Math.Abs(Weld1.ElectrodeCoefficient) > 0.001)
                        {
                            sAddingString = Weld1.ElectrodeCoefficient.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        }
                        break;

                    case Welding.Weld.WeldTailInformationEnum.NDTInspection:
                        if (Weld1.NDTInspection != NDTInspection.Undefined)
                        {
                            sAddingString = Weld1.NDTInspection.ToString();
                        }
                        break;
                    // Reference text is used as is. Any newline in it splits the tail into several
                    // lines in DrawTailText.
                    case Welding.Weld.WeldTailInformationEnum.ReferenceText:
                        sAddingString = Weld1.ReferenceText;
                        break;
                
            }

            return sAddingString;
        }

        /// <summary>
        /// Scales each point's offset from the arrow tip. For example, with scale 2, a point 10
        /// units right of the tip moves to 20 units right, and the tip itself stays fixed.
        /// </summary>
        private void ScaleWeldDiagram(double scale)
        {
            foreach (var markStroke in Strokes)
            {
                foreach (var strokePoint in markStroke.StrokePoints)
                {
                    strokePoint.X = arrowTip.X + scale * (strokePoint.X - arrowTip.X);
                    strokePoint.Y = arrowTip.Y + scale * (strokePoint.Y - arrowTip.Y);
                }
            }
        }

        /// <summary>
        /// Reflects every X about a vertical edge of the whole drawing's extent. Right placements
        /// reflect about the maximum X, since x becomes 2·max − x. Left placements reflect about
        /// the minimum X, since x becomes 2·min − x. For example, with an extent from 0 to 10 and a
        /// right placement, x=0 becomes 20 and x=10 stays 10.
        /// </summary>
        private void ConvertWeldToFaceWithXAxisToLeft()
        {
            var minMaxOfAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(Strokes);
            var width = minMaxOfAbove[1] - minMaxOfAbove[0];
            if (LeaderPointPlacement == LeaderPointPlacement.BottomLeft || LeaderPointPlacement == LeaderPointPlacement.TopLeft)
            {
                width = -width;
            }

            foreach (var markStroke in Strokes)
            {
                foreach (var strokePoint in markStroke.StrokePoints)
                {
                    strokePoint.X = width + (minMaxOfAbove[1] - strokePoint.X) + minMaxOfAbove[0];
                }
            }
        }


        /// <summary>
        /// Turns every stroke by a quarter turn about the arrow tip. The sense of rotation is
        /// whatever TransformAboutAPoint uses.
        /// </summary>
        private void MakeWeldVertical()
        {
            const double turnAngle = Math.PI / 2.0;
            foreach (var markStroke in Strokes)
            {
                markStroke.TransformAboutAPoint(turnAngle, arrowTip);
            }
        }
       

        /// <summary>
        /// Sizes are placed first. The symbols' X start is then computed from the same reference
        /// line extents, and the symbols sit after the widest size.
        /// </summary>
        private void AddWeldSymbolStrokes(double[] minMaxOfReferenceLine)
        {
            AddWeldSizeStrokes(minMaxOfReferenceLine);

            double y;
            var minMaxOfSymbolAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(this.weldSymbolAboveStrokes);
            var x = CalculateXStartPositionOfWeldSymbol(minMaxOfReferenceLine);

            // Bottom placements put the above symbols' minimum Y on the line. Top placements put
            // their maximum Y on the line, so in both cases they end up on the opposite side from
            // the below symbols.
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                y = -(minMaxOfSymbolAbove[3] - minMaxOfReferenceLine[2]);
            }
            else
            {
                y = (minMaxOfReferenceLine[2] - minMaxOfSymbolAbove[2]);
            }
            Translate(weldSymbolAboveStrokes, x, y);

            AboveStrokes.AddRange(this.weldSymbolAboveStrokes);

            // The variable is reused to hold the below stack's extent. The Y choice is the reverse
            // of the above stack's.
            minMaxOfSymbolAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(this.weldSymbolBelowStrokes);

            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                y = -(minMaxOfSymbolAbove[2] - minMaxOfReferenceLine[2]);
            }
            else
            {
                y = (minMaxOfReferenceLine[3] - minMaxOfSymbolAbove[3]);
            }

            Translate(weldSymbolBelowStrokes, x, y);

            BelowStrokes.AddRange(this.weldSymbolBelowStrokes);
        }

        /// <summary>
        /// Both sides use the X start of the wider of the two sizes, so the above and below sizes
        /// line up.
        /// </summary>
        private void AddWeldSizeStrokes(double[] minMaxOfReferenceLine)
        {
            var minMaxOfWeldSizes = WeldDiagramUtilities.MaxMinPointsOfStrokes(this.weldSizeAboveStrokes);

            var maxWidthofWeldSize = MinMaxOfWeldSizeStrokes();
            double y;
            var x = CalculateXStartPositionOfWeldSize(minMaxOfReferenceLine, maxWidthofWeldSize);
            // The above extents were measured before mirroring, and the Y shift below is computed
            // from those pre-mirror values.
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                WeldDiagramUtilities.Mirror(weldSizeAboveStrokes);
            }
            // Moves the above size so its minimum Y sits BASEOFFSET (2) past the line. For
            // example, with the line at Y 50 and a text minimum at 0, the shift is 52.
            y = (BASEOFFSET + minMaxOfReferenceLine[2] - minMaxOfWeldSizes[2]);
            Translate(this.weldSizeAboveStrokes, x, y);

            AboveStrokes.AddRange(this.weldSizeAboveStrokes);

            minMaxOfWeldSizes = WeldDiagramUtilities.MaxMinPointsOfStrokes(this.weldSizeBelowStrokes);

            x = CalculateXStartPositionOfWeldSize(minMaxOfReferenceLine, maxWidthofWeldSize);
            // Puts the below size's maximum Y 2 short of the line. For top placements, the size is
            // instead mirrored and shifted by line + max + 2, using extents measured before the
            // mirror.
            y = (minMaxOfReferenceLine[2] - minMaxOfWeldSizes[3] - BASEOFFSET);
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                WeldDiagramUtilities.Mirror(weldSizeBelowStrokes);
                y = (minMaxOfReferenceLine[2] + minMaxOfWeldSizes[3] + BASEOFFSET);
            }

            Translate(weldSizeBelowStrokes, x, y);

            BelowStrokes.AddRange(this.weldSizeBelowStrokes);
        }

       

        /// <summary>
        /// Both stacks are drawn around the same position, here the origin, and are moved later.
        /// </summary>
        private void ProcessWeldStrokes(Marking.PointF position)
        {
            weldSymbolAboveStrokes = DoWeldSymbolStack(PathSide.Above, ArrowSidePath, position, Weld1.Finish);
            weldSymbolBelowStrokes = DoWeldSymbolStack(PathSide.Below, OtherSidePath, position, Weld1.Finish);
        }

        private void ProcessWeldSizes(Marking.PointF weldSizePosition)
        {
            weldSizeAboveStrokes = DrawWeldSize(weldSizePosition, PathSide.Above, ArrowSidePath);
            weldSizeBelowStrokes = DrawWeldSize(weldSizePosition, PathSide.Below, OtherSidePath);
        }
        /// <summary>
        /// DrawStitchWeld receives this instance and the shared text scale. A missing path leaves
        /// the previous stitch list in place.
        /// </summary>
        private void ProcessStitchWelds(Marking.PointF point)
        {
            var stitchWeldDrawing = new DrawStitchWeld(this);
            
            if (ArrowSidePath != null)
            {
                this.stitchAboveStrokes = stitchWeldDrawing.ProcessStitchWeldPath(point, PathSide.Above,
                    LeaderPointPlacement, ArrowSidePath, TEXTSCALE);
            }

            if (OtherSidePath != null)
            {
                this.stitchBelowStrokes = stitchWeldDrawing.ProcessStitchWeldPath(point, PathSide.Below,
                    LeaderPointPlacement, OtherSidePath, TEXTSCALE);
            }
        }

        /// <summary>
        /// Stitches are placed after the symbols, at the X from
        /// CalculateXStartPositionOfStitchPosition, with the same BASEOFFSET gap from the line as
        /// the sizes.
        /// </summary>
        private void AddStitchDetails(double[] minMaxOfReferenceLine)
        {
            var minMaxOfStitchStrokes = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchAboveStrokes);

            var x = CalculateXStartPositionOfStitchPosition(minMaxOfReferenceLine);

            double y;
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                // For top placements, the shift is line + max + 2. For bottom placements, it is
                // line − min + 2, which puts the minimum 2 past the line.
                y = BASEOFFSET + minMaxOfReferenceLine[2] + minMaxOfStitchStrokes[3];
            }
            else
            {
                y = (BASEOFFSET + minMaxOfReferenceLine[2] - minMaxOfStitchStrokes[2]);
            }
            Translate(stitchAboveStrokes, x, y);

            minMaxOfStitchStrokes = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchAboveStrokes);
            AboveStrokes.AddRange(stitchAboveStrokes);


            minMaxOfStitchStrokes = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchBelowStrokes);
            // The below stitches default to ending 2 short of the line. Top placements use line −
            // min + 2 instead.
            y = (minMaxOfReferenceLine[2] - minMaxOfStitchStrokes[3] - BASEOFFSET);
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                y = (minMaxOfReferenceLine[2] - minMaxOfStitchStrokes[2] + BASEOFFSET);
            }
            Translate(stitchBelowStrokes, x, y);

            BelowStrokes.AddRange(stitchBelowStrokes);
        }

        /// <summary>
        /// Returns the wider of the two stitch groups, measured from their current strokes.
        /// </summary>
        private double MinMaxOfStitchWeldStrokes()
        {
            var stitchAboveStrokesMinMax = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchAboveStrokes);
            var stitchBelowStrokesMinMax = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchBelowStrokes);

            var widthAbove = stitchAboveStrokesMinMax[1] - stitchAboveStrokesMinMax[0];
            var widthBelow = stitchBelowStrokesMinMax[1] - stitchBelowStrokesMinMax[0];
            return Math.Max(widthAbove, widthBelow);
        }

        /// <summary>
        /// For Right, the symbols start BASEOFFSET after the widest size. For example, with a size
        /// start of 103 and a size width 8, x = 113. For Left, the size start is already the left
        /// edge of the size area, and the symbols begin 2 before it.
        /// </summary>
        private double CalculateXStartPositionOfWeldSymbol(double[] minMaxOfReferenceLine)
        {
            var minMaxWidthOfWeldSize = MinMaxOfWeldSizeStrokes();
            var x = CalculateXStartPositionOfWeldSize(minMaxOfReferenceLine, minMaxWidthOfWeldSize);

            if (Direction == XDirection.Right)
            {
                x = x + BASEOFFSET + minMaxWidthOfWeldSize;
            }
            else
            {
                x = x - BASEOFFSET;
            }

            return x;
        }

        /// <summary>
        /// For Right, stitches follow the symbols with a 2 unit gap, for example 113 + 2 + 12 = 127
        /// for a symbol 12 wide. For Left, they sit further toward negative X by the widest stitch
        /// plus the widest symbol. The stitch width is only used in the Left case.
        /// </summary>
        private double CalculateXStartPositionOfStitchPosition(double[] minMaxOfReferenceLine)
        {
            var minMaxWidthOfWeldSymbol = MinMaxOfWeldSymbolStrokes();

            var xstarting = CalculateXStartPositionOfWeldSymbol(minMaxOfReferenceLine);
            
            var stitchAboveStrokesMinMax = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchAboveStrokes);
            var stitchBelowStrokesMinMax = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchBelowStrokes);

            var widthAbove = stitchAboveStrokesMinMax[1] - stitchAboveStrokesMinMax[0];
            var widthBelow = stitchBelowStrokesMinMax[1] - stitchBelowStrokesMinMax[0];
            var maxStitchWidth = Math.Max(widthAbove, widthBelow);


            var x = xstarting;
            if (Direction == XDirection.Right)
            {
                x = x + BASEOFFSET + minMaxWidthOfWeldSymbol;
            }
            else
            {
                x = x - maxStitchWidth - minMaxWidthOfWeldSymbol;
            }
            return x;
        }


        /// <summary>
        /// Takes the maximum over both sides so that both sides reserve the same width.
        /// </summary>
        private double MinMaxOfWeldSizeStrokes()
        {
            var minMaxOfWeldSizesAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSizeAboveStrokes);
            var minMaxOfWeldSizesBelow = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSizeBelowStrokes);

            var widthAbove = minMaxOfWeldSizesAbove[1] - minMaxOfWeldSizesAbove[0];
            var widthBelow = minMaxOfWeldSizesBelow[1] - minMaxOfWeldSizesBelow[0];
            var minMaxWidthOfWeldSize = Math.Max(widthAbove, widthBelow);
            return minMaxWidthOfWeldSize;
        }

        /// <summary>
        /// Public test for stitches offset between the sides. Both weld paths must exist, both
        /// pitches must exceed 0.001, and the offsets must differ by more than 0.001. It reads the
        /// weld's AbovePath and BelowPath, not the swapped side fields.
        /// </summary>
        public bool IsStaggered()
        {
            if (Weld1.AbovePath == null || Weld1.BelowPath == null)
                return false;

            return ((double)Weld1.AbovePath.StitchPitch > 0.001
                    && (double)Weld1.BelowPath.StitchPitch > 0.001)
                   && Math.Abs((double)Weld1.AbovePath.StitchOffset - (double)Weld1.BelowPath.StitchOffset) > 0.001;
        }

        /// <summary>
        /// Width of the wider symbol stack, above or below, from its current strokes.
        /// </summary>
        private double MinMaxOfWeldSymbolStrokes()
        {
            var minMaxOfWSymbolsAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSymbolAboveStrokes);
            var minMaxOfWSymbolsBelow = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSymbolBelowStrokes);

            var widthAbove = minMaxOfWSymbolsAbove[1] - minMaxOfWSymbolsAbove[0];
            var widthBelow = minMaxOfWSymbolsBelow[1] - minMaxOfWSymbolsBelow[0];
            var minMaxWidthOfWeldSize = Math.Max(widthAbove, widthBelow);
            return minMaxWidthOfWeldSize;
        }
        /// <summary>
        /// For Right, sizes start after the starting elements and INITIALSPACE from the line's
        /// minimum X. For example, with minimum X 100 and no starting elements, x = 103. For Left,
        /// the size's left edge is placed so that its right edge ends 3 plus the starting width
        /// before the line's maximum X.
        /// </summary>
        private double CalculateXStartPositionOfWeldSize(double[] minMaxOfReferenceLine, double maxWidthofWeldSize)
        {
            double x;
            var sizeOfFieldWeldSymbol = WidthOfStartingElements();
            if (Direction == XDirection.Right)
            {
                x = sizeOfFieldWeldSymbol + INITIALSPACE + minMaxOfReferenceLine[0];
            }
            else
            {
                x = minMaxOfReferenceLine[1] - INITIALSPACE - sizeOfFieldWeldSymbol - maxWidthofWeldSize;
            }
            return x;
        }


        /// <summary>
        /// Only TopRight and BottomLeft count the field flag and all-round widths. These are the
        /// placements where the arrow base is the end from which sizes are laid out; in the other
        /// two, the flags sit at the far end.
        /// </summary>
        private double WidthOfStartingElements()
        {
            double sizeOfFieldWeldSymbol = 0;
            if (LeaderPointPlacement == LeaderPointPlacement.BottomLeft ||
                LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                var widthOfFieldStroke = fieldStroke.Width;
                var widthOfRoundMarking = allRoundStroke.Width;

                sizeOfFieldWeldSymbol = Math.Max(widthOfFieldStroke, widthOfRoundMarking);
            }
            return sizeOfFieldWeldSymbol;
        }

        /// <summary>
        /// Shifts every point of the given strokes in place by the same offset.
        /// </summary>
        private void Translate(List<Marking.Stroke> strokes, double x, double y)
        {
            foreach (var stroke in strokes)
            {
                foreach (var strokePoint in stroke.StrokePoints)
                {
                    strokePoint.X = strokePoint.X + x;
                    strokePoint.Y = strokePoint.Y + y;
                }
            }
        }

        /// <summary>
        /// Both start at the constant minimums and are overwritten during Draw. Methods called
        /// before that see these defaults.
        /// </summary>
        private double referenceLineLength = REFERENCELENGTH;
        private double arrowLength = ARROWLENGTH;

        /// <summary>
        /// Total length = starting elements + 3, plus the size width, plus 2 + symbol width, plus 2
        /// + stitch width. Any result over 25 is rounded up to a multiple of 5. For example, 3 + 8
        /// + 14 + 12 = 37 becomes 40, while a total of 20 is raised to the 25 minimum.
        /// </summary>
        private double ReferenceLineLengthRequired()
        {
            var minMaxOfWeldSymbolsAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSymbolAboveStrokes);
            var minMaxOfStitchWeldAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchAboveStrokes);

            var minMaxOfWeldSymbolsBelow = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSymbolBelowStrokes);
            var minMaxOfStitchWeldBelow = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchBelowStrokes);

            var minMaxOfWeldSizesAbove = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSizeAboveStrokes);
            var minMaxOfWeldSizesBelow = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldSizeBelowStrokes);

            var minMaxWidthOfWeldSize = WeldDiagramUtilities.GetMaxSymbolLength(minMaxOfWeldSizesAbove, minMaxOfWeldSizesBelow);
            var widthofWeldSymbols = WeldDiagramUtilities.GetMaxSymbolLength(minMaxOfWeldSymbolsAbove, minMaxOfWeldSymbolsBelow);
            var widthofStitchWeld = WeldDiagramUtilities.GetMaxSymbolLength(minMaxOfStitchWeldAbove, minMaxOfStitchWeldBelow);

            var sizeOfStartingElements = GetStartingElementsWidth() + INITIALSPACE;

            // Leaves room for the below group, which Draw shifts along by the size width for AISC
            // staggered welds.
            if (IsAISCStaggeredWeld())
            {
                sizeOfStartingElements += minMaxWidthOfWeldSize + INITIALSPACE;
            }

            if (minMaxWidthOfWeldSize > 0)
            {
                sizeOfStartingElements += minMaxWidthOfWeldSize;
            }
            if (widthofWeldSymbols > 0)
            {
                sizeOfStartingElements += BASEOFFSET + widthofWeldSymbols;
            }
            if (widthofStitchWeld > 0)
            {
                sizeOfStartingElements += BASEOFFSET + widthofStitchWeld;
            }

            if (sizeOfStartingElements > REFERENCELENGTH)
            {
                sizeOfStartingElements = (int)Math.Ceiling(sizeOfStartingElements / 5.0) * 5;
            }

            sizeOfStartingElements = Math.Max(sizeOfStartingElements, REFERENCELENGTH);

            return sizeOfStartingElements;
        }

        /// <summary>
        /// Staggering only changes layout under the AISC standard.
        /// </summary>
        private bool IsAISCStaggeredWeld()
        {
            return IsStaggered() && Options.WeldStandard == Welding.Weld.WeldStandard.AISC;
        }

        /// <summary>
        /// Uses half the all-round stroke's height, which is the circle's radius when it is drawn,
        /// compared with the field flag's width.
        /// </summary>
        private double GetStartingElementsWidth()
        {
            var fieldSizeSymbolWidth = fieldStroke.Width;
            var allRoundWidth = 0.5 * allRoundStroke.Height;
            return Math.Max(fieldSizeSymbolWidth, allRoundWidth);
        }

        /// <summary>
        /// Three points at the top, bottom and top again of a circle of ALLROUNDWELDRADIUS centred
        /// on the arrow base. The stroke returns to its starting point.
        /// </summary>
        private Marking.Stroke DrawAllRoundSymbol()
        {
            var circlePoint = CalculateBaseOfArrowHead();
            var point1 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y + ALLROUNDWELDRADIUS, -ALLROUNDWELDRADIUS);
            var point2 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y - ALLROUNDWELDRADIUS, -ALLROUNDWELDRADIUS);
            var point3 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y + ALLROUNDWELDRADIUS, 0);
            var stroke = new Marking.Stroke {StrokePoints = {point1, point2, point3}};

            return stroke;
        }


        /// <summary>
        /// Draws a flag at the arrow base. The pole is 10 long, the tip is 8 back along the
        /// reference line at 7.5 up, and the flag closes at 5 up. For example, a base of (50, 60)
        /// with BottomRight gives (50,60), (50,70), (42,67.5), (50,65). Top placements flip the Y
        /// sign.
        /// </summary>
        private Marking.Stroke DrawFieldWeldSymbol()
        {
            var circlePoint = CalculateBaseOfArrowHead();
            var directionOffset = 1;
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft ||
                LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                directionOffset = -1;
            }
            var referenceDirection = DirectionOfReferenceLine();
            var point1 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y, 0);
            var point2 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y + directionOffset*10, 0);
            var point3 = new Marking.StrokePoint(circlePoint.X - referenceDirection*8, circlePoint.Y + directionOffset*7.5, 0);
            var point4 = new Marking.StrokePoint(circlePoint.X, circlePoint.Y + directionOffset*5, 0);
            var stroke = new Marking.Stroke {StrokePoints = {point1, point2, point3, point4}};
            return stroke;
        }

        /// <summary>
        /// A missing path gives an empty list, so the width and extent helpers see no strokes on
        /// that side.
        /// </summary>
        private List<Marking.Stroke> DrawWeldSize(Marking.PointF point, PathSide side, Welding.WeldPath path)
        {
            if (path == null)
            {
                return new List<Marking.Stroke>();
            }

            var weldSizeText = WeldSymbols.WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(path.Size, Options.Units, Options.ImperialPrecision);
            var sizeDefinitionLabel = string.Empty;

            // Only ISO fillet welds get a size-definition prefix in front of the size text.
            if (Options.WeldStandard == Welding.Weld.WeldStandard.ISO && path.WeldType == Welding.Weld.WeldTypeEnum.Fillet)
            {
                sizeDefinitionLabel = WeldDiagramUtilities.GetSizeDefinitionLabelForFilletWeld(path.SizeDefinition);
            }

            var stringToDisplay = sizeDefinitionLabel + weldSizeText;
            var drawText = CreateDrawingTextFromString(stringToDisplay, TEXTSCALE);
            var strokes = drawText.Draw(side, Direction, this.LeaderPointPlacement, point);

            var minMaxOfStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);

            // Moves the text so its minimum X is zero. The callers then place it purely by the X
            // start they compute.
            foreach (var stroke in strokes)
            {
                foreach (var strokePoint in stroke.StrokePoints)
                {
                    strokePoint.X = strokePoint.X - minMaxOfStroke[0];
                }
            }
            return strokes;
        }

        /// <summary>
        /// The text starts 5 beyond the reference line's far end, which clears the 5-long tail fork
        /// drawn by DrawTailEnd.
        /// </summary>
        private List<Marking.Stroke> DrawTailText(string tail)
        {
            var referenceDirection = DirectionOfReferenceLine();
            var base1 = CalculateBaseOfReferenceLine();
            base1.X = base1.X - referenceDirection*5;

            var lines = tail.Split('\n').ToList();
            var strokesList = new List<Marking.Stroke>();

            var directionY = CalculateYDirectionOfArrowHead();

            var numberOfLines = lines.Count();

            var position = new Marking.PointF(0.0, 0.0);

            var textStackHeight = TailTextStackHeight(numberOfLines);


            // Centres the block of lines on the reference line. With one line and directionY 1, y
            // = base − 5, so text 10 tall spans from −5 to +5. With two lines, the first sits at
            // +2.5 and the next at −12.5, spanning −12.5 to +12.5.
            var y = directionY * (0.5 * (numberOfLines - 1) * SPACEBETWEENLINES + 0.5 * (numberOfLines - 2) * DEFAULTTEXTHEIGHT) + base1.Y;

            // When the lines step the other way, the start moves by one text height so the block
            // stays centred. For example, one line gives +5 − 10 = −5 again.
            if (directionY < 0)
            {
                y += directionY * DEFAULTTEXTHEIGHT;
            }
            foreach (var line in lines)
            {
                var drawText = CreateDrawingTextFromString(line, TEXTSCALE, bMirrorText);
                var strokes = drawText.Draw(position, bTailTextLeft, TAILHORIZONTALLENGTH + INITIALSPACE);
                var minMaxOfStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);


                // Each line is moved so its own minimum Y lands on y, whatever extent the glyphs
                // have.
                Translate(strokes, base1.X, y - minMaxOfStroke[2]);
                strokesList.AddRange(strokes);
                // Steps by one line height plus spacing, which is 15 units per line.
                y -= directionY*(DEFAULTTEXTHEIGHT + SPACEBETWEENLINES);



            }
            Strokes.AddRange(strokesList);
            return strokesList;



        }

        /// <summary>
        /// For n lines this is 10n + 5(n − 1). For example, 2 lines give 25 and 3 lines give 40.
        /// </summary>
        private static double TailTextStackHeight(int numberOfLines)
        {
            return DEFAULTTEXTHEIGHT*numberOfLines + SPACEBETWEENLINES*(numberOfLines - 1);
        }

        /// <summary>
        /// Draws the fork at the reference line's far end: two legs from the line end, reaching 5
        /// back along the line and 5 above and below it.
        /// </summary>
        private void DrawTailEnd()
        {
            var leftStroke = new Marking.Stroke();

            var refLineBasePoint = CalculateBaseOfReferenceLine();

            var basePoint = new Marking.StrokePoint(refLineBasePoint, 0);

            var referenceDirection = DirectionOfReferenceLine();

            var tailX = refLineBasePoint.X - referenceDirection * TAILHORIZONTALLENGTH;
            // tan 45° is 1 to within rounding, so each leg rises or falls TAILHORIZONTALLENGTH,
            // giving 45 degree legs.
            var tailDeltaY = TAILHORIZONTALLENGTH * Math.Tan(MathUtility.DegreesToRadians(TAILANGLE));
            var tailUpPointY = refLineBasePoint.Y - tailDeltaY;
            var topPoint = new Marking.StrokePoint(tailX, tailUpPointY, 0);

            var tailDownPointY = refLineBasePoint.Y + tailDeltaY;
            var bottomPoint = new Marking.StrokePoint(tailX, tailDownPointY, 0);
            
            leftStroke.StrokePoints.Add(topPoint);
            leftStroke.StrokePoints.Add(basePoint);
            leftStroke.StrokePoints.Add(bottomPoint);
            Strokes.Add(leftStroke);
        }
        

        /// <summary>
        /// Builds one side's symbol and then stacks extra items outward from it: root opening,
        /// groove angle, contour, then finish. Each item is drawn at the origin, mirrored for top
        /// placements where that applies, and placed 2 units beyond the current stack's Y extent.
        /// The stack is re-measured before each item, so later items clear earlier ones.
        /// </summary>
        private List<Marking.Stroke> DoWeldSymbolStack(PathSide side, Welding.WeldPath path, 
            Marking.PointF position, Welding.Weld.WeldFinishEnum finish)
        {
            if (path == null) return new List<Marking.Stroke>();

            var simplifyMarking = false;
            // A null symbol means no weld type symbol applies, and the side gets no strokes at
            // all, not even root opening or angle text.
            var symbol = WeldSymbols.WeldTypeSymbolDescisionMaker.WeldTypeDecisionMaker(path, simplifyMarking);

            if (symbol == null) return new List<Marking.Stroke>();

            var weldStrokes = symbol.Draw(side, this.Direction, this.LeaderPointPlacement, position);

            // The X sign follows Direction, and the Y sign follows the placement and side.
            // Together they choose which edge the extra items align to and which way they stack.
            var weldMarkingsDirectionOffset = WeldSymbols.WeldDrawingSymbolsHelper.GetXAxisDirection(this.Direction);

            var directionOffset = WeldSymbols.WeldDrawingSymbolsHelper.GetYAxisDirection(this.LeaderPointPlacement, side);

            var minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);
            

            var point = new Marking.PointF();

            var grooveAngle = path.GrooveAngle;
            var contour = path.Contour;
            TALLENEX.Shared.Utility.Length rootOpening;
            Welding.Weld.WeldFinishEnum finish1;
            // Only one side receives the root opening and finish; the other gets zero and None.
            FixUpRootOpeningAndFinish(side, out rootOpening, out finish1);


            var pixelOffset = 2.0;
            var y = 0.0;
            var weldMarkinngDirectionOffset1 = 0.0;
            // Shown only when the RootOpeningInWeldMark setting is on and the opening exceeds 0.01
            // mm.
            if (TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.RootOpeningInWeldMark && rootOpening.Millimeters>0.01)
            {
                string stringValue = WeldSymbols.WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(rootOpening, Options.Units, Options.ImperialPrecision);

                var drawText = CreateDrawingTextFromString(stringValue, TEXTSCALE);
                var strokes = drawText.Draw(side, Direction, LeaderPointPlacement, point);


                minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);


                if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
                {
                    WeldDiagramUtilities.Mirror(strokes);
                }

                var minMaxOfStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);


                // When X runs negative, the text's maximum X is aligned with the stack's maximum
                // X, so items line up at the same edge.
                if (weldMarkingsDirectionOffset < 0.0)
                {
                    weldMarkinngDirectionOffset1 = minMachStroke[1] - minMaxOfStroke[1];
                }

                // With a positive Y sign, the text's minimum Y is placed 2 past the stack's
                // maximum. Otherwise, its maximum Y is placed 2 before the stack's minimum.
                if (directionOffset > 0)
                {
                    y = (minMachStroke[3] - minMaxOfStroke[2]) + pixelOffset;
                }

                else
                {
                    y = (minMachStroke[2] - minMaxOfStroke[3]) - pixelOffset;
                }

                Translate(strokes, weldMarkinngDirectionOffset1, y);
                weldStrokes.AddRange(strokes);
            }


            // The groove angle is formatted with the current culture and rounded by
            // RoundStringToDecimalPlaces before it is drawn.
            if (grooveAngle > 0.0)
            {
                var sGrooveAngle = path.GrooveAngle.ToString(System.Globalization.CultureInfo.CurrentCulture);
                WeldSymbols.WeldDrawingSymbolsHelper.RoundStringToDecimalPlaces(ref sGrooveAngle);

                var drawText = CreateDrawingTextFromString(sGrooveAngle, TEXTSCALE);
                var strokes = drawText.Draw(side, Direction, LeaderPointPlacement, point);


                if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
                {
                    WeldDiagramUtilities.Mirror(strokes);
                }

                minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);

                var minMaxOfStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);


                if (weldMarkingsDirectionOffset < 0.0)
                {
                    weldMarkinngDirectionOffset1 = minMachStroke[1] - minMaxOfStroke[1];
                }

                if (directionOffset > 0)
                {
                    y = (minMachStroke[3] - minMaxOfStroke[2]) + pixelOffset;
                }

                else
                {
                    y = (minMachStroke[2] - minMaxOfStroke[3]) - pixelOffset;
                }

                Translate(strokes, weldMarkinngDirectionOffset1, y);
                weldStrokes.AddRange(strokes);
            }
            // The contour is placed by its origin, not its extent. It sits at the stack's edge
            // plus or minus 2, and its X shift starts from zero.
            if (contour != Welding.Weld.WeldContourEnum.None)
            {
                var cotourSymbol = new WeldSymbols.ContourSymbol(contour, point, 0);
                var strokes = cotourSymbol.Draw(side, this.Direction, this.LeaderPointPlacement, point);

                minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);
                weldMarkinngDirectionOffset1 = 0.0;

                var minMaxOfStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);

                if (weldMarkingsDirectionOffset < 0.0)
                {
                    weldMarkinngDirectionOffset1 = minMachStroke[1] - minMaxOfStroke[1];
                }

                if (directionOffset > 0)
                {
                    y = minMachStroke[3] + pixelOffset;
                }

                else
                {
                    y = minMachStroke[2] - pixelOffset;
                }


                Translate(strokes, weldMarkinngDirectionOffset1, y);
                weldStrokes.AddRange(strokes);
            }

            // Under AISC only Chip, Grind and Machine are drawn, as the letters C, G and M. Under
            // other standards only SmoothTransition is drawn, as blended toes. Any other finish
            // adds nothing.
            if (finish1 != Welding.Weld.WeldFinishEnum.None)
            {
                if (this.Options.WeldStandard == Welding.Weld.WeldStandard.AISC)
                {
                    if (finish1 == Welding.Weld.WeldFinishEnum.Chip || 
                        finish1 == Welding.Weld.WeldFinishEnum.Grind ||
                        finish1 == Welding.Weld.WeldFinishEnum.Machine)
                    {
                        string finishText = string.Empty;
                        switch (finish1)
                        {
                            case Welding.Weld.WeldFinishEnum.Grind:
                                finishText = "G";
                                break;
                            case Welding.Weld.WeldFinishEnum.Machine:
                                finishText = "M";
                                break;
                            case Welding.Weld.WeldFinishEnum.Chip:
                                finishText = "C";
                                break;
                        }

                        if (!string.IsNullOrEmpty(finishText))
                        {
                            var drawText = CreateDrawingTextFromString(finishText, TEXTSCALE);
                            var strokes = drawText.Draw(side, Direction, LeaderPointPlacement, point);

                            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft || LeaderPointPlacement == LeaderPointPlacement.TopRight)
                            {
                                WeldDiagramUtilities.Mirror(strokes);
                            }

                            minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);


                            if (directionOffset > 0)
                            {
                                y = minMachStroke[3] + pixelOffset;
                            }

                            else
                            {
                                var minMaxOfFinishStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                                y = (minMachStroke[2] - minMaxOfFinishStroke[3]) - pixelOffset;
                            }
                            Translate(strokes, 0.0, y);
                            weldStrokes.AddRange(strokes);
                        }
                    }
                }
                else if (finish1 == Welding.Weld.WeldFinishEnum.SmoothTransition)
                {
                    // The blended toes are drawn at the method's position argument, not at the
                    // origin used for the text items. They are then shifted only in Y.
                    var smoothTransition =
                        new SupplementarySymbols.DrawBlendedToes();

                    var strokes = smoothTransition.Draw(side,Direction, LeaderPointPlacement, position);
                    minMachStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(weldStrokes);


                    if (directionOffset > 0)
                    {
                        y = minMachStroke[3] + pixelOffset;
                    }

                    else
                    {
                        var minMaxOfFinishStroke = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                        y = (minMachStroke[2] - minMaxOfFinishStroke[3]) - pixelOffset;
                    }
                    Translate(strokes, 0.0, y);
                    weldStrokes.AddRange(strokes);
                }
            }

            return weldStrokes;
        }

        /// <summary>
        /// If the weld has only a below path, the below side gets the weld's root opening and
        /// finish. Otherwise the above side gets them, even when both paths exist. Every other case
        /// leaves zero and None.
        /// </summary>
        private void FixUpRootOpeningAndFinish(PathSide side, out TALLENEX.Shared.Utility.Length rootOpening, out Welding.Weld.WeldFinishEnum finish1)
        {
            rootOpening = (TALLENEX.Shared.Utility.Length)0.0;
            finish1 = Welding.Weld.WeldFinishEnum.None;

             if (Weld1.AbovePath == null && Weld1.BelowPath != null)
            {
                if (side == PathSide.Below)
                {
                    rootOpening= Weld1.RootOpening;
                    finish1 = Weld1.Finish;
                }
            }
            else if (side == PathSide.Above)
            {
                rootOpening = Weld1.RootOpening;
                finish1 = Weld1.Finish;
            }
        }
        /// <summary>
        /// Text is built at the given scale. For Left, the string is reversed and then mirrored in
        /// X so it still reads left to right. For example, "12" becomes "21" and is then flipped.
        /// MirrorY is applied unless flipText is true.
        /// </summary>
        internal DrawText CreateDrawingTextFromString(string textString, double SCALE, bool flipText = false)
        {
            if (Direction == XDirection.Left) // flip the text
            {
                textString = StringUtilites.ReverseString(textString);
            }

            var scribingData = this.scribingData.ConvertStringToScribingData(textString, SCALE);
            if (!flipText)
            {
                scribingData.MirrorY();
            }

            if (Direction == XDirection.Left)
            {
                scribingData.MirrorX();
            }

            return new DrawText(scribingData);
        }
       
        /// <summary>
        /// A single horizontal segment from the arrow base along the reference direction. For a
        /// right placement it runs toward negative X, so the base is its maximum X.
        /// </summary>
        private List<Marking.Stroke> DrawReferenceLine(double length)
        {
            var strokeListUnit = new Marking.Stroke();
            var base1 = CalculateBaseOfArrowHead();
            var basePoint = new Marking.StrokePoint(base1, 0);

            var direction = DirectionOfReferenceLine();
            var bottomPointOfBox = new Marking.StrokePoint(new Marking.PointF(base1.X - direction * length, base1.Y), 0);
            
            strokeListUnit.StrokePoints.Add(basePoint);
            strokeListUnit.StrokePoints.Add(bottomPointOfBox);
            return new List<Marking.Stroke> {strokeListUnit};
        }

        /// <summary>
        /// The leader runs from the arrow tip to the arrow base, and the head is drawn at the tip.
        /// </summary>
        private List<Marking.Stroke> DrawArrow()
        {
            var listOfStrokes = new List<Marking.Stroke>();

            var stroke = new Marking.Stroke();
            var tipStrokePoint = new Marking.StrokePoint(this.arrowTip, 0);
            stroke.StrokePoints.Add(tipStrokePoint);

            var basePoint = CalculateBaseOfArrowHead();

            var baseStrokePoint = new Marking.StrokePoint(basePoint, 0);
            stroke.StrokePoints.Add(baseStrokePoint);
            listOfStrokes.Add(stroke);

            var arrowStroke = DrawArrowHead(tipStrokePoint);
            listOfStrokes.Add(arrowStroke);
            return listOfStrokes;
        }

        /// <summary>
        /// Two barbs of length 5 around the tip. With direction and directionY both 1, they end
        /// near (−4.53, +2.11) and (−2.11, +4.53) from the tip, which is 25 and 65 degrees, either
        /// side of the 45 degree leader.
        /// </summary>
        private Marking.Stroke DrawArrowHead(Marking.StrokePoint point)
        {
            var stroke = new Marking.Stroke();
            var centralPoint = new Marking.StrokePoint(point.X, point.Y, 0);
            var direction = DirectionOfReferenceLine();
            var deviate = MathUtility.DegreesToRadians(-ARROWHEADANGLE - 5);
            var directionY = CalculateYDirectionOfArrowHead();
            var upArrowX = point.X - direction*ARROWHEADLENGTH*Math.Cos(deviate);
            var upArrowY = point.Y - directionY*ARROWHEADLENGTH*Math.Sin(deviate);
            var upArrow = new Marking.StrokePoint(upArrowX, upArrowY, 0);

            deviate = MathUtility.DegreesToRadians(ARROWMINIMUMMANGLE + ARROWHEADANGLE);
            var downArrowX = point.X - direction*ARROWHEADLENGTH*Math.Cos(deviate);
            var downArrowY = point.Y + directionY*ARROWHEADLENGTH*Math.Sin(deviate);
            var bottomArrowHead = new Marking.StrokePoint(downArrowX, downArrowY, 0);

            stroke.StrokePoints.Add(upArrow);
            stroke.StrokePoints.Add(centralPoint);
            stroke.StrokePoints.Add(bottomArrowHead);
            return stroke;
        }

        /// <summary>
        /// Returns +1 for Right (bottom placements) and −1 for Left (top placements). This matches
        /// the Y sign CalculateBaseOfArrowHead uses, so the barbs fold back along the leader.
        /// </summary>
        private int CalculateYDirectionOfArrowHead()
        {
            int directionY = -1;
            if (Direction == XDirection.Right)
            {
                directionY = 1;
            }
            return directionY;
        }

        /// <summary>
        /// Returns +1 for right placements and −1 for left ones. Points along the reference line
        /// are found by subtracting this times the distance from the arrow base.
        /// </summary>
        private int DirectionOfReferenceLine()
        {
            var direction = -1;
            if (LeaderPointPlacement == LeaderPointPlacement.BottomRight ||
                LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                direction = 1;
            }
            return direction;
        }

        /// <summary>
        /// The arrow is lengthened so the below symbol stack and the tail text block clear the 45
        /// degree leader. For example, 3 tail lines give 0.5 × 40 / sin 45° + 2 ≈ 30.3. Results
        /// under 20 fall back to ARROWLENGTH; for example, 2 lines give about 19.7, so 20 is used.
        /// </summary>
        private void CalculateArrowLength(string tailText)
        {
            var arrowLengthWithNoContraints = ARROWLENGTH;

            double arrowLengthBasedOnWeldDimensionsBelow = 0.0;
            if (weldSymbolBelowStrokes != null)
            {
                double width;
                double height;
                this.WeldDiagramUtilities.GetWidthAndHeightOfStrokes(weldSymbolBelowStrokes, out width, out height);
                // Dividing the stack height by sin 45° gives the leader length whose vertical rise
                // equals that height, plus the 2 unit gap.
                arrowLengthBasedOnWeldDimensionsBelow = height / Math.Sin(MathUtility.DegreesToRadians(TAILANGLE)) + BASEOFFSET;
            }
            double arrowLengthBasedOnTailText = 0;
            if (!string.IsNullOrEmpty(tailText))
            {
                var lengthOfCustomTextBlock = TailTextStackHeight(tailText.Split('\n').ToList().Count());
                arrowLengthBasedOnTailText = 0.5 * lengthOfCustomTextBlock /
                          Math.Sin(MathUtility.DegreesToRadians(TAILANGLE)) + BASEOFFSET;
            }

            double longestArrowLength = Math.Max(arrowLengthBasedOnWeldDimensionsBelow, arrowLengthBasedOnTailText);
            this.arrowLength = longestArrowLength > arrowLengthWithNoContraints
                ? longestArrowLength
                : arrowLengthWithNoContraints;
        }

        /// <summary>
        /// The base lies at 45 degrees from the tip. For example, an arrow length of 20 gives 14.14
        /// back along the reference direction and 14.14 in Y, with the Y sign negative for top
        /// placements.
        /// </summary>
        private Marking.PointF CalculateBaseOfArrowHead()
        {
            var referenceDirection = DirectionOfReferenceLine();
            var angle = MathUtility.DegreesToRadians(45);
            var x = arrowTip.X - referenceDirection*this.arrowLength*Math.Cos(angle);

            var directionOffset = 1;
            if (LeaderPointPlacement == LeaderPointPlacement.TopLeft ||
                LeaderPointPlacement == LeaderPointPlacement.TopRight)
            {
                directionOffset = -1;
            }

            var y = arrowTip.Y + directionOffset*this.arrowLength*Math.Sin(angle);
            return new Marking.PointF(x, y);
        }

        /// <summary>
        /// The far end of the reference line. It depends on both arrowLength and
        /// referenceLineLength, so it is only correct after Draw has set them.
        /// </summary>
        private Marking.PointF CalculateBaseOfReferenceLine()
        {
            var base1 = CalculateBaseOfArrowHead();
            var direction = DirectionOfReferenceLine();
            var upLineX = base1.X - direction*referenceLineLength;
            var upLineY = base1.Y;

            return new Marking.PointF(upLineX, upLineY);
        }

        /// <summary>
        /// Created empty in the constructor and filled during Draw. Draw adds their contents to
        /// Strokes, with BelowStrokes possibly shifted first for AISC staggered welds.
        /// </summary>
        public List<Marking.Stroke> AboveStrokes { get; set; }
        public List<Marking.Stroke> BelowStrokes { get; set; }
    }
}
