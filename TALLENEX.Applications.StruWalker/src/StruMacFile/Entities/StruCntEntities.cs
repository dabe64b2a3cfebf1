using System.Collections.Generic;

namespace StruMacFile.Entities
{
    /// <summary>
    /// Plate size: Height along the plate's local Y, Width along its local X, Thickness through it.
    /// </summary>
    public class StruCntPlate
    {
        public StruCntPlate()
        {
        }

        public StruCntPlate(double height, double width, double thickness, string grade)
        {
            Height = height;
            Width = width;
            Thickness = thickness;
            Grade = grade;
        }

        public double Height { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public string Grade { get; set; }
    }

    public class StruCntBolt
    {
        public double Diameter { get; set; }
    }

    /// <summary>
    /// Section profile of a member. Values hold the dimensions in the order height, width, web
    /// thickness, flange thickness, root radius; a missing value reads as 0.
    /// </summary>
    public class SteelProfile
    {
        private List<double> mValues = new List<double>();

        public string Type { get; set; }

        public List<double> Values
        {
            get { return mValues; }
            set { mValues = value ?? new List<double>(); }
        }

        public double Height { get { return Value(0); } }
        public double Width { get { return Value(1); } }
        public double WebThickness { get { return Value(2); } }
        public double FlangeThickness { get { return Value(3); } }
        public double Radius { get { return Value(4); } }

        private double Value(int index)
        {
            return index < mValues.Count ? mValues[index] : 0.0;
        }
    }

    public class StruCntSection
    {
        public StruCntSection()
        {
            Profile = new SteelProfile();
        }

        public SteelProfile Profile { get; set; }
    }

    public class StruCntMember
    {
        public StruCntMember()
        {
            Section = new StruCntSection();
        }

        public StruCntSection Section { get; set; }
    }

    public class StruCntHaunchProfile
    {
        public double Depth { get; set; }
        public double Width { get; set; }
        public double Tf { get; set; }
        public double Tw { get; set; }
    }

    public class StruCntHaunch
    {
        public StruCntHaunch()
        {
            Profile = new StruCntHaunchProfile();
        }

        public StruCntHaunchProfile Profile { get; set; }
    }

    /// <summary>
    /// Holding down bolt data: embedded length, grout and projection above the concrete, the hook
    /// or the embedded washer plate.
    /// </summary>
    public class StruCntHDBoltData
    {
        public double HDLength { get; set; }
        public double HDGrout { get; set; }
        public double HDProjection { get; set; }
        public bool HasHook { get; set; }
        public double HookLength { get; set; }
        public double WasherPlateDimension { get; set; }
        public double WasherPlateThickness { get; set; }
    }
}
