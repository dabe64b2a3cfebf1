using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

namespace TALLENEX.Shared.Controls.Forms
{
	/// <summary>
	/// Base form for wizards: a tab control with Previous, Next, Finish, Cancel and Help buttons
	/// </summary>
	public class BaseWizardForm : BaseForm
	{
		private System.ComponentModel.IContainer components = null;

		public delegate void Form_OnNextClickEventHandler(UltraTab Tab);
		public delegate void Form_OnPreviousClickEventHandler(UltraTab Tab);
		public delegate void Form_OnCancelClickEventHandler(UltraTab Tab);
		public delegate void Form_OnFinishClickEventHandler(UltraTab Tab);

		/// <summary>
		/// Setting NextTab to another tab makes Next jump there instead of to the following tab;
		/// setting Cancel to true keeps the wizard on the current tab.
		/// </summary>
		public delegate void Form_OnNextValidateEventHandler(UltraTab CurrentTab, ref UltraTab NextTab, ref bool Cancel);
		public delegate void Form_OnPreviousValidateEventHandler(UltraTab CurrentTab, ref UltraTab PreviousTab, ref bool Cancel);
		public delegate void Form_OnCancelValidateEventHandler(UltraTab Tab, ref bool Cancel);
		public delegate void Form_OnFinishValidateEventHandler(UltraTab Tab, ref bool CancelFinish);
        /// <summary>
		/// Button next click
		/// </summary>
		public event Form_OnNextClickEventHandler OnNextClick;
		/// <summary>
		/// Button Previous click
		/// </summary>
		public event Form_OnPreviousClickEventHandler OnPreviousClick;
		/// <summary>
		/// Button Cancel click
		/// </summary>
		public event Form_OnCancelClickEventHandler OnCancelClick;
		/// <summary>
		/// Button Finish click
		/// </summary>
		public event Form_OnFinishClickEventHandler OnFinishClick;
		/// <summary>
		/// Next button pressed and need to validate entered info
		/// </summary>
		public event Form_OnNextValidateEventHandler OnNextValidate;
		/// <summary>
		/// Previous button pressed and need to validate entered info
		/// </summary>
		public event Form_OnPreviousValidateEventHandler OnPreviousValidate;
		/// <summary>
		/// Cancel button pressed and need to validate entered info
		/// </summary>
		public event Form_OnCancelValidateEventHandler OnCancelValidate;
		/// <summary>
		/// Finish button pressed and need to validate entered info
		/// </summary>
		public event Form_OnFinishValidateEventHandler OnFinishValidate;
		public ACUltraTabControl mTabControl;
		public ACUltraButton mButtonFinish;
		public ACUltraButton mButtonNext;
		public ACUltraButton mButtonPrevious;
		public ACUltraButton mButtonCancel;
		public ACUltraButton mButtonHelp;
		public UltraTabSharedControlsPage mTabControlsSharedPage;
		protected ErrorProvider errorProvider;
		/// <summary>
		/// Creates a Wizard Form
		/// </summary>
		public BaseWizardForm()
		{	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This is the title-bar help button, separate from mButtonHelp.
			HelpButton = false;//always false by default
		}

		/// <summary>
		/// Check if the each button have to be enabled or not
		/// </summary>
		public void SetWizardButtons()
		{	
			int LastTab = this.mTabControl.Tabs.Count-1;		
			// On the first tab Previous is switched off; Next and Finish depend on whether it is also the last tab.
			if (this.mTabControl.SelectedTab.Index== 0)
			{
				this.mButtonNext.Enabled = LastTab > 0;
				this.mButtonPrevious.Enabled = false;
				this.mButtonFinish.Enabled = LastTab == 0;				
			}
			else if (this.mTabControl.SelectedTab.Index == this.mTabControl.Tabs.Count - 1)
			{				
				this.mButtonNext.Enabled = false;
				this.mButtonPrevious.Enabled = true;
				this.mButtonFinish.Enabled = true;
			}
			else
			{
				this.mButtonNext.Enabled = true;
				this.mButtonPrevious.Enabled = true;
				this.mButtonFinish.Enabled = false;
			}
		}

