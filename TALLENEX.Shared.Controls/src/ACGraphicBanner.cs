/*
 * Displays a banner made of two Infragistics labels: the left label carries the banner text and an
 * optional icon, and the right label carries an optional image. Both labels share a background
 * image chosen by the global Office 2007 color scheme. The constructor builds the labels,
 * subscribes to the static scheme-changed event and applies the current scheme at once; Dispose
 * removes that subscription. On Load, any background whose height differs from its label is
 * switched from tiled to stretched. Most layout and image members are write-only setters that pass
 * their value straight to one of the two labels.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.StruCad;
using Infragistics.Win;
using Infragistics.Win.Misc;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// A flexible, dynamic control which allows an icon to placed on the left side and right side of the label it adopts
    /// </summary>
    public class ACGraphicBanner : System.Windows.Forms.UserControl
    {
        #region CONSTANTS
        /// <summary>
        /// Used as a point size, since it is applied through FontData.SizeInPoints when LabelValue
        /// is set.
        /// </summary>
        private static readonly int DefaultApplicationLargeFontSize = 12;
        #endregion

        #region MEMBERS
        /// <summary>
        /// Holds the banner text and the left icon; every text, font, color and icon member reads
        /// or writes whichever label this field currently holds.
        /// </summary>
        private ACUltraLabel mLeftIconLabel;
        private ACUltraLabel mRightIconLabel;
        private System.ComponentModel.IContainer components = null;
        #endregion ~MEMBERS

        #region SET/GETTERS
        /// <summary>
        /// The label text the banner is to display
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The label text the banner is to display")]
        [System.ComponentModel.Localizable(true)]
        public string LabelValue
        {
            // The text is stored on the left label, so getting it needs no separate field.
            get { return mLeftIconLabel.Text; }
            set
            {
                // The stored font size is applied only here, so a FontSize change reaches the
                // screen only on the next LabelValue assignment.
                mLeftIconLabel.Appearance.FontData.SizeInPoints = this.mFontSize;
                mLeftIconLabel.AutoSize = true;
                mLeftIconLabel.Text = value;
                // Refresh repaints the label right away, and Invalidate also queues a repaint of
                // the banner so a resized auto-sized label is redrawn in place.
                mLeftIconLabel.Refresh();
                Invalidate();
            }
        }

        /// <summary>
        /// The font size of the label text
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The font size of the label text")]
        public int FontSize
        {
            get { return this.mFontSize; }
            // Only stores the size; the label keeps its current font until LabelValue is set
            // again.
            set { this.mFontSize = value; }
        }

        /// <summary>
        /// The color of the banner label
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The color of the banner label")]
        public Color TextColor
        {
            get { return mLeftIconLabel.Appearance.ForeColor; }

            set { mLeftIconLabel.Appearance.ForeColor = value; }
        }

        /// <summary>
        /// The background image to be displayed when the blue theme is employed
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The background image to be displayed when the blue theme is employed")]
        public Image BackgroundImageBlue
        {
            set
            {
                // The image is ignored unless the current scheme is Blue or Aqua, so the designer
                // can set all three theme images and only the matching one takes effect.
                if (Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue ||
                    Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Aqua)
                {
                    // Both labels get the same background, so the banner looks like one strip.
                    mLeftIconLabel.Appearance.ImageBackground = value;
                    mRightIconLabel.Appearance.ImageBackground = value;
                }
            }
        }

        /// <summary>
        /// The background image to be displayed when the black theme is employed
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The background image to be displayed when the black theme is employed")]
        public Image BackgroundImageBlack
        {
            set
            {
                // Applies only under the Black scheme; under any other scheme the value is
                // discarded and not kept for later.
                if (Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black)
                {
                    mLeftIconLabel.Appearance.ImageBackground = value;
                    mRightIconLabel.Appearance.ImageBackground = value;
                }
            }
        }

        /// <summary>
        /// The background image to be displayed when the silver theme is employed
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The background image to be displayed when the silver theme is employed")]
        public Image BackgroundImageSilver
        {
            set
            {
                // Applies only under the Silver scheme, in the same way as the Black and Blue
                // setters.
                if (Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Silver)
                {
                    mLeftIconLabel.Appearance.ImageBackground = value;
                    mRightIconLabel.Appearance.ImageBackground = value;
                }
            }
        }

        /// <summary>
        /// The image to be shown on the left of the banner label
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The image to be shown on the left of the banner label")]
        public Image IconImage
        {
            get { return mLeftIconLabel.Appearance.Image as Image; }
            set
            {
                mLeftIconLabel.Appearance.Image = value;
                // The image size is taken from the image itself, so a 32x32 icon is shown at
                // 32x32; a null clears the image but leaves the last ImageSize in place.
                if (value != null)
                {
                    mLeftIconLabel.ImageSize = new Size(value.Width, value.Height);
                }
            }
        }

        /// <summary>
        /// The image to be displayed when possible on the right of the banner label
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The image to be displayed when possible on the right of the banner label")]
        public Image RightPanelImage
        {
            set
            {
                // A null value is ignored, so the right image cannot be cleared through this
                // setter.
                if (value != null)
                {
                    mRightIconLabel.ImageSize = new Size(value.Width, value.Height);
                    mRightIconLabel.Appearance.Image = value;
                }
            }
        }
        /// <summary>
        /// The image style to be used on the image on the right of the banner
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The image style to be used on the image on the right of the banner")]
        public ImageBackgroundStyle RightPanelImageStyle
        {
            // Overrides the Tiled style from InitializeComponent; ACGraphicBanner_Load may still
            // replace it with Stretched when the background height differs from the label height.
            set { mRightIconLabel.Appearance.ImageBackgroundStyle = value; }
        }

        public HAlign HorizontalIconImageAlignment
        {
            set { mLeftIconLabel.Appearance.ImageHAlign = value; }
        }

        public VAlign VerticalIconImageAlignment
        {
            set { mLeftIconLabel.Appearance.ImageVAlign = value; }
        }

        public HAlign RightPanelHorizontalTextAlignment
        {
            set { mRightIconLabel.Appearance.TextHAlign = value; }
        }

        public bool LeftPanelOnly
        {
            set
            {
                // True lets the left label fill the banner while the right label keeps its own
                // width on the right edge; false lets the left label keep its width while the
                // right label fills the rest.
                if (value)
                {
                    mLeftIconLabel.Dock = System.Windows.Forms.DockStyle.Fill;
                    mRightIconLabel.Dock = System.Windows.Forms.DockStyle.Right;
                }
                else
                {
                    mLeftIconLabel.Dock = System.Windows.Forms.DockStyle.Left;
                    mRightIconLabel.Dock = System.Windows.Forms.DockStyle.Fill;
                }
            }
        }

        /// <summary>
        /// The text alignment mode of the banner label text
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("The text alignment mode of the banner label text")]
        public HAlign LeftPanelHorizontalTextAlignment
        {
            set { mLeftIconLabel.Appearance.TextHAlign = value; }
        }

        public VAlign RightPanelVerticalTextAlignment
        {
            set { mRightIconLabel.Appearance.TextVAlign = value; }
        }

        public VAlign LeftPanelVerticalTextAlignment
        {
            set { mLeftIconLabel.Appearance.TextVAlign = value; }
        }

        public ACUltraLabel TextLabel
        {
            get { return this.mLeftIconLabel; }
            // Replaces only the field reference; the new label is not added to Controls here.
            set { this.mLeftIconLabel = value; }
        }

        /// <summary>
        /// Starts at 12 points, the size LabelValue applies unless FontSize is changed first.
        /// </summary>
        private int mFontSize = DefaultApplicationLargeFontSize;
        #endregion

        #region EVENT HANDLERS
        /// <summary>
        /// Runs once the control loads, after the designer and any property setters have assigned
        /// background images.
        /// </summary>
        private void ACGraphicBanner_Load(object sender, EventArgs e)
        {
            // For example, a 40-pixel-tall background on a 32-pixel-tall label is switched from
            // the designer's Tiled style to Stretched so it fits the label height.
            if (mRightIconLabel.Appearance.ImageBackground.Height != mRightIconLabel.Height)
            {
                mRightIconLabel.Appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
            }
            if (mLeftIconLabel.Appearance.ImageBackground.Height != mLeftIconLabel.Height)
            {
                mLeftIconLabel.Appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
            }
        }

        private void Office2007ColorTable_ColorSchemeChanged(object sender, EventArgs e)
        {
            // Each call loads fresh preset images; the property setters then check the scheme
            // again before applying them.
            if (Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue ||
                Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Aqua)
            {
                BackgroundImageBlue = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AquaMarble);
            }
            else
            {
                // Both setters receive the same Black preset, but each applies it only when its
                // own scheme is active, so at most one takes effect; under any other scheme
                // neither does.
                BackgroundImageBlack = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.Black);
                BackgroundImageSilver = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.Black);
            }

        }
        #endregion ~EVENT HANDLERS

        #region CONSTRUCTORS
        /// <summary>
        /// A UserControl object that may contain an icon image placed at either the left or right of a label
        /// </summary>
        public ACGraphicBanner()
        {
            InitializeComponent();
            //Add the colour scheme changed event handler
            Office2007ColorTable.ColorSchemeChanged +=
                new EventHandler(Office2007ColorTable_ColorSchemeChanged);
            // Called once directly because the event fires only on later scheme changes, so the
            // scheme active at construction must be applied here.
            Office2007ColorTable_ColorSchemeChanged(this, EventArgs.Empty);
        }
        #endregion ~CONSTRUCTORS

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The event is static, so without this removal it would keep the disposed control
                // reachable and keep calling it; a new delegate with the same target and method
                // matches the one added.
                Office2007ColorTable.ColorSchemeChanged -=
                    new EventHandler(Office2007ColorTable_ColorSchemeChanged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base disposal runs last, after the event handler and components are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ACGraphicBanner));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.mRightIconLabel = new ACUltraLabel();
            this.mLeftIconLabel = new ACUltraLabel();
            this.SuspendLayout();
            // 
            // mRightIconLabel
            // 
            appearance1.ImageBackground = ((Image)(resources.GetObject("appearance1.ImageBackground")));
            appearance1.ImageBackgroundStyle = ImageBackgroundStyle.Tiled;
            appearance1.ImageHAlign = HAlign.Right;
            appearance1.ImageVAlign = VAlign.Top;
            resources.ApplyResources(appearance1, "appearance1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForceApplyResources = "FontData|";
            this.mRightIconLabel.Appearance = appearance1;
            resources.ApplyResources(this.mRightIconLabel, "mRightIconLabel");
            this.mRightIconLabel.BorderStyleOuter = UIElementBorderStyle.None;
            this.mRightIconLabel.Name = "mRightIconLabel";
            this.mRightIconLabel.TabStop = true;
            // 
            // mLeftIconLabel
            // 
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ImageBackground = ((Image)(resources.GetObject("appearance2.ImageBackground")));
            appearance2.ImageBackgroundStyle = ImageBackgroundStyle.Tiled;
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.mLeftIconLabel.Appearance = appearance2;
            resources.ApplyResources(this.mLeftIconLabel, "mLeftIconLabel");
            this.mLeftIconLabel.BorderStyleOuter = UIElementBorderStyle.None;
            this.mLeftIconLabel.Name = "mLeftIconLabel";
            this.mLeftIconLabel.Padding = new Size(2, 2);
            this.mLeftIconLabel.TabStop = true;
            // 
            // ACGraphicBanner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.mRightIconLabel);
            this.Controls.Add(this.mLeftIconLabel);
            this.DoubleBuffered = true;
            this.Name = "ACGraphicBanner";
            this.Load += new EventHandler(this.ACGraphicBanner_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion ~Component Designer generated code
    }
}
