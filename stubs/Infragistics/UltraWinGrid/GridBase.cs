// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): the common part of the
// grid and the grid combo: data binding, bands built from the bound list's properties, rows, selection and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void ClickCellEventHandler(object sender, ClickCellEventArgs e);
    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
    public delegate void AfterHeaderCheckStateChangedEventHandler(object sender, AfterHeaderCheckStateChangedEventArgs e);

    /// <summary>
    /// Only CommitRow is defined here, while the suite's UltraGridAction lists many more keyboard
    /// and editing actions for PerformAction.
    /// </summary>
    public enum UltraGridAction { CommitRow }

    public class AfterHeaderCheckStateChangedEventArgs : EventArgs
    {
        internal AfterHeaderCheckStateChangedEventArgs(UltraGridColumn column, RowsCollection rows) { Column = column; Rows = rows; }
        public UltraGridColumn Column { get; private set; }
        public RowsCollection Rows { get; private set; }
    }

    public class InitializeLayoutEventArgs : EventArgs
    {
        internal InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; private set; }
    }

    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row, bool reInitialize) { Row = row; ReInitialize = reInitialize; }
        public UltraGridRow Row { get; private set; }
        public bool ReInitialize { get; private set; }
    }

    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; private set; }
    }

    public class ClickCellEventArgs : EventArgs
    {
        internal ClickCellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; private set; }
    }

    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        internal BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
        public UltraGridCell Cell { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>A set of selected rows or cells.</summary>
    public class SelectedItemsCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> mItems = new List<T>();
        private readonly UltraGridBase mGrid;

        internal SelectedItemsCollection(UltraGridBase grid) { mGrid = grid; }

        public int Count { get { return mItems.Count; } }
        internal bool Contains(T item) { return mItems.Contains(item); }

        public void Add(T item)
        {
            if (item == null || mItems.Contains(item)) return;
            mItems.Add(item);
            mGrid.OnSelectionChanged(typeof(T));
        }

        internal void Remove(T item)
        {
            if (mItems.Remove(item)) mGrid.OnSelectionChanged(typeof(T));
        }

        public void Clear()
        {
            if (mItems.Count == 0) return;
            mItems.Clear();
            mGrid.OnSelectionChanged(typeof(T));
        }

        internal void SetSilently(IEnumerable<T> items)
        {
            mItems.Clear();
            mItems.AddRange(items);
        }

        public IEnumerator<T> GetEnumerator() { return new List<T>(mItems).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SelectedRowsCollection : SelectedItemsCollection<UltraGridRow>
    {
        internal SelectedRowsCollection(UltraGridBase grid) : base(grid) { }
    }

    public class SelectedCellsCollection : SelectedItemsCollection<UltraGridCell>
    {
        internal SelectedCellsCollection(UltraGridBase grid) : base(grid) { }
    }

    public class Selected
    {
        internal Selected(UltraGridBase grid)
        {
            Rows = new SelectedRowsCollection(grid);
            Cells = new SelectedCellsCollection(grid);
        }

        public SelectedRowsCollection Rows { get; private set; }
        /// <summary>
        /// Cells is internal here and there is no column selection, while the suite's Selected
        /// exposes Rows, Cells and Columns publicly.
        /// </summary>
        internal SelectedCellsCollection Cells { get; private set; }
    }

    /// <summary>Builds bands and columns from a bound list, reads lists of child rows and turns values into text.</summary>
    internal static class GridBinding
    {
        /// <summary>
        /// Nested bands stop at this fixed depth, whereas the suite takes the band depth from the
        /// layout's MaxBandDepth setting.
        /// </summary>
        private const int MaxBandDepth = 8;

        internal static IList AsList(object value)
        {
            if (value == null || value == DBNull.Value) return null;
            IListSource source = value as IListSource;
            if (source != null) return source.GetList();
            return value as IList;
        }

        /// <summary>True for a property whose values are lists of child rows.</summary>
        internal static bool IsChildList(PropertyDescriptor pd)
        {
            Type t = pd.PropertyType;
            if (t == typeof(string) || t == typeof(byte[])) return false;
            return typeof(IList).IsAssignableFrom(t) || typeof(IListSource).IsAssignableFrom(t);
        }

        /// <summary>Creates the bands of <paramref name="list"/>, reusing the designer's bands and columns by key or position.</summary>
        internal static void BuildBands(UltraGridLayout layout, IList list, string listName)
        {
            foreach (UltraGridBand designed in layout.BandsSerializer.Bands)
            {
                designed.CaptureDesign();
            }
            foreach (UltraGridBand band in layout.Bands) band.Columns.Clear();
            layout.Bands.Clear();
            if (list == null)
            {
                foreach (UltraGridBand designed in layout.BandsSerializer.Bands)
                {
                    layout.Bands.Add(designed);
                }
                foreach (UltraGridBand designed in layout.BandsSerializer.Bands)
                {
                    designed.ParentBand = designed.ParentIndex >= 0 && designed.ParentIndex < layout.Bands.Count ? layout.Bands[designed.ParentIndex] : null;
                    foreach (UltraGridColumn column in designed.DesignedColumns) designed.Columns.Add(column);
                }
                return;
            }
            AddBand(layout, list, new PropertyDescriptor[0], listName, null, null);
        }

        private static void AddBand(UltraGridLayout layout, IList list, PropertyDescriptor[] accessors, string key, UltraGridBand parent, UltraGridColumn parentColumn)
        {
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list, accessors.Length == 0 ? null : accessors);
            int index = layout.Bands.Count;
            UltraGridBand designed = FindDesigned(layout, key, index);
            UltraGridBand band = designed ?? new UltraGridBand(key, parent == null ? -1 : parent.Index);
            if (string.IsNullOrEmpty(band.Key)) band.Key = key;
            band.ParentBand = parent;
            band.ParentColumn = parentColumn;
            layout.Bands.Add(band);
            List<KeyValuePair<PropertyDescriptor, UltraGridColumn>> children = new List<KeyValuePair<PropertyDescriptor, UltraGridColumn>>();
            foreach (PropertyDescriptor pd in properties)
            {
                UltraGridColumn column = designed == null ? null : designed.FindDesignedColumn(pd.Name);
                if (column == null) column = new UltraGridColumn(pd.Name);
                column.PropertyDescriptor = pd;
                column.IsChaptered = IsChildList(pd);
                band.Columns.Add(column);
                if (column.IsChaptered) children.Add(new KeyValuePair<PropertyDescriptor, UltraGridColumn>(pd, column));
            }
            if (designed != null)
            {
                // Unbound columns that the designer added stay, holding their own values.
                foreach (UltraGridColumn column in designed.DesignedColumns)
                {
                    if (column.PropertyDescriptor == null && !band.Columns.Exists(column.Key)) band.Columns.Add(column);
                }
            }
            if (accessors.Length >= MaxBandDepth) return;
            foreach (KeyValuePair<PropertyDescriptor, UltraGridColumn> child in children)
            {
                PropertyDescriptor[] childAccessors = new PropertyDescriptor[accessors.Length + 1];
                accessors.CopyTo(childAccessors, 0);
                childAccessors[accessors.Length] = child.Key;
                AddBand(layout, list, childAccessors, child.Key.Name, band, child.Value);
            }
        }

        private static UltraGridBand FindDesigned(UltraGridLayout layout, string key, int index)
        {
            foreach (UltraGridBand b in layout.BandsSerializer.Bands)
            {
                if (string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase)) return b;
            }
            List<UltraGridBand> designed = layout.BandsSerializer.Bands;
            return index < designed.Count ? designed[index] : null;
        }

        internal static object ConvertForProperty(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return type.IsValueType && System.Nullable.GetUnderlyingType(type) == null && type != typeof(object) ? (object)DBNull.Value : null;
            }
            if (type.IsInstanceOfType(value) || type == typeof(object)) return value;
            Type target = System.Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum) return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target)) return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter != null && converter.CanConvertFrom(value.GetType())) return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            }
            catch (Exception)
            {
                // Left as given; the property setter decides.
            }
            return value;
        }

        internal static bool TryGetDouble(object value, out double d)
        {
            d = 0;
            if (value == null || value == DBNull.Value || value is string || value is bool) return false;
            if (value is IConvertible)
            {
                try
                {
                    d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Value types such as lengths convert through an explicit double operator.
            System.Reflection.MethodInfo op = value.GetType().GetMethod("op_Explicit", new[] { value.GetType() });
            if (op != null && op.ReturnType == typeof(double))
            {
                d = (double)op.Invoke(null, new[] { value });
                return true;
            }
            return false;
        }

        /// <summary>The text of <paramref name="value"/> in <paramref name="cell"/>.</summary>
        internal static string FormatCell(UltraGridCell cell, object value)
        {
            ValueList valueList = cell.ValueList;
            if (valueList != null)
            {
                ValueListItem item = valueList.Find(value);
                if (item != null) return item.DisplayText;
            }
            object converted;
            if (EditorDataFilterConvertArgs.Apply(cell.Column.DataFilter, ConversionDirection.EditorToDisplay, value, typeof(string), cell, out converted))
            {
                return converted == null ? string.Empty : converted.ToString();
            }
            if (value == null || value == DBNull.Value) return string.Empty;
            if (value is Color) return ((Color)value).Name;
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The value that the text typed into <paramref name="cell"/> stands for.</summary>
        internal static object ParseCell(UltraGridCell cell, object edited)
        {
            string text = edited as string;
            if (text == null) return edited;
            ValueList valueList = cell.ValueList;
            if (valueList != null)
            {
                foreach (ValueListItem item in valueList.ValueListItems)
                {
                    if (item.DisplayText == text) return item.DataValue;
                }
            }
            object converted;
            if (EditorDataFilterConvertArgs.Apply(cell.Column.DataFilter, ConversionDirection.DisplayToEditor, text, cell.Column.DataType, cell, out converted))
            {
                return converted;
            }
            if (text.Length == 0 && cell.Column.Nullable != Nullable.EmptyString) return DBNull.Value;
            return ConvertForProperty(text, cell.Column.DataType);
        }
    }

    /// <summary>The grid and the grid combo: a control that shows the rows of a bound list in bands and columns.</summary>
    public abstract class UltraGridBase : Control, ISupportInitialize
    {
        private readonly UltraGridLayout mLayout;
        private readonly Selected mSelected;
        private object mDataSource;
        private string mDataMember = string.Empty;
        private RowsCollection mRows;
        private UltraGridRow mActiveRow;
        private UltraGridCell mActiveCell;
        private int mInit;
        private int mUpdateCount;
        private bool mLayoutPending;

        protected UltraGridBase()
        {
            mLayout = new UltraGridLayout(this);
            mSelected = new Selected(this);
            mRows = new RowsCollection(this, null, null, null);
        }

        public UltraGridLayout DisplayLayout { get { return mLayout; } }

        public Selected Selected { get { return mSelected; } }

        /// <summary>The rows of the first band.</summary>
        public RowsCollection Rows { get { return mRows; } }

        [DefaultValue(null)]
        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                Rebind();
            }
        }

        [DefaultValue("")]
        public string DataMember
        {
            get { return mDataMember; }
            set
            {
                mDataMember = value ?? string.Empty;
                if (mDataSource != null) Rebind();
            }
        }

        public virtual UltraGridRow ActiveRow
        {
            get { return mActiveRow; }
            set
            {
                if (mActiveRow == value) return;
                mActiveRow = value;
                if (mActiveCell != null && mActiveCell.Row != value) mActiveCell = null;
                OnActiveRowChanged();
            }
        }

        internal UltraGridCell ActiveCell
        {
            get { return mActiveCell; }
            set
            {
                if (mActiveCell == value) return;
                mActiveCell = value;
                if (value != null && mActiveRow != value.Row)
                {
                    mActiveRow = value.Row;
                    OnActiveRowChanged();
                }
                OnDisplayChanged();
            }
        }

        /// <summary>Lets a filter take over drawing parts of the grid (for one, its focus rectangle).</summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        public event InitializeLayoutEventHandler InitializeLayout;
        public event InitializeRowEventHandler InitializeRow;

        /// <summary>Stops the display from following changes until EndUpdate.</summary>
        public void BeginUpdate() { mUpdateCount++; }

        public void EndUpdate()
        {
            if (mUpdateCount > 0) mUpdateCount--;
            if (mUpdateCount == 0) OnLayoutChanged();
        }

        /// <summary>Writes any pending edit to the bound list.</summary>
        public virtual void UpdateData()
        {
            EndEdit();
        }

        void ISupportInitialize.BeginInit() { mInit++; }

        void ISupportInitialize.EndInit()
        {
            if (mInit > 0) mInit--;
            if (mInit == 0 && (mDataSource != null || DisplayLayout.Bands.Count == 0)) Rebind();
        }

        /// <summary>Builds the bands and rows of the data source again and raises InitializeLayout.</summary>
        private void Rebind()
        {
            if (mInit > 0) return;
            mRows.Detach();
            mSelected.Rows.SetSilently(new UltraGridRow[0]);
            mSelected.Cells.SetSilently(new UltraGridCell[0]);
            mActiveRow = null;
            mActiveCell = null;
            IList list = null;
            string listName = "Band 0";
            if (mDataSource != null)
            {
                list = ListBindingHelper.GetList(mDataSource, mDataMember) as IList;
                if (list == null && mDataSource is IEnumerable && !(mDataSource is string))
                {
                    list = new ArrayList();
                    foreach (object o in (IEnumerable)mDataSource) list.Add(o);
                }
                // The first band is named after the data member, or after the list itself (a table or a data source band).
                string name = !string.IsNullOrEmpty(mDataMember) ? mDataMember : list is ITypedList ? ((ITypedList)list).GetListName(null) : null;
                if (!string.IsNullOrEmpty(name)) listName = name;
            }
            GridBinding.BuildBands(mLayout, list, listName);
            mRows = new RowsCollection(this, mLayout.Bands.Count > 0 ? mLayout.Bands[0] : null, null, list);
            // The layout is initialized once a list is bound; an unbound grid has no bands to lay out.
            if (list != null) OnInitializeLayout(new InitializeLayoutEventArgs(mLayout));
            mRows.Sync();
            OnBound();
            OnLayoutChanged();
        }

        protected virtual void OnInitializeLayout(InitializeLayoutEventArgs e)
        {
            InitializeLayout?.Invoke(this, e);
        }

        protected virtual void OnInitializeRow(InitializeRowEventArgs e)
        {
            InitializeRow?.Invoke(this, e);
        }

        internal void RaiseInitializeRow(UltraGridRow row, bool reInitialize)
        {
            OnInitializeRow(new InitializeRowEventArgs(row, reInitialize));
        }

        /// <summary>The element of the whole control, for finding what lies under a point.</summary>
        internal virtual UIElement CreateUIElement()
        {
            return new UIElement(null, ClientRectangle, this);
        }

        /// <summary>Called after every rebinding, once rows exist.</summary>
        internal virtual void OnBound() { }

        internal virtual bool RaiseBeforeCellUpdate(UltraGridCell cell, object newValue) { return true; }

        internal virtual void RaiseAfterCellUpdate(UltraGridCell cell) { }

        internal virtual void OnSelectionChanged(Type type) { }

        internal virtual void OnActiveRowChanged() { OnDisplayChanged(); }

        internal virtual void EndEdit() { }

        internal void ResortBand(UltraGridBand band)
        {
            foreach (UltraGridRow row in mRows.GetRowEnumerator(GridRowType.DataRow, null, null))
            {
                // Sorting reorders each rows collection of the band in place.
                if (row.Band == band && row.Index == 0) row.ParentCollection.SortRows();
            }
            OnLayoutChanged();
        }

        /// <summary>The bands, columns or rows changed: the display is built again (at once or after EndUpdate).</summary>
        internal void OnLayoutChanged()
        {
            if (mUpdateCount > 0 || mInit > 0) return;
            if (mLayoutPending) return;
            if (IsHandleCreated && !IsDisposed)
            {
                mLayoutPending = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    mLayoutPending = false;
                    if (!IsDisposed) RefreshDisplay();
                });
            }
        }

        /// <summary>Only values or appearances changed.</summary>
        internal void OnDisplayChanged()
        {
            if (mUpdateCount > 0 || mInit > 0) return;
            Invalidate(true);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshDisplay();
        }

        /// <summary>Shows the current bands and rows.</summary>
        internal virtual void RefreshDisplay() { }

        /// <summary>The visible rows in display order: parents before their expanded children.</summary>
        internal List<UltraGridRow> VisibleRows()
        {
            List<UltraGridRow> result = new List<UltraGridRow>();
            AddVisible(result, mRows);
            return result;
        }

        private void AddVisible(List<UltraGridRow> result, RowsCollection rows)
        {
            foreach (UltraGridRow row in rows)
            {
                if (row.Hidden || row.IsFilteredOut || row.Band.Hidden) continue;
                result.Add(row);
                if (row.Expanded && mLayout.ViewStyle != ViewStyle.SingleBand)
                {
                    foreach (UltraGridChildBand child in row.ChildBands)
                    {
                        if (!child.Band.Hidden) AddVisible(result, child.Rows);
                    }
                }
            }
        }

        /// <summary>The merged appearance of <paramref name="cell"/>, from layout to cell.</summary>
        internal Appearance ResolveCellAppearance(UltraGridCell cell, bool alternate)
        {
            UltraGridRow row = cell.Row;
            UltraGridBand band = row.Band;
            List<Appearance> layers = new List<Appearance>();
            layers.Add(mLayout.Appearance);
            layers.Add(mLayout.Override.PeekRowAppearance);
            layers.Add(band.Override.PeekRowAppearance);
            if (alternate)
            {
                layers.Add(mLayout.Override.PeekRowAlternateAppearance);
                layers.Add(band.Override.PeekRowAlternateAppearance);
            }
            layers.Add(mLayout.Override.PeekCellAppearance);
            layers.Add(band.Override.PeekCellAppearance);
            layers.Add(cell.Column.PeekCellAppearance);
            layers.Add(row.PeekCellAppearance);
            layers.Add(cell.PeekAppearance);
            if (row == mActiveRow)
            {
                layers.Add(mLayout.Override.PeekActiveRowAppearance);
                layers.Add(band.Override.PeekActiveRowAppearance);
            }
            if (cell == mActiveCell)
            {
                layers.Add(mLayout.Override.PeekActiveCellAppearance);
                layers.Add(band.Override.PeekActiveCellAppearance);
            }
            return Appearance.Merge(layers.ToArray());
        }

        internal Appearance ResolveHeaderAppearance(ColumnHeader header)
        {
            return Appearance.Merge(mLayout.Override.PeekHeaderAppearance, header.Band.Override.PeekHeaderAppearance, header.PeekAppearance);
        }
    }
}
