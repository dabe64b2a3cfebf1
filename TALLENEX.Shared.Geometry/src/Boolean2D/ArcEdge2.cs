/*
 * Represents a circular-arc edge for 2D boolean work: a centre, a radius and a sweep sense
 * (Forward) attached to start and end vertices held by the Edge2 base. Angles are measured in a
 * local frame whose UnitU axis runs from the centre toward the start vertex and whose UnitV axis
 * is derived from it, so every angular test starts at zero on the start vertex. PointOnEdge
 * classifies points against that sweep, and the intersection and ray methods use it to keep only
 * those crossings of the full circle that fall inside the arc. Split and Reverse change the edge
 * in place, and the frame and angles are recomputed from the current vertices on every access.
 */
using System;
using System.Collections.Generic;

namespace TALLENEX.Shared.Geometry.Boolean2D
{
    public class ArcEdge2 : Edge2
    {
        public ArcEdge2(Vector2 centre, double radius, bool forward, Vertex2 start, Vertex2 end)
            : base(start, end)
        {
            Centre = centre;
            Radius = radius;
            Forward = forward;
        }

        public Vector2 Centre
        {
            get;
            set;
        }

        public double Radius
        {
            get;
            set;
        }

        public bool Forward
        {
            get;
            set;
        }

        public override bool IsArc
        {
            get { return true; }
        }

        /// <summary>
        /// Recomputed on each access from the current Start, so it follows Split, Reverse and any
        /// change to the start vertex.
        /// </summary>
        public Vector2 UnitU
        {
            get
            {
                return (Start.Position - Centre).GetNormalizedCopy();
            }
        }

        public Vector2 UnitV
        {
            get
            {
                return -UnitU.Perpendicular();
            }
        }

        /// <summary>
        /// Halves the signed sweep and places the point at Radius along that half-angle in the
        /// UnitU/UnitV frame. Example: an end whose Atan2 angle is -π/2 becomes 3π/2 when Forward,
        /// so the midpoint sits at 3π/4 from the start; with Forward false the angle stays -π/2 and
        /// the midpoint is at -π/4.
        /// </summary>
        internal override Vector2 MidPoint
        {
            get 
            { 
               Vector2 unitU = UnitU, unitV = UnitV;    

               Vector2 endDisposition = End.Position-Centre;
               double angle = Math.Atan2(endDisposition % unitV, endDisposition % unitU);
               if (Forward && angle < 0)
               {
                   angle = angle + (2 * Math.PI);
               }
               else if (!Forward && angle > 0)
               {
                   angle = angle - (2 * Math.PI);
               }
               double halfAngle = 0.5 * angle;
               return Centre + (Radius * (Math.Cos(halfAngle) * unitU + Math.Sin(halfAngle) * unitV));
            }
        }

        /// <summary>
        /// Signed sweep from start to end: Atan2 gives a value in (-π, π], then a 2π shift makes
        /// Forward arcs non-negative and reverse arcs non-positive, so the sign always matches the
        /// sense.
        /// </summary>
        internal double Angle
        {
            get
            {
                Vector2 unitU = UnitU, unitV = UnitV;

                Vector2 endDisposition = End.Position - Centre;
                double angle = Math.Atan2(endDisposition % unitV, endDisposition % unitU);
                if (Forward && angle < 0)
                {
                    angle = angle + (2 * Math.PI);
                }
                else if (!Forward && angle > 0)
                {
                    angle = angle - (2 * Math.PI);
                }

                return angle;
            }
        }

        internal Circle2 Circle
        {
            get
            {
                return new Circle2(Centre, Radius); 
            }
        }
       
