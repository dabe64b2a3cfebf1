/*
 * Paints a dark and a light one-pixel line across the middle of a borderless control, giving an
 * etched divider.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// A thin etched horizontal line used between groups of buttons.
    /// </summary>
    public class ACSeparator : Control
    {
        public ACSeparator()
        {
            // A transparent BackColor is accepted only with SupportsTransparentBackColor set;
            // ResizeRedraw repaints on resize so the line spans the new width.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
            TabStop = false;
            Height = 8;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With the default height of 8, the dark line is at y 4 and the light one at y 5.
            int y = Height / 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
        }
    }
}
