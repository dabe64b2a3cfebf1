using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.Cam.Geometry
{
    /// <summary>
    /// A corner of a 2D loop. Two vertices are equal when they stand at the same position.
    /// </summary>
    public class Vertex2D
    {
        public Vertex2D(double x, double y)
        {
            Position = new Vector2(x, y);
        }

        public Vertex2D(Vector2 position)
        {
            Position = position;
        }

        public Vector2 Position { get; set; }

        public static bool operator ==(Vertex2D v1, Vertex2D v2)
        {
            if (ReferenceEquals(v1, v2))
            {
                return true;
            }
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
            {
                return false;
            }
            return v1.Position == v2.Position;
        }

        public static bool operator !=(Vertex2D v1, Vertex2D v2)
        {
            return !(v1 == v2);
        }

        public override bool Equals(object obj)
        {
            return obj is Vertex2D && this == (Vertex2D)obj;
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode();
        }

        public override string ToString()
        {
            return Position.ToString();
        }
    }

    /// <summary>
    /// The weld preparation cut on one end of an edge: its angle, its depth and whether it is on
    /// the far side.
    /// </summary>
    public class Bevel2D
    {
        public Bevel2D()
        {
        }

        public Bevel2D(double angle, double depth, bool farSide)
        {
            Angle = angle;
            Depth = depth;
            FarSide = farSide;
        }

        public double Angle { get; private set; }
        public double Depth { get; private set; }
        public bool FarSide { get; private set; }
    }

    /// <summary>
    /// The sense in which an arc turns from its start to its end.
    /// </summary>
    public enum CurveDirection
    {
        Clockwise,
        ClockWise = Clockwise,
        Anticlockwise
    }
}
