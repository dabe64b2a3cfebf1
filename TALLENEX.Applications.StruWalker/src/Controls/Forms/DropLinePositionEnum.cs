/*
 * Bit flags for where drop lines sit relative to a node; values combine with bitwise OR, so
 * several positions can be set at once.
 */
using System;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Controls;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    [Flags]
    public enum DropLinePositionEnum
    {
        None = 0,
        OnNode = 1,
        AboveNode=2,
        BelowNode = 4,
        /// <summary>
        /// All equals 7, so (value &amp; All) == All holds only when every position is set.
        /// </summary>
        All = 1 | 2 | 4
    }
}
