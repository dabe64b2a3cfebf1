/*
 * On a unit circle given as an ellipse with two equal radii, GetLength from 0 to 1.0 must come to
 * 1.0 within three decimals.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Geometry
{
    public class EllipseTests
    {
        [Fact]
        public void LengthOfAnArcStopsAtItsEnd()
        {
            var circle = new Ellipse(Vector3.Zero, Vector3.XAxis, 1, Vector3.YAxis, 1);
            Assert.Equal(1.0, circle.GetLength(0, 1.0), 3);
        }
    }
}
