/*
 * A legend entry made of a coloured panel beside a formatted label. A left-button click on the
 * panel raises ButtonPressEvent with this element as sender, and when StatusVisible is false the
 * panel paints a black cross over its colour. All instances draw with one static pen, which
 * Dispose releases and Paint recreates.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
    public partial class LegendElement : UserControl
    {
        #region Static Fields

        /// <summary>
        /// Lower limits that the ElementSize setter applies to the whole control's size.
        /// </summary>
        static readonly int MinimumHeight = 10;
        static readonly int MinimumWidth = 20;
        static private Pen mBlackPen = new Pen(Color.Black, 1);
        
        #endregion

        #region Private Fields

        /// <summary>
        /// Set only by the index constructor and 0 otherwise; exposed read-only as ElementIndex.
        /// </summary>
        private int mIndex = 0;
        private bool mVisible = true;

        #endregion

        #region Constructors

        public LegendElement()
        {
            InitializeComponent();
        }

        public LegendElement(int index) 
        {
            InitializeComponent();

            mIndex = index;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter returns the panel's size, not the control's. The setter clamps the size,
        /// applies it to the control and makes the panel as wide as the control is high, e.g.
        /// setting 15 by 5 gives a 20 by 10 control with a 10-pixel-wide panel.
        /// </summary>
        public Size ElementSize 
        {
            get
            {
                return mColourPanel.Size;
            }
            set
            {
                Size size = value;

                if (size.Height < MinimumHeight)
                    size.Height = MinimumHeight;

                if (size.Width < MinimumWidth)
                    size.Width = MinimumWidth;

                this.Size = size;

                mColourPanel.Width = size.Height;
            }
        }

        public Color LegendColour
        {
            get { return mColourPanel.BackColor;}
            set {mColourPanel.BackColor = value;}
        }

        public Color BackColour
        {
            set { mLegendLabel.Appearance.BackColor = value; }
        }

        public object LabelValue
        {
            set { mLegendLabel.Value = value; }
        }

        public int ElementIndex { get { return mIndex; } }

        /// <summary>
        /// Only read while painting; nothing here repaints the panel, so a change shows on its next
        /// paint.
        /// </summary>
        public bool StatusVisible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        #endregion

        #region Events

        public event LegendButtonPressedEventHandler ButtonPressEvent;

        #endregion

        #region Event Handlers

        private void ColourPanel_Click(object sender, System.EventArgs e)
        {
            // Only a left-button click raises ButtonPressEvent.
            MouseEventArgs me = e as MouseEventArgs;

            if (me.Button == System.Windows.Forms.MouseButtons.Left)
                {
                OnButtonPressEvent(new EventArgs());
            }
        }

        private void OnButtonPressEvent(EventArgs e)
        {
            // Skipped when nothing is subscribed.
            if (ButtonPressEvent != null)
            {
                ButtonPressEvent(this, e);
            }
        }

        private void ColourPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws both diagonals corner to corner over the panel's colour.
            if (!mVisible)
            {
                // Rebuilds the shared pen after any element's Dispose has released it.
                if (mBlackPen == null)
                    mBlackPen = new Pen(Color.Black, 1);

                e.Graphics.DrawLine(mBlackPen, 0, 0, mColourPanel.ClientSize.Width, mColourPanel.ClientSize.Height);
                e.Graphics.DrawLine(mBlackPen, 0, mColourPanel.ClientSize.Height, mColourPanel.ClientSize.Width, 0);
            }

        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Also disposes the static pen shared by all instances and sets it to null, so the next
        /// Paint of any element creates a new one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (mBlackPen != null)
            {
                mBlackPen.Dispose();
                mBlackPen = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
