/*
 * Describes a T-section profile by its dimensions and builds 2D weld paths on its cross-section.
 * In that frame the web is centred on x = 0, y = 0 lies at mid-depth, the flange top is at
 * +Depth/2 and the web foot is at -Depth/2. MaxWebHeight and FlangeEdgeHeight turn the
 * tapered-flange dimensions into the heights where the web fillet and the flange-tip rounding
 * begin, and the loop builders place their vertices from them. The web and top flange builders
 * each trace one part of the outline, and the corner-handling value decides whether half or all of
 * each web-to-flange fillet goes to the flange. CreateAroundWeldLoop traces the whole closed
 * outline, and Serialize and Deserialize write and read the nine dimensions in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;

using TALLENEX.Applications.StruWalker.Controls.Welding;

namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
    /// <summary>
    /// The loops draw the web faces as straight vertical lines at x = ±WebThickness/2 and mirror
    /// every point about x = 0.
    /// </summary>
    public class TProfile : Profile
    {
        #region CreateWeldLoops

        /// <summary>
        /// Create the loops (in 2D orient server frame) of a right web/flange weld. The top/bottom (local x-axis orientation)
        /// are considered non-seamed, i.e. if the right part of the profile was rotated 180 degrees around the profile's x-axis.
        /// </summary>
        internal Loop2 CreateRightWebWeldLoop(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            List<Edge2> edges = new List<Edge2>();

            // heb is the height of the fillet centre, and so of the point where the straight web
            // face meets the fillet.
            double heb = MaxWebHeight;
            double b = 0.5 * WebThickness;

            // AsOriginal gives this loop the lower half of the fillet, while AllToFlange stops
            // where the fillet starts and leaves the whole arc to CreateTopFlangeWeldLoops. Any
            // other value leaves the edge list empty.
            if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AsOriginal)
            {
                Vertex2[] vertices = new Vertex2[3];
                vertices[0] = new Vertex2(new Vector2(b, -0.5 * Depth));
                vertices[1] = new Vertex2(new Vector2(b, heb));

                edges.Add(new LineEdge2(vertices[0], vertices[1]));

                if (FilletRadius > 0)
                {
                    // gamma is the angle the fillet sweeps between the vertical web and the flange
                    // underside, which is tilted by Atan(FlangeSlope). Half of gamma marks the arc
                    // midpoint: with FlangeSlope 0, gamma is pi/2 and the split lies at 45
                    // degrees.
                    double gamma = 0.5 * Math.PI - Math.Atan(FlangeSlope);

                    double gammaHalf = 0.5 * gamma;
                    double c = Math.Cos(gammaHalf);
                    double s = Math.Sin(gammaHalf);  

                    // The centre sits one radius right of the web face at heb, so vertices[1] lies
                    // on the arc. The arc ends at angle pi - gamma/2, the same point where the top
                    // flange loop starts its right fillet arc under AsOriginal.
                    Vector2 c_ = new Vector2(b + FilletRadius, heb);
                    vertices[2] = new Vertex2(c_ + FilletRadius * new Vector2(-c, s));

                    edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[1], vertices[2]));
                }
            }
            else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
            {
                Vertex2[] vertices = new Vertex2[2];
                vertices[0] = new Vertex2(new Vector2(b, -0.5 * Depth));
                vertices[1] = new Vertex2(new Vector2(b, heb));

                edges.Add(new LineEdge2(vertices[0], vertices[1]));
            }

            return Loop2.FromEdges(edges);
        }

        /// <summary>
        /// Create the loops (in 2D orient server frame) of a left web/flange weld. The top/bottom (local x-axis orientation)
        /// are considered non-seamed, i.e. if the left part of the profile was rotated 180 degrees around the profile's x-axis.
        /// </summary>
        internal Loop2 CreateLeftWebWeldLoop(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            List<Edge2> edges = new List<Edge2>();

            double heb = MaxWebHeight;
            double b = 0.5 * WebThickness;

            // Mirror of the right web loop but walked downward, fillet half first, matching the
            // direction CreateAroundWeldLoop takes along x = -b. With FilletRadius zero only the
            // straight face is added.
            if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AsOriginal)
            {
                Vertex2[] vertices = new Vertex2[3];
                vertices[1] = new Vertex2(new Vector2(-b, heb));
                vertices[2] = new Vertex2(new Vector2(-b, -0.5 * Depth));

                if (FilletRadius > 0)
                {
                    double gamma = 0.5 * Math.PI - Math.Atan(FlangeSlope);

                    double gammaHalf = 0.5 * gamma;
                    double c = Math.Cos(gammaHalf);
                    double s = Math.Sin(gammaHalf);

                    Vector2 c_ = new Vector2(-b - FilletRadius, heb);
                    // The midpoint at angle gamma/2 from the centre (-b - r, heb) is also where
                    // the left fillet arc of CreateTopFlangeWeldLoops ends under AsOriginal.
                    vertices[0] = new Vertex2(c_ + FilletRadius * new Vector2(c, s));

                    edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[0], vertices[1]));
                }

                edges.Add(new LineEdge2(vertices[1], vertices[2]));
            }
            else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
            {
                Vertex2[] vertices = new Vertex2[2];
                vertices[0] = new Vertex2(new Vector2(-b, heb));
                vertices[1] = new Vertex2(new Vector2(-b, -0.5 * Depth));

                edges.Add(new LineEdge2(vertices[0], vertices[1]));
            }
            return Loop2.FromEdges(edges);
        }

        /// <summary>
        ///	Create the loops (in 2D orient server frame) of a top flange weld. The left/right (local x-axis orientation)
        /// are considered non-seamed, i.e. if the top part of the profile was rotated 180 degrees around the profile's y-axis. 
        /// </summary>
        internal List<Loop2> CreateTopFlangeWeldLoops(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
        {
            List<Loop2> weldLoops = new List<Loop2>();

            double b = 0.5 * WebThickness;
            double heb = MaxWebHeight;

            double gamma = 0.5 * Math.PI - Math.Atan(FlangeSlope);

            double gammaHalf = 0.5 * gamma;
            double c = Math.Cos(gammaHalf);
            double s = Math.Sin(gammaHalf);

            // hhbf is the flange top and bf the half flange width. (sw, cw) is the unit normal of
            // the left underside and (-sw, cw) that of the right, used to place tangent points.
            double hhbf = 0.5 * Depth;
            double bf = 0.5 * FlangeWidth;

            double w = Math.Atan(FlangeSlope);
            double cw = Math.Cos(w);
            double sw = Math.Sin(w);
            double tEdge = FlangeEdgeHeight;

            List<Edge2> edges = new List<Edge2>();
            Vertex2[] vertices = new Vertex2[5];

            // The left half starts at the top-left corner and runs down the straight tip face,
            // whose length is FlangeEdgeHeight.
            vertices[0] = new Vertex2(new Vector2(-bf, hhbf));
            vertices[1] = new Vertex2(new Vector2(-bf, hhbf - tEdge));

            edges.Add(new LineEdge2(vertices[0], vertices[1]));


            Vector2 c_;

            // The tip-rounding centre lies one radius inside the tip at the foot of that face, and
            // the arc ends where the radius meets the underside. Without the radius the next line
            // starts from vertices[1].
            if (FlangeEdgeRadius > 0)
            {
                c_ = new Vector2(-bf + FlangeEdgeRadius, hhbf - tEdge);
                vertices[2] = new Vertex2(c_ - FlangeEdgeRadius * new Vector2(sw, cw));

                edges.Add(new ArcEdge2(c_, FlangeEdgeRadius, true, vertices[1], vertices[2]));

                Edge2 edge = Enumerable.Last(edges);

                // Only the tip-rounding arcs get Tag = false in this class; straight and fillet
                // edges are left as created.
                edge.Tag = false;
            }

            // c_ is reused for the left fillet centre, and vertices[3] is where the sloped
            // underside touches the fillet.
            c_ = new Vector2(-b - FilletRadius, heb);
            vertices[3] = new Vertex2(c_ + FilletRadius * new Vector2(sw, cw));

            // Last(edges).End chains from whichever edge came before, so this line connects
            // correctly with or without the tip arc.
            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[3]));

            if (FilletRadius > 0)
            {
                // AsOriginal stops at the fillet midpoint shared with CreateLeftWebWeldLoop, while
                // AllToFlange runs on to the web face at (-b, heb).
                if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AsOriginal)
                {
                    vertices[4] = new Vertex2(c_ + FilletRadius * new Vector2(c, s));
                }
                else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
                {
                    vertices[4] = new Vertex2(c_ + FilletRadius * Vector2.XAxis);
                }

                edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[3], vertices[4]));
            }

            weldLoops.Add(Loop2.FromEdges(edges));

            // The right half runs from the web outward, in the same direction the around loop
            // uses.
            edges.Clear();

            c_ = new Vector2(b + FilletRadius, heb);

            if (FilletRadius > 0)
            {
                if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AsOriginal)
                {
                    vertices[0] = new Vertex2(c_ + FilletRadius * new Vector2(-c, s));
                }
                else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
                {
                    vertices[0] = new Vertex2(c_ - FilletRadius * Vector2.XAxis);
                }

                vertices[1] = new Vertex2(c_ + FilletRadius * new Vector2(-sw, cw));

                edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[0], vertices[1]));
            }
            else
            {
                // Without a fillet, the underside line starts right at the web corner (b, heb).
                vertices[1] = new Vertex2(c_);
            }

            // With FlangeEdgeRadius zero, vertices[2] falls on (bf, hhbf - tEdge), the foot of the
            // tip face, and no arc follows.
            c_ = new Vector2(bf - FlangeEdgeRadius, hhbf - tEdge);
            vertices[2] = new Vertex2(c_ + FlangeEdgeRadius * new Vector2(sw, -cw));

            edges.Add(new LineEdge2(vertices[1], vertices[2]));

            if (FlangeEdgeRadius > 0)
            {
                vertices[3] = new Vertex2(new Vector2(bf, hhbf - tEdge));

                edges.Add(new ArcEdge2(c_, FlangeEdgeRadius, true, vertices[2], vertices[3]));

                Edge2 edge = Enumerable.Last(edges);

                edge.Tag = false;
            }

            vertices[4] = new Vertex2(new Vector2(bf, hhbf));

            // The path ends at the top-right corner; neither top flange loop contains the flange
            // top face.
            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[4]));

            // The list holds the left loop first and the right loop second.
            weldLoops.Add(Loop2.FromEdges(edges));

            return weldLoops;
        }

        /// <summary>
        ///	Create the loops (in 2D orient server frame) of an around flange weld. The left/right (local x-axis orientation)
        /// are considered non-seamed, i.e. if the top part of the profile was rotated 180 degrees around the profile's y-axis. 
        /// </summary>
        internal Loop2 CreateAroundWeldLoop()
        {
            List<Edge2> edges = new List<Edge2>();

            double b = 0.5 * WebThickness;
            double heb = MaxWebHeight;

            double hhbf = 0.5 * Depth;
            double bf = 0.5 * FlangeWidth;

            double w = Math.Atan(FlangeSlope);
            double cw = Math.Cos(w);
            double sw = Math.Sin(w);
            double tEdge = FlangeEdgeHeight;

            // One slot for each outline point, walking counterclockwise from the top-left corner.
            Vertex2[] vertices = new Vertex2[12];

            vertices[0] = new Vertex2(new Vector2(-bf, hhbf));
            vertices[1] = new Vertex2(new Vector2(-bf, hhbf - tEdge));

            edges.Add(new LineEdge2(vertices[0], vertices[1]));


            Vector2 c_;

            if (FlangeEdgeRadius > 0)
            {
                c_ = new Vector2(-bf + FlangeEdgeRadius, hhbf - tEdge);
                vertices[2] = new Vertex2(c_ - FlangeEdgeRadius * new Vector2(sw, cw));

                edges.Add(new ArcEdge2(c_, FlangeEdgeRadius, true, vertices[1], vertices[2]));

                Edge2 edge = Enumerable.Last(edges);

                edge.Tag = false;
            }

            c_ = new Vector2(-b - FilletRadius, heb);
            vertices[3] = new Vertex2(c_ + FilletRadius * new Vector2(sw, cw));

            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[3]));

            // The whole fillet down to (-b, heb) is always taken, as AllToFlange does; no
            // corner-handling choice applies.
            if (FilletRadius > 0)
            {
                vertices[4] = new Vertex2(c_ + FilletRadius * Vector2.XAxis);

                edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[3], vertices[4]));
            }

            vertices[5] = new Vertex2(new Vector2(-b, -hhbf));
            vertices[6] = new Vertex2(new Vector2(b, -hhbf));

            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[5]));

            edges.Add(new LineEdge2(vertices[5], vertices[6]));


            c_ = new Vector2(b + FilletRadius, heb);
            // vertices[7] is (b, heb) whatever the radius, so with FilletRadius zero the underside
            // line starts there.
            vertices[7] = new Vertex2(c_ - FilletRadius * Vector2.XAxis);

            edges.Add(new LineEdge2(vertices[6], vertices[7]));

            if (FilletRadius > 0)
            {
                vertices[8] = new Vertex2(c_ + FilletRadius * new Vector2(-sw, cw));

                edges.Add(new ArcEdge2(c_, FilletRadius, false, vertices[7], vertices[8]));
            }

            c_ = new Vector2(bf - FlangeEdgeRadius, hhbf - tEdge);
            vertices[9] = new Vertex2(c_ + FlangeEdgeRadius * new Vector2(sw, -cw));

            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[9]));

            if (FlangeEdgeRadius > 0)
            {
                vertices[10] = new Vertex2(new Vector2(bf, hhbf - tEdge));

                edges.Add(new ArcEdge2(c_, FlangeEdgeRadius, true, vertices[9], vertices[10]));

                Edge2 edge = Enumerable.Last(edges);

                edge.Tag = false;
            }

            vertices[11] = new Vertex2(new Vector2(bf, hhbf));

            edges.Add(new LineEdge2(Enumerable.Last(edges).End, vertices[11]));

            // The top face closes the outline back to vertices[0], an edge the top flange loops
            // leave out.
            edges.Add(new LineEdge2(vertices[11], vertices[0]));

            return Loop2.FromEdges(edges);
        }

        #endregion

        #region Constructor(s)

        public TProfile(string name) : base(name)
        {
        }

        #endregion

        #region Public Properties

        public double FlangeWidth { get; set; }

        public double Depth { get; set; }

        public double WebThickness { get; set; }

        public double FlangeThickness { get; set; }

        public double FilletRadius { get; set; }

        /// <summary>
        /// Zero drops the tip-rounding arcs and puts the underside line straight against the tip
        /// face.
        /// </summary>
        public double FlangeEdgeRadius { get; set; }

        public double WebEdgeRadius { get; set; }

        /// <summary>
        /// FlangeSlope is used as a tangent: Atan gives the underside tilt w, and sqrt(1 + s²)
        /// equals 1/cos w.
        /// </summary>
        public double FlangeSlope { get; set; }

        public double WebSlope { get; set; }

        public override ShapeEnum Shape { get { return ShapeEnum.T; } }

        /// <summary>
        /// Calculate the maximum height of a web (i.e. the left/rigth scenario). The weld is done from
        /// the non-flange edge.
        /// </summary>
        public double MaxWebHeight
        {
            get
            {
                // Flange thickness is taken at x = FlangeWidth/4, so the underside at the web face
                // lies FlangeSlope·(FlangeWidth/4 - WebThickness/2) lower. The fillet centre sits
                // one radius perpendicular below that sloped line, which gives the last two terms.
                // Example: Depth 100, FlangeThickness 10, FlangeWidth 100, WebThickness 10, slope
                // 0 and radius 5 give 50 - 10 - 0 - 5 + 0 = 35.
                return 0.5 * Depth - FlangeThickness - FlangeSlope * (0.25 * FlangeWidth - 0.5 * WebThickness) - FilletRadius * Math.Sqrt(1 + FlangeSlope * FlangeSlope) + FilletRadius * FlangeSlope;
            }
        }

        /// <summary>
        /// Calculates the height of the flange edge.
        /// </summary>
        public double FlangeEdgeHeight
        {
            get
            {
                // At the tip the flange is FlangeThickness - FlangeSlope·FlangeWidth/4 thick,
                // using the same quarter-width reference. Subtracting the perpendicular offset of
                // the rounding centre gives the straight face length: FlangeThickness 10,
                // FlangeWidth 100, slope 0 and FlangeEdgeRadius 2 give 8.
                return FlangeThickness - 0.25 * FlangeWidth * FlangeSlope - FlangeEdgeRadius * Math.Sqrt(1 + FlangeSlope * FlangeSlope) + FlangeEdgeRadius * FlangeSlope;
            }
        }

        #endregion

        #region Serialization

        public enum Position { Unknown, TopFlange, LeftWeb, RightWeb, Around };

        internal override void Serialize(System.IO.BinaryWriter writer)
        {
            // Base data is written first, then the nine dimensions; Deserialize depends on exactly
            // this order.
            base.Serialize(writer);

            writer.Write(FlangeWidth);
            writer.Write(Depth);
            writer.Write(WebThickness);
            writer.Write(FlangeThickness);
            writer.Write(FilletRadius);
            writer.Write(FlangeEdgeRadius);
            writer.Write(WebEdgeRadius);
            writer.Write(FlangeSlope);
            writer.Write(WebSlope);
        }

        internal void Deserialize(System.IO.BinaryReader reader)
        {
            // Reads only the nine dimensions and does not call the base class, so the reader must
            // already be positioned past the base data.
            FlangeWidth = reader.ReadDouble();
            Depth = reader.ReadDouble();
            WebThickness = reader.ReadDouble();
            FlangeThickness = reader.ReadDouble();
            FilletRadius = reader.ReadDouble();
            FlangeEdgeRadius = reader.ReadDouble();
            WebEdgeRadius = reader.ReadDouble();
            FlangeSlope = reader.ReadDouble();
            WebSlope = reader.ReadDouble();
        }

        #endregion
    }
}
