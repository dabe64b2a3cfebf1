using System;

namespace TALLENEX.Shared.Geometry.SolidModel
{
	/// <summary>
	/// An arc curve: a 3D circular arc.
	/// </summary>
	[Serializable]
	public class Arc : Curve
	{
		public static readonly double MaximumFacetAngle = 15.0;	// In degrees

		private Vector3 mCentre;
		private Vector3 mXDirection;
		private Vector3 mYDirection;
		private double mRadius;

		/// <summary>
		/// Arc with given centre and two orthogonal unit direction vectors, and radius.
		/// </summary>
		public Arc(Vector3 centre, Vector3 x, Vector3 y, double radius)
		{
			mCentre = new Vector3(centre);
			mXDirection = x;
			mYDirection = y;
			mRadius = radius;
		}

		public Arc(Vector3 centre, Vector3 normal, double radius)
		{
			mCentre = centre;
			
			Vector3 x = Vector3.XAxis;
			// % is the dot product. When the normal is nearly parallel to X, the cross product
			// with X would be close to zero, so Y is used as the helper axis.
			if (System.Math.Abs(x % normal) > 0.9) x = Vector3.YAxis;		// x and normal are too close
			
			mXDirection = (normal * x).GetNormalizedCopy();
			// The normal and the x direction are perpendicular, so this completes a right-handed
			// frame in which Normal works out to X × Y.
			mYDirection = (normal * mXDirection).GetNormalizedCopy();
			mRadius = radius;
		}

		public Arc(Arc right)
		{
			mCentre = right.mCentre;
			mXDirection = right.mXDirection;
			mYDirection = right.mYDirection;
			mRadius = right.mRadius;
		}
		
		/// <summary>
		/// Arc centre position
		/// </summary>
		public Vector3 Centre
		{
			get { return mCentre; }
		}

		/// <summary>
		/// Arc plane normal direction
		/// </summary>
		public Vector3 Normal
		{
			get { return (mXDirection * mYDirection).GetNormalizedCopy(); }
		}

		/// <summary>
		/// Arc radius
		/// </summary>
		public double Radius
		{
			get { return mRadius; }
		}

		/// <summary>
		/// Reference direction is the x-direction of the coordinate system of the arc
		/// </summary>
		public Vector3 RefDirection
		{
			get { return mXDirection; }
			set { mXDirection = value; }
		}

		#region Overrides
		internal override Curve Clone()
		{
			return new Arc(this);
		}

		internal override void TransformGlobalToLocal(CoordinateSystem local)
		{
			mCentre = local.PositionGlobalToLocal(mCentre);
			mXDirection = local.VectorGlobalToLocal(mXDirection);
			mYDirection = local.VectorGlobalToLocal(mYDirection);
		}

		internal override void TransformLocalToGlobal(CoordinateSystem local)
		{
			mCentre = local.PositionLocalToGlobal(mCentre);
			mXDirection = local.VectorLocalToGlobal(mXDirection);
			mYDirection = local.VectorLocalToGlobal(mYDirection);
		}

		/// <summary>
		/// Transforms two rim points rather than the direction vectors, so translation and scaling
		/// are taken into account. The radius is measured again after the transform, along the x
		/// rim point only.
		/// </summary>
		internal override void Transform(Matrix4 transform)
		{
			Vector3	localX = mCentre + mRadius * mXDirection;
			Vector3	localY = mCentre + mRadius * mYDirection;

			localX = transform * localX;
			localY = transform * localY;
			mCentre = transform * mCentre;
			mXDirection = (localX - mCentre).GetNormalizedCopy();
			mYDirection = (localY - mCentre).GetNormalizedCopy();
			mRadius = (localX - mCentre).Length();
		}

		/// <summary>
		/// Calculate the position of the arc at parameter t (in radians)
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public override Vector3 EvaluatePosition(double t)
		{
			return mCentre + mRadius * (Math.Cos(t) * mXDirection + Math.Sin(t) * mYDirection);
		}

		/// <summary>
		/// Calculate the tangent on the arc at parameter t (in radians)
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public override Vector3 EvaluateTangent(double t)
		{
			return -Math.Sin(t) * mXDirection + Math.Cos(t) * mYDirection;
		}

		/// <summary>
		/// Returns the parameter (in radians) on this arc near the given position.  The absolute
		/// closest point on the arc to the given position is not guaranteed.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public override double NearParameter(Vector3 pos)
		{
			Vector3 vp = pos - mCentre;
			double x = vp % mXDirection;
			double t = Math.Atan2(vp % mYDirection, x);	// Gives values between -pi and pi

			// Shifts Atan2's range of -π to π into 0 to 2π. Example: -π/2 becomes 3π/2.
			if (t < 0) t += 2 * Math.PI;
			return t;
		}

		#endregion
	}
}
