/*
 * Holds the description of one hole as plain settable data: a kind from HoleType, a start point
 * and an optional end point, a diameter, a depth and slot dimensions, with one constructor for a
 * hole placed at a single point and one for a hole between two points.
 */
using TALLENEX.Shared.Geometry;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.AwsExport
{
    public class Hole
    {
        public double SlotLength { get; set; }
        public double SlotHeight { get; set; }

        public enum HoleType
        {
            Normal,
            Countersunk,
            Slot,
            Square,
            SquareSlot,
            RectangularSlot,
            GeneralSlot
        }
        public HoleType TypeofHole { get; set; }

        public double Depth { get; set; }

        public Vector3 Start { get; set; }
        public Vector3 End { get; set; }

        public double Diameter { get; set; }

        public Hole()
        {
        }

        /// <summary>
        /// End, Depth, SlotLength and SlotHeight keep their default values, so callers who need
        /// them must set them afterwards.
        /// </summary>
        public Hole(HoleType holeType, Vector3 start, double diameter)
        {
            TypeofHole = holeType;
            Start = start;
            Diameter = diameter;
        }

        /// <summary>
        /// Depth is not a parameter here, so it stays 0 unless it is assigned later.
        /// </summary>
        public Hole(HoleType typeofHole, Vector3 start, Vector3 end, double diameter, double slotLength, double slotHeight)
        {
            TypeofHole = typeofHole;
            Start = start;
            End = end;
            Diameter = diameter;
            SlotLength = slotLength;
            SlotHeight = slotHeight;
        }
    }

}
