using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using Infragistics.Win;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Shared.Controls.BaseControls
{
    /// <summary>
    /// This class is the base class for all the controls in this assembly
    /// It declares the default context help ID
    /// </summary>
    public class BaseControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// This is the default context help ID - we want to override this in child controls.
        /// </summary>
        protected static readonly int DefaultContextHelpID = 0;
        /// <summary>
        /// Derived controls pass their own ID through the chained constructor or set ContextHelpID
        /// later.
        /// </summary>
        private int mContextHelpID = DefaultContextHelpID;
        private bool mbTransparentBackground = false;
        private BackgroundStyle mBackgroundStyle = BackgroundStyle.Color;

        private System.ComponentModel.IContainer components = null;

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public BaseControl() :
            this(DefaultContextHelpID)
        {
        }

        /// <summary>
        /// This constructor allows derived controls to set the context help ID via the
        /// chained constructors.
        /// </summary>
        /// <param name="contextHelpID">Context help ID</param>
        public BaseControl(int contextHelpID)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            mContextHelpID = contextHelpID;
            // The background is recalculated whenever the Office 2007 colour scheme changes.
            Office2007ColorTable.ColorSchemeChanged +=
                new EventHandler(Office2007ColorTable_ColorSchemeChanged);
        }

        #endregion

        #region properties

        /// <summary>
        /// The ContextHelpID specifies the help topic that will be displayed when
        /// the user requests help for this control
        /// </summary>
        [Browsable(true),Category("Misc"),
         Description("The ID of the help to launch for this control.")]
        public int ContextHelpID
        {
            get { return mContextHelpID; }
            set { mContextHelpID = value; }
        }

        /// <summary>
        /// Sets the background to transparent
        /// </summary>
        [Browsable(true),Category("Misc"),
         Description("Sets the background colour to transparent.")]
        public bool TransparentBackground
        {
            get { return mbTransparentBackground; }
            set
            {
                mbTransparentBackground = value;
                // The new value is applied at once. FormBackgroundStyle only stores its value,
                // which takes effect at the next load, transparency change or scheme change.
                UpdateBackground();
            }
        }

        /// <summary>
        /// Sets the style of the background
        /// </summary>
        [Browsable(true),Category("Misc"),
         Description("Sets the style of the background.")]
        public BackgroundStyle FormBackgroundStyle
        {
            get { return mBackgroundStyle; }
            set { mBackgroundStyle = value; }
        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Performed when the control is loaded
        /// </summary>
        /// <param name="e">Unused</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // This runs after base.OnLoad, so property values set at design time are already in
            // place when the background is first applied.
            UpdateBackground();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Updates the control background according to the selected background style.
        /// </summary>
        protected void UpdateBackground()
        {
            Image backgroundImage = null;
            Color backgroundColour = SystemColors.Window;

            // Transparency overrides the background style and skips all scheme handling.
            if (mbTransparentBackground)
            {
                BackColor = Color.Transparent;
                BackgroundImage = null;
                return;
            }

            // Any failure, such as a missing embedded image, is swallowed and leaves the current
            // background as it was.
            try
            {
                // The Blue and Black schemes share the blue glow and colour; every other scheme
                // uses the silver ones.
                if ((Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue)
                    || (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black))
                {
                    if (mBackgroundStyle == BackgroundStyle.Image)
                    {
                        // GetManifestResourceStream returns null when the name does not match an
                        // embedded resource, and Image.FromStream then throws into the catch
                        // below.
                        backgroundImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                            "TALLENEX.Shared.Controls.Images.Office2007Glow.png"));
                    }
                    else
                    {
                        backgroundColour = UserInterface.Office2007BlueBackColour;
                    }
                }
                else
                {
                    if (mBackgroundStyle == BackgroundStyle.Image)
                    {
                        backgroundImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.Office2007SilverGlow.png"));
                    }
                    else
                    {
                        backgroundColour = UserInterface.Office2007SilverBlackBackColour;
                    }
                }

                // Color replaces the image with the scheme colour. Image and None leave BackColor
                // unchanged.
                switch (mBackgroundStyle)
                {
                    case BackgroundStyle.Color :
                        {
                            BackColor = backgroundColour;
                            BackgroundImage = null;
                            break;
                        }

                    case BackgroundStyle.Image :
                        {
                            // When no image was produced, any existing BackgroundImage is kept.
                            if (backgroundImage != null)
                            {
                                BackgroundImage = backgroundImage;
                            }

                            break;
                        }

                    case BackgroundStyle.None :
                        {
                            BackgroundImage = null;

                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overriden base class method handles invocation of help topics by pressing F1 key or 
        /// using the "?" help icon on the form.
        /// </summary>
        /// <param name="hevent">Help event arguments</param>
        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            // Check if we have a topic ID other than the default
            if (mContextHelpID != UserInterface.DefaultContextHelpID)
            {
                // Help is shown only when the ID differs from UserInterface.DefaultContextHelpID.
                StrucadHelp.ShowHelp(this, mContextHelpID);

                // Marking the event handled stops Windows Forms passing the request on to the
                // parent control, so the parent does not also show help.
                hevent.Handled = true;
            }

            // The base call still raises HelpRequested for any subscribers.
            base.OnHelpRequested(hevent);
        }

        #endregion

        #region Enums

        /// <summary>
        /// Enum to define the type of background style
        /// </summary>
        public enum BackgroundStyle
        {
            Color,

            Image,

            None
        }

        #endregion

        #region EventHandlers

        private void Office2007ColorTable_ColorSchemeChanged(object sender, EventArgs e)
        {
            UpdateBackground();
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                Office2007ColorTable.ColorSchemeChanged -=
                    new EventHandler(Office2007ColorTable_ColorSchemeChanged);
            }
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Code generated by Windows Forms Designer

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseControl));
            this.SuspendLayout();
            // 
            // BaseControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "BaseControl";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
