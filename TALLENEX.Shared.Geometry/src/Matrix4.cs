/*
 * A serializable 4x4 matrix of doubles for 3D transforms, affine and projective. It is built from
 * column-major arrays or from identity-based factories for translation, rotation, scale and their
 * composition, and it multiplies other matrices, Vector3 positions and Vector4 values. The 3x3
 * block is exchanged with Matrix3 through the Matrix3 property, which the compose, decompose and
 * affine inverse routines rely on. Being a struct, Transpose, Invert and InvertAffine change only
 * the copy they are called on, so a matrix read from a property or a readonly field must be stored
 * in a local variable first.
 */
using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A 4x4 matrix acting on column vectors: the upper left 3x3 block is the rotation and scale,
    /// and M14, M24, M34 hold the translation. Arrays are read and written in column-major order,
    /// as Matrix3 does.
    /// </summary>
    [Serializable()]
    public struct Matrix4
    {
        /// <summary>
        /// Mrc is the entry in row r and column c; for an affine matrix the bottom row M41 to M44
        /// is 0, 0, 0, 1.
        /// </summary>
        public double M11, M12, M13, M14;
        public double M21, M22, M23, M24;
        public double M31, M32, M33, M34;
        public double M41, M42, M43, M44;

        /// <summary>
        /// The ones sit at positions 0, 5, 10 and 15, which are the diagonal in row-major and
        /// column-major order alike.
        /// </summary>
        public static readonly Matrix4 Identity = new Matrix4(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        /// <summary>
        /// Reads 16 values in column-major order: values[3] is M41, values[12] is M14.
        /// </summary>
        public Matrix4(double[] values)
        {
            // An array shorter than 16 throws IndexOutOfRangeException; values past the 16th are
            // ignored.
            M11 = values[0]; M21 = values[1]; M31 = values[2]; M41 = values[3];
            M12 = values[4]; M22 = values[5]; M32 = values[6]; M42 = values[7];
            M13 = values[8]; M23 = values[9]; M33 = values[10]; M43 = values[11];
            M14 = values[12]; M24 = values[13]; M34 = values[14]; M44 = values[15];
        }

        #region Properties

        public double this[int i, int j]
        {
            get
            {
                // Row first: [0, 3] is case 3, M14, and [3, 0] is case 12, M41. Only the sum i * 4
                // + j is tested, so [0, 4] reads the same entry as [1, 0].
                switch (i * 4 + j)
                {
                    case 0: return M11;
                    case 1: return M12;
                    case 2: return M13;
                    case 3: return M14;
                    case 4: return M21;
                    case 5: return M22;
                    case 6: return M23;
                    case 7: return M24;
                    case 8: return M31;
                    case 9: return M32;
                    case 10: return M33;
                    case 11: return M34;
                    case 12: return M41;
                    case 13: return M42;
                    case 14: return M43;
                    case 15: return M44;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (i * 4 + j)
                {
                    case 0: M11 = value; return;
                    case 1: M12 = value; return;
                    case 2: M13 = value; return;
                    case 3: M14 = value; return;
                    case 4: M21 = value; return;
                    case 5: M22 = value; return;
                    case 6: M23 = value; return;
                    case 7: M24 = value; return;
                    case 8: M31 = value; return;
                    case 9: M32 = value; return;
                    case 10: M33 = value; return;
                    case 11: M34 = value; return;
                    case 12: M41 = value; return;
                    case 13: M42 = value; return;
                    case 14: M43 = value; return;
                    case 15: M44 = value; return;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The upper left 3x3 block: rotation and scale.
        /// </summary>
        public Matrix3 Matrix3
        {
            // The nine values are passed column by column, M11, M21, M31 first; the setter copies
            // the entries by name and leaves the translation and bottom row as they are.
            get { return new Matrix3(M11, M21, M31, M12, M22, M32, M13, M23, M33); }
            set
            {
                M11 = value.M11; M12 = value.M12; M13 = value.M13;
                M21 = value.M21; M22 = value.M22; M23 = value.M23;
                M31 = value.M31; M32 = value.M32; M33 = value.M33;
            }
        }

        public Vector3 Translation
        {
            // The first three entries of the fourth column; setting them leaves the 3x3 block as
            // it is.
            get { return new Vector3(M14, M24, M34); }
            set
            {
                M14 = value.X;
                M24 = value.Y;
                M34 = value.Z;
            }
        }

        /// <summary>
        /// Each column carries its bottom-row entry as W, which is 0 in an affine matrix.
        /// </summary>
        public Vector4 Column1
        {
            get { return new Vector4(M11, M21, M31, M41); }
            set { M11 = value.X; M21 = value.Y; M31 = value.Z; M41 = value.W; }
        }

        public Vector4 Column2
        {
            get { return new Vector4(M12, M22, M32, M42); }
            set { M12 = value.X; M22 = value.Y; M32 = value.Z; M42 = value.W; }
        }

        public Vector4 Column3
        {
            get { return new Vector4(M13, M23, M33, M43); }
            set { M13 = value.X; M23 = value.Y; M33 = value.Z; M43 = value.W; }
        }

        #endregion

        #region Construction

        public static Matrix4 TranslationMatrix(Vector3 translation)
        {
            // Starting from Identity keeps a unit 3x3 block and the bottom row 0, 0, 0, 1.
            Matrix4 m = Identity;
            m.Translation = translation;
            return m;
        }

        public static Matrix4 RotationMatrix(Matrix3 rotation)
        {
            Matrix4 m = Identity;
            m.Matrix3 = rotation;
            return m;
        }

        public static Matrix4 ScaleMatrix(Vector3 scale)
        {
            Matrix4 m = Identity;
            // The factors sit on the diagonal; a zero factor gives a matrix that Invert refuses.
            m.M11 = scale.X;
            m.M22 = scale.Y;
            m.M33 = scale.Z;
            return m;
        }

        public static Matrix4 ScaleMatrix(double scale)
        {
            return ScaleMatrix(new Vector3(scale, scale, scale));
        }

        /// <summary>
        /// Scales first, then rotates, then translates; DecomposeMatrix splits the result back.
        /// </summary>
        public static Matrix4 ComposeMatrix(Matrix3 rotation, Vector3 scale, Vector3 translation)
        {
            // With the scale on the right of the product, a point is scaled along the local axes
            // before the rotation acts on it; scale (2, 1, 1) doubles the first column of the
            // rotation.
            Matrix3 scaleMatrix = Matrix3.Identity;
            scaleMatrix.M11 = scale.X;
            scaleMatrix.M22 = scale.Y;
            scaleMatrix.M33 = scale.Z;

            Matrix4 m = Identity;
            m.Matrix3 = rotation * scaleMatrix;
            m.Translation = translation;
            return m;
        }

        /// <summary>
        /// Rotation by angle radians about the axis through the given point.
        /// </summary>
        public static Matrix4 RotationAboutAxis(Vector3 point, Vector3 axis, double angle)
        {
            // Applied to a point, the product works from right to left: it moves the axis through
            // the origin, rotates about the normalized axis, then moves back, so any point on the
            // axis stays where it is.
            return TranslationMatrix(point) * RotationMatrix(Matrix3.AxisAngleRotation(axis.GetNormalizedCopy(), angle)) * TranslationMatrix(-point);
        }

        #endregion

        #region Operations

        /// <summary>
        /// Splits an affine matrix into rotation, scale and translation, as ComposeMatrix builds it.
        /// </summary>
        public void DecomposeMatrix(out Matrix3 rotation, out Vector3 scale, out Vector3 translation)
        {
            // Only the 3x3 block and the translation are read; the bottom row is not checked.
            Matrix3.DecomposeMatrix(out rotation, out scale);
            translation = Translation;
        }

        public bool IsAffine()
        {
            // The comparisons are exact, so a bottom row carrying a rounding error such as 1e-17
            // counts as not affine.
            return M41 == 0d && M42 == 0d && M43 == 0d && M44 == 1d;
        }

        public void Transpose()
        {
            // Only the six pairs above the diagonal are visited; visiting every pair would swap
            // each one twice and undo the transpose.
            for (int i = 0; i < 4; ++i)
            {
                for (int j = i + 1; j < 4; ++j)
                {
                    double temp = this[i, j];
                    this[i, j] = this[j, i];
                    this[j, i] = temp;
                }
            }
        }

        /// <summary>
        /// Inverts the matrix in place. A singular matrix is left unchanged and false is returned.
        /// </summary>
        public bool Invert()
        {
            Matrix4 inverse;
            if (GetInverse(out inverse))
            {
                // Assigning to this replaces all sixteen fields at once.
                this = inverse;
                return true;
            }
            return false;
        }

        /// <summary>
        /// As Invert, for a matrix whose bottom row is (0, 0, 0, 1).
        /// </summary>
        public bool InvertAffine()
        {
            Matrix4 inverse;
            if (GetInverseAffine(out inverse))
            {
                this = inverse;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The full inverse by cofactors. On failure the out value is the identity.
        /// </summary>
        public bool GetInverse(out Matrix4 inverse)
        {
            // s0 to s5 are the 2x2 determinants of rows 1 and 2, and c0 to c5 those of rows 3 and
            // 4, one for each pair of columns; the determinant below is their Laplace expansion,
            // and every cofactor reuses the same twelve values.
            double s0 = M11 * M22 - M21 * M12;
            double s1 = M11 * M23 - M21 * M13;
            double s2 = M11 * M24 - M21 * M14;
            double s3 = M12 * M23 - M22 * M13;
            double s4 = M12 * M24 - M22 * M14;
            double s5 = M13 * M24 - M23 * M14;

            double c5 = M33 * M44 - M43 * M34;
            double c4 = M32 * M44 - M42 * M34;
            double c3 = M32 * M43 - M42 * M33;
            double c2 = M31 * M44 - M41 * M34;
            double c1 = M31 * M43 - M41 * M33;
            double c0 = M31 * M42 - M41 * M32;

            double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            // Fails when |det| times double.MaxValue is 1 or less, that is when |det| is below
            // about 5.6e-309, so 1 / det cannot overflow; a NaN det fails too, because every
            // comparison with NaN is false.
            if (!(Math.Abs(det) * double.MaxValue > 1d))
            {
                // An out parameter must be assigned on every path, so the identity is given here.
                inverse = Identity;
                return false;
            }
            double invDet = 1d / det;

            // Each entry is the adjugate term for its position: three entries of one row or column
            // times the c or s values of the rows not used, then scaled by 1 / det.
            inverse.M11 = (M22 * c5 - M23 * c4 + M24 * c3) * invDet;
            inverse.M12 = (-M12 * c5 + M13 * c4 - M14 * c3) * invDet;
            inverse.M13 = (M42 * s5 - M43 * s4 + M44 * s3) * invDet;
            inverse.M14 = (-M32 * s5 + M33 * s4 - M34 * s3) * invDet;

            inverse.M21 = (-M21 * c5 + M23 * c2 - M24 * c1) * invDet;
            inverse.M22 = (M11 * c5 - M13 * c2 + M14 * c1) * invDet;
            inverse.M23 = (-M41 * s5 + M43 * s2 - M44 * s1) * invDet;
            inverse.M24 = (M31 * s5 - M33 * s2 + M34 * s1) * invDet;

            inverse.M31 = (M21 * c4 - M22 * c2 + M24 * c0) * invDet;
            inverse.M32 = (-M11 * c4 + M12 * c2 - M14 * c0) * invDet;
            inverse.M33 = (M41 * s4 - M42 * s2 + M44 * s0) * invDet;
            inverse.M34 = (-M31 * s4 + M32 * s2 - M34 * s0) * invDet;

            inverse.M41 = (-M21 * c3 + M22 * c1 - M23 * c0) * invDet;
            inverse.M42 = (M11 * c3 - M12 * c1 + M13 * c0) * invDet;
            inverse.M43 = (-M41 * s3 + M42 * s1 - M43 * s0) * invDet;
            inverse.M44 = (M31 * s3 - M32 * s1 + M33 * s0) * invDet;
            return true;
        }

        /// <summary>
        /// The inverse of an affine matrix: the inverted 3x3 block, and the translation taken back
        /// through it. The bottom row of the result is (0, 0, 0, 1). On failure the out value is
        /// the identity.
        /// </summary>
        public bool GetInverseAffine(out Matrix4 inverse)
        {
            Matrix3 inverse3;
            // Set before the test, so the out value is also the identity on failure.
            inverse = Identity;
            // Here Matrix3 is the property, the 3x3 block of this matrix; the bottom row is not
            // read.
            if (!Matrix3.GetInverse(out inverse3))
                return false;
            inverse.Matrix3 = inverse3;
            // With the inverted block R' and translation t, a point p maps back as R'(p - t), so
            // the new translation is -R't; a pure translation by (1, 2, 3) gives (-1, -2, -3).
            inverse.Translation = -(inverse3 * Translation);
            return true;
        }

        /// <summary>
        /// Column-major, as the array constructor reads it.
        /// </summary>
        public double[] ToArray()
        {
            // Uses the order the array constructor reads, so new Matrix4(m.ToArray()) gives back
            // m.
            return new double[16] { M11, M21, M31, M41, M12, M22, M32, M42, M13, M23, M33, M43, M14, M24, M34, M44 };
        }

        /// <summary>
        /// Column-major, as OpenGL takes it.
        /// </summary>
        public float[] ToFloatArray()
        {
            // Each entry is rounded to float, about seven significant digits.
            return new float[16] { (float)M11, (float)M21, (float)M31, (float)M41, (float)M12, (float)M22, (float)M32, (float)M42,
                (float)M13, (float)M23, (float)M33, (float)M43, (float)M14, (float)M24, (float)M34, (float)M44 };
        }

        #endregion

        #region Operators

        public static Matrix4 operator *(Matrix4 m1, Matrix4 m2)
        {
            // new Matrix4() starts with every entry zero, and each entry is then written through
            // the indexer.
            Matrix4 ret = new Matrix4();
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    // Row i of m1 times column j of m2, so in m1 * m2 applied to a point, m2 acts
                    // first; TranslationMatrix(t) * RotationMatrix(r) rotates and then translates.
                    ret[i, j] = m1[i, 0] * m2[0, j] + m1[i, 1] * m2[1, j] + m1[i, 2] * m2[2, j] + m1[i, 3] * m2[3, j];
                }
            }
            return ret;
        }

        /// <summary>
        /// Transforms a position (W = 1). When the bottom row gives a W other than 0 or 1, as a
        /// projection does, the result is divided by it.
        /// </summary>
        public static Vector3 operator *(Matrix4 m, Vector3 v)
        {
            // The point is taken with W = 1, so the fourth column adds the translation.
            Vector3 ret = new Vector3(
                m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Z + m.M14,
                m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Z + m.M24,
                m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Z + m.M34);
            // For an affine matrix w is exactly 1 and the division is skipped; a w of 0 leaves the
            // result undivided instead of dividing by zero.
            double w = m.M41 * v.X + m.M42 * v.Y + m.M43 * v.Z + m.M44;
            if (w != 1d && w != 0d)
            {
                ret = ret / w;
            }
            return ret;
        }

        public static Vector4 operator *(Matrix4 m, Vector4 v)
        {
            // No division by W here: the raw homogeneous result is returned, so a direction with W
            // = 0 is rotated and scaled but not translated.
            return new Vector4(
                m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Z + m.M14 * v.W,
                m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Z + m.M24 * v.W,
                m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Z + m.M34 * v.W,
                m.M41 * v.X + m.M42 * v.Y + m.M43 * v.Z + m.M44 * v.W);
        }

        #endregion
    }
}
