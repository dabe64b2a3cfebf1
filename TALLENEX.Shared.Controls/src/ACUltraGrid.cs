/*
 * Extends the Infragistics grid so that values of the suite's measurement types are shown and
 * sorted in one chosen system of units. The InitializeLayout handler attached in
 * InitializeComponent runs FormatColumns, then AssignGridColumnSorters, then LocaliseColumnHeader
 * when GridTranslate is set. All of these steps are gated by EnableEventHandlers and skip the keys
 * in ExcludeColumns. Units, ImperialPrecision and InchesDisplayStyle are shared state: length
 * filters receive the grid itself as their IUnitsProvider, and the mass, area, volume and power
 * units are derived from Units. Other methods run on demand, and OnMouseDown and OnResize add
 * right-click selection and width sharing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Grid of the suite that knows the units its values are shown in. On each layout it gives
    /// unit columns their data filters and sort comparers and, with GridTranslate, localises the
    /// column headings. Columns named in ExcludeColumns are left alone.
    /// </summary>
    public class ACUltraGrid : UltraGrid, IUnitsProvider
    {
        #region Fields

        private string mBindingColumnName = string.Empty;
        private bool mbAllowRightClickRowSelection = false;
        /// <summary>
        /// Defaults to true, so a new grid formats, sorts and localises on each layout. Setting it
        /// to false also switches off GridAutoResize in OnResize.
        /// </summary>
        private bool mbEnableEventHandlers = true;
        /// <summary>
        /// Null means no column is excluded; IsExcluded checks for null before it searches the
        /// list.
        /// </summary>
        private List<string> mExcludeColumns = null;
        private bool mbGridTranslate = false;
        private bool mbGridAutoResize = false;
        /// <summary>
        /// Metric by default, so the derived units start as kilograms and millimetres until Units
        /// is changed.
        /// </summary>
        private UnitsOfMeasurement mUnits = UnitsOfMeasurement.Metric;
        private int mImperialPrecision = 16;
        private InchDisplayStyle mInchesDisplayStyle = InchDisplayStyle.Fraction;
        /// <summary>
        /// Created on first use by MetricLengthEditorControl, never in the constructor.
        /// </summary>
        private UltraTextEditor mMetricLengthEditorControl = null;

        /// <summary>
        /// Created by InitializeComponent and disposed in Dispose; it owns the lazily built metric
        /// length editor.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        public ACUltraGrid()
        {
            // Must run before anything else, because it creates components and attaches the
            // InitializeLayout handler that drives formatting.
            this.InitializeComponent();
            // Segoe UI 8.25 pt, the font that each wrapper control here sets in its constructor. A
            // Font assigned later, as in a form's designer code, replaces it.
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        #endregion

        #region Events

        /// <summary>
        /// Both events are raised once per non-excluded column that has a key, and only by
        /// LocaliseColumnHeader, so they never fire unless it runs.
        /// </summary>
        public event BeforeColumnHeaderLocalisationEventHandler BeforeColumnHeaderLocalisation;
        public event AfterColumnHeaderLocalisationEventHandler AfterColumnHeaderLocalisation;

        #endregion

        #region Properties

        [Category("Custom"), Description("The column from the datasource that this control should bind to"), Browsable(true)]
        public string BindingColumnName
        {
            get { return mBindingColumnName; }
            set { mBindingColumnName = value; }
        }

        [Category("Custom"), Description("A right click selects the row under the mouse"), Browsable(true)]
        public bool AllowRightClickRowSelection
        {
            get { return mbAllowRightClickRowSelection; }
            set { mbAllowRightClickRowSelection = value; }
        }

        /// <summary>
        /// Read when a layout is initialised and on every resize. Changing it does not undo
        /// filters, sorters or captions that have already been applied.
        /// </summary>
        [Category("Custom"), Description("Whether the grid formats, sorts and localises its columns on each layout"), Browsable(true)]
        public bool EnableEventHandlers
        {
            get { return mbEnableEventHandlers; }
            set { mbEnableEventHandlers = value; }
        }

        /// <summary>
        /// Keys of the columns that are neither formatted, given sorters nor localised.
        /// </summary>
        [Browsable(false)]
        public List<string> ExcludeColumns
        {
            get { return mExcludeColumns; }
            set { mExcludeColumns = value; }
        }

        /// <summary>
        /// Only takes effect when EnableEventHandlers is also true, since the layout handler checks
        /// that flag first.
        /// </summary>
        [Category("Custom"), Description("Localise the column headings on each layout"), Browsable(true)]
        public bool GridTranslate
        {
            get { return mbGridTranslate; }
            set { mbGridTranslate = value; }
        }

        /// <summary>
        /// When set, the width of the grid is shared equally among the visible columns of each
        /// band whenever the grid is resized.
        /// </summary>
        [Category("Custom"), Description("Share the grid width among the visible columns"), Browsable(true)]
        public bool GridAutoResize
        {
            get { return mbGridAutoResize; }
            set { mbGridAutoResize = value; }
        }

        /// <summary>
        /// Mass and power filters are given unit values when FormatColumns creates them. After
        /// changing Units, call FormatColumns again so those columns follow the new units.
        /// </summary>
        public UnitsOfMeasurement Units
        {
            get { return mUnits; }
            set { mUnits = value; }
        }

        public int ImperialPrecision
        {
            get { return mImperialPrecision; }
            set { mImperialPrecision = value; }
        }

        public InchDisplayStyle InchesDisplayStyle
        {
            get { return mInchesDisplayStyle; }
            set { mInchesDisplayStyle = value; }
        }

        /// <summary>
        /// Masses, areas, volumes and powers follow the system of Units.
        /// </summary>
        public UnitsOfMass UnitsOfMass
        {
            get { return mUnits == UnitsOfMeasurement.Metric ? UnitsOfMass.Kilograms : UnitsOfMass.Pounds; }
        }

        public UnitsOfArea UnitsOfArea
        {
            get { return mUnits == UnitsOfMeasurement.Metric ? UnitsOfArea.MillimetersSquared : UnitsOfArea.InchesSquared; }
        }

        public UnitsOfVolume UnitsOfVolume
        {
            get { return mUnits == UnitsOfMeasurement.Metric ? UnitsOfVolume.MillimetersCubed : UnitsOfVolume.InchesCubed; }
        }

        public UnitsOfNthPower UnitsOfNthPower
        {
            get { return mUnits == UnitsOfMeasurement.Metric ? UnitsOfNthPower.MillimetersToPowerN : UnitsOfNthPower.InchesToPowerN; }
        }

        /// <summary>
        /// Editor for a column of lengths typed and shown as plain millimetres, whatever Units is.
        /// </summary>
        [Browsable(false)]
        public UltraTextEditor MetricLengthEditorControl
        {
            get
            {
                // Built lazily and then reused, so every column that takes this editor shares one
                // instance and one filter.
                if (mMetricLengthEditorControl == null)
                {
                    mMetricLengthEditorControl = new UltraTextEditor();
                    // The filter is fixed to metric and ignores Units, unlike the length filters
                    // that FormatColumns creates.
                    mMetricLengthEditorControl.DataFilter = new LengthEditorDataFilter(UnitsOfMeasurement.Metric);
                    // Adding the editor to components ties its disposal to the grid's Dispose.
                    components.Add(mMetricLengthEditorControl);
                }
                return mMetricLengthEditorControl;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives each length, mass, power and enumeration column the data filter that shows its
        /// values in this grid's units.
        /// </summary>
        public void FormatColumns()
        {
            foreach (UltraGridBand band in this.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn column in band.Columns)
                {
                    // An excluded column keeps whatever editor filter and alignment it already
                    // had.
                    if (IsExcluded(column))
                        continue;

                    // Stays null for any other column type, and such columns are left untouched.
                    IEditorDataFilter dataFilter = null;
                    Type dataType = column.DataType;
                    // The types are compared exactly, so only columns whose DataType is Length
                    // itself get a length filter.
                    if (dataType == typeof(Length))
                    {
                        // The grid passes itself rather than a unit value, so this filter reads
                        // the units through IUnitsProvider.
                        dataFilter = new LengthEditorDataFilter(this, CultureInfo.CurrentCulture, null);
                    }
                    else if (dataType == typeof(Mass))
                    {
                        dataFilter = new MassEditorDataFilter(this.UnitsOfMass);
                    }
                    else if (dataType == typeof(NthPower))
                    {
                        // The power filter gets the system of units as well as the derived power
                        // unit.
                        dataFilter = new NthPowerEditorDataFilter(mUnits, this.UnitsOfNthPower);
                    }
                    else if (dataType != null && dataType.IsEnum)
                    {
                        dataFilter = new EnumDataFilter();
                    }

                    if (dataFilter != null)
                    {
                        // Calling FormatColumns again simply replaces each filter with a new one.
                        column.Editor.DataFilter = dataFilter;
                        // dataType is non-null here because a filter was chosen. Enumerations
                        // align left and measured numbers align right.
                        column.CellAppearance.TextHAlign = dataType.IsEnum ? HAlign.Left : HAlign.Right;
                    }
                }
            }
        }

        /// <summary>
        /// Text columns sort with the numbers inside them compared by size, mark columns by
        /// prefix, suffix and number, and other comparable columns by value with empty cells
        /// placed by the sort direction.
        /// </summary>
        public void AssignGridColumnSorters()
        {
            foreach (UltraGridBand band in this.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn column in band.Columns)
                {
                    // A column without a DataType, or with an excluded key, keeps the grid's
                    // default sorting.
                    if (IsExcluded(column) || column.DataType == null)
                        continue;

                    // This test runs before the type tests, so a column keyed "PartMark" or "mark"
                    // gets MarkSorter whatever its type, even when it holds strings.
                    if (column.Key.EndsWith("Mark", StringComparison.OrdinalIgnoreCase))
                    {
                        column.SortComparer = new MarkSorter();
                    }
                    else if (column.DataType == typeof(string))
                    {
                        column.SortComparer = new GridColumnSorterNumericString();
                    }
                    else if (typeof(IComparable).IsAssignableFrom(column.DataType))
                    {
                        column.SortComparer = new GridColumnSorter();
                    }
                }
            }
        }

        /// <summary>
        /// Headings are looked up by column key with "%" turned into "Percent", spaces removed and
        /// "Caption" appended. A heading without a translation (the key comes back in square
        /// brackets) keeps its caption.
        /// </summary>
        public void LocaliseColumnHeader()
        {
            // Skipped in the designer, so design-time captions are not overwritten by lookups.
            if (DesignMode == false)
            {
                foreach (UltraGridBand band in this.DisplayLayout.Bands)
                {
                    foreach (UltraGridColumn column in band.Columns)
                    {
                        // A column without a key would look up the bare "Caption"; such columns
                        // get no lookup and no events.
                        if (string.IsNullOrEmpty(column.Key) || IsExcluded(column))
                            continue;

                        // Each column gets fresh arguments, so a SkipLocalisation set for one
                        // column never carries over to the next.
                        BeforeColumnLocalisationEventArgs eventArgs = new BeforeColumnLocalisationEventArgs(column);
                        if (this.BeforeColumnHeaderLocalisation != null)
                        {
                            this.BeforeColumnHeaderLocalisation(this, eventArgs);
                        }

                        if (eventArgs.SkipLocalisation == false)
                        {
                            // "%" is replaced before spaces are removed, so a key "Weight %"
                            // becomes "Weight Percent", then "WeightPercent", and is looked up as
                            // "WeightPercentCaption".
                            string caption = SystemStringHandler.GetString(column.Key.Replace("%", "Percent").Replace(" ", "") + "Caption");
                            // An empty result, or a bracketed key such as
                            // "[WeightPercentCaption]", leaves the existing caption in place.
                            if (!string.IsNullOrEmpty(caption) && !(caption.StartsWith("[") && caption.EndsWith("]")))
                            {
                                column.Header.Caption = caption;
                            }
                        }

                        // Raised even when the lookup was skipped or found nothing, so handlers
                        // can still set the caption.
                        if (this.AfterColumnHeaderLocalisation != null)
                        {
                            this.AfterColumnHeaderLocalisation(this, new AfterColumnLocalisationEventArgs(column));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows each summary as its type and value, the value in the units of its column.
        /// </summary>
        public void SetSummaryDisplayFormats()
        {
            foreach (UltraGridBand band in this.DisplayLayout.Bands)
            {
                foreach (SummarySettings summary in band.Summaries)
                {
                    string format = "{0}";
                    // Count summaries, and summaries with no source column, keep the plain "{0}".
                    if (summary.SummaryType != SummaryType.Count && summary.SourceColumn != null)
                    {
                        Type dataType = summary.SourceColumn.DataType;
                        if (dataType == typeof(Length) || dataType == typeof(Mass) || dataType == typeof(double) || dataType == typeof(decimal))
                        {
                            // Three decimals at most, with group separators from the current
                            // culture. For example, a Sum of 12345.6789 shows as "Sum =
                            // 12,345.679".
                            format = "{0:#,##0.###}";
                        }
                    }
                    // The summary type's name is put in front, giving for example "Average =
                    // {0:#,##0.###}" or "Count = {0}".
                    summary.DisplayFormat = summary.SummaryType.ToString() + " = " + format;
                }
            }
        }

        /// <summary>
        /// Colours the headings and row borders after the current colour scheme.
        /// </summary>
        public void UpdateGridAppearance()
        {
            // Blue and Black both take the blue colours. Any other scheme gets the silver header
            // colour and black heading text.
            bool blue = Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue
                        || Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black;
            System.Drawing.Color headerColour = blue ? UserInterface.DefaultBlueHeaderColour : UserInterface.DefaultSilverHeaderColour;

            this.DisplayLayout.Override.HeaderAppearance.BorderColor = headerColour;
            this.DisplayLayout.Override.RowAppearance.BorderColor = headerColour;
            this.DisplayLayout.Override.HeaderAppearance.ForeColor = blue ? UserInterface.DefaultBlueTextColour : System.Drawing.Color.Black;
        }

        /// <summary>
        /// The primary key columns of the table behind the band with the given index; empty when
        /// the data source is not a data table or data set, or the table has no primary key.
        /// </summary>
        public List<DataColumn> GetPrimaryKeyColumns(int bandIndex)
        {
            List<DataColumn> columns = new List<DataColumn>();
            // A DataTable source is used directly. For a DataSet or DataView this cast gives null
            // and the table is found below.
            DataTable table = this.DataSource as DataTable;

            DataSet dataSet = this.DataSource as DataSet;
            // A DataView maps to its underlying Table.
            if (dataSet == null && this.DataSource is DataView)
            {
                table = ((DataView)this.DataSource).Table;
            }
            // For a DataSet source, the band's key is taken as the table name. An index past the
            // last band falls to the branch below and gives an empty list.
            if (dataSet != null && bandIndex < this.DisplayLayout.Bands.Count)
            {
                string tableName = this.DisplayLayout.Bands[bandIndex].Key;
                if (dataSet.Tables.Contains(tableName))
                {
                    table = dataSet.Tables[tableName];
                }
                else if (bandIndex == 0 && !string.IsNullOrEmpty(this.DataMember) && dataSet.Tables.Contains(this.DataMember))
                {
                    table = dataSet.Tables[this.DataMember];
                }
                else
                {
                    table = null;
                }
            }
            else if (bandIndex != 0)
            {
                table = null;
            }

            if (table != null)
            {
                // A new list is built on every call, so callers may change it without touching the
                // table.
                columns.AddRange(table.PrimaryKey);
            }
            return columns;
        }

        /// <summary>
        /// Copies the selected rows, or all rows when none is selected, to the clipboard as tab
        /// separated text, headed by the captions of the visible columns.
        /// </summary>
        public void CopyToClipboard()
        {
            List<UltraGridRow> rows = new List<UltraGridRow>();
            foreach (UltraGridRow row in this.Selected.Rows)
            {
                rows.Add(row);
            }
            if (rows.Count == 0)
            {
                // The fallback enumerates data rows only, so group-by and other non-data rows are
                // never copied.
                foreach (UltraGridRow row in this.Rows.GetRowEnumerator(GridRowType.DataRow, null, null))
                {
                    rows.Add(row);
                }
            }
            // With no rows at all, the clipboard is left as it was.
            if (rows.Count == 0)
                return;

            StringBuilder text = new StringBuilder();
            UltraGridBand band = null;
            List<UltraGridColumn> columns = null;
            foreach (UltraGridRow row in rows)
            {
                // A heading line is written each time the band changes between consecutive rows,
                // so a parent, child, parent sequence produces three heading lines.
                if (row.Band != band)
                {
                    band = row.Band;
                    columns = GetVisibleColumns(band);
                    List<string> captions = new List<string>();
                    foreach (UltraGridColumn column in columns)
                    {
                        captions.Add(column.Header.Caption);
                    }
                    text.AppendLine(string.Join("\t", captions.ToArray()));
                }

                List<string> values = new List<string>();
                foreach (UltraGridColumn column in columns)
                {
                    // Text is what the cell shows, so filtered values are copied in the grid's
                    // units, not as raw values.
                    values.Add(row.Cells[column].Text);
                }
                text.AppendLine(string.Join("\t", values.ToArray()));
            }

            // Clipboard access needs the UI thread. The text is never empty here, because at least
            // one heading line was written.
            Clipboard.SetText(text.ToString());
        }

        /// <summary>
        /// Selects every data row of every band.
        /// </summary>
        public void SelectAll()
        {
            // Clearing first leaves exactly the enumerated data rows selected.
            this.Selected.Rows.Clear();
            foreach (UltraGridRow row in this.Rows.GetRowEnumerator(GridRowType.DataRow, null, null))
            {
                this.Selected.Rows.Add(row);
            }
        }

        #endregion

        #region Event Handlers

        private void ACUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            if (mbEnableEventHandlers)
            {
                // This order means that when LocaliseColumnHeader raises its events, the columns
                // already have their filters and sorters.
                FormatColumns();
                AssignGridColumnSorters();
                if (mbGridTranslate)
                {
                    LocaliseColumnHeader();
                }
            }
        }

        #endregion

        #region Overridden Methods

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // UIElement is checked because it can be null before the grid has been laid out.
            if (mbAllowRightClickRowSelection && e.Button == MouseButtons.Right && this.DisplayLayout.UIElement != null)
            {
                UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(e.Location);
                // GetContext finds the row that owns a cell, a row selector or another part of the
                // row. Over a heading or empty space it gives null, and nothing changes.
                UltraGridRow row = element == null ? null : element.GetContext(typeof(UltraGridRow)) as UltraGridRow;
                // A right click on a row that is already selected keeps the whole multi-row
                // selection, so a context menu can act on all of it.
                if (row != null && !row.Selected)
                {
                    this.Selected.Rows.Clear();
                    row.Selected = true;
                    this.ActiveRow = row;
                }
            }
            // Called last, so the base handling already sees the new selection and active row.
            base.OnMouseDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // The base resize runs first, so Width is current when the columns are shared out.
            base.OnResize(e);
            if (mbEnableEventHandlers && mbGridAutoResize)
            {
                foreach (UltraGridBand band in this.DisplayLayout.Bands)
                {
                    List<UltraGridColumn> columns = GetVisibleColumns(band);
                    foreach (UltraGridColumn column in columns)
                    {
                        // Integer division: a width of 500 over 3 columns gives 166 each, leaving
                        // 2 pixels unused. A band with no visible columns never reaches this line.
                        column.Width = this.Width / columns.Count;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private bool IsExcluded(UltraGridColumn column)
        {
            // List.Contains compares keys exactly and case-sensitively, so "Weight" does not
            // exclude "weight".
            return mExcludeColumns != null && mExcludeColumns.Contains(column.Key);
        }

        /// <summary>
        /// The visible columns of the band in the order they are shown.
        /// </summary>
        private static List<UltraGridColumn> GetVisibleColumns(UltraGridBand band)
        {
            List<UltraGridColumn> columns = new List<UltraGridColumn>();
            foreach (UltraGridColumn column in band.Columns)
            {
                // Hidden columns and chaptered columns, which hold child bands, are left out of
                // copying and resizing.
                if (!column.Hidden && !column.IsChaptered)
                {
                    columns.Add(column);
                }
            }
            // Band.Columns is ordered by key position, not by display position, so the list is
            // sorted to match what the user sees.
            columns.Sort((x, y) => x.Header.VisiblePosition.CompareTo(y.Header.VisiblePosition));
            return columns;
        }

        /// <summary>
        /// This is the only place the InitializeLayout handler is attached; without it no automatic
        /// formatting happens.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.InitializeLayout += new InitializeLayoutEventHandler(this.ACUltraGrid_InitializeLayout);
        }

        #endregion
    }
}
