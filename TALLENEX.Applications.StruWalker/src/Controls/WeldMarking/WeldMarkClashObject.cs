using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TALLENEX.Shared.Clash;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// A stretch of a face, in the piece drawing's coordinates, that a weld mark takes up.
    /// </summary>
    public class WeldMarkClashObject
    {
        public WeldMarkClashObject(ClashFeatureType featureType, TransformedWeldLeg weldLeg, StruCam.Face face, Vector2 start, Vector2 end, double clearance)
        {
            FeatureType = featureType;
            WeldLeg = weldLeg;
            Face = face;
            Start = start;
            End = end;
            Clearance = clearance;
        }

        public ClashFeatureType FeatureType { get; private set; }
        public TransformedWeldLeg WeldLeg { get; private set; }
        public StruCam.Face Face { get; private set; }
        public Vector2 Start { get; private set; }
        public Vector2 End { get; private set; }

        /// <summary>How far other marks must keep from the stretch.</summary>
        public double Clearance { get; private set; }

        public Color Color { get; set; }

        /// <summary>
        /// Set on the legs of the weld whose diagram is being placed, which its own diagram may
        /// touch.
        /// </summary>
        public bool IsLegOnWeldBeingMarked { get; set; }
    }

    /// <summary>
    /// The marks already on a piece's faces.
    /// </summary>
    public class WeldMarkClashObjects
    {
        public List<WeldMarkClashObject> Objects { get; } = new List<WeldMarkClashObject>();

        public void AddClashObject(WeldMarkClashObject clashObject)
        {
            Objects.Add(clashObject);
        }

        /// <summary>
        /// Whether a box on a face comes within any mark's clearance, other than the legs of the
        /// weld being marked.
        /// </summary>
        internal bool Clashes(StruCam.Face face, double minX, double maxX, double minY, double maxY)
        {
            return Objects.Where(o => o.Face == face && !o.IsLegOnWeldBeingMarked).Any(o =>
                System.Math.Max(o.Start.X, o.End.X) + o.Clearance >= minX && System.Math.Min(o.Start.X, o.End.X) - o.Clearance <= maxX &&
                System.Math.Max(o.Start.Y, o.End.Y) + o.Clearance >= minY && System.Math.Min(o.Start.Y, o.End.Y) - o.Clearance <= maxY);
        }
    }
}
