using System;
using System.Collections.Generic;
using BIMConnect.Tools;
using StruMacFile.Entities;

namespace StruMacFile.Records
{
    public class StruCntHeaderRec : StruCntRecord
    {
        public DESIGN_CODE DatType { get; set; }
    }

    /// <summary>
    /// Name is the kind of connection (for example EndPlateMomentTopEdge); ConnectionType is the
    /// design variant within it.
    /// </summary>
    public class StruCntConnectionTypeRec : StruCntRecord
    {
        public int ConnectionType { get; set; }
        public string Name { get; set; }
    }

    public class StruCntColumnRec : StruCntRecord
    {
        public StruCntColumnRec()
        {
            Column = new StruCntMember();
        }

        public StruCntMember Column { get; set; }
    }

    /// <summary>
    /// A beam at the joint: Angle is its slope in degrees, Yoffset the level of its top.
    /// </summary>
    public class StruCntBeamRec : StruCntRecord
    {
        public StruCntBeamRec()
        {
            Beam = new StruCntMember();
        }

        public StruCntMember Beam { get; set; }
        public double Yoffset { get; set; }
        public double Angle { get; set; }
    }

    public class StruCntCutMemberRec : StruCntRecord
    {
        public StruCntCutMemberRec()
        {
            TypeCutEnd = (int)MEMBER_END_CUT_TYPES.CUT_NONE;
        }

        public int TypeCutEnd { get; set; }
        public double Sb { get; set; }
    }

    /// <summary>
    /// A record that holds one plate.
    /// </summary>
    public class StruCntPlateRec : StruCntRecord
    {
        public StruCntPlateRec()
        {
            Plate = new StruCntPlate();
        }

        public StruCntPlate Plate { get; set; }
    }

    public class StruCntEndPlateRec : StruCntPlateRec
    {
        public double Dtop { get; set; }
    }

    public class StruCntShearLugRec : StruCntPlateRec
    {
    }

    public class StruCntPlateBeamWebRec : StruCntPlateRec
    {
        public double Dend { get; set; }
        public double Dtop { get; set; }
        public WEB_SIDE_FLAG Side { get; set; }
        public CONDITION_FLAGS Condition { get; set; }
    }

    public class StruCntPlateBeamLeftWebRec : StruCntPlateBeamWebRec
    {
    }

    public class StruCntPlateColumnWebRec : StruCntPlateRec
    {
        public double Dend { get; set; }
        public WEB_SIDE_FLAG Side { get; set; }
        public CONDITION_FLAGS Condition { get; set; }
    }

    /// <summary>
    /// Flange plate, with two inner plates when both inner sizes are given.
    /// </summary>
    public class StruCntPlateFlangeRec : StruCntPlateRec
    {
        public double Dend { get; set; }
        public double InnerPlateWidth { get; set; }
        public double InnerPlateThickness { get; set; }
        public CONDITION_FLAGS Condition { get; set; }

        public bool HasInnerPlates
        {
            get { return InnerPlateWidth > 0 && InnerPlateThickness > 0; }
        }
    }

    public class StruCntPlateBeamFlangeRec : StruCntPlateFlangeRec
    {
    }

    public class StruCntPlateBeamLeftFlangeUpRec : StruCntPlateBeamFlangeRec
    {
    }

    public class StruCntPlateBeamLeftFlangeLoRec : StruCntPlateBeamFlangeRec
    {
    }

    public class StruCntPlateBeamRightFlangeUpRec : StruCntPlateBeamFlangeRec
    {
    }

    public class StruCntPlateColumnFlangeRec : StruCntPlateFlangeRec
    {
    }

    public class StruCntPlateClearenceRec : StruCntPlateRec
    {
        public MEMBER_TYPE MemberType { get; set; }
        public MEMBER_FACE MemberFace { get; set; }
        public WEB_SIDE_FLAG Side { get; set; }
        public double Dtop { get; set; }
    }

