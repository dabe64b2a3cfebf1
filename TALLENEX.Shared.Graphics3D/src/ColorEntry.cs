/*
 * Groups a Color with an integer Index and a Name string, with no logic of its own.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System;
    using System.Drawing;
    using System.Drawing.Design;

    public struct ColorEntry
    {
        public int Index;
        public Color Color;
        public string Name;
    }
}
