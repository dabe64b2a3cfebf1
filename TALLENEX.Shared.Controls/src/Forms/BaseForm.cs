/*
 * Extends the lite form with a context help ID, a list of forms to refresh when this one changes,
 * a link to a shell form for lookup refreshes, and a per-form image cache. Every constructor
 * funnels into the (contextHelpID, launchParent) overload, which runs after the base form has
 * built and coloured itself. F1 and the caption help button both show the stored help ID. The
 * DEBUG define makes the Debug.Assert calls in this file active in any build.
 */
#define DEBUG

namespace TALLENEX.Shared.Controls.Forms
{
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

    using TALLENEX.Shared.StruCad;
    using Constants = TALLENEX.Shared.StruCad.Constants;
	

	public class BaseForm : BaseFormLite
	{

		/// <summary>
		/// Created inside the components container, so disposing that container also disposes the
		/// tooltip manager.
		/// </summary>
		protected Infragistics.Win.UltraWinToolTip.UltraToolTipManager mToolTipManager;

		#region Construction
		public BaseForm()
            : this(Constants.UserInterface.DefaultContextHelpID, null)
		{
		}

		public BaseForm(BaseForm launchParent)
			: this(Constants.UserInterface.DefaultContextHelpID, launchParent)
		{
		}

		public BaseForm(int contextHelpID)
			: this(contextHelpID, null)
		{
		}

        public BaseForm(int contextHelpID, BaseForm launchParent)
		{

			InitializeComponent();

			mContextHelpID = contextHelpID;

			if(launchParent != null)
			{
				// A null launchParent is skipped, so the list starts empty for the constructors
				// that pass none.
				mLaunchParents.Add(launchParent);
			}
		}

		#endregion

		private int mContextHelpID = Constants.UserInterface.DefaultContextHelpID;
		/// <summary>
		/// Forms told to refresh by RefreshLaunchParents; duplicates are kept, so a form added
		/// twice is refreshed twice.
		/// </summary>
		private List<BaseForm> mLaunchParents = new List<BaseForm>();
		/// <summary>
		/// Must hold a form that implements IRefresh before RefreshLookups or
		/// LaunchRefreshComboContext is called.
		/// </summary>
		private BaseForm mShellForm = null;

		private Dictionary<string, Image> mImageDictionary = new Dictionary<string, Image>();

		private System.ComponentModel.IContainer components = null;

		#region Properties

		[Browsable(true),Category("Misc"),Description("The ID of the help to launch for this form.")]
			public int ContextHelpID
		{
			get
			{
				return mContextHelpID;
			}
			set
			{
				mContextHelpID = value;
			}
		}

		protected List<BaseForm> LaunchParents
		{
			get
			{
				return mLaunchParents;
			}
		}

		public BaseForm ShellForm
		{
			get
			{
				return mShellForm;
			}
			set
			{
				mShellForm = value;
			}
		}

		#endregion


		public void AddLaunchParent(BaseForm form)
		{
			if(form != null)
			{
				mLaunchParents.Add(form);
			}
		}

		public void RefreshLaunchParents()
		{
			foreach(BaseForm form in mLaunchParents)
			{
				// Disposed parents are skipped, so forms that were closed while still in the list
				// are passed over.
				if(form != null && form.IsDisposed == false)
				{
					form.RefreshParent();
				}
			}
		}


		/// <summary>
		/// The first request for a key loads the image from SystemImageHandler and caches it, and
		/// later calls return the cached image. Any exception, including one from a null key,
		/// returns the Delete16 image instead, and that image is not cached.
		/// </summary>
		public Image GetDictionaryImage( string imageKey)
		{
			try
			{
				Image anImage = null;
				if( mImageDictionary.ContainsKey(imageKey))
				{
					anImage = mImageDictionary[imageKey];
				}
				else
				{
					anImage = SystemImageHandler.GetImage(imageKey);
					mImageDictionary.Add(imageKey,anImage);
				}
				return (anImage);
			}
			catch
			{
				return SystemImageHandler.GetImage("Delete16");
			}
		}



		#region Event Handlers


		/// <summary>
		/// Free Help - invoked when HelpButton = true and the window title F1 help key is pressed
		/// </summary>
		/// <param name="hevent"></param>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
            StrucadHelp.ShowHelp(this, mContextHelpID);

			// this will stop ctrl+f1 from kicking in
			hevent.Handled = true;
			
			base.OnHelpRequested(hevent);
		}


		/// <summary>
		/// Free Help - invoked when a user presses the help button ? on the toolbar and 
		/// subsequently clciks on something.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
		{
            // Cancelling keeps Windows Forms from entering its question-mark cursor mode, so help
            // for the form's own ID is shown at once.
            StrucadHelp.ShowHelp(this, mContextHelpID);

			// this will stop ctrl+f1 from kicking in
			e.Cancel = true;
			
			base.OnHelpButtonClicked(e);
		}


		#endregion



		/// <summary>
		/// Virtual method called when each launch parent should be refreshed.  If navigation 
		/// ensues and returns to there then the data will be fresh (even if new).
		/// </summary>
		public virtual void RefreshParent()
		{

		}


		protected void RefreshLookups()
		{
			IRefresh refresher = mShellForm as IRefresh;

			if( refresher != null )
			{
				refresher.RefreshLookups();
			}
			else
			{
				// Fires in every build because of the DEBUG define; afterwards nothing is
				// refreshed.
				System.Diagnostics.Debug.Assert(false,"Unable to update lookups, please set the shell form property on this form");
			}
		}


		/// <summary>
		/// Asks the shell form (see the ShellForm property) to launch the refresh combos context.
		/// </summary>
		public void LaunchRefreshComboContext()
		{
			IRefresh refresher = mShellForm as IRefresh;

			if( refresher != null )
			{
				refresher.LaunchRefreshComboContext();
			}
			else
			{
				// Same rule as RefreshLookups: without an IRefresh shell form the assert fires and
				// no context is launched.
				System.Diagnostics.Debug.Assert(false,"Unable to launch refresh combos context, please set the shell form property on this form");
			}
		}




		#region Required Designer Code

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.mToolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.SuspendLayout();
            // 
            // mToolTipManager
            // 
            appearance1.FontData.Name = "Segoe UI";
            appearance1.FontData.SizeInPoints = 8F;
            this.mToolTipManager.Appearance = appearance1;
            this.mToolTipManager.ContainingControl = this;
            this.mToolTipManager.DisplayStyle = Infragistics.Win.ToolTipDisplayStyle.Office2007;
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.HelpButton = true;
            this.Name = "BaseForm";
            this.ResumeLayout(false);
        }

		#endregion


		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposes the tooltip manager along with anything else created in this
					// container.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

	}
}
