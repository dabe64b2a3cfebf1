namespace TALLENEX.DSTV
{
    /// <summary>
    /// A position on a face.
    /// </summary>
    public class Pair
    {
        public Pair(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    /// <summary>
    /// A straight stretch between two positions on a face.
    /// </summary>
    public class Line
    {
        public Line(Pair start, Pair end)
        {
            GetStartPoint = start;
            GetEndPoint = end;
        }

        public Pair GetStartPoint { get; private set; }
        public Pair GetEndPoint { get; private set; }
    }
}
