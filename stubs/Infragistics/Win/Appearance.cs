// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): appearance objects.
// Plain holders of colours, fonts, images and alignments that the stand-in controls read when they paint.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>Font settings of an appearance; Default values take the control's font.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FontData
    {
        /// <summary>
        /// Only name, size and bold are kept here, while the library's FontData also carries
        /// italic, underline and strikeout settings.
        /// </summary>
        private string mName;
        private float mSizeInPoints;
        private DefaultableBoolean mBold;

        internal event EventHandler Changed;

        public string Name { get { return mName; } set { mName = value; OnChanged(); } }
        public float SizeInPoints { get { return mSizeInPoints; } set { mSizeInPoints = value; OnChanged(); } }
        public DefaultableBoolean Bold { get { return mBold; } set { mBold = value; OnChanged(); } }

        internal bool IsDefault
        {
            get
            {
                return string.IsNullOrEmpty(mName) && mSizeInPoints <= 0 && mBold == DefaultableBoolean.Default;
            }
        }

        /// <summary>The font these settings give over <paramref name="baseFont"/>; the base font itself when nothing is set.</summary>
        internal Font CreateFont(Font baseFont)
        {
            if (IsDefault || baseFont == null)
            {
                return baseFont;
            }
            FontStyle style = baseFont.Style;
            style = Apply(style, FontStyle.Bold, mBold);
            string name = string.IsNullOrEmpty(mName) ? baseFont.FontFamily.Name : mName;
            float size = mSizeInPoints > 0 ? mSizeInPoints : baseFont.SizeInPoints;
            try
            {
                return new Font(name, size, style, GraphicsUnit.Point);
            }
            catch (ArgumentException)
            {
                return baseFont;
            }
        }

        private static FontStyle Apply(FontStyle style, FontStyle flag, DefaultableBoolean value)
        {
            if (value == DefaultableBoolean.True) return style | flag;
            if (value == DefaultableBoolean.False) return style & ~flag;
            return style;
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return IsDefault ? string.Empty : (mName ?? string.Empty) + (mSizeInPoints > 0 ? ", " + mSizeInPoints + "pt" : string.Empty);
        }
    }

    /// <summary>Colours, font, images and alignment of an element. Unset colours are Color.Empty.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Appearance
    {
        private Color mBackColor = Color.Empty, mBackColor2 = Color.Empty, mBackColorDisabled = Color.Empty;
        private Color mForeColor = Color.Empty, mForeColorDisabled = Color.Empty, mBorderColor = Color.Empty;
        private Alpha mBackColorAlpha, mBorderAlpha;
        private GradientStyle mBackGradientStyle;
        private GradientAlignment mBackGradientAlignment;
        private FontData mFontData;
        private object mImage;
        private Image mImageBackground;
        private ImageBackgroundStyle mImageBackgroundStyle;
        private HAlign mImageHAlign, mTextHAlign;
        private VAlign mImageVAlign, mTextVAlign;
        private TextTrimming mTextTrimming;

        /// <summary>Raised when any value changes, so the control showing it can repaint.</summary>
        internal event EventHandler Changed;

        public Appearance() { }

        public Color BackColor { get { return mBackColor; } set { mBackColor = value; OnChanged(); } }
        public Color BackColor2 { get { return mBackColor2; } set { mBackColor2 = value; OnChanged(); } }
        public Color BackColorDisabled { get { return mBackColorDisabled; } set { mBackColorDisabled = value; OnChanged(); } }
        public Alpha BackColorAlpha { get { return mBackColorAlpha; } set { mBackColorAlpha = value; OnChanged(); } }
        public GradientStyle BackGradientStyle { get { return mBackGradientStyle; } set { mBackGradientStyle = value; OnChanged(); } }
        public GradientAlignment BackGradientAlignment { get { return mBackGradientAlignment; } set { mBackGradientAlignment = value; OnChanged(); } }
        public Color BorderColor { get { return mBorderColor; } set { mBorderColor = value; OnChanged(); } }
        public Alpha BorderAlpha { get { return mBorderAlpha; } set { mBorderAlpha = value; OnChanged(); } }
        public Color ForeColor { get { return mForeColor; } set { mForeColor = value; OnChanged(); } }
        public Color ForeColorDisabled { get { return mForeColorDisabled; } set { mForeColorDisabled = value; OnChanged(); } }

        public FontData FontData
        {
            get
            {
                if (mFontData == null)
                {
                    mFontData = new FontData();
                    mFontData.Changed += delegate { OnChanged(); };
                }
                return mFontData;
            }
        }

        /// <summary>An Image, or null.</summary>
        public object Image { get { return mImage; } set { mImage = value; OnChanged(); } }
        public Image ImageBackground { get { return mImageBackground; } set { mImageBackground = value; OnChanged(); } }
        public ImageBackgroundStyle ImageBackgroundStyle { get { return mImageBackgroundStyle; } set { mImageBackgroundStyle = value; OnChanged(); } }
        public HAlign ImageHAlign { get { return mImageHAlign; } set { mImageHAlign = value; OnChanged(); } }
        public VAlign ImageVAlign { get { return mImageVAlign; } set { mImageVAlign = value; OnChanged(); } }
        public HAlign TextHAlign { get { return mTextHAlign; } set { mTextHAlign = value; OnChanged(); } }
        public VAlign TextVAlign { get { return mTextVAlign; } set { mTextVAlign = value; OnChanged(); } }
        public TextTrimming TextTrimming { get { return mTextTrimming; } set { mTextTrimming = value; OnChanged(); } }

        /// <summary>The text alignment by name, as resource files give it.</summary>
        public string TextHAlignAsString
        {
            get { return mTextHAlign.ToString(); }
            set { TextHAlign = (HAlign)Enum.Parse(typeof(HAlign), value, true); }
        }

        public string TextVAlignAsString
        {
            get { return mTextVAlign.ToString(); }
            set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value, true); }
        }

        /// <summary>Names of sub-objects (such as "FontData|") that resources are applied to; kept only.</summary>
        public string ForceApplyResources { get; set; }

        public void ResetBackColor() { BackColor = Color.Empty; }

        public void ResetBackColor2() { BackColor2 = Color.Empty; }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        // ---- helpers used by the stand-in controls when they paint ----

        /// <summary>Values set on <paramref name="over"/> win over those of <paramref name="under"/>.</summary>
        internal static Appearance Merge(params Appearance[] layers)
        {
            Appearance result = new Appearance();
            foreach (Appearance a in layers)
            {
                if (a == null) continue;
                if (!a.mBackColor.IsEmpty) result.mBackColor = a.mBackColor;
                if (!a.mBackColor2.IsEmpty) result.mBackColor2 = a.mBackColor2;
                if (!a.mBackColorDisabled.IsEmpty) result.mBackColorDisabled = a.mBackColorDisabled;
                if (a.mBackColorAlpha != Alpha.Default) result.mBackColorAlpha = a.mBackColorAlpha;
                if (a.mBackGradientStyle != GradientStyle.Default) result.mBackGradientStyle = a.mBackGradientStyle;
                if (!a.mForeColor.IsEmpty) result.mForeColor = a.mForeColor;
                if (!a.mForeColorDisabled.IsEmpty) result.mForeColorDisabled = a.mForeColorDisabled;
                if (!a.mBorderColor.IsEmpty) result.mBorderColor = a.mBorderColor;
                if (a.mImage != null) result.mImage = a.mImage;
                if (a.mImageBackground != null) result.mImageBackground = a.mImageBackground;
                if (a.mImageBackgroundStyle != ImageBackgroundStyle.Default) result.mImageBackgroundStyle = a.mImageBackgroundStyle;
                if (a.mImageHAlign != HAlign.Default) result.mImageHAlign = a.mImageHAlign;
                if (a.mImageVAlign != VAlign.Default) result.mImageVAlign = a.mImageVAlign;
                if (a.mTextHAlign != HAlign.Default) result.mTextHAlign = a.mTextHAlign;
                if (a.mTextVAlign != VAlign.Default) result.mTextVAlign = a.mTextVAlign;
                if (a.mTextTrimming != TextTrimming.Default) result.mTextTrimming = a.mTextTrimming;
                if (a.mFontData != null && !a.mFontData.IsDefault)
                {
                    FontData f = result.FontData;
                    if (!string.IsNullOrEmpty(a.mFontData.Name)) f.Name = a.mFontData.Name;
                    if (a.mFontData.SizeInPoints > 0) f.SizeInPoints = a.mFontData.SizeInPoints;
                    if (a.mFontData.Bold != DefaultableBoolean.Default) f.Bold = a.mFontData.Bold;
                }
            }
            return result;
        }

        internal Image ImageValue { get { return mImage as Image; } }

        internal bool HasFont { get { return mFontData != null && !mFontData.IsDefault; } }

        /// <summary>Fills <paramref name="rect"/> with the back colour (and gradient) and draws the background image.</summary>
        internal void DrawBackground(Graphics g, Rectangle rect, bool enabled)
        {
            if (rect.Width <= 0 || rect.Height <= 0) return;
            Color back = !enabled && !mBackColorDisabled.IsEmpty ? mBackColorDisabled : mBackColor;
            // Of the Alpha values only Transparent has an effect: any other draws the colour as it
            // is, while the library can also blend it by an alpha level.
            if (mBackColorAlpha == Alpha.Transparent) back = Color.Empty;
            if (!back.IsEmpty && back.A > 0)
            {
                if (!mBackColor2.IsEmpty && mBackGradientStyle != GradientStyle.Default)
                {
                    // Any gradient style other than Horizontal is drawn here as a vertical linear
                    // gradient between the two back colours. The library draws each gradient style
                    // as its name describes.
                    LinearGradientMode mode = mBackGradientStyle == GradientStyle.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;
                    using (LinearGradientBrush brush = new LinearGradientBrush(rect, back, mBackColor2, mode))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
                else
                {
                    using (SolidBrush brush = new SolidBrush(back))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
            }
            if (mImageBackground != null)
            {
                switch (mImageBackgroundStyle)
                {
                    case ImageBackgroundStyle.Tiled:
                        using (TextureBrush tb = new TextureBrush(mImageBackground, WrapMode.Tile))
                        {
                            tb.TranslateTransform(rect.X, rect.Y);
                            g.FillRectangle(tb, rect);
                        }
                        break;
                    case ImageBackgroundStyle.Centered:
                        g.DrawImage(mImageBackground, rect.X + (rect.Width - mImageBackground.Width) / 2, rect.Y + (rect.Height - mImageBackground.Height) / 2, mImageBackground.Width, mImageBackground.Height);
                        break;
                    default:
                        g.DrawImage(mImageBackground, rect);
                        break;
                }
            }
        }

        internal ContentAlignment TextAlignment(ContentAlignment fallback)
        {
            return ToContentAlignment(mTextHAlign, mTextVAlign, fallback);
        }

        internal static ContentAlignment ToContentAlignment(HAlign h, VAlign v, ContentAlignment fallback)
        {
            int col = h == HAlign.Center ? 1 : h == HAlign.Right ? 2 : h == HAlign.Left ? 0 : ((int)Math.Log((int)fallback, 2)) % 4;
            int row = v == VAlign.Top ? 0 : v == VAlign.Middle ? 1 : ((int)Math.Log((int)fallback, 2)) / 4;
            return (ContentAlignment)(1 << (row * 4 + col));
        }

        /// <summary>Draws <paramref name="text"/> (and the image, if any) in <paramref name="rect"/> with this appearance.</summary>
        internal void DrawContent(Graphics g, Rectangle rect, string text, Font font, Color defaultForeColor, bool enabled, ContentAlignment defaultAlign)
        {
            Image image = ImageValue;
            if (image != null)
            {
                ContentAlignment ia = ToContentAlignment(mImageHAlign, mImageVAlign, ContentAlignment.MiddleLeft);
                Rectangle ir = Align(new Size(Math.Min(image.Width, rect.Width), Math.Min(image.Height, rect.Height)), rect, ia);
                g.DrawImage(image, ir);
                if (mImageHAlign != HAlign.Right && mImageHAlign != HAlign.Center)
                {
                    rect = new Rectangle(ir.Right + 2, rect.Y, Math.Max(0, rect.Right - ir.Right - 2), rect.Height);
                }
            }
            if (string.IsNullOrEmpty(text)) return;
            Color fore = !enabled ? (!mForeColorDisabled.IsEmpty ? mForeColorDisabled : SystemColors.GrayText) : (!mForeColor.IsEmpty ? mForeColor : defaultForeColor);
            Font f = HasFont ? FontData.CreateFont(font) : font;
            TextFormatFlags flags = TextFormatFlags.NoPrefix | ToTextFlags(TextAlignment(defaultAlign));
            flags |= mTextTrimming == TextTrimming.EllipsisCharacter ? TextFormatFlags.EndEllipsis : TextFormatFlags.WordBreak;
            TextRenderer.DrawText(g, text, f, rect, fore, flags);
            if (!ReferenceEquals(f, font)) f.Dispose();
        }

        internal static TextFormatFlags ToTextFlags(ContentAlignment a)
        {
            TextFormatFlags flags = 0;
            switch (a)
            {
                case ContentAlignment.TopLeft: flags = TextFormatFlags.Top | TextFormatFlags.Left; break;
                case ContentAlignment.TopCenter: flags = TextFormatFlags.Top | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.TopRight: flags = TextFormatFlags.Top | TextFormatFlags.Right; break;
                case ContentAlignment.MiddleLeft: flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left; break;
                case ContentAlignment.MiddleCenter: flags = TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.MiddleRight: flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Right; break;
                case ContentAlignment.BottomLeft: flags = TextFormatFlags.Bottom | TextFormatFlags.Left; break;
                case ContentAlignment.BottomCenter: flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter; break;
                default: flags = TextFormatFlags.Bottom | TextFormatFlags.Right; break;
            }
            return flags;
        }

        internal static Rectangle Align(Size size, Rectangle rect, ContentAlignment a)
        {
            int x = rect.X, y = rect.Y;
            int bits = (int)Math.Log((int)a, 2);
            int col = bits % 4, row = bits / 4;
            if (col == 1) x = rect.X + (rect.Width - size.Width) / 2;
            else if (col == 2) x = rect.Right - size.Width;
            if (row == 1) y = rect.Y + (rect.Height - size.Height) / 2;
            else if (row == 2) y = rect.Bottom - size.Height;
            return new Rectangle(new Point(x, y), size);
        }
    }
}
