using TALLENEX.StruCam;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// A hole (BO block). A slot carries its length and width and the angle it runs at; a hole
    /// with no diameter is a punch mark.
    /// </summary>
    public class DstvHole
    {
        public enum HoleType
        {
            CircularHole,
            CountersunkHole,
            ThreadedHole
        }

        public Face Face { get; set; }
        public HoleType TypeOfHole { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Diameter { get; set; }
        public double Depth { get; set; }

        public bool IsASlot { get; set; }

        /// <summary>The slot's extension along its angle.</summary>
        public double SlotWidth { get; set; }

        /// <summary>The slot's extension across its angle.</summary>
        public double SlotHeight { get; set; }

        /// <summary>The slot's angle in degrees.</summary>
        public double Angle { get; set; }

        public bool IsAPopMark()
        {
            return Diameter <= 0.0 && !IsASlot;
        }
    }
}
