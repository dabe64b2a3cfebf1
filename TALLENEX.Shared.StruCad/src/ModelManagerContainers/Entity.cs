using System.Collections.Generic;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// A CAD entity as stored in the cad3d model file: the fields that every kind of record shares.
    /// Each kind sets its own Type, which picks the record layout it is written with.
    /// </summary>
    public abstract class Entity
    {
        /// <summary>
        /// The kind of a record, stored as an int in its first slot.
        /// </summary>
        public enum TypeIdentifier
        {
            Member = 1,
            Grid = 2,
            Text = 3,
            Line = 4,
            Arc = 5,
            Fill = 6,
            Block2D = 7,
            Solid = 8,
            Curve = 9,
            VData = 10,
            Link = 11
        }

        private double[] mStartPosition = new double[Constants.ModelManager.PositionSize];
        private double[] mEndPosition = new double[Constants.ModelManager.PositionSize];

        protected Entity(TypeIdentifier type)
        {
            Type = type;
        }

        public TypeIdentifier Type { get; set; }
        public bool Deleted { get; set; }
        public int LayerIndex { get; set; }
        public int Colour { get; set; }
        public LineProperty.Type LineStyle { get; set; }
        public int LineThickness { get; set; }

        /// <summary>
        /// The block this entity belongs to.
        /// </summary>
        public int Block2D { get; set; }

        public double[] StartPosition { get { return mStartPosition; } }
        public double[] EndPosition { get { return mEndPosition; } }
        public int Attribute { get; set; }
        public int View { get; set; }
        public int UniqueRecordID { get; set; }
    }

    public class Member : Entity
    {
        private double[] mGlobalOffsetAEnd = new double[Constants.ModelManager.PositionSize];
        private double[] mGlobalOffsetBEnd = new double[Constants.ModelManager.PositionSize];

        public Member() : this(TypeIdentifier.Member)
        {
        }

        protected Member(TypeIdentifier type) : base(type)
        {
        }

        public int Number { get; set; }
        public int CadPointer { get; set; }
        public bool UserAttributes { get; set; }
        public bool Loads { get; set; }
        public int NotesIndex { get; set; }
        public Constants.Graphics.WireDisplayMode DisplayMode { get; set; }
        public double Rotation { get; set; }
        public int Group2D { get; set; }
        public int Group3D { get; set; }
        public int StockSizeIndex { get; set; }
        public int MarkCategory { get; set; }
        public int EndTypeAIndex { get; set; }
        public int EndTypeBIndex { get; set; }
        public int GradeIndex { get; set; }
        public double LocalXOffset { get; set; }
        public double LocalYOffset { get; set; }
        public bool TopOfSteel { get; set; }
        public bool SideOfSteel { get; set; }
        public double[] GlobalOffsetAEnd { get { return mGlobalOffsetAEnd; } }
        public double[] GlobalOffsetBEnd { get { return mGlobalOffsetBEnd; } }
        public bool Dummy { get; set; }
        public int CompoundID { get; set; }
        public int ConnectAEndIndex { get; set; }
        public int ConnectBEndIndex { get; set; }

        /// <summary>
        /// The two loads of the member; set when Loads is.
        /// </summary>
        public IList<LoadValue> LoadValues { get; set; }

        /// <summary>
        /// The user attribute indexes; set when UserAttributes is.
        /// </summary>
        public IList<MemberUserValue> UserValues { get; set; }
    }

    /// <summary>
    /// A member that follows a list of points, typically a rebar.
    /// </summary>
    public class Curve : Member
    {
        public Curve() : base(TypeIdentifier.Curve)
        {
            Points = new List<CurvePoint>();
        }

        public int CurveType { get; set; }
        public IList<CurvePoint> Points { get; set; }
    }

    public class Grid : Entity
    {
        public Grid() : base(TypeIdentifier.Grid)
        {
            Name = string.Empty;
        }

        /// <summary>
        /// The grid label.
        /// </summary>
        public string Name { get; set; }
    }

    public class Text : Entity
    {
        private double[] mTextStartPosition = new double[Constants.ModelManager.PositionSize];
        private double[] mTextEndPosition = new double[Constants.ModelManager.PositionSize];

        public Text() : base(TypeIdentifier.Text)
        {
            TextContent = string.Empty;
        }

        public string TextContent { get; set; }
        public double[] TextStartPosition { get { return mTextStartPosition; } }
        public double[] TextEndPosition { get { return mTextEndPosition; } }
        public int FontStyle { get; set; }
        public int Alignment { get; set; }
        public float FontSize { get; set; }

        /// <summary>
        /// The index of the font in the font name list of the cad header file.
        /// </summary>
        public int FontNumber { get; set; }
        public int CodePage { get; set; }
        public int FontFamily { get; set; }
    }

    public class Line : Entity
    {
        public Line() : base(TypeIdentifier.Line)
        {
        }
    }

    public class Arc : Entity
    {
        private double[] mCentrePoint = new double[Constants.ModelManager.PositionSize];

        public Arc() : base(TypeIdentifier.Arc)
        {
        }

        public double[] CentrePoint { get { return mCentrePoint; } }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        /// <summary>
        /// The number of vectors used to draw the arc.
        /// </summary>
        public int Vectors { get; set; }
    }

    public class Fill : Entity
    {
        private double[] mFillStartPosition = new double[Constants.ModelManager.PositionSize];
        private double[] mFillEndPosition = new double[Constants.ModelManager.PositionSize];

        public Fill() : base(TypeIdentifier.Fill)
        {
        }

        public double[] FillStartPosition { get { return mFillStartPosition; } }
        public double[] FillEndPosition { get { return mFillEndPosition; } }
    }

    /// <summary>
    /// A 2D block: as an entity it is a reference to a block definition; in the cad header file it
    /// is the definition, with its name, entity count and origin.
    /// </summary>
    public class Block2D : Entity
    {
        private double[] mOrigin = new double[Constants.ModelManager.PositionSize];

        public Block2D() : base(TypeIdentifier.Block2D)
        {
            Name = string.Empty;
        }

        public int BlockPtr { get; set; }
        public double Rotation { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public double[] Origin { get { return mOrigin; } }
    }

    public class Solid : Entity
    {
        public Solid() : base(TypeIdentifier.Solid)
        {
        }

        /// <summary>
        /// The number of the record the solid was read from.
        /// </summary>
        public int RecordNumber { get; set; }
        public int ParentMember { get; set; }
        public int ShopMember { get; set; }
        public int SolidType { get; set; }
        public int WhatSolid { get; set; }
        public int SolidPtr { get; set; }
        public int VisibFlag { get; set; }
        public int DummyFlag { get; set; }
        public int VectorPtr { get; set; }
        public int NumBoltInGroup { get; set; }
    }

    /// <summary>
    /// A record of free data: Length bytes of text.
    /// </summary>
    public class VData : Entity
    {
        public VData() : base(TypeIdentifier.VData)
        {
            Data = string.Empty;
        }

        public int Length { get; set; }
        public string Data { get; set; }
    }

    public class Link : Entity
    {
        public Link() : base(TypeIdentifier.Link)
        {
        }
    }
}
