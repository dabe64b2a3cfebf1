/*
 * Builds a Mark from a string by looking up each character's polylines in a fixed glyph table,
 * parsing their coordinate pairs and placing each glyph one advance further along x. Every point
 * is scaled, has its y negated and gets radius 0, so each stroke is made only of straight
 * segments. The Mark it returns is then moved, mirrored and measured by its own methods.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking
{
    /// <summary>
    /// Turns text into strokes with a single-line font whose capitals are 22 units high and 12
    /// wide. Like a plotter font it is held with y pointing down: the baseline is at 0 and
    /// capitals reach up to -22, so a drawing mirrors it in y to stand it upright.
    /// </summary>
    public class ScribeDataCreator
    {
        /// <summary>
        /// Together these give the advance per character, 12 + 4 = 16 unscaled units, so at scale 2
        /// the third character starts at x = 2 × 16 × 2 = 64.
        /// </summary>
        private const double GlyphWidth = 12.0;
        /// <summary>
        /// The gap follows every character, including the last, but adds no points, so a measured
        /// extent ends at the last glyph's strokes.
        /// </summary>
        private const double GlyphSpacing = 4.0;

        /// <summary>
        /// Each glyph is a list of polylines, written y up as "x,y x,y ...".
        /// </summary>
        private static readonly Dictionary<char, string[]> Glyphs = new Dictionary<char, string[]>
        {
            { '0', new[] { "2,0 10,0 12,3 12,19 10,22 2,22 0,19 0,3 2,0" } },
            { '1', new[] { "3,18 7,22 7,0", "3,0 11,0" } },
            { '2', new[] { "0,18 3,22 9,22 12,18 12,14 0,0 12,0" } },
            { '3', new[] { "0,20 3,22 9,22 12,19 12,14 9,11 4,11", "9,11 12,8 12,3 9,0 3,0 0,2" } },
            { '4', new[] { "9,0 9,22 0,7 12,7" } },
            { '5', new[] { "12,22 1,22 0,12 8,13 12,10 12,3 9,0 3,0 0,2" } },
            { '6', new[] { "11,21 8,22 3,22 0,18 0,3 3,0 9,0 12,3 12,9 9,12 3,12 0,9" } },
            { '7', new[] { "0,22 12,22 4,0" } },
            { '8', new[] { "3,11 0,14 0,19 3,22 9,22 12,19 12,14 9,11 3,11 0,8 0,3 3,0 9,0 12,3 12,8 9,11" } },
            { '9', new[] { "12,13 9,10 3,10 0,13 0,19 3,22 9,22 12,19 12,3 9,0 3,0 1,1" } },
            { 'A', new[] { "0,0 6,22 12,0", "2,8 10,8" } },
            { 'B', new[] { "0,0 0,22 9,22 12,19 12,14 9,11 0,11", "9,11 12,8 12,3 9,0 0,0" } },
            { 'C', new[] { "12,19 9,22 3,22 0,19 0,3 3,0 9,0 12,3" } },
            { 'D', new[] { "0,0 0,22 8,22 12,18 12,4 8,0 0,0" } },
            { 'E', new[] { "12,22 0,22 0,0 12,0", "0,11 8,11" } },
            { 'F', new[] { "12,22 0,22 0,0", "0,11 8,11" } },
            { 'G', new[] { "12,19 9,22 3,22 0,19 0,3 3,0 9,0 12,3 12,10 7,10" } },
            { 'H', new[] { "0,0 0,22", "12,0 12,22", "0,11 12,11" } },
            { 'I', new[] { "6,0 6,22", "3,22 9,22", "3,0 9,0" } },
            { 'J', new[] { "12,22 12,3 9,0 3,0 0,3" } },
            { 'K', new[] { "0,0 0,22", "12,22 0,8", "4,12 12,0" } },
            { 'L', new[] { "0,22 0,0 12,0" } },
            { 'M', new[] { "0,0 0,22 6,10 12,22 12,0" } },
            { 'N', new[] { "0,0 0,22 12,0 12,22" } },
            { 'O', new[] { "3,0 9,0 12,3 12,19 9,22 3,22 0,19 0,3 3,0" } },
            { 'P', new[] { "0,0 0,22 9,22 12,19 12,14 9,11 0,11" } },
            { 'Q', new[] { "3,0 9,0 12,3 12,19 9,22 3,22 0,19 0,3 3,0", "7,5 12,0" } },
            { 'R', new[] { "0,0 0,22 9,22 12,19 12,14 9,11 0,11", "6,11 12,0" } },
            { 'S', new[] { "12,19 9,22 3,22 0,19 0,14 3,11 9,11 12,8 12,3 9,0 3,0 0,3" } },
            { 'T', new[] { "0,22 12,22", "6,22 6,0" } },
            { 'U', new[] { "0,22 0,3 3,0 9,0 12,3 12,22" } },
            { 'V', new[] { "0,22 6,0 12,22" } },
            { 'W', new[] { "0,22 3,0 6,12 9,0 12,22" } },
            { 'X', new[] { "0,0 12,22", "0,22 12,0" } },
            { 'Y', new[] { "0,22 6,11 12,22", "6,11 6,0" } },
            { 'Z', new[] { "0,22 12,22 0,0 12,0" } },
            { 'x', new[] { "1,0 11,14", "1,14 11,0" } },
            { '-', new[] { "2,11 10,11" } },
            { '+', new[] { "6,4 6,18", "0,11 12,11" } },
            { '=', new[] { "0,8 12,8", "0,14 12,14" } },
            { '.', new[] { "5,0 6,0 6,1 5,1 5,0" } },
            { ',', new[] { "6,1 6,0 4,-3" } },
            { ':', new[] { "6,4 6,5", "6,15 6,16" } },
            { '/', new[] { "0,-2 12,24" } },
            { '(', new[] { "8,25 4,18 4,4 8,-3" } },
            { ')', new[] { "4,25 8,18 8,4 4,-3" } },
            { '\'', new[] { "6,22 6,16" } },
            { '"', new[] { "4,22 4,16", "8,22 8,16" } },
            { '°', new[] { "4,22 8,22 8,18 4,18 4,22" } },
        };

        /// <summary>
        /// The strokes of text, scaled by scale and starting at the origin. Lower case letters
        /// other than x are drawn as capitals; characters the font lacks leave a gap.
        /// </summary>
        public Mark ConvertStringToScribingData(string text, double scale)
        {
            // Every polyline of every glyph becomes its own Stroke in this one list, in text
            // order.
            var strokes = new List<Stroke>();
            // Pen position in unscaled font units; it is scaled together with each point's x.
            double x = 0.0;
            // A null text is treated as empty and gives a Mark with no strokes, whose extent is
            // all zeros.
            foreach (char character in text ?? string.Empty)
            {
                // The exact character is tried first, so lower case x keeps its own shorter glyph;
                // any other character falls back to its invariant upper case, so 'b' draws as 'B'.
                char key = Glyphs.ContainsKey(character) ? character : char.ToUpperInvariant(character);
                // Characters still missing, such as a space, add no strokes but still move x on
                // below.
                if (Glyphs.TryGetValue(key, out string[] polylines))
                {
                    foreach (string polyline in polylines)
                    {
                        var stroke = new Stroke();
                        // Points are separated by single spaces and each is "x,y"; parsing with
                        // the invariant culture keeps the decimal point independent of the user's
                        // locale.
                        foreach (string pair in polyline.Split(' '))
                        {
                            string[] coordinates = pair.Split(',');
                            double px = double.Parse(coordinates[0], CultureInfo.InvariantCulture);
                            double py = double.Parse(coordinates[1], CultureInfo.InvariantCulture);
                            // For example, the point 6,22 of 'A' as the second character at scale
                            // 0.5 becomes ((16 + 6) × 0.5, -22 × 0.5) = (11, -11).
                            stroke.StrokePoints.Add(new StrokePoint((x + px) * scale, -py * scale, 0));
                        }
                        strokes.Add(stroke);
                    }
                }
                // The advance is made whether or not a glyph was found, so an unknown character
                // leaves a gap as wide as a letter.
                x += GlyphWidth + GlyphSpacing;
            }
            // The list is stored by the Mark, not copied, so its later Translate and mirror calls
            // move these same points.
            return new Mark(strokes);
        }
    }
}
