/*
 * Holds a color and a float transparency together as one value record.
 */
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public struct EntityEffect
    {
        public Color Color;
        public float Transparency;
    }
}
