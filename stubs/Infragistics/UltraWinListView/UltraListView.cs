// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinListView): a list view of
// items with sub item columns, shown by a plain ListView in details view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinListView
{
    public enum UltraListViewStyle { Default, Details }

    public enum SelectionType { Default, Single }

    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        internal ItemSelectionChangedEventArgs() { }
    }

    public class UltraListViewItemSettings
    {
        public SelectionType SelectionType { get; set; }

        /// <summary>False keeps the user from renaming items; the stand-in list never edits them.</summary>
        public DefaultableBoolean AllowEdit { get; set; }
    }

    public class UltraListViewTilesSettings
    {
        public bool SubItemsVisibleByDefault { get; set; }
    }

    public class UltraListViewSubItemColumn
    {
        private Appearance mSubItemAppearance;

        public UltraListViewSubItemColumn(string key) { Key = key; }

        public string Key { get; set; }
        public string Text { get; set; }
        public Type DataType { get; set; }
        public string Format { get; set; }
        public Appearance SubItemAppearance { get { return mSubItemAppearance ?? (mSubItemAppearance = new Appearance()); } set { mSubItemAppearance = value; } }
    }

    public class UltraListViewSubItemColumnsCollection : IEnumerable<UltraListViewSubItemColumn>
    {
        private readonly List<UltraListViewSubItemColumn> mColumns = new List<UltraListViewSubItemColumn>();
        private readonly UltraListView mView;

        internal UltraListViewSubItemColumnsCollection(UltraListView view) { mView = view; }

        public int Count { get { return mColumns.Count; } }
        internal UltraListViewSubItemColumn this[int index] { get { return mColumns[index]; } }
        public UltraListViewSubItemColumn this[string key]
        {
            get
            {
                foreach (UltraListViewSubItemColumn c in mColumns) if (c.Key == key) return c;
                throw new ArgumentException("No column with key " + key);
            }
        }

        public void AddRange(UltraListViewSubItemColumn[] columns)
        {
            mColumns.AddRange(columns);
            mView.RefreshView();
        }

        public IEnumerator<UltraListViewSubItemColumn> GetEnumerator() { return mColumns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mColumns.GetEnumerator(); }
    }

    public class UltraListViewSubItem
    {
        public UltraListViewSubItem() { }

        public object Value { get; set; }
    }

    public class UltraListViewItem
    {
        private readonly UltraListViewSubItem[] mSubItems;
        private Appearance mAppearance;

        public UltraListViewItem(object value, UltraListViewSubItem[] subItems)
        {
            Value = value;
            mSubItems = subItems ?? new UltraListViewSubItem[0];
        }

        public object Value { get; set; }
        public object Tag { get; set; }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }

        internal UltraListViewSubItem[] SubItems { get { return mSubItems; } }

        internal string Text { get { return Value == null ? string.Empty : Value.ToString(); } }

        internal Image PeekImage { get { return mAppearance == null ? null : mAppearance.ImageValue; } }
    }

    public class UltraListViewItemsCollection : IEnumerable<UltraListViewItem>
    {
        private readonly List<UltraListViewItem> mItems = new List<UltraListViewItem>();
        private readonly UltraListView mView;

        internal UltraListViewItemsCollection(UltraListView view) { mView = view; }

        public void AddRange(UltraListViewItem[] items)
        {
            foreach (UltraListViewItem item in items)
            {
                if (item != null) mItems.Add(item);
            }
            mView.RefreshView();
        }

        public void Clear()
        {
            mItems.Clear();
            mView.RefreshView();
        }

        public IEnumerator<UltraListViewItem> GetEnumerator() { return new List<UltraListViewItem>(mItems).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraListViewSelectedItemsCollection : IEnumerable<UltraListViewItem>
    {
        private readonly List<UltraListViewItem> mItems = new List<UltraListViewItem>();

        internal UltraListViewSelectedItemsCollection() { }

        public int Count { get { return mItems.Count; } }
        public UltraListViewItem this[int index] { get { return mItems[index]; } }

        internal void Set(IEnumerable<UltraListViewItem> items)
        {
            mItems.Clear();
            mItems.AddRange(items);
        }

        public IEnumerator<UltraListViewItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    /// <summary>The element of one item (for draw filters).</summary>
    public class UltraListViewItemUIElement : UIElement
    {
        internal UltraListViewItemUIElement(UIElement parent, Rectangle rect, UltraListViewItem item) : base(parent, rect, item) { }

        public UltraListViewItem Item { get { return (UltraListViewItem)Context; } }
    }

    /// <summary>The image area of an item in an icon view (for draw filters).</summary>
    public class UltraListViewIconicImageAreaUIElement : UIElement
    {
        internal UltraListViewIconicImageAreaUIElement(UIElement parent, Rectangle rect) : base(parent, rect, null) { }
    }

    public class UltraListView : UltraControlBase
    {
        private readonly ListView mList = new ListView();
        private readonly UltraListViewItemsCollection mItems;
        private readonly UltraListViewSubItemColumnsCollection mSubItemColumns;
        private readonly UltraListViewSelectedItemsCollection mSelectedItems = new UltraListViewSelectedItemsCollection();
        private readonly UltraListViewItemSettings mItemSettings = new UltraListViewItemSettings();
        private readonly UltraListViewTilesSettings mViewSettingsTiles = new UltraListViewTilesSettings();
        private readonly UltraListViewSubItemColumn mMainColumn = new UltraListViewSubItemColumn("Main");
        private UltraListViewStyle mView;

        public UltraListView()
        {
            mItems = new UltraListViewItemsCollection(this);
            mSubItemColumns = new UltraListViewSubItemColumnsCollection(this);
            mList.Dock = DockStyle.Fill;
            mList.FullRowSelect = true;
            mList.HideSelection = false;
            // The inner list is always in details view, whatever View holds; the library draws
            // icons, lists, tiles and other styles as View says.
            mList.View = System.Windows.Forms.View.Details;
            mList.SelectedIndexChanged += OnListSelectionChanged;
            mList.DoubleClick += (s, e) => OnDoubleClick(e);
            mList.MouseUp += (s, e) => OnMouseUp(e);
            mList.KeyDown += (s, e) => OnKeyDown(e);
            Controls.Add(mList);
        }

        protected override Size DefaultSize { get { return new Size(121, 97); } }

        public UltraListViewItemsCollection Items { get { return mItems; } }

        public UltraListViewSubItemColumnsCollection SubItemColumns { get { return mSubItemColumns; } }

        public UltraListViewSubItemColumn MainColumn { get { return mMainColumn; } }

        public UltraListViewSelectedItemsCollection SelectedItems { get { return mSelectedItems; } }

        public UltraListViewItemSettings ItemSettings { get { return mItemSettings; } }

        public UltraListViewTilesSettings ViewSettingsTiles { get { return mViewSettingsTiles; } }

        /// <summary>
        /// Only stored and never applied. The inner ListView keeps the standard scroll bars, while
        /// the library draws its scroll bars with this look.
        /// </summary>
        public Infragistics.Win.UltraWinScrollBar.ScrollBarLook ScrollBarLook { get { return mScrollBarLook ?? (mScrollBarLook = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook()); } set { mScrollBarLook = value; } }

        private Infragistics.Win.UltraWinScrollBar.ScrollBarLook mScrollBarLook;

        public UltraListViewStyle View
        {
            get { return mView; }
            set { mView = value; RefreshView(); }
        }

        public event ItemSelectionChangedEventHandler ItemSelectionChanged;

        internal void RefreshView()
        {
            mList.MultiSelect = mItemSettings.SelectionType != SelectionType.Single;
            mList.BeginUpdate();
            mList.Columns.Clear();
            mList.Columns.Add(string.IsNullOrEmpty(mMainColumn.Text) ? string.Empty : mMainColumn.Text, 200);
            foreach (UltraListViewSubItemColumn c in mSubItemColumns)
            {
                ColumnHeader header = mList.Columns.Add(string.IsNullOrEmpty(c.Text) ? c.Key : c.Text, 100);
                // Of a column's SubItemAppearance only TextHAlign is read, and it aligns both the
                // header and the cells of that column. Colors, fonts and other settings there have
                // no effect, unlike in the library.
                header.TextAlign = c.SubItemAppearance.TextHAlign == HAlign.Right ? HorizontalAlignment.Right
                    : c.SubItemAppearance.TextHAlign == HAlign.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            }
            mList.Items.Clear();
            if (mList.SmallImageList != null) mList.SmallImageList.Images.Clear();
            foreach (UltraListViewItem item in mItems)
            {
                ListViewItem lvi = new ListViewItem(item.Text);
                lvi.Tag = item;
                // Of the item's Appearance only the image is used, and it goes into a small image
                // list that each rebuild fills again. Colors and fonts set there are ignored,
                // unlike in the library.
                Image image = item.PeekImage;
                if (image != null)
                {
                    if (mList.SmallImageList == null) mList.SmallImageList = new ImageList();
                    mList.SmallImageList.Images.Add(image);
                    lvi.ImageIndex = mList.SmallImageList.Images.Count - 1;
                }
                for (int i = 0; i < mSubItemColumns.Count; i++)
                {
                    object v = i < item.SubItems.Length && item.SubItems[i] != null ? item.SubItems[i].Value : null;
                    lvi.SubItems.Add(Format(v, mSubItemColumns[i].Format));
                }
                mList.Items.Add(lvi);
            }
            mList.EndUpdate();
            // Every change to items, columns or View rebuilds the whole list. The rebuild drops
            // the current selection, so ItemSelectionChanged fires with an empty SelectedItems
            // even when items are only added; the library keeps selected items in that case.
            OnListSelectionChanged(this, EventArgs.Empty);
        }

        private static string Format(object value, string format)
        {
            if (value == null) return string.Empty;
            IFormattable f = value as IFormattable;
            if (f != null && !string.IsNullOrEmpty(format)) return f.ToString(format, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private void OnListSelectionChanged(object sender, EventArgs e)
        {
            List<UltraListViewItem> selected = new List<UltraListViewItem>();
            foreach (ListViewItem lvi in mList.SelectedItems) selected.Add((UltraListViewItem)lvi.Tag);
            mSelectedItems.Set(selected);
            ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }
    }
}
