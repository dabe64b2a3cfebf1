/*
 * Describes a circular hollow section by its outer radius and wall thickness. Serialize writes
 * those two doubles after the base profile data. The two loop builders each return a closed circle
 * made of two half-circle arcs about the origin. Deserialize reads only the two doubles, so the
 * base profile fields must already have been read from the stream before it is called.
 */
using TALLENEX.Shared.Geometry.Boolean2D;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
    public class CHSProfile : Profile
    {
        public CHSProfile(string name) : base(name) { }

        public double OuterRadius { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// Computed on each call rather than stored: OuterRadius 50 and Thickness 5 give 45. The
        /// value is not clamped, so a thickness larger than the radius yields a negative radius.
        /// </summary>
        public double InnerRadius { get { return OuterRadius - Thickness; } }
        public enum Position
        {
            Inner,
            Outer
        }

        public override ShapeEnum Shape
        {
            get
            {
                return ShapeEnum.CHS;
            }
        }

        internal override void Serialize(System.IO.BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(OuterRadius);
            writer.Write(Thickness);
        }

        internal void Deserialize(System.IO.BinaryReader reader)
        {
            OuterRadius = reader.ReadDouble();
            Thickness = reader.ReadDouble();
        }

        /// <summary>
        /// Splits the circle at (r,0) and (-r,0). The two arcs share those same two vertices in
        /// opposite order, so the loop closes back on its start. Here the flag passed is false,
        /// where the outer loop passes true.
        /// </summary>
        internal Loop2 CreateInnerWeldLoop()
        {
            List<Edge2> innerLoopEdges = new List<Edge2>();

            var radius = InnerRadius;
            var v1 = new Vertex2(new Shared.Geometry.Vector2(radius, 0));
            var v2 = new Vertex2(new Shared.Geometry.Vector2(-radius, 0));
            innerLoopEdges.Add(new ArcEdge2(Shared.Geometry.Vector2.Zero, radius, false, v1, v2));
            innerLoopEdges.Add(new ArcEdge2(Shared.Geometry.Vector2.Zero, radius, false, v2, v1));
            return Loop2.FromEdges(innerLoopEdges);
        }

        internal Loop2 CreateOuterWeldLoop()
        {
            List<Edge2> loopEdges = new List<Edge2>();


            var v1 = new Vertex2(new Shared.Geometry.Vector2(OuterRadius, 0));
            var v2 = new Vertex2(new Shared.Geometry.Vector2(-OuterRadius, 0));

            loopEdges.Add(new ArcEdge2(Shared.Geometry.Vector2.Zero, OuterRadius, true, v1, v2));
            // Each outer arc gets Tag set to false, which the inner loop's edges never receive
            // here.
            loopEdges.Last().Tag = false;
            loopEdges.Add(new ArcEdge2(Shared.Geometry.Vector2.Zero, OuterRadius, true, v2, v1));
            loopEdges.Last().Tag = false;
            return Loop2.FromEdges(loopEdges);

        }
    }
}
