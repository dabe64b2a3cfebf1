using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// A form to display the color picker when the user clicks on the color control button
    /// </summary>
    public partial class ColorPickerForm : BaseForm
    {

        /// <summary>
        /// Keeps the popup BorderConstant (40) pixels inside the screen that contains position. If
        /// no screen contains it, position is used unchanged.
        /// </summary>
        public ColorPickerForm(Point position)
        {
            InitializeComponent();
            Rectangle formBounds = new Rectangle(position, Size);

            // determine if popup is going to be offscreen
            // Using the location passed in for determining the screen because we don't want
            // to use Screen.FromControl(this) because it may be busy/disabled if we're getting called
            // from within a DropDown event handler.
            //
            Screen currentScreen = null;

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.Contains(position))
                {
                    currentScreen = screen;
                    break;
                }
            }

            if (currentScreen != null)
            {
                Rectangle scr = new Rectangle(new Point(currentScreen.Bounds.X, currentScreen.Bounds.Y), currentScreen.Bounds.Size);
                scr.Intersect(formBounds);

                if (scr.Left < currentScreen.Bounds.Left + ColorPickerForm.BorderConstant)
                    position.X = currentScreen.Bounds.Left + ColorPickerForm.BorderConstant;
                if (scr.Top < currentScreen.Bounds.Top + ColorPickerForm.BorderConstant)
                    position.Y = currentScreen.Bounds.Top + ColorPickerForm.BorderConstant;

                // Right and bottom are checked after left and top, so they win when the form does
                // not fit. Example: on a screen 0-1920 with a form 200 wide, X 1800 becomes 1920 -
                // 40 - 200 = 1680.
                if (scr.Right > currentScreen.Bounds.Right - ColorPickerForm.BorderConstant)
                    position.X = currentScreen.Bounds.Right - ColorPickerForm.BorderConstant - Size.Width;
                if (scr.Bottom > currentScreen.Bounds.Bottom - ColorPickerForm.BorderConstant)
                    position.Y = currentScreen.Bounds.Bottom - ColorPickerForm.BorderConstant - Size.Height;
            }

            this.mLocation = position;
            this.mColorPicker.PanelClickedEvent += new ColorPanelClickedHandler(ColorPicker_PanelClickedEvent);
        }

        private Color mSelectedColor;
        /// <summary>
        /// Stays default(Color), which is Color.Empty, until a panel is clicked.
        /// </summary>
        public Color SelectedColor
        {
            get { return mSelectedColor; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Location = mLocation;
        }

        #region Event Handlers

        //event handler process the OK or CLICK event when the color is selected by clicking it.
        private void ColorPicker_PanelClickedEvent()
        {
            mSelectedColor = mColorPicker.Color;

            // This is set before Close so that ShowDialog returns OK with SelectedColor already
            // filled in.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion Event Handlers

        Point mLocation;

        private static int BorderConstant = 40;

    }
}
