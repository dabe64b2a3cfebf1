// Stand-in for the commercial Windows Forms UI suite (namespaces Infragistics.Win.UltraWinStatusBar and
// Infragistics.Win.UltraWinProgressBar): a status bar of panels that show text, a progress bar or a hosted control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinProgressBar
{
    public enum ProgressBarStyle { Default, Marquee }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    using Infragistics.Win.UltraWinProgressBar;

    public enum PanelSizingMode { Default, Fixed, Automatic, Spring }

    public enum PanelStyle { Default, Progress, Control }

    public enum ViewStyle { Default, Office2007 }

    /// <summary>Margins around the panels of a status bar.</summary>
    public class UIElementMargins
    {
        public UIElementMargins(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        internal int Left { get; set; }
        internal int Top { get; set; }
        internal int Right { get; set; }
        internal int Bottom { get; set; }
    }

    /// <summary>The progress shown by a Progress panel.</summary>
    public class ProgressBarInfo
    {
        private int mValue, mMaximum = 100;
        internal event EventHandler Changed;

        public int Value { get { return mValue; } set { mValue = value; OnChanged(); } }
        public int Maximum { get { return mMaximum; } set { mMaximum = value; OnChanged(); } }
        public ProgressBarStyle Style { get; set; }

        internal ProgressBarInfo() { }

        private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class UltraStatusPanel
    {
        private string mText;
        private int mWidth = 100;
        private bool mVisible = true;
        private Control mControl;
        private readonly ProgressBarInfo mProgressBarInfo = new ProgressBarInfo();

        public UltraStatusPanel()
        {
            mProgressBarInfo.Changed += delegate { OnChanged(); };
        }

        public string Key { get; set; }

        public string Text { get { return mText; } set { mText = value; OnChanged(); } }

        public int Width { get { return mWidth; } set { mWidth = value; OnChanged(); } }

        public int MinWidth { get; set; }

        public PanelSizingMode SizingMode { get; set; }

        public PanelStyle Style { get; set; }

        public bool Visible { get { return mVisible; } set { mVisible = value; OnChanged(); } }

        /// <summary>The control a Control panel shows.</summary>
        public Control Control
        {
            get { return mControl; }
            set
            {
                if (mControl != null && StatusBar != null) StatusBar.Controls.Remove(mControl);
                mControl = value;
                OnChanged();
            }
        }

        public ProgressBarInfo ProgressBarInfo { get { return mProgressBarInfo; } }

        internal UltraStatusBar StatusBar { get; set; }

        internal Rectangle Bounds { get; set; }

        private void OnChanged()
        {
            if (StatusBar != null) StatusBar.OnPanelsChanged();
        }
    }

    public class UltraStatusPanelsCollection : IEnumerable<UltraStatusPanel>
    {
        private readonly List<UltraStatusPanel> mPanels = new List<UltraStatusPanel>();
        private readonly UltraStatusBar mBar;

        internal UltraStatusPanelsCollection(UltraStatusBar bar) { mBar = bar; }

        public UltraStatusPanel this[int index] { get { return mPanels[index]; } }

        public UltraStatusPanel this[string key]
        {
            get
            {
                foreach (UltraStatusPanel p in mPanels) if (p.Key == key) return p;
                throw new ArgumentException("No panel with key " + key);
            }
        }

        public bool Exists(string key)
        {
            foreach (UltraStatusPanel p in mPanels) if (p.Key == key) return true;
            return false;
        }

        public int Add(UltraStatusPanel panel)
        {
            panel.StatusBar = mBar;
            mPanels.Add(panel);
            mBar.OnPanelsChanged();
            return mPanels.Count - 1;
        }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (UltraStatusPanel p in panels) Add(p);
        }

        public IEnumerator<UltraStatusPanel> GetEnumerator() { return new List<UltraStatusPanel>(mPanels).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A bar docked at the bottom of a form that lays out its panels from left to right.</summary>
    public class UltraStatusBar : UltraControlBase
    {
        private readonly UltraStatusPanelsCollection mPanels;
        private readonly Dictionary<Component, string> mStatusBarTexts = new Dictionary<Component, string>();
        private UIElementMargins mPadding = new UIElementMargins(0, 0, 0, 0);
        private readonly Timer mMarqueeTimer = new Timer();
        private int mMarqueeOffset;

        public UltraStatusBar()
        {
            mPanels = new UltraStatusPanelsCollection(this);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Dock = DockStyle.Bottom;
            mMarqueeTimer.Interval = 100;
            mMarqueeTimer.Tick += delegate { mMarqueeOffset += 8; Invalidate(); };
        }

        protected override Size DefaultSize { get { return new Size(200, 23); } }

        public UltraStatusPanelsCollection Panels { get { return mPanels; } }

        /// <summary>
        /// This stub only stores the value and never draws a size grip, whereas the Infragistics
        /// bar shows or hides a grip in its corner by it.
        /// </summary>
        public DefaultableBoolean SizeGripVisible { get; set; }

        /// <summary>
        /// Painting ignores this value here, so every view style looks the same; the Infragistics
        /// bar changes its look by view style.
        /// </summary>
        public ViewStyle ViewStyle { get; set; }

        public int InterPanelSpacing { get; set; }

        public new UIElementMargins Padding
        {
            get { return mPadding; }
            set { mPadding = value ?? new UIElementMargins(0, 0, 0, 0); OnPanelsChanged(); }
        }

        /// <summary>The text shown for <paramref name="component"/> while it is active; kept for the component.</summary>
        public void SetStatusBarText(Component component, string text)
        {
            // The text is only stored: nothing in this stub reads it back or shows it, whereas the
            // Infragistics bar shows such text in the bar when the component becomes active.
            mStatusBarTexts[component] = text;
        }

        internal void OnPanelsChanged()
        {
            LayoutPanels();
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutPanels();
        }

        private void LayoutPanels()
        {
            Rectangle area = new Rectangle(mPadding.Left, mPadding.Top, Math.Max(0, Width - mPadding.Left - mPadding.Right), Math.Max(0, Height - mPadding.Top - mPadding.Bottom));
            List<UltraStatusPanel> visible = new List<UltraStatusPanel>();
            foreach (UltraStatusPanel p in mPanels) if (p.Visible) visible.Add(p);
            int fixedWidth = 0, springs = 0;
            foreach (UltraStatusPanel p in visible)
            {
                if (p.SizingMode == PanelSizingMode.Spring) springs++;
                else fixedWidth += PanelWidth(p);
            }
            fixedWidth += InterPanelSpacing * Math.Max(0, visible.Count - 1);
            int springWidth = springs == 0 ? 0 : Math.Max(0, (area.Width - fixedWidth) / springs);
            int x = area.X;
            bool marquee = false;
            foreach (UltraStatusPanel p in mPanels)
            {
                if (!p.Visible)
                {
                    if (p.Control != null) p.Control.Visible = false;
                    continue;
                }
                int w = p.SizingMode == PanelSizingMode.Spring ? Math.Max(p.MinWidth, springWidth) : PanelWidth(p);
                p.Bounds = new Rectangle(x, area.Y, w, area.Height);
                x += w + InterPanelSpacing;
                if (p.Control != null)
                {
                    if (p.Control.Parent != this) Controls.Add(p.Control);
                    p.Control.Bounds = Rectangle.Inflate(p.Bounds, -1, -1);
                    p.Control.Visible = true;
                }
                marquee |= p.Style == PanelStyle.Progress && p.ProgressBarInfo.Style == ProgressBarStyle.Marquee;
            }
            mMarqueeTimer.Enabled = marquee && Visible;
        }

        private int PanelWidth(UltraStatusPanel p)
        {
            if (p.SizingMode == PanelSizingMode.Automatic)
            {
                return Math.Max(p.MinWidth, TextRenderer.MeasureText(p.Text ?? string.Empty, Font).Width + 8);
            }
            return Math.Max(p.MinWidth, p.Width);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Appearance.DrawBackground(e.Graphics, ClientRectangle, Enabled);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
            foreach (UltraStatusPanel p in mPanels)
            {
                if (!p.Visible || p.Control != null) continue;
                Rectangle r = Rectangle.Inflate(p.Bounds, -2, -3);
                if (p.Style == PanelStyle.Progress)
                {
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                    ProgressBarInfo info = p.ProgressBarInfo;
                    Rectangle fill;
                    if (info.Style == ProgressBarStyle.Marquee)
                    {
                        int w = Math.Max(10, r.Width / 4);
                        int span = Math.Max(1, r.Width + w);
                        fill = new Rectangle(r.X + (mMarqueeOffset % span) - w, r.Y + 1, w, r.Height - 1);
                        fill.Intersect(r);
                    }
                    else
                    {
                        int range = Math.Max(1, info.Maximum);
                        int w = (int)((long)(r.Width - 1) * Math.Max(0, Math.Min(range, info.Value)) / range);
                        fill = new Rectangle(r.X + 1, r.Y + 1, w, r.Height - 1);
                    }
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, fill);
                }
                else if (!string.IsNullOrEmpty(p.Text))
                {
                    TextRenderer.DrawText(e.Graphics, p.Text, Font, r, ResolvedForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) mMarqueeTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
