/*
 * Checks that the XYZ-to-Vector3 conversion keeps coordinates, and that the XYZ comparer tolerates
 * floating rounding but not a difference of 1E-9.
 */
using Autodesk.Revit.DB;
using LorviVia.BIMProject.RevitAddin;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.RevitAddin
{
    public class RevitHelpersTests
    {
        [Fact]
        public void PointConvertsWithTheSameCoordinates()
        {
            Vector3 vector = new XYZ(1.5, -2.25, 3000.125).ToVector3();

            Assert.Equal(1.5, vector.X);
            Assert.Equal(-2.25, vector.Y);
            Assert.Equal(3000.125, vector.Z);
        }

        [Fact]
        public void PointsEqualOnlyWithinRounding()
        {
            RevitXYZEqualityComparer comparer = new RevitXYZEqualityComparer();
            XYZ point = new XYZ(0.3, 1.0, -2.0);

            // 0.1 + 0.2 is 0.30000000000000004 in doubles, one rounding step from 0.3, and still
            // counts as equal.
            Assert.True(comparer.Equals(point, new XYZ(0.1 + 0.2, 1.0, -2.0)));
            // Changing only Z, or below only X, by 1E-9 is enough to break equality.
            Assert.False(comparer.Equals(point, new XYZ(0.3, 1.0, -2.0 + 1E-9)));
            Assert.False(comparer.Equals(point, new XYZ(0.3 + 1E-9, 1.0, -2.0)));
        }
    }
}
