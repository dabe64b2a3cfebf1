// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinDataSource): an in-memory,
// hierarchical data source. Bands describe columns and child bands; rows hold values. The rows collections are
// bindable lists (IBindingList + ITypedList), so grids and other list controls can show them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinDataSource
{
    /// <summary>
    /// This stub raises none of the suite's data source events, such as CellDataRequested or
    /// RowAdded, so cell values come only from what was stored in the rows.
    /// </summary>
    public class UltraDataSource : Component, IListSource, ISupportInitialize
    {
        private readonly UltraDataBand mBand;
        private readonly UltraDataRowsCollection mRows;

        public UltraDataSource()
        {
            mBand = new UltraDataBand("Band 0");
            mRows = new UltraDataRowsCollection(mBand, null);
            AllowAdd = true;
            AllowDelete = true;
        }

        public UltraDataSource(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        /// <summary>The root band.</summary>
        public UltraDataBand Band { get { return mBand; } }

        /// <summary>The rows of the root band.</summary>
        public UltraDataRowsCollection Rows { get { return mRows; } }

        /// <summary>
        /// AllowAdd and AllowDelete are only stored: the rows collections answer AllowNew and
        /// AllowRemove with true whatever these hold, whereas the suite's data source honours them.
        /// </summary>
        public bool AllowAdd { get; set; }

        public bool AllowDelete { get; set; }

        bool IListSource.ContainsListCollection { get { return false; } }

        IList IListSource.GetList() { return mRows; }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class UltraDataColumn
    {
        private Type mDataType = typeof(string);

        public UltraDataColumn(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public Type DataType
        {
            get { return mDataType; }
            set { mDataType = value ?? typeof(string); }
        }

        public DefaultableBoolean ReadOnly { get; set; }

        public object Tag { get; set; }

        internal UltraDataBand Band { get; set; }

        public override string ToString() { return Key; }
    }

    /// <summary>
    /// The columns and bands collections here only grow, having no Remove, Insert or Clear as the
    /// suite's collections do.
    /// </summary>
    public class UltraDataColumnsCollection : IEnumerable
    {
        private readonly List<UltraDataColumn> mColumns = new List<UltraDataColumn>();
        private readonly UltraDataBand mBand;

        internal UltraDataColumnsCollection(UltraDataBand band)
        {
            mBand = band;
        }

        public int Count { get { return mColumns.Count; } }

        public UltraDataColumn this[int index] { get { return mColumns[index]; } }

        internal UltraDataColumn this[string key]
        {
            get
            {
                foreach (UltraDataColumn c in mColumns)
                {
                    if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c;
                }
                throw new ArgumentException("No column with key " + key);
            }
        }

        public UltraDataColumn Add(string key, Type dataType)
        {
            UltraDataColumn column = new UltraDataColumn(key);
            column.DataType = dataType;
            Add(column);
            return column;
        }

        internal void Add(UltraDataColumn column)
        {
            column.Band = mBand;
            mColumns.Add(column);
            mBand.OnStructureChanged();
        }

        public void AddRange(object[] columns)
        {
            foreach (object o in columns)
            {
                UltraDataColumn column = o as UltraDataColumn;
                if (column != null) Add(column);
            }
        }

        public IEnumerator GetEnumerator() { return mColumns.GetEnumerator(); }
    }

    public class UltraDataBandsCollection : IEnumerable
    {
        private readonly List<UltraDataBand> mBands = new List<UltraDataBand>();
        private readonly UltraDataBand mParent;

        internal UltraDataBandsCollection(UltraDataBand parent)
        {
            mParent = parent;
        }

        public int Count { get { return mBands.Count; } }

        internal UltraDataBand this[int index] { get { return mBands[index]; } }

        internal UltraDataBand this[string key]
        {
            get
            {
                foreach (UltraDataBand b in mBands)
                {
                    if (string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase)) return b;
                }
                throw new ArgumentException("No band with key " + key);
            }
        }

        public UltraDataBand Add(string key)
        {
            UltraDataBand band = new UltraDataBand(key);
            Add(band);
            return band;
        }

        internal void Add(UltraDataBand band)
        {
            band.ParentBand = mParent;
            mBands.Add(band);
            mParent.OnStructureChanged();
        }

        public void AddRange(object[] bands)
        {
            foreach (object o in bands)
            {
                UltraDataBand band = o as UltraDataBand;
                if (band != null) Add(band);
            }
        }

        public IEnumerator GetEnumerator() { return mBands.GetEnumerator(); }
    }

    public class UltraDataBand
    {
        private readonly UltraDataColumnsCollection mColumns;
        private readonly UltraDataBandsCollection mChildBands;
        private PropertyDescriptorCollection mProperties;

        public UltraDataBand(string key)
        {
            Key = key;
            mColumns = new UltraDataColumnsCollection(this);
            mChildBands = new UltraDataBandsCollection(this);
        }

        public string Key { get; set; }

        public UltraDataColumnsCollection Columns { get { return mColumns; } }

        public UltraDataBandsCollection ChildBands { get { return mChildBands; } }

        internal UltraDataBand ParentBand { get; set; }

        public DefaultableBoolean ReadOnly { get; set; }

        /// <summary>
        /// The band's AllowAdd and AllowDelete are likewise never read in this stub; of the band
        /// settings only ReadOnly takes effect, through IsReadOnly.
        /// </summary>
        public DefaultableBoolean AllowAdd { get; set; }

        public DefaultableBoolean AllowDelete { get; set; }

        public override string ToString() { return Key; }

        internal void OnStructureChanged()
        {
            mProperties = null;
        }

        /// <summary>One property per column, then one per child band (whose value is the row's child rows).</summary>
        internal PropertyDescriptorCollection GetProperties()
        {
            if (mProperties == null)
            {
                List<PropertyDescriptor> list = new List<PropertyDescriptor>();
                foreach (UltraDataColumn column in mColumns)
                {
                    list.Add(new ColumnPropertyDescriptor(column));
                }
                foreach (UltraDataBand child in mChildBands)
                {
                    list.Add(new ChildBandPropertyDescriptor(child));
                }
                mProperties = new PropertyDescriptorCollection(list.ToArray());
            }
            return mProperties;
        }

        internal bool IsReadOnly(UltraDataColumn column)
        {
            for (UltraDataBand b = this; b != null; b = b.ParentBand)
            {
                if (b.ReadOnly == DefaultableBoolean.True) return true;
            }
            return column.ReadOnly == DefaultableBoolean.True;
        }

        private sealed class ColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly UltraDataColumn mColumn;

            public ColumnPropertyDescriptor(UltraDataColumn column) : base(column.Key, null)
            {
                mColumn = column;
            }

            public override Type ComponentType { get { return typeof(UltraDataRow); } }
            public override bool IsReadOnly { get { return mColumn.Band != null && mColumn.Band.IsReadOnly(mColumn); } }
            public override Type PropertyType { get { return mColumn.DataType; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override object GetValue(object component) { return ((UltraDataRow)component).GetCellValue(mColumn); }
            public override void SetValue(object component, object value) { ((UltraDataRow)component).SetCellValue(mColumn, value); }
        }

        private sealed class ChildBandPropertyDescriptor : PropertyDescriptor
        {
            private readonly UltraDataBand mBand;

            public ChildBandPropertyDescriptor(UltraDataBand band) : base(band.Key, null)
            {
                mBand = band;
            }

            internal UltraDataBand Band { get { return mBand; } }

            public override Type ComponentType { get { return typeof(UltraDataRow); } }
            public override bool IsReadOnly { get { return true; } }
            public override Type PropertyType { get { return typeof(UltraDataRowsCollection); } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override object GetValue(object component) { return ((UltraDataRow)component).GetChildRows(mBand); }
            public override void SetValue(object component, object value) { }
        }

        /// <summary>The band that a chain of child band properties leads to from this band.</summary>
        internal UltraDataBand Follow(PropertyDescriptor[] listAccessors)
        {
            UltraDataBand band = this;
            if (listAccessors != null)
            {
                foreach (PropertyDescriptor pd in listAccessors)
                {
                    ChildBandPropertyDescriptor child = pd as ChildBandPropertyDescriptor;
                    if (child == null) break;
                    band = child.Band;
                }
            }
            return band;
        }
    }

    public class UltraDataRow
    {
        private readonly Dictionary<UltraDataColumn, object> mValues = new Dictionary<UltraDataColumn, object>();
        private Dictionary<UltraDataBand, UltraDataRowsCollection> mChildRows;

        internal UltraDataRow(UltraDataRowsCollection parentCollection)
        {
            ParentCollection = parentCollection;
        }

        public UltraDataBand Band { get { return ParentCollection.Band; } }

        internal UltraDataRowsCollection ParentCollection { get; private set; }

        public object Tag { get; set; }

        public object this[string columnKey]
        {
            get { return GetCellValue(columnKey); }
            set { SetCellValue(columnKey, value); }
        }

        public object this[int columnIndex]
        {
            get { return GetCellValue(columnIndex); }
            set { SetCellValue(columnIndex, value); }
        }

        internal object GetCellValue(UltraDataColumn column)
        {
            object value;
            if (mValues.TryGetValue(column, out value)) return value;
            return DBNull.Value;
        }

        public object GetCellValue(string columnKey) { return GetCellValue(Band.Columns[columnKey]); }

        public object GetCellValue(int columnIndex) { return GetCellValue(Band.Columns[columnIndex]); }

        internal void SetCellValue(UltraDataColumn column, object value)
        {
            if (value == null) value = DBNull.Value;
            if (value != DBNull.Value && column.DataType != null && !column.DataType.IsInstanceOfType(value))
            {
                try
                {
                    Type target = Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;
                    if (target.IsEnum && value is string) value = Enum.Parse(target, (string)value);
                    else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target)) value = Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    // The value is kept as given when it can't be converted, as object columns do.
                }
            }
            mValues[column] = value;
            ParentCollection.OnRowChanged(this);
        }

        internal void SetCellValueSilently(UltraDataColumn column, object value)
        {
            mValues[column] = value ?? DBNull.Value;
        }

        public void SetCellValue(string columnKey, object value) { SetCellValue(Band.Columns[columnKey], value); }

        internal void SetCellValue(int columnIndex, object value) { SetCellValue(Band.Columns[columnIndex], value); }

        internal UltraDataRowsCollection GetChildRows(UltraDataBand childBand)
        {
            if (mChildRows == null) mChildRows = new Dictionary<UltraDataBand, UltraDataRowsCollection>();
            UltraDataRowsCollection rows;
            if (!mChildRows.TryGetValue(childBand, out rows))
            {
                rows = new UltraDataRowsCollection(childBand, this);
                mChildRows.Add(childBand, rows);
            }
            return rows;
        }

        public UltraDataRowsCollection GetChildRows(string childBandKey) { return GetChildRows(Band.ChildBands[childBandKey]); }

        public UltraDataRowsCollection GetChildRows(int childBandIndex) { return GetChildRows(Band.ChildBands[childBandIndex]); }
    }

    /// <summary>The rows of one band under one parent row (or the root rows).</summary>
    public class UltraDataRowsCollection : IBindingList, ITypedList
    {
        /// <summary>
        /// Unlike the suite's rows collection, this one has no public Insert, Remove, Clear or
        /// SetCount: rows are added only at the end and taken out only through the IList members.
        /// </summary>
        private readonly List<UltraDataRow> mRows = new List<UltraDataRow>();

        internal UltraDataRowsCollection(UltraDataBand band, UltraDataRow parentRow)
        {
            Band = band;
            ParentRow = parentRow;
        }

        internal UltraDataBand Band { get; private set; }

        internal UltraDataRow ParentRow { get; private set; }

        public event ListChangedEventHandler ListChanged;

        public int Count { get { return mRows.Count; } }

        public UltraDataRow this[int index] { get { return mRows[index]; } }

        object IList.this[int index]
        {
            get { return mRows[index]; }
            set { throw new NotSupportedException(); }
        }

        public UltraDataRow Add()
        {
            return Insert(mRows.Count, null);
        }

        public UltraDataRow Add(object[] cellValues)
        {
            return Insert(mRows.Count, cellValues);
        }

        private UltraDataRow Insert(int index, object[] cellValues)
        {
            UltraDataRow row = new UltraDataRow(this);
            if (cellValues != null)
            {
                for (int i = 0; i < cellValues.Length && i < Band.Columns.Count; i++)
                {
                    row.SetCellValueSilently(Band.Columns[i], cellValues[i]);
                }
            }
            mRows.Insert(index, row);
            Raise(ListChangedType.ItemAdded, index);
            return row;
        }

        internal int IndexOf(UltraDataRow row) { return mRows.IndexOf(row); }

        public IEnumerator GetEnumerator() { return mRows.GetEnumerator(); }

        internal void OnRowChanged(UltraDataRow row)
        {
            int index = mRows.IndexOf(row);
            if (index >= 0) Raise(ListChangedType.ItemChanged, index);
        }

        private void Raise(ListChangedType type, int index)
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(type, index));
        }

        // ---- ITypedList ----

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return Band.Follow(listAccessors).GetProperties();
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return Band.Follow(listAccessors).Key;
        }

        // ---- IList / IBindingList plumbing ----

        bool IList.IsReadOnly { get { return false; } }
        bool IList.IsFixedSize { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
        bool ICollection.IsSynchronized { get { return false; } }
        int IList.Add(object value) { throw new NotSupportedException(); }
        bool IList.Contains(object value) { return mRows.Contains(value as UltraDataRow); }
        int IList.IndexOf(object value) { return mRows.IndexOf(value as UltraDataRow); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value)
        {
            int index = mRows.IndexOf(value as UltraDataRow);
            if (index < 0) return;
            mRows.RemoveAt(index);
            Raise(ListChangedType.ItemDeleted, index);
        }
        void IList.RemoveAt(int index)
        {
            mRows.RemoveAt(index);
            Raise(ListChangedType.ItemDeleted, index);
        }
        void IList.Clear()
        {
            mRows.Clear();
            Raise(ListChangedType.Reset, -1);
        }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)mRows).CopyTo(array, index); }
        bool IBindingList.AllowNew { get { return true; } }
        bool IBindingList.AllowEdit { get { return true; } }
        bool IBindingList.AllowRemove { get { return true; } }
        bool IBindingList.SupportsChangeNotification { get { return true; } }
        bool IBindingList.SupportsSearching { get { return false; } }
        bool IBindingList.SupportsSorting { get { return false; } }
        bool IBindingList.IsSorted { get { return false; } }
        PropertyDescriptor IBindingList.SortProperty { get { return null; } }
        ListSortDirection IBindingList.SortDirection { get { return ListSortDirection.Ascending; } }
        object IBindingList.AddNew() { return Add(); }
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) { throw new NotSupportedException(); }
        int IBindingList.Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveSort() { }
    }
}
