/*
 * Exercises 2D boolean operations on loops. Intersect replaces its first argument's loop in place
 * and returns a result code, while Subtract writes new loops into a ref array. Corners turns a
 * loop into text of its vertex positions, so the expected strings fix both the start vertex and
 * the order.
 */
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;
using Xunit;

namespace TALLENEX.Tests.Geometry
{
    public class Boolean2DTests
    {
        /// <summary>
        /// Corners are listed counter-clockwise from (x, y); the leading true is passed to
        /// From2DPositions as it stands.
        /// </summary>
        static Loop2 Square(double x, double y, double size)
        {
            return Loop2.From2DPositions(true, new Vector2(x, y), new Vector2(x + size, y), new Vector2(x + size, y + size), new Vector2(x, y + size));
        }

        static string Corners(Loop2 loop)
        {
            return string.Join(" ", loop.Vertices.Select(v => v.Position.X + "," + v.Position.Y));
        }

        [Fact]
        public void IntersectionOfOverlappingRectanglesIsTheSharedSquare()
        {
            Loop2 loop = Square(0, 0, 10);
            Assert.Equal(Boolean2.Result.Success, Boolean2.Intersect(loop, Square(5, 5, 10)));
            // Squares of size 10 at (0,0) and (5,5) share the part from 5 to 10 on both axes; the
            // string also pins which corner comes first.
            Assert.Equal("10,5 10,10 5,10 5,5", Corners(loop));
        }

        [Fact]
        public void DifferenceKeepsThePartOutsideTheOtherRectangle()
        {
            Loop2[] result = null;
            Assert.Equal(Boolean2.Result.Success, Boolean2.Subtract(Square(0, 0, 10), Square(5, 5, 10), ref result));
            Assert.Equal("5,10 0,10 0,0 10,0 10,5", Corners(Assert.Single(result)));

            // The 2 x 2 square lies wholly inside the larger one, so nothing of it is left
            // outside, and this is reported as NoIntersection.
            Assert.Equal(Boolean2.Result.NoIntersection, Boolean2.Subtract(Square(6, 6, 2), Square(0, 0, 10), ref result));
        }

        [Fact]
        public void ArcFromACornerSplitsTheSideItCrosses()
        {
            // The arc about (7,-4) leaves the corner (10,0) and crosses the bottom side again at (4,0).
            Vertex2 corner = new Vertex2(new Vector2(10, 0)), end = new Vertex2(new Vector2(2, -4));
            Loop2 segment = Loop2.FromEdges(new Edge2[] { new ArcEdge2(new Vector2(7, -4), 5, true, corner, end), new LineEdge2(end, corner) });
            Loop2 loop = Square(0, 0, 10);
            Assert.Equal(Boolean2.Result.Success, Boolean2.Intersect(loop, segment));
            // Two vertices remain, the corner at (10,0) and the crossing at (4,0); the edges
            // joining them are not checked.
            Assert.Equal("4,0 10,0", Corners(loop));
        }
    }
}
