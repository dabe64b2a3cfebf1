/*
 * Represents a circular arc in 3D by its centre, plane normal, radius, a unit start direction and
 * a swept angle in radians. Every point comes from turning the start direction toward c = normal ×
 * start direction, the in-plane axis a quarter turn ahead, so the sweep runs in the right-hand
 * sense about the normal. AngleFromStart maps a position to its sweep angle, and Contains,
 * GetDirection, DistanceFromStart and the trimming constructor all build on it.
 */
using System;
using System.Linq;

namespace TALLENEX.Shared.Geometry
{
	public struct ArcSegment3 :	TrimmedCurve
	{
		private	Vector3			mCentre;
		private	Vector3			mNormal;
		private	double			mRadius;
		private	Vector3			mStartDirection;
		private	double			mAngle;

		public ArcSegment3( Vector3 centre, Vector3 normal, double radius, Vector3 startDirection, double angle)
		{
			mCentre = centre;
			mNormal = normal;
			mRadius = radius;
			mStartDirection = startDirection;
			mAngle = angle;
		}

		public ArcSegment3( ArcSegment3 arc, Vector3 startPosition, Vector3 endPosition)
		{
			// construct a trimmed arc from the parent by determining the angle
			// from its start and end points

			// project startPosition and endPosition onto the plane of the arc (not really needed, but can't hurt)
			mCentre = arc.mCentre;
			mNormal = arc.mNormal;
			mRadius = arc.mRadius;
			// Moves startPosition along the normal by its signed offset from the plane, so the
			// start direction lies in the plane; endPosition needs no such step because
			// AngleFromStart reads only its in-plane components.
			startPosition	+= (mCentre - startPosition) % mNormal * mNormal;
			mStartDirection	= (startPosition - mCentre).GetNormalizedCopy();
			// A struct constructor must assign every field before calling an instance method, so
			// mAngle gets a placeholder first; AngleFromStart does not read it.
			mAngle = 0.0f;
			mAngle = AngleFromStart( endPosition);
		}

		public Vector3 Centre
		{
            get { return mCentre; }
		}

		public Vector3 Normal
		{
            get { return mNormal; }
		}

		public double Radius
		{
            get { return mRadius; }
		}

		public double Length
		{
			// A radius of 2 swept through π/2 gives π.
			get { return mRadius * mAngle; }
		}

        public Vector3 StartPoint
		{
			get { return mCentre + mRadius * mStartDirection; }
		}

		public Vector3 EndPoint
		{
			get
			{
				Vector3 c = mNormal * mStartDirection;
				return mCentre +
					mRadius * (Math.Cos(mAngle) * mStartDirection + Math.Sin(mAngle) * c);
			}
		}

		public Vector3 MidPoint
		{
			get
			{
				Vector3 c = mNormal * mStartDirection;
				double ha = 0.5f * mAngle;
				return mCentre +
					mRadius * (Math.Cos(ha) * mStartDirection + Math.Sin(ha) * c);
			}
		}

		public bool Contains( Vector3 position)
		{
			double	angle = AngleFromStart( position);
			// Because AngleFromStart returns a value in [0, 2π), a quarter arc rejects a point at
			// 3π/2, and a sweep of 2π or more contains every position.
			return (0.0f <= angle) && (angle <= mAngle);
		}

		public double AngleFromStart( Vector3 position)
		{
			Vector3	d = position - mCentre;
			Vector3	c = mNormal * mStartDirection;
			// The result lies in [0, 2π), measured from the start in the direction of the sweep.
			double	angle = Math.Atan2( d % c, d % mStartDirection);
			if (angle < 0.0)
				angle += 2.0 * Math.PI;
			return angle;
		}

		public Vector3 GetDirection( Vector3 position)
		{
			double	angle = AngleFromStart( position);
			Vector3	c = mNormal * mStartDirection;
			// Derivative of cos a·s + sin a·c, pointing along the sweep; at a = 0 it is c itself.
			return -Math.Sin( angle) * mStartDirection +
				Math.Cos( angle) * c;
		}

		public double DistanceFromStart( Vector3 position)
		{
			double	angle = AngleFromStart( position);
			return mRadius * angle;
		}

		public TrimmedCurve GetTrimmedCurve( Vector3 startPosition, Vector3 endPosition)
		{
			return new ArcSegment3( this, startPosition, endPosition);
		}

		public TrimmedCurve GetTransformedCopy( Matrix4 transform)
		{
			// The centre takes the full transform, while the normal and start direction take only
			// the 3×3 part, so translation leaves them alone; radius and angle carry over
			// unchanged.
			return new ArcSegment3( transform * mCentre, transform.Matrix3 * mNormal,
				mRadius, transform.Matrix3 * mStartDirection, mAngle);
		}

	}
}
