using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// One side of a weld: its settings and the legs it runs along, in the weld's own space.
    /// </summary>
    public class WeldPath : WeldParameters
    {
        private const double SizeTolerance = 0.01;

        internal WeldPath(WeldParameters parameters)
            : base(parameters)
        {
        }

        public List<WeldLeg> WeldLegs { get; private set; } = new List<WeldLeg>();

        /// <summary>
        /// The side of the weld the path was made for.
        /// </summary>
        internal Weld.WeldLinePositionEnum Position { get; set; }

        /// <summary>
        /// The distinct vertices of the legs, in the order the legs meet them.
        /// </summary>
        internal List<WeldVertex> WeldVertices
        {
            get
            {
                var vertices = new List<WeldVertex>();
                foreach (WeldLeg leg in WeldLegs)
                {
                    if (!vertices.Contains(leg.StartVertex))
                    {
                        vertices.Add(leg.StartVertex);
                    }
                    if (!vertices.Contains(leg.EndVertex))
                    {
                        vertices.Add(leg.EndVertex);
                    }
                }
                return vertices;
            }
        }

        private bool IsStitched
        {
            get { return (double)StitchPitch > 0.001 && (double)StitchLength > 0.001; }
        }

        /// <summary>
        /// The legs as welded. A continuous path gives its legs; an intermittent one gives each
        /// stitch as a leg, starting StitchOffset along each leg. The pitch is the gap between
        /// stitches under ISO and the distance from one stitch's start to the next under the
        /// other standards.
        /// </summary>
        public List<WeldLeg> GetWeldLegs(Weld.WeldStandard weldStandard)
        {
            if (!IsStitched)
            {
                return new List<WeldLeg>(WeldLegs);
            }

            double length = StitchLength;
            double period = weldStandard == Weld.WeldStandard.ISO ? length + (double)StitchPitch : Math.Max((double)StitchPitch, length);
            var stitches = new List<WeldLeg>();
            foreach (WeldLeg leg in WeldLegs)
            {
                double legLength = leg.Length;
                for (double from = StitchOffset; from < legLength - WeldCalculatorBase.DistanceTolerance; from += period)
                {
                    double to = Math.Min(from + length, legLength);
                    var start = new WeldVertex(leg.GetOffsetPosition(leg.StartVertex.Position, from));
                    var end = new WeldVertex(leg.GetOffsetPosition(leg.StartVertex.Position, to));
                    stitches.Add(leg.CreateStitchLeg(start, end));
                }
            }
            return stitches;
        }

        /// <summary>
        /// The welded length in millimetres: model lengths are divided by the model's scale.
        /// </summary>
        public Length CalculateLength(StruWalkerModel model)
        {
            double length = GetWeldLegs(model.WeldStandard).Sum(leg => leg.Length);
            return (Length)(length / model.ModelScale.X);
        }

        public WeldParameters ExtractParameters()
        {
            return new WeldParameters(this);
        }

        /// <summary>
        /// True when every setting is the same, sizes within 0.01.
        /// </summary>
        public bool ParametersMatch(WeldPath other)
        {
            return WeldType == other.WeldType &&
                   SizeDefinition == other.SizeDefinition &&
                   Math.Abs((double)Size - (double)other.Size) < SizeTolerance &&
                   Math.Abs((double)EffectiveThroat - (double)other.EffectiveThroat) < SizeTolerance &&
                   Math.Abs(GrooveAngle - other.GrooveAngle) < SizeTolerance &&
                   Contour == other.Contour &&
                   WeldProcess == other.WeldProcess &&
                   Math.Abs((double)StitchLength - (double)other.StitchLength) < SizeTolerance &&
                   Math.Abs((double)StitchPitch - (double)other.StitchPitch) < SizeTolerance &&
                   Math.Abs((double)StitchOffset - (double)other.StitchOffset) < SizeTolerance;
        }

        /// <summary>
        /// The cosine of the angle between a leg's face and its approach: a throat is the leg
        /// length times it. It is 1 for legs without an approach.
        /// </summary>
        private static double ThroatFactor(WeldLeg leg)
        {
            Vector3 approach = leg.ApproachVector.GetNormalizedCopy();
            double cosAlpha = Math.Abs(leg.ProfileX.GetNormalizedCopy() % approach);
            return cosAlpha > 0.001 ? cosAlpha : 1.0;
        }

        /// <summary>
        /// The largest throat along the path. A leg size on a fillet weld is turned into a throat
        /// by the angle at each leg; other sizes are throats already.
        /// </summary>
        public Length GetMaximumThroat()
        {
            if (SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat || WeldType != Weld.WeldTypeEnum.Fillet || WeldLegs.Count == 0)
            {
                return Size;
            }
            return (Length)WeldLegs.Max(leg => (double)Size * ThroatFactor(leg));
        }

        /// <summary>
        /// The largest leg length along the path; the reverse of GetMaximumThroat.
        /// </summary>
        public Length GetMaximumLeg()
        {
            if (SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg || WeldType != Weld.WeldTypeEnum.Fillet || WeldLegs.Count == 0)
            {
                return Size;
            }
            return (Length)WeldLegs.Max(leg => (double)Size / ThroatFactor(leg));
        }

        /// <summary>
        /// The effective throat of a fillet weld is its throat less what a root opening takes off
        /// it; for other welds it is the size.
        /// </summary>
        public void RecalculateEffectiveThroat(Length rootOpening)
        {
            if (WeldType == Weld.WeldTypeEnum.Fillet)
            {
                EffectiveThroat = (Length)Math.Max(0.0, (double)GetMaximumThroat() - (double)rootOpening * Math.Sqrt(0.5));
            }
            else
            {
                EffectiveThroat = Size;
            }
        }

        /// <summary>
        /// Adds a leg with the properties of leg between two new vertices.
        /// </summary>
        public void InsertTrimmedLeg(WeldLeg leg, Vector3 start, Vector3 end)
        {
            WeldLegs.Add(leg.CreateStitchLeg(new WeldVertex(start), new WeldVertex(end)));
        }

        public WeldPath Copy()
        {
            var copy = new WeldPath(this);
            var vertexMap = new Dictionary<WeldVertex, WeldVertex>();
            WeldVertex CopyOf(WeldVertex vertex)
            {
                if (!vertexMap.TryGetValue(vertex, out WeldVertex copied))
                {
                    copied = new WeldVertex(vertex.Position);
                    vertexMap.Add(vertex, copied);
                }
                return copied;
            }
            foreach (WeldLeg leg in WeldLegs)
            {
                copy.WeldLegs.Add(leg.CreateStitchLeg(CopyOf(leg.StartVertex), CopyOf(leg.EndVertex)));
            }
            return copy;
        }

        /// <summary>
        /// Moves the legs by transform, turning their directions with it.
        /// </summary>
        public void Transform(Matrix4 transform)
        {
            Matrix3 rotation = transform.Matrix3;
            foreach (WeldVertex vertex in WeldVertices)
            {
                vertex.Position = transform * vertex.Position;
            }
            foreach (WeldLeg leg in WeldLegs)
            {
                leg.ProfileX = rotation * leg.ProfileX;
                leg.ProfileY = rotation * leg.ProfileY;
                leg.ApproachVector = rotation * leg.ApproachVector;
                ArcWeldLeg arc = leg as ArcWeldLeg;
                if (arc != null)
                {
                    arc.Centre = transform * arc.Centre;
                }
            }
        }

        internal void Serialize(BinaryWriter writer, byte documentVersion)
        {
            writer.Write((int)WeldType);
            writer.Write((int)SizeDefinition);
            writer.Write((double)Size);
            writer.Write((double)EffectiveThroat);
            writer.Write(GrooveAngle);
            writer.Write((int)Contour);
            writer.Write((int)WeldProcess);
            writer.Write((double)StitchLength);
            writer.Write((double)StitchPitch);
            writer.Write((double)StitchOffset);

            List<WeldVertex> vertices = WeldVertices;
            writer.Write(vertices.Count);
            foreach (WeldVertex vertex in vertices)
            {
                Vector3SerialisationHelper.WriteDouble(writer, vertex.Position);
            }
            writer.Write(WeldLegs.Count);
            foreach (WeldLeg leg in WeldLegs)
            {
                leg.Serialize(writer, vertices, documentVersion);
            }
        }

        internal static WeldPath Deserialize(BinaryReader reader, byte documentVersion)
        {
            var parameters = new WeldParameters
            {
                WeldType = (Weld.WeldTypeEnum)reader.ReadInt32(),
                SizeDefinition = (Weld.WeldSizeDefinitionEnum)reader.ReadInt32(),
                Size = (Length)reader.ReadDouble(),
                EffectiveThroat = (Length)reader.ReadDouble(),
                GrooveAngle = reader.ReadDouble(),
                Contour = (Weld.WeldContourEnum)reader.ReadInt32(),
                WeldProcess = (Weld.WeldProcessEnum)reader.ReadInt32(),
                StitchLength = (Length)reader.ReadDouble(),
                StitchPitch = (Length)reader.ReadDouble(),
                StitchOffset = (Length)reader.ReadDouble()
            };
            var path = new WeldPath(parameters);

            int vertexCount = reader.ReadInt32();
            var vertices = new List<WeldVertex>(vertexCount);
            for (int i = 0; i < vertexCount; i++)
            {
                vertices.Add(new WeldVertex(Vector3SerialisationHelper.ReadVector3Double(reader)));
            }
            int legCount = reader.ReadInt32();
            for (int i = 0; i < legCount; i++)
            {
                path.WeldLegs.Add(WeldLeg.Deserialize(reader, vertices, documentVersion));
            }
            return path;
        }
    }
}
