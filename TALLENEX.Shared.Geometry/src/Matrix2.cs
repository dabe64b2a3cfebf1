/*
 * A 2x2 matrix of doubles used for 2D linear maps such as the rotations that turn rectangle
 * corners in the intersection tests. The fields hold entries by row then column, and the indexer
 * maps [i, j] onto them, so multiplication, transpose and inversion are written as index loops.
 * The double[] constructor and ToArray use column order (M11, M21, M12, M22), while the double[,]
 * constructor uses row order, so the two array forms are not interchangeable. Equality compares
 * the two columns exactly, and the hash combines the column hashes.
 */
#region Using directives

using System;

#endregion

namespace TALLENEX.Shared.Geometry
{
    [Serializable()]
    public struct Matrix2
    {
        public double M11;
        public double M12;
        public double M21;
        public double M22;
        
        public static readonly Matrix2 Identity = new Matrix2( new double[,]{ { 1, 0 },{ 0, 1 } } );

        public Matrix2( double[,] values )
        {
            M11 = values[ 0, 0 ];
            M12 = values[ 0, 1 ];
            M21 = values[ 1, 0 ];
            M22 = values[ 1, 1 ];
        }

        /// <summary>
        /// Reads the array in column order, so {1, 2, 3, 4} gives M11 = 1, M21 = 2, M12 = 3, M22 =
        /// 4, with (1, 2) as the first column.
        /// </summary>
        public Matrix2( double[] values )
        {
            M11 = values[ 0 ];
            M21 = values[ 1 ];
            M12 = values[ 2 ];
            M22 = values[ 3 ];
        }

        /// <summary>
        /// The arguments are also in column order: the second argument sets M21, not M12.
        /// </summary>
        public Matrix2( double m11, double m21, double m12, double m22 )
        {
            M11 = m11;
            M21 = m21;
            M12 = m12;
            M22 = m22;
        }

        /// <summary>
        /// Row index i and column index j must each be 0 or 1; any other value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public double this[ int i, int j ]
        {
            get
            {
                switch( i )
                {
                    case 0:
                        switch( j )
                        {
                            case 0:
                                return M11;
                            case 1:
                                return M12;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    case 1:
                        switch( j )
                        {
                            case 0:
                                return M21;
                            case 1:
                                return M22;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch( i )
                {
                    case 0:
                        switch( j )
                        {
                            case 0:
                                M11 = value;
                                break;
                            case 1:
                                M12 = value;
                                break;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                        break;
                    case 1:
                        switch( j )
                        {
                            case 0:
                                M21 = value;
                                break;
                            case 1:
                                M22 = value;
                                break;
                            default:
                                throw new IndexOutOfRangeException();
                        }
                        break;
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }

        public Vector2 Column1
        {
            get
            {
                return new Vector2( M11, M21 );
            }
            set
            {
                this.M11 = value.X;
                this.M21 = value.Y;
            }
        }
        public Vector2 Column2
        {
            get
            {
                return new Vector2( M12, M22 );
            }
            set
            {
                this.M12 = value.X;
                this.M22 = value.Y;
            }
        }

        public double Determinant
        {
            get
            {
                return M11 * M22 - M12 * M21;
            }
        }

        public static Matrix2 operator *( Matrix2 m1, Matrix2 m2 )
        {
            Matrix2 matrix;

            // The product starts as all zeros so that each entry can be summed through the
            // indexer: result[i, j] is m1[i, 0] * m2[0, j] + m1[i, 1] * m2[1, j].
            matrix = new Matrix2();
            for( int i = 0; i < 2; i++ )
            {
                for( int j = 0; j < 2; j++ )
                {
                    for( int k = 0; k < 2; k++ )
                    {
                        matrix[ i, j ] = matrix[ i, j ] + m1[ i, k ] * m2[ k, j ];
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Treats the vector as a column, so the result's X is M11 * x + M12 * y and its Y is M21 *
        /// x + M22 * y.
        /// </summary>
        public static Vector2 operator *( Matrix2 matrix, Vector2 position )
        {
            Vector2 result = Vector2.Zero;

            for( int i = 0; i < 2; i++ )
            {
                for( int j = 0; j < 2; j++ )
                {
                    result[ i ] += position[ j ] * matrix[ i, j ];
                }
            }
            return result;
        }

        public void Transpose()
        {
            // For a 2x2 matrix only the pair (0, 1) is visited, so this exchanges M12 and M21 in
            // place and leaves the diagonal alone.
            for( int i = 0; i < 2; i++ )
            {
                for( int j = i + 1; j < 2; j++ )
                {
                    double temp = this[ i, j ];
                    this[ i, j ] = this[ j, i ];
                    this[ j, i ] = temp;
                }
            }
        }

        /// <summary>
        /// When the matrix is singular this instance keeps its old values and false is returned.
        /// </summary>
        public bool Invert()
        {
            Matrix2 inverse;
            if( GetInverse( out inverse ) )
            {
                this = inverse;
                return true;
            }
            return false;
        }

        public bool GetInverse( out Matrix2 inverse )
        {
            double determinant = Determinant;
            // A determinant below 1e-9 in magnitude counts as singular, and the out value becomes
            // the all-zero matrix.
            if( Math.Abs( determinant ) < 1e-9 )
            {
                inverse = new Matrix2();
                return false;
            }
            // Example: for M11 = 2, M22 = 4 and zero off-diagonal entries, the determinant is 8
            // and scale is 0.125, giving M11 = 0.5 and M22 = 0.25.
            double scale = 1.0 / determinant;
            inverse.M11 = this.M22 * scale;
            inverse.M12 = -this.M12 * scale;
            inverse.M21 = -this.M21 * scale;
            inverse.M22 = this.M11 * scale;
            return true;
        }

        public static Matrix2 Rotation( double angle )
        {
            Matrix2 rotation;
            
            // Example: an angle of pi / 2 gives M11 = 0, M12 = -1, M21 = 1, M22 = 0, which maps
            // (1, 0) to (0, 1).
            double cosAngle = Math.Cos( angle );
            double sinAngle = Math.Sin( angle );
            rotation.M11 = cosAngle;
            rotation.M12 = -sinAngle;
            rotation.M21 = sinAngle;
            rotation.M22 = cosAngle;

            return rotation;
        }

        public double[] ToArray()
        {
            // Uses the same column order as the double[] constructor, so passing this array back
            // to that constructor rebuilds the same matrix.
            return new double[]
            {
                M11, M21,
                M12, M22
            };
        }
        
        public static bool operator ==( Matrix2 m1, Matrix2 m2 )
        {
            // The columns are compared with no tolerance, so two matrices that differ only by
            // rounding are not equal.
            return m1.Column1 == m2.Column1 && m1.Column2 == m2.Column2;
        }

        public static bool operator !=( Matrix2 m1, Matrix2 m2 )
        {
            return !(m1 == m2);
        }

        public override bool Equals( object obj )
        {
            return obj is Matrix2 && this == (Matrix2)obj;
        }

        public override int GetHashCode()
        {
            return Column1.GetHashCode() ^ Column2.GetHashCode();
        }
    }
}
