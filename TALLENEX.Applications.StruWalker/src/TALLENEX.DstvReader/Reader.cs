/*
 * Reads an NC file's lines into memory and builds a DstvData from them; Read has to come first,
 * since ProcessAsDstvFile works only on the lines the last Read stored. SplitIntoBlocks drops
 * comment and blank lines, collects the ST header lines and cuts the rest into blocks at each
 * two-capital name line, stopping at EN. The header is read by line position, and each block is
 * passed by its name to the contour, hole or mark reader, with KA lines kept as text. Data lines
 * go through Tokenize, which takes off a leading face letter, and ParseNumber, which returns the
 * number and any letters after it, such as notch or slot markers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using static TALLENEX.DSTV.DstvUtility;

namespace TALLENEX.DstvReader
{
    /// <summary>
    /// Reads an NC file: Read takes the lines in, ProcessAsDstvFile turns them into DstvData.
    /// The header (ST) is followed by blocks, each named by two letters at the start of a line:
    /// AK and IK contours, BO holes, KO and PU marking lines, KA bend lines and EN for the end.
    /// Lines starting with ** are comments.
    /// </summary>
    public class Reader
    {
        private readonly List<string> mLines = new List<string>();

        public void Read(string fileName)
        {
            // Clearing first makes a second Read replace the lines instead of appending to them,
            // so one reader can be used for several files.
            mLines.Clear();
            mLines.AddRange(File.ReadAllLines(fileName));
        }

        public DstvData ProcessAsDstvFile()
        {
            var data = new DstvData();
            List<List<string>> blocks = SplitIntoBlocks(out List<string> header);
            ReadHeader(header, data.Header);

            foreach (List<string> block in blocks)
            {
                // Name lines passed IsBlockName, so their first two characters are capitals; a
                // block whose name is not in the switch, such as SI, is split off but dropped
                // here.
                string name = block[0].Substring(0, 2).ToUpperInvariant();
                List<string> lines = block.Skip(1).ToList();
                switch (name)
                {
                    case "AK":
                        data.ExternalContours.AddRange(ReadContours(lines, DstvContour.ContourType.EXTERNAL));
                        break;
                    case "IK":
                        data.InternalContours.AddRange(ReadContours(lines, DstvContour.ContourType.INTERNAL));
                        break;
                    case "BO":
                        // Lines with fewer than three values give null from ReadHole and are left
                        // out.
                        data.Holes.AddRange(lines.Select(ReadHole).Where(hole => hole != null));
                        break;
                    case "KO":
                        data.MarkContours.AddRange(ReadMarks(lines, DstvScribeContour.MarkType.KO));
                        break;
                    case "PU":
                        data.MarkContours.AddRange(ReadMarks(lines, DstvScribeContour.MarkType.PU));
                        break;
                    case "KA":
                        // Bend lines are kept as trimmed text; the writer puts them back under KA
                        // with a two-space indent.
                        data.BendLines.AddRange(lines.Select(line => line.Trim()));
                        break;
                }
            }
            return data;
        }

        /// <summary>
        /// The header lines are the ST block's lines; each further block starts with its name line.
        /// Comment and empty lines are dropped.
        /// </summary>
        private List<List<string>> SplitIntoBlocks(out List<string> header)
        {
            header = new List<string>();
            var blocks = new List<List<string>>();
            List<string> current = null;
            // Lines are kept only in the header or in a block, so data lines after ST-less text
            // and before any block name (current still null) are dropped.
            bool inHeader = false;
            foreach (string rawLine in mLines)
            {
                // Only trailing whitespace goes here, so "AK   " still counts as a name while an
                // indented value line never does.
                string line = rawLine.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("**"))
                {
                    continue;
                }

                if (IsBlockName(line))
                {
                    string name = line.Substring(0, 2).ToUpperInvariant();
                    if (name == "EN")
                    {
                        // Everything after EN is ignored, including any further blocks.
                        break;
                    }
                    // A second ST line switches back to header mode and appends its lines after
                    // the first header's.
                    inHeader = name == "ST";
                    if (!inHeader)
                    {
                        current = new List<string> { line };
                        blocks.Add(current);
                    }
                    continue;
                }

                if (inHeader)
                {
                    // Header lines are trimmed, so only their position in the list decides which
                    // field they fill.
                    header.Add(line.Trim());
                }
                else if (current != null)
                {
                    current.Add(line);
                }
            }
            return blocks;
        }

        private static bool IsBlockName(string line)
        {
            // A block name is exactly two capitals at the very start of the line, alone or
            // followed by whitespace: "AK" and "BO  " qualify, while "ak", " AK" and "AK1" do not.
            return line.Length >= 2 && char.IsLetter(line[0]) && char.IsLetter(line[1]) && char.IsUpper(line[0]) && char.IsUpper(line[1]) &&
                   (line.Length == 2 || char.IsWhiteSpace(line[2]));
        }

        private static void ReadHeader(List<string> lines, DstvHeader header)
        {
            // A missing header line reads as empty text or 0, so a short header still fills every
            // field.
            string Text(int index) => index < lines.Count ? lines[index] : string.Empty;
            double Number(int index) => index < lines.Count ? ParseNumber(lines[index], out string _) : 0.0;

            header.Order = Text(0);
            header.Drawing = Text(1);
            header.Phase = Text(2);
            header.Piece = Text(3);
            header.SteelQuality = Text(4);
            // The quantity is read as a number and truncated, so "2.9" gives 2 and text that is
            // not a number gives 0.
            header.Quantity = (int)Number(5);
            header.Profile = Text(6);
            header.ProfileCode = Text(7);
            header.Length = Number(8);
            header.ProfileHeight = Number(9);
            header.FlangeWidth = Number(10);
            header.FlangeThickness = Number(11);
            header.WebThickness = Number(12);
            header.Radius = Number(13);
            header.WeightPerMetre = Number(14);
            header.PaintingSurfacePerMetre = Number(15);
            header.WebStartMitre = Number(16);
            header.WebEndMitre = Number(17);
            header.FlangeStartMitre = Number(18);
            header.FlangeEndMitre = Number(19);
            for (int i = 0; i < 4; i++)
            {
                header.TextInfo[i] = Text(20 + i);
            }
            // The shape is set last because it needs ProfileCode, ProfileHeight and FlangeWidth
            // already read.
            header.Shape = DstvHeader.ShapeFromProfileCode(header.ProfileCode, header.ProfileHeight, header.FlangeWidth);
        }

        /// <summary>
        /// A block holds one contour per face; a change of face letter starts the next one. A
        /// line without a face letter stays on the face of the line before.
        /// </summary>
        private static List<DstvContour> ReadContours(List<string> lines, DstvContour.ContourType type)
        {
            var contours = new List<DstvContour>();
            DstvContour contour = null;
            // The face carries over from line to line, starting at the front face, so a line
            // without a face letter stays on the face of the line before.
            Face face = Face.FrontFace;
            foreach (string line in lines)
            {
                List<string> tokens = Tokenize(line, ref face);
                // A line with fewer than two values gives no position and is skipped without
                // ending the current contour.
                if (tokens.Count < 2)
                {
                    continue;
                }

                // Lines on faces o, o and v give two contours, the first with two points.
                if (contour == null || contour.Face != face)
                {
                    contour = new DstvContour { Face = face, TypeOfContour = type };
                    contours.Add(contour);
                }

                var point = new DstvContourPoint
                {
                    Face = face,
                    X = ParseNumber(tokens[0], out string xSuffix),
                    Y = ParseNumber(tokens[1], out string _),
                    Radius = tokens.Count > 2 ? ParseNumber(tokens[2], out string _) : 0.0,
                    Bevel = tokens.Skip(3).Select(token => ParseNumber(token, out string _)).ToArray()
                };
                // The notch comes from the letters after X: "120.00t" gives X 120 and a tee notch.
                // The t is checked first, so a value carrying both letters counts as a tee.
                if (xSuffix.Contains("t"))
                {
                    point.Notch = NotchType.Tee;
                }
                else if (xSuffix.Contains("w"))
                {
                    point.Notch = NotchType.WNotch;
                }
                contour.ContourPoints.Add(point);
            }
            return contours;
        }

        /// <summary>
        /// Face, x, y, diameter and depth. A slot follows with the letter l on the depth and then
        /// its length, width and angle.
        /// </summary>
        private static DstvHole ReadHole(string line)
        {
            // Unlike contours and marks, each hole line starts again at the front face, so a line
            // without a face letter is on the front face, not on the face of the line before.
            Face face = Face.FrontFace;
            List<string> tokens = Tokenize(line, ref face);
            if (tokens.Count < 3)
            {
                return null;
            }

            var hole = new DstvHole
            {
                Face = face,
                TypeOfHole = DstvHole.HoleType.CircularHole,
                X = ParseNumber(tokens[0], out string _),
                Y = ParseNumber(tokens[1], out string _),
                Diameter = ParseNumber(tokens[2], out string _)
            };
            if (tokens.Count > 3)
            {
                hole.Depth = ParseNumber(tokens[3], out string depthSuffix);
                // The l on the depth marks a slot only when length and width follow; with fewer
                // values the hole stays round and the l is ignored. The angle is optional and
                // defaults to 0.
                if (depthSuffix.Contains("l") && tokens.Count > 5)
                {
                    hole.IsASlot = true;
                    hole.SlotWidth = ParseNumber(tokens[4], out string _);
                    hole.SlotHeight = ParseNumber(tokens[5], out string _);
                    hole.Angle = tokens.Count > 6 ? ParseNumber(tokens[6], out string _) : 0.0;
                }
            }
            return hole;
        }

        private static List<DstvScribeContour> ReadMarks(List<string> lines, DstvScribeContour.MarkType markType)
        {
            var marks = new List<DstvScribeContour>();
            DstvScribeContour mark = null;
            // Same per-face splitting as ReadContours; every mark of the block takes the block's
            // type.
            Face face = Face.FrontFace;
            foreach (string line in lines)
            {
                List<string> tokens = Tokenize(line, ref face);
                if (tokens.Count < 2)
                {
                    continue;
                }

                if (mark == null || mark.Face != face)
                {
                    mark = new DstvScribeContour(markType) { Face = face };
                    marks.Add(mark);
                }
                mark.MarkPoint.Add(new DstvScribePoint
                {
                    Face = face,
                    X = ParseNumber(tokens[0], out string _),
                    Y = ParseNumber(tokens[1], out string _),
                    Radius = tokens.Count > 2 ? ParseNumber(tokens[2], out string _) : 0.0
                });
            }
            return marks;
        }

        /// <summary>
        /// Splits a data line into its values, taking a leading face letter off into face.
        /// </summary>
        private static List<string> Tokenize(string line, ref Face face)
        {
            List<string> tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Only a single-letter first token counts as a face letter. An unknown letter is still
            // removed but leaves the face as it was: "x 10 20" gives the values 10 and 20 on the
            // previous face.
            if (tokens.Count > 0 && tokens[0].Length == 1 && char.IsLetter(tokens[0][0]))
            {
                Face letterFace = FaceLetters.FromLetter(tokens[0][0]);
                if (letterFace != Face.None)
                {
                    face = letterFace;
                }
                tokens.RemoveAt(0);
            }
            return tokens;
        }

        /// <summary>
        /// Reads the number at the start of a value; the letters after it are returned in suffix.
        /// Text that is not a number reads as 0.
        /// </summary>
        private static double ParseNumber(string token, out string suffix)
        {
            token = token.Trim();
            int end = 0;
            // Scans digits, dots, signs and exponent letters; "5.00l" stops at the l and gives 5
            // with suffix "l".
            while (end < token.Length && (char.IsDigit(token[end]) || token[end] == '.' || token[end] == '-' || token[end] == '+' || token[end] == 'e' || token[end] == 'E'))
            {
                // An exponent letter counts only when a digit or sign follows it.
                if ((token[end] == 'e' || token[end] == 'E') && !(end + 1 < token.Length && (char.IsDigit(token[end + 1]) || token[end + 1] == '-' || token[end + 1] == '+')))
                {
                    // So "2e" reads as 2 with suffix "e", while "1e3" reads as 1000.
                    break;
                }
                end++;
            }
            // The suffix is lowercased, so an upper-case L or T marks a slot or notch as well.
            suffix = token.Substring(end).ToLowerInvariant();
            double value;
            // An empty or invalid scanned part, as in "abc" or "-", gives 0.
            return double.TryParse(token.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }
    }
}
