/*
 * Gives every form a colour or image background that follows the Infragistics Office 2007 colour
 * scheme, and keeps process-wide lists of open forms and of the last size and location of each
 * modal form type. The constructor applies the background once and subscribes to the static
 * scheme-changed event, which Dispose unsubscribes. The Load handler registers the form, restores
 * a saved size and location and marks the form loaded; the FormClosing handler unregisters it and
 * saves its size and location. Both handlers are wired in InitializeComponent, so derived forms
 * get them without extra code.
 */
namespace TALLENEX.Shared.Controls.Forms
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

	using TALLENEX.Shared.StruCad;

    using Constants = TALLENEX.Shared.StruCad.Constants;
	
	public class BaseFormLite : Form
	{
        /// <summary>
        /// Shared by all forms in the process: a form is added when it loads and removed when it
        /// starts closing.
        /// </summary>
        public static List<Form> mOpenStrucadForms = new List<Form>();
        /// <summary>
        /// Holds at most one entry per form type, since FormClosing updates a matching entry before
        /// it adds a new one.
        /// </summary>
        public static List<FormSizeLocationInfo> mStrucadFormInfo = new List<FormSizeLocationInfo>();

        public enum BackgroundStyle
        {
            Color,
            Image,
            None
        }

		#region Construction
        public BaseFormLite()
        {
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

            // Runs before any caller can set FormBackgroundStyle, so the default Color style is
            // applied here.
            this.SetColour();

            // event will colour form with each color set change.
            Infragistics.Win.Office2007ColorTable.ColorSchemeChanged += Office2007ColorTable_ColorSchemeChanged;
		}

		#endregion

		private BackgroundStyle mBackgroundStyle = BackgroundStyle.Color;
		private bool mbLoaded = false;

		private System.ComponentModel.IContainer components = null;

		#region Properties


		/// <summary>
		/// Returns the loaded status of the form - this is only set once form has been fully instantiated.  This
		/// is helpful for overridden events that effect state (such as resteoring settings for grids).
		/// </summary>
		protected internal bool Loaded
		{
			get
			{
				return mbLoaded;
			}
		}



		/// <summary>
		/// Whether to set the back ground to some colour or supplied image or nothing at all
		/// </summary>
		public BackgroundStyle FormBackgroundStyle
		{
			get
			{
				return mBackgroundStyle;
			}
			set
			{
				// The setter does not reapply the background; the new style shows on the next
				// colour scheme change.
				mBackgroundStyle = value;
			}
		}


		#endregion


        private void SetColour()
        {
            // Any exception, such as a failed image resource load, is swallowed and leaves the
            // form's background as it was.
            try
            {
                Image backgroundImage = null;

                Color backgroundColor = SystemColors.Window;

                // Maps the Office 2007 scheme onto the 2010 colour table: Blue or Default gives
                // Blue, Black gives Black, and anything else gives Silver. It also picks the
                // matching glow image or back colour.
                if ((Infragistics.Win.Office2007ColorTable.ColorScheme == Infragistics.Win.Office2007ColorScheme.Blue)
                    || (Infragistics.Win.Office2007ColorTable.ColorScheme == Infragistics.Win.Office2007ColorScheme.Default))
                {
                    Infragistics.Win.Office2010ColorTable.ColorScheme = Infragistics.Win.Office2010ColorScheme.Blue;
                    if (mBackgroundStyle == BackgroundStyle.Image)
                    {
                        backgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.Office2007Glow.png"));
                    }
                    else
                    {
                        backgroundColor = Constants.UserInterface.Office2007BlueBackColour;
                    }
                }
                else
                {
                    if (Infragistics.Win.Office2007ColorTable.ColorScheme == Infragistics.Win.Office2007ColorScheme.Black)
                    {
                        Infragistics.Win.Office2010ColorTable.ColorScheme = Infragistics.Win.Office2010ColorScheme.Black;
                    }
                    else
                    {
                        Infragistics.Win.Office2010ColorTable.ColorScheme = Infragistics.Win.Office2010ColorScheme.Silver;
                    }
                    if (mBackgroundStyle == BackgroundStyle.Image)
                    {
                        backgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.Office2007SilverGlow.png"));
                    }
                    else
                    {
                        backgroundColor = Constants.UserInterface.Office2007SilverBlackBackColour;
                    }
                }

                switch (mBackgroundStyle)
                {
                    case BackgroundStyle.Color:
                        this.BackColor = backgroundColor;
                        break;
                    case BackgroundStyle.Image:
                        // If no image was loaded, the current background stays unchanged.
                        if (backgroundImage != null)
                        {
                            this.BackgroundImage = backgroundImage;
                        }
                        break;
                    case BackgroundStyle.None:
                        // Only the image is cleared; BackColor keeps whatever value it had before.
                        this.BackgroundImage = null;
                        break;
                }
            }
            catch
            {
            }
        }

        private void BaseForm_Load(object sender, EventArgs e)
        {
            BaseFormLite.mOpenStrucadForms.Add(this);
            // restore location and sizes
            foreach (FormSizeLocationInfo fsi in BaseFormLite.mStrucadFormInfo)
            {
                // Only modal forms are restored, using the first saved entry whose type is exactly
                // this form's concrete type.
                if (this.Modal && this.GetType() == fsi.FormType)
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = fsi.FormLocation;
                    this.Size = fsi.FormSize;
                    break;
                }
            }

            if (!this.DesignMode)
            {
                // Skipped in the designer, so the padding set at design time stays visible there.
                this.Padding = new Padding(0);
            }
            // Set last, so Loaded becomes true only after the form is registered and its size and
            // location restored.
            mbLoaded = true;
        }

        private void Office2007ColorTable_ColorSchemeChanged(object sender, EventArgs e)
        {
            SetColour();
        }

        private void BaseFormLite_FormClosing(object sender, FormClosingEventArgs e)
        {
            BaseFormLite.mOpenStrucadForms.Remove(this);

            // save location and sizes
            bool alreadySaved = false;
            foreach (FormSizeLocationInfo fsi in BaseFormLite.mStrucadFormInfo)
            {
                if (this.Modal && this.GetType() == fsi.FormType)
                {
                    alreadySaved = true;
                    fsi.FormLocation = this.Location;
                    fsi.FormSize = this.Size;
                    break;
                }
            }
            // A modal form type closing for the first time gets a new entry; modeless forms are
            // never saved.
            if (this.Modal == true && alreadySaved == false)
            {
                FormSizeLocationInfo newFsi = new FormSizeLocationInfo();
                newFsi.FormType = this.GetType();
                newFsi.FormLocation = this.Location;
                newFsi.FormSize = this.Size;
                BaseFormLite.mStrucadFormInfo.Add(newFsi);
            }
        }

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The event is static, so without this the colour table would keep a reference to
				// the disposed form and keep calling SetColour on it.
				Infragistics.Win.Office2007ColorTable.ColorSchemeChanged -= Office2007ColorTable_ColorSchemeChanged;

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Required Designer Code

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseFormLite));
            this.SuspendLayout();
            // 
            // BaseFormLite
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseFormLite";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.BaseForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BaseFormLite_FormClosing);
            this.ResumeLayout(false);
        }

		#endregion
	}
}
