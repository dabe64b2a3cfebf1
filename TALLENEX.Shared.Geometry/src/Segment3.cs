using System;
using System.Collections.Generic;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A straight piece of line between two points.
    /// </summary>
    public struct Segment3 : TrimmedCurve
    {
        private readonly Vector3 mStart;
        private readonly Vector3 mEnd;

        public Segment3(Vector3 start, Vector3 end)
        {
            mStart = start;
            mEnd = end;
        }

        public Vector3 StartPoint
        {
            get { return mStart; }
        }

        public Vector3 EndPoint
        {
            get { return mEnd; }
        }

        public Vector3 MidPoint
        {
            get { return 0.5 * (mStart + mEnd); }
        }

        public double Length
        {
            get { return (mEnd - mStart).Length(); }
        }

        /// <summary>
        /// The distance along the line from the start to the foot of the position.
        /// </summary>
        public double DistanceFromStart(Vector3 position)
        {
            return (position - mStart) % (mEnd - mStart).GetNormalizedCopy();
        }

        public Vector3 GetDirection(Vector3 position)
        {
            return (mEnd - mStart).GetNormalizedCopy();
        }

        public TrimmedCurve GetTrimmedCurve(Vector3 startPosition, Vector3 endPosition)
        {
            return new Segment3(startPosition, endPosition);
        }

        public TrimmedCurve GetTransformedCopy(Matrix4 transform)
        {
            return transform * this;
        }

        public static Segment3 operator *(Matrix4 transform, Segment3 segment)
        {
            return new Segment3(transform * segment.mStart, transform * segment.mEnd);
        }

        /// <summary>
        /// The stretch both segments share, when they lie on one line within the tolerances
        /// (angular in radians); null when they do not or share no length. It runs the way this
        /// segment does.
        /// </summary>
        public Segment3? IntersectionWith(Segment3 other, double distanceTolerance, double angularTolerance)
        {
            double from, to;
            if (!OverlapOnLine(other, distanceTolerance, angularTolerance, out from, out to) || to - from <= 0.0)
            {
                return null;
            }
            return new Segment3(PointAt(from), PointAt(to));
        }

        /// <summary>
        /// What is left of this segment once the stretch it shares with other is taken away:
        /// none, one or two pieces. Null when the two share no stretch.
        /// </summary>
        public List<Segment3> Subtract(Segment3 other, double distanceTolerance, double angularTolerance)
        {
            double from, to;
            if (!OverlapOnLine(other, distanceTolerance, angularTolerance, out from, out to) || to - from <= 0.0)
            {
                return null;
            }
            var pieces = new List<Segment3>();
            if (from > distanceTolerance)
            {
                pieces.Add(new Segment3(mStart, PointAt(from)));
            }
            if (Length - to > distanceTolerance)
            {
                pieces.Add(new Segment3(PointAt(to), mEnd));
            }
            return pieces;
        }

        private Vector3 PointAt(double distance)
        {
            return mStart + distance * (mEnd - mStart).GetNormalizedCopy();
        }

        /// <summary>
        /// When the segments are collinear, the stretch of this segment (as distances from its
        /// start) that the other covers.
        /// </summary>
        private bool OverlapOnLine(Segment3 other, double distanceTolerance, double angularTolerance, out double from, out double to)
        {
            from = to = 0.0;
            double length = Length;
            if (length <= distanceTolerance || other.Length <= distanceTolerance)
            {
                return false;
            }

            Vector3 direction = (mEnd - mStart) / length;
            Vector3 otherDirection = (other.mEnd - other.mStart).GetNormalizedCopy();
            if ((direction * otherDirection).Length() > Math.Sin(angularTolerance))
            {
                return false;
            }

            // Both ends of the other segment must lie on this segment's line.
            foreach (Vector3 point in new[] { other.mStart, other.mEnd })
            {
                Vector3 offset = point - mStart;
                if ((offset - (offset % direction) * direction).Length() > distanceTolerance)
                {
                    return false;
                }
            }

            double a = (other.mStart - mStart) % direction;
            double b = (other.mEnd - mStart) % direction;
            from = Math.Max(0.0, Math.Min(a, b));
            to = Math.Min(length, Math.Max(a, b));
            return true;
        }
    }
}
