/*
 * An arc of radius 2 about Z starts on the X axis and sweeps 1.75π. It contains (0, -2, 0), which
 * is 1.5π round from (2, 0, 0), so its distance from the start is 2 × 1.5π = 3π.
 */
using System;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Geometry
{
    public class ArcSegment3Tests
    {
        [Fact]
        public void PointThreeQuartersRoundIsOnTheArc()
        {
            var arc = new ArcSegment3(Vector3.Zero, Vector3.ZAxis, 2, Vector3.XAxis, 1.75 * Math.PI);
            var point = new Vector3(0, -2, 0);
            Assert.True(arc.Contains(point));
            Assert.Equal(3 * Math.PI, arc.DistanceFromStart(point), 9);
        }
    }
}
