using System.Collections.Generic;
using System.Linq;
using TALLENEX.StruCam;
using static TALLENEX.DSTV.DstvUtility;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// A point of an outer (AK) or inner (IK) contour. Its radius describes the arc to the next
    /// point: 0 is straight, the sign gives the sense.
    /// </summary>
    public class DstvContourPoint
    {
        public DstvContourPoint()
        {
        }

        public DstvContourPoint(Face face, double x, double y, double radius, DimensionReference dimensionReference)
        {
            Face = face;
            X = x;
            Y = y;
            Radius = radius;
            DimensionReference = dimensionReference;
        }

        public Face Face { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Radius { get; set; }
        public NotchType Notch { get; set; }
        public DimensionReference DimensionReference { get; set; }

        /// <summary>
        /// The weld preparation values that may follow the radius: angle, depth and the angle
        /// and depth of the second side. All zero when there is none.
        /// </summary>
        public double[] Bevel { get; set; } = new double[0];

        public DstvContourPoint Clone()
        {
            var copy = (DstvContourPoint)MemberwiseClone();
            copy.Bevel = (double[])Bevel.Clone();
            return copy;
        }
    }

    /// <summary>
    /// A closed outline on one face of the piece.
    /// </summary>
    public class DstvContour
    {
        public enum ContourType
        {
            EXTERNAL,
            INTERNAL,
            Inner = INTERNAL
        }

        public Face Face { get; set; }
        public ContourType TypeOfContour { get; set; }
        public List<DstvContourPoint> ContourPoints { get; private set; } = new List<DstvContourPoint>();

        /// <summary>
        /// True when any point carries a non-zero weld preparation value.
        /// </summary>
        public bool HasBevelData
        {
            get { return ContourPoints.Any(point => point.Bevel.Any(value => value != 0.0)); }
        }

        /// <summary>
        /// A deep copy: the points are copied too.
        /// </summary>
        public object Clone()
        {
            var copy = new DstvContour { Face = Face, TypeOfContour = TypeOfContour };
            copy.ContourPoints.AddRange(ContourPoints.Select(point => point.Clone()));
            return copy;
        }
    }
}
