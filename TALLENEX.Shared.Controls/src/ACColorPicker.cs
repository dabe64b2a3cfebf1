/*
 * Shows a fixed palette of forty colour panels in rows of eight inside a user control. The
 * constructor builds one bordered panel per colour, wires each to the same click handler and sizes
 * the control to fit them all. A click stores that panel's BackColor as the current Color and only
 * then raises PanelClickedEvent, so handlers read Color after the event fires.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// A palette of colour panels. Clicking a panel makes its colour the current Color and raises
    /// PanelClickedEvent.
    /// </summary>
    public class ACColorPicker : UserControl
    {
        private const int Columns = 8;
        private const int PanelSize = 18;
        private const int PanelGap = 2;

        private static readonly Color[] PaletteColors = new Color[]
        {
            Color.Black, Color.DimGray, Color.Gray, Color.DarkGray, Color.Silver, Color.LightGray, Color.Gainsboro, Color.White,
            Color.Maroon, Color.DarkRed, Color.Red, Color.OrangeRed, Color.DarkOrange, Color.Orange, Color.Gold, Color.Yellow,
            Color.DarkGreen, Color.Green, Color.ForestGreen, Color.LimeGreen, Color.Lime, Color.YellowGreen, Color.Olive, Color.Khaki,
            Color.Navy, Color.DarkBlue, Color.Blue, Color.RoyalBlue, Color.DodgerBlue, Color.DeepSkyBlue, Color.Cyan, Color.Teal,
            Color.Indigo, Color.Purple, Color.DarkViolet, Color.Magenta, Color.HotPink, Color.Pink, Color.Brown, Color.Tan
        };

        private Color mColor = Color.Empty;

        public ACColorPicker()
        {
            SuspendLayout();
            for (int i = 0; i < PaletteColors.Length; i++)
            {
                Panel panel = new Panel();
                panel.BackColor = PaletteColors[i];
                panel.BorderStyle = BorderStyle.FixedSingle;
                panel.Size = new Size(PanelSize, PanelSize);
                // Panel i sits in column i % 8 and row i / 8; panel 9 lands in column 1, row 1, at
                // (2 + 20, 2 + 20) = (22, 22).
                panel.Location = new Point(PanelGap + (i % Columns) * (PanelSize + PanelGap), PanelGap + (i / Columns) * (PanelSize + PanelGap));
                panel.Click += new System.EventHandler(Panel_Click);
                Controls.Add(panel);
            }
            // Rounds up so a partly filled last row still counts; 40 colours give (40 + 7) / 8 = 5
            // rows and a control of 164 by 104.
            int rows = (PaletteColors.Length + Columns - 1) / Columns;
            Size = new Size(PanelGap + Columns * (PanelSize + PanelGap) + 2, PanelGap + rows * (PanelSize + PanelGap) + 2);
            // Ends the batch begun by SuspendLayout without forcing a layout pass, since every
            // panel already has a fixed location.
            ResumeLayout(false);
        }

        /// <summary>
        /// Raised after a panel has been clicked; Color then holds that panel's colour.
        /// </summary>
        public event ColorPanelClickedHandler PanelClickedEvent;

        /// <summary>
        /// The colour of the last panel clicked, Color.Empty before any click.
        /// </summary>
        public Color Color
        {
            get { return mColor; }
        }

        private void Panel_Click(object sender, System.EventArgs e)
        {
            // Only palette panels are wired to this handler, so the sender's background is the
            // clicked colour.
            mColor = ((Control)sender).BackColor;
            // The null check lets a click with no subscribers pass without throwing.
            if (PanelClickedEvent != null)
            {
                PanelClickedEvent();
            }
        }
    }
}
