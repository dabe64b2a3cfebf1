/*
 * Per-character glyph data: a display list index plus a size, an origin and a move offset in
 * floating-point 2D units.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    public struct CharacterGlyph
    {
        public uint DisplayListIndex;
        public SizeF Size;
        public PointF Origin;
        public PointF Move;
    }
}
