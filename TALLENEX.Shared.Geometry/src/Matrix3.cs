using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// The Matrix3 class, defines a 3x3 matrix, used to transform vectors from and to linear coordinates.
    /// </summary>
    [Serializable()]
    public struct Matrix3
    {
        /// <summary>
        /// The M11 member program.
        /// </summary>
        public double M11;
        /// <summary>
        /// The M12 member program.
        /// </summary>
        public double M12;
        /// <summary>
        /// The M13 member program.
        /// </summary>
        public double M13;

        /// <summary>
        /// The M21 member program.
        /// </summary>
        public double M21;
        /// <summary>
        /// The M22 member program.
        /// </summary>
        public double M22;
        /// <summary>
        /// The M23 member program.
        /// </summary>
        public double M23;

        /// <summary>
        /// The M31 member program.
        /// </summary>
        public double M31;
        /// <summary>
        /// The M32 member program.
        /// </summary>
        public double M32;
        /// <summary>
        /// The M33 member program.
        /// </summary>
        public double M33;

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix3"/> struct.
        /// </summary>
        /// <param name="values">The values.</param>
        public Matrix3(double[,] values)
        {
            // The two-dimensional array is indexed [row, column], unlike the flat array
            // constructor.
            M11 = values[0, 0];
            M12 = values[0, 1];
            M13 = values[0, 2];

            M21 = values[1, 0];
            M22 = values[1, 1];
            M23 = values[1, 2];

            M31 = values[2, 0];
            M32 = values[2, 1];
            M33 = values[2, 2];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix3"/> struct.
        /// </summary>
        /// <param name="values">The values.</param>
        public Matrix3(double[] values)
        {
            // The flat array is read in column-major order, matching ToArray. Example: values[3]
            // is M12, not M21.
            M11 = values[0];
            M21 = values[1];
            M31 = values[2];

            M12 = values[3];
            M22 = values[4];
            M32 = values[5];

            M13 = values[6];
            M23 = values[7];
            M33 = values[8];
        }

        /// <summary>
        /// Parameters follow the same column-major order as the array constructor: first column,
        /// then second, then third.
        /// </summary>
        public Matrix3(double m11, double m21, double m31, double m12, double m22, double m32, double m13, double m23, double m33)
        {
            M11 = m11;
            M21 = m21;
            M31 = m31;
            M12 = m12;
            M22 = m22;
            M32 = m32;
            M13 = m13;
            M23 = m23;
            M33 = m33;
        }

        #region Properties

        /// <summary>
        /// Identity matrix.
        /// </summary>
        public static readonly Matrix3 Identity = new Matrix3(
            new double[,] {   { 1d, 0d, 0d },
                                  { 0d, 1d, 0d },
                                  { 0d, 0d, 1d } });

        /// <summary>
        /// Gets or sets the Matrix value at a particular Row and Column.
        /// </summary>
        public double this[int i, int j]
        {
            get
            {
                // Indices are zero-based [row, column]. Any value outside 0..2 for either index
                // throws IndexOutOfRangeException.
                switch (i)
                {
                    case 0:
                        switch (j)
                        {
                            case 0:
                                return M11;
                            case 1:
                                return M12;
                            case 2:
                                return M13;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    case 1:
                        switch (j)
                        {
                            case 0:
                                return M21;
                            case 1:
                                return M22;
                            case 2:
                                return M23;
                            default:
                                throw new IndexOutOfRangeException();
                        }

                    case 2:
                        switch (j)
                        {
                            case 0:
                                return M31;
                            case 1:
                                return M32;
                            case 2:
                                return M33;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (i)
                {
                    case 0:
                        switch (j)
                        {
                            case 0:
                                M11 = value;
                                return;
                            case 1:
                                M12 = value;
                                return;
                            case 2:
                                M13 = value;
                                return;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    case 1:
                        switch (j)
                        {
                            case 0:
                                M21 = value;
                                return;
                            case 1:
                                M22 = value;
                                return;
                            case 2:
                                M23 = value;
                                return;
                            default:
                                throw new IndexOutOfRangeException();
                        }

                    case 2:
                        switch (j)
                        {
                            case 0:
                                M31 = value;
                                return;
                            case 1:
                                M32 = value;
                                return;
                            case 2:
                                M33 = value;
                                return;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }

        public Vector3 Column1
        {
            get
            {
                return new Vector3(M11, M21, M31);
            }
            set
            {
                M11 = value.X;
                M21 = value.Y;
                M31 = value.Z;
            }
        }

        public Vector3 Column2
        {
            get
            {
                return new Vector3(M12, M22, M32);
            }
            set
            {
                M12 = value.X;
                M22 = value.Y;
                M32 = value.Z;
            }
        }

        public Vector3 Column3
        {
            get
            {
                return new Vector3(M13, M23, M33);
            }
            set
            {
                M13 = value.X;
                M23 = value.Y;
                M33 = value.Z;
            }
        }

        #endregion


        #region Operations

        public static Matrix3 operator *(Matrix3 m1, Matrix3 m2)
        {
            // ret starts as all zeros, so += here acts as a plain assignment. Each entry is row i
            // of m1 dotted with column j of m2.
            Matrix3 ret = new Matrix3();
            ret.M11 += m1.M11 * m2.M11 + m1.M12 * m2.M21 + m1.M13 * m2.M31;
            ret.M12 += m1.M11 * m2.M12 + m1.M12 * m2.M22 + m1.M13 * m2.M32;
            ret.M13 += m1.M11 * m2.M13 + m1.M12 * m2.M23 + m1.M13 * m2.M33;

            ret.M21 += m1.M21 * m2.M11 + m1.M22 * m2.M21 + m1.M23 * m2.M31;
            ret.M22 += m1.M21 * m2.M12 + m1.M22 * m2.M22 + m1.M23 * m2.M32;
            ret.M23 += m1.M21 * m2.M13 + m1.M22 * m2.M23 + m1.M23 * m2.M33;

            ret.M31 += m1.M31 * m2.M11 + m1.M32 * m2.M21 + m1.M33 * m2.M31;
            ret.M32 += m1.M31 * m2.M12 + m1.M32 * m2.M22 + m1.M33 * m2.M32;
            ret.M33 += m1.M31 * m2.M13 + m1.M32 * m2.M23 + m1.M33 * m2.M33;
            return ret;
        }

        public static Vector3 operator *(Matrix3 matrix, Vector3 position)
        {
            Vector3 ret = Vector3.Zero;
            // The vector is treated as a column on the right: each output component is one matrix
            // row dotted with position.
            ret.X += position.X * matrix.M11 + position.Y * matrix.M12 + position.Z * matrix.M13;
            ret.Y += position.X * matrix.M21 + position.Y * matrix.M22 + position.Z * matrix.M23;
            ret.Z += position.X * matrix.M31 + position.Y * matrix.M32 + position.Z * matrix.M33;
            return ret;
        }

        /// <summary>
        /// Transpose the matrix.
        /// </summary>
        public void Transpose()
        {
            for (int i = 0; i < 3; ++i)
            {
                // j starts at i + 1 so each off-diagonal pair is swapped exactly once. Covering
                // the full range would swap every pair twice and leave the matrix unchanged.
                for (int j = i+1; j < 3; ++j)
                {
                    double temp = this[i, j];
                    this[i, j] = this[j, i];
                    this[j, i] = temp;
                }
            }
        }

        /// <summary>
        /// Invert the matrix.
        /// </summary>
        ///<returns>Returns true if the matrix could be inverted</returns>
        public bool Invert()
        {
            Matrix3 inverse;
           
            // If inversion fails, this matrix is left unchanged; it is only overwritten after
            // GetInverse succeeds.
            if (GetInverse(out inverse))
            {
                this = inverse;
                return true;
            }
            return false;
        }

        public bool GetInverse(out Matrix3 inverse)
        {
            // These nine cofactors form the adjugate, which is already transposed: inverse.M21
            // holds the cofactor of M12, not of M21. Scaling it by 1 / det gives the inverse.
            inverse.M11 = this.M22 * this.M33 - this.M23 * this.M32;
            inverse.M12 = this.M13 * this.M32 - this.M12 * this.M33;
            inverse.M13 = this.M12 * this.M23 - this.M13 * this.M22;
            inverse.M21 = this.M23 * this.M31 - this.M21 * this.M33;
            inverse.M22 = this.M11 * this.M33 - this.M13 * this.M31;
            inverse.M23 = this.M13 * this.M21 - this.M11 * this.M23;
            inverse.M31 = this.M21 * this.M32 - this.M22 * this.M31;
            inverse.M32 = this.M12 * this.M31 - this.M11 * this.M32;
            inverse.M33 = this.M11 * this.M22 - this.M12 * this.M21;

            // Expanding along the first row with the first column of the adjugate gives the
            // determinant. It is the same value Determinant() returns, without computing the
            // cofactors twice.
            double d = M11 * inverse.M11 + M12 * inverse.M21 + M13 * inverse.M31;
            // The inverse is accepted only while |d| * MaxValue exceeds 1, so 1 / d on the next
            // line cannot overflow to infinity. A determinant of exactly zero, or smaller in size
            // than 1 / MaxValue, takes the else branch.
            if (Math.Abs(d) * double.MaxValue > 1d)
            {
                double scale = 1d / d;
                for(int i=0; i<3; ++i)
                    for (int j = 0; j < 3; ++j)
                        inverse[i,j] *= scale;

                return true;
            }
            else
            {
                // On failure the out value is the identity rather than the partial adjugate, so
                // callers that ignore the return value still get a usable matrix.
                inverse = Identity;
                return false;
            }
        }

        /// <summary>
        /// Return the Determinant of the 3 by 3 Matrix.
        /// </summary>
        public double Determinant()
        {
            // Cofactor expansion along the first row. Example: the identity gives 1 * 1 = 1.
            double D1 = (M22 * M33 - M23 * M32);
            double D2 = (M23 * M31 - M21 * M33);
            double D3 = (M21 * M32 - M22 * M31);
            return M11 * D1 + M12 * D2 + M13 * D3;
        }

        #endregion

        #region Euler angles

        /// <summary>
        /// Returns the Euler angles from this matrix
        /// </summary>
        /// <param name="angleX">Rotation about the X axis, in radians.</param>
        /// <param name="angleY">Rotation about the Y axis, in radians.</param>
        /// <param name="angleZ">Rotation about the Z axis, in radians.</param>
        /// <returns>Returns true if the solution is unique</returns>
        public bool GetEulerAnglesXYZ(out double angleX, out double angleY, out double angleZ)
        {
            // For R = X * Y * Z, the first row is (cosY cosZ, -cosY sinZ, sinY), so M13 is sinY.
            // The input is not clamped, so a value pushed past ±1 by rounding makes Asin return
            // NaN. NaN fails both comparisons below and falls into the last branch.
            angleY = Math.Asin(M13);
            if (angleY < (Math.PI / 2))
            {
                if (angleY > -(Math.PI / 2))
                {
                    // Valid only while cosY is nonzero. M23 = -cosY sinX and M33 = cosY cosX, so
                    // the cosY factor cancels inside Atan2.
                    angleX = Math.Atan2(-M23, M33);
                    angleZ = Math.Atan2(-M12, M11);
                    return true;
                }
                else
                {
                    // not a unique solution
                    angleX = Math.Atan2(M21, M22);
                    // At ±90° about Y, only a combination of the X and Z angles is determined, so
                    // Z is fixed at 0 and the whole remainder is put into X.
                    angleZ = 0;
                    angleX = angleZ - angleX;
                    return false;
                }
            }
            else
            {
                // not a unique solution
                angleX = Math.Atan2(M21, M22);
                angleZ = 0;
                angleX = angleX - angleZ;
                return false;
            }
        }

        /// <summary>
        /// Returns the Euler angles from this matrix
        /// </summary>
        /// <param name="angleX">Rotation about the X axis, in radians.</param>
        /// <param name="angleY">Rotation about the Y axis, in radians.</param>
        /// <param name="angleZ">Rotation about the Z axis, in radians.</param>
        /// <returns>Returns true if the solution is unique</returns>
        public bool GetEulerAnglesZYX(out double angleX, out double angleY, out double angleZ)
        {
            // For R = Z * Y * X, M31 is -sinY. It is clamped to [-1, 1] so that rounding just past
            // ±1 does not make Asin return NaN.
            double Clamp = -M31;
            if (Clamp < -1)
                Clamp = -1;
            else if (Clamp > 1)
                Clamp = 1;

            angleY = Math.Asin(Clamp);
            if (angleY < (Math.PI / 2))
            {
                if (angleY > -(Math.PI / 2))
                {
                    // M32 = cosY sinX, M33 = cosY cosX, M21 = cosY sinZ, M11 = cosY cosZ. The cosY
                    // factor cancels while it is nonzero.
                    angleX = Math.Atan2(M32, M33);
                    angleZ = Math.Atan2(M21, M11);
                    return true;
                }
                else
                {
                    // not a unique solution
                    angleX = Math.Atan2(M12, -M13);
                    angleZ = 0;
                    angleX = angleZ - angleX;
                    return false;
                }
            }
            else
            {
                // not a unique solution
                angleX = Math.Atan2(M12, M13);
                angleZ = 0;
                angleX = angleX - angleZ;
                return false;
            }

        }

        #endregion

        #region Convert to quaternion

        /// <summary>
        /// Gets the quaternion from this rotation matrix
        /// </summary>
        public Quaternion GetQuaternion()
        {
            Quaternion quaternion;
            // The trace decides which quaternion component is computed from a square root. Picking
            // the largest one keeps the divisor s away from zero. Example: the identity has sum 3,
            // s = sqrt(4) * 2 = 4, W = 1 and X = Y = Z = 0.
            double sum = this.M11 + this.M22 + this.M33;
            if (sum > 0)
            {
                // Here s equals 4W. The other components are differences of off-diagonal pairs
                // divided by s.
                double s = Math.Sqrt(sum + 1) * 2;
                quaternion.W = 0.25 * s;
                s = 1 / s;
                quaternion.X = (this.M32 - this.M23) * s;
                quaternion.Y = (this.M13 - this.M31) * s;
                quaternion.Z = (this.M21 - this.M12) * s;
            }
            else if (this.M11 > this.M22 && this.M11 > this.M33)
            {
                double s = Math.Sqrt(1.0 + this.M11 - this.M22 - this.M33) * 2;
                quaternion.X = 0.25 * s;
                s = 1 / s;
                quaternion.W = (this.M32 - this.M23) * s;
                quaternion.Y = (this.M12 + this.M21) * s;
                quaternion.Z = (this.M13 + this.M31) * s;
            }
            else if (this.M22 > this.M33)
            {
                double s = Math.Sqrt(1.0 + this.M22 - this.M11 - this.M33) * 2;
                quaternion.Y = 0.25 * s;
                s = 1 / s;
                quaternion.W = (this.M13 - this.M31) * s;
                quaternion.X = (this.M12 + this.M21) * s;
                quaternion.Z = (this.M23 + this.M32) * s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + this.M33 - this.M11 - this.M22) * 2;
                quaternion.Z = 0.25 * s;
                s = 1 / s;
                quaternion.W = (this.M21 - this.M12) * s;
                quaternion.X = (this.M13 + this.M31) * s;
                quaternion.Y = (this.M23 + this.M32) * s;
            }
            return quaternion;
        }

        #endregion

        #region Decompose matrix functions

        /// <summary>
        /// Decompose this transformation matrix into its transformation matrix, and scale, shear, and rotation matrices.
        /// </summary>
        /// <param name="rotation">Rotation matrix</param>
        /// <param name="scale">Scale matrix</param>
        public void DecomposeMatrix(out Matrix3 rotation, out Vector3 scale)
        {
            Vector3 shear;
            DecomposeMatrix(out rotation, out scale, out shear);
        }

        /// <summary>
        /// Decompose this transformation matrix into its transformation matrix, and scale, shear, and rotation matrices.
        /// </summary>
        /// <param name="rotation">Rotation matrix</param>
        /// <param name="scale">Scale matrix</param>
        /// <param name="shear">Shear matrix</param>
        public void DecomposeMatrix(out Matrix3 rotation, out Vector3 scale, out Vector3 shear)
        {
            // Gram-Schmidt on the columns. Column 1 keeps its direction. Column 2 and then column
            // 3 have the parts along earlier columns removed, and each is normalized. A
            // zero-length column makes Invn infinite and the outputs NaN.
            double Rn, Invn, N;

            // Normalize column 1 
            Rn = Math.Sqrt(M11 * M11 + M21 * M21 + M31 * M31);
            Invn = 1.0 / Rn;
            rotation.M11 = M11 * Invn;
            rotation.M21 = M21 * Invn;
            rotation.M31 = M31 * Invn;

            double dDot1 = rotation.M11 * M12 + rotation.M21 * M22 + rotation.M31 * M32;
            rotation.M12 = M12 - dDot1 * rotation.M11;
            rotation.M22 = M22 - dDot1 * rotation.M21;
            rotation.M32 = M32 - dDot1 * rotation.M31;

            // Normalize column 2
            Rn = Math.Sqrt(rotation.M12 * rotation.M12 + rotation.M22 * rotation.M22 + rotation.M32 * rotation.M32);
            Invn = 1.0 / Rn;
            rotation.M12 *= Invn;
            rotation.M22 *= Invn;
            rotation.M32 *= Invn;

            // Compute column 3
            double vDot2 = rotation.M11 * M13 + rotation.M21 * M23 + rotation.M31 * M33;
            rotation.M13 = M13 - vDot2 * rotation.M11;
            rotation.M23 = M23 - vDot2 * rotation.M21;
            rotation.M33 = M33 - vDot2 * rotation.M31;

            //Compute column 3
            double wDot2 = rotation.M12 * M13 + rotation.M22 * M23 + rotation.M32 * M33;
            // Column 3 is reduced against column 1 first and then against column 2. This works
            // only because column 2 was normalized just above.
            rotation.M13 -= wDot2 * rotation.M12;
            rotation.M23 -= wDot2 * rotation.M22;
            rotation.M33 -= wDot2 * rotation.M32;

            //Normalize column 3
            Rn = Math.Sqrt(rotation.M13 * rotation.M13 + rotation.M23 * rotation.M23 + rotation.M33 * rotation.M33);
            Invn = 1.0 / Rn;
            rotation.M13 *= Invn;
            rotation.M23 *= Invn;
            rotation.M33 *= Invn;

            //Check for left-handed coordinate system:  A left-handed coordinate system will have a scale factor of -1, which must be removed

            Matrix3 temp = new Matrix3();

            // This is the determinant of the orthonormal result, so it is +1 or -1. Negating all
            // nine entries of a 3x3 matrix flips the sign of its determinant, so after the flip
            // rotation is a proper rotation. The reflection then shows up as negated scale values.
            N = rotation.M11 * rotation.M22 * rotation.M33 + rotation.M12 * rotation.M23 * rotation.M31 + rotation.M13 * rotation.M21 * rotation.M32
              - rotation.M13 * rotation.M22 * rotation.M31 - rotation.M12 * rotation.M21 * rotation.M33 - rotation.M11 * rotation.M23 * rotation.M32;

            if (N < 0.0)
            {
                for (int i = 0; i < 3; ++i)
                    for (int j = 0; j < 3; ++j)
                        rotation[i, j] = -rotation[i, j];
            }

            // temp holds the upper triangle of rotation transposed times this matrix. Its diagonal
            // is the scale, and its off-diagonal entries divided by scale give the shear.
            temp.M11 = rotation.M11 * M11 + rotation.M21 * M21 + rotation.M31 * M31;
            temp.M12 = rotation.M11 * M12 + rotation.M21 * M22 + rotation.M31 * M32;
            temp.M22 = rotation.M12 * M12 + rotation.M22 * M22 + rotation.M32 * M32;

            temp.M13 = rotation.M11 * M13 + rotation.M21 * M23 + rotation.M31 * M33;
            temp.M23 = rotation.M12 * M13 + rotation.M22 * M23 + rotation.M32 * M33;
            temp.M33 = rotation.M13 * M13 + rotation.M23 * M23 + rotation.M33 * M33;

            scale.X = temp.M11;
            scale.Y = temp.M22;
            scale.Z = temp.M33;

            // shear.X and shear.Y are divided by scale[0], and shear.Z by scale[1]. A zero scale
            // gives infinite or NaN shear.
            N = 1.0 / scale[0];
            shear.X = temp.M12 * N;
            shear.Y = temp.M13 * N;
            shear.Z = temp.M23 / scale[1];
        }

        #endregion

        #region Matrix to array functions

        /// <summary>
        /// Return the Elements of the matrix as a linear Vector.
        /// </summary>
        public double[] ToArray()
        {
            // Column-major, so passing the result to the double[] constructor rebuilds an equal
            // matrix.
            return new double[9] { M11, M21, M31, M12, M22, M32, M13, M23, M33 };
        }

        /// <summary>
        /// Return the Elements of the matrix as a linear float32 Vector.
        /// </summary>
        public float[] ToFloatArray()
        {
            // Same column-major order as ToArray. Each element is narrowed to float, so precision
            // is lost.
            return new float[9] { (float)M11, (float)M21, (float)M31, (float)M12, (float)M22, (float)M32, (float)M13, (float)M23, (float)M33 };
        }

        #endregion

        #region Comparison operators

        /// <summary>
        /// Overloaded == Function.
        /// </summary>
        public static bool operator ==(Matrix3 m1, Matrix3 m2)
        {
            // Equality is decided column by column through Vector3 ==.
            return m1.Column1 == m2.Column1 && m1.Column2 == m2.Column2 && m1.Column3 == m2.Column3;
        }

        /// <summary>
        /// Overloaded !=  Function.
        /// </summary>
        public static bool operator !=(Matrix3 m1, Matrix3 m2)
        {
            return !(m1 == m2);
        }
        
        #endregion

        #region Rotations
        
        /// <summary>
        /// A matrix that represents a rotation about a given axis, in radians
        /// </summary>
        /// <param name="axis">vector representing axis to rotate about, expected to be normalized</param>
        /// <param name="angle">Represents angle in radians to about specified axis</param>
        /// <returns>The rotation matrix</returns>
        public static Matrix3 AxisAngleRotation(Vector3 axis, double angle)
        {
            Matrix3 ret;

            // Rodrigues' formula, which assumes a unit axis; a longer axis also scales the result.
            // Example: axis (0, 0, 1) with angle π/2 gives M12 = -1, M21 = 1 and M33 = 1, the same
            // as ZRotation(π/2).
            double Cos = System.Math.Cos(angle);
            double Sin = Math.Sin(angle);
            double InvCos = 1 - Cos;
            double SqX = axis.X * axis.X;
            double SqY = axis.Y * axis.Y;
            double SqZ = axis.Z * axis.Z;
            double xy = axis.X * axis.Y * InvCos;
            double xz = axis.X * axis.Z * InvCos;
            double yz = axis.Y * axis.Z * InvCos;
            double xs = axis.X * Sin;
            double ys = axis.Y * Sin;
            double zs = axis.Z * Sin;


            ret.M11 = SqX * InvCos + Cos;
            ret.M12 = xy - zs;
            ret.M13 = xz + ys;

            ret.M21 = xy + zs;
            ret.M22 = SqY * InvCos + Cos;
            ret.M23 = yz - xs;

            ret.M31 = xz - ys;
            ret.M32 = yz + xs;
            ret.M33 = SqZ * InvCos + Cos;

            return ret;
        }


        /// <summary>
        /// Creates a Rotation Matrix about the x axis (pitch)
        /// </summary>
        /// <param name="angle">Angle in radians</param>
        /// <returns>Matrix</returns>
        public static Matrix3 XRotation(double angle)
        {
            Matrix3 m = Matrix3.Identity;
            double cos = System.Math.Cos(angle);
            double sin = Math.Sin(angle);

            // A positive angle turns Y toward Z for column vectors. Example: XRotation(π/2) * (0,
            // 1, 0) gives (0, 0, 1), up to rounding.
            m.M22 = cos;
            m.M23 = -sin;
            m.M32 = sin;
            m.M33 = cos;
            return m;
        }

        /// <summary>
        /// Creates a Rotation Matrix about the Y axis (yaw)
        /// </summary>
        /// <param name="angle">Angle in radians</param>
        /// <returns>Matrix</returns>
        public static Matrix3 YRotation(double angle)
        {
            Matrix3 m = Matrix3.Identity;
            double cos = System.Math.Cos(angle);
            double sin = Math.Sin(angle);

            m.M11 = cos;
            // The sin sign sits on M13, not M31. This turns Z toward X for a positive angle.
            m.M13 = sin;
            m.M31 = -sin;
            m.M33 = cos;
            return m;
        }

        /// <summary>
        /// Creates a Rotation Matrix about the Z axis (roll)
        /// </summary>
        /// <param name="angle">Angle in radians</param>
        /// <returns>Matrix</returns>
        public static Matrix3 ZRotation(double angle)
        {
            Matrix3 m = Matrix3.Identity;
            double cos = System.Math.Cos(angle);
            double sin = Math.Sin(angle);

            m.M11 = cos;
            m.M12 = -sin;
            m.M21 = sin;
            m.M22 = cos;
            return m;
        }

        /// <summary>
        /// Creates a Rotation Matrix from Euler angles as the product R(X) * R(Y) * R(Z).
        /// </summary>
        /// <param name="angleX">Pitch (X) angle in radians</param>
        /// <param name="angleY">Yaw (Y) angle in radians</param>
        /// <param name="angleZ">Roll (Z) angle in radians</param>
        /// <returns>Matrix</returns>
        public static Matrix3 EulerAnglesXYZ(double angleX, double angleY, double angleZ)
        {
            // Applied to a column vector, Z acts first, then Y, then X. GetEulerAnglesXYZ reads
            // the angles back from this same product.
            return Matrix3.XRotation(angleX) * (Matrix3.YRotation(angleY) * Matrix3.ZRotation(angleZ));
        }

        /// <summary>
        /// Creates a Rotation Matrix from Euler angles as the product R(Z) * R(Y) * R(X).
        /// </summary>
        /// <param name="angleX">Pitch (X) angle in radians</param>
        /// <param name="angleY">Yaw (Y) angle in radians</param>
        /// <param name="angleZ">Roll (Z) angle in radians</param>
        /// <returns>Matrix</returns>
        public static Matrix3 EulerAnglesZYX(double angleX, double angleY, double angleZ)
        {
            // Applied to a column vector, X acts first, then Y, then Z. GetEulerAnglesZYX reads
            // the angles back from this same product.
            return ZRotation(angleZ) * (Matrix3.YRotation(angleY) * XRotation(angleX));

        }

        #endregion
        
        #region Axes

        /// <summary>
        /// Creates a matrix from three axes, each axis becomes a column in the matrix.
        /// </summary>
        /// <param name="xAxis">The new Column1</param>
        /// <param name="yAxis">The new Column2</param>
        /// <param name="zAxis">The new Column3</param>
        /// <returns>Matrix</returns>
        public static Matrix3 AxesRotation(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            // The columns are copied as given; nothing makes them orthonormal.
            Matrix3 m = new Matrix3();
            m.Column1 = xAxis;
            m.Column2 = yAxis;
            m.Column3 = zAxis;
            return m;
        }        
        
        #endregion
        
        #region Overrides

        public override bool Equals(Object obj)
        {
            // Any object that is not a boxed Matrix3, including null, is unequal.
            if (!(obj is Matrix3)) return false;
            return (this == (Matrix3)obj);
        }

        public override int GetHashCode()
        {
            // Matrices that compare equal must give equal hashes, so this has to stay in step with
            // == over the same three columns. XOR gives the same hash when columns are swapped.
            return Column1.GetHashCode()^Column2.GetHashCode()^Column3.GetHashCode();
        }
        
        #endregion
    }
}