        /// <summary>
        /// Checks IsArc before IsLine; an edge reporting neither throws NotSupportedException.
        /// </summary>
        internal override Vector2[] Intersect(Edge2 other)
        {
            if(other.IsArc)
            {
                return Intersect(other as ArcEdge2);
            }
            if(other.IsLine)
            {
                return Intersect(other as LineEdge2);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// The tail from vertex to the old End becomes a new arc on the same circle with the same
        /// sense and Tag; it is linked to the old next edge before this edge links to it, so the
        /// chain is not lost, and only then is this edge shortened to end at vertex.
        /// </summary>
        internal override void Split(Vertex2 vertex)
        {
            ArcEdge2 newEdge = new ArcEdge2(Centre, Radius, Forward, vertex, End);
            newEdge.SetNext(NextEdge);
            SetNext(newEdge);
            End = vertex;
            newEdge.Tag = this.Tag;
        }

        internal override Status PointOnEdge(Vector2 position)
        {
            // first, locate position currently checking whether the position
            //is on the circle defining the arc

            double radiusFromCentre = (position - Centre).Length();
            // Points more than 0.001 off the circle radially, in either direction, are Outside
            // before any angle is computed.
            if (radiusFromCentre > Radius + 0.001)
            {
                return Status.Outside;
            }
            
            if (radiusFromCentre < Radius - 0.001)
            {
                return Status.Outside;
            }

            // check if the position is on the vertices of the edge
            if ((position - Start.Position).LengthSquared() < 0.000001)
            {
                // A point within 0.001 of the start (squared distance below 0.000001) is Boundary,
                // and the same test follows for the end, so endpoints are never reported Inside.
                return Status.Boundary;
            }
            if ((position - End.Position).LengthSquared() < 0.000001)
            {
                return Status.Boundary;
            }

            //  check if the point is on the arc that does not lie within the angle of the edge
            //  or on the arc extended in the same sense
            Vector2 unitU = UnitU, unitV = UnitV;
            // Unlike Angle, both the end angle and the position angle are wrapped into [0, 2π)
            // whatever Forward is; the sense is applied only by the comparison below.
            Vector2 endDisposition = End.Position - Centre;
            double angle = Math.Atan2(endDisposition % unitV, endDisposition % unitU);
            if (angle < 0)
            {
                angle = angle + (2 * Math.PI);
            }

            Vector2 positionDisposition = position - Centre;
            double positionAngle = Math.Atan2(positionDisposition % unitV, positionDisposition % unitU);
            if (positionAngle < 0)
            {
                positionAngle = positionAngle + (2 * Math.PI);
            }
            // Forward arcs cover angles below the end angle and reverse arcs cover the rest.
            // Example: end at π/2, a point at π/4 is Inside only when Forward, while a point at π
            // is Inside only when Forward is false, since sweeping the negative way from the start
            // reaches it before the end.
            if (Forward == (positionAngle < angle))
            {
                return Status.Inside;
            }
            return Status.Outside;
        }

        /// <summary>
        /// Forward is toggled right after the base reversal so the sweep sense flips along with it.
        /// </summary>
        public override void Reverse()
        {
            base.Reverse();
            Forward = !Forward;
        }
       
        /// <summary>
        /// Keeps only circle crossings strictly inside the arc, so endpoint hits are dropped, and
        /// strictly ahead of the ray origin along its direction; the result may hold no points, one
        /// point or repeated points.
        /// </summary>
        internal override Vector2[] IntersectWithRay(Line2 ray)
        {
            Circle2 circle = Circle;
            Vector2[] temp = circle.IntersectionWith(ray);
            List<Vector2> intersections = new List<Vector2>();
            foreach (Vector2 point in temp)
            {
                if (PointOnEdge(point) == Status.Inside)
                {
                    if ((point - ray.Origin) % ray.Direction > 0)
                    {
                        intersections.Add(point);
                        if (Math.Abs(ray.Direction % (point - Centre)) < 0.000001)
                        {
                            // Ray passes through arc centre, so pass back one of the intersections twice to indicate that
                            // there this is not really a transition point but a continution of the arc along the line.
                            intersections.Add(point);
                        }
                    }
                }
            }
            return intersections.ToArray();
        }

        /// <summary>
        /// Candidates come from the full circle against the line edge's Line; each must be Inside
        /// both edges, so a touch at an endpoint of either edge yields nothing.
        /// </summary>
        private Vector2[] Intersect(LineEdge2 other)
        {
            Circle2 circle = Circle;
            Vector2[] temp = circle.IntersectionWith(other.Line);
            List<Vector2> intersections = new List<Vector2>();
            foreach(Vector2 point in temp)
            {
                if(PointOnEdge(point) == Status.Inside && other.PointOnEdge(point) == Status.Inside)
                {
                    intersections.Add(point);
                }
            }
            return intersections.ToArray();

        }

        /// <summary>
        /// Same filtering as the line case, applied to the crossings of the two full circles.
        /// </summary>
        private Vector2[] Intersect(ArcEdge2 other)
        {
            Circle2 circle = Circle;
            Vector2[] temp = circle.IntersectionWith(other.Circle);
            List<Vector2> intersections = new List<Vector2>();
            foreach (Vector2 point in temp)
            {
                if (PointOnEdge(point) == Status.Inside && other.PointOnEdge(point) == Status.Inside)
                {
                    intersections.Add(point);
                }
            }
            return intersections.ToArray();

        }
    }
}
