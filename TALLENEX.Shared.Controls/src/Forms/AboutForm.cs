/*
 * Builds and shows the About dialog. The constructor takes the owning shell form, builds the
 * controls, flags a process-lookup failure in the title, and picks a banner logo and icon from the
 * shell's interface type, falling back to the default ones. Callers then add name/value pairs with
 * AddDetailsData and may apply ProductData overrides with InitialiseProductSpecificAppearance. The
 * pairs must be added before the form loads, because AboutForm_Load reads them once to build the
 * details grid and also styles the banner for the current Office2007 colour scheme. The two
 * buttons start System Information and the license file as separate processes.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.IO;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.FormattedLinkLabel;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Utility;

#endregion

namespace TALLENEX.Shared.Controls.Forms
{
    public partial class AboutForm : BaseForm
    {
        #region Static Data Members

        /// <summary>
        /// Position of the "Name" column in band 0 of the grid; AboutForm_Load adds "Name" before
        /// "Value", so index 0 points at it.
        /// </summary>
        private static readonly int NameColumnIndex = 0;
        #endregion Static Data Members

        #region Data Members 

        private ACUltraLabel mContactUsLabel;
        private ACGraphicBanner mGraphicBanner;
        private UltraFormattedLinkLabel mContactInfoLabel;
        private ACUltraLabel mSystemDetailsLabel;
        private ACUltraButton mSystemInformationButton;
        private ACUltraButton mOKButton;
        private ACUltraGrid mDetailsGrid;
        private UltraDataSource mNameValueDataSource;
        private ACUltraButton mLicenseButton;
        private ACUltraLabel mCopyrightLabel;

        /// <summary>
        /// Pairs collected by AddDetailsData, keyed by name. They are read only in AboutForm_Load,
        /// so pairs added after the form has loaded never reach the grid.
        /// </summary>
        private Dictionary<string, string> mDetailsData = new Dictionary<string, string>();

        // Standard container for child components
        private System.ComponentModel.IContainer components = null;

        #endregion Member Data Section

        #region Construction and Initialisation

        /// <summary>
        /// Private, so outside code must use the constructor that takes a shell form, which is the
        /// one that creates the controls.
        /// </summary>
        private AboutForm()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutForm" /> class.
        /// </summary>
        public AboutForm(BaseForm form)
            : base()
        {
            // Set first because the shell checks below read ShellForm to choose the banner logo
            // and icon.
            ShellForm = form;
            
            // Must run before CheckGP001Error and the banner code: it creates mGraphicBanner and
            // loads the resource title that the GP001 suffix is appended to.
            InitializeComponent();

            // Check for errors and add to the title
            CheckGP001Error();

            // Update banner logo depending on shell
            Image image = null;
            // The "as" cast gives null for a form that isn't an IShellInterface; that case, and a
            // shell of any other kind, leaves image null so the default branch below applies.
            IShellInterface shell = (ShellForm as IShellInterface);
            if (shell != null)
            {
                if (shell is IStruWalkerShellInterface)
                {
                    image = SystemImageHandler.GetImage("BIMREVIEWBANNERLOGOLARGE");
                    Icon = SystemImageHandler.GetIcon("BIMREVIEW");
                }
                else if (shell is IStruCNCShellInterface)
                {
                    image = SystemImageHandler.GetImage("STRUCNCBANNERLOGO");
                    Icon = SystemImageHandler.GetIcon("STRUCNC");
                }
            }

            // Revert to default
            if (image == null)
            {
                image = SystemImageHandler.GetImage("STRUMISBANNERLOGOLARGE");
                Icon = SystemImageHandler.GetIcon("ABOUT");
            }

            mGraphicBanner.IconImage = image;
        }

        /// <summary>
        /// Write-only. Setting it after construction replaces the whole title, including any "
        /// (GP001)" suffix added by CheckGP001Error.
        /// </summary>
        public string TitleText
        {
            set { Text = value; }
        }

        public string ApplicationNameText
        {
            set { mGraphicBanner.LabelValue = value; }
        }

        #endregion Construction and Initialisation

        #region Methods

        /// <summary>
        /// The returned array is discarded; only whether GetProcessesByName throws matters. Any
        /// exception appends "  (GP001)" to the current title.
        /// </summary>
        private void CheckGP001Error()
        {
            // Determine if this version of Stru.cad is been running on same process as others - Error GP001
            // This will be picked up by the installation
            Process process = Process.GetCurrentProcess();
            try
            {
                Process[] processes = Process.GetProcessesByName(process.ProcessName);
            }
            catch
            {
                // Change the title to indicate GP001 error to help coinstallation process
                Text = Text + "  (GP001)";
            }
        }

        /// <summary>
        /// The first value for a name wins and later duplicates are silently dropped. For example,
        /// adding ("Version", "1") and then ("Version", "2") keeps "1". A null name makes the
        /// Dictionary throw ArgumentNullException.
        /// </summary>
        public void AddDetailsData(string name, string value)
        {
            if (!mDetailsData.ContainsKey(name))
                mDetailsData.Add(name, value);
        }

        /// <summary>
        /// Sets Width, MinWidth and MaxWidth to one value and locks the width, so the column can't
        /// be resized. A null column is ignored.
        /// </summary>
        private void LockColumnWidth(UltraGridColumn column, int width)
        {
            if (column != null)
            {
                column.Width = width;
                column.LockedWidth = true;
                column.MaxWidth = width;
                column.MinWidth = width;
            }
        }

        public void InitialiseProductSpecificAppearance(string address, string copyright, bool licenseVisible)
        {
            // Get the current executing directory and see it has a Product Data directory
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string productDirectory = Path.Combine(directory, "ProductData");
            if (Directory.Exists(productDirectory))
            {
                // Update the appearance with the new data 

                // Icon
                string filePath = Path.Combine(productDirectory, "Icon.ico");
                Icon = new Icon(filePath);

                // Banner Logo
                filePath = Path.Combine(productDirectory, "BannerLogo.png");
                mGraphicBanner.IconImage = Image.FromFile(filePath);

                // License Button
                mLicenseButton.Visible = licenseVisible;
                mContactInfoLabel.Value = address;
                mCopyrightLabel.Text = copyright;
             }
        }

        #endregion Methods

        #region Form Event Handlers

        /// <summary>
        /// Runs when the form is first shown, after the constructor and any setup calls, so it sees
        /// every pair added by then.
        /// </summary>
        private void AboutForm_Load(object sender, EventArgs e)
        {
            // Banner image
            mGraphicBanner.BackgroundImageLayout = ImageLayout.Tile;
            mGraphicBanner.LeftPanelHorizontalTextAlignment = HAlign.Right;
            mGraphicBanner.RightPanelHorizontalTextAlignment = HAlign.Center;
            mGraphicBanner.RightPanelVerticalTextAlignment = VAlign.Middle;
            mGraphicBanner.FontSize = StruCad.Constants.UserInterface.DefaultStruCadTitleFontSize;
            mGraphicBanner.LabelValue = string.Empty;

            // Change banner depending on the Office2007ColorScheme theme
            if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue || Office2007ColorTable.ColorScheme == Office2007ColorScheme.Default)
            {
                mGraphicBanner.BackgroundImageBlue = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutBluePanel);
                mGraphicBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutBluePanelLogo);
                mGraphicBanner.TextColor = Color.White;
            }
            else if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Silver)
            {
                mGraphicBanner.BackgroundImageBlack = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutSilverPanel);
                mGraphicBanner.BackgroundImageSilver = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutSilverPanel);
                mGraphicBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutSilverPanelLogo);
                mGraphicBanner.TextColor = Color.Black;
            }
            else
            {
                mGraphicBanner.BackgroundImageBlack = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutBlackPanel);
                mGraphicBanner.BackgroundImageSilver = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutBlackPanel);
                mGraphicBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AboutBlackPanelLogo);
                mGraphicBanner.TextColor = Color.Black;
            }

            // Hide the focus cue for the grid
            mDetailsGrid.DrawFilter = new NoFocusRect();

            // Set up the grid details
            if (mDetailsData != null && mDetailsData.Count > 0)
            {
                // A new data source replaces the designer-bound mNameValueDataSource. When no
                // pairs were added, this block is skipped and the grid keeps the empty designer
                // source.
                UltraDataSource dataSource = new UltraDataSource();
                dataSource.Band.Columns.Add("Name", typeof(string));
                dataSource.Band.Columns.Add("Value", typeof(string));
                foreach (KeyValuePair<string, string> item in mDetailsData)
                    dataSource.Rows.Add(new object[] { item.Key, item.Value });

                mDetailsGrid.DataSource = dataSource;
                mDetailsGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
                // Name cells are NoEdit, with a black disabled fore colour so they read like
                // normal text. The band-level EditAndSelectText click action applies to the cells
                // that remain activatable.
                mDetailsGrid.DisplayLayout.Bands[0].Columns[NameColumnIndex].CellActivation = Activation.NoEdit;
                mDetailsGrid.DisplayLayout.Bands[0].Columns[NameColumnIndex].CellAppearance.ForeColorDisabled = Color.Black;
                mDetailsGrid.DisplayLayout.Bands[0].Override.CellClickAction = CellClickAction.EditAndSelectText;
            }

            // Empty banner text shifts the label's image to the centre, with horizontal padding of
            // one tenth of the form width (a 600-pixel-wide form gives 60); the vertical padding
            // is kept.
            if (string.IsNullOrEmpty(mGraphicBanner.LabelValue))
            {
                mGraphicBanner.TextLabel.Padding = new Size(Size.Width / 10, mGraphicBanner.TextLabel.Padding.Height);
                mGraphicBanner.TextLabel.Appearance.ImageHAlign = HAlign.Center;
            }
        }

        /// <summary>
        /// Looks for the System Information executable in the system directory first and falls back
        /// to the registry value only when that file is absent. If the lookup leaves the path
        /// empty, nothing is started.
        /// </summary>
        private void SystemInformationButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Get path of the Microsoft SystemInformation Application, from the registry if not found in System32
                string infoPath = Path.Combine(Environment.SystemDirectory, Files.SystemInformationExe);
                if (!File.Exists(infoPath))
                {
                    RegistryAccess.GetLocalMachineValueNoLog(StruCadRegistry.MSSystemInfoRegistryKey,
                        StruCadRegistryValueKey.MSInfoPathValueKey, out infoPath);
                }

                // Exe exists
                if (!string.IsNullOrEmpty(infoPath))
                {
                    Process process = Process.Start(infoPath);
                    // System Information runs on its own; this handler returns at once.
                    if (process != null)
                        process.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as Process.Start being unable to run the path, is shown as a
                // warning message box without being logged.
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(string.Empty, ex, ErrorHandler.ErrorLevel.Warning);
            }
        }

        /// <summary>
        /// Opens License_Agreement.rtf from the assembly's directory through its shell file
        /// association. If the file is absent, the click does nothing.
        /// </summary>
        private void LicenseButton_Click(object sender, EventArgs e)
        {
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string licenseFile = Path.Combine(directory, "License_Agreement.rtf");
            if (File.Exists(licenseFile))
            {
                Process.Start(licenseFile);
            }
        }

        #endregion Form Event Handlers

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // mNameValueDataSource is the only control created with this container, so it is the
            // one disposed here; the controls are disposed through the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support
        /// Code within this section will be wiped by the form designer
        /// Used to set form specific properties
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            Infragistics.Win.Appearance appearance49 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance54 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance55 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name");
            Infragistics.Win.Appearance appearance64 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Value");
            Infragistics.Win.Appearance appearance52 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion1 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(549);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion2 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(549);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion3 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(549);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion4 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(554);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion5 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion6 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion7 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion8 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion9 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion10 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion11 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion12 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion13 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion14 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion15 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion16 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion17 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(524);
            Infragistics.Win.Appearance appearance56 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance57 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance58 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance59 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance60 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance67 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance75 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance74 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance73 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance72 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance63 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance62 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance61 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance76 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook2 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            Infragistics.Win.Appearance appearance46 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance47 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance48 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance50 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Name");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Value");
            Infragistics.Win.Appearance appearance51 = new Infragistics.Win.Appearance();
            this.mContactUsLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.mGraphicBanner = new TALLENEX.Shared.Controls.ACGraphicBanner();
            this.mContactInfoLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.mSystemDetailsLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.mSystemInformationButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mOKButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mDetailsGrid = new TALLENEX.Shared.Controls.ACUltraGrid();
            this.mNameValueDataSource = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.mLicenseButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mCopyrightLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.mDetailsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mNameValueDataSource)).BeginInit();
            this.SuspendLayout();
            // 
            // mContactUsLabel
            // 
            appearance24.BackColor = System.Drawing.Color.Transparent;
            this.mContactUsLabel.Appearance = appearance24;
            resources.ApplyResources(this.mContactUsLabel, "mContactUsLabel");
            this.mContactUsLabel.Name = "mContactUsLabel";
            // 
            // mGraphicBanner
            // 
            this.mGraphicBanner.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.mGraphicBanner, "mGraphicBanner");
            this.mGraphicBanner.FontSize = 12;
            this.mGraphicBanner.IconImage = null;
            this.mGraphicBanner.Name = "mGraphicBanner";
            this.mGraphicBanner.TextColor = System.Drawing.Color.Empty;
            // 
            // mContactInfoLabel
            // 
            appearance49.BackColor = System.Drawing.Color.Transparent;
            this.mContactInfoLabel.Appearance = appearance49;
            this.mContactInfoLabel.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            resources.ApplyResources(this.mContactInfoLabel, "mContactInfoLabel");
            this.mContactInfoLabel.Name = "mContactInfoLabel";
            this.mContactInfoLabel.TabStop = true;
            // 
            // mSystemDetailsLabel
            // 
            appearance54.BackColor = System.Drawing.Color.Transparent;
            this.mSystemDetailsLabel.Appearance = appearance54;
            resources.ApplyResources(this.mSystemDetailsLabel, "mSystemDetailsLabel");
            this.mSystemDetailsLabel.Name = "mSystemDetailsLabel";
            // 
            // mSystemInformationButton
            // 
            resources.ApplyResources(this.mSystemInformationButton, "mSystemInformationButton");
            this.mSystemInformationButton.Name = "mSystemInformationButton";
            this.mSystemInformationButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mSystemInformationButton.Click += new System.EventHandler(this.SystemInformationButton_Click);
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            // 
            // mDetailsGrid
            // 
            this.mDetailsGrid.AllowRightClickRowSelection = true;
            resources.ApplyResources(this.mDetailsGrid, "mDetailsGrid");
            this.mDetailsGrid.BindingColumnName = null;
            this.mDetailsGrid.DataSource = this.mNameValueDataSource;
            appearance55.BackColor = System.Drawing.Color.White;
            this.mDetailsGrid.DisplayLayout.Appearance = appearance55;
            this.mDetailsGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridBand1.ColHeadersVisible = false;
            ultraGridColumn5.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            resources.ApplyResources(appearance64, "appearance5");
            ultraGridColumn5.Header.Appearance = appearance64;
            ultraGridColumn5.Header.Tag = "Name";
            ultraGridColumn5.Header.VisiblePosition = 0;
            ultraGridColumn5.Width = 361;
            ultraGridColumn6.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            resources.ApplyResources(appearance52, "appearance6");
            ultraGridColumn6.Header.Appearance = appearance52;
            ultraGridColumn6.Header.Tag = "Value";
            ultraGridColumn6.Header.VisiblePosition = 1;
            ultraGridColumn6.Width = 171;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn5,
            ultraGridColumn6});
            ultraGridBand1.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            ultraGridBand1.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
            ultraGridBand1.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridBand1.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridBand1.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridBand1.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.mDetailsGrid.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.mDetailsGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.mDetailsGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion1);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion2);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion3);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion4);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion5);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion6);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion7);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion8);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion9);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion10);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion11);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion12);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion13);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion14);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion15);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion16);
            this.mDetailsGrid.DisplayLayout.ColScrollRegions.Add(colScrollRegion17);
            appearance56.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance56.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance56.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance56.BorderColor = System.Drawing.SystemColors.Window;
            this.mDetailsGrid.DisplayLayout.GroupByBox.Appearance = appearance56;
            appearance57.ForeColor = System.Drawing.SystemColors.GrayText;
            this.mDetailsGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance57;
            this.mDetailsGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance58.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance58.BackColor2 = System.Drawing.SystemColors.Control;
            appearance58.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance58.ForeColor = System.Drawing.SystemColors.GrayText;
            this.mDetailsGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance58;
            this.mDetailsGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.mDetailsGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance59.BackColor = System.Drawing.SystemColors.Window;
            this.mDetailsGrid.DisplayLayout.Override.ActiveCellAppearance = appearance59;
            appearance60.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(205)))), ((int)(((byte)(78)))));
            appearance60.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(246)))), ((int)(((byte)(117)))));
            appearance60.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance60.FontData.Name = resources.GetString("resource.Name");
            appearance60.FontData.SizeInPoints = ((float)(resources.GetObject("resource.SizeInPoints")));
            appearance60.ForeColor = System.Drawing.Color.Black;
            this.mDetailsGrid.DisplayLayout.Override.ActiveCellColumnHeaderAppearance = appearance60;
            appearance67.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(205)))), ((int)(((byte)(78)))));
            appearance67.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(246)))), ((int)(((byte)(117)))));
            appearance67.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.mDetailsGrid.DisplayLayout.Override.ActiveCellRowSelectorAppearance = appearance67;
            appearance75.BorderColor = System.Drawing.Color.Silver;
            this.mDetailsGrid.DisplayLayout.Override.ActiveRowAppearance = appearance75;
            this.mDetailsGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.mDetailsGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.mDetailsGrid.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
            this.mDetailsGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.mDetailsGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.mDetailsGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.mDetailsGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.mDetailsGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance74.BackColor = System.Drawing.SystemColors.Window;
            this.mDetailsGrid.DisplayLayout.Override.CardAreaAppearance = appearance74;
            appearance73.BorderColor = System.Drawing.Color.Silver;
            appearance73.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.mDetailsGrid.DisplayLayout.Override.CellAppearance = appearance73;
            this.mDetailsGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.mDetailsGrid.DisplayLayout.Override.CellPadding = 0;
            appearance72.BackColor = System.Drawing.SystemColors.Control;
            appearance72.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance72.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance72.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance72.BorderColor = System.Drawing.SystemColors.Window;
            this.mDetailsGrid.DisplayLayout.Override.GroupByRowAppearance = appearance72;
            appearance63.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance63.FontData.Name = resources.GetString("resource.Name1");
            appearance63.FontData.SizeInPoints = ((float)(resources.GetObject("resource.SizeInPoints1")));
            appearance63.ForeColor = System.Drawing.Color.Black;
            this.mDetailsGrid.DisplayLayout.Override.HeaderAppearance = appearance63;
            this.mDetailsGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.mDetailsGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this.mDetailsGrid.DisplayLayout.Override.HotTrackHeaderAppearance = appearance60;
            this.mDetailsGrid.DisplayLayout.Override.HotTrackRowSelectorAppearance = appearance67;
            appearance62.BackColor = System.Drawing.SystemColors.Window;
            appearance62.BorderColor = System.Drawing.Color.Silver;
            this.mDetailsGrid.DisplayLayout.Override.RowAppearance = appearance62;
            appearance61.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            this.mDetailsGrid.DisplayLayout.Override.RowSelectorAppearance = appearance61;
            this.mDetailsGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.mDetailsGrid.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.mDetailsGrid.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.mDetailsGrid.DisplayLayout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.mDetailsGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            appearance76.BackColor = System.Drawing.SystemColors.ControlLight;
            this.mDetailsGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance76;
            appearance46.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance46.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(165)))), ((int)(((byte)(211)))));
            scrollBarLook2.Appearance = appearance46;
            appearance47.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance47.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance47.BackColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(176)))), ((int)(((byte)(215)))), ((int)(((byte)(255)))));
            scrollBarLook2.ButtonAppearance = appearance47;
            appearance48.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance48.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(196)))), ((int)(((byte)(242)))));
            appearance48.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(165)))), ((int)(((byte)(211)))));
            scrollBarLook2.ThumbAppearance = appearance48;
            appearance50.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(205)))), ((int)(((byte)(255)))));
            appearance50.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(205)))), ((int)(((byte)(255)))));
            scrollBarLook2.TrackAppearance = appearance50;
            scrollBarLook2.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            this.mDetailsGrid.DisplayLayout.ScrollBarLook = scrollBarLook2;
            this.mDetailsGrid.DisplayLayout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.Vertical;
            this.mDetailsGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.mDetailsGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.mDetailsGrid.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControlOnLastCell;
            this.mDetailsGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.mDetailsGrid.EnableEventHandlers = true;
            this.mDetailsGrid.ExcludeColumns = null;
            this.mDetailsGrid.GridAutoResize = false;
            this.mDetailsGrid.GridTranslate = true;
            this.mDetailsGrid.InchesDisplayStyle = TALLENEX.Shared.Utility.InchDisplayStyle.Fraction;
            this.mDetailsGrid.Name = "mDetailsGrid";
            // 
            // mNameValueDataSource
            // 
            this.mNameValueDataSource.AllowAdd = false;
            this.mNameValueDataSource.AllowDelete = false;
            ultraDataColumn5.ReadOnly = Infragistics.Win.DefaultableBoolean.True;
            ultraDataColumn6.ReadOnly = Infragistics.Win.DefaultableBoolean.False;
            this.mNameValueDataSource.Band.Columns.AddRange(new object[] {
            ultraDataColumn5,
            ultraDataColumn6});
            // 
            // mLicenseButton
            // 
            resources.ApplyResources(this.mLicenseButton, "mLicenseButton");
            this.mLicenseButton.Name = "mLicenseButton";
            this.mLicenseButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mLicenseButton.Click += new System.EventHandler(this.LicenseButton_Click);
            // 
            // mCopyrightLabel
            // 
            resources.ApplyResources(this.mCopyrightLabel, "mCopyrightLabel");
            appearance51.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance51, "appearance25");
            this.mCopyrightLabel.Appearance = appearance51;
            this.mCopyrightLabel.Name = "mCopyrightLabel";
            // 
            // AboutForm
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mLicenseButton);
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.mDetailsGrid);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mSystemInformationButton);
            this.Controls.Add(this.mSystemDetailsLabel);
            this.Controls.Add(this.mContactInfoLabel);
            this.Controls.Add(this.mGraphicBanner);
            this.Controls.Add(this.mContactUsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AboutForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.AboutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mDetailsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mNameValueDataSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

    }
}
