/*
 * Builds a dialog that lists the columns of another Infragistics grid and lets the user show, hide
 * and restyle them. The constructor copies each eligible column's state into a DataTable bound to
 * a local grid, and edits to that grid are written straight back to the source grid's columns. The
 * row and alternate-row colour pickers write to every band of the source grid. The mbIsLoading
 * flag stays set while the form fills itself, so setup cannot trigger write-backs or a second
 * population.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Modal column chooser whose Close button returns DialogResult.OK; all changes are already
    /// applied to the source grid as the user makes them.
    /// </summary>
    public class GridColumnsShowHide : BaseForm
    {
        private ACUltraGrid mColumnsGrid;
        private ACUltraButton mCloseButton;
        private ACUltraButton mAllShowButton;
        private ACUltraButton mAllHideButton;
        private ACUltraLabel mRowBackColorLabel;
        private ACUltraLabel mAltRowColorLabel;
        private ACUltraCheckBox mHideIDColumnsCheckbox;
        private ACUltraColorPicker mRowBackColorPicker;
        private ACUltraColorPicker mAlternateRowBackColorPicker;
        /// <summary>
        /// Source grid whose layout is read and changed; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        private UltraGridBase mDataGrid = null;
        /// <summary>
        /// True only during construction; the colour-picker handlers and the HideIDColumns setter
        /// check it so that setting initial values does not write back to the source grid or
        /// repopulate.
        /// </summary>
        private Boolean mbIsLoading = false;
        private Boolean mbHideIDColumns = true;
        /// <summary>
        /// When false, the ID checkbox is hidden and the ID filter in IsVisibleInColumnChooser
        /// never applies, whatever HideIDColumns holds.
        /// </summary>
        private Boolean mbDataSourceHasIDColumns = false;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Show/Hide and Configure data grid columns
        /// </summary>
        public GridColumnsShowHide(UltraGridBase dataGrid, Boolean dataSourceHasIDColumns)
        {
            InitializeComponent();
            // Set before any control is given a value, so the change events those assignments
            // raise are ignored.
            mbIsLoading = true;
            mbDataSourceHasIDColumns = dataSourceHasIDColumns;
            this.mDataGrid = dataGrid;
            // Hidden rather than disabled, because without ID columns the option has no effect.
            if (!mbDataSourceHasIDColumns) this.mHideIDColumnsCheckbox.Visible = false;
            this.mHideIDColumnsCheckbox.Checked = this.mbHideIDColumns;
            PopulateGrid();
            // Initial colours come from band 0 only, but the pickers' handlers later write their
            // colour to every band.
            this.mRowBackColorPicker.Color = mDataGrid.DisplayLayout.Bands[0].Override.RowAppearance.BackColor;
            this.mAlternateRowBackColorPicker.Color = mDataGrid.DisplayLayout.Bands[0].Override.RowAlternateAppearance.BackColor;
            mbIsLoading = false;
        }

        /// <summary>
        /// Flag to Show/Hide primary key ID columns (ID columns are automatically configured to be hidden, or not)
        /// </summary>
        public Boolean HideIDColumns 
        {
            get { return this.mbHideIDColumns; }
            // Assigning Checked keeps the checkbox in step when the property is set from code; the
            // checkbox handler assigns this property back, so both paths end up here.
            set { this.mbHideIDColumns = value; this.mHideIDColumnsCheckbox.Checked = this.mbHideIDColumns;
                // The list is rebuilt only after construction and only when ID columns can exist,
                // since otherwise the filter result would not change.
                if (!mbIsLoading && mbDataSourceHasIDColumns)
                {
                    this.PopulateGrid();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from the source grid and replaces the DataSource, so any earlier
        /// rows and edits in the local grid are discarded.
        /// </summary>
        private void PopulateGrid()
        {
                DataTable serDT = SetDataTable();
                DataRow serDR = default(DataRow);


                // Walks every column of every band, skipping columns excluded from the column
                // chooser and, when filtered, primary-key columns. Distinct compares the anonymous
                // objects by all seven values, so a column appearing in two bands with the same
                // key, caption, font, colours, visibility and merge state becomes a single row.
                var columnsInfo =
                (from UltraGridBand band in mDataGrid.DisplayLayout.Bands.All
                    from UltraGridColumn column in band.Columns.All
                    where IsVisibleInColumnChooser(column)
                    select new
                    {
                        // Visibility is read through IsVisibleInLayout, but edits to the Visible
                        // cell write Hidden in UltraGrid_BeforeCellUpdate.
                        Visible = column.IsVisibleInLayout,
                        Key = column.Key,
                        Caption = column.Header.Caption,
                        Font = column.CellAppearance.FontData.Name,
                        ForeColor = column.CellAppearance.ForeColor,
                        BackColor = column.CellAppearance.BackColor,
                        Merge = (column.MergedCellStyle == MergedCellStyle.Always) ? true : false
                    }).Distinct(); // Filter column collections to remove duplicated ones

                foreach (var column in columnsInfo)
                {
                    serDR = serDT.NewRow();
                    serDR["Visible"] = column.Visible;
                    serDR["Key"] = column.Key;
                    serDR["Name"] = column.Caption;
                    serDR["Font"] = column.Font;
                    // An empty colour means the column inherits its colour; Black and White are
                    // shown instead so the colour cells hold a real value.
                    serDR["ForeColor"] = column.ForeColor.IsEmpty ? Color.Black : column.ForeColor;
                    serDR["BackColor"] = column.BackColor.IsEmpty ? Color.White : column.BackColor;
                    serDR["MergeCells"] = column.Merge;
                    serDT.Rows.Add(serDR);
                }
                mColumnsGrid.DataSource = serDT;

        }

        /// <summary>
        /// Column names here must match the keys switched on in UltraGrid_BeforeCellUpdate and the
        /// columns defined for mColumnsGrid in InitializeComponent. Key has no type given, so it is
        /// a string column.
        /// </summary>
        private DataTable SetDataTable()
        {
                DataTable dt = new DataTable("Columns");
                dt.Columns.Add("Key");
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Font", typeof(string));
                dt.Columns.Add("ForeColor", typeof(Color));
                dt.Columns.Add("BackColor", typeof(Color));
                dt.Columns.Add("Visible", typeof(Boolean));
                dt.Columns.Add("MergeCells", typeof(Boolean));
                return dt;
        }


        /// <summary>
        /// Sets the Visible cell of each row listed in the local grid to the same value.
        /// </summary>
        private void ShowHideAll(Boolean bShowHide)
        {
            foreach (UltraGridRow serRow in mColumnsGrid.Rows)
            {
                serRow.Cells["Visible"].Value = bShowHide;
            }
        }


        ///////////////////////////////////////////////////////////////////////////////////////////////////
        private Boolean IsVisibleInColumnChooser(UltraGridColumn dataColumn)
        {
            // Columns marked ExcludeFromColumnChooser.True are never listed, even when ID
            // filtering is off.
            if (dataColumn.ExcludeFromColumnChooser != ExcludeFromColumnChooser.True)
            {
                if (this.mbDataSourceHasIDColumns && this.HideIDColumns)
                {
                    // hide ID column when HideIDColumns (mHideIDColumnsCheckbox) is "checked"
                    if (IsPrimaryKeyColumn(dataColumn))
                    {
                            return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by name only, comparing the grid column's Key with each DataColumn name that
        /// GetPrimaryKeyColumns(0) returns. Returns false when the source grid is not an
        /// ACUltraGrid, so no column is then treated as a key.
        /// </summary>
        private Boolean IsPrimaryKeyColumn(UltraGridColumn dataColumn)
        {
            ACUltraGrid pGrid = this.mDataGrid as ACUltraGrid;
            if (pGrid != null)
            {
                List<System.Data.DataColumn> listPrimaryKeyColumns = pGrid.GetPrimaryKeyColumns(0);
                foreach (DataColumn pCol in listPrimaryKeyColumns)
                {
                    if (pCol.ColumnName == dataColumn.Key)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        ///////////////////////////////////////////////////////////////////////////////////////////////////

        private void AllShow_Click(object sender, System.EventArgs e)
        {
            ShowHideAll(true);
        }

        private void AllHide_Click(object sender, System.EventArgs e)
        {
            ShowHideAll(false);
        }


        private void AlternateRowBackColorPicker_ValueChanged(object sender, EventArgs e)
        {
            if (!mbIsLoading)
            {
                // Every band gets the colour, not just band 0, so child rows match the top level.
                foreach (Infragistics.Win.UltraWinGrid.UltraGridBand serBand in this.mDataGrid.DisplayLayout.Bands)
                {
                    serBand.Override.RowAlternateAppearance.BackColor = mAlternateRowBackColorPicker.Color;
                }
            }
        }

        private void RowBackColorPicker_ValueChanged(object sender, EventArgs e)
        {
            if (!mbIsLoading)
            {
                foreach (Infragistics.Win.UltraWinGrid.UltraGridBand serBand in this.mDataGrid.DisplayLayout.Bands)
                {
                    serBand.Override.RowAppearance.BackColor = mRowBackColorPicker.Color;
                }
            }
            
        }


        /////////////////////////////////////////////////////
        #region Grid Events
        /////////////////////////////////////////////////////

        private void HideIDColumns_CheckedChanged(object sender, EventArgs e)
        {
            // Routes the checkbox through the property so its setter does the reload.
            this.HideIDColumns = mHideIDColumnsCheckbox.Checked;
        }

        /// <summary>
        /// Runs before the local grid commits a cell edit. It finds the source column whose key
        /// matches the row's Key cell in each band, then applies e.NewValue according to which
        /// local column was edited.
        /// </summary>
        private void UltraGrid_BeforeCellUpdate(object sender, Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventArgs e)
        {
            try
            {
                Boolean gridChanged = false;
                Int32 iKeyValue = 0;
                if (!int.TryParse(e.Cell.Row.Cells["Key"].Value.ToString(), out iKeyValue))
                {
                    iKeyValue = -1;
                }
                foreach (UltraGridBand band in this.mDataGrid.DisplayLayout.Bands)
                {
                    if (iKeyValue >= 0 && iKeyValue < band.Columns.Count)
                    {
                        continue;
                    }
                    // The Key cell holds the source column's Key, so IndexOf finds the same-named
                    // column in each band that has one.
                    String serKey = e.Cell.Row.Cells["Key"].Value.ToString();
                    if (band.Columns.IndexOf(serKey) >= 0)
                    {
                        UltraGridColumn udc = band.Columns[serKey];
                        if (udc != null)
                        {
                            switch (e.Cell.Column.Key)
                            {
                                case "Visible":
                                    // Only a visibility change sets gridChanged, so font, colour
                                    // and merge edits never trigger the width recalculation below.
                                    udc.Hidden = !((Boolean)e.NewValue); gridChanged = true;
                                    break;
                                case "Font":
                                    udc.CellAppearance.FontData.Name = (String)e.NewValue;
                                    break;
                                case "ForeColor":
                                    udc.CellAppearance.ForeColor = (Color)e.NewValue;
                                    break;
                                case "BackColor":
                                    udc.CellAppearance.BackColor = (Color)e.NewValue;
                                    // BackColor2 gets the same value so that any gradient set on
                                    // the appearance draws as one flat colour.
                                    udc.CellAppearance.BackColor2 = (Color)e.NewValue;
                                    break;
                                case "MergeCells":
                                    if ((Boolean)e.NewValue)
                                    {
                                        // Always merges cells only when their text matches and the
                                        // rows before them are also the same; the Never branch
                                        // puts both related settings back to plain values.
                                        udc.MergedCellStyle = MergedCellStyle.Always;
                                        udc.MergedCellEvaluationType = MergedCellEvaluationType.MergeSameTextAndPreviousRowsAreSame;
                                        udc.MergedCellContentArea = MergedCellContentArea.VisibleRect;
                                    }
                                    else
                                    {
                                        udc.MergedCellStyle = MergedCellStyle.Never;
                                        udc.MergedCellEvaluationType = MergedCellEvaluationType.MergeSameText;
                                        udc.MergedCellContentArea = MergedCellContentArea.Default;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            ACUltraGrid pGrid = mDataGrid as ACUltraGrid;
                            // Applies only when the source grid is an ACUltraGrid with
                            // GridAutoResize turned on.
                            if (gridChanged && pGrid != null && pGrid.GridAutoResize)
                            {
                                int numberOfColumnsDisplayed = 0;
                                foreach (var col in band.Columns)
                                {
                                    if ( ! col.Hidden)
                                    {                                       
                                        numberOfColumnsDisplayed += 1;
                                    }
                                }
                                foreach (var col in band.Columns)
                                {
                                    if ( ! col.Hidden)
                                    {
                                        // Widths use integer division: a 605-pixel-wide grid with
                                        // 4 visible columns gives each column 151 pixels. The
                                        // second loop runs only over visible columns, so a count
                                        // of zero never reaches this division.
                                        col.Width =  mDataGrid.Width / (numberOfColumnsDisplayed) ;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

        }

        private void UltraGrid_CellChange(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
        {
            // Commits the edit as soon as a cell changes, so a checkbox click or colour choice
            // reaches UltraGrid_BeforeCellUpdate at once instead of only when the cell loses
            // focus.
            this.mColumnsGrid.UpdateData();
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridColumnsShowHide));
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Key");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Visible");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Font");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("BackColor");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ForeColor");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("MergeCells");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            this.mAlternateRowBackColorPicker = new TALLENEX.Shared.Controls.ACUltraColorPicker();
            this.mRowBackColorPicker = new TALLENEX.Shared.Controls.ACUltraColorPicker();
            this.mHideIDColumnsCheckbox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mAltRowColorLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.mRowBackColorLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.mAllHideButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mAllShowButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mCloseButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mColumnsGrid = new TALLENEX.Shared.Controls.ACUltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.mAlternateRowBackColorPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRowBackColorPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHideIDColumnsCheckbox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColumnsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // mAlternateRowBackColorPicker
            // 
            resources.ApplyResources(this.mAlternateRowBackColorPicker, "mAlternateRowBackColorPicker");
            this.mAlternateRowBackColorPicker.BindingColumnName = "";
            this.mAlternateRowBackColorPicker.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.mAlternateRowBackColorPicker.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.mAlternateRowBackColorPicker.Name = "mAlternateRowBackColorPicker";
            this.mAlternateRowBackColorPicker.ValueChanged += new System.EventHandler(this.AlternateRowBackColorPicker_ValueChanged);
            // 
            // mRowBackColorPicker
            // 
            resources.ApplyResources(this.mRowBackColorPicker, "mRowBackColorPicker");
            this.mRowBackColorPicker.BindingColumnName = "";
            this.mRowBackColorPicker.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.mRowBackColorPicker.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.mRowBackColorPicker.Name = "mRowBackColorPicker";
            this.mRowBackColorPicker.ValueChanged += new System.EventHandler(this.RowBackColorPicker_ValueChanged);
            // 
            // mHideIDColumnsCheckbox
            // 
            resources.ApplyResources(this.mHideIDColumnsCheckbox, "mHideIDColumnsCheckbox");
            appearance1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.mHideIDColumnsCheckbox.Appearance = appearance1;
            this.mHideIDColumnsCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mHideIDColumnsCheckbox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mHideIDColumnsCheckbox.BindingColumnName = "";
            this.mHideIDColumnsCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            resources.ApplyResources(appearance39, "appearance39");
            resources.ApplyResources(appearance39.FontData, "appearance39.FontData");
            appearance39.ForceApplyResources = "FontData|";
            this.mHideIDColumnsCheckbox.CheckedAppearance = appearance39;
            this.mHideIDColumnsCheckbox.ImageTransparentColor = System.Drawing.SystemColors.Control;
            this.mHideIDColumnsCheckbox.Name = "mHideIDColumnsCheckbox";
            this.mHideIDColumnsCheckbox.CheckedChanged += new System.EventHandler(this.HideIDColumns_CheckedChanged);
            // 
            // mAltRowColorLabel
            // 
            resources.ApplyResources(this.mAltRowColorLabel, "mAltRowColorLabel");
            appearance38.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance38.FontData, "appearance38.FontData");
            resources.ApplyResources(appearance38, "appearance38");
            appearance38.ForceApplyResources = "FontData|";
            this.mAltRowColorLabel.Appearance = appearance38;
            this.mAltRowColorLabel.Name = "mAltRowColorLabel";
            // 
            // mRowBackColorLabel
            // 
            resources.ApplyResources(this.mRowBackColorLabel, "mRowBackColorLabel");
            appearance37.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance37.FontData, "appearance37.FontData");
            resources.ApplyResources(appearance37, "appearance37");
            appearance37.ForceApplyResources = "FontData|";
            this.mRowBackColorLabel.Appearance = appearance37;
            this.mRowBackColorLabel.Name = "mRowBackColorLabel";
            // 
            // mAllHideButton
            // 
            resources.ApplyResources(this.mAllHideButton, "mAllHideButton");
            this.mAllHideButton.Name = "mAllHideButton";
            this.mAllHideButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mAllHideButton.Click += new System.EventHandler(this.AllHide_Click);
            // 
            // mAllShowButton
            // 
            resources.ApplyResources(this.mAllShowButton, "mAllShowButton");
            this.mAllShowButton.Name = "mAllShowButton";
            this.mAllShowButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mAllShowButton.Click += new System.EventHandler(this.AllShow_Click);
            // 
            // mCloseButton
            // 
            resources.ApplyResources(this.mCloseButton, "mCloseButton");
            this.mCloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mCloseButton.Name = "mCloseButton";
            this.mCloseButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;

            // 
            // mColumnsGrid
            // 
            this.mColumnsGrid.AllowRightClickRowSelection = true;
            resources.ApplyResources(this.mColumnsGrid, "mColumnsGrid");
            this.mColumnsGrid.BindingColumnName = null;
            appearance10.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance10.FontData, "appearance10.FontData");
            resources.ApplyResources(appearance10, "appearance10");
            appearance10.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.Appearance = appearance10;
            this.mColumnsGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn1.Header.Caption = resources.GetString("resource.Caption");
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn1.Width = 61;
            ultraGridColumn2.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn2.Header.Caption = resources.GetString("resource.Caption1");
            ultraGridColumn2.Header.VisiblePosition = 2;
            ultraGridColumn2.Width = 190;
            ultraGridColumn3.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn3.Header.Caption = resources.GetString("resource.Caption2");
            ultraGridColumn3.Header.VisiblePosition = 1;
            ultraGridColumn3.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            ultraGridColumn3.Width = 35;
            ultraGridColumn4.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn4.Header.Caption = resources.GetString("resource.Caption3");
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Hidden = true;
            ultraGridColumn4.Width = 75;
            ultraGridColumn5.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn5.Header.Caption = resources.GetString("resource.Caption4");
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Color;
            ultraGridColumn5.Width = 100;
            ultraGridColumn6.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn6.Header.Caption = resources.GetString("resource.Caption5");
            ultraGridColumn6.Header.VisiblePosition = 5;
            ultraGridColumn6.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Color;
            ultraGridColumn6.Width = 82;
            ultraGridColumn7.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn7.Header.Caption = resources.GetString("resource.Caption6");
            ultraGridColumn7.Header.VisiblePosition = 6;
            ultraGridColumn7.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            ultraGridColumn7.Width = 75;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7});
            this.mColumnsGrid.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.mColumnsGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance11.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.CaptionAppearance = appearance11;
            this.mColumnsGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance12.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance12.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance12.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance12.BorderColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.GroupByBox.Appearance = appearance12;
            this.mColumnsGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.mColumnsGrid.DisplayLayout.GroupByBox.Hidden = true;
            appearance13.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance13.BackColor2 = System.Drawing.SystemColors.Control;
            appearance13.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance13.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance13;
            this.mColumnsGrid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance14.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
            resources.ApplyResources(appearance14, "appearance14");
            appearance14.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.Override.CellAppearance = appearance14;
            appearance15.BackColor = System.Drawing.Color.Transparent;
            appearance15.ImageBackground = ((System.Drawing.Image)(resources.GetObject("appearance15.ImageBackground")));
            resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
            resources.ApplyResources(appearance15, "appearance15");
            appearance15.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.Override.FixedHeaderAppearance = appearance15;
            appearance16.BackColor = System.Drawing.Color.White;
            appearance16.ImageBackground = ((System.Drawing.Image)(resources.GetObject("appearance16.ImageBackground")));
            appearance16.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
            resources.ApplyResources(appearance16, "appearance16");
            appearance16.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.Override.HeaderAppearance = appearance16;
            appearance17.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
            resources.ApplyResources(appearance17, "appearance17");
            appearance17.ForceApplyResources = "FontData|";
            this.mColumnsGrid.DisplayLayout.Override.RowAppearance = appearance17;
            this.mColumnsGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            scrollBarLook1.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
            this.mColumnsGrid.DisplayLayout.ScrollBarLook = scrollBarLook1;
            this.mColumnsGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.mColumnsGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.mColumnsGrid.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            this.mColumnsGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.mColumnsGrid.EnableEventHandlers = true;
            this.mColumnsGrid.ExcludeColumns = null;
            
            this.mColumnsGrid.Name = "mColumnsGrid";
            this.mColumnsGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.UltraGrid_CellChange);
            this.mColumnsGrid.BeforeCellUpdate += new Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventHandler(this.UltraGrid_BeforeCellUpdate);
            // 
            // GridColumnsShowHide
            // 
            this.AcceptButton = this.mCloseButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mAlternateRowBackColorPicker);
            this.Controls.Add(this.mRowBackColorPicker);
            this.Controls.Add(this.mHideIDColumnsCheckbox);
            this.Controls.Add(this.mAltRowColorLabel);
            this.Controls.Add(this.mRowBackColorLabel);
            this.Controls.Add(this.mAllHideButton);
            this.Controls.Add(this.mAllShowButton);
            this.Controls.Add(this.mCloseButton);
            this.Controls.Add(this.mColumnsGrid);
            this.Name = "GridColumnsShowHide";
            ((System.ComponentModel.ISupportInitialize)(this.mAlternateRowBackColorPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRowBackColorPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHideIDColumnsCheckbox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColumnsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
