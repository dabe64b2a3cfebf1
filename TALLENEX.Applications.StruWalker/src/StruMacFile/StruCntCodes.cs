namespace StruMacFile
{
    /// <summary>
    /// Design code the connection file was made for.
    /// </summary>
    public enum DESIGN_CODE
    {
        AISC = 0,
        AISC360_10 = 1,
        EC3 = 2
    }

    /// <summary>
    /// Member end cut. Cut types 0 to CUT_HEAD_SYM set the member back from the support by Sb.
    /// </summary>
    public enum MEMBER_END_CUT_TYPES
    {
        CUT_NONE = -1,
        CUT_HEAD_SYM = 2
    }

    public enum CONDITION_FLAGS
    {
        NORMAL_CONDITION = 0,
        INTERMITTENT = 1
    }

    /// <summary>
    /// Side of a web that plates are placed on; BEAM and DOMAIN name the two faces of a column web
    /// for doubler plates.
    /// </summary>
    public enum WEB_SIDE_FLAG
    {
        WEB_LEFT = 0,
        WEB_RIGHT = 1,
        WEBS_RIGHT_LEFT = 2,
        BEAM = 3,
        DOMAIN = 4
    }

    public enum MEMBER_TYPE
    {
        RIGHT_BEAM = 1
    }

    public enum MEMBER_FACE
    {
        FLANGE_NO_HAUNCH_UPPER = 0,
        FLANGE_HAUNCH_UPPER = 1
    }

    public enum HAUNCH_TYPE
    {
        NONE = 0,
        PLATE = 1
    }

    public enum STIFFENER_BASE_CATEGORY
    {
        WEB = 0,
        TRANSVERSAL = 1,
        FLANGE = 2
    }

    /// <summary>
    /// Placement of a column transverse stiffener between the beam flange lines.
    /// </summary>
    public enum TRANSVERSE_CATEGORY
    {
        NONAME = 0,
        TSTIFF1LEFT,
        TSTIFF1RIGHT,
        TSTIFF2LEFT,
        TSTIFF2RIGHT,
        SIDEPLATELT,
        SIDEPLATELB,
        CASESIDEPLATELT,
        CASESIDEPLATELB,
        DIAGONAL1,
        DIAGONAL2,
        DIAGONAL3,
        DIAGONAL4,
        KNUCKLE,
        CASE90KNUCKLE,
        MORRIS,
        CENTER_LINE_BASE
    }

    public enum TRANSVERSE_FLUSH
    {
        LEFT = 0,
        RIGHT = 1,
        LEFT_RIGHT = 2
    }

    /// <summary>
    /// Beam side a rib or backing plate belongs to.
    /// </summary>
    public enum RIB_BACKING_PLATE_CATEGORY
    {
        STIFFLEFT = 1,
        STIFFRIGHT = 2
    }

    /// <summary>
    /// Beam side a doubler plate follows; any other value spans both beams.
    /// </summary>
    public enum DOUBLER_PLATE_CATEGORY
    {
        UPPER = 1,
        LOWER = 2
    }

    public enum DOUBLER_TYPE
    {
        DOMAIN = 1
    }

    public enum WELD_TYPE
    {
        NONE = 0
    }
}
