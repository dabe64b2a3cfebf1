/*
 * Checks vector, matrix, quaternion, coordinate system, plane and ray algebra. Between two
 * vectors, * is the cross product and % is the dot product. A matrix or quaternion times a vector
 * applies it to the vector. Near compares vectors within 1e-9 and prints both when they differ.
 */
using System;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Geometry
{
    public class VectorMatrixTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 1e-9, expected + " != " + actual);
        }

        [Fact]
        public void CrossDotAndNormalise()
        {
            Near(Vector3.ZAxis, Vector3.XAxis * Vector3.YAxis);
            Near(-Vector3.ZAxis, Vector3.YAxis * Vector3.XAxis);
            // 1×4 + 2×5 + 3×6 = 32.
            Assert.Equal(32.0, new Vector3(1, 2, 3) % new Vector3(4, 5, 6));

            var v = new Vector3(3, 4, 0);
            // Normalize changes the vector in place and reports success. (3, 4, 0) has length 5,
            // so it becomes (0.6, 0.8, 0), while the zero vector returns false.
            Assert.True(v.Normalize());
            Near(new Vector3(0.6, 0.8, 0), v);
            var zero = Vector3.Zero;
            Assert.False(zero.Normalize());
            // The angle is in degrees and signed by the reference axis: X to Y is +90 about +Z and
            // -90 about -Z.
            Assert.Equal(90.0, Vector3.XAxis.AngleWithVector(Vector3.YAxis, Vector3.ZAxis), 9);
            Assert.Equal(-90.0, Vector3.XAxis.AngleWithVector(Vector3.YAxis, -Vector3.ZAxis), 9);
        }

        [Fact]
        public void ComposedMatrixInvertsAndDecomposes()
        {
            Matrix3 rotation = Matrix3.AxisAngleRotation(new Vector3(1, 2, 2).GetNormalizedCopy(), 0.7);
            // m combines a rotation, a scale of (2, 3, 4) and a translation of (10, -5, 7). Both
            // inverses must take m·p back to p, and decomposing must give back that scale and
            // translation and a rotation that turns X as the original does.
            Matrix4 m = Matrix4.ComposeMatrix(rotation, new Vector3(2, 3, 4), new Vector3(10, -5, 7));
            var p = new Vector3(1.5, -2, 3);

            Matrix4 inverse;
            Assert.True(m.GetInverse(out inverse));
            Near(p, inverse * (m * p));
            Matrix4 affine;
            Assert.True(m.GetInverseAffine(out affine));
            Near(p, affine * (m * p));

            Matrix3 r;
            Vector3 scale, translation;
            m.DecomposeMatrix(out r, out scale, out translation);
            Near(new Vector3(2, 3, 4), scale);
            Near(new Vector3(10, -5, 7), translation);
            Near(rotation * Vector3.XAxis, r * Vector3.XAxis);

            Assert.False(new Matrix4().Invert());
        }

        [Fact]
        public void QuaternionRotatesLikeItsMatrix()
        {
            Quaternion q = Quaternion.AxisAngleRotation(Vector3.ZAxis, Math.PI / 2);
            // A quarter turn about Z takes X to Y, both through the quaternion and through its
            // matrix. Slerp halfway is an eighth turn, so X goes to (1, 1, 0) normalised.
            Near(Vector3.YAxis, q * Vector3.XAxis);
            Near(Vector3.YAxis, q.GetRotationMatrix() * Vector3.XAxis);
            Near(new Vector3(1, 1, 0).GetNormalizedCopy(), Quaternion.Slerp(Quaternion.Identity, q, 0.5, true) * Vector3.XAxis);
            var to = new Vector3(1, 2, 3);
            // GetRotationTo turns Z onto the direction of (1, 2, 3).
            Near(to.GetNormalizedCopy(), Vector3.ZAxis.GetRotationTo(to) * Vector3.ZAxis);
        }

        [Fact]
        public void WorldToUcsAndBack()
        {
            // error starts as Colinear, so reading NoError afterwards shows the constructor set
            // it.
            var error = UCSystem.ErrorCode.Colinear;
            var ucs = new UCSystem(new Vector3(1, 1, 1), new Vector3(1, 5, 1), new Vector3(-3, 2, 1), ref error);
            Assert.Equal(UCSystem.ErrorCode.NoError, error);
            // The origin is (1, 1, 1) and the X axis points toward (1, 5, 1), which is 4 along it,
            // so that point maps to (4, 0, 0).
            Near(new Vector3(4, 0, 0), ucs.WorldToUCS(new Vector3(1, 5, 1)));
            var p = new Vector3(7, -2, 9);
            Near(p, ucs.UCSToWorld(ucs.WorldToUCS(p)));

            // Three points on the X axis are colinear, and the constructor sets error back to
            // Colinear.
            new UCSystem(Vector3.Zero, Vector3.XAxis, 2 * Vector3.XAxis, ref error);
            Assert.Equal(UCSystem.ErrorCode.Colinear, error);
        }

        [Fact]
        public void PlaneMeetsRay()
        {
            // This Plane takes the normal first, then a point, which is z = 5. The ray along (1,
            // 0, 1) from the origin meets it at (5, 0, 5), and the reported distance is 5, not the
            // 5√2 from the origin to that point. A ray along X runs parallel and gives false.
            var plane = new Plane(Vector3.ZAxis, new Vector3(0, 0, 5));
            Vector3 position;
            double distance;
            Assert.True(plane.GetIntersection(new Ray(Vector3.Zero, new Vector3(1, 0, 1)), out position, out distance));
            Near(new Vector3(5, 0, 5), position);
            Assert.Equal(5.0, distance, 9);
            Assert.False(plane.GetIntersection(new Ray(Vector3.Zero, Vector3.XAxis), out position, out distance));

            Vector3 closest;
            // On the ray along X, the point closest to the vertical ray through (3, 1, 4) is (3,
            // 0, 0).
            Assert.True(new Ray(Vector3.Zero, Vector3.XAxis).GetClosestPointOnRay(new Ray(new Vector3(3, 1, 4), Vector3.ZAxis), out closest));
            Near(new Vector3(3, 0, 0), closest);
        }
    }
}
