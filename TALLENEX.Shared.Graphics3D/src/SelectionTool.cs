/*
 * Picks a single point at the left-press position and always allows view changes. The y coordinate
 * is flipped against the client-area height, e.g. y=20 in a 300-high client area becomes 280.
 */
using TALLENEX.Shared.Geometry;

using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
    public class SelectionTool : UserTool
    {
        public SelectionTool(View3DControl control) : base(control) 
        {
            LoadCursor("Cursors.Selection.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point mousePos = e.Location;
                mousePos.Y = mControl.ClientRectangle.Height - mousePos.Y; //invert to bottom-up y values
                Vector2 pickPoint = new Vector2(mousePos.X, mousePos.Y);
                mControl.Pick(pickPoint, View3DControl.PickType.Point);
            }
            return false;
        }

        public override bool AllowViewChange()
        {
            return true;
        }
    }
}
