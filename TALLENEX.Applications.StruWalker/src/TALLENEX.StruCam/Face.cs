namespace TALLENEX.StruCam
{
    /// <summary>
    /// The faces of a piece as the NC data names them: o (top), u (bottom), v (front) and h
    /// (back). The other names are the same faces under the names their callers use. T1 to T4
    /// tag the sides of a cross-section outline.
    /// </summary>
    public enum Face
    {
        None = 0,
        NoFace = None,

        TopFace = 1,
        BottomFace = 2,
        FrontFace = 3,
        BackFace = 4,

        Face3 = FrontFace,
        Web = FrontFace,
        Plate = FrontFace,
        Ventral = FrontFace,
        Dorsal = BackFace,

        T1 = 11,
        T2 = 12,
        T3 = 13,
        T4 = 14
    }

    /// <summary>
    /// The corner of the face that a position is measured from.
    /// </summary>
    public enum DimensionReference
    {
        BottomLeft = 0,
        A = BottomLeft
    }

    /// <summary>
    /// What a loop stands for when it is drawn or cut.
    /// </summary>
    public enum ScribeType
    {
        None,
        Contour
    }

    /// <summary>
    /// The letters of the NC data's faces.
    /// </summary>
    public static class FaceLetters
    {
        public static Face FromLetter(char letter)
        {
            switch (char.ToLowerInvariant(letter))
            {
                case 'o': return Face.TopFace;
                case 'u': return Face.BottomFace;
                case 'v': return Face.FrontFace;
                case 'h': return Face.BackFace;
                default: return Face.None;
            }
        }

        public static char ToLetter(Face face)
        {
            switch (face)
            {
                case Face.TopFace: return 'o';
                case Face.BottomFace: return 'u';
                case Face.BackFace: return 'h';
                default: return 'v';
            }
        }
    }
}
