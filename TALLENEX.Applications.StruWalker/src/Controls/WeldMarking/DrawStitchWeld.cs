/*
 * Turns a weld path's stitch settings into positioned text strokes for a weld diagram.
 * ProcessStitchWeldPath drops paths with no stitch pitch. DrawStitchText then picks text strings
 * for the diagram's weld standard, draws each one through the diagram's text factory via
 * StitchTextStrokes, and lays the pieces out left to right with a fixed gap. Under ISO, a
 * staggered weld (judged from both sides of the diagram's Weld1) gets two text blocks with a
 * staggered symbol between them; otherwise one line of text is drawn. TopLeft and TopRight
 * placements mirror the strokes before layout.
 */
using TALLENEX.Applications.StruWalker.Controls.Welding;
using System;
using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;
using Weld = TALLENEX.Applications.StruWalker.Controls.Welding.Weld;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.WeldSymbols;
using PointF = TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking.PointF;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// Its only state is the diagram, which supplies options, direction, Weld1 and text creation,
    /// so one instance can serve every path of that diagram.
    /// </summary>
    public class DrawStitchWeld
    {
        private readonly DrawWeldDiagram drawWeldDiagram;

        public DrawStitchWeld(DrawWeldDiagram drawWeldDiagram)
        {
            this.drawWeldDiagram = drawWeldDiagram;
        }

        private bool IsStitchWeld(WeldPath path)
        {
            // A pitch at or below 0.001 counts as no stitching, so a zero or tiny pitch produces
            // no strokes at all.
            return (double)path.StitchPitch > 0.001;
        }

        /// <summary>
        /// Reads the diagram's Weld1, not the path being drawn. The weld is staggered only when
        /// both the above and below paths have a pitch over 0.001 and their offsets differ by more
        /// than 0.001. A missing side counts as zero pitch and offset, so a one-sided weld is never
        /// staggered.
        /// </summary>
        private bool IsStaggered()
        {
            Weld weld = drawWeldDiagram.Weld1;
            double abovestitchLength = weld.AbovePath == null ? 0.0 : (double)weld.AbovePath.StitchPitch;
            double stitchLength = weld.BelowPath == null ? 0.0 : (double)weld.BelowPath.StitchPitch;
            double abovestitchOffset = weld.AbovePath == null ? 0.0 : (double)weld.AbovePath.StitchOffset;
            double stitchOffset = weld.BelowPath == null ? 0.0 : (double)weld.BelowPath.StitchOffset;

            return abovestitchLength > 0.001 && stitchLength > 0.001 && Math.Abs(abovestitchOffset - stitchOffset) > 0.001;
        }

        /// <summary>
        /// Gap in drawing units between neighbouring text and symbol blocks in a stitch label.
        /// </summary>
        private const double OFFSETBETWEENELEMENTS = 3.0;
        private List<Stroke> DrawStitchText(PointF point, PathSide pathSide, LeaderPointPlacement placement, WeldPath path, double scale)
        {
            var strokes = new List<Stroke>();
            List<string> textStrings = StitchWeldText(path);

            // TopLeft and TopRight placements count as a left tail; every block is then mirrored
            // before it is placed.
            bool bTailLeft = placement == LeaderPointPlacement.TopLeft || placement == LeaderPointPlacement.TopRight;
            // The sign of yDirection is only consulted in the mirrored staggered branch, to move
            // the second text 2 units off y = 0.
            double yDirection = WeldSymbols.WeldDrawingSymbolsHelper.GetYAxisDirection(placement, pathSide);

            if (drawWeldDiagram.Options.WeldStandard == Weld.WeldStandard.ISO)
            {
                // Staggered ISO labels keep textStrings[0] (count x length) and textStrings[1]
                // (pitch in brackets) as separate blocks around the staggered symbol.
                if (IsStaggered())
                {
                    List<Stroke> textStrokes = StitchTextStrokes(point, pathSide, placement, scale, textStrings[0]);

                    var staggeredSymbol = new WeldSymbols.DrawStaggeredSymbol();
                    List<Stroke> staggeredStrokes = staggeredSymbol.Draw(pathSide, drawWeldDiagram.Direction, placement, point);

                    List<Stroke> textStrokes2 = StitchTextStrokes(point, pathSide, placement, scale, textStrings[1]);

                    if (bTailLeft)
                    {
                        WeldDiagramUtilities.Mirror(textStrokes2);

                        // Extents arrays are read as [minX, maxX, minY, maxY] throughout this
                        // method.
                        double[] maxMinPointsOfTextStrokes2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(textStrokes2);
                        if (pathSide == PathSide.Above)
                        {
                            if (yDirection < 0)
                            {
                                // Above with a negative y direction: shifts the block so its top
                                // sits at y = -2; e.g. maxY 7 gives a shift of -9.
                                double yTranslation = -maxMinPointsOfTextStrokes2[3] - 2.0;
                                WeldDiagramUtilities.Translate(textStrokes2, 0, yTranslation);
                            }
                        }
                        else
                        {
                            if (yDirection > 0)
                            {
                                // Below with a positive y direction: shifts the block so its
                                // bottom sits at y = 2; e.g. minY -3 gives a shift of +5.
                                double yTranslation = -maxMinPointsOfTextStrokes2[2] + 2.0;
                                WeldDiagramUtilities.Translate(textStrokes2, 0, yTranslation);
                            }
                        }

                        strokes.AddRange(textStrokes2);
                        var maxMinPoints = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);

                        WeldDiagramUtilities.Mirror(staggeredStrokes);
                        var surfaceSymbolSize = WeldDiagramUtilities.MaxMinPointsOfStrokes(staggeredStrokes);
                        // Puts the symbol's left edge 3 units right of the group's right edge and
                        // aligns its bottom with the group's bottom.
                        WeldDiagramUtilities.Translate(staggeredStrokes, maxMinPoints[1] + OFFSETBETWEENELEMENTS - surfaceSymbolSize[0], maxMinPoints[2] - surfaceSymbolSize[2]);


                        strokes.AddRange(staggeredStrokes);

                        var maxMinPoints2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                        WeldDiagramUtilities.Mirror(textStrokes);
                        var surfaceSymbolSize2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(textStrokes);
                        // The first text is shifted right by the group's maxX plus the gap and
                        // bottom-aligned, so the mirrored order is second text, symbol, first
                        // text.
                        WeldDiagramUtilities.Translate(textStrokes, maxMinPoints2[1] + OFFSETBETWEENELEMENTS, maxMinPoints2[2] - surfaceSymbolSize2[2]);

                        strokes.AddRange(textStrokes);
                    }
                    else
                    {
                        var maxMinPoints = WeldDiagramUtilities.MaxMinPointsOfStrokes(textStrokes);
                        // Moves the first text so its lowest point is at y = 0 before anything is
                        // placed beside it.
                        WeldDiagramUtilities.Translate(textStrokes, 0, -maxMinPoints[2]);

                        strokes.AddRange(textStrokes);
                        var maxminPoints2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                        var surfaceSymbolSize2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(staggeredStrokes);

                        // Here the symbol's own minX is not subtracted; it is shifted by the
                        // group's maxX plus the gap, with its bottom aligned to the group's
                        // bottom.
                        WeldDiagramUtilities.Translate(staggeredStrokes, maxminPoints2[1] + OFFSETBETWEENELEMENTS, maxminPoints2[2] - surfaceSymbolSize2[2]); ;
                        strokes.AddRange(staggeredStrokes);

                        maxminPoints2 = WeldDiagramUtilities.MaxMinPointsOfStrokes(strokes);
                        var textStrokes2SizeAndPos = WeldDiagramUtilities.MaxMinPointsOfStrokes(textStrokes2);

                        // The second text follows the symbol with the same gap and bottom
                        // alignment, giving first text, symbol, second text.
                        WeldDiagramUtilities.Translate(textStrokes2, maxminPoints2[1] + OFFSETBETWEENELEMENTS, maxminPoints2[2] - textStrokes2SizeAndPos[2]);
                        strokes.AddRange(textStrokes2);
                    }
                }
                else
                {
                    // Non-staggered ISO joins both strings with no separator, e.g. "7x50" and
                    // "(100)" become "7x50(100)".
                    string textStrings2 = textStrings[0] + textStrings[1];
                    strokes = StitchTextStrokes(point, pathSide, placement, scale, textStrings2);
                    if (bTailLeft)
                    {
                        WeldDiagramUtilities.Mirror(strokes);
                    }
                }
            }
            else
            {
                // Any standard other than ISO takes this branch and builds the AISC length-pitch
                // text directly, without StitchWeldText.
                string textString = CreateAISCStitchWeldText(path);
                var drawingTextStrokes = StitchTextStrokes(point, pathSide, placement, scale, textString);
                if (bTailLeft)
                {
                    WeldDiagramUtilities.Mirror(drawingTextStrokes);
                }
                strokes.AddRange(drawingTextStrokes);
            }

            return strokes;
        }

        /// <summary>
        /// Draws the string with the diagram's text factory at the leader point, then shifts it so
        /// its leftmost x is 0. The layout code depends on that when it offsets blocks by a group's
        /// maxX.
        /// </summary>
        private List<Stroke> StitchTextStrokes(PointF point, PathSide pathSide, LeaderPointPlacement placement, double scale, string stitchText)
        {
            List<Stroke> stitchTextStrokes = drawWeldDiagram.CreateDrawingTextFromString(stitchText, scale, false).Draw(pathSide, drawWeldDiagram.Direction, placement, point);
            // justify to all at left
            double[] stitchMinMax = WeldDiagramUtilities.MaxMinPointsOfStrokes(stitchTextStrokes);
            LeftJustifyText(stitchTextStrokes, stitchMinMax);
            return stitchTextStrokes;
        }

        private static void LeftJustifyText(List<Stroke> stitchTextStrokes, double[] minMax)
        {
            foreach (var stroke in stitchTextStrokes)
            {
                foreach (StrokePoint strokePoint in stroke.StrokePoints)
                {
                    // Subtracts minX from every point, so a block spanning x 12..40 ends up
                    // spanning 0..28; y is left unchanged.
                    strokePoint.X -= minMax[0];
                }
            }
        }

        /// <summary>
        /// ISO yields two strings, AISC one, and any other standard an empty list. DrawStitchText
        /// indexes [0] and [1] only on its ISO branch.
        /// </summary>
        private List<string> StitchWeldText(WeldPath path)
        {
            var textStrings = new List<string>();
            if (drawWeldDiagram.Options.WeldStandard == Weld.WeldStandard.ISO)
            {
                textStrings.Add(CreateISOStitchWeldSeperateWeldsAndLengthText(path));
                textStrings.Add(CreateISOStitchDistanceBetweenWelds(path));
            }
            else if (drawWeldDiagram.Options.WeldStandard == Weld.WeldStandard.AISC)
            {
                textStrings.Add(CreateAISCStitchWeldText(path));
            }

            return textStrings;
        }

        private string CreateAISCStitchWeldText(WeldPath path)
        {
            string stitchLengthString = WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(path.StitchLength, drawWeldDiagram.Options.Units, drawWeldDiagram.Options.ImperialPrecision);
            string stitchPitchString = WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(path.StitchPitch, drawWeldDiagram.Options.Units, drawWeldDiagram.Options.ImperialPrecision);
            // Joins the formatted length and pitch with " - ", e.g. "50 - 100" when the helper
            // returns "50" and "100".
            return stitchLengthString + " - " + stitchPitchString;
        }

        private string CreateISOStitchWeldSeperateWeldsAndLengthText(WeldPath path)
        {
            string stitchLengthString = WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(path.StitchLength, drawWeldDiagram.Options.Units, drawWeldDiagram.Options.ImperialPrecision);
            // The count, a literal x, then the stitch length, e.g. 7 and "50" give "7x50"; a count
            // of 0 still prints as "0x50".
            return GetNumberOfSeperateWeldsInStitchWeld(path) + "x" + stitchLengthString;
        }

        private string CreateISOStitchDistanceBetweenWelds(WeldPath path)
        {
            string stitchPitchString = WeldDrawingSymbolsHelper.GetLengthInWorkingUnits(path.StitchPitch, drawWeldDiagram.Options.Units, drawWeldDiagram.Options.ImperialPrecision);
            // The formatted pitch in parentheses, e.g. "(100)".
            return "(" + stitchPitchString + ")";
        }

        private int GetNumberOfSeperateWeldsInStitchWeld(WeldPath path)
        {
            // Only single-leg paths are counted. Zero legs, several legs, or a pitch or length
            // under 0.001 give 0.
            if (path.WeldLegs.Count != 1) return 0;
            if ((double)path.StitchPitch < 0.001) return 0;
            if ((double)path.StitchLength < 0.001) return 0;

            // Ceiling of (leg length minus offset) divided by (pitch plus length). For example,
            // leg 1000, offset 0, pitch 100 and length 50 give 1000 / 150 = 6.67, so 7.
            // Convert.ToInt32 throws OverflowException if the result is outside int range.
            int numberOfInstances = Convert.ToInt32(Math.Ceiling((path.WeldLegs[0].Length - (double)path.StitchOffset) / ((double)path.StitchPitch + (double)path.StitchLength)));
            return numberOfInstances;
        }

        /// <summary>
        /// Returns an empty list for a non-stitch path; otherwise returns the laid-out stitch label
        /// strokes for the given leader point, side and placement.
        /// </summary>
        public List<Stroke> ProcessStitchWeldPath(PointF point, PathSide side, LeaderPointPlacement placement, WeldPath path, double scale)
        {
            if (!IsStitchWeld(path))
            {
                return new List<Stroke>();
            }

            return DrawStitchText(point, side, placement, path, scale);
        }
    }
}