		/// <summary>
		/// Button next click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonNext_Click(object sender, System.EventArgs e)
		{
			// Save the button and control-box states, then disable them all so nothing can be
			// clicked again while the validate handler runs, for example while it shows a dialog.
			bool buttonHelpEnabled=this.mButtonHelp.Enabled;
			bool buttonCancelEnabled = this.mButtonCancel.Enabled;
			bool buttonPrevEnabled = this.mButtonPrevious.Enabled;
			bool buttonNextEnabled = this.mButtonNext.Enabled;
			bool buttonFinishEnabled = this.mButtonFinish.Enabled;
			bool cBoxEnabled = this.ControlBox;
			this.mButtonHelp.Enabled = false;
			this.mButtonCancel.Enabled = false;
			this.mButtonPrevious.Enabled = false;
			this.mButtonNext.Enabled = false;
			this.mButtonFinish.Enabled = false;
			this.ControlBox = false;

			bool Cancel = false;
			UltraTab ActiveTab=this.mTabControl.ActiveTab;
			// The default target is the tab after the current one. This relies on Next being
			// disabled on the last tab, since Index+1 is out of range there.
			UltraTab aux=this.mTabControl.Tabs[this.mTabControl.ActiveTab.Index+1];
			if (OnNextValidate!=null)
			{
				OnNextValidate(this.mTabControl.ActiveTab,ref aux,ref Cancel);
			}

			// Restore the saved states before checking Cancel, so a rejected step leaves the
			// buttons as they were.
			this.mButtonHelp.Enabled = buttonHelpEnabled;
			this.mButtonCancel.Enabled = buttonCancelEnabled;
			this.mButtonPrevious.Enabled = buttonPrevEnabled;
			this.mButtonNext.Enabled = buttonNextEnabled;
			this.mButtonFinish.Enabled = buttonFinishEnabled;
			this.ControlBox = cBoxEnabled;

			if (!Cancel)//if Cancel = false...we can go on...else...no further than this point
			{
				this.mTabControl.SelectedTab = aux;
				//because in .Net moving SelectedTab property into first or last tab always causes Click....we dont want if so
				this.mButtonHelp.Enabled=false;
				this.mButtonCancel.Enabled=false;
				this.mButtonPrevious.Enabled=false;
				this.mButtonNext.Enabled=false;
				this.mButtonFinish.Enabled=false;
				this.ControlBox = false;

				if (OnNextClick!=null)
				{
					// This is raised after the move, so subscribers receive the tab just entered,
					// not the one left.
					OnNextClick(this.mTabControl.ActiveTab);
				}	
				this.mButtonHelp.Enabled=buttonHelpEnabled;
				this.mButtonCancel.Enabled=buttonCancelEnabled;
				this.mButtonPrevious.Enabled=buttonPrevEnabled;
				this.mButtonNext.Enabled=buttonNextEnabled;
				this.mButtonFinish.Enabled=buttonFinishEnabled;
				this.ControlBox = cBoxEnabled;
				// Recompute from the new position, overriding the states restored just above.
				SetWizardButtons();
			}
		}

		/// <summary>
		/// Button previous click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonPrevious_Click(object sender, System.EventArgs e)
		{
			bool buttonHelpEnabled=this.mButtonHelp.Enabled;
			bool buttonCancelEnabled = this.mButtonCancel.Enabled;
			bool buttonPrevEnabled = this.mButtonPrevious.Enabled;
			bool buttonNextEnabled = this.mButtonNext.Enabled;
			bool buttonFinishEnabled = this.mButtonFinish.Enabled;
			bool cBoxEnabled = this.ControlBox;
			this.mButtonHelp.Enabled = false;
			this.mButtonCancel.Enabled = false;
			this.mButtonPrevious.Enabled = false;
			this.mButtonNext.Enabled = false;
			this.mButtonFinish.Enabled = false;
			this.ControlBox = false;

			bool Cancel = false;
			UltraTab ActiveTab=this.mTabControl.ActiveTab;
			// The default target is the tab before the current one. This relies on Previous being
			// disabled on the first tab, since Index-1 is negative there.
			UltraTab aux=this.mTabControl.Tabs[this.mTabControl.ActiveTab.Index-1];
			if (OnPreviousValidate!=null)
			{
				OnPreviousValidate(this.mTabControl.ActiveTab,ref aux,ref Cancel);
			}

			this.mButtonHelp.Enabled = buttonHelpEnabled;
			this.mButtonCancel.Enabled = buttonCancelEnabled;
			this.mButtonPrevious.Enabled = buttonPrevEnabled;
			this.mButtonNext.Enabled = buttonNextEnabled;
			this.mButtonFinish.Enabled = buttonFinishEnabled;
			this.ControlBox = cBoxEnabled;

			if (!Cancel)//if Cancel = false...we can go on...else...no further than this point
			{
				this.mTabControl.SelectedTab = aux;
				//because in .Net moving SelectedTab property into first or last tab always causes Click....we dont want if so
				this.mButtonHelp.Enabled=false;
				this.mButtonCancel.Enabled=false;
				this.mButtonPrevious.Enabled=false;
				this.mButtonNext.Enabled=false;
				this.mButtonFinish.Enabled=false;
				this.ControlBox = false;
				if (OnPreviousClick!=null)
				{
					// This receives the tab just entered.
					OnPreviousClick(this.mTabControl.ActiveTab);
				}	
				this.mButtonHelp.Enabled=buttonHelpEnabled;
				this.mButtonCancel.Enabled=buttonCancelEnabled;
				this.mButtonPrevious.Enabled=buttonPrevEnabled;
				this.mButtonNext.Enabled=buttonNextEnabled;
				this.mButtonFinish.Enabled=buttonFinishEnabled;
				this.ControlBox = cBoxEnabled;
				SetWizardButtons();
			}
		}

