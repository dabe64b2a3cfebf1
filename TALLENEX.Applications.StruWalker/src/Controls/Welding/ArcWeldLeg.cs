using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// A leg that runs round an arc about Centre. The arc turns about ProfileY, the normal of the
    /// face it lies on: anticlockwise seen from the tip of ProfileY, or clockwise when Clockwise
    /// is set.
    /// </summary>
    public class ArcWeldLeg : WeldLeg
    {
        internal ArcWeldLeg()
        {
        }

        internal ArcWeldLeg(WeldVertex startVertex, WeldVertex endVertex, Vector3 centre, bool clockwise)
            : base(startVertex, endVertex)
        {
            Centre = centre;
            Clockwise = clockwise;
        }

        public Vector3 Centre { get; internal set; }
        public bool Clockwise { get; internal set; }

        public override bool IsArc
        {
            get { return true; }
        }

        public double Radius
        {
            get { return (StartVertex.Position - Centre).Length(); }
        }

        /// <summary>
        /// The axis the arc turns anticlockwise about.
        /// </summary>
        internal Vector3 Axis
        {
            get
            {
                Vector3 normal = ProfileY.GetNormalizedCopy();
                Vector3 radial = StartVertex.Position - Centre;
                // A profile axis that does not stand square to the arc's plane cannot be its
                // normal; the plane of the two radii is taken instead.
                if (normal.Length() < 0.5 || Math.Abs(normal % radial.GetNormalizedCopy()) > 0.01)
                {
                    normal = (radial * (EndVertex.Position - Centre)).GetNormalizedCopy();
                    if (normal.Length() < 0.5)
                    {
                        normal = Vector3.ZAxis;
                    }
                    return normal;
                }
                return Clockwise ? -normal : normal;
            }
        }

        /// <summary>
        /// The angle in radians swept from the start to the end, from 0 up to 2π; a leg whose
        /// ends meet is a full circle.
        /// </summary>
        internal double SweepAngle
        {
            get
            {
                Vector3 start = StartVertex.Position - Centre;
                Vector3 end = EndVertex.Position - Centre;
                if ((end - start).Length() < WeldCalculatorBase.DistanceTolerance * 0.01)
                {
                    return 2.0 * Math.PI;
                }
                Vector3 axis = Axis;
                double angle = Math.Atan2((start * end) % axis, start % end);
                return angle <= 0.0 ? angle + 2.0 * Math.PI : angle;
            }
        }

        public override double Length
        {
            get { return Radius * SweepAngle; }
        }

        public override Vector3 MidPoint
        {
            get { return GetPositionAtDistance(0.5 * Length); }
        }

        public override TrimmedCurve TrimmedCurve
        {
            get
            {
                Vector3 start = StartVertex.Position - Centre;
                return new ArcSegment3(Centre, Axis, Radius, start.GetNormalizedCopy(), SweepAngle);
            }
        }

        /// <summary>
        /// The point a distance along the arc from its start.
        /// </summary>
        public Vector3 GetPositionAtDistance(double distance)
        {
            double radius = Radius;
            double angle = radius > 0.0 ? distance / radius : 0.0;
            return Centre + Matrix3.AxisAngleRotation(Axis, angle) * (StartVertex.Position - Centre);
        }

        /// <summary>
        /// Points along the arc, as many as a full circle of circleFacetCount facets would put on
        /// it, the ends included.
        /// </summary>
        public IEnumerable<Vector3> GetFacets(int circleFacetCount)
        {
            int count = Math.Max(1, (int)Math.Ceiling(circleFacetCount * SweepAngle / (2.0 * Math.PI)));
            double length = Length;
            for (int i = 0; i <= count; i++)
            {
                yield return GetPositionAtDistance(length * i / count);
            }
        }

        internal override Vector3 GetOffsetPosition(Vector3 startPosition, double offset)
        {
            double radius = Radius;
            double angle = radius > 0.0 ? offset / radius : 0.0;
            return Centre + Matrix3.AxisAngleRotation(Axis, angle) * (startPosition - Centre);
        }

        internal override WeldLeg CreateStitchLeg(WeldVertex startVertex, WeldVertex endVertex)
        {
            return new ArcWeldLeg(startVertex, endVertex, Centre, Clockwise)
            {
                Shape = this.Shape,
                ProfileX = this.ProfileX,
                ProfileY = this.ProfileY,
                ApproachVector = this.ApproachVector,
            };
        }

        /// <summary>
        /// The weld face swept round the arc.
        /// </summary>
        internal override BrepSolid CreateSolid(WeldPath path, Weld weld)
        {
            double size = SizeForPath(path) / weld.ParentModel.ModelScale.X;
            double opening = (double)weld.RootOpening / weld.ParentModel.ModelScale.X;
            Face face = MakePolygonFaceFromWeldProperties(path, weld, size, opening);
            if (face == null)
            {
                return null;
            }
            BrepSolid solid;
            Sweep.RevolveFace(face, Centre, Axis, SweepAngle * 180.0 / Math.PI, out solid);
            return solid;
        }
    }
}
