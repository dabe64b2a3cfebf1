namespace BIMConnect.Tools
{
    /// <summary>
    /// Base plane of a generated solid: the two axes its front face spans.
    /// </summary>
    public enum PLANE_SURFACE
    {
        XY = 0,
        XZ = 1,
        YZ = 2
    }

    /// <summary>
    /// Anchor point on the base plane that SetSolidOrigin moves to the origin.
    /// </summary>
    public enum ORIGIN
    {
        LeftTop = 0,
        CenterTop = 1,
        RightTop = 2,
        LeftMiddle = 3,
        RightMiddle = 4,
        LeftBottom = 5,
        CenterBottom = 6,
        RightBottom = 7
    }
}