		/// <summary>
		/// Button finish click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonFinish_Click(object sender, System.EventArgs e)
		{
			bool Cancel = false;
			if (OnFinishValidate!=null)
			{
				OnFinishValidate(this.mTabControl.ActiveTab,ref Cancel);
			}
			// Close is requested before OnFinishClick is raised, so subscribers run while the form
			// is already closing.
			if (Cancel==false)
			{
				this.Close();
			}
			else
			{
				// Validation refused, so Finish stays usable and OnFinishClick is not raised.
				this.mButtonFinish.Enabled=true;
				return;
			}
			if (OnFinishClick!=null)
			{
				OnFinishClick(this.mTabControl.ActiveTab);
			}			
			// Cancel is always false here, so this leaves Finish disabled.
			this.mButtonFinish.Enabled=Cancel;
		}

		/// <summary>
		/// Button cancel click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonCancel_Click(object sender, System.EventArgs e)
		{
			bool Cancel = false;
			if (OnCancelValidate!=null)
			{
				OnCancelValidate(this.mTabControl.ActiveTab,ref Cancel);
			}
			if (Cancel==false)
			{
				// OnCancelClick below is raised even when the close was vetoed.
				this.Close();
			}
			
			if (OnCancelClick!=null)
			{
				OnCancelClick(this.mTabControl.ActiveTab);
			}
		}

		/// <summary>
		/// Form loaded. Set the buttons
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BaseWizardForm_Load(object sender, System.EventArgs e)
		{
			// Button states are only computed at run time, not in the designer.
			if (this.DesignMode)
				return;
			SetWizardButtons();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseWizardForm));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.mTabControl = new ACUltraTabControl();
			this.mTabControlsSharedPage = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.mButtonFinish = new ACUltraButton();
			this.mButtonNext = new ACUltraButton();
			this.mButtonPrevious = new ACUltraButton();
			this.mButtonCancel = new ACUltraButton();
			this.mButtonHelp = new ACUltraButton();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.mTabControl)).BeginInit();
			this.mTabControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// mTabControl
			// 
			resources.ApplyResources(this.mTabControl, "mTabControl");
			appearance1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this.mTabControl.Appearance = appearance1;
			this.mTabControl.Controls.Add(this.mTabControlsSharedPage);
			this.mTabControl.Name = "mTabControl";
			this.mTabControl.SharedControlsPage = this.mTabControlsSharedPage;
			this.mTabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.SingleRow;
			// 
			// mTabControlsSharedPage
			// 
			resources.ApplyResources(this.mTabControlsSharedPage, "mTabControlsSharedPage");
			this.mTabControlsSharedPage.Name = "mTabControlsSharedPage";
			// 
			// mButtonFinish
			// 
			resources.ApplyResources(this.mButtonFinish, "mButtonFinish");
			this.mButtonFinish.Name = "mButtonFinish";
			this.mButtonFinish.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mButtonFinish.Click += new System.EventHandler(this.ButtonFinish_Click);
			// 
			// mButtonNext
			// 
			resources.ApplyResources(this.mButtonNext, "mButtonNext");
			this.mButtonNext.Name = "mButtonNext";
			this.mButtonNext.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mButtonNext.Click += new System.EventHandler(this.ButtonNext_Click);
			// 
			// mButtonPrevious
			// 
			resources.ApplyResources(this.mButtonPrevious, "mButtonPrevious");
			this.mButtonPrevious.Name = "mButtonPrevious";
			this.mButtonPrevious.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mButtonPrevious.Click += new System.EventHandler(this.ButtonPrevious_Click);
			// 
			// mButtonCancel
			// 
			resources.ApplyResources(this.mButtonCancel, "mButtonCancel");
			this.mButtonCancel.Name = "mButtonCancel";
			this.mButtonCancel.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// mButtonHelp
			// 
			resources.ApplyResources(this.mButtonHelp, "mButtonHelp");
			this.mButtonHelp.Name = "mButtonHelp";
			this.mButtonHelp.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// BaseWizardForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mButtonHelp);
			this.Controls.Add(this.mButtonCancel);
			this.Controls.Add(this.mButtonPrevious);
			this.Controls.Add(this.mButtonNext);
			this.Controls.Add(this.mButtonFinish);
			this.Controls.Add(this.mTabControl);
			this.Name = "BaseWizardForm";
			this.Load += new System.EventHandler(this.BaseWizardForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.mTabControl)).EndInit();
			this.mTabControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
