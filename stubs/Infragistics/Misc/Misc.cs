// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.Misc): button, label, group box,
// drop down button and the flow layout manager, over the plain Windows Forms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Layout;

namespace Infragistics.Win.Misc
{
    /// <summary>A push button whose appearance gives its colours, font and image.</summary>
    public class UltraButton : Button, ISupportInitialize
    {
        private Appearance mAppearance;
        private bool mAcceptsFocus = true;

        public UltraButton()
        {
            UseVisualStyleBackColor = true;
        }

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
                mAppearance.Changed += delegate { ApplyAppearance(); };
                ApplyAppearance();
            }
        }

        /// <summary>
        /// ButtonStyle, UseHotTracking and UseOsThemes are only stored in this stub and never
        /// change how the button draws, whereas the suite's button uses them to pick its drawing
        /// style, hot tracking and themed look.
        /// </summary>
        public UIElementButtonStyle ButtonStyle { get; set; }

        public DefaultableBoolean UseHotTracking { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>False keeps the button from taking the focus when clicked.</summary>
        public bool AcceptsFocus
        {
            get { return mAcceptsFocus; }
            set
            {
                mAcceptsFocus = value;
                SetStyle(ControlStyles.Selectable, value);
            }
        }

        private void ApplyAppearance()
        {
            Appearance a = mAppearance;
            if (!a.BackColor.IsEmpty)
            {
                BackColor = a.BackColor;
                UseVisualStyleBackColor = false;
            }
            if (!a.ForeColor.IsEmpty) ForeColor = a.ForeColor;
            Image = a.ImageValue;
            BackgroundImage = a.ImageBackground;
            BackgroundImageLayout = a.ImageBackgroundStyle == ImageBackgroundStyle.Tiled ? ImageLayout.Tile
                : a.ImageBackgroundStyle == ImageBackgroundStyle.Centered ? ImageLayout.Center : ImageLayout.Stretch;
            TextAlign = a.TextAlignment(ContentAlignment.MiddleCenter);
            ImageAlign = Appearance.ToContentAlignment(a.ImageHAlign, a.ImageVAlign, ContentAlignment.MiddleLeft);
            if (Image != null && a.ImageHAlign == HAlign.Default) TextImageRelation = TextImageRelation.ImageBeforeText;
            if (a.HasFont) Font = a.FontData.CreateFont(Font);
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A button whose arrow part drops down a menu; the callers set only its look.</summary>
    public class UltraDropDownButton : UltraButton
    {
    }

    /// <summary>A label that draws its appearance: background, image and aligned text.</summary>
    public class UltraLabel : UltraControlBase
    {
        private Size mPadding;
        private Size mImageSize;
        private bool mAutoSize;

        public UltraLabel()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            TabStop = false;
        }

        protected override Size DefaultSize { get { return new Size(100, 23); } }

        /// <summary>
        /// BorderStyleInner is stored but never drawn in this stub, since OnPaint draws only the
        /// outer border, while the suite's label draws both borders.
        /// </summary>
        public UIElementBorderStyle BorderStyleInner { get; set; }

        public UIElementBorderStyle BorderStyleOuter { get; set; }

        /// <summary>Space between the border and the content.</summary>
        public new Size Padding
        {
            get { return mPadding; }
            set { mPadding = value; Invalidate(); }
        }

        public Size ImageSize
        {
            get { return mImageSize; }
            set { mImageSize = value; Invalidate(); }
        }

        public override bool AutoSize
        {
            get { return mAutoSize; }
            set
            {
                mAutoSize = value;
                if (value) Size = GetPreferredSize(Size.Empty);
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                if (mAutoSize) Size = GetPreferredSize(Size.Empty);
                Invalidate();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size text = TextRenderer.MeasureText(Text ?? string.Empty, ResolvedFont);
            Image image = PeekAppearance == null ? null : PeekAppearance.ImageValue;
            int imageWidth = image == null ? 0 : (mImageSize.IsEmpty ? image.Width : mImageSize.Width) + 2;
            int imageHeight = image == null ? 0 : (mImageSize.IsEmpty ? image.Height : mImageSize.Height);
            return new Size(text.Width + imageWidth + 2 * mPadding.Width + 4, Math.Max(text.Height, imageHeight) + 2 * mPadding.Height + 4);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = ClientRectangle;
            Appearance a = Appearance;
            a.DrawBackground(e.Graphics, rect, Enabled);
            Rectangle content = Rectangle.Inflate(rect, -mPadding.Width - 1, -mPadding.Height - 1);
            Image image = a.ImageValue;
            if (image != null)
            {
                Size size = mImageSize.IsEmpty ? image.Size : mImageSize;
                ContentAlignment ia = Appearance.ToContentAlignment(a.ImageHAlign, a.ImageVAlign, ContentAlignment.MiddleLeft);
                Rectangle ir = Appearance.Align(size, content, ia);
                e.Graphics.DrawImage(image, ir);
                if (ia == ContentAlignment.TopLeft || ia == ContentAlignment.MiddleLeft || ia == ContentAlignment.BottomLeft)
                {
                    content = new Rectangle(ir.Right + 2, content.Y, Math.Max(0, content.Right - ir.Right - 2), content.Height);
                }
            }
            if (!string.IsNullOrEmpty(Text))
            {
                Color fore = Enabled ? ResolvedForeColor : (a.ForeColorDisabled.IsEmpty ? SystemColors.GrayText : a.ForeColorDisabled);
                TextFormatFlags flags = Appearance.ToTextFlags(a.TextAlignment(ContentAlignment.TopLeft)) | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
                if (a.TextTrimming == TextTrimming.EllipsisCharacter) flags = (flags & ~TextFormatFlags.WordBreak) | TextFormatFlags.EndEllipsis;
                TextRenderer.DrawText(e.Graphics, Text, ResolvedFont, content, fore, flags);
            }
            if (BorderStyleOuter != UIElementBorderStyle.Default && BorderStyleOuter != UIElementBorderStyle.None)
            {
                ControlPaint.DrawBorder(e.Graphics, rect, a.BorderColor.IsEmpty ? SystemColors.ControlDark : a.BorderColor, BorderStyleOuter == UIElementBorderStyle.Dotted ? ButtonBorderStyle.Dotted : ButtonBorderStyle.Solid);
            }
            else
            {
                DrawBorder(e.Graphics, rect);
            }
        }
    }

    /// <summary>A group box of the suite; the callers use it as a plain group box.</summary>
    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        /// <summary>
        /// This group box is a plain framework group box with no appearance, header or view style
        /// settings, unlike the suite's group box.
        /// </summary>
        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    /// <summary>Lays out the child controls of a container one after another in rows, wrapping at its width.</summary>
    public class UltraFlowLayoutManager : Component, ISupportInitialize
    {
        private Control mContainer;

        public UltraFlowLayoutManager(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public Control ContainerControl
        {
            get { return mContainer; }
            set
            {
                if (mContainer != null)
                {
                    mContainer.Layout -= OnContainerLayout;
                    mContainer.ControlAdded -= OnContainerChanged;
                    mContainer.ControlRemoved -= OnContainerChanged;
                }
                mContainer = value;
                if (mContainer != null)
                {
                    mContainer.Layout += OnContainerLayout;
                    mContainer.ControlAdded += OnContainerChanged;
                    mContainer.ControlRemoved += OnContainerChanged;
                    PerformLayout();
                }
            }
        }

        /// <summary>
        /// The stub's DefaultableFlowLayoutAlignment has no Far value, so rows and columns can only
        /// start at the near edge or be centred, unlike the suite's enum, which also has Far.
        /// </summary>
        public DefaultableFlowLayoutAlignment HorizontalAlignment { get; set; }

        public DefaultableFlowLayoutAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Only VerticalGap spaces the rows here, and controls in a row touch with no horizontal
        /// space, whereas the suite's flow layout manager also has a HorizontalGap setting.
        /// </summary>
        public int VerticalGap { get; set; }

        private void OnContainerChanged(object sender, ControlEventArgs e) { PerformLayout(); }

        private void OnContainerLayout(object sender, LayoutEventArgs e) { PerformLayout(); }

        /// <summary>Places the visible children in rows: each row aligned horizontally, the rows aligned vertically.</summary>
        internal void PerformLayout()
        {
            if (mContainer == null || mLayingOut) return;
            mLayingOut = true;
            try
            {
                LayOut();
            }
            finally
            {
                mLayingOut = false;
            }
        }

        private bool mLayingOut;

        private void LayOut()
        {
            Rectangle area = mContainer.DisplayRectangle;
            var rows = new System.Collections.Generic.List<System.Collections.Generic.List<Control>>();
            var current = new System.Collections.Generic.List<Control>();
            int x = 0;
            foreach (Control c in mContainer.Controls)
            {
                if (!c.Visible) continue;
                if (current.Count > 0 && x + c.Width > area.Width)
                {
                    rows.Add(current);
                    current = new System.Collections.Generic.List<Control>();
                    x = 0;
                }
                current.Add(c);
                x += c.Width + 0;
            }
            if (current.Count > 0) rows.Add(current);
            int total = 0;
            foreach (var row in rows) total += RowHeight(row) + VerticalGap;
            int y = area.Y;
            if (VerticalAlignment == DefaultableFlowLayoutAlignment.Center) y += Math.Max(0, (area.Height - total) / 2);
            foreach (var row in rows)
            {
                int width = -0;
                foreach (Control c in row) width += c.Width + 0;
                int left = area.X;
                if (HorizontalAlignment == DefaultableFlowLayoutAlignment.Center) left += Math.Max(0, (area.Width - width) / 2);
                foreach (Control c in row)
                {
                    c.Location = new Point(left, y);
                    left += c.Width + 0;
                }
                y += RowHeight(row) + VerticalGap;
            }
        }

        private static int RowHeight(System.Collections.Generic.List<Control> row)
        {
            int h = 0;
            foreach (Control c in row) h = Math.Max(h, c.Height);
            return h;
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { PerformLayout(); }
    }
}

namespace Infragistics.Win.Layout
{
    public enum DefaultableFlowLayoutAlignment { Default, Near, Center }
}
