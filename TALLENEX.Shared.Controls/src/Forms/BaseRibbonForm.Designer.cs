namespace TALLENEX.Shared.Controls.Forms
{
    using Infragistics.Win;
    using Infragistics.Win.UltraWinStatusBar;
    using Infragistics.Win.UltraWinToolbars;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System;
    using System.Collections.Generic;
    using TALLENEX.Shared.StruCad;
    using Constants = TALLENEX.Shared.StruCad.Constants;
    using TALLENEX.Shared.Imports;

    /// <summary>
    /// Describes a partial class for BaseRibbonForm.
    /// </summary>
    public partial class BaseRibbonForm : BaseForm, IProgress
    {
        /// <summary>
        /// Describes a UltraToolbarsManager field for this form.
        /// </summary>
        protected UltraToolbarsManager mToolbarsManager;

        /// <summary>
        /// Describes a UltraToolbarsDockArea field for this form.
        /// </summary>
        protected UltraToolbarsDockArea _BaseForm_Toolbars_Dock_Area_Left;

        /// <summary>
        /// Describes a UltraToolbarsDockArea field for this form.
        /// </summary>
        protected UltraToolbarsDockArea _BaseForm_Toolbars_Dock_Area_Right;

        /// <summary>
        /// Describes a UltraToolbarsDockArea field for this form.
        /// </summary>
        protected UltraToolbarsDockArea _BaseForm_Toolbars_Dock_Area_Top;

        /// <summary>
        /// Describes a UltraToolbarsDockArea field for this form.
        /// </summary>
        protected UltraToolbarsDockArea _BaseForm_Toolbars_Dock_Area_Bottom;

        /// <summary>
        /// Describes a Statusbar field for this form.
        /// </summary>
        protected ACUltraStatusBar mStatusBar;

        /// <summary>
        /// Describes a Timer field for this form.
        /// </summary>
        protected Timer mStatusTimer;

        #region Designer Code

        /// <summary>
        /// Initializes a new BaseRibbonForm.
        /// </summary>
        public BaseRibbonForm() : this(TALLENEX.Shared.StruCad.Constants.UserInterface.DefaultContextHelpID)
        { }

        private string mPreviousSelectedTabKey = null;
        /// <summary>
        /// Initializes a new BaseRibbonForm with the specified <paramref name="contextHelpID"/>.
        /// </summary>
        /// <param name="contextHelpID">Integer value describing the form's assigned context help ID for use in the UltraHelp system.</param>
        public BaseRibbonForm(int contextHelpID)
            : base(contextHelpID)
        {
            InitializeComponent();

            this.mContextTabCaption = this.GetType().Name;

            // wire this to know about tab selections
            if (!this.DesignMode)
            {
                this.mToolbarsManager.BeforeRibbonTabSelected += new BeforeRibbonTabSelectedEventHandler(ToolbarsManager_BeforeRibbonTabSelected);
            }
        }

        /// <summary>
        /// Describes the string key of the panel that displays the timed text.
        /// </summary>
        public string TextPanelKey
        {
            get { return mTextPanelKey; }
            set { mTextPanelKey = value; }
        }
        private string mTextPanelKey = TALLENEX.Shared.StruCad.Constants.StatusBar.ChildTextPanel;

        /// <summary>
        /// Describes the text to be used as the contextual tab caption on all tabs.
        /// </summary>
        protected string mContextTabCaption = string.Empty;

        /// <summary>
        /// Indicates whether to automatically place all tabs on the ribbon into a big contextual tab.
        /// </summary>
        protected bool mAutoCreateContextualTabGroups = true;

        /// <summary>
        /// Indicates whether the form is permitted to close. Used for various licensing checks.
        /// </summary>
        protected bool mClosePermitted = true;
        /// <summary>
        /// Indicates whether the form is permitted to close. Used for various licensing checks.
        /// </summary>
        public bool ClosePermitted
        {
            get { return mClosePermitted; }
            set { mClosePermitted = value; }
        }

        /// <summary>
        /// Indicates whether the form has a valid license.
        /// </summary>
        protected bool mIsLicensed = false;
        /// <summary>
        /// Indicates whether the form has a valid license.
        /// </summary>
        public bool IsLicensed
        {
            get { return mIsLicensed; }
            set { mIsLicensed = value; }
        }

        /// <summary>
        /// Indicates the current License. Used for a worksheet job.
        /// </summary>
        protected object mCurrentLicense = null;

        /// <summary>
        /// Indicates whether a license has been requested from the server.
        /// </summary>
        protected bool mRequestedLicense = false;

        /// <summary>
        /// Gets a reference to the hidden Download Progress panel on the Status bar which shows a progress bar when downloading files.
        /// </summary>
        public UltraStatusPanel DownloadProgressPanel
        {
            get { return mStatusBar.Panels["DownloadProgressPanel"]; }
        }

        /// <summary>
        /// Saves the current tool bar layout so that when next loading up we have the same tools
        /// </summary>
        public void SaveToolBarLayout()
        {
            string toolBarDirectory = TALLENEX.Shared.StruCad.ApplicationFolders.GetTemporaryFolder() + "\\" + TALLENEX.Shared.StruCad.Constants.Directories.ToolBarLayouts;
            string toolBarFile = "ToolBarLayout" + this.Name;
            try
            {
                if( !System.IO.Directory.Exists(toolBarDirectory) )
                {
                    // create the directory
                    System.IO.Directory.CreateDirectory(toolBarDirectory) ;
                }

                mToolbarsManager.SaveAsBinary(toolBarDirectory + "\\" + toolBarFile+".dat", true);
            }
            catch( Exception )
            { }
        }
        /// <summary>
        /// Loads the tool bar layout from the previous save
        /// </summary>
        public void LoadToolBarLayout()
        {
            string toolBarDirectory = TALLENEX.Shared.StruCad.ApplicationFolders.GetTemporaryFolder() + "\\" + TALLENEX.Shared.StruCad.Constants.Directories.ToolBarLayouts;
            string toolBarFile = "ToolBarLayout" + this.Name;

            if( System.IO.Directory.Exists(toolBarDirectory))
            {
                string filePath = toolBarDirectory + "\\" + toolBarFile + ".dat";
                if( System.IO.File.Exists(filePath))
                {
                    mToolbarsManager.LoadFromBinary(filePath);
                }
            }
        }

        private void UpdateStatusBar( string statusText )
        {
            mStatusBar.Panels[mTextPanelKey].Text = statusText;
            mTimedStatusMessage = string.Empty;
            mStatusTimer.Stop();
            mStatusTimer.Enabled = false;
        }

        /// <summary>
        /// Sets the status bar text based on the specified <paramref name="statusText"></paramref>.
        /// </summary>
        /// <param name="statusText">Text to display in the status bar.</param>
        public void SetStatusBarText( string statusText )
        {
            mStatusBar.Panels[0].Text = statusText;
        }

        /// <summary>
        /// Refreshes the toolbars manager form and saves the selected tab
        /// </summary>
        public void RefreshMergeSavingSelectedTab()
        {
            // need to check that some of the child forms havent messed with the selected tab
            BaseRibbonForm parentForm = this.ParentForm as BaseRibbonForm;
            if( parentForm != null )
            {
                parentForm.RefreshMergeSavingSelectedTab();
            }
            else
            {
                if( this.mToolbarsManager.Ribbon.SelectedTab != null )
                {
                    this.mPreviousSelectedTabKey = this.mToolbarsManager.Ribbon.SelectedTab.Key;
                }
                mToolbarsManager.RefreshMerge();

                // clear our selection
                this.mPreviousSelectedTabKey = null;
            }
        }

        /// <summary>
        /// Displays the help cursor
        /// </summary>
        protected void DisplayHelpCursor()
        {
            User32_DLL.SendMessage( this.Handle, User32_DLL.WM_SYSCOMMAND, (IntPtr)0xF180, IntPtr.Zero );
        }

        /// <summary>
        /// Handles when the toolbars manager fires the BeforeRibbonTabSelected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ToolbarsManager_BeforeRibbonTabSelected( object sender, BeforeRibbonTabSelectedEventArgs e )
        {
            // stop external parties from selecting a tab that they shouldn't
            if( this.mPreviousSelectedTabKey != null && e.Tab != null )
            {
                if( e.Tab.Key != this.mPreviousSelectedTabKey )
                {
                    if( this.mToolbarsManager.Ribbon.Tabs.Exists( this.mPreviousSelectedTabKey ) == true )
                    {
                        e.Cancel = true;
                        this.mToolbarsManager.Ribbon.SelectedTab = this.mToolbarsManager.Ribbon.Tabs[this.mPreviousSelectedTabKey];
                    }
                }
            }
        }

        /// <summary>
        /// Handles when the form loads up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseRibbonForm_Load( object sender, EventArgs e )
        {
            if( !this.DesignMode )
            {
                if( this.mAutoCreateContextualTabGroups )
                {
                    // we dont implement a contextual tab for any lower forms, just the parent form
                    BaseRibbonForm parentForm = this.ParentForm as BaseRibbonForm;
                    if( parentForm != null && parentForm.mAutoCreateContextualTabGroups )
                    {
                        // check we dont already have one of these tabs
                        if( this.mToolbarsManager.Ribbon.ContextualTabGroups.Exists( this.mContextTabCaption ) == false )
                        {
                            this.mToolbarsManager.Ribbon.ContextualTabGroups.Add( this.mContextTabCaption );
                        }
                        // Set the toolbars contextual tab to the one we just created
                        foreach( Infragistics.Win.UltraWinToolbars.RibbonTab tab in this.mToolbarsManager.Ribbon.Tabs )
                        {
                            tab.ContextualTabGroup = this.mToolbarsManager.Ribbon.ContextualTabGroups[this.mContextTabCaption];
                        }

                        //  Set the caption appearance for the contextual tab group
                        mToolbarsManager.Ribbon.ContextualTabGroups[mContextTabCaption].CaptionAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the timer event, which is used to clear the temporary text
        /// displayed on the status bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void StatusTimer_Tick( object sender, EventArgs e )
        {
            // only clear the message if the status bar text is still the persistent message
            if( this.mStatusBar.Panels[mTextPanelKey].Text == mTimedStatusMessage )
            {
                UpdateStatusBar( string.Empty );
                this.mTimedStatusMessage = string.Empty;
                this.mStatusTimer.Stop();
                this.mStatusTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Handles when the form gets closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseRibbonForm_FormClosed( object sender, FormClosedEventArgs e )
        {
            // reparent the status bar back to me incase future opens of me need it
            this.mStatusBar.Parent = this;
        }

        /// <summary>
        /// Initialises a task
        /// </summary>
        /// <param name="progressMaximum">Integer describing the maximum value for progress bars system wide.</param>
        public void TaskStarted( int progressMaximum )
        {
            // disable ribbon and make it fake a progress bar from the main status bar
            this.mToolbarsManager.Enabled = false;

            // remember the current status bar text so it can be restored afterwards
            mPreviousStatusBarText = mStatusBar.Panels[mTextPanelKey].Text;

            // clear progress bar and set maximum if appropriate
            if( progressMaximum > 0 )
            {
                //  First check that the progress panel exists
                if( mStatusBar.Panels.Exists( Constants.StatusBar.SharedProgressbarPanel ) )
                {
                    UltraStatusPanel progressPanel = mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel];
                    progressPanel.ProgressBarInfo.Value = 0;
                    progressPanel.ProgressBarInfo.Maximum = progressMaximum;
                    progressPanel.Visible = true;
                }
            }
        }
        /// <summary>
        /// Updates the task progress
        /// </summary>
        /// <param name="increment">Integer of the amount to increase the progress by.</param>
        public void UpdateTaskIncrement( int increment )
        {
            // increment progress bar
            if( this.mStatusBar.Panels.Exists( Constants.StatusBar.SharedProgressbarPanel ) )
            {
                if( increment > 0 &&
                    ( this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Value + increment <=
                     this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Maximum ) )
                {
                    this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Value = this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Value + increment;
                    this.Update();
                }
            }
        }
        /// <summary>
        /// Updates the task progress with new progress values and text
        /// </summary>
        /// <param name="progressValue">Integer describing the visible progress of the task.</param>
        /// <param name="statusText">String describing the status text of the task.</param>
        public void UpdateTaskProgress( int progressValue, string statusText )
        {
            //  Update the progress bar
            if( this.mStatusBar.Panels.Exists( Constants.StatusBar.SharedProgressbarPanel ) )
            {
                if( progressValue >= 0 &&
                    progressValue <= this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Maximum )
                {
                    this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Value = progressValue;
                }
            }
            //  Update the status bar
            if( statusText != null )
                UpdateStatusBar( statusText );
            this.Update();
        }

        /// <summary>
        /// Ends a progress task
        /// </summary>
        public void TaskEnded()
        {
            //  Re-enable the ribbon
            this.mToolbarsManager.Enabled = true;
            //  Restore status bar text if we didn't do a timed message
            if( this.mStatusTimer.Enabled == false )
                UpdateStatusBar( mPreviousStatusBarText );
            //  Hide the progress bar
            if( this.mStatusBar.Panels.Exists( Constants.StatusBar.SharedProgressbarPanel ) )
                this.mStatusBar.Panels[Constants.StatusBar.SharedProgressbarPanel].Visible = false;
        }
        /// <summary>
        /// Updates the task tooltip with a timed message
        /// </summary>
        /// <param name="statusText">String describing the status text to show for a time.</param>
        /// <param name="interval">Integer describing the amount of time in milliseconds to show the status text.</param>
        public void UpdateTaskTimedMessage( String statusText, int interval )
        {
            UpdateStatusBar( statusText );
            mTimedStatusMessage = statusText;
            mStatusTimer.Enabled = true;
            mStatusTimer.Interval = interval;
            mStatusTimer.Start( );
        }
        /// <summary>
        /// Reparents the status bar
        /// </summary>
        /// <param name="parent">The new parent control</param>
        public void ReparentStatusBar( Control parent )
        {
            // reparent status bar to main app
            this.mStatusBar.SuspendLayout( );
            this.mStatusBar.Parent = parent;
            this.mStatusBar.ResumeLayout( );
        }

        /// <summary>
        /// Allows us to add new panels to the statusbar
        /// </summary>
        /// <param name="newPanels">List of new <b>UltraStatusPanels</b> to add.</param>
        public void AddStatusBarPanels( List<UltraStatusPanel> newPanels )
        {
            try
            {

                // add new panels to the statusbar
                foreach( UltraStatusPanel panel in newPanels )
                {
                    // iterate through our collection to ensure we dont add multiple panels that share a key
                    bool addPanel = true;
                    foreach( UltraStatusPanel currPanel in mStatusBar.Panels )
                    {
                        if( currPanel.Key == panel.Key )
                        {
                            addPanel = false;
                            break;
                        }
                    }

                    if( addPanel == true )
                        mStatusBar.Panels.Add( panel );
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Allows us to dynamically show or hide the statusbar
        /// </summary>
        /// <param name="visible">Visibility of the status bar object.</param>
        public void SetStatusBarVisible( bool visible )
        {
            mStatusBar.Visible = visible;
        }

        /// <summary>
        /// Subprocedure to enable the GUI when license control lets us render stuff
        /// </summary>
        protected virtual void EnableGUIForLicense()
        {
            System.Diagnostics.Debug.Assert( false, "This method must be overridden in the derived class" );
        }

        /// <summary>
        /// Subprocedure to disable the GUI when the license control doesnt let us render stuff
        /// </summary>
        protected virtual void DisableGUIForLicense()
        {
            System.Diagnostics.Debug.Assert( false, "This method must be overridden in the derived class" );
        }

        /// <summary>
        /// Subprocedure to request a license from the server.
        /// </summary>
        protected virtual void GetLicense()
        {
            System.Diagnostics.Debug.Assert( false, "This method must be overridden in the derived class" );
            mCurrentLicense = null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseRibbonForm));
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            this.mToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._BaseForm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._BaseForm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._BaseForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._BaseForm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.mStatusBar = new TALLENEX.Shared.Controls.Forms.ACUltraStatusBar();
            this.mStatusTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mToolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStatusBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mToolbarsManager
            // 
            appearance1.FontData.SizeInPoints = 8F;
            this.mToolbarsManager.Appearance = appearance1;
            this.mToolbarsManager.DesignerFlags = 1;
            this.mToolbarsManager.DockWithinContainer = this;
            this.mToolbarsManager.DockWithinContainerBaseType = typeof(TALLENEX.Shared.Controls.Forms.BaseForm);
            this.mToolbarsManager.ImageSizeLarge = new System.Drawing.Size(24, 24);
            this.mToolbarsManager.Office2007UICompatibility = false;
            this.mToolbarsManager.Ribbon.ApplicationMenuButtonImage = ((System.Drawing.Image)(resources.GetObject("mToolbarsManager.Ribbon.ApplicationMenuButtonImage")));
            this.mToolbarsManager.Ribbon.Visible = true;
            this.mToolbarsManager.ShowFullMenusDelay = 500;
            this.mToolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
            this.mToolbarsManager.QuickAccessToolbarModified += new Infragistics.Win.UltraWinToolbars.QuickAccessToolbarModifiedEventHandler(this.mToolbarsManager_QuickAccessToolbarModified);
            // 
            // _BaseForm_Toolbars_Dock_Area_Left
            // 
            this._BaseForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._BaseForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._BaseForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._BaseForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BaseForm_Toolbars_Dock_Area_Left.InitialResizeAreaExtent = 8;
            this._BaseForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 161);
            this._BaseForm_Toolbars_Dock_Area_Left.Name = "_BaseForm_Toolbars_Dock_Area_Left";
            this._BaseForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(8, 416);
            this._BaseForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.mToolbarsManager;
            // 
            // _BaseForm_Toolbars_Dock_Area_Right
            // 
            this._BaseForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._BaseForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._BaseForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._BaseForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BaseForm_Toolbars_Dock_Area_Right.InitialResizeAreaExtent = 8;
            this._BaseForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(792, 161);
            this._BaseForm_Toolbars_Dock_Area_Right.Name = "_BaseForm_Toolbars_Dock_Area_Right";
            this._BaseForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(8, 416);
            this._BaseForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.mToolbarsManager;
            // 
            // _BaseForm_Toolbars_Dock_Area_Top
            // 
            this._BaseForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._BaseForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._BaseForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._BaseForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BaseForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._BaseForm_Toolbars_Dock_Area_Top.Name = "_BaseForm_Toolbars_Dock_Area_Top";
            this._BaseForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(800, 161);
            this._BaseForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.mToolbarsManager;
            // 
            // _BaseForm_Toolbars_Dock_Area_Bottom
            // 
            this._BaseForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._BaseForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._BaseForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._BaseForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BaseForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 577);
            this._BaseForm_Toolbars_Dock_Area_Bottom.Name = "_BaseForm_Toolbars_Dock_Area_Bottom";
            this._BaseForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(800, 0);
            this._BaseForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.mToolbarsManager;
            // 
            // mStatusBar
            // 
            this.mStatusBar.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mStatusBar.InterPanelSpacing = 10;
            this.mStatusBar.Location = new System.Drawing.Point(0, 577);
            this.mStatusBar.Name = "mStatusBar";
            this.mStatusBar.Padding = new Infragistics.Win.UltraWinStatusBar.UIElementMargins(0, 0, 0, 0);
            ultraStatusPanel1.Key = "MainTextPanel";
            ultraStatusPanel1.MinWidth = 0;
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel2.Key = "ChildTextPanel";
            ultraStatusPanel2.MinWidth = 0;
            ultraStatusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel3.Key = "DownloadProgressPanel";
            ultraStatusPanel3.ProgressBarInfo.Style = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle.Marquee;
            ultraStatusPanel3.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            ultraStatusPanel3.Visible = false;
            ultraStatusPanel3.Width = 300;
            this.mStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.mStatusBar.Size = new System.Drawing.Size(800, 23);
            this.mStatusBar.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
            this.mStatusBar.TabIndex = 14;
            this.mStatusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // mStatusTimer
            // 
            this.mStatusTimer.Interval = 5000;
            this.mStatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
            // 
            // BaseRibbonForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this._BaseForm_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._BaseForm_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._BaseForm_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.mStatusBar);
            this.Controls.Add(this._BaseForm_Toolbars_Dock_Area_Top);
            this.Name = "BaseRibbonForm";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Text = "BaseRibbonForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BaseRibbonForm_FormClosed);
            this.Load += new System.EventHandler(this.BaseRibbonForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mToolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStatusBar)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion 

        /// <summary>
        /// Holds the timed message currently displayed on the status bar
        /// </summary>
        protected string mTimedStatusMessage = string.Empty;

        /// <summary>
        /// Indicates the previous text on the status bar and is used in progress activity
        /// </summary>
        private string mPreviousStatusBarText = string.Empty;

        #endregion //Designer Code
    }

    /// <summary>
    /// Describes a class that gets registered with the UI element to filter its draw of
    /// the ApplicationMenuButton
    /// </summary>
    public class ApplicationMenuButtonFilter : IUIElementDrawFilter
    {
        #region Private Members

        private Image mButtonImage = null;

        #endregion //Private Members

        #region Constructor

        /// <summary>
        /// Initializes a new ApplicationMenuButtonFilter drawing the specified <paramref name="buttonImage"/>.
        /// </summary>
        /// <param name="buttonImage">Image to draw on the application menu button.</param>
        public ApplicationMenuButtonFilter(Image buttonImage)
        {
            this.mButtonImage = buttonImage;
        }

        #endregion //Constructor

        #region IUIElementDrawFilter Members

        /// <summary>
        /// Called from the UI element to perform additional custom drawing
        /// </summary>
        /// <param name="drawPhase"></param>
        /// <param name="drawParams"></param>
        /// <returns></returns>
        public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
        {
            Rectangle imageRect = drawParams.Element.Rect;
            imageRect.Inflate(-3, -3);

            drawParams.DrawImage(this.mButtonImage, imageRect, true, (System.Drawing.Imaging.ImageAttributes)null);

            return true;
        }

        /// <summary>
        /// Called from the UI element to determine if a filter has been provided for 
        /// the specified draw phase.
        /// </summary>
        /// <param name="drawParams"></param>
        /// <returns></returns>
        public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
        {
            if (drawParams.Element is Infragistics.Win.UltraWinToolbars.ApplicationMenuButtonUIElement)
                return Infragistics.Win.DrawPhase.BeforeDrawForeground;

            return Infragistics.Win.DrawPhase.None;
        }

        #endregion
    }
}
