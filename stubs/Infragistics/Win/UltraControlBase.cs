// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): the common base of the stand-in
// controls. It carries the appearance, border and theme settings that the callers set, and repaints on changes.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public abstract class UltraControlBase : Control, ISupportInitialize
    {
        private Appearance mAppearance;
        private UIElementBorderStyle mBorderStyle;

        protected UltraControlBase()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>Colours, font and image of the control; values left unset take the control's own.</summary>
        public Appearance Appearance
        {
            get
            {
                if (mAppearance == null) Appearance = new Appearance();
                return mAppearance;
            }
            set
            {
                mAppearance = value ?? new Appearance();
                mAppearance.Changed += delegate { OnAppearanceChanged(); };
                OnAppearanceChanged();
            }
        }

        public UIElementBorderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set { mBorderStyle = value; Invalidate(); }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        /// <summary>The back colour behind the control's elements.</summary>
        public Color BackColorInternal
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        protected virtual void OnAppearanceChanged()
        {
            Invalidate(true);
        }

        internal Appearance PeekAppearance { get { return mAppearance; } }

        /// <summary>The font of the appearance over the control's font.</summary>
        internal Font ResolvedFont
        {
            get { return mAppearance != null && mAppearance.HasFont ? mAppearance.FontData.CreateFont(Font) : Font; }
        }

        internal Color ResolvedForeColor
        {
            get { return mAppearance != null && !mAppearance.ForeColor.IsEmpty ? mAppearance.ForeColor : ForeColor; }
        }

        /// <summary>Draws the border the BorderStyle asks for.</summary>
        internal void DrawBorder(Graphics g, Rectangle rect)
        {
            Color color = mAppearance != null && !mAppearance.BorderColor.IsEmpty ? mAppearance.BorderColor : SystemColors.ControlDark;
            switch (mBorderStyle)
            {
                case UIElementBorderStyle.None:
                    return;
                case UIElementBorderStyle.Dotted:
                    ControlPaint.DrawBorder(g, rect, color, ButtonBorderStyle.Dotted);
                    return;
                case UIElementBorderStyle.RaisedSoft:
                    ControlPaint.DrawBorder3D(g, rect, Border3DStyle.RaisedInner);
                    return;
                default:
                    ControlPaint.DrawBorder(g, rect, color, ButtonBorderStyle.Solid);
                    return;
            }
        }

        void ISupportInitialize.BeginInit() { OnBeginInit(); }

        void ISupportInitialize.EndInit() { OnEndInit(); }

        internal virtual void OnBeginInit() { }

        internal virtual void OnEndInit() { }
    }
}
