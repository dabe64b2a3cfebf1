using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.Cam.Geometry
{
    /// <summary>
    /// A straight edge of a 2D loop.
    /// </summary>
    public class Edge2D
    {
        public Edge2D(Vertex2D startVertex, Vertex2D endVertex, Bevel2D bevelA, Bevel2D bevelB)
        {
            StartVertex = startVertex;
            EndVertex = endVertex;
            BevelA = bevelA;
            BevelB = bevelB;
        }

        public Vertex2D StartVertex { get; set; }
        public Vertex2D EndVertex { get; set; }

        /// <summary>The bevel at the start.</summary>
        public Bevel2D BevelA { get; set; }

        /// <summary>The bevel at the end.</summary>
        public Bevel2D BevelB { get; set; }

        /// <summary>
        /// From the start to the end; its length is the length of a straight edge.
        /// </summary>
        public Vector2 DirectionVector
        {
            get { return EndVertex.Position - StartVertex.Position; }
        }

        /// <summary>
        /// The point a fraction of the way along the edge: 0 is the start and 1 the end.
        /// </summary>
        public virtual Vector2 GetPositionAlongEdge(double fraction)
        {
            return StartVertex.Position + fraction * DirectionVector;
        }
    }

    /// <summary>
    /// A circular edge of a 2D loop. An arc whose start and end coincide is a full circle.
    /// </summary>
    public class ArcEdge2D : Edge2D
    {
        private const double Tolerance = 1e-6;

        public ArcEdge2D(Vertex2D startVertex, Vertex2D endVertex, Vector2 centre, CurveDirection direction, Bevel2D bevelA, Bevel2D bevelB)
            : base(startVertex, endVertex, bevelA, bevelB)
        {
            Centre = centre;
            Direction = direction;
        }

        public Vector2 Centre { get; private set; }
        public CurveDirection Direction { get; private set; }

        public double Radius
        {
            get { return (StartVertex.Position - Centre).Length(); }
        }

        public bool IsCircle
        {
            get { return (EndVertex.Position - StartVertex.Position).Length() < Tolerance; }
        }

        /// <summary>
        /// The swept angle in degrees, positive anticlockwise. A full circle sweeps 360.
        /// </summary>
        public double AngleDegrees
        {
            get
            {
                double angle;
                if (IsCircle)
                {
                    angle = 360.0;
                }
                else
                {
                    angle = (StartVertex.Position - Centre).AngleWithVector(EndVertex.Position - Centre);
                    if (angle < 0)
                    {
                        angle += 360.0;
                    }
                }
                return Direction == CurveDirection.Anticlockwise ? angle : angle - 360.0;
            }
        }

        public override Vector2 GetPositionAlongEdge(double fraction)
        {
            double angle = fraction * AngleDegrees * Math.PI / 180.0;
            Vector2 radial = StartVertex.Position - Centre;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return Centre + new Vector2(cos * radial.X - sin * radial.Y, sin * radial.X + cos * radial.Y);
        }
    }
}
