/*
 * Turns a DstvData into the lines of an NC file in the block order the reader splits back apart:
 * the ST header, AK and IK contours, one BO block of holes, KO or PU marking lines, comment blocks
 * with their marks, KA bend lines and EN. Write only hands the list from ToLines to
 * File.WriteAllLines. Every number passes through Number, so values always carry two decimals and
 * a dot whatever the machine's culture. Notch letters after a contour X and the slot letter after
 * a hole depth are suffixes that the reader's ParseNumber splits back off.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TALLENEX.StruCam;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// Writes NC data as an NC file, in the layout the reader takes in: the header, then the
    /// contours, holes and marking lines. The items of a comment block follow a comment line that
    /// says what they are.
    /// </summary>
    public static class DstvWriter
    {
        public static void Write(DstvData data, string fileName)
        {
            // WriteAllLines creates the file or overwrites one already there.
            File.WriteAllLines(fileName, ToLines(data));
        }

        public static List<string> ToLines(DstvData data)
        {
            // Every data line is indented by two spaces, so its first character is never a letter
            // and the reader's IsBlockName can't mistake a value such as a profile name starting
            // with two capitals and a space for a block name.
            var lines = new List<string> { "ST" };
            DstvHeader header = data.Header;
            lines.Add("  " + header.Order);
            lines.Add("  " + header.Drawing);
            lines.Add("  " + header.Phase);
            lines.Add("  " + header.Piece);
            lines.Add("  " + header.SteelQuality);
            lines.Add("  " + header.Quantity.ToString(CultureInfo.InvariantCulture));
            lines.Add("  " + header.Profile);
            lines.Add("  " + header.ProfileCode);
            foreach (double value in new[] { header.Length, header.ProfileHeight, header.FlangeWidth, header.FlangeThickness, header.WebThickness,
                                             header.Radius, header.WeightPerMetre, header.PaintingSurfacePerMetre, header.WebStartMitre,
                                             header.WebEndMitre, header.FlangeStartMitre, header.FlangeEndMitre })
            {
                lines.Add("  " + Number(value));
            }
            lines.AddRange(header.TextInfo.Select(text => "  " + text));

            // Each contour gets its own AK line, so two contours on the same face still come back
            // as two; within one block the reader only starts a new contour when the face letter
            // changes.
            foreach (DstvContour contour in data.ExternalContours)
            {
                lines.Add("AK");
                lines.AddRange(contour.ContourPoints.Select(ContourLine));
            }
            foreach (DstvContour contour in data.InternalContours)
            {
                lines.Add("IK");
                lines.AddRange(contour.ContourPoints.Select(ContourLine));
            }
            // All holes share one BO block, written only when there is at least one hole.
            if (data.Holes.Count > 0)
            {
                lines.Add("BO");
                lines.AddRange(data.Holes.Select(HoleLine));
            }

            // Marks held by a comment block are written under that block's comment line, so any of
            // them also listed in MarkContours is skipped here and written once.
            var inBlocks = new HashSet<DstvScribeContour>(data.CommentBlocks.SelectMany(block => block.ItemsInBlock.OfType<DstvScribeContour>()));
            foreach (DstvScribeContour mark in data.MarkContours.Where(m => !inBlocks.Contains(m)))
            {
                AddMark(lines, mark);
            }
            foreach (DstvCommentBlock block in data.CommentBlocks)
            {
                // The comment text is the block data's own text when there is some, otherwise the
                // block type's name; the reader drops ** lines, so these marks read back as
                // ordinary KO or PU marks.
                lines.Add("** " + (block.BlockData != null ? block.BlockData.ToCommentText() : block.TypeOfBlock.ToString()));
                foreach (DstvScribeContour mark in block.ItemsInBlock.OfType<DstvScribeContour>())
                {
                    AddMark(lines, mark);
                }
            }
            if (data.BendLines.Count > 0)
            {
                lines.Add("KA");
                lines.AddRange(data.BendLines.Select(line => "  " + line));
            }
            lines.Add("EN");
            return lines;
        }

        /// <summary>
        /// A marking line goes to a PU block when it is a powder mark and to a KO block otherwise.
        /// </summary>
        private static void AddMark(List<string> lines, DstvScribeContour mark)
        {
            // A mark with no points writes nothing, not even an empty KO or PU line.
            if (mark.MarkPoint.Count == 0)
            {
                return;
            }
            lines.Add(mark.TypeOfMark == DstvScribeContour.MarkType.PU ? "PU" : "KO");
            foreach (DstvScribePoint point in mark.MarkPoint)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0} {1,10} {2,10} {3,10}",
                    FaceLetters.ToLetter(mark.Face), Number(point.X), Number(point.Y), Number(point.Radius)));
            }
        }

        private static string ContourLine(DstvContourPoint point)
        {
            // The notch letter goes straight after the X value, so X 120 with a tee notch gives
            // "120.00t"; the width of 10 then pads number and letter together.
            string notch = point.Notch == DstvUtility.NotchType.Tee ? "t" : point.Notch == DstvUtility.NotchType.WNotch ? "w" : string.Empty;
            string line = string.Format(CultureInfo.InvariantCulture, "  {0} {1,10} {2,10} {3,10}",
                FaceLetters.ToLetter(point.Face), Number(point.X) + notch, Number(point.Y), Number(point.Radius));
            // Bevels follow as extra columns, each right-aligned in 10 characters; the reader
            // takes every token after the radius as a bevel.
            foreach (double bevel in point.Bevel)
            {
                line += " " + Number(bevel).PadLeft(10);
            }
            return line;
        }

        private static string HoleLine(DstvHole hole)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "  {0} {1,10} {2,10} {3,10}",
                FaceLetters.ToLetter(hole.Face), Number(hole.X), Number(hole.Y), Number(hole.Diameter));
            // A slot writes its depth with the letter l, for example "0.00l", then length, width
            // and angle; ReadHole needs the l plus at least two more values to read it back as a
            // slot.
            if (hole.IsASlot)
            {
                line += string.Format(CultureInfo.InvariantCulture, " {0}l {1,10} {2,10} {3,10}", Number(hole.Depth), Number(hole.SlotWidth), Number(hole.SlotHeight), Number(hole.Angle));
            }
            else if (hole.Depth != 0.0)
            {
                line += " " + Number(hole.Depth).PadLeft(10);
            }
            return line;
        }

        private static string Number(double value)
        {
            // Rounds to two decimals: 12.5 gives "12.50" and -3 gives "-3.00".
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
