namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// One load of a member: LoadsSize values.
    /// </summary>
    public class LoadValue
    {
        private double[] mLoads;

        public LoadValue(double[] loads)
        {
            mLoads = loads;
        }

        public double[] Loads { get { return mLoads; } }
    }

    /// <summary>
    /// A user attribute of a member: the index of its value in the attribute table, and its name.
    /// </summary>
    public class MemberUserValue
    {
        public MemberUserValue(int index, string name)
        {
            Index = index;
            Name = name;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// A point of a curve, numbered by its position along the curve.
    /// </summary>
    public class CurvePoint
    {
        public CurvePoint(int index, double[] coordinates)
        {
            Index = index;
            Coordinates = coordinates;
        }

        public int Index { get; private set; }
        public double[] Coordinates { get; private set; }
    }
}
