/*
 * Holds a local frame as an origin and three axis vectors, stored as the columns of a 3×3 matrix
 * that starts as the identity. It converts positions, which use the origin, and directions, which
 * ignore it, between that frame and the global one. Global-to-local projects with % onto each
 * axis, so it undoes local-to-global only when the axes are orthonormal. The frame converts
 * implicitly to and from a Matrix4 with the axes as its 3×3 part and the origin as its
 * translation.
 */
using System;

namespace TALLENEX.Shared.Geometry
{
    [Serializable]
	public class CoordinateSystem
	{
		private Vector3 mOrigin;
		private	Matrix3	mAxes = Matrix3.Identity;

		// default construct
		public CoordinateSystem()
		{}

		// copy constructor
		public CoordinateSystem( CoordinateSystem other)
		{
			this.Axes = other.Axes;
			this.Origin = other.Origin;
		}

        public CoordinateSystem(Matrix3 axes, Vector3 origin)
        {
            this.Axes = axes;
            this.Origin = origin;
        }

        /// <summary>
        /// Takes the axes as given, neither normalised nor orthogonalised.
        /// </summary>
        public CoordinateSystem(Vector3 ax, Vector3 ay, Vector3 az, Vector3 origin)
		{
			this.mAxes.Column1 = ax;
			this.mAxes.Column2 = ay;
			this.mAxes.Column3 = az;
			this.Origin = origin;
		}

        /// <summary>
        /// vx and vy are points, not directions: X and Y point from origin toward them and Z is
        /// their cross product, all three normalised. Y is not adjusted against X, so the frame is
        /// orthogonal only when the points make a right angle at origin. Origin 0, vx (2,0,0) and
        /// vy (0,3,0) give the identity axes.
        /// </summary>
        public CoordinateSystem(Vector3 vx, Vector3 vy, Vector3 origin)
		{
			Vector3	ax = vx - origin;
			Vector3	ay = vy - origin;
			Vector3	az = ax * ay;

			ax.Normalize();
			ay.Normalize();
			az.Normalize();
			this.mAxes.Column1 = ax;
			this.mAxes.Column2 = ay;
			this.mAxes.Column3 = az;
			this.mOrigin = origin;
		}

		public Vector3 Origin
		{
			get { return this.mOrigin; }
			set { this.mOrigin = value; }
		}

		public Matrix3 Axes
		{
			get { return this.mAxes; }
			set { this.mAxes = value; }
		}

		public Vector3 AxisX
		{
			get { return this.mAxes.Column1; }
			set { this.mAxes.Column1 = value; }
		} 

		public Vector3 AxisY
		{
            get { return this.mAxes.Column2; }
            set { this.mAxes.Column2 = value; }
		}

		public Vector3 AxisZ
		{
			get { return this.mAxes.Column3; }
			set { this.mAxes.Column3 = value; }
		}

		public static implicit operator Matrix4( CoordinateSystem coordSystem)
		{
			Matrix4	result = Matrix4.Identity;

			result.Matrix3 = coordSystem.Axes;
			result.Translation = coordSystem.Origin;
			return result;
		}

		public static implicit operator CoordinateSystem( Matrix4 matrix)
		{
			return new CoordinateSystem( matrix.Matrix3, matrix.Translation);
		}

		/// <summary>
		/// Lays out the 4×4 matrix column by column: the X, Y and Z axes each followed by 0, then
		/// the origin followed by 1.
		/// </summary>
		public double[] ToArray()
		{
			return new double[4*4] {
				this.mAxes.M11, this.mAxes.M21, this.mAxes.M31, 0,
				this.mAxes.M12, this.mAxes.M22, this.mAxes.M32, 0,
				this.mAxes.M13, this.mAxes.M23, this.mAxes.M33, 0,
				this.mOrigin.X, this.mOrigin.Y, this.mOrigin.Z, 1 };
		}

		public void Set( CoordinateSystem other)
		{
			this.mAxes = other.mAxes;
			this.mOrigin = other.mOrigin;
		}

		public void Set( Matrix3 axes, Vector3 origin)
		{
			this.mAxes = axes;
			this.mOrigin = origin;
		}

		public void Set( Vector3 ax, Vector3 ay, Vector3 az, Vector3 origin)
		{
			this.mAxes.Column1 = ax;
			this.mAxes.Column2 = ay;
			this.mAxes.Column3 = az;
			this.mOrigin = origin;
		}

		/// <summary>
		/// Same construction as the three-point constructor.
		/// </summary>
		public void Set( Vector3 vx, Vector3 vy, Vector3 origin)
		{
			Vector3	ax = vx - origin;
			Vector3	ay = vy - origin;
			Vector3	az = ax * ay;

			ax.Normalize();
			ay.Normalize();
			az.Normalize();
			this.mAxes.Column1 = ax;
			this.mAxes.Column2 = ay;
			this.mAxes.Column3 = az;
			this.mOrigin = origin;
		}

		public Vector3 PositionLocalToGlobal( Vector3 local)
		{
			return Origin + local.X * AxisX + local.Y * AxisY + local.Z * AxisZ;
		}

        public Vector3 PositionLocalToGlobal(Vector2 local)
        {
            // The 2D point lies in the frame's XY plane, with Z taken as 0.
            return Origin + local.X * AxisX + local.Y * AxisY;
        }

		public Vector3 PositionGlobalToLocal( Vector3 global)
		{
			// With identity axes and origin (1,0,0), global (3,2,0) becomes local (2,2,0).
			Vector3 d = global - Origin;
			return new Vector3( d % AxisX, d % AxisY, d % AxisZ);
		}

		public Vector3 VectorLocalToGlobal( Vector3 local)
		{
			return local.X * AxisX + local.Y * AxisY + local.Z * AxisZ;
		}

		public Vector3 VectorGlobalToLocal( Vector3 global)
		{
			return new Vector3( global % AxisX, global % AxisY, global % AxisZ);
		}

		public static bool operator == (CoordinateSystem cs1, CoordinateSystem cs2)
		{
			// Reference checks come first, so two nulls are equal and a single null is not; only
			// then are Axes and Origin compared.
			if ((object) cs1 == (object) cs2) return true;
			if ((object) cs1 == null || (object) cs2 == null) return false;
			return cs1.Axes == cs2.Axes && cs1.Origin == cs2.Origin;
		}

		public static bool operator !=(CoordinateSystem cs1, CoordinateSystem cs2)
		{
			return !(cs1 == cs2);
		}
		
public		override bool Equals(object obj)
		{
			return (obj is CoordinateSystem && this == (CoordinateSystem) obj);
		}

		public override int GetHashCode()
		{
			return this.Axes.GetHashCode() ^ this.Origin.GetHashCode();
		}
	}
}
