#region Using directives
using System;
using System.Collections.Generic;
using System.Drawing;
using TALLENEX.Shared.Utility;
#endregion

namespace TALLENEX.Shared.Geometry
{
    public static class Functions
    {
        /// <summary>
        /// Tests whether (x0,y0) lies within tol of the segment (x1,y1)-(x2,y2), including a zone
        /// of tol past each end. nearPoint needs at least two elements. It and param are written
        /// only when the point is within tol of the infinite line, and are left as they were
        /// otherwise.
        /// </summary>
        public static bool PointToLine2D( double x0, double y0, double x1, double y1, double x2, double y2, double tol, double[] nearPoint ,ref double param)
        {
            // Cheap rejection against the segment's bounding box, grown by tol on every side,
            // before any division.
            if( Math.Max( x1, x2 ) < x0 - tol )
            {
                return false;
            }

            if( Math.Max( y1, y2 ) < y0 - tol )
            {
                return false;
            }

            if( Math.Min( x1, x2 ) > x0 + tol )
            {
                return false;
            }

            if( Math.Min( y1, y2 ) > y0 + tol )
            {
                return false;
            }

            double dx = x2 - x1;
            double dy = y2 - y1;

            // dn is the cross product of the segment direction with the offset from the test
            // point, so dn²/len2 is the squared perpendicular distance to the infinite line. A
            // zero-length segment makes this 0/0, which is NaN; the comparison is then false and
            // the method returns false.
            double dn = dx * ( y1 - y0 ) - ( x1 - x0 ) * dy;
            double len2 = dx * dx + dy * dy;

            if( dn * dn / len2 < tol * tol )
            {
                param = ( ( x0 - x1 ) * ( x2 - x1 ) + ( y0 - y1 ) * ( y2 - y1 ) ) / len2;
                nearPoint[ 0 ] = x1 + ( param * dx );
                nearPoint[ 1 ] = y1 + ( param * dy );

                if( param >= 0 && param <= 1 )
                {
                    return true;
                }
                
                // Past an end, the point still counts if the foot of the perpendicular lies within
                // tol of that end. Example: segment (0,0)-(10,0), point (-0.5,0) and tol 1 give
                // param -0.05 and a squared end distance of 0.25, which is under 1.
                if (param < 0)
                {
                    if( ( nearPoint[ 0 ] - x1 ) * ( nearPoint[ 0 ] - x1 ) + ( nearPoint[ 1 ] - y1 ) * ( nearPoint[ 1 ] - y1 ) < tol * tol )
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if( param > 1 )
                {
                    if( ( nearPoint[ 0 ] - x2 ) * ( nearPoint[ 0 ] - x2 ) + ( nearPoint[ 1 ] - y2 ) * ( nearPoint[ 1 ] - y2 ) < tol * tol )
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Even-odd ray casting: a ray from p toward +X flips c at each edge it crosses. j supplies
        /// the closing edge from the last vertex back to the first. An empty list returns false. A
        /// point exactly on an edge may land on either side, so use PointOnPolyEdge2D for that
        /// case.
        /// </summary>
        public static bool PointInPoly2D( List<Vector2> v, Vector2 p )
        {
            int i, j;
            bool c = false;
            for( i = 0, j = v.Count - 1; i < v.Count; j = i++ )
            {
                // The strict > on both endpoints counts a vertex lying on the ray for only one of
                // its edges, and it skips horizontal edges entirely. The Y values in the division
                // therefore always differ.
                if( ( ( ( v[ i ].Y > p.Y ) != ( v[ j ].Y > p.Y ) ) ) && ( p.X < ( v[ j ].X - v[ i ].X ) * ( p.Y - v[ i ].Y ) / ( v[ j ].Y - v[ i ].Y ) + v[ i ].X ) )
                {
                    c = !c;
                }
            }
            return c;
        }

        public static bool PointOnPolyEdge2D( List<Vector2> v, Vector2 p, double tolerance )
        {
            int i, j;
            Vector3 p3 = new Vector3( p.X, p.Y, 0.0 );
            for( i = 0, j = v.Count - 1; i < v.Count; j = i++ )
            {
                double param;
                Vector3 first = new Vector3( v[ i ].X, v[ i ].Y, 0.0 );
                Vector3 second = new Vector3( v[ j ].X, v[ j ].Y, 0.0 );
                if( Functions.PointOnLine( p3, first, second, tolerance, out param ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only strict crossings count. The product is below zero only when the endpoints lie on
        /// opposite sides of an edge line. So a segment wholly inside the rectangle, or one whose
        /// endpoint sits exactly on an edge line, can return false. The same strictness keeps x2 -
        /// x1 and y2 - y1 non-zero in the divisions. The range checks expect a non-negative size,
        /// so that Top ≤ Bottom and Left ≤ Right.
        /// </summary>
        public static bool LineCrossRectangle( double x1, double y1, double x2, double y2, System.Drawing.Rectangle rectangle )
        {
            // Determines whether a line segment defined by a start and end point passes through a Rectangle.

            bool result = false;

            // First let's check wether the line cross the left edge of the rectangle
            if( ( x1 - rectangle.Left ) * ( x2 - rectangle.Left ) < 0 )
            {
                // Cross the left edge, let's find the Y of the intersecting point :
                //
                //      y-y1       y2-y1
                //     -----   =   -----
                //      x-x1       x2-x1
                //      	
                //                   (y2-y1)
                //        y   =  y1 + -------  (x-x1)
                //                   (x2-x1)
                //
                // and check wether Y is in the range of the Rectangle left edge
                double y = y1 + ( y2 - y1 ) * ( rectangle.Left - x1 ) / ( x2 - x1 );
                // Both bounds are inclusive, so a hit exactly at a corner counts.
                if( rectangle.Top <= y && y <= rectangle.Bottom )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the right edge of the rectangle
            if( !result && ( x1 - rectangle.Right ) * ( x2 - rectangle.Right ) < 0 )
            {
                // same as above
                double y = y1 + ( y2 - y1 ) * ( rectangle.Right - x1 ) / ( x2 - x1 );
                if( rectangle.Top <= y && y <= rectangle.Bottom )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the top edge of the rectangle
            if( !result && ( y1 - rectangle.Top ) * ( y2 - rectangle.Top ) < 0 )
            {
                // let's find the X of the intersecting point :
                //
                //      x-x1       x2-x1
                //     -----   =   -----
                //      y-y1       y2-y1
                //      	
                //                   (x2-x1)
                //        x   =  x1 + -------  (y-y1)
                //                   (y2-y1)
                //
                double x = x1 + ( x2 - x1 ) * ( rectangle.Top - y1 ) / ( y2 - y1 );
                if( rectangle.Left <= x && x <= rectangle.Right )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the bottom edge of the rectangle
            if( !result && ( y1 - rectangle.Bottom ) * ( y2 - rectangle.Bottom ) < 0 )
            {
                // same as above
                double x = x1 + ( x2 - x1 ) * ( rectangle.Bottom - y1 ) / ( y2 - y1 );
                if( rectangle.Left <= x && x <= rectangle.Right )
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same strict-crossing rules as the Rectangle overload, evaluated in double
        /// from the float edges.
        /// </summary>
        public static bool LineCrossRectangle( double x1, double y1, double x2, double y2, System.Drawing.RectangleF rectangleF )
        {
            // Determines wether a line segment defined by a start and end point passes through a RectangleF

            bool result = false;

            // First let's check wether the line cross the left edge of the rectangle
            if( ( x1 - rectangleF.Left ) * ( x2 - rectangleF.Left ) < 0 )
            {
                double y = y1 + ( y2 - y1 ) * ( rectangleF.Left - x1 ) / ( x2 - x1 );
                if( rectangleF.Top <= y && y <= rectangleF.Bottom )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the right edge of the rectangle
            if( !result && ( x1 - rectangleF.Right ) * ( x2 - rectangleF.Right ) < 0 )
            {
                double y = y1 + ( y2 - y1 ) * ( rectangleF.Right - x1 ) / ( x2 - x1 );
                if( rectangleF.Top <= y && y <= rectangleF.Bottom )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the top edge of the rectangle
            if( !result && ( y1 - rectangleF.Top ) * ( y2 - rectangleF.Top ) < 0 )
            {
                // let's find the X of the intersecting point
                double x = x1 + ( x2 - x1 ) * ( rectangleF.Top - y1 ) / ( y2 - y1 );
                if( rectangleF.Left <= x && x <= rectangleF.Right )
                {
                    result = true;
                }
            }

            // Then let's check wether the line cross the bottom edge of the rectangle
            if( !result && ( y1 - rectangleF.Bottom ) * ( y2 - rectangleF.Bottom ) < 0 )
            {
                // let's find the X of the intersecting point :
                double x = x1 + ( x2 - x1 ) * ( rectangleF.Bottom - y1 ) / ( y2 - y1 );
                if( rectangleF.Left <= x && x <= rectangleF.Right )
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines if a point is on (e.g. intersecting with) a closed polygon defined 
        /// by a set of vectors.
        /// </summary>
        /// <param name="point">Point to test.</param>
        /// <param name="polygonList">List of vectors which form a polygon.</param>
        /// <param name="tolerance">Error tolerance.</param>
        /// <param name="normal">Normal calculated for the polygon.</param>
        /// <returns>True if point is on the polygon, False otherwise.</returns>
        public static bool PointOnPolygon( Vector3 point, List<Vector3> polygonList, double tolerance, Vector3? normal )
        {
            // Sums the signed angle that each edge subtends at point about the normal. An
            // enclosing polygon gives a full turn, and a point outside gives close to zero.
            // tolerance is therefore compared with an angle sum, in the units AngleWithVector
            // returns, not with a distance.
            double totalAngle = 0.0;
            // Passing a normal skips recomputing it on every call for the same polygon. The
            // absolute value of the sum is tested, so either winding counts.
            if( normal == null )
            {
                normal = Functions.CalculateNormal( polygonList );
            }

            for( int i = 0; i < polygonList.Count; i++ )
            {
                int prevIndex = i - 1 >= 0
                    ? i - 1
                    : polygonList.Count - 1;

                Vector3 vertexPoint = polygonList[ i ];

                double angle = ( polygonList[ prevIndex ] - point ).AngleWithVector( vertexPoint - point, normal.Value );
                totalAngle += angle;
            }

            if( Math.Abs( totalAngle ) > tolerance )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if a clockwise a polygon defined by an array of vectors is formed pointing is clockwise or not.
        /// </summary>
        /// <param name="pointArray">An array of vectors defining the polygon.</param>
        /// <returns>True if clockwise, False otherwise.</returns>
        public static bool IsClockwise( Vector2[] pointArray )
        {
            // Probes two points 0.001 to either side of the midpoint of the first edge. If the
            // polygon is thicker than that near this edge, one probe is inside (its angle sum is a
            // full turn) and the other is outside (its sum is near zero). The pair then adds to
            // about -360 for one winding and +360 for the other. This needs pointArray[0] and
            // pointArray[1] to differ, so that the edge has a direction.
            Vector2 offset = 0.5 * ( pointArray[ 0 ] + pointArray[ 1 ] );
            Vector2 axis = pointArray[ 1 ] - pointArray[ 0 ];
            Vector2 normal = new Vector2( -axis.Y, axis.X );
            normal.Normalize();

            Vector2 surfacePointUp = offset + 0.001 * normal;
            Vector2 surfacePointDown = offset - 0.001 * normal;

            double entryAngle = Functions.AngleAbout( pointArray, surfacePointUp );
            double leaveAngle = Functions.AngleAbout( pointArray, surfacePointDown );

            // The 0.1 margin absorbs rounding in the angle sums. Any total other than one near
            // -360 returns false.
            double error = Math.Abs( entryAngle + leaveAngle + 360.0 );

            if( error < 0.1 )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calculates the angle that a polygon has rotated about a certain point.
        /// </summary>
        /// <param name="pointArray">Array of vectors defining a polygon.</param>
        /// <param name="point">Point to rotate about.</param>
        /// <returns>Angle that the polygon has rotated about the given point.</returns>
        public static double AngleAbout( Vector2[] pointArray, Vector2 point )
        {
            // Adds the angle turned between successive vertex directions as seen from point,
            // closing from the last vertex back to the first. For a point off the boundary, this
            // is the winding number times a full turn. An empty array returns 0.
            double totalAngle = 0.0;

            for( int i = 0; i < pointArray.Length; i++ )
            {
                int prevIndex = i - 1 >= 0
                    ? i - 1
                    : pointArray.Length - 1;

                Vector2 vertexPoint = pointArray[ i ];

                double angle = ( pointArray[ prevIndex ] - point ).AngleWithVector( vertexPoint - point );
                totalAngle += angle;
            }

            return totalAngle;
        }

        /// <summary>
        /// Determines if a point is on a line defined by start point and end point.
        /// </summary>
        /// <param name="point">Point to test.</param>
        /// <param name="linePoint1">Start of line.</param>
        /// <param name="linePoint2">End of line.</param>
        /// <param name="tolerance">Error tolerance.</param>
        /// <param name="param">Parametric value about line points for given point. 
        /// Collinear point is at point = linePoint1 + param * ( Point2 - Point1 ) and within the limits.</param>
        /// <returns>True if point is on the line, false otherwise.</returns>
        public static bool PointOnLine( Vector3 point, Vector3 linePoint1, Vector3 linePoint2, double tolerance, out double param )
        {
            Vector3 L = linePoint2 - linePoint1;
            Vector3 W = point - linePoint1;

            // param is the fraction along L of the projection of W, as the param description
            // states. A zero-length line gives 0/0 = NaN here. Every comparison below is then
            // false, and the method returns false.
            param = W % L / ( L % L );

            // Before the start, only the distance to linePoint1 counts; past the end, only the
            // distance to linePoint2. The tolerance zone therefore has rounded caps.
            if( param < 0.0 )
            {
                if( W % W < tolerance * tolerance )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if( param > 1.0 )
            {
                W = linePoint2 - point;
                if( W % W < tolerance * tolerance )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            Vector3 Cross = L * W;

            // |L × W|² / |L|² is the squared perpendicular distance. Comparing squares avoids a
            // square root.
            if( ( Cross % Cross ) / ( L % L ) < tolerance * tolerance )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines the point that one line segment intersects
        /// with another line segment in 2 dimensions. Also outputs
        /// the fraction values ua and ub which state the proportion
        /// along the line that intersects to the output point. The
        /// point on the line can be obtained from the equation
        /// x = x1 + ua ( x2 - x1)
        /// y = y1 + ua ( y2 - y1 )
        /// and
        /// x = x3 + ub ( x4 - x3 )
        /// y = y3 + ub ( y4 - y3 )
        /// </summary>
        /// <param name="p1">Start point of line 1.</param>
        /// <param name="p2">End point of line 1.</param>
        /// <param name="p3">Start point of line 2.</param>
        /// <param name="p4">End point of line 2.</param>
        /// <param name="ua">Parameter for line 1.</param>
        /// <param name="ub">Parameter for line 2.</param>
        /// <param name="tolerance">Tolerance to determine if lines are parallel.</param>
        /// <returns>True if lines intersect, False otherwise.</returns>
        public static bool LineLineIntersectionFractions2D( Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out double ua, out double ub, double tolerance )
        {
            // determinant is the 2D cross product of the two directions and is zero for parallel
            // lines. tolerance is compared with it directly, so its scale grows with the product
            // of the segment lengths.
            double determinant = ( p4.Y - p3.Y ) * ( p2.X - p1.X ) - ( p4.X - p3.X ) * ( p2.Y - p1.Y );

            if( Math.Abs( determinant ) <= tolerance )
            {
                // almost parallel
                ua = double.NaN;
                ub = double.NaN;
                return false;
            }

            ua = ( p4.X - p3.X ) * ( p1.Y - p3.Y ) - ( p4.Y - p3.Y ) * ( p1.X - p3.X );
            ub = ( p2.X - p1.X ) * ( p1.Y - p3.Y ) - ( p2.Y - p1.Y ) * ( p1.X - p3.X );

            // True only means the infinite lines meet; the segments cross only when both ua and ub
            // lie in 0..1. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives determinant 4 and ua =
            // ub = 2/4 = 0.5, meeting at (1,0).
            ua = ua / determinant;
            ub = ub / determinant;

            return true;
        }

        /// <summary>
        /// Determines if a line segment intersects with a point.
        /// </summary>
        /// <param name="point">Point to test intersection with.</param>
        /// <param name="line1">Start of line.</param>
        /// <param name="line2">End of line.</param>
        /// <param name="u">Parameter for line.</param>
        /// <param name="tolerance">Tolerance for intersection.</param>
        /// <returns>True if point intersects line, false otherwise.</returns>
        public static bool PointLineIntersection2D( Vector2 point, Vector2 line1, Vector2 line2, out double u, double tolerance )
        {
            Vector2 lineVector = line2 - line1;
            Vector2 pointVector = point - line1;
            double length = lineVector.LengthSquared();

            // Segments shorter than 1e-6 (a squared length of 1e-12) are rejected before the
            // division.
            if( length > 1e-12 )
            {
                u = ( lineVector % pointVector ) / length;

                // The distance is measured to the clamped point. A point within tolerance beyond
                // an end therefore returns true, while u keeps its unclamped value outside 0..1.
                Vector2 clampedPoint = line1 + ( line2 - line1 ) * MathHelper.Clamp( u, 0.0, 1.0 );
                double distance = clampedPoint.DistanceToPoint( point );

                if( distance <= tolerance )
                {
                    return true;
                }
            }
            u = double.NaN;
            return false;
        }

        /// <summary>
        /// Try to define a centre and radius for a circle which passes through three points.
        /// </summary>
        /// <param name="p1">Point 1.</param>
        /// <param name="p2">Point 2.</param>
        /// <param name="p3">Point 3.</param>
        /// <param name="centre">Centre of the circle.</param>
        /// <param name="radius">Radius of the circle.</param>
        /// <returns>True if a centre and radius could be found, False otherwise.</returns>
        public static bool GetCircleFromPoints( Vector2 p1, Vector2 p2, Vector2 p3, out Vector2 centre, out double radius )
        {
            Vector2[] p = new Vector2[] { p1, p2, p3 };

            Matrix3 m = new Matrix3();

            for( int i = 0; i < 3; i++ )
            {
                m[ i, 0 ] = p[ i ].X;
                m[ i, 1 ] = p[ i ].Y;
                m[ i, 2 ] = 1;
            }
            // a is the determinant of the rows (x, y, 1), which is twice the signed triangle area
            // and near zero for collinear or repeated points. dx, dy and c replace columns with x²
            // + y², giving the centre and radius by Cramer's rule.
            double a = m.Determinant();

            for( int i = 0; i < 3; i++ )
            {
                m[ i, 0 ] = p[ i ].X * p[ i ].X + p[ i ].Y * p[ i ].Y;
                m[ i, 1 ] = p[ i ].Y;
                m[ i, 2 ] = 1;
            }
            double dx = m.Determinant();

            for( int i = 0; i < 3; i++ )
            {
                m[ i, 0 ] = p[ i ].X * p[ i ].X + p[ i ].Y * p[ i ].Y;
                m[ i, 1 ] = p[ i ].X;
                m[ i, 2 ] = 1;
            }
            double dy = m.Determinant();

            for( int i = 0; i < 3; i++ )
            {
                m[ i, 0 ] = p[ i ].X * p[ i ].X + p[ i ].Y * p[ i ].Y;
                m[ i, 1 ] = p[ i ].X;
                m[ i, 2 ] = p[ i ].Y;
            }
            double c = m.Determinant();

            // The 0.000001 threshold is absolute, so whether it rejects depends on the coordinate
            // scale. Example: (1,0), (0,1) and (-1,0) give a = 2, dx = dy = 0 and c = 2, so the
            // centre is (0,0) and the radius is √(2/2) = 1.
            if( Math.Abs( a ) > 0.000001 )
            {
                centre.X = 0.5 * dx / a;
                centre.Y = -0.5 * dy / a;
                radius = Math.Sqrt( centre.X * centre.X + centre.Y * centre.Y + c / a );
                return true;
            }
            else
            {
                centre = Vector2.Zero;
                radius = 0d;
                return false;
            }
        }

        /// <summary>
        /// Determines the angle between two vectors.
        /// </summary>
        /// <param name="v1">First vector.</param>
        /// <param name="v2">Second vector.</param>
        /// <returns>Angle between vectors.</returns>
        public static double AngleBetweenVectors( Vector2 v1, Vector2 v2 )
        {
            // Returns the angle in radians from v1 to v2, turning from +X toward +Y, in the range
            // [0, 2π). The raw difference lies in (-2π, 2π), so at most one addition of 2π is ever
            // needed. Example: (1,0) to (0,-1) gives -π/2, which is returned as 3π/2.
            double angle = Math.Atan2( v1.Y, v1.X );
            angle = Math.Atan2( v2.Y, v2.X ) - angle;

            while( angle < 0 )
            {
                angle += 2 * Math.PI;
            }
            return angle;
        }

        /// <summary>
        /// Determines the point that one line segment intersects
        /// with another line segment in 3 dimensions. Also outputs
        /// the fraction values ua and ub which state the proportion
        /// along the line that intersects to the output point.
        /// </summary>
        /// <param name="point1">Start point of line 1.</param>
        /// <param name="point2">End point of line 1.</param>
        /// <param name="point3">Start point of line 2.</param>
        /// <param name="point4">End point of line 2.</param>
        /// <param name="ua">Fractional point in line 1 the intersection occurs.</param>
        /// <param name="ub">Fractional point in line 2 the intersection occurs.</param>
        /// <param name="tolerance">Tolerance to determine if lines are parallel.</param>
        /// <returns>True if lines intersect, False otherwise.</returns>
        public static bool LineLineIntersectionFractions( Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4, out double ua, out double ub, double tolerance )
        {
            Vector3 lineVec1 = point2 - point1;
            Vector3 lineVec2 = point4 - point3;
            Vector3 dPoint = point3 - point1;

            double aa = lineVec1 % lineVec1;
            double ab = lineVec1 % lineVec2;
            double bb = lineVec2 % lineVec2;
            double cb = lineVec2 % dPoint;
            double ac = dPoint % lineVec1;

            // denominator equals -|lineVec1 × lineVec2|², which is zero for parallel lines, and
            // tolerance is applied to this squared quantity. ua and ub locate the closest points
            // of the two infinite lines, so true does not mean the lines touch.
            double denominator = ab * ab - aa * bb;
            if( Math.Abs( denominator ) > tolerance )
            {
                ua = ( ab * cb - ac * bb ) / denominator;
                ub = ( aa * cb - ac * ab ) / denominator;
                return true;
            }
            else
            {
                ua = double.NaN;
                ub = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Determines if two line segments intersect at any point.
        /// </summary>
        /// <param name="point1">Point 1 of line 1.</param>
        /// <param name="point2">Point 2 of line 1.</param>
        /// <param name="point3">Point 1 of line 2.</param>
        /// <param name="point4">Point 2 of line 2.</param>
        /// <param name="tolerance">Error tolerance.</param>
        /// <returns>True if lines intersect, False otherwise.</returns>
        public static bool LineLineIntersection( Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4, double tolerance )
        {
            // Check bounding box
            for( int i = 0; i < 3; i++ )
            {
                // Per-axis bounding-box rejection, grown by tolerance, over X, Y and Z.
                if( Math.Max( point1[ i ], point2[ i ] ) + tolerance < Math.Min( point3[ i ], point4[ i ] )
                    || Math.Max( point3[ i ], point4[ i ] ) + tolerance < Math.Min( point1[ i ], point2[ i ] ) )
                {
                    // not intersecting
                    return false;
                }
            }

            Vector3 normal1 = ( point2 - point1 ).GetNormalizedCopy();
            Vector3 normal2 = ( point4 - point3 ).GetNormalizedCopy();

            // For unit directions the dot product is ±1 only when the lines are parallel. That
            // case skips the division by a zero denominator and goes to the endpoint tests below.
            if( Math.Abs( normal1 % normal2 ) < 1 )
            {
                Vector3 lineVec1 = point2 - point1;
                Vector3 lineVec2 = point4 - point3;
                Vector3 dPoint = point3 - point1;

                // distance between lines (point1,point2) and (point3,point4)
                double aa = lineVec1 % lineVec1;
                double ab = lineVec1 % lineVec2;
                double bb = lineVec2 % lineVec2;
                double cb = lineVec2 % dPoint;
                double ac = dPoint % lineVec1;

                double denominator = ab * ab - aa * bb;

                double u1 = ( ab * cb - ac * bb ) / denominator;
                double u2 = ( aa * cb - ac * ab ) / denominator;

                // Each fraction is clamped to its own segment separately, and then the gap between
                // the two resulting points is compared with tolerance.
                if( u1 < 0 )
                {
                    u1 = 0;
                }
                else if( u1 > 1 )
                {
                    u1 = 1;
                }
                if( u2 < 0 )
                {
                    u2 = 0;
                }
                else if( u2 > 1 )
                {
                    u2 = 1;
                }

                Vector3 ptClosestToLine1 = point1 + u1 * lineVec1;
                Vector3 ptClosestToLine2 = point3 + u2 * lineVec2;

                Vector3 distance = ptClosestToLine2 - ptClosestToLine1;
                double dlen2 = distance % distance;

                if( dlen2 < tolerance * tolerance )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Parallel segments touch only when some endpoint lies on the other segment. The param
            // values are not used.
            double param = 0;

            if( PointOnLine( point1, point3, point4, tolerance, out param ) )
            {
                return true;
            }
            if( PointOnLine( point2, point3, point4, tolerance, out param ) )
            {
                return true;
            }
            if( PointOnLine( point3, point1, point2, tolerance, out param ) )
            {
                return true;
            }
            if( PointOnLine( point4, point1, point2, tolerance, out param ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if a point intersects with a circle.
        /// </summary>
        /// <param name="point">The point to test intersection with.</param>
        /// <param name="circleCentre">The centre of the circle to test intersection with.</param>
        /// <param name="circleRadius">The radius of the circle to test intersection with.</param>
        /// <returns>True if intersects, False otherwise.</returns>
        public static bool PointIntersectsWithCircle( Vector2 point, Vector2 circleCentre, double circleRadius )
        {
            double distSquared = ( point - circleCentre ).LengthSquared();
            double radSquared = circleRadius * circleRadius;

            // Points on the circle count. Squared lengths avoid a square root, and a negative
            // radius acts as its absolute value.
            return distSquared <= radSquared;
        }

        /// <summary>
        /// Determines if a point intersects with a rectangle.
        /// </summary>
        /// <param name="point">The point to test intersection with.</param>
        /// <param name="rect">The rectangle to test intersection with.</param>
        /// <returns>True if intersects, False otherwise.</returns>
        public static bool PointIntersectsWithRectangle( Vector2 point, RectangleF rect )
        {
            // All four edges are inclusive.
            return point.X >= rect.X && point.Y >= rect.Y && point.X <= rect.Right && point.Y <= rect.Bottom;
        }

        /// <summary>
        /// Determines if a rectangle intersects with a circle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test intersection with.</param>
        /// <param name="circleCentre">The centre of the circle to test intersection with.</param>
        /// <param name="circleRadius">The radius of the circle to test intersection with.</param>
        /// <returns>True if intersects, False otherwise.</returns>
        public static bool RectangleIntersectsWithCircle( RectangleF rectangle, Vector2 circleCentre, double circleRadius )
        {
            // Clamping the centre into the rectangle gives the rectangle's nearest point, and a
            // centre inside leaves a distance of 0. Example: rectangle (0,0,10,10), centre (13,4)
            // and radius 3 clamp to (10,4), giving a squared distance of 9, which touches and
            // counts.
            Vector2 clampedPoint = circleCentre;

            clampedPoint.X = MathHelper.Clamp( clampedPoint.X, rectangle.Left, rectangle.Right );
            clampedPoint.Y = MathHelper.Clamp( clampedPoint.Y, rectangle.Top, rectangle.Bottom );

            double distSquared = ( clampedPoint - circleCentre ).LengthSquared();
            double radSquared = circleRadius * circleRadius;

            return distSquared <= radSquared;
        }

        /// <summary>
        /// Determines if a line ray (or segment) intersects with a circle.
        /// </summary>
        /// <param name="lineOrigin">The start point of the line.</param>
        /// <param name="lineVector">The vector defining the direction of the line.</param>
        /// <param name="circleOrigin">The centre of the circle.</param>
        /// <param name="circleRadius">The radius of the circle.</param>
        /// <param name="point0">Intersection point 1.</param>
        /// <param name="point1">Intersection point 2.</param>
        /// <returns>True if intersects, False otherwise.</returns>
        public static bool LineIntersectsWithCircle( Vector2 lineOrigin, Vector2 lineVector, Vector2 circleOrigin, double circleRadius, out Vector2 point0, out Vector2 point1 )
        {
            double t1, t2;

            Vector2 l = lineOrigin - circleOrigin;
            double a = lineVector.X * lineVector.X + lineVector.Y * lineVector.Y;
            double b = l.X * lineVector.X + l.Y * lineVector.Y;
            double c = l.X * l.X + l.Y * l.Y - circleRadius * circleRadius;
            // This is the half-b form of the quadratic: with t measured along lineVector, a t² +
            // 2b t + c = 0, so d = b² - ac and t = (-b ± √d) / a. Example: origin (-5,0), vector
            // (10,0) and a circle at (0,0) with radius 3 give a=100, b=-50, c=16 and d=900, so t
            // is 0.2 and 0.8 and the points are (-3,0) and (3,0).
            double d = b * b - a * c;

            // A zero direction vector leaves no quadratic to solve. The origin then counts only
            // when its distance equals the radius exactly, with no tolerance.
            if( a == 0 )
            {
                Vector2 p = lineOrigin - circleOrigin;
                if( p.Length() == circleRadius )
                {
                    point0 = point1 = lineOrigin;
                    return true;
                }
                else
                {
                    point0 = point1 = Vector2.Zero;
                    return false;
                }
            }

            if( d < 0.0 )
            {
                point0 = point1 = Vector2.Zero;
                return false;
            }

            double sqrt = Math.Sqrt( d );
            double inverseA = 1 / a;
            // t is never limited to 0..1 or to t ≥ 0, so the line is infinite both ways. Either
            // point may lie before lineOrigin or past lineOrigin + lineVector. point0 always takes
            // the smaller t, and a tangent line (d of zero) gives the same point twice.
            t1 = ( -b - sqrt ) * inverseA;
            t2 = ( -b + sqrt ) * inverseA;

            point0 = lineOrigin + t1 * lineVector;
            point1 = lineOrigin + t2 * lineVector;

            return true;
        }

        /// <summary>
        /// Determines if a circle intersects with a circle, and finds the intersection points if they exist.
        /// </summary>
        /// <param name="originA">Circle origin A.</param>
        /// <param name="radiusA">Circle radius A.</param>
        /// <param name="originB">Circle origin B.</param>
        /// <param name="radiusB">Circle radius B.</param>
        /// <param name="point0">Intersection point 1.</param>
        /// <param name="point1">Intersection point 2.</param>
        /// <returns>True if the circles intersect, False otherwise.</returns>
        public static bool CircleIntersectsWithCircle( Vector2 originA, double radiusA, Vector2 originB, double radiusB, out Vector2 point0, out Vector2 point1 )
        {
            double d;

            Vector2 delta = originA - originB;
            d = delta.Length();
            point0 = point1 = Vector2.Zero; // for no intersection

            // Circles that touch from outside pass this check. h is then zero, and both outputs
            // are the same point.
            if( d > radiusA + radiusB )
            {
                return false;
            }
            // Concentric circles of equal radius share either every point or none, so no pair of
            // points is reported for them.
            if( d == 0.0 && radiusA == radiusB )
            {
                return false;
            }
            // Catches one circle lying wholly inside the other. It also catches concentric circles
            // of different radius before d is used as a divisor.
            if( d + Math.Min( radiusA, radiusB ) < Math.Max( radiusA, radiusB ) )
            {
                return false;
            }

            // The concentric and containment checks above always run first, which keeps d non-zero
            // in these divisions. a is the distance from originA to the midpoint of the common
            // chord along the centre line, and h is half the chord length. Example: A=(0,0) and
            // B=(8,0), both of radius 5, give d=8, a=4 and h=3, so the points are (4,3) and
            // (4,-3).
            double a = ( radiusA * radiusA - radiusB * radiusB + d * d ) / ( 2 * d );
            double h = Math.Sqrt( radiusA * radiusA - a * a );
            double x2 = originB.X - originA.X;
            double y2 = originB.Y - originA.Y;
            double x3 = originA.X + x2 * a / d;
            double y3 = originA.Y + y2 * a / d;

            double rx = -y2 * ( h / d );
            double ry = x2 * ( h / d );

            point0 = new Vector2( x3 + rx, y3 + ry );
            point1 = new Vector2( x3 - rx, y3 - ry );

            return true;
        }

        /// <summary>
        /// Determines if two rotated rectangles intersect via the separating axis theorem.
        /// </summary>
        /// <param name="rectangle1">Rectangle 1.</param>
        /// <param name="rectangle2">Rectangle 2.</param>
        /// <param name="rectangle1Angle">Angle (radians) of rectangle 1.</param>
        /// <param name="rectangle2Angle">Angle (radians) of rectangle 2.</param>
        /// <returns>True if rectangles intersect, False otherwise.</returns>
        public static bool RotatedRectanglesIntersect( RectangleF rectangle1, RectangleF rectangle2, double rectangle1Angle, double rectangle2Angle )
        {
            Matrix2 rot1 = Matrix2.Rotation( rectangle1Angle );
            Matrix2 rot2 = Matrix2.Rotation( rectangle2Angle );

            // Each rectangle rotates about its Location corner, not its centre. The corners are
            // listed in order around the rectangle.
            Vector2[] polygon1 = new Vector2[]
            {
                (Vector2)rectangle1.Location + rot1 * new Vector2(0,0),
                (Vector2)rectangle1.Location + rot1 * new Vector2(rectangle1.Width,0),
                (Vector2)rectangle1.Location + rot1 * new Vector2(rectangle1.Width,rectangle1.Height),
                (Vector2)rectangle1.Location + rot1 * new Vector2(0,rectangle1.Height),
            };

            Vector2[] polygon2 = new Vector2[]
            {
                (Vector2)rectangle2.Location + rot2 * new Vector2(0,0),
                (Vector2)rectangle2.Location + rot2 * new Vector2(rectangle2.Width,0),
                (Vector2)rectangle2.Location + rot2 * new Vector2(rectangle2.Width,rectangle2.Height),
                (Vector2)rectangle2.Location + rot2 * new Vector2(0,rectangle2.Height),
            };

            return ConvexPolygonsIntersect( polygon1, polygon2 );
        }

        /// <summary>
        /// Determines if two convex polygons intersect via the separating axis theorem.
        /// </summary>
        /// <param name="polygon1">Polygon 1.</param>
        /// <param name="polygon2">Polygon 2.</param>
        /// <returns>True if polygons intersect, False otherwise.</returns>
        public static bool ConvexPolygonsIntersect( Vector2[] polygon1, Vector2[] polygon2 )
        {
            // A single call tries only the edges of its first argument as axes, so both orders are
            // needed. Overlap is reported only when neither polygon has a separating edge.
            if( SeparatingAxisFound( polygon1, polygon2 ) )
            {
                return false;
            }
            if( SeparatingAxisFound( polygon2, polygon1 ) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if a separating axis has been found between two polygons.
        /// </summary>
        /// <param name="polygon1">Polygon 1 vectors.</param>
        /// <param name="polygon2">Polygon 2 vectors.</param>
        /// <returns>True if axis found, False otherwise.</returns>
        private static bool SeparatingAxisFound( Vector2[] polygon1, Vector2[] polygon2 )
        {
            // An edge of polygon1 separates only when every vertex of polygon2 gives a strictly
            // positive ac * normal; a single vertex at zero or below rules that edge out. Touching
            // polygons therefore count as intersecting. The result also depends on the vertex
            // order of polygon1, since only the positive side of an edge can separate.
            for( int i = 0; i < polygon1.Length; i++ )
            {
                Vector2 a = polygon1[ i ];
                Vector2 b = polygon1[ ( i + 1 ) % polygon1.Length ];

                bool separated = false;

                foreach( Vector2 c in polygon2 )
                {
                    Vector2 ac = c - a;
                    Vector2 normal = b - a;
                    if( ac * normal <= 0 )
                    {
                        separated = true;
                        break;
                    }
                }
                if( !separated )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if a polygon defined by a vertices list is convex or not.
        /// </summary>
        /// <param name="vertices">List of vectors defining polygon vertices.</param>
        /// <returns>True if convex, False otherwise.</returns>
        public static bool IsPolygonConvex( List<Vector3> vertices )
        {
            // Compares the turn at each corner, the cross product of consecutive edges, with the
            // first non-zero turn. A negative dot product against that first turn means the corner
            // turns the other way. Zero turns from collinear or repeated points are ignored, so
            // empty lists and lists of fewer than three distinct points return true.
            Vector3 cross = Vector3.Zero;

            for( int i = 0; i < vertices.Count; i++ )
            {
                Vector3 a = vertices[ i ];
                Vector3 b = vertices[ ( i + 1 ) % vertices.Count ];
                Vector3 c = vertices[ ( i + 2 ) % vertices.Count ];
                Vector3 bc = b - c;
                Vector3 ab = a - b;
                Vector3 cross2 = ab * bc;
                
                if( cross == Vector3.Zero )
                {
                    cross = cross2;
                }
                else if( cross % cross2 < 0 )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines the normal of a polygon formed by a list of vectors defining its vertices.
        /// </summary>
        /// <param name="vertexList">List of vectors defining polygon vertices.</param>
        /// <returns>Normal of the polygon.</returns>
        public static Vector3 CalculateNormal( this List<Vector3> vertexList )
        {
            double[] normal = new double[ 3 ];

            for( int i = 0; i < vertexList.Count; i++ )
            {
                Vector3 vertex = vertexList[ i ];
                Vector3 nextVertex = vertexList[ ( i + 1 ) % vertexList.Count ];

                // Each edge adds its projected-area term on the YZ, ZX and XY planes, so concave
                // polygons still get a consistent normal. Example: the square (0,0,0), (1,0,0),
                // (1,1,0), (0,1,0) sums to (0,0,2), which normalizes to (0,0,1); reversing the
                // vertex order gives (0,0,-1).
                normal[ 0 ] += ( vertex.Y - nextVertex.Y ) * ( vertex.Z + nextVertex.Z );
                normal[ 1 ] += ( vertex.Z - nextVertex.Z ) * ( vertex.X + nextVertex.X );
                normal[ 2 ] += ( vertex.X - nextVertex.X ) * ( vertex.Y + nextVertex.Y );
            }

            Vector3 normVec = new Vector3( normal );
            normVec = normVec.GetNormalizedCopy();
            return normVec;
        }
    }
}
