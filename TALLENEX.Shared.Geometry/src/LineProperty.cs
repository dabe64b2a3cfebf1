/*
 * Defines the LineProperty.Type codes for line styles, from Unknown (0) to Dotted (6).
 */
using System;


namespace TALLENEX.Shared.Geometry
{
    public static class LineProperty
    {
        public enum Type
        {
            Unknown = 0,

            Continuous = 1,

            Dashed = 2,

            Hidden = 3,

            Centre = 4,

            Phantom = 5,

            Dotted = 6
        }
    }

}
