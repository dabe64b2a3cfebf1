namespace TALLENEX.Shared.Controls
{
	partial class PrintPreviewForm : TALLENEX.Shared.Controls.Forms.BaseRibbonForm, IPrintPreviewInterface
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinToolbars.OptionSet optionSet4 = new Infragistics.Win.UltraWinToolbars.OptionSet("PageOrientation");
			Infragistics.Win.UltraWinToolbars.OptionSet optionSet3 = new Infragistics.Win.UltraWinToolbars.OptionSet("Printers");
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreviewForm));
			Infragistics.Win.UltraWinToolbars.RibbonTab ribbonTab1 = new Infragistics.Win.UltraWinToolbars.RibbonTab("PrintPreview");
			Infragistics.Win.UltraWinToolbars.RibbonGroup ribbonGroup1 = new Infragistics.Win.UltraWinToolbars.RibbonGroup("PrintDocument");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintCurrentDocument");
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool5 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("PrintersGallery");
			Infragistics.Win.UltraWinToolbars.RibbonGroup ribbonGroup2 = new Infragistics.Win.UltraWinToolbars.RibbonGroup("PageSetup");
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool3 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("MarginsGallery");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("OrientationMenu");
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool1 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("PageSizeGallery");
			Infragistics.Win.UltraWinToolbars.RibbonGroup ribbonGroup3 = new Infragistics.Win.UltraWinToolbars.RibbonGroup("PageZoom");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool7 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PageZoomMenu");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HundredPercentZoom");
			Infragistics.Win.UltraWinToolbars.RibbonGroup ribbonGroup4 = new Infragistics.Win.UltraWinToolbars.RibbonGroup("PagePreview");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FirstPage");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PreviousPage");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("NextPage");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LastPage");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ClosePrintPreview");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintCurrentDocument");
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool5 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("OrientationMenu");
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool5 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("OrientationPortrait", "PageOrientation");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool7 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("OrientationLandscape", "PageOrientation");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool8 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PageZoomMenu");
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool33 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FiftyPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool34 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SeventyFivePercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HundredPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool35 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HundredAndFiftyPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool36 = new Infragistics.Win.UltraWinToolbars.ButtonTool("TwoHundredPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HundredPercentZoom");
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("NextPage");
			Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PreviousPage");
			Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ClosePrintPreview");
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool37 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FiftyPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool38 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SeventyFivePercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool39 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HundredAndFiftyPercentZoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool40 = new Infragistics.Win.UltraWinToolbars.ButtonTool("TwoHundredPercentZoom");
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool2 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("PageSizeGallery");
			Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool4 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("MarginsGallery");
			Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupGalleryTool popupGalleryTool6 = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool("PrintersGallery");
			Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool6 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("OrientationPortrait", "PageOrientation");
			Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool8 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("OrientationLandscape", "PageOrientation");
			Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FirstPage");
			Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LastPage");
			Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			this.mMainPrintPreviewControl = new Infragistics.Win.Printing.UltraPrintPreviewControl();
			this.mPrintPreviewThumbnail = new Infragistics.Win.Printing.UltraPrintPreviewThumbnail();
			this.mPrintPreviewDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
			this._BaseRibbonFormUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._BaseRibbonFormUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._BaseRibbonFormUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._BaseRibbonFormUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._BaseRibbonFormAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
			this.mThumbnailViewerPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.mToolbarsManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMainPrintPreviewControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mPrintPreviewThumbnail)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mPrintPreviewDockManager)).BeginInit();
			this.mThumbnailViewerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mToolbarsManager
			// 
			this.mToolbarsManager.MenuSettings.ForceSerialization = true;
			optionSet4.AllowAllUp = false;
			optionSet3.AllowAllUp = false;
			this.mToolbarsManager.OptionSets.Add(optionSet4);
			this.mToolbarsManager.OptionSets.Add(optionSet3);
			this.mToolbarsManager.Ribbon.ApplicationMenu.Visible = false;
			this.mToolbarsManager.Ribbon.ApplicationMenuButtonImage = ((System.Drawing.Image)(resources.GetObject("mToolbarsManager.Ribbon.ApplicationMenuButtonImage")));
			resources.ApplyResources(ribbonTab1, "ribbonTab1");
			resources.ApplyResources(ribbonGroup1, "ribbonGroup1");
			ribbonGroup1.LayoutAlignment = Infragistics.Win.UltraWinToolbars.RibbonGroupLayoutAlignment.Center;
			buttonTool1.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool1.SharedProps, "buttonTool1.SharedProps");
			buttonTool1.ForceApplyResources = "SharedProps";
			popupGalleryTool5.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(popupGalleryTool5.SharedProps, "popupGalleryTool5.SharedProps");
			popupGalleryTool5.ForceApplyResources = "SharedProps";
			ribbonGroup1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            popupGalleryTool5});
			resources.ApplyResources(ribbonGroup2, "ribbonGroup2");
			ribbonGroup2.LayoutAlignment = Infragistics.Win.UltraWinToolbars.RibbonGroupLayoutAlignment.Center;
			popupGalleryTool3.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(popupGalleryTool3.SharedProps, "popupGalleryTool3.SharedProps");
			popupGalleryTool3.ForceApplyResources = "SharedProps";
			popupMenuTool2.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(popupMenuTool2.SharedProps, "popupMenuTool2.SharedProps");
			popupMenuTool2.ForceApplyResources = "SharedProps";
			popupGalleryTool1.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(popupGalleryTool1.SharedProps, "popupGalleryTool1.SharedProps");
			popupGalleryTool1.ForceApplyResources = "SharedProps";
			ribbonGroup2.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupGalleryTool3,
            popupMenuTool2,
            popupGalleryTool1});
			resources.ApplyResources(ribbonGroup3, "ribbonGroup3");
			ribbonGroup3.LayoutAlignment = Infragistics.Win.UltraWinToolbars.RibbonGroupLayoutAlignment.Center;
			popupMenuTool7.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(popupMenuTool7.SharedProps, "popupMenuTool7.SharedProps");
			popupMenuTool7.ForceApplyResources = "SharedProps";
			buttonTool5.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool5.SharedProps, "buttonTool5.SharedProps");
			buttonTool5.ForceApplyResources = "SharedProps";
			ribbonGroup3.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool7,
            buttonTool5});
			resources.ApplyResources(ribbonGroup4, "ribbonGroup4");
			ribbonGroup4.LayoutAlignment = Infragistics.Win.UltraWinToolbars.RibbonGroupLayoutAlignment.Center;
			buttonTool2.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool2.SharedProps, "buttonTool2.SharedProps");
			buttonTool2.ForceApplyResources = "SharedProps";
			buttonTool14.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool14.SharedProps, "buttonTool14.SharedProps");
			buttonTool14.ForceApplyResources = "SharedProps";
			buttonTool13.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool13.SharedProps, "buttonTool13.SharedProps");
			buttonTool13.ForceApplyResources = "SharedProps";
			buttonTool4.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool4.SharedProps, "buttonTool4.SharedProps");
			buttonTool4.ForceApplyResources = "SharedProps";
			buttonTool17.InstanceProps.IsFirstInGroup = true;
			buttonTool17.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
			resources.ApplyResources(buttonTool17.SharedProps, "buttonTool17.SharedProps");
			buttonTool17.ForceApplyResources = "SharedProps";
			ribbonGroup4.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool2,
            buttonTool14,
            buttonTool13,
            buttonTool4,
            buttonTool17});
			ribbonTab1.Groups.AddRange(new Infragistics.Win.UltraWinToolbars.RibbonGroup[] {
            ribbonGroup1,
            ribbonGroup2,
            ribbonGroup3,
            ribbonGroup4});
			this.mToolbarsManager.Ribbon.NonInheritedRibbonTabs.AddRange(new Infragistics.Win.UltraWinToolbars.RibbonTab[] {
            ribbonTab1});
			this.mToolbarsManager.Ribbon.Visible = true;
			this.mToolbarsManager.ToolbarSettings.ForceSerialization = true;
			appearance12.Image = ((object)(resources.GetObject("appearance12.Image")));
			resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
			resources.ApplyResources(appearance12, "appearance12");
			appearance12.ForceApplyResources = "FontData|";
			buttonTool3.SharedPropsInternal.AppearancesLarge.Appearance = appearance12;
			appearance11.Image = ((object)(resources.GetObject("appearance11.Image")));
			resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
			resources.ApplyResources(appearance11, "appearance11");
			appearance11.ForceApplyResources = "FontData|";
			buttonTool3.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
			resources.ApplyResources(buttonTool3.SharedPropsInternal, "buttonTool3.SharedPropsInternal");
			resources.ApplyResources(buttonTool3.SharedProps, "buttonTool3.SharedProps");
			buttonTool3.ForceApplyResources = "SharedProps|SharedPropsInternal";
			popupMenuTool5.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.None;
			appearance13.Image = ((object)(resources.GetObject("appearance13.Image")));
			resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
			resources.ApplyResources(appearance13, "appearance13");
			appearance13.ForceApplyResources = "FontData|";
			popupMenuTool5.SharedPropsInternal.AppearancesLarge.Appearance = appearance13;
			appearance14.Image = ((object)(resources.GetObject("appearance14.Image")));
			resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
			resources.ApplyResources(appearance14, "appearance14");
			appearance14.ForceApplyResources = "FontData|";
			popupMenuTool5.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
			resources.ApplyResources(popupMenuTool5.SharedPropsInternal, "popupMenuTool5.SharedPropsInternal");
			stateButtonTool5.InstanceProps.IsFirstInGroup = true;
			stateButtonTool5.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
			resources.ApplyResources(stateButtonTool5.SharedProps, "stateButtonTool5.SharedProps");
			stateButtonTool5.ForceApplyResources = "SharedProps";
			stateButtonTool7.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
			resources.ApplyResources(stateButtonTool7.SharedProps, "stateButtonTool7.SharedProps");
			stateButtonTool7.ForceApplyResources = "SharedProps";
			popupMenuTool5.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            stateButtonTool5,
            stateButtonTool7});
			resources.ApplyResources(popupMenuTool5.SharedProps, "popupMenuTool5.SharedProps");
			popupMenuTool5.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance16.Image = ((object)(resources.GetObject("appearance16.Image")));
			resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
			resources.ApplyResources(appearance16, "appearance16");
			appearance16.ForceApplyResources = "FontData|";
			popupMenuTool8.SharedPropsInternal.AppearancesLarge.Appearance = appearance16;
			appearance15.Image = ((object)(resources.GetObject("appearance15.Image")));
			resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
			resources.ApplyResources(appearance15, "appearance15");
			appearance15.ForceApplyResources = "FontData|";
			popupMenuTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
			resources.ApplyResources(popupMenuTool8.SharedPropsInternal, "popupMenuTool8.SharedPropsInternal");
			resources.ApplyResources(buttonTool33.SharedProps, "buttonTool33.SharedProps");
			buttonTool33.ForceApplyResources = "SharedProps";
			resources.ApplyResources(buttonTool34.SharedProps, "buttonTool34.SharedProps");
			buttonTool34.ForceApplyResources = "SharedProps";
			resources.ApplyResources(buttonTool35.SharedProps, "buttonTool35.SharedProps");
			buttonTool35.ForceApplyResources = "SharedProps";
			resources.ApplyResources(buttonTool36.SharedProps, "buttonTool36.SharedProps");
			buttonTool36.ForceApplyResources = "SharedProps";
			popupMenuTool8.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool33,
            buttonTool34,
            buttonTool6,
            buttonTool35,
            buttonTool36});
			resources.ApplyResources(popupMenuTool8.SharedProps, "popupMenuTool8.SharedProps");
			popupMenuTool8.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance17.Image = ((object)(resources.GetObject("appearance17.Image")));
			resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
			resources.ApplyResources(appearance17, "appearance17");
			appearance17.ForceApplyResources = "FontData|";
			buttonTool9.SharedPropsInternal.AppearancesLarge.Appearance = appearance17;
			appearance18.Image = ((object)(resources.GetObject("appearance18.Image")));
			resources.ApplyResources(appearance18.FontData, "appearance18.FontData");
			resources.ApplyResources(appearance18, "appearance18");
			appearance18.ForceApplyResources = "FontData|";
			buttonTool9.SharedPropsInternal.AppearancesSmall.Appearance = appearance18;
			resources.ApplyResources(buttonTool9.SharedPropsInternal, "buttonTool9.SharedPropsInternal");
			resources.ApplyResources(buttonTool9.SharedProps, "buttonTool9.SharedProps");
			buttonTool9.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance20.Image = ((object)(resources.GetObject("appearance20.Image")));
			resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
			resources.ApplyResources(appearance20, "appearance20");
			appearance20.ForceApplyResources = "FontData|";
			buttonTool15.SharedPropsInternal.AppearancesLarge.Appearance = appearance20;
			appearance19.Image = ((object)(resources.GetObject("appearance19.Image")));
			resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
			resources.ApplyResources(appearance19, "appearance19");
			appearance19.ForceApplyResources = "FontData|";
			buttonTool15.SharedPropsInternal.AppearancesSmall.Appearance = appearance19;
			resources.ApplyResources(buttonTool15.SharedPropsInternal, "buttonTool15.SharedPropsInternal");
			resources.ApplyResources(buttonTool15.SharedProps, "buttonTool15.SharedProps");
			buttonTool15.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance21.Image = ((object)(resources.GetObject("appearance21.Image")));
			resources.ApplyResources(appearance21.FontData, "appearance21.FontData");
			resources.ApplyResources(appearance21, "appearance21");
			appearance21.ForceApplyResources = "FontData|";
			buttonTool16.SharedPropsInternal.AppearancesLarge.Appearance = appearance21;
			appearance22.Image = ((object)(resources.GetObject("appearance22.Image")));
			resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
			resources.ApplyResources(appearance22, "appearance22");
			appearance22.ForceApplyResources = "FontData|";
			buttonTool16.SharedPropsInternal.AppearancesSmall.Appearance = appearance22;
			resources.ApplyResources(buttonTool16.SharedPropsInternal, "buttonTool16.SharedPropsInternal");
			resources.ApplyResources(buttonTool16.SharedProps, "buttonTool16.SharedProps");
			buttonTool16.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance24.Image = ((object)(resources.GetObject("appearance24.Image")));
			resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
			resources.ApplyResources(appearance24, "appearance24");
			appearance24.ForceApplyResources = "FontData|";
			buttonTool18.SharedPropsInternal.AppearancesLarge.Appearance = appearance24;
			appearance23.Image = ((object)(resources.GetObject("appearance23.Image")));
			resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
			resources.ApplyResources(appearance23, "appearance23");
			appearance23.ForceApplyResources = "FontData|";
			buttonTool18.SharedPropsInternal.AppearancesSmall.Appearance = appearance23;
			resources.ApplyResources(buttonTool18.SharedPropsInternal, "buttonTool18.SharedPropsInternal");
			resources.ApplyResources(buttonTool18.SharedProps, "buttonTool18.SharedProps");
			buttonTool18.ForceApplyResources = "SharedProps|SharedPropsInternal";
			resources.ApplyResources(buttonTool37.SharedPropsInternal, "buttonTool37.SharedPropsInternal");
			resources.ApplyResources(buttonTool37.SharedProps, "buttonTool37.SharedProps");
			buttonTool37.ForceApplyResources = "SharedProps|SharedPropsInternal";
			resources.ApplyResources(buttonTool38.SharedPropsInternal, "buttonTool38.SharedPropsInternal");
			resources.ApplyResources(buttonTool38.SharedProps, "buttonTool38.SharedProps");
			buttonTool38.ForceApplyResources = "SharedProps|SharedPropsInternal";
			resources.ApplyResources(buttonTool39.SharedPropsInternal, "buttonTool39.SharedPropsInternal");
			resources.ApplyResources(buttonTool39.SharedProps, "buttonTool39.SharedProps");
			buttonTool39.ForceApplyResources = "SharedProps|SharedPropsInternal";
			resources.ApplyResources(buttonTool40.SharedPropsInternal, "buttonTool40.SharedPropsInternal");
			resources.ApplyResources(buttonTool40.SharedProps, "buttonTool40.SharedProps");
			buttonTool40.ForceApplyResources = "SharedProps|SharedPropsInternal";
			popupGalleryTool2.AllowResizeDropDown = false;
			popupGalleryTool2.ItemSettings.SelectionDisplayStyle = Infragistics.Win.UltraWinToolbars.SelectionDisplayStyle.OutlineAccentColor;
			popupGalleryTool2.ItemSettings.TextPlacement = Infragistics.Win.TextPlacement.BottomCentered;
			popupGalleryTool2.ItemStyle = Infragistics.Win.UltraWinToolbars.ItemStyle.TextOnlyInMenus;
			popupGalleryTool2.MaxDropDownColumns = 1;
			appearance25.Image = ((object)(resources.GetObject("appearance25.Image")));
			resources.ApplyResources(appearance25.FontData, "appearance25.FontData");
			resources.ApplyResources(appearance25, "appearance25");
			appearance25.ForceApplyResources = "FontData|";
			popupGalleryTool2.SharedPropsInternal.AppearancesLarge.Appearance = appearance25;
			appearance26.Image = ((object)(resources.GetObject("appearance26.Image")));
			resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
			resources.ApplyResources(appearance26, "appearance26");
			appearance26.ForceApplyResources = "FontData|";
			popupGalleryTool2.SharedPropsInternal.AppearancesSmall.Appearance = appearance26;
			resources.ApplyResources(popupGalleryTool2.SharedPropsInternal, "popupGalleryTool2.SharedPropsInternal");
			popupGalleryTool2.ShowPreviewInRibbon = false;
			resources.ApplyResources(popupGalleryTool2.SharedProps, "popupGalleryTool2.SharedProps");
			popupGalleryTool2.ForceApplyResources = "SharedProps|SharedPropsInternal";
			popupGalleryTool4.AllowResizeDropDown = false;
			popupGalleryTool4.ItemSettings.SelectionDisplayStyle = Infragistics.Win.UltraWinToolbars.SelectionDisplayStyle.OutlineAccentColor;
			popupGalleryTool4.ItemSettings.TextPlacement = Infragistics.Win.TextPlacement.BottomCentered;
			popupGalleryTool4.ItemStyle = Infragistics.Win.UltraWinToolbars.ItemStyle.TextOnlyInMenus;
			popupGalleryTool4.MaxDropDownColumns = 1;
			appearance28.Image = ((object)(resources.GetObject("appearance28.Image")));
			resources.ApplyResources(appearance28.FontData, "appearance28.FontData");
			resources.ApplyResources(appearance28, "appearance28");
			appearance28.ForceApplyResources = "FontData|";
			popupGalleryTool4.SharedPropsInternal.AppearancesLarge.Appearance = appearance28;
			appearance27.Image = ((object)(resources.GetObject("appearance27.Image")));
			resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
			resources.ApplyResources(appearance27, "appearance27");
			appearance27.ForceApplyResources = "FontData|";
			popupGalleryTool4.SharedPropsInternal.AppearancesSmall.Appearance = appearance27;
			resources.ApplyResources(popupGalleryTool4.SharedPropsInternal, "popupGalleryTool4.SharedPropsInternal");
			popupGalleryTool4.ShowPreviewInRibbon = false;
			resources.ApplyResources(popupGalleryTool4.SharedProps, "popupGalleryTool4.SharedProps");
			popupGalleryTool4.ForceApplyResources = "SharedProps|SharedPropsInternal";
			popupGalleryTool6.AllowResizeDropDown = false;
			popupGalleryTool6.ItemSettings.SelectionDisplayStyle = Infragistics.Win.UltraWinToolbars.SelectionDisplayStyle.OutlineAccentColor;
			popupGalleryTool6.ItemSettings.TextPlacement = Infragistics.Win.TextPlacement.BottomCentered;
			popupGalleryTool6.ItemStyle = Infragistics.Win.UltraWinToolbars.ItemStyle.TextOnlyInMenus;
			appearance29.Image = ((object)(resources.GetObject("appearance29.Image")));
			resources.ApplyResources(appearance29.FontData, "appearance29.FontData");
			resources.ApplyResources(appearance29, "appearance29");
			appearance29.ForceApplyResources = "FontData|";
			popupGalleryTool6.SharedPropsInternal.AppearancesLarge.Appearance = appearance29;
			appearance30.Image = ((object)(resources.GetObject("appearance30.Image")));
			resources.ApplyResources(appearance30.FontData, "appearance30.FontData");
			resources.ApplyResources(appearance30, "appearance30");
			appearance30.ForceApplyResources = "FontData|";
			popupGalleryTool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance30;
			resources.ApplyResources(popupGalleryTool6.SharedPropsInternal, "popupGalleryTool6.SharedPropsInternal");
			popupGalleryTool6.ShowPreviewInRibbon = false;
			resources.ApplyResources(popupGalleryTool6.SharedProps, "popupGalleryTool6.SharedProps");
			popupGalleryTool6.ForceApplyResources = "SharedProps|SharedPropsInternal";
			stateButtonTool6.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
			stateButtonTool6.OptionSetKey = "PageOrientation";
			appearance32.Image = ((object)(resources.GetObject("appearance32.Image")));
			resources.ApplyResources(appearance32.FontData, "appearance32.FontData");
			resources.ApplyResources(appearance32, "appearance32");
			appearance32.ForceApplyResources = "FontData|";
			stateButtonTool6.SharedPropsInternal.AppearancesLarge.Appearance = appearance32;
			appearance31.Image = ((object)(resources.GetObject("appearance31.Image")));
			resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
			resources.ApplyResources(appearance31, "appearance31");
			appearance31.ForceApplyResources = "FontData|";
			stateButtonTool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance31;
			resources.ApplyResources(stateButtonTool6.SharedPropsInternal, "stateButtonTool6.SharedPropsInternal");
			resources.ApplyResources(stateButtonTool6.SharedProps, "stateButtonTool6.SharedProps");
			stateButtonTool6.ForceApplyResources = "SharedProps|SharedPropsInternal";
			stateButtonTool8.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
			stateButtonTool8.OptionSetKey = "PageOrientation";
			appearance33.Image = ((object)(resources.GetObject("appearance33.Image")));
			resources.ApplyResources(appearance33.FontData, "appearance33.FontData");
			resources.ApplyResources(appearance33, "appearance33");
			appearance33.ForceApplyResources = "FontData|";
			stateButtonTool8.SharedPropsInternal.AppearancesLarge.Appearance = appearance33;
			appearance34.Image = ((object)(resources.GetObject("appearance34.Image")));
			resources.ApplyResources(appearance34.FontData, "appearance34.FontData");
			resources.ApplyResources(appearance34, "appearance34");
			appearance34.ForceApplyResources = "FontData|";
			stateButtonTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance34;
			resources.ApplyResources(stateButtonTool8.SharedPropsInternal, "stateButtonTool8.SharedPropsInternal");
			resources.ApplyResources(stateButtonTool8.SharedProps, "stateButtonTool8.SharedProps");
			stateButtonTool8.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance36.Image = ((object)(resources.GetObject("appearance36.Image")));
			resources.ApplyResources(appearance36.FontData, "appearance36.FontData");
			resources.ApplyResources(appearance36, "appearance36");
			appearance36.ForceApplyResources = "FontData|";
			buttonTool19.SharedPropsInternal.AppearancesLarge.Appearance = appearance36;
			appearance35.Image = ((object)(resources.GetObject("appearance35.Image")));
			resources.ApplyResources(appearance35.FontData, "appearance35.FontData");
			resources.ApplyResources(appearance35, "appearance35");
			appearance35.ForceApplyResources = "FontData|";
			buttonTool19.SharedPropsInternal.AppearancesSmall.Appearance = appearance35;
			resources.ApplyResources(buttonTool19.SharedPropsInternal, "buttonTool19.SharedPropsInternal");
			resources.ApplyResources(buttonTool19.SharedProps, "buttonTool19.SharedProps");
			buttonTool19.ForceApplyResources = "SharedProps|SharedPropsInternal";
			appearance37.Image = ((object)(resources.GetObject("appearance37.Image")));
			resources.ApplyResources(appearance37.FontData, "appearance37.FontData");
			resources.ApplyResources(appearance37, "appearance37");
			appearance37.ForceApplyResources = "FontData|";
			buttonTool20.SharedPropsInternal.AppearancesLarge.Appearance = appearance37;
			appearance38.Image = ((object)(resources.GetObject("appearance38.Image")));
			resources.ApplyResources(appearance38.FontData, "appearance38.FontData");
			resources.ApplyResources(appearance38, "appearance38");
			appearance38.ForceApplyResources = "FontData|";
			buttonTool20.SharedPropsInternal.AppearancesSmall.Appearance = appearance38;
			resources.ApplyResources(buttonTool20.SharedPropsInternal, "buttonTool20.SharedPropsInternal");
			resources.ApplyResources(buttonTool20.SharedProps, "buttonTool20.SharedProps");
			buttonTool20.ForceApplyResources = "SharedProps|SharedPropsInternal";
			this.mToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool3,
            popupMenuTool5,
            popupMenuTool8,
            buttonTool9,
            buttonTool15,
            buttonTool16,
            buttonTool18,
            buttonTool37,
            buttonTool38,
            buttonTool39,
            buttonTool40,
            popupGalleryTool2,
            popupGalleryTool4,
            popupGalleryTool6,
            stateButtonTool6,
            stateButtonTool8,
            buttonTool19,
            buttonTool20});
			this.mToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ToolbarsManager_ToolClick);
			// 
			// _BaseForm_Toolbars_Dock_Area_Left
			// 
			this._BaseForm_Toolbars_Dock_Area_Left.InitialResizeAreaExtent = 8;
			resources.ApplyResources(this._BaseForm_Toolbars_Dock_Area_Left, "_BaseForm_Toolbars_Dock_Area_Left");
			// 
			// _BaseForm_Toolbars_Dock_Area_Right
			// 
			resources.ApplyResources(this._BaseForm_Toolbars_Dock_Area_Right, "_BaseForm_Toolbars_Dock_Area_Right");
			// 
			// _BaseForm_Toolbars_Dock_Area_Top
			// 
			resources.ApplyResources(this._BaseForm_Toolbars_Dock_Area_Top, "_BaseForm_Toolbars_Dock_Area_Top");
			// 
			// _BaseForm_Toolbars_Dock_Area_Bottom
			// 
			this._BaseForm_Toolbars_Dock_Area_Bottom.InitialResizeAreaExtent = 0;
			resources.ApplyResources(this._BaseForm_Toolbars_Dock_Area_Bottom, "_BaseForm_Toolbars_Dock_Area_Bottom");
			// 
			// mStatusBar
			// 
			resources.ApplyResources(this.mStatusBar, "mStatusBar");
			ultraStatusPanel1.Key = "TrackbarPanel";
			ultraStatusPanel1.MinWidth = 100;
			ultraStatusPanel1.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Control;
			ultraStatusPanel1.Width = 150;
			this.mStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1});
			// 
			// mMainPrintPreviewControl
			// 
			this.mMainPrintPreviewControl.BackColorInternal = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.mMainPrintPreviewControl, "mMainPrintPreviewControl");
			this.mMainPrintPreviewControl.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.mMainPrintPreviewControl.Name = "mMainPrintPreviewControl";
			this.mMainPrintPreviewControl.UseAntiAlias = true;
			// 
			// mPrintPreviewThumbnail
			// 
			this.mPrintPreviewThumbnail.BackColorInternal = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.mPrintPreviewThumbnail, "mPrintPreviewThumbnail");
			this.mPrintPreviewThumbnail.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.mPrintPreviewThumbnail.Name = "mPrintPreviewThumbnail";
			this.mPrintPreviewThumbnail.PreviewControl = this.mMainPrintPreviewControl;
			// 
			// mPrintPreviewDockManager
			// 
			this.mPrintPreviewDockManager.AnimationEnabled = false;
			this.mPrintPreviewDockManager.HostControl = this;
			// 
			// _BaseRibbonFormUnpinnedTabAreaLeft
			// 
			resources.ApplyResources(this._BaseRibbonFormUnpinnedTabAreaLeft, "_BaseRibbonFormUnpinnedTabAreaLeft");
			this._BaseRibbonFormUnpinnedTabAreaLeft.Name = "_BaseRibbonFormUnpinnedTabAreaLeft";
			this._BaseRibbonFormUnpinnedTabAreaLeft.Owner = this.mPrintPreviewDockManager;
			// 
			// _BaseRibbonFormUnpinnedTabAreaRight
			// 
			resources.ApplyResources(this._BaseRibbonFormUnpinnedTabAreaRight, "_BaseRibbonFormUnpinnedTabAreaRight");
			this._BaseRibbonFormUnpinnedTabAreaRight.Name = "_BaseRibbonFormUnpinnedTabAreaRight";
			this._BaseRibbonFormUnpinnedTabAreaRight.Owner = this.mPrintPreviewDockManager;
			// 
			// _BaseRibbonFormUnpinnedTabAreaTop
			// 
			resources.ApplyResources(this._BaseRibbonFormUnpinnedTabAreaTop, "_BaseRibbonFormUnpinnedTabAreaTop");
			this._BaseRibbonFormUnpinnedTabAreaTop.Name = "_BaseRibbonFormUnpinnedTabAreaTop";
			this._BaseRibbonFormUnpinnedTabAreaTop.Owner = this.mPrintPreviewDockManager;
			// 
			// _BaseRibbonFormUnpinnedTabAreaBottom
			// 
			resources.ApplyResources(this._BaseRibbonFormUnpinnedTabAreaBottom, "_BaseRibbonFormUnpinnedTabAreaBottom");
			this._BaseRibbonFormUnpinnedTabAreaBottom.Name = "_BaseRibbonFormUnpinnedTabAreaBottom";
			this._BaseRibbonFormUnpinnedTabAreaBottom.Owner = this.mPrintPreviewDockManager;
			// 
			// _BaseRibbonFormAutoHideControl
			// 
			resources.ApplyResources(this._BaseRibbonFormAutoHideControl, "_BaseRibbonFormAutoHideControl");
			this._BaseRibbonFormAutoHideControl.Name = "_BaseRibbonFormAutoHideControl";
			this._BaseRibbonFormAutoHideControl.Owner = this.mPrintPreviewDockManager;
			// 
			// mThumbnailViewerPanel
			// 
			this.mThumbnailViewerPanel.Controls.Add(this.mPrintPreviewThumbnail);
			resources.ApplyResources(this.mThumbnailViewerPanel, "mThumbnailViewerPanel");
			this.mThumbnailViewerPanel.Name = "mThumbnailViewerPanel";
			// 
			// PrintPreviewForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._BaseRibbonFormAutoHideControl);
			this.Controls.Add(this.mMainPrintPreviewControl);
			this.Controls.Add(this.mThumbnailViewerPanel);
			this.Controls.Add(this._BaseRibbonFormUnpinnedTabAreaTop);
			this.Controls.Add(this._BaseRibbonFormUnpinnedTabAreaBottom);
			this.Controls.Add(this._BaseRibbonFormUnpinnedTabAreaLeft);
			this.Controls.Add(this._BaseRibbonFormUnpinnedTabAreaRight);
			this.Name = "PrintPreviewForm";
			this.ShowInTaskbar = true;
			this.mStatusBar.SetStatusBarText(((System.ComponentModel.Component)(this)), "       ");
			this.Controls.SetChildIndex(this.mStatusBar, 0);
			this.Controls.SetChildIndex(this._BaseForm_Toolbars_Dock_Area_Bottom, 0);
			this.Controls.SetChildIndex(this._BaseForm_Toolbars_Dock_Area_Top, 0);
			this.Controls.SetChildIndex(this._BaseForm_Toolbars_Dock_Area_Right, 0);
			this.Controls.SetChildIndex(this._BaseForm_Toolbars_Dock_Area_Left, 0);
			this.Controls.SetChildIndex(this._BaseRibbonFormUnpinnedTabAreaRight, 0);
			this.Controls.SetChildIndex(this._BaseRibbonFormUnpinnedTabAreaLeft, 0);
			this.Controls.SetChildIndex(this._BaseRibbonFormUnpinnedTabAreaBottom, 0);
			this.Controls.SetChildIndex(this._BaseRibbonFormUnpinnedTabAreaTop, 0);
			this.Controls.SetChildIndex(this.mThumbnailViewerPanel, 0);
			this.Controls.SetChildIndex(this.mMainPrintPreviewControl, 0);
			this.Controls.SetChildIndex(this._BaseRibbonFormAutoHideControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.mToolbarsManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMainPrintPreviewControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mPrintPreviewThumbnail)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mPrintPreviewDockManager)).EndInit();
			this.mThumbnailViewerPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private Infragistics.Win.Printing.UltraPrintDocument mCurrentDocument;
		private Infragistics.Win.Printing.UltraPrintPreviewControl mMainPrintPreviewControl;
		private Infragistics.Win.Printing.UltraPrintPreviewThumbnail mPrintPreviewThumbnail;
		private Infragistics.Win.UltraWinDock.UltraDockManager mPrintPreviewDockManager;
		private Infragistics.Win.UltraWinDock.AutoHideControl _BaseRibbonFormAutoHideControl;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _BaseRibbonFormUnpinnedTabAreaTop;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _BaseRibbonFormUnpinnedTabAreaBottom;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _BaseRibbonFormUnpinnedTabAreaLeft;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _BaseRibbonFormUnpinnedTabAreaRight;
		private System.Windows.Forms.Panel mThumbnailViewerPanel;
		readonly double MinZoom = 0.5;
		readonly double MaxZoom = 6;
		readonly int NarrowMarginMetric = 13;
		readonly int ModerateMarginMetric = 19;
		readonly int NormalMarginMetric = 25;
		readonly int WideMarginMetric = 50;
		readonly double NarrowMarginImperial = 0.5;
		readonly double ModerateMarginImperial = 0.75;
		readonly double NormalMarginImperial = 1.0;
		readonly double WideMarginImperial = 2.0;
		private double mZoom = 1.0f;
		private string mPreviousMarginKey = string.Empty;
	}
}
