/*
 * Draws a busy ring of twelve spokes radiating from the centre of the control. A Windows Forms
 * timer advances the transition segment by one on each tick, and each change repaints the control.
 * The timer starts in the constructor and afterwards runs only while the control is both enabled
 * and visible. The colour properties and BehindTransistionSegmentIsActive decide how the other
 * spokes are coloured in OnPaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Busy indicator: a ring of segments in which one transition segment moves on by one every
    /// AutoIncrementFrequency milliseconds while the control is enabled and visible.
    /// </summary>
    public class ACSpinningProgress : UserControl
    {
        #region Fields

        /// <summary>
        /// Twelve spokes spaced 30 degrees apart; the modulo in TransistionSegment and the angle in
        /// OnPaint both depend on this count.
        /// </summary>
        private const int SegmentCount = 12;

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so Timer_Tick can change properties
        /// and invalidate the control directly.
        /// </summary>
        private Timer mTimer = new Timer();
        private int mTransistionSegment = 0;
        private Color mActiveSegmentColour = Color.FromArgb(51, 153, 255);
        private Color mTransistionSegmentColour = Color.LightBlue;
        /// <summary>
        /// Used only when BehindTransistionSegmentIsActive is true, for the spokes after the
        /// transition segment.
        /// </summary>
        private Color mInactiveSegmentColour = SystemColors.ControlLight;
        private bool mbBehindTransistionSegmentIsActive = false;

        #endregion

        #region Constructors

        public ACSpinningProgress()
        {
            // User painting with double buffering avoids flicker between steps, and ResizeRedraw
            // repaints on resize because the ring is sized from the client area.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            mTimer.Interval = 100;
            mTimer.Tick += new EventHandler(Timer_Tick);
            // The timer starts at once. OnEnabledChanged and OnVisibleChanged then stop or restart
            // it as the control's state changes.
            mTimer.Enabled = true;
        }

        #endregion

        #region Properties

        public Color ActiveSegmentColour
        {
            get { return mActiveSegmentColour; }
            set { mActiveSegmentColour = value; Invalidate(); }
        }

        public Color TransistionSegmentColour
        {
            get { return mTransistionSegmentColour; }
            set { mTransistionSegmentColour = value; Invalidate(); }
        }

        /// <summary>
        /// Index of the segment drawn in the transition colour, taken modulo the segment count.
        /// </summary>
        public int TransistionSegment
        {
            get { return mTransistionSegment; }
            // The double modulo also wraps negative values: 13 becomes 1, and -1 becomes (-1 + 12)
            // % 12 = 11.
            set { mTransistionSegment = ((value % SegmentCount) + SegmentCount) % SegmentCount; Invalidate(); }
        }

        /// <summary>
        /// True: only the segments up to the transition segment are drawn active, so the ring
        /// fills up on each turn. False: every other segment is drawn active.
        /// </summary>
        public bool BehindTransistionSegmentIsActive
        {
            get { return mbBehindTransistionSegmentIsActive; }
            set { mbBehindTransistionSegmentIsActive = value; Invalidate(); }
        }

        /// <summary>
        /// Milliseconds between two steps of the transition segment.
        /// </summary>
        public int AutoIncrementFrequency
        {
            get { return mTimer.Interval; }
            // Values below 1 are raised to 1, because a Windows Forms timer interval must be
            // positive.
            set { mTimer.Interval = Math.Max(1, value); }
        }

        #endregion

        #region Overridden Methods

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // The timer runs only while both flags are true, so a hidden or disabled ring stops
            // spinning and uses no ticks.
            mTimer.Enabled = Enabled && Visible;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            mTimer.Enabled = Enabled && Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // For example, a 40 by 30 control gives size 30, outer radius 14 and inner radius 7,
            // so each spoke runs from radius 7 to radius 14.
            float size = Math.Min(ClientSize.Width, ClientSize.Height);
            // Too small to draw: the outer radius would be zero or less.
            if (size <= 2)
                return;

            PointF centre = new PointF(ClientSize.Width / 2f, ClientSize.Height / 2f);
            float outer = size / 2f - 1f;
            float inner = outer / 2f;

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < SegmentCount; i++)
            {
                Color colour;
                // With BehindTransistionSegmentIsActive set and the transition segment at 4,
                // spokes 0 to 3 are active, spoke 4 is the transition colour and spokes 5 to 11
                // are inactive.
                if (i == mTransistionSegment)
                    colour = mTransistionSegmentColour;
                else if (mbBehindTransistionSegmentIsActive)
                    colour = i < mTransistionSegment ? mActiveSegmentColour : mInactiveSegmentColour;
                else
                    colour = mActiveSegmentColour;

                // Subtracting a quarter turn puts spoke 0 at the top. Because screen y grows
                // downward, rising indices step clockwise, for example spoke 3 points right.
                double angle = 2.0 * Math.PI * i / SegmentCount - Math.PI / 2.0;
                PointF from = new PointF(centre.X + (float)(inner * Math.Cos(angle)), centre.Y + (float)(inner * Math.Sin(angle)));
                PointF to = new PointF(centre.X + (float)(outer * Math.Cos(angle)), centre.Y + (float)(outer * Math.Sin(angle)));
                // The pen width is a tenth of the size, but never under 2 pixels. The pen is
                // disposed after each spoke.
                using (Pen pen = new Pen(colour, Math.Max(2f, size / 10f)))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    e.Graphics.DrawLine(pen, from, to);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is disposed with the control so that it does not keep ticking
                // afterwards.
                mTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Going through the property wraps 11 back to 0 and invalidates the control, which
            // triggers the next paint.
            TransistionSegment = mTransistionSegment + 1;
        }
    }
}
