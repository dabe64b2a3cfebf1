// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): rows, cells, sorting,
// filtering and summaries. Rows wrap the objects of the bound list; cells read and write their values through the
// band's properties (or hold them, for unbound columns).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Mirrors a bound list as rows of grid cells, and sorts, filters, expands and summarizes those
    /// rows. A RowsCollection rebuilds its rows lazily on first read after the list reports a
    /// change, keeping the row object of each item that remains and re-sorting by the band's sorted
    /// columns. Child bands build their own collections from a parent row's property value. Cells
    /// read and write bound values through the column's property descriptor, and changes to values,
    /// filters, appearances and sort keys are reported to the grid so it can redraw or lay out
    /// again.
    /// </summary>
    public enum ChildRow { First }

    public enum SiblingRow { Next }

    /// <summary>The rows of one band under one parent row (or the grid's top rows), in sorted order.</summary>
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly List<UltraGridRow> mRows = new List<UltraGridRow>();
        private IList mList;
        private IBindingList mWatched;
        private bool mSynced;

        internal RowsCollection(UltraGridBase grid, UltraGridBand band, UltraGridRow parentRow, IList list)
        {
            Grid = grid;
            Band = band;
            ParentRow = parentRow;
            SetList(list);
        }

        internal UltraGridBase Grid { get; private set; }

        internal UltraGridBand Band { get; private set; }

        internal UltraGridRow ParentRow { get; private set; }

        public int Count { get { Sync(); return mRows.Count; } }

        public UltraGridRow this[int index] { get { Sync(); return mRows[index]; } }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            Sync();
            return mRows.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal int IndexOf(UltraGridRow row) { Sync(); return mRows.IndexOf(row); }

        public void ExpandAll(bool recursive)
        {
            foreach (UltraGridRow row in this)
            {
                row.Expanded = true;
                if (recursive) row.ExpandAll();
            }
        }

        public void CollapseAll(bool recursive)
        {
            foreach (UltraGridRow row in this)
            {
                row.Expanded = false;
                if (recursive) row.CollapseAll();
            }
        }

        /// <summary>The rows of this collection and of every child collection below it, parents first; only those of
        /// <paramref name="band"/> when it is given.</summary>
        public IEnumerable GetRowEnumerator(GridRowType rowType, UltraGridBand band, UltraGridBand lowestLevelBand)
        {
            // The rowType and lowestLevelBand arguments are ignored in this stub, so every row
            // under this collection is returned (or those of the given band). In Infragistics, the
            // row type chooses which kinds of rows are returned, and the lowest-level band limits
            // how deep the walk goes.
            List<UltraGridRow> result = new List<UltraGridRow>();
            Collect(result, band);
            return result;
        }

        private void Collect(List<UltraGridRow> result, UltraGridBand band)
        {
            foreach (UltraGridRow row in this)
            {
                if (band == null || row.Band == band) result.Add(row);
                if (band != null && band.Depth <= row.Band.Depth) continue;
                foreach (UltraGridChildBand child in row.ChildBands)
                {
                    child.Rows.Collect(result, band);
                }
            }
        }

        internal IList List { get { return mList; } }

        internal void SetList(IList list)
        {
            if (mWatched != null) mWatched.ListChanged -= OnListChanged;
            mList = list;
            mWatched = list as IBindingList;
            if (mWatched != null) mWatched.ListChanged += OnListChanged;
            mSynced = false;
        }

        internal void Detach()
        {
            if (mWatched != null) mWatched.ListChanged -= OnListChanged;
            mWatched = null;
            foreach (UltraGridRow row in mRows) row.DetachChildren();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && mSynced)
            {
                Grid.OnDisplayChanged();
                return;
            }
            mSynced = false;
            Grid.OnLayoutChanged();
        }

        internal void Invalidate() { mSynced = false; }

        /// <summary>Matches the rows to the list's items, keeping the row of each item that stays.</summary>
        internal void Sync()
        {
            if (mSynced) return;
            mSynced = true;
            Dictionary<object, UltraGridRow> old = new Dictionary<object, UltraGridRow>(new ReferenceComparer());
            foreach (UltraGridRow row in mRows)
            {
                if (row.ListObject != null && !old.ContainsKey(row.ListObject)) old.Add(row.ListObject, row);
            }
            List<UltraGridRow> created = new List<UltraGridRow>();
            mRows.Clear();
            if (mList != null)
            {
                for (int i = 0; i < mList.Count; i++)
                {
                    object item = mList[i];
                    UltraGridRow row;
                    if (item == null || !old.TryGetValue(item, out row))
                    {
                        row = new UltraGridRow(this, item);
                        created.Add(row);
                    }
                    else
                    {
                        old.Remove(item);
                    }
                    row.ListIndex = i;
                    mRows.Add(row);
                }
            }
            foreach (UltraGridRow gone in old.Values) gone.DetachChildren();
            SortRows();
            foreach (UltraGridRow row in created) Grid.RaiseInitializeRow(row, false);
        }

        internal void SortRows()
        {
            if (Band == null || Band.SortedColumns.Count == 0)
            {
                mRows.Sort((a, b) => a.ListIndex.CompareTo(b.ListIndex));
                return;
            }
            List<UltraGridColumn> keys = new List<UltraGridColumn>();
            foreach (UltraGridColumn c in Band.SortedColumns) keys.Add(c);
            UltraGridRow[] array = mRows.ToArray();
            // A stable sort: equal rows keep the list's order.
            Array.Sort(array, (a, b) =>
            {
                foreach (UltraGridColumn c in keys)
                {
                    int r = CompareCells(a.Cells[c], b.Cells[c]);
                    if (c.SortIndicator == SortIndicator.Descending) r = -r;
                    if (r != 0) return r;
                }
                return a.ListIndex.CompareTo(b.ListIndex);
            });
            mRows.Clear();
            mRows.AddRange(array);
        }

        private static int CompareCells(UltraGridCell x, UltraGridCell y)
        {
            if (x.Column.SortComparer != null) return x.Column.SortComparer.Compare(x, y);
            object a = x.Value, b = y.Value;
            bool aNull = a == null || a == DBNull.Value, bNull = b == null || b == DBNull.Value;
            if (aNull || bNull) return aNull == bNull ? 0 : aNull ? -1 : 1;
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            return string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }
    }

    /// <summary>The rows of one child band under one parent row.</summary>
    public class UltraGridChildBand
    {
        private readonly UltraGridRow mParentRow;
        private RowsCollection mRows;

        internal UltraGridChildBand(UltraGridRow parentRow, UltraGridBand band)
        {
            mParentRow = parentRow;
            Band = band;
        }

        internal UltraGridBand Band { get; private set; }

        public RowsCollection Rows
        {
            get
            {
                if (mRows == null)
                {
                    IList list = null;
                    if (Band.ParentColumn != null && Band.ParentColumn.PropertyDescriptor != null && mParentRow.ListObject != null)
                    {
                        list = GridBinding.AsList(Band.ParentColumn.PropertyDescriptor.GetValue(mParentRow.ListObject));
                    }
                    mRows = new RowsCollection(mParentRow.Grid, Band, mParentRow, list);
                }
                return mRows;
            }
        }

        internal void Detach()
        {
            if (mRows != null) mRows.Detach();
        }
    }

    public class ChildBandsCollection : IEnumerable<UltraGridChildBand>
    {
        private readonly List<UltraGridChildBand> mBands = new List<UltraGridChildBand>();

        internal ChildBandsCollection(UltraGridRow row)
        {
            UltraGridLayout layout = row.Band.Layout;
            if (layout == null) return;
            foreach (UltraGridBand band in layout.Bands)
            {
                if (band.ParentBand == row.Band) mBands.Add(new UltraGridChildBand(row, band));
            }
        }

        internal int Count { get { return mBands.Count; } }

        public IEnumerator<UltraGridChildBand> GetEnumerator() { return mBands.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mBands.GetEnumerator(); }
    }

    public class UltraGridRow
    {
        private readonly CellsCollection mCells;
        private ChildBandsCollection mChildBands;
        private Appearance mCellAppearance;
        private bool mExpanded, mHidden;

        internal UltraGridRow(RowsCollection parentCollection, object listObject)
        {
            ParentCollection = parentCollection;
            ListObject = listObject;
            mCells = new CellsCollection(this);
        }

        internal UltraGridBase Grid { get { return ParentCollection.Grid; } }

        public UltraGridBand Band { get { return ParentCollection.Band; } }

        internal RowsCollection ParentCollection { get; private set; }

        public UltraGridRow ParentRow { get { return ParentCollection.ParentRow; } }

        /// <summary>The object of the bound list that this row shows.</summary>
        public object ListObject { get; private set; }

        internal int ListIndex { get; set; }

        internal int Index { get { return ParentCollection.IndexOf(this); } }

        public CellsCollection Cells { get { return mCells; } }

        public ChildBandsCollection ChildBands { get { return mChildBands ?? (mChildBands = new ChildBandsCollection(this)); } }

        /// <summary>
        /// This property is fixed at true in this stub for every row, the group-by row class
        /// included. In Infragistics, a group-by row reports false.
        /// </summary>
        public bool IsDataRow { get { return true; } }

        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                if (mExpanded == value) return;
                mExpanded = value;
                Grid.OnLayoutChanged();
            }
        }

        internal bool Hidden
        {
            get { return mHidden; }
            set
            {
                if (mHidden == value) return;
                mHidden = value;
                Grid.OnLayoutChanged();
            }
        }

        /// <summary>Hidden itself, by a filter, by its band or by a hidden or collapsed parent.</summary>
        public bool HiddenResolved
        {
            get
            {
                if (mHidden || IsFilteredOut || Band.Hidden) return true;
                UltraGridRow parent = ParentRow;
                return parent != null && (!parent.Expanded || parent.HiddenResolved);
            }
        }

        /// <summary>Left out by the band's column filters.</summary>
        internal bool IsFilteredOut { get { return !Band.ColumnFilters.Passes(this); } }

        public bool Selected
        {
            get { return Grid.Selected.Rows.Contains(this); }
            set
            {
                if (value) Grid.Selected.Rows.Add(this);
                else Grid.Selected.Rows.Remove(this);
            }
        }

        public bool Activated
        {
            get { return Grid.ActiveRow == this; }
            set
            {
                if (value) Grid.ActiveRow = this;
                else if (Grid.ActiveRow == this) Grid.ActiveRow = null;
            }
        }

        public Appearance CellAppearance { get { return mCellAppearance ?? (mCellAppearance = Watch(new Appearance())); } set { mCellAppearance = Watch(value); } }

        internal Appearance PeekCellAppearance { get { return mCellAppearance; } }

        private Appearance Watch(Appearance a)
        {
            if (a != null) a.Changed += delegate { Grid.OnDisplayChanged(); };
            return a;
        }

        public bool HasChild()
        {
            foreach (UltraGridChildBand child in ChildBands) if (child.Rows.Count > 0) return true;
            return false;
        }

        public UltraGridRow GetChild(ChildRow which)
        {
            foreach (UltraGridChildBand child in ChildBands)
            {
                if (child.Rows.Count > 0) return child.Rows[0];
            }
            return null;
        }

        public UltraGridRow GetSibling(SiblingRow which)
        {
            RowsCollection rows = ParentCollection;
            int index = rows.IndexOf(this);
            return index >= 0 && index + 1 < rows.Count ? rows[index + 1] : null;
        }

        internal void ExpandAll()
        {
            Expanded = true;
            foreach (UltraGridChildBand child in ChildBands) child.Rows.ExpandAll(true);
        }

        internal void CollapseAll()
        {
            Expanded = false;
            foreach (UltraGridChildBand child in ChildBands) child.Rows.CollapseAll(true);
        }

        public object GetCellValue(UltraGridColumn column) { return Cells[column].Value; }

        internal void DetachChildren()
        {
            if (mChildBands != null) foreach (UltraGridChildBand child in mChildBands) child.Detach();
        }
    }

    /// <summary>A row that heads rows grouped by a column's value; the stand-in grid groups no rows.</summary>
    public class UltraGridGroupByRow : UltraGridRow
    {
        private UltraGridGroupByRow(RowsCollection parentCollection) : base(parentCollection, null) { }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        private readonly UltraGridRow mRow;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> mCells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row) { mRow = row; }

        public UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                UltraGridCell cell;
                if (!mCells.TryGetValue(column, out cell))
                {
                    cell = new UltraGridCell(mRow, column);
                    mCells.Add(column, cell);
                }
                return cell;
            }
        }

        public UltraGridCell this[string key] { get { return this[mRow.Band.Columns[key]]; } }

        public UltraGridCell this[int index] { get { return this[mRow.Band.Columns[index]]; } }

        public IEnumerator<UltraGridCell> GetEnumerator()
        {
            List<UltraGridCell> list = new List<UltraGridCell>();
            foreach (UltraGridColumn c in mRow.Band.Columns) list.Add(this[c]);
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraGridCell
    {
        private Appearance mAppearance, mButtonAppearance;
        private object mUnboundValue = DBNull.Value;
        private Activation? mActivation;
        private ColumnStyle? mStyle;
        private ValueList mValueList;
        private Control mEditorControl;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; private set; }

        public UltraGridColumn Column { get; private set; }

        internal UltraGridBand Band { get { return Row.Band; } }

        public object Tag { get; set; }

        /// <summary>The cell's value; setting it raises BeforeCellUpdate (which may cancel) and AfterCellUpdate.</summary>
        public object Value
        {
            get { return RawValue; }
            set
            {
                UltraGridBase grid = Row.Grid;
                if (!grid.RaiseBeforeCellUpdate(this, value)) return;
                RawValue = value;
                grid.RaiseAfterCellUpdate(this);
            }
        }

        /// <summary>Sets the value as the user would, raising the update events; the undo flag is kept by no undo history.</summary>
        public void SetValue(object value, bool storeInUndo)
        {
            Value = value;
        }

        internal object RawValue
        {
            get
            {
                PropertyDescriptor pd = Column.PropertyDescriptor;
                if (pd != null && Row.ListObject != null)
                {
                    object v = pd.GetValue(Row.ListObject);
                    return v ?? DBNull.Value;
                }
                return mUnboundValue;
            }
            set
            {
                PropertyDescriptor pd = Column.PropertyDescriptor;
                if (pd != null && Row.ListObject != null)
                {
                    pd.SetValue(Row.ListObject, GridBinding.ConvertForProperty(value, pd.PropertyType));
                }
                else
                {
                    mUnboundValue = value ?? DBNull.Value;
                }
                Row.Grid.OnDisplayChanged();
            }
        }

        /// <summary>The text the cell shows: the value through the value list, the data filter or the column format.</summary>
        public string Text { get { return GridBinding.FormatCell(this, Value); } }

        public Appearance Appearance { get { return mAppearance ?? (mAppearance = Watch(new Appearance())); } set { mAppearance = Watch(value); } }

        public Appearance ButtonAppearance { get { return mButtonAppearance ?? (mButtonAppearance = new Appearance()); } set { mButtonAppearance = value; } }

        internal Appearance PeekAppearance { get { return mAppearance; } }

        private Appearance Watch(Appearance a)
        {
            if (a != null) a.Changed += delegate { Row.Grid.OnDisplayChanged(); };
            return a;
        }

        public Activation Activation
        {
            get { return mActivation ?? Activation.AllowEdit; }
            set { mActivation = value; Row.Grid.OnDisplayChanged(); }
        }

        /// <summary>The most restrictive of the column's, the row's and the cell's activation.</summary>
        internal Activation ActivationResolved
        {
            get
            {
                Activation a = Column.CellActivation;
                if (mActivation.HasValue && (int)mActivation.Value > (int)a) a = mActivation.Value;
                return a;
            }
        }

        public bool Activated
        {
            get { return Row.Grid.ActiveCell == this; }
            set
            {
                if (value) Row.Grid.ActiveCell = this;
                else if (Row.Grid.ActiveCell == this) Row.Grid.ActiveCell = null;
            }
        }

        public ColumnStyle Style
        {
            get { return mStyle ?? Column.Style; }
            set { mStyle = value; Row.Grid.OnDisplayChanged(); }
        }

        /// <summary>The cell's, the column's, or the one its combo editor makes of its rows.</summary>
        public ValueList ValueList
        {
            get
            {
                ValueList list = mValueList ?? Column.ValueList;
                if (list != null) return list;
                UltraCombo combo = EditorControl as UltraCombo;
                if (combo != null) return combo.CreateValueList();
                Infragistics.Win.UltraWinEditors.UltraComboEditor comboEditor = EditorControl as Infragistics.Win.UltraWinEditors.UltraComboEditor;
                return comboEditor == null ? null : comboEditor.ValueList;
            }
            set { mValueList = value; Row.Grid.OnDisplayChanged(); }
        }

        public Control EditorControl
        {
            get { return mEditorControl ?? Column.EditorControl; }
            set { mEditorControl = value; Row.Grid.OnDisplayChanged(); }
        }

        public override string ToString() { return Text; }
    }

    /// <summary>The columns a band's rows are sorted by, first key first.</summary>
    public class SortedColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly List<UltraGridColumn> mColumns = new List<UltraGridColumn>();
        private readonly UltraGridBand mBand;

        internal SortedColumnsCollection(UltraGridBand band) { mBand = band; }

        internal int Count { get { return mColumns.Count; } }

        internal int Add(UltraGridColumn column, bool descending)
        {
            if (!mColumns.Contains(column)) mColumns.Add(column);
            column.SortIndicator = descending ? SortIndicator.Descending : SortIndicator.Ascending;
            Resort();
            return mColumns.IndexOf(column);
        }

        public void Clear()
        {
            foreach (UltraGridColumn c in mColumns) c.SortIndicator = SortIndicator.None;
            mColumns.Clear();
            Resort();
        }

        private void Resort()
        {
            UltraGridBase grid = mBand.Layout == null ? null : mBand.Layout.Grid;
            if (grid != null) grid.ResortBand(mBand);
        }

        public IEnumerator<UltraGridColumn> GetEnumerator() { return mColumns.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>How a filter condition compares a cell; the filter line of the grid filters by Contains.</summary>
    internal enum FilterComparisionOperator { Contains }

    /// <summary>A cell passes when its text contains the compare value, ignoring case.</summary>
    internal class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            ComparisionOperator = comparisionOperator;
            CompareValue = compareValue;
        }

        public FilterComparisionOperator ComparisionOperator { get; private set; }
        public object CompareValue { get; private set; }

        internal bool Matches(UltraGridCell cell)
        {
            string compare = CompareValue == null ? string.Empty : Convert.ToString(CompareValue, CultureInfo.CurrentCulture);
            return (cell.Text ?? string.Empty).IndexOf(compare, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }

    internal class FilterConditionsCollection : IEnumerable<FilterCondition>
    {
        private readonly List<FilterCondition> mConditions = new List<FilterCondition>();
        private readonly ColumnFilter mFilter;

        internal FilterConditionsCollection(ColumnFilter filter) { mFilter = filter; }

        public int Count { get { return mConditions.Count; } }
        public FilterCondition this[int index] { get { return mConditions[index]; } }

        public FilterCondition Add(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            FilterCondition condition = new FilterCondition(comparisionOperator, compareValue);
            mConditions.Add(condition);
            mFilter.OnChanged();
            return condition;
        }

        public void Clear()
        {
            mConditions.Clear();
            mFilter.OnChanged();
        }

        public IEnumerator<FilterCondition> GetEnumerator() { return mConditions.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mConditions.GetEnumerator(); }
    }

    internal class ColumnFilter
    {
        private readonly FilterConditionsCollection mConditions;

        internal ColumnFilter(UltraGridColumn column)
        {
            Column = column;
            mConditions = new FilterConditionsCollection(this);
        }

        public UltraGridColumn Column { get; private set; }

        public FilterConditionsCollection FilterConditions { get { return mConditions; } }

        internal bool Passes(UltraGridRow row)
        {
            if (mConditions.Count == 0) return true;
            UltraGridCell cell = row.Cells[Column];
            foreach (FilterCondition c in mConditions)
            {
                if (!c.Matches(cell)) return false;
            }
            return true;
        }

        internal void OnChanged()
        {
            UltraGridBase grid = Column.Layout == null ? null : Column.Layout.Grid;
            if (grid != null) grid.OnLayoutChanged();
        }
    }

    public class ColumnFiltersCollection
    {
        private readonly UltraGridBand mBand;
        private readonly Dictionary<UltraGridColumn, ColumnFilter> mFilters = new Dictionary<UltraGridColumn, ColumnFilter>();

        internal ColumnFiltersCollection(UltraGridBand band) { mBand = band; }

        internal ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                ColumnFilter filter;
                if (!mFilters.TryGetValue(column, out filter))
                {
                    filter = new ColumnFilter(column);
                    mFilters.Add(column, filter);
                }
                return filter;
            }
        }

        public void ClearAllFilters()
        {
            foreach (ColumnFilter f in mFilters.Values) f.FilterConditions.Clear();
        }

        internal bool Passes(UltraGridRow row)
        {
            foreach (ColumnFilter f in mFilters.Values)
            {
                if (!f.Passes(row)) return false;
            }
            return true;
        }

        internal IEnumerable<ColumnFilter> Filters { get { return mFilters.Values.ToList(); } }
    }

    /// <summary>A value computed over a column of a band's rows (sum, average, count, minimum or maximum).</summary>
    public class SummarySettings
    {
        internal SummarySettings(string key, SummaryType summaryType, UltraGridColumn sourceColumn)
        {
            Key = key;
            SummaryType = summaryType;
            SourceColumn = sourceColumn;
        }

        public string Key { get; private set; }
        public SummaryType SummaryType { get; private set; }
        public UltraGridColumn SourceColumn { get; private set; }
        /// <summary>A composite format string such as "Sum = {0:#,##0.00}".</summary>
        public string DisplayFormat { get; set; }

        /// <summary>The summary over the rows that no filter hides.</summary>
        internal object Compute(RowsCollection rows)
        {
            int count = 0;
            double sum = 0;
            object min = null, max = null;
            bool numeric = true;
            foreach (UltraGridRow row in rows)
            {
                if (row.Hidden || row.IsFilteredOut) continue;
                object v = row.Cells[SourceColumn].Value;
                if (v == null || v == DBNull.Value) continue;
                count++;
                double d;
                if (numeric && GridBinding.TryGetDouble(v, out d)) sum += d;
                else numeric = false;
                if (v is IComparable)
                {
                    if (min == null || (min.GetType() == v.GetType() && ((IComparable)v).CompareTo(min) < 0)) min = v;
                    if (max == null || (max.GetType() == v.GetType() && ((IComparable)v).CompareTo(max) > 0)) max = v;
                }
            }
            switch (SummaryType)
            {
                case SummaryType.Count: return count;
                case SummaryType.Sum: return numeric ? (object)sum : null;
                case SummaryType.Average: return numeric && count > 0 ? (object)(sum / count) : null;
                case SummaryType.Minimum: return min;
                case SummaryType.Maximum: return max;
                default: return null;
            }
        }

        internal string FormatValue(object value)
        {
            string format = DisplayFormat;
            if (string.IsNullOrEmpty(format)) format = SummaryType + " = {0}";
            try
            {
                return string.Format(CultureInfo.CurrentCulture, format, value);
            }
            catch (FormatException)
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }

    public class SummarySettingsCollection : IEnumerable<SummarySettings>
    {
        private readonly List<SummarySettings> mSummaries = new List<SummarySettings>();
        private readonly UltraGridBand mBand;

        internal SummarySettingsCollection(UltraGridBand band) { mBand = band; }

        internal int Count { get { return mSummaries.Count; } }

        public SummarySettings this[string key]
        {
            get
            {
                foreach (SummarySettings s in mSummaries) if (s.Key == key) return s;
                throw new ArgumentException("No summary with key " + key);
            }
        }

        public SummarySettings Add(string key, SummaryType summaryType, UltraGridColumn sourceColumn, SummaryPosition summaryPosition)
        {
            // The summaryPosition argument is ignored in this stub and is not stored on the
            // settings. In Infragistics, it decides where the summary appears in the summary
            // footer.
            SummarySettings s = new SummarySettings(key, summaryType, sourceColumn);
            mSummaries.Add(s);
            mBand.OnChanged();
            return s;
        }

        public bool Exists(string key)
        {
            foreach (SummarySettings s in mSummaries) if (s.Key == key) return true;
            return false;
        }

        public void Remove(SummarySettings summary)
        {
            if (mSummaries.Remove(summary)) mBand.OnChanged();
        }

        public void Clear()
        {
            mSummaries.Clear();
            mBand.OnChanged();
        }

        public IEnumerator<SummarySettings> GetEnumerator() { return mSummaries.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal static class ListExtensions
    {
        internal static List<T> ToList<T>(this IEnumerable<T> items) { return new List<T>(items); }
    }
}
