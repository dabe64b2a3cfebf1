using System.Collections.Generic;
using TALLENEX.StruCam;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// A point of a marking line.
    /// </summary>
    public class DstvScribePoint
    {
        public Face Face { get; set; }
        public DimensionReference DimensionReference { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Radius { get; set; }
    }

    /// <summary>
    /// A marking line drawn on one face: a KO (scribe) or PU (powder) polyline, or a line of a
    /// character drawn with one of the stroke fonts.
    /// </summary>
    public class DstvScribeContour
    {
        public enum MarkType
        {
            SI,
            PU,
            KO,
            UseWeldStrokeFont,
            UseSIStrokeFont
        }

        public DstvScribeContour()
            : this(MarkType.KO)
        {
        }

        public DstvScribeContour(MarkType typeOfMark)
        {
            TypeOfMark = typeOfMark;
        }

        public MarkType TypeOfMark { get; set; }
        public Face Face { get; set; }
        public List<DstvScribePoint> MarkPoint { get; private set; } = new List<DstvScribePoint>();
    }
}
