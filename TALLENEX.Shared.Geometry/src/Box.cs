/*
 * Keeps an axis-aligned box as a minimum and a maximum corner, plus a flag saying whether any
 * point has been added yet. A default Box is undefined. Set, the corner setters and Expand mark it
 * defined, and Expand seeds both corners from the first point it gets. The transform methods move
 * the eight corners and rebuild an axis-aligned box around them, so a rotated box grows to enclose
 * its tilted corners. Intersects, Inside and Contains(point) use strict comparisons, while
 * Contains(Box) and the checkEquality overload are inclusive, which decides cases where boxes
 * share a face.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry
{
    [Serializable]
	public struct Box
	{
		private	Vector3	mMinPoint;
		private	Vector3	mMaxPoint;
		private bool mIsDefined;

		public Box( List<Vector3> vertices)
			: this()
		{
			Set( vertices);
		}

		public Box( Vector3 min, Vector3 max)
		{
			mMinPoint = min;
			mMaxPoint = max;
			mIsDefined = true;
		}

		public Vector3 MinPoint
		{
			get { return mMinPoint; }
			set { mMinPoint = value; mIsDefined = true; }
		}

		public Vector3 MaxPoint
		{
			get { return mMaxPoint; }
			set { mMaxPoint = value; mIsDefined = true; }
		}

		public bool IsDefined
		{
			get { return mIsDefined; }
		}

		public Vector3 Centre
		{
			get { return 0.5f * (mMaxPoint + mMinPoint); }
		}

		public Vector3 Size
		{
			get { return mMaxPoint - mMinPoint; }
		}

		public double Volume
		{
			get { return
				(mMaxPoint.X - mMinPoint.X) *
				(mMaxPoint.Y - mMinPoint.Y) *
				(mMaxPoint.Z - mMinPoint.Z); }
		}

		/// <summary>
		/// An empty list leaves the box undefined with zero corners. Otherwise the corners start at
		/// the first vertex and widen axis by axis, with indices 0, 1 and 2 for X, Y and Z.
		/// </summary>
		public void Set( List<Vector3> vertices)
		{
			if (vertices.Count == 0)
			{
				mIsDefined = false;
				this.mMinPoint = this.mMaxPoint = new Vector3();
			}
			else
			{
				mIsDefined = true;
				this.mMaxPoint = this.mMinPoint = vertices[0];
			}

			foreach (Vector3 v in vertices)
			{
				for (int i = 0; i < 3; ++i)
				{
					mMinPoint[i] = Math.Min(mMinPoint[i], v[i]);
					mMaxPoint[i] = Math.Max(mMaxPoint[i], v[i]);
				}
			}

		}

		public void SetUndefined()
		{
			mIsDefined = false;
			this.mMinPoint = this.mMaxPoint = new Vector3();
		}

		public bool Intersects( Box that)
		{
			if (!mIsDefined || !that.mIsDefined) return false; // undefined box
			// Strict tests mean boxes that only share a face do not intersect: X ranges [0,1] and
			// [1,2] give false.
			return
				MinPoint.X < that.MaxPoint.X && that.MinPoint.X < MaxPoint.X &&
				MinPoint.Y < that.MaxPoint.Y && that.MinPoint.Y < MaxPoint.Y &&
				MinPoint.Z < that.MaxPoint.Z && that.MinPoint.Z < MaxPoint.Z;
		}

		// Return true if this inside the other box
		public bool Inside( Box that)
		{
			if (!mIsDefined || !that.mIsDefined) return false; // undefined box
			// Both corners must lie strictly within the other box, so a box is not Inside an
			// identical box or one it touches on a face, while Contains(Box) accepts both.
			return
				(
				MinPoint.X > that.MinPoint.X &&
				MinPoint.X < that.MaxPoint.X &&
				MinPoint.Y > that.MinPoint.Y &&
				MinPoint.Y < that.MaxPoint.Y &&
				MinPoint.Z > that.MinPoint.Z &&
				MinPoint.Z < that.MaxPoint.Z
				) &&
				(
				MaxPoint.X > that.MinPoint.X &&
				MaxPoint.X < that.MaxPoint.X &&
				MaxPoint.Y > that.MinPoint.Y &&
				MaxPoint.Y < that.MaxPoint.Y &&
				MaxPoint.Z > that.MinPoint.Z &&
				MaxPoint.Z < that.MaxPoint.Z
				);
		}

        public List<Vector3> GetBoundaryVertices()
		{
            List<Vector3> boundaryVertices = new List<Vector3>(8);
			// index is y-coords * 4 + z-coords * 2 + x-coords
			Vector3 p = new Vector3( MinPoint);
			Vector3 size = MaxPoint - MinPoint;

			// An undefined box yields eight copies of the zero vector.
			boundaryVertices.Add(p);
			boundaryVertices.Add(p + new Vector3(size.X, 0, 0));
			boundaryVertices.Add(p + new Vector3(0, 0, size.Z));
			boundaryVertices.Add(p + new Vector3(size.X, 0, size.Z));
			boundaryVertices.Add(p + new Vector3(0, size.Y, 0));
			boundaryVertices.Add(p + new Vector3(size.X, size.Y, 0));
			boundaryVertices.Add(p + new Vector3(0, size.Y, size.Z));
			boundaryVertices.Add(p + size);

			return boundaryVertices;
		}

		public Box GetTransformedBox( Matrix4 transform)
		{
			if (!mIsDefined) return new Box();
			// Starts undefined so that the first transformed corner seeds both corners before the
			// others widen it.
			Box transformedBox = new Box();
            List<Vector3> vertices = GetBoundaryVertices();
			foreach (Vector3 v in vertices)
				transformedBox.Expand( transform * v);
			return transformedBox;
		}

		public void TransformLocalToGlobal( CoordinateSystem local)
		{
			if (!mIsDefined) return;
			List<Vector3> vertices = GetBoundaryVertices();
			for (int i = 0; i < 8; ++i)
				vertices[i] = local.PositionLocalToGlobal( vertices[i]);
			Set( vertices);
		}

		public void TransformGlobalToLocal( CoordinateSystem local)
		{
			if (!mIsDefined) return;
			List<Vector3> vertices = GetBoundaryVertices();
			for (int i = 0; i < 8; ++i)
				vertices[i] = local.PositionGlobalToLocal( vertices[i]);
			Set( vertices);
		}

		public static bool operator == (Box b1, Box b2)
		{
			// The defined flag takes part in equality, so an undefined box differs from a defined
			// zero-size box at the origin; GetHashCode leaves the flag out, and equal boxes still
			// hash alike.
			return b1.MinPoint == b2.MinPoint && b1.MaxPoint == b2.MaxPoint && b1.mIsDefined == b2.mIsDefined;
		}

		public static bool operator != (Box b1, Box b2)
		{
			return !(b1 == b2);
		}

		public void Expand( Vector3 position)
		{
			if (mIsDefined)
			{
				if (position.X < mMinPoint.X) mMinPoint.X = position.X;
				if (position.X > mMaxPoint.X) mMaxPoint.X = position.X;
				if (position.Y < mMinPoint.Y) mMinPoint.Y = position.Y;
				if (position.Y > mMaxPoint.Y) mMaxPoint.Y = position.Y;
				if (position.Z < mMinPoint.Z) mMinPoint.Z = position.Z;
				if (position.Z > mMaxPoint.Z) mMaxPoint.Z = position.Z;
			}
			else
			{
				mMinPoint = mMaxPoint = position;
				mIsDefined = true;
			}
		}

		public void Expand( Box box)
		{
			// Does not look at box.IsDefined, so an undefined box adds its zero corners and
			// stretches this box to the origin.
			Expand( box.MinPoint);
			Expand( box.MaxPoint);
		}

		public void Inflate( double value)
		{
			if (!mIsDefined) return;
			// The scalar shifts every component, so a value of 1 grows each side by 2; a negative
			// value shrinks the box and can push min past max.
			mMinPoint -= value;
			mMaxPoint += value;
		}

		public bool Contains( Vector3 point)
		{
			// Points on a face are outside, and an undefined box contains nothing because its two
			// corners coincide.
			return point.X > mMinPoint.X && point.Y > mMinPoint.Y &&
				point.Z > mMinPoint.Z &&
				point.X < mMaxPoint.X && point.Y < mMaxPoint.Y &&
				point.Z < mMaxPoint.Z;
		}

		public bool Contains(Vector3 point, bool checkEquality)
		{
			if (!checkEquality) return Contains(point);
			return point.X >= mMinPoint.X && point.Y >= mMinPoint.Y &&
				point.Z >= mMinPoint.Z &&
				point.X <= mMaxPoint.X && point.Y <= mMaxPoint.Y &&
				point.Z <= mMaxPoint.Z;
		}

        public bool Contains(Box that)
        {
            if (!mIsDefined || !that.mIsDefined) return false; // undefined box
            // Inclusive, so a box contains itself.
            return
                MinPoint.X <= that.MinPoint.X && that.MaxPoint.X <= MaxPoint.X &&
                MinPoint.Y <= that.MinPoint.Y && that.MaxPoint.Y <= MaxPoint.Y &&
                MinPoint.Z <= that.MinPoint.Z && that.MaxPoint.Z <= MaxPoint.Z;
        }

		public override bool Equals( object obj)
		{
			return (obj is Box && this == (Box) obj);
		}

		public override int GetHashCode()
		{
			return mMinPoint.GetHashCode() ^ mMaxPoint.GetHashCode();
		}
	}
}
