/*
 * Checks arc length and parameter lookup on circles and ellipses, each built from a centre, two
 * axis directions and a radius for each axis.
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
            // On the unit circle the length from 0 to 1.0 equals the parameter span of 1, so any
            // larger result would mean the measured arc ran past its end.
            Assert.Equal(1.0, circle.GetLength(0, 1.0), 3);
        }

        [Fact]
        public void NearParameterIsTheRadiansThePositionIsEvaluatedAt()
        {
            var ellipse = new Ellipse(Vector3.Zero, Vector3.XAxis, 2, Vector3.YAxis, 1);
            var point = new Vector3(0, 1, 0);
            // The test does not fix the parameter's value; it evaluates it back to a position and
            // expects zero distance to (0,1,0).
            Assert.Equal(0.0, (ellipse.EvaluatePosition(ellipse.NearParameter(point)) - point).Length(), 6);

            var quarter = new EllipticalArcSegment3(new Ellipse(Vector3.Zero, Vector3.XAxis, 1, Vector3.YAxis, 1), Vector3.XAxis, Vector3.YAxis);
            Assert.Equal(System.Math.PI / 2, quarter.Length, 2);
        }
    }
}
