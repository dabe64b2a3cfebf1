using static TALLENEX.DSTV.DstvUtility;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// The header (ST block) of the NC data: the piece's identity and its section sizes.
    /// </summary>
    public class DstvHeader
    {
        public string Order { get; set; } = string.Empty;
        public string Drawing { get; set; } = string.Empty;
        public string Phase { get; set; } = string.Empty;
        public string Piece { get; set; } = string.Empty;
        public string SteelQuality { get; set; } = string.Empty;
        public int Quantity { get; set; } = 1;
        public string Profile { get; set; } = string.Empty;

        /// <summary>
        /// The profile code letters as written: I, L, U, B (plate), RU (round), RO (tube), M,
        /// C, T or SO.
        /// </summary>
        public string ProfileCode { get; set; } = string.Empty;

        public Shape Shape { get; set; }

        public double Length { get; set; }
        public double ProfileHeight { get; set; }
        public double FlangeWidth { get; set; }
        public double FlangeThickness { get; set; }
        public double WebThickness { get; set; }
        public double Radius { get; set; }
        public double WeightPerMetre { get; set; }
        public double PaintingSurfacePerMetre { get; set; }
        public double WebStartMitre { get; set; }
        public double WebEndMitre { get; set; }
        public double FlangeStartMitre { get; set; }
        public double FlangeEndMitre { get; set; }

        /// <summary>
        /// The free text lines that close the header.
        /// </summary>
        public string[] TextInfo { get; set; } = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };

        /// <summary>
        /// The shape a profile code stands for. I sections are told apart by their proportions:
        /// as wide as deep is a column (UC), deeper than wide a beam (UB).
        /// </summary>
        public static Shape ShapeFromProfileCode(string code, double height, double width)
        {
            switch ((code ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "I":
                    return width >= 0.9 * height ? Shape.UC : Shape.UB;
                case "L":
                    return Shape.UA;
                case "U":
                    return Shape.Channel;
                case "B":
                    return Shape.Plate;
                case "RO":
                case "M":
                    return Shape.Tube;
                case "RU":
                    return Shape.Ring;
                case "T":
                    return Shape.T;
                case "C":
                    return Shape.Joist;
                default:
                    return Shape.Unknown;
            }
        }

        /// <summary>
        /// The profile code written for a shape.
        /// </summary>
        public static string ProfileCodeFromShape(Shape shape)
        {
            switch (shape)
            {
                case Shape.I:
                case Shape.UC:
                case Shape.UB:
                    return "I";
                case Shape.L:
                case Shape.UA:
                    return "L";
                case Shape.Channel:
                    return "U";
                case Shape.Plate:
                    return "B";
                case Shape.Tube:
                    return "RO";
                case Shape.Ring:
                    return "RU";
                case Shape.T:
                    return "T";
                case Shape.Joist:
                    return "C";
                default:
                    return "SO";
            }
        }
    }
}
