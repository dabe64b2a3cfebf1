namespace TALLENEX.DSTV
{
    /// <summary>
    /// The enumerations of the NC data.
    /// </summary>
    public static class DstvUtility
    {
        /// <summary>
        /// The kind of piece. The first group comes from the profile code of the NC header; the
        /// On... members name where a secondary part sits on a main part for layout marking.
        /// </summary>
        public enum Shape
        {
            Unknown,
            I,
            UC,
            UB,
            UA,
            L,
            Channel,
            Plate,
            Tube,
            Ring,
            T,
            Service,
            Joist,
            Primary,
            Secondary,
            OnPlate,
            OnWeb,
            OnWebTop,
            OnWebBottom,
            OnWebRight,
            OnFlange,
            OnFlangeLeft,
            OnFlangeRight
        }

        /// <summary>
        /// The notch a contour point starts: none, a tee notch (three points that collapse to a
        /// corner) or a weld notch.
        /// </summary>
        public enum NotchType
        {
            NoNotch,
            None = NoNotch,
            Tee,
            WNotch
        }
    }
}
