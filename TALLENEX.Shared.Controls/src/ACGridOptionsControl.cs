/*
 * Adds a drop-down toolbar of grid commands to one bound ACUltraGrid. The commands are select all,
 * expand or collapse rows, print preview, Excel export, copy, auto-fit, group-by, filtering, saved
 * filters, row summaries, show/hide columns, layout reset, sort reset and save/load. Every command
 * arrives through the toolbars manager's ToolClick handler, which switches on the tool key and
 * acts on the grid held in mBoundGrid. The checked state of the toggle buttons is copied back from
 * the grid by RefreshToolButtonStates. That runs when the grid raises InitializeLayout, after a
 * layout load and after ResetLayout, and it sets mbSettingRefresh so ToolClick ignores clicks
 * while the buttons change. Layouts are written as grid layout files to the application's
 * temporary folder and read back from there, or else from the installed layout folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.StruCad;
using Constants = TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Utility;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.Printing;


namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Derived controls can change the behaviour through the virtual members userSaveGridLayout,
    /// userLoadGridLayout, RowSummaries, ShowHideColumns and OnResetGridLayout, and can handle the
    /// ResetGridLayout event instead of overriding.
    /// </summary>
    public class ACGridOptionsControl : BaseControl
    {
        #region ACGridOptionsControl Property Statics

        /// <summary>
        /// Export builds its suggested file name from this header, then either the grid's
        /// BindingColumnName or the unnamed caption, then the Excel extension.
        /// </summary>
        private static readonly String GridExportHeader = StruCadSystemStrings.GridExportHeaderCaption;
        private static readonly String GridExportUnnamed = StruCadSystemStrings.GridExportUnnamedCaption;
        private static readonly String ExcelFileExtension = ".xls";

        /// <summary>
        /// This subkey is read under HKEY_CLASSES_ROOT by InstalledExcelVersion. Its default value
        /// holds the current Excel ProgID, whose last dotted part is the version.
        /// </summary>
        private static readonly String ExcelVersionRegistryKey = @"\Excel.Application\CurVer";

        private static readonly int FilterRowSpacingBefore = 5;
        private static readonly int FilterRowSpacingAfter = 5;
        #endregion ACGridOptionsControl Property Statics

        #region ACGridOptions Enums

        /// <summary>
        /// Grid Options keys.
        /// </summary>
        public enum GridOptionKey
        {
            /// <summary>Select All key.</summary>
            SelectAll,

            /// <summary>Export key.</summary>
            Export,

            /// <summary>Group By key.</summary>
            Group_By,

            /// <summary>Filter Columns key.</summary>
            Filter_Columns,

            /// <summary>Show/Hide Columns key.</summary>
            Show_Hide_Columns,

            /// <summary>Grid dropdown key.</summary>
            GridDropDown,

            /// <summary>Print Preview key.</summary>
            Print_Preview,

            /// <summary>Row Summaries key.</summary>
            Row_Summaries,

            /// <summary>Copy To Clipboard key.</summary>
            CopyToClipboard,

            /// <summary>Autofit All Columns key.</summary>
            Autofit_Columns,

            /// <summary>Expand All key.</summary>
            ExpandAll,

            /// <summary>Collapse All key.</summary>
            CollapseAll,

            /// <summary>Reset Grid Layout key.</summary>
            Reset_Grid_Layout,

            /// <summary>Reset Sort Order key.</summary>
            Reset_Sort_Order,

            /// <summary>Save Grid key.</summary>
            SaveGrid,

            /// <summary>
            /// Load Grid key.
            /// </summary>
            LoadGrid,
        }

        #endregion ACGridOptions Enums

        #region Designer Fields

        /// <summary>
        /// Every tool lookup in this class goes through this manager by key. A manager swapped in
        /// through ToolbarsManager must hold tools with the same keys and types as the ones built
        /// in InitializeComponent, or the casts and asserts below fail.
        /// </summary>
        protected UltraToolbarsManager mGridOptionsToolbarsManager;
        private UltraToolbarsDockArea _ACGridOptionsControl_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _ACGridOptionsControl_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _ACGridOptionsControl_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _ACGridOptionsControl_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// The print preview dialog, print document and Excel exporter are created only the first
        /// time they are needed. They are added to components, so Dispose releases them along with
        /// the toolbars manager.
        /// </summary>
        private UltraPrintPreviewDialog mPrintPreviewDialog;
        private UltraGridPrintDocument mGridPrintDocument;
        private UltraGridExcelExporter mGridExcelExporter;

        #endregion Designer Fields

        #region Attributes

        /// <summary>
        /// This flag is true while code here is setting button states to match the grid.
        /// GridOptionsToolbarsManager_ToolClick returns at once while it is set, so a button
        /// changed here does not in turn change the grid.
        /// </summary>
        private bool mbSettingRefresh = false;

        /// <summary>
        /// The grid every command acts on. While it is null, ToolClick, ResetLayout,
        /// RefreshToolButtonStates and the save/load methods do nothing. FilterColumns,
        /// RowSummaries, ShowAllColumns, HideColumnsWithNoData and the dropdown handlers use it
        /// without a check.
        /// </summary>
        private ACUltraGrid mBoundGrid = null;

        /// <summary>
        /// This is true only while the modal show/hide columns dialog opened by ShowHideColumns is
        /// open, so derived code can tell that the dialog is up.
        /// </summary>
        protected bool mShowHideColumnsVisible = false;
        /// <summary>
        /// This is copied to the ResetGridLayout tool's visibility in the constructor and in the
        /// ResetGridLayoutsVisible setter. It starts false, so the tool starts hidden.
        /// </summary>
        private bool mResetGridLayoutsVisible = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ACGridOptionsControl()
        {
            // The tools are created inside InitializeComponent, so it must run before the
            // ResetGridLayout tool is looked up below.
            InitializeComponent();
            TransparentBackground = true;
            //set default visible of reset grid layout. This should be set to true for forms that hold grids not on main shells.
            mGridOptionsToolbarsManager.Tools["ResetGridLayout"].SharedProps.Visible = mResetGridLayoutsVisible;
        }
        #endregion Constructor

        #region Properties


        /// <summary>
        /// Gets or sets form control that this grid options will be acting on.
        /// </summary>
        public ACUltraGrid BoundGrid
        {
            get { return mBoundGrid; }
            set
            {
                // The handler is taken off the old grid before the new one is stored. Without
                // this, a grid that was replaced would keep calling RefreshToolButtonStates on
                // this control. Setting null just detaches.
                if (mBoundGrid != null)
                {
                    mBoundGrid.InitializeLayout -= new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(BoundGrid_InitializeLayout);
                }
                mBoundGrid = value;
                if (mBoundGrid != null)
                {
                    // After this, each InitializeLayout on the new grid, for example after a data
                    // source change, syncs the toggle buttons to that grid. Setting the same grid
                    // again removes and re-adds the one handler, so it is never attached twice.
                    mBoundGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(BoundGrid_InitializeLayout);
                }
            }
        }

        /// <summary>
        /// Returns ToolbarsManager's PopupMenu tool.  This is the grid dropdown.
        /// </summary>
        public PopupMenuTool PopupMenu
        {
            // The enum member's name "GridDropDown" is the key the designer gave the popup menu
            // tool. The cast fails if that tool is replaced by one of another type.
            get { return (PopupMenuTool)mGridOptionsToolbarsManager.Tools[ACGridOptionsControl.GridOptionKey.GridDropDown.ToString()]; }
        }

        /// <summary>
        /// This swaps only the reference. Event handlers wired in InitializeComponent stay on the
        /// original manager.
        /// </summary>
        public UltraToolbarsManager ToolbarsManager
        {
            get { return mGridOptionsToolbarsManager; }
            set
            {
                mGridOptionsToolbarsManager = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether the filter columns is enabled or not.
        /// </summary>
        public bool FilterColumnsEnabled
        {
            // This reads the check state of the FilterColumns toggle, which FilterColumns and
            // RefreshToolButtonStates keep in step with the grid's column filtering. It does not
            // inspect the grid.
            get { return ((StateButtonTool)(mGridOptionsToolbarsManager.Tools[GridOptionFilterColumnsToolName])).Checked; }
        }

        /// <summary>
        /// Get/Set value indicating whether 
        /// the Reset Grid Layout is visible or not
        /// </summary>
        public bool ResetGridLayoutsVisible
        {
            get { return mResetGridLayoutsVisible; }
            set
            {
                // The field and the tool are updated together so the getter always reports what
                // was last applied to the tool.
                mResetGridLayoutsVisible = value;
                mGridOptionsToolbarsManager.Tools["ResetGridLayout"].SharedProps.Visible = value;
            }
        }
        #endregion Properties

        #region Events

        /// <summary>
        /// Raised when a grid layout is required to be reset.
        /// </summary>
        public event ResetGridLayoutEventHandler ResetGridLayout;

        /// <summary>
        /// This is raised with true by the CopyToClipboard command, which is also bound to Ctrl+C,
        /// just after the grid's contents are copied.
        /// </summary>
        public event ControlCDetectedEventHandler CopyShortcutDetected;
        #endregion Events

        #region Methods

        /// <summary>
        /// Determines if the visible property of a gridoptions key button is visible or not
        /// </summary>
        /// <param name="key">The key value of the button</param>
        /// <returns>True/False</returns>
        public bool GetToolVisible(string key)
        {
            // The four Get/SetTool methods accept any tool key in the manager, including the
            // private *ToolName keys below. When the lookup returns null, a debug build asserts,
            // and the getters return false while the setters change nothing.
            ToolBase btn = mGridOptionsToolbarsManager.Tools[key];
            if (btn != null)
            {
                return mGridOptionsToolbarsManager.Tools[key].SharedProps.Visible;
            }
            else
            {
                Debug.Assert(false, key + " button does not exist in toolbarsmanager");
            }
            return false;
        }

        /// <summary>
        /// Sets the visible property of a gridoptions key button to visible or not by key
        /// </summary>
        /// <param name="key">The key value of the button</param>
        /// <param name="bVisible">True/False</param>
        public void SetToolVisible(string key, bool bVisible)
        {
            ToolBase btn = mGridOptionsToolbarsManager.Tools[key];
            if (btn != null)
            {
                mGridOptionsToolbarsManager.Tools[key].SharedProps.Visible = bVisible;
            }
            else
            {
                Debug.Assert(false, key + " button does not exist in toolbarsmanager");
            }
        }

        /// <summary>
        /// Determines if the enabled flag has been set on a gridoptions key button
        /// </summary>
        /// <param name="key">The gridoptions key value of the button</param>
        /// <returns>True/False</returns>
        public bool GetToolEnabled(string key)
        {
            ToolBase btn = mGridOptionsToolbarsManager.Tools[key];
            if (btn != null)
            {
                return mGridOptionsToolbarsManager.Tools[key].SharedProps.Enabled;
            }
            else
            {
                Debug.Assert(false, key + " button does not exist in toolbarsmanager");
            }
            return false;
        }

        /// <summary>
        /// Sets the enabled flag is set on a gridoptions key button
        /// </summary>
        /// <param name="key">The key value of the button</param>
        /// <param name="bEnabled">True/False</param>
        public void SetToolEnabled(string key, bool bEnabled)
        {
            ToolBase btn = mGridOptionsToolbarsManager.Tools[key];
            if (btn != null)
            {
                mGridOptionsToolbarsManager.Tools[key].SharedProps.Enabled = bEnabled;
            }
            else
            {
                Debug.Assert(false, key + " button does not exist in toolbarsmanager");
            }
        }

        /// <summary>
        /// Determines if the checked flag has been set on a gridoptions state button
        /// </summary>
        /// <param name="key">The gridoptions key value of the button</param>
        /// <returns>True/False</returns>
        public bool GetToolChecked(string key)
        {
            // Unlike the methods above, this does not assert. A missing key and a key naming a
            // plain ButtonTool both give null here and so return false.
            StateButtonTool btn = mGridOptionsToolbarsManager.Tools[key] as StateButtonTool;
            if (btn != null)
            {
                return btn.Checked;
            }
            return false;
        }

        /// <summary>
        /// Sets the checked flag is set on a gridoptions state button
        /// </summary>
        /// <param name="key">The key value of the button</param>
        /// <param name="bChecked">True/False</param>
        public void SetToolChecked(string key, bool bChecked)
        {
            // For a missing or non-state tool the call does nothing, without an assert.
            StateButtonTool btn = mGridOptionsToolbarsManager.Tools[key] as StateButtonTool;
            if (btn != null)
            {
                btn.Checked = bChecked;
            }
        }

        /// <summary>
        /// Resets the layout of a ultragrid to default. 
        /// Note: Any data source reset must occur last. Grid will be initialise layout event is 
        /// fired and is retains all state button information.
        /// </summary>
        public void ResetLayout()
        {
            // This puts the grid back to defaults: no auto-fit, group-by box hidden, filtering and
            // summaries off and default widths on every column of every band, then all columns
            // shown. The buttons are then refreshed so they read unchecked.
            if (mBoundGrid != null)
            {
                // Setting AutoFitStyle to None lets the ResetWidth calls below take effect. Under
                // ResizeAllColumns the grid sizes the columns itself.
                mBoundGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
                mBoundGrid.DisplayLayout.GroupByBox.Hidden = true;
                foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
                {
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        col.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
                        col.AllowRowSummaries = AllowRowSummaries.False;
                        col.ResetWidth();
                    }
                }
                // ShowAllColumns must run after the loop so that columns hidden by
                // HideColumnsWithNoData or the show/hide dialog also come back.
                ShowAllColumns();
                // RefreshToolButtonStates must come last so it reads the values set above. With
                // filtering now False everywhere, its call to FilterColumns(false) also clears
                // every band's column filters.
                RefreshToolButtonStates();
            }
        }

        /// <summary>
        /// Refreshes all state buttons with current settings from bound UltraGrid.
        /// </summary>
        public void RefreshToolButtonStates()
        {
            if (mBoundGrid != null)
            {
                // Each block below reads a setting from the grid and writes it to the matching
                // toggle. A missing toggle only asserts, and the flag is still cleared at the end.
                mbSettingRefresh = true;
                StateButtonTool stateButtonTool = mGridOptionsToolbarsManager.Tools[GridOptionAutofitColumnsToolName] as StateButtonTool;
                if (stateButtonTool != null)
                {
                    // Only ResizeAllColumns counts as checked. ExtendLastColumn leaves the button
                    // unchecked, which matches the cycle in AutoFitColumns.
                    if (mBoundGrid.DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns)
                    {
                        stateButtonTool.Checked = true;
                    }
                    else
                    {
                        stateButtonTool.Checked = false;
                    }
                }
                else
                {
                    Debug.Assert(false, "AutoFitColumns state button does not exist in toolbarsmanager");
                }
                stateButtonTool = mGridOptionsToolbarsManager.Tools[GridOptionGroupByToolName] as StateButtonTool;
                if (stateButtonTool != null)
                {
                    // The toggle shows whether the group-by box is shown, the reverse of Hidden.
                    stateButtonTool.Checked = !mBoundGrid.DisplayLayout.GroupByBox.Hidden;
                }
                else
                {
                    Debug.Assert(false, "GroupBy state button does not exist in toolbarsmanager");
                }



                stateButtonTool = mGridOptionsToolbarsManager.Tools[GridOptionFilterColumnsToolName] as StateButtonTool;
                if (stateButtonTool != null)
                {
                    // An empty first band skips both the filter and the summaries sync, leaving
                    // those toggles as they were.
                    if (mBoundGrid.DisplayLayout.Bands[0].Columns.Count > 0)
                    {
                        bool columnFilterIsEnabled = false;
                        foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
                        {
                            foreach (UltraGridColumn col in band.Columns)
                            {
                                // The search stops at the first column in any band that allows
                                // filtering. For example, if band 1 has one filterable column and
                                // band 0 has none, the result is true.
                                columnFilterIsEnabled = (col.AllowRowFiltering == Infragistics.Win.DefaultableBoolean.True);
                                if (columnFilterIsEnabled)
                                {
                                    break;
                                }
                            }
                            if (columnFilterIsEnabled)
                            {
                                break;
                            }
                           
                        }
                        // This does more than set the button. FilterColumns also writes the result
                        // back to every column in every band, so one filterable column turns
                        // filtering on for all, while false clears all band filters.
                        FilterColumns(columnFilterIsEnabled);
                    }
                }
                else
                {
                    Debug.Assert(false, "FilterColumns state button does not exist in toolbarsmanager");
                }

                stateButtonTool = mGridOptionsToolbarsManager.Tools[GridOptionRowSummariesToolName] as StateButtonTool;
                if (stateButtonTool != null)
                {
                    if (mBoundGrid.DisplayLayout.Bands[0].Columns.Count > 0)
                    {
                        // Only the first column of band 0 decides the summaries toggle, because
                        // RowSummaries sets every column the same way.
                        stateButtonTool.Checked = (mBoundGrid.DisplayLayout.Bands[0].Columns[0].AllowRowSummaries == AllowRowSummaries.True);
                    }
                }
                else
                {
                    Debug.Assert(false, "RowSummaries state button does not exist in toolbarsmanager");
                }

                // LoadGridLayout relies on this clear as well. Its own flag is already false again
                // once this method returns inside it.
                mbSettingRefresh = false;
            }
        }

        /// <summary>
        /// Saves the layout of the grid to a temporary folder. This grids layout wil be available
        /// from now on until removed when the application is closed or a new layout has been saved.
        /// </summary>
        /// <param name="gridLayoutFileName">Name of the file</param>
        public void SaveGridLayout(string gridLayoutFileName)
        {
            // This saves every property category of the layout, the same set
            // LoadGridLayout(string) reads back.
            SaveGridLayout(gridLayoutFileName, PropertyCategories.All);
        }

        /// <summary>
        /// Saves the layout of the given grid to the specified file name. 
        /// </summary>
        /// <param name="gridLayoutFileName">Name of the file</param>
        /// <param name="propertyCategories">Ultrawingrid "PropertyCategories" to save Layout with.</param>
        public void SaveGridLayout(String gridLayoutFileName, PropertyCategories propertyCategories)
        {
            if (mBoundGrid != null)
            {
                // The temporary folder is created on first use, so a save works on a fresh
                // install. LoadGridLayout looks in the same folder first.
                string layoutPath = ApplicationFolders.GetTemporaryFolder();
                if (!Directory.Exists(layoutPath))
                {
                    Directory.CreateDirectory(layoutPath);
                }
                // The file name is combined under the temporary folder. A rooted name given here
                // would replace the folder path under Path.Combine's rules.
                layoutPath = Path.Combine(layoutPath, gridLayoutFileName);
                // Create truncates an existing file, so no old tail bytes remain after a shorter
                // layout.
                using (FileStream fs = new FileStream(layoutPath, FileMode.Create))
                {
                    // A newly created or truncated stream is already at position 0, so this seek
                    // changes nothing.
                    fs.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        // Only errors from writing the layout are caught and shown as a warning
                        // with the exception message. A failure to create the folder or open the
                        // file reaches the caller.
                        if (mBoundGrid.DisplayLayout != null)
                        {
                            mBoundGrid.DisplayLayout.Save(fs, propertyCategories);
                        }
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(String.Format(ErrorStringHandler.GetPresetString(ErrorStringHandler.Preset.CannotSaveGridLayoutError), x.Message), StruCadSystemStrings.StruCadWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// This function should be overridden by the client control containing a 
        /// grid options toolbarsmanager and have its own method of saving a 
        /// user specified grid layout.
        /// </summary>
        public virtual void userSaveGridLayout()
        {
        }

        /// <summary>
        /// Loads a grid layout from the specifed file name. 
        /// </summary>
        /// <param name="gridLayoutFileName">Name of the file</param>
        /// <returns>True if load was performed.</returns>
        public bool LoadGridLayout(string gridLayoutFileName)
        {
            // This reads every property category, matching SaveGridLayout(string).
            return LoadGridLayout(gridLayoutFileName, PropertyCategories.All);
        }

        /// <summary>
        /// Loads a grid layout from the specified file name. 
        /// </summary>
        /// <param name="gridLayoutFileName">Name of the file</param>
        /// <param name="propertyCategories">Ultrawingrid "PropertyCategories" to load Layout with.</param>
        /// <returns>True if load was performed.</returns>
        public bool LoadGridLayout(String gridLayoutFileName, PropertyCategories propertyCategories)
        {
            // The method returns true only when the file was found and the load and all the steps
            // after it finished without an exception. A missing file in both folders returns false
            // without any message.
            bool loadComplete = false;
            if (mBoundGrid != null)
            {
                // The flag stops clicks raised while the loaded layout is applied from running
                // grid options.
                mbSettingRefresh = true;
                String layoutPath = Path.Combine(ApplicationFolders.GetTemporaryFolder(), gridLayoutFileName);
                if (!File.Exists(layoutPath))
                {
                    // If there is no copy in the temporary folder, the layout shipped in the
                    // installed layout folder under the application's startup path is used as a
                    // default.
                    layoutPath = Path.Combine(Path.Combine(Application.StartupPath, Constants.Directories.InstalledLayoutFiles), gridLayoutFileName);
                }
                if (File.Exists(layoutPath))
                {
                    using (FileStream fs = new FileStream(layoutPath, FileMode.Open))
                    {
                        fs.Seek(0, SeekOrigin.Begin);
                        try
                        {
                            // Loading a layout replaces the column settings, so the grid's
                            // formatting, localised headers, summary formats and appearance are
                            // applied again afterwards.
                            mBoundGrid.DisplayLayout.Load(fs, propertyCategories);
                            mBoundGrid.FormatColumns();
                            mBoundGrid.LocaliseColumnHeader();
                            mBoundGrid.SetSummaryDisplayFormats();
                            // A layout file may carry no filter UI provider. One is restored here
                            // so the filter row UI keeps working, as FilterColumns also ensures.
                            if (mBoundGrid.DisplayLayout.Override.FilterUIProvider == null)
                            {
                                mBoundGrid.DisplayLayout.Override.FilterUIProvider = new Infragistics.Win.SupportDialogs.FilterUIProvider.UltraGridFilterUIProvider();
                            }
                            mBoundGrid.UpdateGridAppearance();
                            // Buttons are synced after the load, so their checked state matches
                            // the file's auto-fit, group-by, filter and summaries settings.
                            RefreshToolButtonStates();
                            loadComplete = true;
                        }
                        catch (Exception x)
                        {
                            MessageBox.Show(String.Format(ErrorStringHandler.GetPresetString(ErrorStringHandler.Preset.CannotLoadGridLayoutError), x.Message), StruCadSystemStrings.StruCadWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                // This is also reached after a missing file or a caught load error, so the
                // ToolClick guard never stays on.
                mbSettingRefresh = false;
            }
            // The value is false when no grid is bound.
            return loadComplete;
        }

        /// <summary>
        /// This function should be overridden by the client control containing a 
        /// grid options toolbarsmanager and have its own method of loading a 
        /// user specified grid layout.
        /// </summary>
        public virtual void userLoadGridLayout()
        {
        }

        #endregion Methods

        #region Implementation

        /// <summary>
        /// Returns the major version of Excel that is current installed
        /// </summary>
        /// <returns>The major version of Excel that is current installed</returns>
        private int InstalledExcelVersion()
        {
            // The method returns 0 when Excel is not found. Export treats 0 as not installed.
            String returnString = String.Empty;
            int returnValue = 0;

            RegistryKey regKey = null;

            try
            {
                // A missing key returns 0 at once. The finally block still runs, but there is
                // nothing to close.
                regKey = Registry.ClassesRoot.OpenSubKey(ACGridOptionsControl.ExcelVersionRegistryKey);
                if (regKey == null)
                {
                    return returnValue;
                }
                // The default value is read. If it is absent the cast gives null, the Length
                // access throws, and the catch logs the error and 0 is returned.
                String productVersion = (String)regKey.GetValue(String.Empty);
                if (productVersion.Length > 0)
                {
                    // For example, "Excel.Application.16" has its last dot before "16", so 16 is
                    // returned. A value with no dot, or only a leading dot, gives 0.
                    int lastPointPos = productVersion.LastIndexOf('.');
                    if (lastPointPos > 0)
                    {
                        int outVal = 0;
                        // A non-numeric last part fails TryParse and leaves the result at 0.
                        if (Int32.TryParse(productVersion.Substring(lastPointPos + 1), out outVal))
                        {
                            returnValue = outVal;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Registry errors are logged and not shown, and the method then returns 0 as if
                // Excel were absent.
                TALLENEX.Shared.Utility.EventLog.LogError(this, "Unknown error retreiving excel version with " + x.Message);
            }
            finally
            {
                if (regKey != null)
                {
                    // The key is closed on every path once it was opened, including the early
                    // return and a caught exception.
                    regKey.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Export the contents of the to an Excel workbook.
        /// </summary>
        private void Export()
        {
            //Check for excel installed
            if (InstalledExcelVersion() == 0)
            {
                // Export stops here with a warning when no Excel version is registered, before any
                // dialog or file work.
                MessageBox.Show(ErrorStringHandler.GetPresetString(ErrorStringHandler.Preset.ExcelNotInstalledError), StruCadSystemStrings.StruCadWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The temporary folder is used as the save dialog's starting folder, so it is created
            // if missing.
            string layoutPath = ApplicationFolders.GetTemporaryFolder();
            if (!Directory.Exists(layoutPath))
            {
                Directory.CreateDirectory(layoutPath);
            }

            String outputFileName = null;
            // This dereferences mBoundGrid without a check. Export is reached only from ToolClick,
            // which runs commands only when a grid is bound.
            if (mBoundGrid.BindingColumnName != null)
            {
                outputFileName = GridExportHeader + mBoundGrid.BindingColumnName + ExcelFileExtension;
            }
            else
            {
                outputFileName = GridExportHeader + GridExportUnnamed + ExcelFileExtension;
            }


            SaveFileDialog saveDialog = new SaveFileDialog();

            // The filter and the default extension both name .xls, the workbook format the
            // exporter is given.
            saveDialog.Filter = "Excel Workbook (*.xls)|*.xls";
            saveDialog.InitialDirectory = layoutPath;
            saveDialog.FileName = outputFileName;

            // Cancelling the dialog ends the export with nothing written or opened.
            if (saveDialog.ShowDialog(this) == DialogResult.OK)
            {
                string chosenFilePath = saveDialog.FileName;

                try
                {
                    if (mGridExcelExporter == null)
                    {
                        // The exporter is created once and then reused for later exports.
                        mGridExcelExporter = new UltraGridExcelExporter(components);
                    }
                    
                    // Rows are expanded before the export so child rows are included in the
                    // workbook. The rows are collapsed afterwards whatever their state was before.
                    // If Export throws, the rows are collapsed in the catch and the error is passed
                    // on to be shown to the user.
                    mBoundGrid.Rows.ExpandAll(true);
                    mGridExcelExporter.Export(mBoundGrid, chosenFilePath);
                    mBoundGrid.Rows.CollapseAll(true);
                }
                catch (Exception x)
                {
                    // A failed export collapses the rows and logs the error. The rethrow lets
                    // ToolClick's catch show the warning, and the file is then not opened.
                    mBoundGrid.Rows.CollapseAll(true);
                    TALLENEX.Shared.Utility.EventLog.LogError(this, "Unknown excel export error with " + x.Message);
                    throw;
                }
                // With shell execute, the new workbook is opened in whatever program the system
                // has registered for its extension.
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.UseShellExecute = true;
                processStartInfo.FileName = chosenFilePath;
                Process.Start(processStartInfo);
            }
        }


        /// <summary>
        /// Enables/disables column filtering on all bands of the bound grid.
        /// </summary>
        /// <param name="enableFilterColumn">True for filter column, False for not</param>
        public void FilterColumns(bool enableFilterColumn)
        {
            ((StateButtonTool)mGridOptionsToolbarsManager.Tools[GridOptionFilterColumnsToolName]).Checked = enableFilterColumn;
            // The filter UI provider is installed if the grid has none, so the filter row has its
            // UI before filtering is switched on.
            if (mBoundGrid.DisplayLayout.Override.FilterUIProvider == null)
            {
                mBoundGrid.DisplayLayout.Override.FilterUIProvider = new Infragistics.Win.SupportDialogs.FilterUIProvider.UltraGridFilterUIProvider();
            }
            foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
            {
                if (enableFilterColumn)
                {
                    // When enabling, the row filter mode is written to band 0's Override on each
                    // pass of the band loop.
                    mBoundGrid.DisplayLayout.Bands[0].Override.RowFilterMode = RowFilterMode.AllRowsInBand;
                }
                else
                {
                    // When disabling, the filters already applied in each band are removed before
                    // the columns lose filtering, so the rows they hid show again.
                    band.ColumnFilters.ClearAllFilters();
                }

                foreach (UltraGridColumn col in band.Columns)
                {
                    // Every column of every band gets the same setting, which is why
                    // RefreshToolButtonStates can treat one filterable column as "on".
                    col.AllowRowFiltering = enableFilterColumn ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
                }
            }
        }

        /// <summary>
        /// Enables/disables the ability to view the row summaries respectively. 
        /// </summary>
        /// <param name="show">True for rendering of row summaries, False for not</param>
        protected virtual void RowSummaries(bool show)
        {
            // Every column in every band gets the same AllowRowSummaries value. This is the rule
            // RefreshToolButtonStates relies on when it reads only the first column.
            foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    col.AllowRowSummaries = show ? AllowRowSummaries.True : AllowRowSummaries.False;
                }

                if (!show)
                {
                    band.Summaries.Clear(); // THIS IS THE ONLY WAY TO CLEAR ALL SUMMARIES
                }
            }
        }


        /// <summary>
        /// This is a toggle between two states. For example, from ExtendLastColumn or None the
        /// first click gives ResizeAllColumns (checked) only when starting from None, and from
        /// ExtendLastColumn or ResizeAllColumns it gives None (unchecked). Any other style leaves
        /// both the grid and the button unchanged.
        /// </summary>
        private void AutoFitColumns(StateButtonTool gridOptionsStateButtonPressed)
        {
            switch (mBoundGrid.DisplayLayout.AutoFitStyle)
            {
                case AutoFitStyle.ExtendLastColumn:
                    gridOptionsStateButtonPressed.Checked = false;
                    mBoundGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
                    break;
                case AutoFitStyle.None:
                    gridOptionsStateButtonPressed.Checked = true;
                    mBoundGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
                    break;
                case AutoFitStyle.ResizeAllColumns:
                    gridOptionsStateButtonPressed.Checked = false;
                    mBoundGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
                    break;
            }
        }
        #endregion Implementation

        #region Utility Methods

        /// <summary>
        /// Shows all the columns in the grid.
        /// </summary>
        public void ShowAllColumns()
        {
            // Every column of every band is unhidden, whatever hid it.
            foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn column in band.Columns)
                {
                    column.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Hides columns with no data in them.
        /// </summary>
        public void HideColumnsWithNoData()
        {
            // Each band is handled on its own. A column stays hidden only if every visible data
            // row of that band holds DBNull in it.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
            {
                // Only columns visible now are candidates, so columns already hidden are never
                // touched or shown.
                List<Infragistics.Win.UltraWinGrid.UltraGridColumn> cols = new List<UltraGridColumn>();
                foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn col in band.Columns)
                {
                    if (!col.Hidden)
                    {
                        cols.Add(col);
                    }
                }
                // This enumerates the data rows of this band across the grid, leaving out group-by
                // and other non-data rows.
                System.Collections.IEnumerator rows = mBoundGrid.Rows.GetRowEnumerator(Infragistics.Win.UltraWinGrid.GridRowType.DataRow, band, null).GetEnumerator();
                while (rows.MoveNext())
                {
                    Infragistics.Win.UltraWinGrid.UltraGridRow row = (Infragistics.Win.UltraWinGrid.UltraGridRow)rows.Current;
                    // Rows the user cannot see, for example rows hidden by a filter, do not count
                    // as data.
                    if (row.HiddenResolved)
                    {
                        continue;
                    }
                    for (int i = 0; i < cols.Count; i++)
                    {
                        Infragistics.Win.UltraWinGrid.UltraGridColumn col = cols[i];
                        object value = row.GetCellValue(col);
                        // Only DBNull counts as empty. A null reference or an empty string is
                        // treated as data and keeps the column visible.
                        if (value != System.DBNull.Value)
                        {
                            cols.RemoveAt(i);
                            // Stepping i back after RemoveAt means the column moved into slot i is
                            // checked next and not skipped. For example, with candidates [A,B,C]
                            // and a row where A and B hold values, A is removed at i=0, i returns
                            // to 0, and B, now at 0, is removed too.
                            i--;
                        }
                    }
                    if (cols.Count == 0)
                    {
                        // Once every candidate has been seen with a value, the rest of the band's
                        // rows do not need reading.
                        break;
                    }
                }
                foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn col in cols)
                {
                    // The columns left are the ones with no value in any visible row.
                    col.Hidden = true;
                }
            }
        }
        #endregion Utility Methods

        #region Overridables

        /// <summary>
        /// Called when reset grid layout is optioned.  Raises the ResetGridLayout event.
        /// </summary>
        protected virtual void OnResetGridLayout()
        {
            // Subscribers can set Handled to take over the reset. Without a subscriber, or if none
            // sets it, the default below runs.
            HandledEventArgs e = new HandledEventArgs();
            if (this.ResetGridLayout != null)
            {
                this.ResetGridLayout(this, e);
            }
            if (!e.Handled)
            {
                foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
                {
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        col.Hidden = false;
                    }
                }
                // The default reset shows all columns and turns on ResizeAllColumns. It does not
                // call RefreshToolButtonStates here, so the AutoFitColumns toggle changes only at
                // the grid's next InitializeLayout or refresh.
                mBoundGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            }
        }



        private void GridOptionsToolbarsManager_BeforeToolbarListDropdown(object sender, BeforeToolbarListDropdownEventArgs e)
        {
            // With single row selection, Select All has no meaning, so it is disabled before the
            // list drops down. It stays disabled until SetToolEnabled or other code enables it
            // again.
            if (mBoundGrid.DisplayLayout.Override.SelectTypeRow == SelectType.Single)
            {
                StateButtonTool stateButtonTool = mGridOptionsToolbarsManager.Tools[SelectAllToolName] as StateButtonTool;
                if (stateButtonTool != null)
                {
                    stateButtonTool.SharedProps.Enabled = false;
                }
            }
        }

        /// <summary>
        /// This does the same as the handler above for tool dropdowns. Here the lookup is cast to
        /// ButtonTool, which matches the SelectAll tool's actual type.
        /// </summary>
        private void GridOptionsToolbarsManager_BeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            if (mBoundGrid.DisplayLayout.Override.SelectTypeRow == SelectType.Single)
            {
                ButtonTool stateButtonTool = mGridOptionsToolbarsManager.Tools[SelectAllToolName] as ButtonTool;
                if (stateButtonTool != null)
                {
                    stateButtonTool.SharedProps.Enabled = false;
                }
            }
        }

        private void GridOptionsToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            StateButtonTool optionState = e.Tool as StateButtonTool;
            // While button states are being synced from the grid, clicks raised by those changes
            // are ignored so they do not act on the grid again.
            if (mbSettingRefresh)
            {
                return;
            }
            // With no bound grid, every command does nothing.
            if (mBoundGrid != null)
            {
                try
                {
                    switch (e.Tool.Key)
                    {
                        case ResetGridLayoutToolName:
                            {
                                OnResetGridLayout();
                                break;
                            }
                        case SelectAllToolName:
                            {
                                mBoundGrid.SelectAll();
                                break;
                            }
                        case GridOptionExportToolName:
                            {
                                Export();
                                break;
                            }
                        case GridOptionGroupByToolName:
                            {
                                //Hide/Show the group by box within the grid.
                                if (optionState != null)
                                {
                                    // For toggles, the new Checked value, already flipped by the
                                    // click, is what is applied to the grid.
                                    mBoundGrid.DisplayLayout.GroupByBox.Hidden = !optionState.Checked;
                                    if (mBoundGrid.DisplayLayout.GroupByBox.Hidden)
                                    {
                                        // Group-by columns live in the band's SortedColumns.
                                        // Clearing band 0's list when the box is hidden removes
                                        // its grouping, so rows are not left grouped with the box
                                        // gone.
                                        mBoundGrid.DisplayLayout.Bands[0].SortedColumns.Clear();
                                    }
                                }
                                break;
                            }
                        case GridOptionFilterColumnsToolName:
                            {
                                if (optionState != null)
                                {
                                    // FilterColumns sets the button again to the same value, so it
                                    // stays in step with the grid.
                                    FilterColumns(optionState.Checked);
                                }
                                break;
                            }
                        case ShowHideColumnsToolName:
                            {
                                ShowHideColumns();
                                break;
                            }
                        case GridOptionRowSummariesToolName:
                            {
                                // enable/disable the summaries feature
                                if (optionState != null)
                                {
                                    // This is a virtual call, so a derived control's RowSummaries
                                    // override is used here.
                                    RowSummaries(optionState.Checked);
                                }
                                break;
                            }
                        case GridOptionCopyToClipboardToolName:
                            {
                                // This tool is bound to Ctrl+C, so the keyboard shortcut and the
                                // menu item both copy and then raise CopyShortcutDetected.
                                mBoundGrid.CopyToClipboard();
                                //when ctrl + c is pressed raise an event to enable Shellform to place cadlink object on
                                //clipboard over WinOPS types
                                if (CopyShortcutDetected != null)
                                {
                                    CopyShortcutDetected(this, new ControlCDetectedEventArgs(true));
                                }
                                break;
                            }
                        case GridOptionPrintPreviewToolName:
                            {
                                // The print document is created once and reused, and its Grid is
                                // pointed at the currently bound grid on each use.
                                if (mGridPrintDocument == null)
                                {
                                    mGridPrintDocument = new UltraGridPrintDocument(components);
                                }
                                mGridPrintDocument.Grid = mBoundGrid;
                                bool printPreviewDisplayed = false;
                                // The shell's print preview is used when this control's form is a
                                // BaseRibbonForm whose ShellForm implements IShellInterface.
                                // Otherwise the modal PrintPreviewForm is shown.
                                BaseRibbonForm parentForm = this.ParentForm as BaseRibbonForm;
                                if (parentForm != null)
                                {
                                    IShellInterface shellForm = parentForm.ShellForm as IShellInterface;
                                    if (shellForm != null)
                                    {
                                        IPrintPreviewInterface printPreview = shellForm.GetApplicationInterface<IPrintPreviewInterface>();
                                        printPreview.ShowPrintPreview(mGridPrintDocument);
                                        printPreviewDisplayed = true;
                                    }
                                }

                                if (!printPreviewDisplayed) 
                                {
                                    // The form is disposed when the dialog closes. The print
                                    // document stays for the next preview.
                                    using (PrintPreviewForm ppf = new PrintPreviewForm(mGridPrintDocument))
                                    {
                                        ppf.MaximizeBox = true;
                                        ppf.ShowDialog(this);
                                        printPreviewDisplayed = true;
                                    }
                                }

                                if (!printPreviewDisplayed)
                                {
                                    if (mPrintPreviewDialog == null)
                                    {
                                        mPrintPreviewDialog = new UltraPrintPreviewDialog(this.components);
                                        mPrintPreviewDialog.Name = "mPrintPreviewDialog";
                                        mPrintPreviewDialog.Style = ToolbarStyle.Office2007;
                                    }
                                    mPrintPreviewDialog.Document = mGridPrintDocument;
                                    mPrintPreviewDialog.ShowDialog(this);
                                }
                                break;
                            }
                        case GridOptionAutofitColumnsToolName:
                            {
                                if (optionState != null)
                                {
                                    // Only a StateButtonTool reaches AutoFitColumns, which sets
                                    // its Checked to match the new style.
                                    AutoFitColumns(optionState);
                                }
                                break;
                            }
                        case GridOptionExpandAllToolName:
                            {
                                mBoundGrid.Rows.ExpandAll(true);
                                break;
                            }
                        case GridOptionCollapseAllToolName:
                            {
                                mBoundGrid.Rows.CollapseAll(true);
                                break;
                            }
                        case GridOptionResetSortOrderToolName:
                            {
                                // Sorting is cleared in every band before the layout is captured,
                                // so the saved copy carries no sort.
                                foreach (UltraGridBand band in mBoundGrid.DisplayLayout.Bands)
                                {
                                    band.SortedColumns.Clear();
                                }
                                
                                // The layout is kept in memory across the rebind. Setting
                                // DataSource to null and back rebuilds the rows, and the layout is
                                // then loaded back so column settings survive.
                                MemoryStream gridSerialized = new MemoryStream();
                                mBoundGrid.DisplayLayout.Save(gridSerialized, PropertyCategories.All);

                                object boundDataSource = mBoundGrid.DataSource;
                                mBoundGrid.DataSource = null;
                                mBoundGrid.DataSource = boundDataSource;

                                gridSerialized.Position = 0;
                                // The stream must be rewound because Save left its position at the
                                // end.
                                mBoundGrid.DisplayLayout.Load(gridSerialized, PropertyCategories.All);

                                break;
                            }
                        case GridOptionsGridOptionsSavedFiltersToolName:
                            {
                                // The saved-filters dialog works on the bound grid and is disposed
                                // when it closes.
                                using (SavedGridFiltersForm dlg = new SavedGridFiltersForm(mBoundGrid))
                                {
                                    dlg.ShowDialog();
                                }
                                break;
                            }
                        case GridOptionsSaveGridToolName:
                            // Save and Load do nothing here unless a derived control overrides
                            // these methods.
                            userSaveGridLayout();
                            break;
                        case GridOptionsLoadGridToolName:
                            userLoadGridLayout();
                            break;
                    }//end switch(e.Tool.Key)
                }
                catch (Exception x)
                {
                    // A failure in any command, including an error rethrown by Export, is shown as
                    // a warning and logged with the tool key. It is not passed on to the toolbar.
                    MessageBox.Show(String.Format(ErrorStringHandler.GetPresetString(ErrorStringHandler.Preset.UnknownGridOptionsError), x.Message), StruCadSystemStrings.StruCadWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    TALLENEX.Shared.Utility.EventLog.LogError(this, "Unable to set grid option " + e.Tool.Key.ToString() + " with " + x.Message);
                }
            }
        }

        /// <summary>
        /// Shows the show hide columns dialog.
        /// </summary>
        protected virtual void ShowHideColumns()
        {
            // The dialog is given the grid through the BoundGrid property, and the flag stays true
            // only for as long as ShowDialog blocks.
            using (GridColumnsShowHide showHideDialog = new GridColumnsShowHide(BoundGrid, false))
            {
                mShowHideColumnsVisible = true;
                showHideDialog.ShowDialog();
                mShowHideColumnsVisible = false;
            }
        }

        /// <summary>
        /// This runs each time the bound grid raises InitializeLayout, so the buttons follow layout
        /// changes the grid makes itself.
        /// </summary>
        private void BoundGrid_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            RefreshToolButtonStates();
        }
        #endregion Overridable

        #region Grid Options Keys

        /// <summary>
        /// These keys must match the tool keys created in InitializeComponent. ToolClick switches
        /// on them, and the lookups above use them, so renaming a tool in one place and not the
        /// other leaves the command dead or makes a lookup assert.
        /// </summary>
        private const string ResetGridLayoutToolName = "ResetGridLayout";
        private const string SelectAllToolName = "SelectAll";
        private const string GridOptionExportToolName = "Export";
        private const string GridOptionGroupByToolName = "GroupBy";
        private const string GridOptionFilterColumnsToolName = "FilterColumns";
        private const string ShowHideColumnsToolName = "ShowHideColumns";
        private const string GridOptionPrintPreviewToolName = "PrintPreview";
        private const string GridOptionRowSummariesToolName = "RowSummaries";
        private const string GridOptionCopyToClipboardToolName = "CopyToClipboard";
        private const string GridOptionAutofitColumnsToolName = "AutoFitColumns";
        private const string GridOptionExpandAllToolName = "ExpandAll";
        private const string GridOptionCollapseAllToolName = "CollapseAll";
        
        private const string GridOptionResetSortOrderToolName = "ResetSortOrder";
        private const string GridOptionsGridOptionsSavedFiltersToolName = "SavedFilters";
        private const string GridOptionsSaveGridToolName = "SaveGrid";
        private const string GridOptionsLoadGridToolName = "LoadGrid";
        #endregion Grid Options Keys

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The handler is unhooked from the bound grid whether or not disposing is true, so a
            // grid that outlives this control stops calling back into it.
            if (mBoundGrid != null)
            {
                mBoundGrid.InitializeLayout -= new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(BoundGrid_InitializeLayout);
            }
            // Disposing components also disposes the toolbars manager and any exporter, print
            // document or preview dialog created later with this container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ACGridOptionsControl));
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("GridOptions");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("GridDropDown");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("GridDropDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SelectAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExpandAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CollapseAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintPreview");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Export");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyToClipboard");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool5 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("AutoFitColumns", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool6 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("GroupBy", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool7 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FilterColumns", "");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SavedFilters");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool8 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("RowSummaries", "");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowHideColumns");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ResetGridLayout");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool21 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SaveGrid");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LoadGrid");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ResetSortOrder");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SelectAll");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Export");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("GroupBy", "");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool2 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FilterColumns", "");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowHideColumns");
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintPreview");
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool3 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("RowSummaries", "");
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyToClipboard");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool4 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("AutoFitColumns", "");
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExpandAll");
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CollapseAll");
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ResetGridLayout");
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ResetSortOrder");
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SavedFilters");
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool23 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SaveGrid");
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool24 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LoadGrid");
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.mGridOptionsToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.mGridOptionsToolbarsManager)).BeginInit();
            this.SuspendLayout();
            // 
            // _ACGridOptionsControl_Toolbars_Dock_Area_Left
            // 
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this._ACGridOptionsControl_Toolbars_Dock_Area_Left, "_ACGridOptionsControl_Toolbars_Dock_Area_Left");
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.Name = "_ACGridOptionsControl_Toolbars_Dock_Area_Left";
            this._ACGridOptionsControl_Toolbars_Dock_Area_Left.ToolbarsManager = this.mGridOptionsToolbarsManager;
            // 
            // mGridOptionsToolbarsManager
            // 
            this.mGridOptionsToolbarsManager.DesignerFlags = 1;
            this.mGridOptionsToolbarsManager.DockWithinContainer = this;
            this.mGridOptionsToolbarsManager.ShowFullMenusDelay = 500;
            this.mGridOptionsToolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            resources.ApplyResources(popupMenuTool2.SharedProps, "popupMenuTool2.SharedProps");
            popupMenuTool2.ForceApplyResources = "SharedProps";
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool2});
            resources.ApplyResources(ultraToolbar1, "ultraToolbar1");
            this.mGridOptionsToolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.mGridOptionsToolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.mGridOptionsToolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.mGridOptionsToolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.BackColor = System.Drawing.Color.Transparent;
            this.mGridOptionsToolbarsManager.ToolbarSettings.Appearance = appearance1;
            this.mGridOptionsToolbarsManager.ToolbarSettings.GrabHandleStyle = Infragistics.Win.UltraWinToolbars.GrabHandleStyle.None;
            resources.ApplyResources(popupMenuTool1.SharedPropsInternal, "popupMenuTool1.SharedPropsInternal");
            resources.ApplyResources(buttonTool4.SharedProps, "buttonTool4.SharedProps");
            buttonTool4.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool5.SharedProps, "buttonTool5.SharedProps");
            buttonTool5.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool6.SharedProps, "buttonTool6.SharedProps");
            buttonTool6.ForceApplyResources = "SharedProps";
            buttonTool7.InstanceProps.IsFirstInGroup = true;
            resources.ApplyResources(buttonTool7.SharedProps, "buttonTool7.SharedProps");
            buttonTool7.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool14.SharedProps, "buttonTool14.SharedProps");
            buttonTool14.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool15.SharedProps, "buttonTool15.SharedProps");
            buttonTool15.ForceApplyResources = "SharedProps";
            stateButtonTool5.InstanceProps.IsFirstInGroup = true;
            resources.ApplyResources(stateButtonTool5.SharedProps, "stateButtonTool5.SharedProps");
            stateButtonTool5.ForceApplyResources = "SharedProps";
            resources.ApplyResources(stateButtonTool6.SharedProps, "stateButtonTool6.SharedProps");
            stateButtonTool6.ForceApplyResources = "SharedProps";
            resources.ApplyResources(stateButtonTool7.SharedProps, "stateButtonTool7.SharedProps");
            stateButtonTool7.ForceApplyResources = "SharedProps";
            resources.ApplyResources(stateButtonTool8.SharedProps, "stateButtonTool8.SharedProps");
            stateButtonTool8.ForceApplyResources = "SharedProps";
            buttonTool16.InstanceProps.IsFirstInGroup = true;
            resources.ApplyResources(buttonTool16.SharedProps, "buttonTool16.SharedProps");
            buttonTool16.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool17.SharedProps, "buttonTool17.SharedProps");
            buttonTool17.ForceApplyResources = "SharedProps";
            resources.ApplyResources(buttonTool18.SharedProps, "buttonTool18.SharedProps");
            buttonTool18.ForceApplyResources = "SharedProps";
            popupMenuTool1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7,
            buttonTool14,
            buttonTool15,
            stateButtonTool5,
            stateButtonTool6,
            stateButtonTool7,
            buttonTool20,
            stateButtonTool8,
            buttonTool16,
            buttonTool17,
            buttonTool21,
            buttonTool22,
            buttonTool18});
            resources.ApplyResources(popupMenuTool1.SharedProps, "popupMenuTool1.SharedProps");
            popupMenuTool1.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance2.Image = resources.GetObject("appearance2.Image");
            buttonTool1.SharedPropsInternal.AppearancesLarge.Appearance = appearance2;
            appearance3.Image = resources.GetObject("appearance3.Image");
            buttonTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
            resources.ApplyResources(buttonTool1.SharedPropsInternal, "buttonTool1.SharedPropsInternal");
            buttonTool1.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            resources.ApplyResources(buttonTool1.SharedProps, "buttonTool1.SharedProps");
            buttonTool1.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance4.Image = resources.GetObject("appearance4.Image");
            buttonTool2.SharedPropsInternal.AppearancesLarge.Appearance = appearance4;
            appearance5.Image = resources.GetObject("appearance5.Image");
            buttonTool2.SharedPropsInternal.AppearancesSmall.Appearance = appearance5;
            resources.ApplyResources(buttonTool2.SharedPropsInternal, "buttonTool2.SharedPropsInternal");
            resources.ApplyResources(buttonTool2.SharedProps, "buttonTool2.SharedProps");
            buttonTool2.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance6.Image = resources.GetObject("appearance6.Image");
            stateButtonTool1.SharedPropsInternal.AppearancesLarge.Appearance = appearance6;
            appearance7.Image = resources.GetObject("appearance7.Image");
            stateButtonTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
            resources.ApplyResources(stateButtonTool1.SharedPropsInternal, "stateButtonTool1.SharedPropsInternal");
            resources.ApplyResources(stateButtonTool1.SharedProps, "stateButtonTool1.SharedProps");
            stateButtonTool1.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance8.Image = resources.GetObject("appearance8.Image");
            stateButtonTool2.SharedPropsInternal.AppearancesLarge.Appearance = appearance8;
            appearance9.Image = resources.GetObject("appearance9.Image");
            stateButtonTool2.SharedPropsInternal.AppearancesSmall.Appearance = appearance9;
            resources.ApplyResources(stateButtonTool2.SharedPropsInternal, "stateButtonTool2.SharedPropsInternal");
            resources.ApplyResources(stateButtonTool2.SharedProps, "stateButtonTool2.SharedProps");
            stateButtonTool2.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance10.Image = resources.GetObject("appearance10.Image");
            buttonTool3.SharedPropsInternal.AppearancesLarge.Appearance = appearance10;
            appearance11.Image = resources.GetObject("appearance11.Image");
            buttonTool3.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
            resources.ApplyResources(buttonTool3.SharedPropsInternal, "buttonTool3.SharedPropsInternal");
            resources.ApplyResources(buttonTool3.SharedProps, "buttonTool3.SharedProps");
            buttonTool3.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance12.Image = resources.GetObject("appearance12.Image");
            buttonTool8.SharedPropsInternal.AppearancesLarge.Appearance = appearance12;
            appearance13.Image = resources.GetObject("appearance13.Image");
            buttonTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
            resources.ApplyResources(buttonTool8.SharedPropsInternal, "buttonTool8.SharedPropsInternal");
            resources.ApplyResources(buttonTool8.SharedProps, "buttonTool8.SharedProps");
            buttonTool8.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance14.Image = resources.GetObject("appearance14.Image");
            stateButtonTool3.SharedPropsInternal.AppearancesLarge.Appearance = appearance14;
            appearance15.Image = resources.GetObject("appearance15.Image");
            stateButtonTool3.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
            resources.ApplyResources(stateButtonTool3.SharedPropsInternal, "stateButtonTool3.SharedPropsInternal");
            resources.ApplyResources(stateButtonTool3.SharedProps, "stateButtonTool3.SharedProps");
            stateButtonTool3.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance16.Image = resources.GetObject("appearance16.Image");
            buttonTool9.SharedPropsInternal.AppearancesLarge.Appearance = appearance16;
            appearance17.Image = resources.GetObject("appearance17.Image");
            buttonTool9.SharedPropsInternal.AppearancesSmall.Appearance = appearance17;
            resources.ApplyResources(buttonTool9.SharedPropsInternal, "buttonTool9.SharedPropsInternal");
            buttonTool9.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            resources.ApplyResources(buttonTool9.SharedProps, "buttonTool9.SharedProps");
            buttonTool9.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance18.Image = resources.GetObject("appearance18.Image");
            stateButtonTool4.SharedPropsInternal.AppearancesLarge.Appearance = appearance18;
            appearance19.Image = resources.GetObject("appearance19.Image");
            stateButtonTool4.SharedPropsInternal.AppearancesSmall.Appearance = appearance19;
            resources.ApplyResources(stateButtonTool4.SharedPropsInternal, "stateButtonTool4.SharedPropsInternal");
            resources.ApplyResources(stateButtonTool4.SharedProps, "stateButtonTool4.SharedProps");
            stateButtonTool4.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance20.Image = resources.GetObject("appearance20.Image");
            buttonTool10.SharedPropsInternal.AppearancesLarge.Appearance = appearance20;
            appearance21.Image = resources.GetObject("appearance21.Image");
            buttonTool10.SharedPropsInternal.AppearancesSmall.Appearance = appearance21;
            resources.ApplyResources(buttonTool10.SharedPropsInternal, "buttonTool10.SharedPropsInternal");
            resources.ApplyResources(buttonTool10.SharedProps, "buttonTool10.SharedProps");
            buttonTool10.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance22.Image = resources.GetObject("appearance22.Image");
            buttonTool11.SharedPropsInternal.AppearancesLarge.Appearance = appearance22;
            appearance23.Image = resources.GetObject("appearance23.Image");
            buttonTool11.SharedPropsInternal.AppearancesSmall.Appearance = appearance23;
            resources.ApplyResources(buttonTool11.SharedPropsInternal, "buttonTool11.SharedPropsInternal");
            resources.ApplyResources(buttonTool11.SharedProps, "buttonTool11.SharedProps");
            buttonTool11.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance24.Image = resources.GetObject("appearance24.Image");
            buttonTool12.SharedPropsInternal.AppearancesLarge.Appearance = appearance24;
            appearance25.Image = resources.GetObject("appearance25.Image");
            buttonTool12.SharedPropsInternal.AppearancesSmall.Appearance = appearance25;
            resources.ApplyResources(buttonTool12.SharedPropsInternal, "buttonTool12.SharedPropsInternal");
            resources.ApplyResources(buttonTool12.SharedProps, "buttonTool12.SharedProps");
            buttonTool12.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance26.Image = resources.GetObject("appearance26.Image");
            buttonTool13.SharedPropsInternal.AppearancesLarge.Appearance = appearance26;
            appearance27.Image = resources.GetObject("appearance27.Image");
            buttonTool13.SharedPropsInternal.AppearancesSmall.Appearance = appearance27;
            resources.ApplyResources(buttonTool13.SharedPropsInternal, "buttonTool13.SharedPropsInternal");
            resources.ApplyResources(buttonTool13.SharedProps, "buttonTool13.SharedProps");
            buttonTool13.ForceApplyResources = "SharedProps|SharedPropsInternal";
            appearance28.Image = resources.GetObject("appearance28.Image");
            buttonTool19.SharedPropsInternal.AppearancesLarge.Appearance = appearance28;
            appearance29.Image = resources.GetObject("appearance29.Image");
            buttonTool19.SharedPropsInternal.AppearancesSmall.Appearance = appearance29;
            resources.ApplyResources(buttonTool19.SharedPropsInternal, "buttonTool19.SharedPropsInternal");
            buttonTool19.SharedPropsInternal.Visible = false;
            buttonTool19.ForceApplyResources = "SharedPropsInternal";
            appearance30.Image = resources.GetObject("appearance30.Image");
            buttonTool23.SharedPropsInternal.AppearancesSmall.Appearance = appearance30;
            resources.ApplyResources(buttonTool23.SharedPropsInternal, "buttonTool23.SharedPropsInternal");
            buttonTool23.ForceApplyResources = "SharedPropsInternal";
            appearance31.Image = resources.GetObject("appearance31.Image");
            buttonTool24.SharedPropsInternal.AppearancesSmall.Appearance = appearance31;
            resources.ApplyResources(buttonTool24.SharedPropsInternal, "buttonTool24.SharedPropsInternal");
            buttonTool24.ForceApplyResources = "SharedPropsInternal";
            this.mGridOptionsToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1,
            buttonTool1,
            buttonTool2,
            stateButtonTool1,
            stateButtonTool2,
            buttonTool3,
            buttonTool8,
            stateButtonTool3,
            buttonTool9,
            stateButtonTool4,
            buttonTool10,
            buttonTool11,
            buttonTool12,
            buttonTool13,
            buttonTool19,
            buttonTool23,
            buttonTool24});
            this.mGridOptionsToolbarsManager.BeforeToolbarListDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolbarListDropdownEventHandler(this.GridOptionsToolbarsManager_BeforeToolbarListDropdown);
            this.mGridOptionsToolbarsManager.BeforeToolDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler(this.GridOptionsToolbarsManager_BeforeToolDropdown);
            this.mGridOptionsToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.GridOptionsToolbarsManager_ToolClick);
            // 
            // _ACGridOptionsControl_Toolbars_Dock_Area_Right
            // 
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this._ACGridOptionsControl_Toolbars_Dock_Area_Right, "_ACGridOptionsControl_Toolbars_Dock_Area_Right");
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.Name = "_ACGridOptionsControl_Toolbars_Dock_Area_Right";
            this._ACGridOptionsControl_Toolbars_Dock_Area_Right.ToolbarsManager = this.mGridOptionsToolbarsManager;
            // 
            // _ACGridOptionsControl_Toolbars_Dock_Area_Top
            // 
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this._ACGridOptionsControl_Toolbars_Dock_Area_Top, "_ACGridOptionsControl_Toolbars_Dock_Area_Top");
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.Name = "_ACGridOptionsControl_Toolbars_Dock_Area_Top";
            this._ACGridOptionsControl_Toolbars_Dock_Area_Top.ToolbarsManager = this.mGridOptionsToolbarsManager;
            // 
            // _ACGridOptionsControl_Toolbars_Dock_Area_Bottom
            // 
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom, "_ACGridOptionsControl_Toolbars_Dock_Area_Bottom");
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.Name = "_ACGridOptionsControl_Toolbars_Dock_Area_Bottom";
            this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.mGridOptionsToolbarsManager;
            // 
            // ACGridOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._ACGridOptionsControl_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._ACGridOptionsControl_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._ACGridOptionsControl_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this._ACGridOptionsControl_Toolbars_Dock_Area_Top);
            this.Name = "ACGridOptionsControl";
            this.TransparentBackground = true;
            ((System.ComponentModel.ISupportInitialize)(this.mGridOptionsToolbarsManager)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code
    }
}
