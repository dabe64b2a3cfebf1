using System;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// This class encapsulates a conical surface. The conical surface is defined as an infinite cone about an infinite centreline.
    /// Points on the surface a defined by 2 parameters, u and v, which have the following meaning.
    /// u is equals the number of radians rotation about the axis of symmetry. u lies in the range 0.0 to (2 * pi).
    /// v is the distance along the cone's surface from the circle of the given radius.
    /// To evaluate the cone at a given (u, v), the main reference direction is rotated about the axis of symmetry u radians.
    /// A vector in this direction is then scaled appropriately by v, and the result is added to the centreline position.
    /// </summary>
    [Serializable]
    public class Cone : Surface
    {
        Vector3 mCentre;
        Vector3 mAxis;
        double mRadius;
        double mAngle;

        /// <summary>
        /// This is the main constructor.
        /// The axis parameter is only used to determine the the orientation of the cone and its direction.
        /// This allows the reverse function to be defined by simply inverting the value of the axis vector.
        /// </summary>
        /// <param name="centre">The name says it</param>
        /// <param name="axis">The axis the cone swings around.</param>
        /// <param name="radius">Radius at the point where the cone crosses the axis of the cone</param>
        /// <param name="angle">The angle at which the cone opens up. The normal to the cone at its axis is at 90 + angle degrees to the cone</param>
        public Cone(Vector3 centre, Vector3 axis, double radius, double angle)
        {
            mCentre = new Vector3(centre);
            mAxis = new Vector3(axis);
            mRadius = radius;
            mAngle = angle;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Cone(Cone right)
        {
            mCentre = new Vector3(right.mCentre);
            mAxis = new Vector3(right.mAxis);
            mRadius = right.mRadius;
            mAngle = right.mAngle;
        }

        public Vector3 Centre { get { return mCentre; } }
        public Vector3 Axis { get { return mAxis; } }
        public double Radius { get { return mRadius; } }
        public double Angle { get { return mAngle; } }

        /// <summary>
        /// Calculates a reference vector to determine where u == 0 for this cone.
        /// </summary>
        public Vector3 RefDirection
        {
            get
            {
                // The X axis is used unless the cone axis lies within about 25.8 degrees of it
                // (|cos| > 0.9); then Y is used so that the cross product stays well-conditioned.
                Vector3 m_refDirection = Vector3.XAxis;
                if (Math.Abs(m_refDirection % mAxis) > 0.9)
                {
                    m_refDirection = Vector3.YAxis;
                }

                // The cross product makes u = 0 perpendicular to the axis. For axis = Z the
                // reference becomes Z × X = Y.
                return (mAxis * m_refDirection).GetNormalizedCopy();
            }
        }

        public double CosAngle
        {
            get
            {
                return Math.Cos(mAngle * Math.PI / 180.0);
            }
        }

        public double SinAngle
        {
            get
            {
                return Math.Sin(mAngle * Math.PI / 180.0);
            }
        }

        /// <summary>
        /// Returns the axis line of this cone
        /// </summary>
        public Line AxisLine
        {
            get
            {
                return new Line(mCentre, mAxis);
            }
        }

        /// <summary>
        /// Creates a copy of the cone
        /// </summary>
        internal override Surface Clone()
        {
            return new Cone(this);
        }

        /// <summary>
        /// Transform the cone from its global definition to its local definition
        /// </summary>
        /// <param name="local">The transform</param>
        internal override void TransformGlobalToLocal(CoordinateSystem local)
        {
            mCentre = local.PositionGlobalToLocal(mCentre);
            mAxis = local.VectorGlobalToLocal(mAxis);
        }

        internal override void TransformLocalToGlobal(CoordinateSystem local)
        {
            mCentre = local.PositionLocalToGlobal(mCentre);
            mAxis = local.VectorLocalToGlobal(mAxis);
        }

        internal override void Transform(Matrix4 transform)
        {
            // Radius and axis are recovered by mapping sample points, so scaling in the transform
            // changes the radius. The angle is left unchanged.
            Vector3 pointOnSurface = mCentre + (mRadius * RefDirection);
            pointOnSurface = transform * pointOnSurface;
            // The far point along the axis, 1000 units out, gives the transformed axis direction,
            // which is then renormalized.
            Vector3 pointOnAxis = mCentre + 1000.0 * mAxis;
            pointOnAxis = transform * pointOnAxis;
                  
            mCentre = transform * mCentre;
            mAxis = (pointOnAxis - mCentre).GetNormalizedCopy();
            mRadius = (pointOnSurface - mCentre).Length();
        }

        /// <summary>
        /// Calculates a position in 3d space from the u and v parameters.
        /// </summary>
        /// <param name="uv">A 2d vector containing the u and v parameters.</param>
        /// <returns>The 3d position</returns>
        public override Vector3 EvaluatePosition(Vector2 uv)
        {
            Vector3 xAxis = RefDirection;
            Vector3 yAxis = (mAxis * xAxis).GetNormalizedCopy();

            double angle = mAngle * Math.PI / 180.0;

            // Radius at v is mRadius + v·cos(angle), and the height along the axis is
            // v·sin(angle). Example: angle 0 gives a cylinder of radius mRadius at height 0, and
            // angle 90 gives a flat disc plane.
            return mCentre + (mRadius + uv.Y * Math.Cos(angle)) * (Math.Cos(uv.X) * xAxis + Math.Sin(uv.X) * yAxis) + uv.Y * Math.Sin(angle) * mAxis;
        }

        /// <summary>
        /// Evaluates the normal to this surface at the provided parameter pair
        /// </summary>
        /// <param name="uv">A 2d vector containing the u and v parameters.</param>
        /// <returns>The normal vector</returns>
        public override Vector3 EvaluateNormal(Vector2 uv)
        {
            Vector3 xAxis = RefDirection;
            Vector3 yAxis = (mAxis * xAxis).GetNormalizedCopy();

            double angle = mAngle * Math.PI / 180.0;

            Vector3 tangentU = (mRadius + uv.Y * Math.Cos(angle)) * (-Math.Sin(uv.X) * xAxis + Math.Cos(uv.X) * yAxis);
            Vector3 tangentV = Math.Cos(angle) * (Math.Cos(uv.X) * xAxis + Math.Sin(uv.X) * yAxis) + Math.Sin(angle) * mAxis;

            // The normal is tangentU × tangentV. It becomes degenerate at the apex, where the
            // radius term reaches zero.
            return (tangentU * tangentV).GetNormalizedCopy();
        }

        /// <summary>
        /// Returns the parameters u and v that are closet to the position pos
        /// </summary>
        /// <param name="pos">The 3d position</param>
        /// <returns>A 2d vector containing u and v</returns>
        public override Vector2 NearParameters(Vector3 pos)
        {
            Vector3 xAxis = RefDirection;
            Vector3 yAxis = (mAxis * xAxis).GetNormalizedCopy();
            Vector2 ret;

            Vector3 posVector = pos - mCentre;
            double xLength = posVector % xAxis;
            double yLength = posVector % yAxis;
            double zLength = posVector % mAxis;
            double angle = mAngle * Math.PI / 180.0;

            ret.X = Math.Atan2(yLength, xLength);
            if (ret.X < 0.0)
            {
                ret.X = ret.X + 2.0 * Math.PI;
            }

            // v is the projection of the radial and axial offset onto the slant direction. It is
            // exact for points on the surface.
            ret.Y = Math.Cos(angle) * (Math.Sqrt(xLength * xLength + yLength * yLength) - mRadius) + zLength * Math.Sin(angle);

            // v is clamped just above the apex, where the radius reaches 0, so that callers never
            // get the sheet beyond the apex. The clamp is skipped when cos ≈ 0 (a plane-like cone)
            // to avoid dividing by zero.
            if (Math.Abs(Math.Cos(angle)) > Intersect.AngularTolerance)
            {
                double lowerLimit = -mRadius / Math.Cos(angle);

                if (ret.Y < (lowerLimit + Intersect.DistanceTolerance))
                {
                    ret.Y = lowerLimit + Intersect.DistanceTolerance;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the direction of the non axis aligned tangent.
        /// </summary>
        /// <param name="uv">The 2d parameters at which to evaluate the cone</param>
        /// <returns>The tangent direction at that point</returns>
        public Vector3 EvaluateTangentV(Vector2 uv)
        {
            Vector3 xAxis = RefDirection;
            Vector3 yAxis = (mAxis * xAxis).GetNormalizedCopy();

            double angle = mAngle * Math.PI / 180.0;

            Vector3 tangentV = Math.Cos(angle) * (Math.Cos(uv.X) * xAxis + Math.Sin(uv.X) * yAxis) + Math.Sin(angle) * mAxis;

            return tangentV.GetNormalizedCopy();
        }

        public override void Reverse()
        {
            // Flipping the axis together with the angle sign keeps the same point set while
            // inverting the normal direction. At ±90 degrees the angle is left as it is.
            mAxis = -mAxis;
            if (Math.Abs(mAngle) != 90.0)
            {
                mAngle = -mAngle;
            }
        }

    }
}
