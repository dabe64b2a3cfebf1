namespace TALLENEX.Shared.Controls
{
  partial class Options
  {
    private System.ComponentModel.IContainer components = null;

    private ACUltraButton mCancelButton;
    private ACUltraButton mOKButton;
    private ACGroupPicker mGroupPicker;
    private System.Windows.Forms.Panel mOptionsDisplayPanel;
    private ACGraphicBanner mOptionsBanner;
    private ACUltraGrid mOptionGrid;

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
      Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
      this.mCancelButton = new ACUltraButton();
      this.mOKButton = new ACUltraButton();
      this.mGroupPicker = new ACGroupPicker();
      this.mOptionsDisplayPanel = new System.Windows.Forms.Panel();
      this.mOptionGrid = new ACUltraGrid();
      this.mOptionsBanner = new ACGraphicBanner();
      this.mOptionsDisplayPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mOptionGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // mCancelButton
      // 
      resources.ApplyResources(this.mCancelButton, "mCancelButton");
      this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancelButton.Name = "mCancelButton";
      this.mCancelButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      // 
      // mOKButton
      // 
      resources.ApplyResources(this.mOKButton, "mOKButton");
      this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.mOKButton.Name = "mOKButton";
      this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
      // 
      // mGroupPicker
      // 
      this.mGroupPicker.ActiveIndex = -1;
      resources.ApplyResources(this.mGroupPicker, "mGroupPicker");
      this.mGroupPicker.BackColor = System.Drawing.Color.White;
      this.mGroupPicker.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mGroupPicker.Name = "mGroupPicker";
      // 
      // mOptionsDisplayPanel
      // 
      resources.ApplyResources(this.mOptionsDisplayPanel, "mOptionsDisplayPanel");
      this.mOptionsDisplayPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mOptionsDisplayPanel.Controls.Add(this.mOptionGrid);
      this.mOptionsDisplayPanel.Controls.Add(this.mOptionsBanner);
      this.mOptionsDisplayPanel.Name = "mOptionsDisplayPanel";
      // 
      // mOptionGrid
      // 
      this.mOptionGrid.AllowRightClickRowSelection = true;
      this.mOptionGrid.BindingColumnName = null;
      appearance1.BackColor = System.Drawing.Color.White;
      this.mOptionGrid.DisplayLayout.Appearance = appearance1;
      this.mOptionGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
      this.mOptionGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance22.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance22.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance22.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance22.BorderColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
      resources.ApplyResources(appearance22, "appearance22");
      appearance22.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.GroupByBox.Appearance = appearance22;
      this.mOptionGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance24.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance24.BackColor2 = System.Drawing.SystemColors.Control;
      appearance24.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
      resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
      resources.ApplyResources(appearance24, "appearance24");
      appearance24.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance24;
      this.mOptionGrid.DisplayLayout.MaxColScrollRegions = 1;
      this.mOptionGrid.DisplayLayout.MaxRowScrollRegions = 1;
      appearance13.BackColor = System.Drawing.SystemColors.Window;
      appearance13.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
      resources.ApplyResources(appearance13, "appearance13");
      appearance13.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.ActiveCellAppearance = appearance13;
      appearance2.BackColor = System.Drawing.Color.FromArgb(248, 205, 78);
      appearance2.BackColor2 = System.Drawing.Color.FromArgb(255, 246, 117);
      appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
      appearance2.ForeColor = System.Drawing.Color.Black;
      appearance2.ForceApplyResources = "FontData";
      this.mOptionGrid.DisplayLayout.Override.ActiveCellColumnHeaderAppearance = appearance2;
      appearance3.BackColor = System.Drawing.Color.FromArgb(248, 205, 78);
      appearance3.BackColor2 = System.Drawing.Color.FromArgb(255, 246, 117);
      appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
      this.mOptionGrid.DisplayLayout.Override.ActiveCellRowSelectorAppearance = appearance3;
      this.mOptionGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.mOptionGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance15.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
      resources.ApplyResources(appearance15, "appearance15");
      appearance15.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.CardAreaAppearance = appearance15;
      appearance16.BorderColor = System.Drawing.Color.White;
      appearance16.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
      resources.ApplyResources(appearance16, "appearance16");
      appearance16.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.CellAppearance = appearance16;
      this.mOptionGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.mOptionGrid.DisplayLayout.Override.CellPadding = 0;
      appearance17.BackColor = System.Drawing.SystemColors.Control;
      appearance17.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance17.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance17.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
      appearance17.BorderColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
      resources.ApplyResources(appearance17, "appearance17");
      appearance17.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.GroupByRowAppearance = appearance17;
      appearance4.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
      resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
      appearance4.ForeColor = System.Drawing.Color.Black;
      appearance4.ForceApplyResources = "FontData";
      this.mOptionGrid.DisplayLayout.Override.HeaderAppearance = appearance4;
      this.mOptionGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.mOptionGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
      this.mOptionGrid.DisplayLayout.Override.HotTrackHeaderAppearance = appearance2;
      this.mOptionGrid.DisplayLayout.Override.HotTrackRowSelectorAppearance = appearance3;
      appearance19.BackColor = System.Drawing.SystemColors.Window;
      appearance19.BorderColor = System.Drawing.Color.White;
      resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
      resources.ApplyResources(appearance19, "appearance19");
      appearance19.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.RowAppearance = appearance19;
      appearance5.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
      this.mOptionGrid.DisplayLayout.Override.RowSelectorAppearance = appearance5;
      this.mOptionGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance20.BackColor = System.Drawing.SystemColors.ControlLight;
      resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
      resources.ApplyResources(appearance20, "appearance20");
      appearance20.ForceApplyResources = "FontData|";
      this.mOptionGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance20;
      appearance6.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
      appearance6.BorderColor = System.Drawing.Color.FromArgb(126, 165, 211);
      scrollBarLook1.Appearance = appearance6;
      appearance7.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
      appearance7.BackColor2 = System.Drawing.Color.FromArgb(157, 196, 242);
      appearance7.BackColorDisabled = System.Drawing.Color.FromArgb(176, 215, 255);
      scrollBarLook1.ButtonAppearance = appearance7;
      appearance8.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
      appearance8.BackColor2 = System.Drawing.Color.FromArgb(157, 196, 242);
      appearance8.BorderColor = System.Drawing.Color.FromArgb(126, 165, 211);
      scrollBarLook1.ThumbAppearance = appearance8;
      appearance9.BackColor = System.Drawing.Color.FromArgb(166, 205, 255);
      appearance9.BackColor2 = System.Drawing.Color.FromArgb(166, 205, 255);
      scrollBarLook1.TrackAppearance = appearance9;
      scrollBarLook1.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
      this.mOptionGrid.DisplayLayout.ScrollBarLook = scrollBarLook1;
      this.mOptionGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.mOptionGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.mOptionGrid.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControlOnLastCell;
      this.mOptionGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
      resources.ApplyResources(this.mOptionGrid, "mOptionGrid");
      this.mOptionGrid.EnableEventHandlers = true;
      this.mOptionGrid.ExcludeColumns = null;
      this.mOptionGrid.GridAutoResize = false;
      this.mOptionGrid.GridTranslate = true;
      this.mOptionGrid.Name = "mOptionGrid";
      this.mOptionGrid.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.mOptionGrid_ClickCell);
      this.mOptionGrid.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.OptionGrid_ClickCellButton);
      this.mOptionGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.OptionGrid_InitializeLayout);
      // 
      // mOptionsBanner
      // 
      this.mOptionsBanner.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.mOptionsBanner, "mOptionsBanner");
      this.mOptionsBanner.FontSize = 12;
      this.mOptionsBanner.IconImage = null;
      this.mOptionsBanner.Name = "mOptionsBanner";
      this.mOptionsBanner.TextColor = System.Drawing.Color.Empty;
      // 
      // Options
      // 
      this.AcceptButton = this.mOKButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.mCancelButton;
      this.Controls.Add(this.mOptionsDisplayPanel);
      this.Controls.Add(this.mGroupPicker);
      this.Controls.Add(this.mOKButton);
      this.Controls.Add(this.mCancelButton);
      this.Name = "Options";
      this.ShowIcon = false;
      this.Load += new System.EventHandler(this.Options_Load);
      this.mOptionsDisplayPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mOptionGrid)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