    public class StruCntStiffEndPlateRec : StruCntRecord
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public double Ch { get; set; }
        public double Cw { get; set; }
    }

    public class StruCntHaunchRec : StruCntRecord
    {
        public StruCntHaunchRec()
        {
            Haunch = new StruCntHaunch();
        }

        public HAUNCH_TYPE Type { get; set; }
        public StruCntHaunch Haunch { get; set; }
        public double Length { get; set; }
    }

    public class StruCntStiffenersGeneralDataRec : StruCntRecord
    {
        public bool UseTransverse { get; set; }
        public bool UseDoublerPlates { get; set; }
    }

    #region Bolt grids

    public class StruCntBoltgridRec : StruCntRecord
    {
        public StruCntBoltgridRec()
        {
            Bolt = new StruCntBolt();
        }

        public StruCntBolt Bolt { get; set; }
        public double Dx { get; set; }
        public double Dy { get; set; }
    }

    /// <summary>
    /// Regular grid of Columns by Rows bolts at equal pitches. Width and Height are the spans
    /// between the outer bolts.
    /// </summary>
    public class StruCntBoltgridSymmetricalRec : StruCntBoltgridRec
    {
        public int Columns { get; set; }
        public int Rows { get; set; }
        public double DistColumns { get; set; }
        public double DistRows { get; set; }

        public double Width
        {
            get { return Math.Max(Columns - 1, 0) * DistColumns; }
        }

        public double Height
        {
            get { return Math.Max(Rows - 1, 0) * DistRows; }
        }
    }

    public class StruCntBoltgridBmLeftWebRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntBoltgridBmLeftFlangeUpRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntBoltgridBmLeftFlangeLoRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntBoltgridBmRightFlangeUpRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntBoltgridColWebUpRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntBoltgridColFlangeUpRec : StruCntBoltgridSymmetricalRec
    {
    }

    public class StruCntHDBoltgridRec : StruCntBoltgridSymmetricalRec
    {
    }

    /// <summary>
    /// Anchor grid; Layout names a standard arrangement (22, 33, 44, 222, 323, 424).
    /// </summary>
    public class StruCntHookgridRec : StruCntBoltgridSymmetricalRec
    {
        public int Layout { get; set; }
        public double EmbeddedLength { get; set; }
    }

    /// <summary>
    /// Grid given by its pitches: one bolt row more than DistRows holds, one column more than
    /// DistColumns holds.
    /// </summary>
    public class StruCntBoltgridTableRec : StruCntBoltgridRec
    {
        public StruCntBoltgridTableRec()
        {
            DistColumns = new List<double>();
            DistRows = new List<double>();
        }

        public List<double> DistColumns { get; set; }
        public List<double> DistRows { get; set; }

        public int Rows
        {
            get { return DistRows.Count + 1; }
        }
    }

    /// <summary>
    /// AISC extended end plate grid: 4 or 8 rows about the beam flanges, Pf from the flange faces
    /// and Pb between the rows of a pair.
    /// </summary>
    public class StruCntEndBoltgridAISCRec : StruCntBoltgridRec
    {
        public int Rows { get; set; }
        public double DistColumns { get; set; }
        public double Pf { get; set; }
        public double Pb { get; set; }
    }

    public class StruCntHDBoltsRec : StruCntRecord
    {
        public StruCntHDBoltsRec()
        {
            HDBoltdata = new StruCntHDBoltData();
        }

        public StruCntHDBoltData HDBoltdata { get; set; }
        public double HookR { get; set; }
    }

    public class StruCntTopWasherRec : StruCntRecord
    {
        public double Tw { get; set; }
        public double Dw { get; set; }
    }

    #endregion

    #region Stiffeners

    public class StruCntBaseStiffenerRec : StruCntRecord
    {
        public STIFFENER_BASE_CATEGORY Category { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>
    /// Column transverse stiffener. Orient and the offsets are set when it is positioned between
    /// the beam flange lines; the web offsets make room for doubler plates.
    /// </summary>
    public class StruCntTransverseRec : StruCntRecord
    {
        public TRANSVERSE_CATEGORY Category { get; set; }
        public TRANSVERSE_FLUSH Flush { get; set; }
        public BrepSolidGenerator.TransverseOffsetLine Orient { get; set; }
        public double YOffsetLeft { get; set; }
        public double YOffsetRight { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public double Cl { get; set; }
        public double WebOffsetFront { get; set; }
        public double WebOffsetBack { get; set; }

        /// <summary>
        /// Slope in radians of the stiffener across a web of the given depth.
        /// </summary>
        public double Angle(double webDepth)
        {
            return Math.Atan2(Math.Abs(YOffsetLeft - YOffsetRight), webDepth);
        }
    }

    /// <summary>
    /// Knuckle stiffener in two parts; the lower part crosses the web the other way.
    /// </summary>
    public class StruCntTransKRec : StruCntTransverseRec
    {
        public double YOffsetLeftLoPart { get; set; }
        public double YOffsetRightLoPart { get; set; }

        public BrepSolidGenerator.TransverseOffsetLine OrientLoPart
        {
            get
            {
                return Orient == BrepSolidGenerator.TransverseOffsetLine.UpToLo ?
                    BrepSolidGenerator.TransverseOffsetLine.LoToUp : BrepSolidGenerator.TransverseOffsetLine.UpToLo;
            }
        }
    }

    /// <summary>
    /// Morris stiffener: a straight part of Length set DistanceBelow under bolt row BelowBoltRow,
    /// and a diagonal part.
    /// </summary>
    public class StruCntMorrisRec : StruCntTransverseRec
    {
        public int BelowBoltRow { get; set; }
        public double DistanceBelow { get; set; }
        public double Length { get; set; }
    }

    /// <summary>
    /// Rib plates under end plate bolt rows: List maps a 1-based bolt row to the drop below it.
    /// </summary>
    public class StruCntRibPlateRec : StruCntRecord
    {
        public StruCntRibPlateRec()
        {
            List = new Dictionary<int, double>();
        }

        public RIB_BACKING_PLATE_CATEGORY Category { get; set; }
        public Dictionary<int, double> List { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public double Cl { get; set; }
        public List<double> YOffsets { get; set; }
        public List<double> WebOffsetsFront { get; set; }
        public List<double> WebOffsetsBack { get; set; }
    }

    /// <summary>
    /// Backing plates behind the column flange from bolt row TopBoltRow to BotBoltRow.
    /// </summary>
    public class StruCntBackingPlateRec : StruCntRecord
    {
        public RIB_BACKING_PLATE_CATEGORY Category { get; set; }
        public int TopBoltRow { get; set; }
        public int BotBoltRow { get; set; }
        public double LenAbove { get; set; }
        public double LenBelow { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public double YOffsetUp { get; set; }
        public double YOffsetLo { get; set; }
        public double WebOffsetFront { get; set; }
        public double WebOffsetBack { get; set; }
    }

    public class StruCntDoublerPlateRec : StruCntRecord
    {
        public DOUBLER_PLATE_CATEGORY Category { get; set; }
        public DOUBLER_TYPE Type { get; set; }
        public WEB_SIDE_FLAG WebSide { get; set; }
        public WELD_TYPE WeldTypeW { get; set; }
        public WELD_TYPE WeldTypeF { get; set; }
        public double Width { get; set; }
        public double Thickness { get; set; }
        public double Hup { get; set; }
        public double Hlo { get; set; }
        public double YOffsetUpLeft { get; set; }
        public double YOffsetUpRight { get; set; }
        public double YOffsetLoLeft { get; set; }
        public double YOffsetLoRight { get; set; }
    }

    #endregion
}
