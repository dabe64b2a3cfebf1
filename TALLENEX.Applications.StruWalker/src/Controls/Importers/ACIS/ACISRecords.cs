using System;
using System.Drawing;
using System.Globalization;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.Importers.ACIS
{
    // The records of an ACIS SAT text file that ACISModelImporter reads. Each is built from the
    // words of one record line, with the record's index in words[0] and its type in words[1]; then
    // come the record's fields in file order, the first being its attribute pointer. A pointer
    // "$n" refers to the record with index n, and "$-1" to none; ids are kept without the "$" or
    // "-", so "-1" means none.

    public abstract class ACISRecord
    {
        private readonly string mID;

        protected ACISRecord(string[] words)
        {
            mID = words[0].Replace("-", "").Trim();
        }

        public string ID
        {
            get { return mID; }
        }

        /// <summary>
        /// The id a pointer word refers to: "$12" gives "12" and "$-1" gives "-1".
        /// </summary>
        protected static string Pointer(string word)
        {
            return word.Trim().TrimStart('$');
        }

        protected static double Number(string word)
        {
            return double.Parse(word.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        protected static Vector3 Vector(string[] words, int first)
        {
            return new Vector3(Number(words[first]), Number(words[first + 1]), Number(words[first + 2]));
        }
    }

    /// <summary>body $attrib $lump $wire $transform</summary>
    public class ACISBody : ACISRecord
    {
        public ACISBody(string[] words) : base(words)
        {
            FirstLumpID = Pointer(words[3]);
        }

        public string FirstLumpID { get; private set; }
    }

    /// <summary>lump $attrib $next-lump $shell $body</summary>
    public class ACISLump : ACISRecord
    {
        public ACISLump(string[] words) : base(words)
        {
            FirstShellID = Pointer(words[4]);
        }

        public string FirstShellID { get; private set; }
    }

    /// <summary>shell $attrib $next-shell $subshell $face $wire $lump</summary>
    public class ACISShell : ACISRecord
    {
        public ACISShell(string[] words) : base(words)
        {
            FirstFaceID = Pointer(words[5]);
        }

        public string FirstFaceID { get; private set; }
    }

    /// <summary>face $attrib $next-face $loop $shell $subshell $surface sense sides</summary>
    public class ACISFace : ACISRecord
    {
        public ACISFace(string[] words) : base(words)
        {
            NextFaceInSequence = Pointer(words[3]);
            FirstLoopID = Pointer(words[4]);
            SurfaceID = Pointer(words[7]);
        }

        public string NextFaceInSequence { get; private set; }

        public string FirstLoopID { get; private set; }

        public string SurfaceID { get; private set; }
    }

    /// <summary>loop $attrib $next-loop $coedge $face</summary>
    public class ACISLoop : ACISRecord
    {
        public ACISLoop(string[] words) : base(words)
        {
            NextLoopID = Pointer(words[3]);
            CoEdgeID = Pointer(words[4]);
        }

        public string NextLoopID { get; private set; }

        public string CoEdgeID { get; private set; }
    }

    /// <summary>coedge $attrib $next $previous $partner $edge sense $loop $pcurve</summary>
    public class ACISCoEdge : ACISRecord
    {
        public ACISCoEdge(string[] words) : base(words)
        {
            NextCoEdgeID = Pointer(words[3]);
            PreviousCoEdgeID = Pointer(words[4]);
            PartnerID = Pointer(words[5]);
            EdgeID = Pointer(words[6]);
            // The sense is "forward" or "reversed", relative to its edge.
            Direction = words[7].Trim().ToLowerInvariant() == "reversed" ? Coedge.Direction.Reversed : Coedge.Direction.Forward;
        }

        public string NextCoEdgeID { get; private set; }

        public string PreviousCoEdgeID { get; private set; }

        public string PartnerID { get; private set; }

        public string EdgeID { get; private set; }

        public Coedge.Direction Direction { get; private set; }
    }

    /// <summary>edge $attrib $start-vertex $end-vertex $coedge $curve sense</summary>
    public class ACISEdge : ACISRecord
    {
        public ACISEdge(string[] words) : base(words)
        {
            StartPointID = Pointer(words[3]);
            EndPointID = Pointer(words[4]);
            CurveID = Pointer(words[6]);
            Direction = words[7].Trim();
        }

        /// <summary>The vertex record at the edge's start.</summary>
        public string StartPointID { get; private set; }

        public string EndPointID { get; private set; }

        public string CurveID { get; private set; }

        /// <summary>The edge's sense relative to its curve, as written: "forward" or "reversed".</summary>
        public string Direction { get; private set; }
    }

    /// <summary>vertex $attrib $edge $point</summary>
    public class ACISVertice : ACISRecord
    {
        public ACISVertice(string[] words) : base(words)
        {
            PointID = Pointer(words[4]);
        }

        public string PointID { get; private set; }
    }

    /// <summary>point $attrib x y z</summary>
    public class ACISPoint : ACISRecord
    {
        public ACISPoint(string[] words) : base(words)
        {
            PointPos = Vector(words, 3);
        }

        public Vector3 PointPos { get; private set; }
    }

    /// <summary>plane-surface $attrib root-point normal u-direction reverse-v ...</summary>
    public class ACISSurface : ACISRecord
    {
        public ACISSurface(string[] words) : base(words)
        {
            SurfacePlane = new Plane(Vector(words, 3), Vector(words, 6).GetNormalizedCopy());
        }

        public Plane SurfacePlane { get; private set; }
    }

    /// <summary>straight-curve $attrib root-point direction ...</summary>
    public class ACISStraightCurve : ACISRecord
    {
        public ACISStraightCurve(string[] words) : base(words)
        {
            LineCurve = new Line(Vector(words, 3), Vector(words, 6).GetNormalizedCopy());
        }

        public Line LineCurve { get; private set; }
    }

    /// <summary>
    /// cone-surface $attrib centre axis major-axis ratio [I I] sine-angle cosine-angle ...: a cone
    /// (a cylinder when the angle is 0) on the ellipse of the given centre, axis and major axis.
    /// </summary>
    public class ACISConeSurface : ACISRecord
    {
        public ACISConeSurface(string[] words) : base(words)
        {
            Center = Vector(words, 3);
            Axis = Vector(words, 6).GetNormalizedCopy();
            // The major axis's length is the radius of the base ellipse; for the right cones and
            // cylinders read here the ratio of its minor to major axis is 1.
            RadiusRatio = Vector(words, 9).Length() * Number(words[12]);

            // Newer files bound the base ellipse with an interval, "I I" when unbounded, before
            // the half angle's sine and cosine.
            int sineIndex = words[13].Trim() == "I" ? 15 : 13;
            double sine = Number(words[sineIndex]);
            double cosine = words.Length > sineIndex + 1 ? Number(words[sineIndex + 1]) : Math.Sqrt(1.0 - sine * sine);
            SINAngle = Math.Atan2(sine, cosine) * 180.0 / Math.PI;
        }

        public Vector3 Center { get; private set; }

        public Vector3 Axis { get; private set; }

        /// <summary>The radius of the cone where it meets its base plane: the major axis length times the axis ratio.</summary>
        public double RadiusRatio { get; private set; }

        /// <summary>The cone's half angle in degrees, from its sine and cosine.</summary>
        public double SINAngle { get; private set; }
    }

    /// <summary>
    /// color-adesk-attrib $attrib $next $previous $owner colour-index: a drawing colour index.
    /// </summary>
    public class ACISColour : ACISRecord
    {
        private static readonly Color[] StandardColours =
        {
            Color.White,
            Color.FromArgb(255, 0, 0),
            Color.FromArgb(255, 255, 0),
            Color.FromArgb(0, 255, 0),
            Color.FromArgb(0, 255, 255),
            Color.FromArgb(0, 0, 255),
            Color.FromArgb(255, 0, 255),
            Color.White,
            Color.FromArgb(128, 128, 128),
            Color.FromArgb(192, 192, 192)
        };

        public ACISColour(string[] words) : base(words)
        {
            int index;
            // Indices 1 to 9 are the standard colours; any other index (by block, by layer or
            // the wider palette) is taken as white.
            if (int.TryParse(words[6].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index > 0 && index < StandardColours.Length)
            {
                Colour = StandardColours[index];
            }
            else
            {
                Colour = Color.White;
            }
        }

        public Color Colour { get; private set; }
    }
}
