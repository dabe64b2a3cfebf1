using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// A style for drawing CAD entities, as stored in the cad header file.
    /// </summary>
    public class Layer
    {
        public Layer()
        {
            Name = string.Empty;
        }

        public string Name { get; set; }
        public int Colour { get; set; }
        public bool Visible { get; set; }
        public bool Frozen { get; set; }
        public LineProperty.Type Style { get; set; }
        public int Thickness { get; set; }
        public int UniqueRecordID { get; set; }
    }

    /// <summary>
    /// A layer that stands at an elevation.
    /// </summary>
    public class Level : Layer
    {
        /// <summary>
        /// Makes a level of the given layer's values.
        /// </summary>
        public Level(Layer layer, double elevation)
        {
            Name = layer.Name;
            Colour = layer.Colour;
            Visible = layer.Visible;
            Frozen = layer.Frozen;
            Style = layer.Style;
            Thickness = layer.Thickness;
            UniqueRecordID = layer.UniqueRecordID;
            Elevation = elevation;
        }

        public double Elevation { get; set; }

        /// <summary>
        /// True for a model level, false for a marker level.
        /// </summary>
        public bool Model { get; set; }
    }

    /// <summary>
    /// A user coordinate system.
    /// </summary>
    public class UCS
    {
        private double[] mOrigin = new double[Constants.ModelManager.PositionSize];
        private double[] mXAxis = new double[Constants.ModelManager.PositionSize];
        private double[] mYAxis = new double[Constants.ModelManager.PositionSize];

        public UCS()
        {
            Name = string.Empty;
        }

        public string Name { get; set; }
        public int UniqueRecordID { get; set; }
        public double[] Origin { get { return mOrigin; } }
        public double[] XAxis { get { return mXAxis; } }
        public double[] YAxis { get { return mYAxis; } }
    }

    /// <summary>
    /// One string of a cad table file.
    /// </summary>
    public class TableString
    {
        public TableString(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The view of one viewport that a new cad3d model header starts with.
    /// </summary>
    public class ViewportData
    {
        public double HorizontalMinimum { get; set; }
        public double VerticalMinimum { get; set; }
        public double HorizontalMaximum { get; set; }
        public double VerticalMaximum { get; set; }
        public Vector3 Out { get; set; }
        public Vector3 Right { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Target { get; set; }
    }
}
