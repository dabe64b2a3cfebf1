/*
 * Culls axis-aligned boxes against a view volume. The constructor derives six planes from a
 * projection matrix. GetIntersection then tests a box against each plane in turn and stops as soon
 * as one plane rejects it. The indexer maps indexes 0 to 5 to near, far, left, right, top and
 * bottom, and GetIntersection walks that order, so the indexer and the named properties read and
 * write the same six fields. Points inside the volume lie on the positive side of every plane.
 */
using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A Frustum defines six planes, and can be used to determine if a given item is contained within (or
    /// intersects) it's bounds.
    /// </summary>
    public struct Frustum
    {
		public enum Intersection
	    {
		   NotIntersecting = 0,
		   PartlyIntersecting = 1,	
		   EntirelyEncompassed = 2,
	    }; 
   
        private Plane mNearPlane;

        private Plane mFarPlane;

        private Plane mLeftPlane;
        private Plane mRightPlane;
        private Plane mTopPlane;
        private Plane mBottomPlane;

        /// <summary>
        /// compute a frustum from a projection matrix
        /// </summary>
        public Frustum(Matrix4 matrix) : this()
        {
            //left 
            mLeftPlane.A = matrix.M41 + matrix.M11;
            // Each plane takes its A to D from the fourth matrix row plus or minus one of the
            // first three rows. Adding row 1 gives the left plane and subtracting it gives the
            // right; rows 2 and 3 give bottom/top and near/far the same way.
            mLeftPlane.B = matrix.M42 + matrix.M12;
            mLeftPlane.C = matrix.M43 + matrix.M13;
            mLeftPlane.D = matrix.M44 + matrix.M14;

            mRightPlane.A = matrix.M41 - matrix.M11;
            mRightPlane.B = matrix.M42 - matrix.M12;
            mRightPlane.C = matrix.M43 - matrix.M13;
            mRightPlane.D = matrix.M44 - matrix.M14;

            mTopPlane.A = matrix.M41 - matrix.M21;
            mTopPlane.B = matrix.M42 - matrix.M22;
            mTopPlane.C = matrix.M43 - matrix.M23;
            mTopPlane.D = matrix.M44 - matrix.M24;

            mBottomPlane.A = matrix.M41 + matrix.M21;
            mBottomPlane.B = matrix.M42 + matrix.M22;
            mBottomPlane.C = matrix.M43 + matrix.M23;
            mBottomPlane.D = matrix.M44 + matrix.M24;

            mNearPlane.A = matrix.M41 + matrix.M31;
            mNearPlane.B = matrix.M42 + matrix.M32;
            mNearPlane.C = matrix.M43 + matrix.M33;
            mNearPlane.D = matrix.M44 + matrix.M34;

            mFarPlane.A = matrix.M41 - matrix.M31;
            mFarPlane.B = matrix.M42 - matrix.M32;
            mFarPlane.C = matrix.M43 - matrix.M33;
            mFarPlane.D = matrix.M44 - matrix.M34;

            // Normalising rescales the coefficients so that the distances from DistanceToPoint in
            // GetIntersection are on the same scale as the box half-size they are compared
            // against.
            mLeftPlane.Normalise();
            mRightPlane.Normalise();
            mTopPlane.Normalise();
            mBottomPlane.Normalise();
            mNearPlane.Normalise();
            mFarPlane.Normalise();
        }

        /// <summary>
        /// check a box intersection with the frustum
        /// </summary>
        public Intersection GetIntersection(Box box)
        {
            var boxCentre = box.Centre;
            var boxHalfSize = 0.5 * box.Size;

            var bPartlyIntersecting = false;

            int p;
            for (p = 0; p < 6; p++)
            {
                var plane = this[p];

                var distance = plane.DistanceToPoint(boxCentre);

                // r is how far the box reaches from its centre along this plane's normal, the
                // largest such reach of any corner.
                var r = System.Math.Abs(plane.Normal.X * boxHalfSize.X) +
                            System.Math.Abs(plane.Normal.Y * boxHalfSize.Y) +
                                System.Math.Abs(plane.Normal.Z * boxHalfSize.Z);

                // With normal (1, 0, 0) and half-size (2, 3, 4), r is 2. A centre distance of -3
                // puts the whole box behind the plane and ends the test at once. A distance of 1
                // makes it straddle the plane, and 5 keeps it wholly in front.
                if (distance < -r)
                    return Intersection.NotIntersecting;
                if (distance < r)
                    bPartlyIntersecting = true;
            }

            // Only a box that lies fully in front of all six planes counts as encompassed; one
            // straddled plane is enough for a partial result.
            if (bPartlyIntersecting)
                return Intersection.PartlyIntersecting;

            return Intersection.EntirelyEncompassed;
        }

		public Plane NearPlane
		{
			get { return mNearPlane; }
			set { mNearPlane = value; }
		}

		public Plane FarPlane
		{
			get { return mFarPlane; }
			set { mFarPlane = value; }
		}

		public Plane LeftPlane
		{
			get { return mLeftPlane; }
			set { mLeftPlane = value; }
		}

		public Plane RightPlane
		{
			get { return mRightPlane; }
			set { mRightPlane = value; }
		}

		public Plane TopPlane
		{
			get { return mTopPlane; }
			set { mTopPlane = value; }
		}

		public Plane BottomPlane
		{
			get { return mBottomPlane; }
			set { mBottomPlane = value; }
		}

		/// <summary>
		/// The order 0 near, 1 far, 2 left, 3 right, 4 top, 5 bottom must stay fixed because
		/// GetIntersection reads the planes through this indexer; any other index throws on get and
		/// on set.
		/// </summary>
		public Plane this[int i]
		{
			get
			{
				switch (i)
				{
					case 0:
						return mNearPlane;
					case 1:
						return mFarPlane;
					case 2:
						return mLeftPlane;
					case 3:
						return mRightPlane;
					case 4:
						return mTopPlane;
					case 5:
						return mBottomPlane;
					default:
						throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (i)
				{
					case 0:
						mNearPlane = value;
						break;
					case 1:
						mFarPlane = value;
						break;
					case 2:
						mLeftPlane = value;
						break;
					case 3:
						mRightPlane = value;
						break;
					case 4:
						mTopPlane = value;
						break;
					case 5:
						mBottomPlane = value;
						break;
					default:
						throw new IndexOutOfRangeException();
				}
			}
		}
    }
}
