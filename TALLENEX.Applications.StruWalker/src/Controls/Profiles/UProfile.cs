using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;

namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
    /// <summary>
    /// Channel section whose web lies on the left at x = -FlangeWidth/2 and whose flanges point to
    /// +x. The weld contours below are built in a 2D frame centred on the section, with y running
    /// along the depth.
    /// </summary>
    public class UProfile : Profile
    {
        public UProfile(String name) : base(name) { }

        #region Properties

        public double FlangeWidth { get; set; }

        public double Depth { get; set; }

        public double WebThickness { get; set; }

        public double FlangeThickness { get; set; }

        public double FilletRadius { get; set; }

        public double EdgeRadius { get; set; }

        public double FlangeSlope { get; set; }

        #endregion

        #region Read only properties

        public override ShapeEnum Shape { get { return ShapeEnum.U; } }

        /// <summary>
        /// Clear web height between the root fillet tangent points, reduced by the flange slope and
        /// by the fillets. For example, Depth 100, FlangeThickness 8.5, FlangeWidth 50,
        /// WebThickness 6, FilletRadius 8.5 and FlangeSlope 0.08 give about 64.27. With slope 0 the
        /// same section gives 100 - 17 - 17 = 66.
        /// </summary>
        public double InnerWebHeight
        {
            get
            {
                return Depth
                    - 2.0 * FlangeThickness
                    - FlangeSlope * (FlangeWidth - 2.0 * WebThickness)
                    - 2.0 * FilletRadius * Math.Sqrt(1.0 + FlangeSlope * FlangeSlope)
                    + 2.0 * FilletRadius * FlangeSlope;
            }
        }

        /// <summary>
        /// Height of the flange at its tip where the edge radius begins, measured from the outer
        /// flange face. For example, FlangeThickness 8.5, FlangeWidth 50, FlangeSlope 0.08 and
        /// EdgeRadius 4.5 give about 2.35. With slope 0 it gives 8.5 - 4.5 = 4.0.
        /// </summary>
        public double FlangeEdgeHeight
        {
            get
            {
                return FlangeThickness
                    - 0.5 * FlangeWidth * FlangeSlope
                    - EdgeRadius * Math.Sqrt(1.0 + FlangeSlope * FlangeSlope)
                    + EdgeRadius * FlangeSlope;
            }
        }

        #endregion

        #region Writer/reader

        /// <summary>
        /// The write order of these seven doubles must stay identical to the read order in
        /// Deserialize.
        /// </summary>
        internal override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(FlangeWidth);
            writer.Write(Depth);
            writer.Write(WebThickness);
            writer.Write(FlangeThickness);
            writer.Write(FilletRadius);
            writer.Write(EdgeRadius);
            writer.Write(FlangeSlope);
        }

        /// <summary>
        /// Reads only this type's fields. The data written by base.Serialize must already have been
        /// consumed from the reader before this is called.
        /// </summary>
        internal void Deserialize(BinaryReader reader)
        {
            FlangeWidth = reader.ReadDouble();
            Depth = reader.ReadDouble();
            WebThickness = reader.ReadDouble();
            FlangeThickness = reader.ReadDouble();
            FilletRadius = reader.ReadDouble();
            EdgeRadius = reader.ReadDouble();
            FlangeSlope = reader.ReadDouble();
        }

        #endregion

        #region Weld contours

        /// <summary>
        /// Creates and returns the weld contour for the outer web.
        /// Despite the name, the weld contour is not a closed contour;
        /// rather, it forms a vertical chain of one or more edges.
        /// The edges are not closed but are chained from one end coordinate to the other.
        /// </summary>
        /// The contour is defined symmetrically around the X axis
        /// (to perform matching actual coordinates must be inverted during WeldRegionPreview creation).
        /// The contour is defined in the tangential plane of the web, i.e. disregarding possible web slope.
        /// <returns>the outer web weld contour</returns>
        internal Loop2 CreateOuterWebWeldLoop()
        {
            // One straight edge along the outer web face, spanning the full depth from top to
            // bottom.
            var edges = new List<Edge2>();
            var top = 0.5 * Depth;
            var bottom = -0.5 * Depth;
            var v1 = new Vertex2(new Vector2(
                -0.5 * FlangeWidth,
                top));
            var v2 = new Vertex2(new Vector2(
               -0.5 * FlangeWidth,
               bottom));
            edges.Add(new LineEdge2(v1, v2));
            return Loop2.FromEdges(edges);
        }

        /// <summary>
        /// Creates and returns the weld contour for the inner web. 
        /// The contour is not a closed loop but a vertical or slightly inclined chain.
        /// </summary>
        /// <param name="cornerHandling">Decides in which direction the root corner fillet should cut into the web. 
        /// If true, the weld contour is defined on the web itself and the root corner fillet cuts into the web,
        /// which means the 2nd entry of the contour defines the part of the web on the
        /// corner fillet of the internal web-flange corner.
        /// If false, the weld contour is defined at the web-flange interface, and thus extends
        /// past the root fillets into the flanges.</param>
        /// <returns>the inner web weld contour</returns>
        internal Loop2 CreateInnerWebWeldLoop(Welding.WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            var halfh = 0.5 * InnerWebHeight;
            var halfw = 0.5 * FlangeWidth;

            // angle between web+flange, including root fillet
            var beta = 0.5 * Math.PI - Math.Atan(FlangeSlope);

            // Half of beta puts the endpoint at the middle of the root fillet arc, so the web weld
            // takes one half of each fillet. With slope 0 this angle is 45 degrees.
            var cos = Math.Cos(0.5 * beta);
            var sin = Math.Sin(0.5 * beta);

            var edges = new List<Edge2>();

            if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.Cut)
            {
                // v[0] and v[3] equal the Cut end points of the bottom and top flange loops, which
                // use the same centres and angles. Change both sides together or the welds will no
                // longer meet.
                var v = new Vertex2[4];
                v[1] = new Vertex2(new Vector2(
                   -halfw + WebThickness,
                   -halfh));
                v[2] = new Vertex2(new Vector2(
                   -halfw + WebThickness,
                   +halfh));
                // With FilletRadius 0 the chain is just the straight segment v[1] to v[2].
                if (FilletRadius > 0)
                {
                    var c0 = new Vector2(
                        -halfw + WebThickness + FilletRadius,
                        -halfh);
                    v[0] = new Vertex2(c0 - FilletRadius * new Vector2(cos, sin));
                    edges.Add(new ArcEdge2(c0, FilletRadius, false, v[0], v[1]));
                }
                edges.Add(new LineEdge2(v[1], v[2]));
                if (FilletRadius > 0)
                {
                    var c3 = new Vector2(
                        -halfw + WebThickness + FilletRadius,
                        +halfh);
                    v[3] = new Vertex2(c3 + FilletRadius * new Vector2(-cos, sin));
                    edges.Add(new ArcEdge2(c3, FilletRadius, false, v[2], v[3]));
                }
            }
            else if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
            {
                // These are the tangent points where the fillets meet the web, so the web weld
                // gets no fillet and the flange loops take the whole fillet.
                var v = new Vertex2[2];
                v[0] = new Vertex2(new Vector2(
                    -halfw + WebThickness,
                    -halfh));
                v[1] = new Vertex2(new Vector2(
                    -halfw + WebThickness,
                    halfh));
                edges.Add(new LineEdge2(v[0], v[1]));
            }
            return Loop2.FromEdges(edges);
        }

        /// <summary>
        /// Creates and returns the weld contour for the top flange. 
        /// The contour is not a closed loop but a vertical or slightly inclined chain.
        /// </summary>
        /// <param name="cornerHandling">Decides in which direction the root corner fillet should cut into the web. 
        /// If true, the weld contour is defined on the web itself and the root corner fillet cuts into the web,
        /// which means the 2nd entry of the contour defines the part of the web on the
        /// corner fillet of the internal web-flange corner.
        /// If false, the weld contour is defined at the web-flange interface, and thus extends
        /// past the root fillets into the flanges.</param>
        /// <returns>the top flange weld contour</returns>
        internal Loop2 CreateTopFlangeWeldLoop(Welding.WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            var halfh = 0.5 * Depth;
            var halfw = 0.5 * FlangeWidth;
            var halfhh = 0.5 * InnerWebHeight;

            // angle between web+flange, including root fillet
            var beta = 0.5 * Math.PI - Math.Atan(FlangeSlope);

            var cos = Math.Cos(0.5 * beta);
            var sin = Math.Sin(0.5 * beta);

            // angle between flange root plane and tangential plane
            var gamma = Math.Atan(FlangeSlope);
            // gamma is the inclination of the inner flange face. FlangeSlope 0.08 gives about 4.57
            // degrees.
            var singamma = Math.Sin(gamma);
            var cosgamma = Math.Cos(gamma);

            var flangeEdgeHeight = FlangeEdgeHeight;

            var edges = new List<Edge2>();
            var v = new Vertex2[5];

            // first (aka root fillet)

            var c1 = new Vector2(-halfw + WebThickness + FilletRadius, halfhh);
            if (FilletRadius > 0)
            {
                if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.Cut)
                {
                    v[0] = new Vertex2(c1 + FilletRadius * new Vector2(-cos, sin));
                }
                else if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
                {
                    // The fillet tangent point on the web, the same point at which the AllToFlange
                    // inner web segment ends.
                    v[0] = new Vertex2(c1 - FilletRadius * Vector2.XAxis);
                }
                // Tangent point where the root fillet meets the sloped inner flange face.
                v[1] = new Vertex2(c1 + FilletRadius * new Vector2(-singamma, cosgamma));
                edges.Add(new ArcEdge2(c1, FilletRadius, false, v[0], v[1]));
            }
            else
            {
                // Without a fillet the chain starts at the inner web-flange corner itself.
                v[1] = new Vertex2(c1);
            }

            // second

            var c2 = new Vector2(
                 halfw - EdgeRadius,
                 halfh - flangeEdgeHeight);
            // Tangent point of the edge radius on the sloped face. With EdgeRadius 0 this is
            // exactly the tip point (halfw, halfh - flangeEdgeHeight).
            v[2] = new Vertex2(c2 + EdgeRadius * new Vector2(singamma, -cosgamma));
            edges.Add(new LineEdge2(v[1], v[2]));

            // third

            if (EdgeRadius > 0)
            {
                v[3] = new Vertex2(
                     new Vector2(halfw, halfh - flangeEdgeHeight));
                edges.Add(new ArcEdge2(c2, EdgeRadius, true, v[2], v[3]));
                // Only the flange edge-radius arcs get Tag set to false in these contours.
                edges.Last().Tag = false;
            }

            // fourth

            v[4] = new Vertex2(
                new Vector2(halfw, halfh));
            // Starting from the last end keeps the chain connected whether or not the edge-radius
            // arc was added.
            edges.Add(new LineEdge2(edges.Last().End, v[4]));
            return Loop2.FromEdges(edges);
        }

        /// <summary>
        /// Creates and returns the weld contour for the bottom flange. 
        /// The contour is not a closed loop but a vertical or slightly inclined chain.
        /// </summary>
        /// <param name="cornerHandling">Decides in which direction the root corner fillet should cut into the web. 
        /// If true, the weld contour is defined on the web itself and the root corner fillet cuts into the web,
        /// which means the 2nd entry of the contour defines the part of the web on the
        /// corner fillet of the internal web-flange corner.
        /// If false, the weld contour is defined at the web-flange interface, and thus extends
        /// past the root fillets into the flanges.</param>
        /// <returns>the bottom flange weld contour</returns>
        internal Loop2 CreateBottomFlangeWeldLoop(Welding.WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            // This chain runs in the opposite direction to the top flange, from the flange tip
            // inward to the root fillet.
            var halfh = 0.5 * Depth;
            var halfw = 0.5 * FlangeWidth;
            var halfhh = 0.5 * InnerWebHeight;

            // angle between flange root plane and tangential plane
            var gamma = Math.Atan(FlangeSlope);
            var cosgamma = Math.Cos(gamma);
            var singamma = Math.Sin(gamma);

            var flangeEdgeHeight = FlangeEdgeHeight;

            var edges = new List<Edge2>();
            var v = new Vertex2[5];

            // first
            
            v[0] = new Vertex2(
                new Vector2(halfw, -halfh));
            v[1] = new Vertex2(
                new Vector2(halfw, -halfh + flangeEdgeHeight));
            edges.Add(new LineEdge2(v[0], v[1]));

            // second

            if (EdgeRadius > 0)
            {
                var c2 = new Vector2(
                    halfw - EdgeRadius,
                    -halfh + flangeEdgeHeight);
                v[2] = new Vertex2(c2 + EdgeRadius * new Vector2(singamma, +cosgamma));
                edges.Add(new ArcEdge2(c2, EdgeRadius, true, v[1], v[2]));
                edges.Last().Tag = false;
            }

            // third

            var c3 = new Vector2(
                -halfw + WebThickness + FilletRadius,
                -halfhh);
            v[3] = new Vertex2(c3 - FilletRadius * new Vector2(singamma, cosgamma));
            // Starting from the last end keeps the chain connected when EdgeRadius is 0. With
            // FilletRadius 0, v[3] is the inner corner itself.
            edges.Add(new LineEdge2(edges.Last().End, v[3]));

            if (FilletRadius > 0)
            {
                if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.Cut)
                {
                    var beta = 0.5 * Math.PI - Math.Atan(FlangeSlope); // angle between web+flange, including root fillet
                    var cos = Math.Cos(0.5 * beta);
                    var sin = Math.Sin(0.5 * beta);
                    // Same point as v[0] of the Cut inner web loop, so the two welds share the
                    // fillet midpoint.
                    v[4] = new Vertex2(c3 - FilletRadius * new Vector2(cos, sin));
                }
                else if (cornerHandling == Welding.WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
                {
                    v[4] = new Vertex2(c3 - FilletRadius * Vector2.XAxis);
                }
                edges.Add(new ArcEdge2(c3, FilletRadius, false, v[3], v[4]));
            }
            return Loop2.FromEdges(edges);
        }

        /// <summary>
        /// Creates and returns the weld contour for the around weld. 
        /// The contour is defined clockwise on both flanges and the web.
        /// </summary>
        /// <returns>the around weld contour</returns>
        internal Loop2 CreateAroundWeldLoop()
        {
            // Unlike the other contours, this one is closed. It runs down the outer web, along the
            // outside of the bottom flange, around its tip, along the inner faces and back over
            // the top flange.
            var edges = new List<Edge2>();
            
            var halfh = 0.5 * Depth;
            var halfw = 0.5 * FlangeWidth;
            var halfhh = 0.5 * InnerWebHeight;

            // angle between flange root plane and tangential plane
            var gamma = Math.Atan(FlangeSlope);
            var cos = Math.Cos(gamma);
            var sin = Math.Sin(gamma);

            var flangeEdgeHeight = FlangeEdgeHeight;

            // Vertices for zero-radius arcs stay unset. Each following line therefore starts at
            // edges.Last().End instead of a fixed index.
            var v = new Vertex2[12];

            // first

            v[0] = new Vertex2(new Vector2(-halfw, halfh));
            v[1] = new Vertex2(new Vector2(-halfw, -halfh));
            v[2] = new Vertex2(new Vector2(halfw, -halfh));
            v[3] = new Vertex2(new Vector2(halfw, -halfh + flangeEdgeHeight));
            edges.Add(new LineEdge2(v[0], v[1]));
            edges.Add(new LineEdge2(v[1], v[2]));
            edges.Add(new LineEdge2(v[2], v[3]));

            // second

            if (EdgeRadius > 0)
            {
                var c4 = new Vector2(
                     halfw - EdgeRadius,
                     -halfh + flangeEdgeHeight);
                v[4] = new Vertex2(c4 + EdgeRadius * new Vector2(sin, cos));
                edges.Add(new ArcEdge2(c4, EdgeRadius, true, v[3], v[4]));
                edges.Last().Tag = false;
            }

            // third

            var c6 = new Vector2(
                -halfw + WebThickness + FilletRadius,
                -halfhh);
            v[5] = new Vertex2(c6 - FilletRadius * new Vector2(sin, cos));
            edges.Add(new LineEdge2(edges.Last().End, v[5]));
            if (FilletRadius > 0)
            {
                // fillet instead of corner, connected to web
                v[6] = new Vertex2(c6 - FilletRadius * Vector2.XAxis);
                edges.Add(new ArcEdge2(c6, FilletRadius, false, v[5], v[6]));
            }

            // fourth
            
            var c8 = new Vector2(
                -halfw + WebThickness + FilletRadius,
                +halfhh);
            v[7] = new Vertex2(c8 - FilletRadius * Vector2.XAxis);
            edges.Add(new LineEdge2(edges.Last().End, v[7]));
            
            // making a fillet instead of a sharp corner
            c8 = new Vector2(-halfw + WebThickness + FilletRadius, +halfhh);
            if (FilletRadius > 0)
            {
                v[8] = new Vertex2(
                    c8 + FilletRadius * new Vector2(-sin, cos));
                edges.Add(new ArcEdge2(c8, FilletRadius, false, v[7], v[8]));
            }

            // fifth

            var c10 = new Vector2(
                halfw - EdgeRadius,
                halfh - flangeEdgeHeight);
            v[9] = new Vertex2(c10 + EdgeRadius * new Vector2(sin, -cos));
            edges.Add(new LineEdge2(edges.Last().End, v[9]));
            if (EdgeRadius > 0)
            {
                v[10] = new Vertex2(
                     new Vector2(halfw, halfh - flangeEdgeHeight));
                edges.Add(new ArcEdge2(c10, EdgeRadius, true, v[9], v[10]));
                edges.Last().Tag = false;
            }
       
            // sixth
            
            v[11] = new Vertex2(
                 new Vector2(halfw, halfh));
            edges.Add(new LineEdge2(edges.Last().End, v[11]));
            // The closing edge along the outer top flange face returns to v[0].
            edges.Add(new LineEdge2(v[11], v[0]));
            return Loop2.FromEdges(edges);
        }

        #endregion

        public enum Position
        {
            Unknown = 0,
            TopFlange = 1,
            BottomFlange = 2,
            InnerWeb = 3,
            OuterWeb = 4,
            Around = 5,
        }
    }
}
