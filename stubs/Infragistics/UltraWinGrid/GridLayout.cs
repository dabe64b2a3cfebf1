// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): the layout of a grid,
// its bands, columns, headers and the settings that bands and columns inherit from the layout's Override.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.SupportDialogs.FilterUIProvider;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>Settings that the layout gives every band and that a band may override for its own rows.</summary>
    public class UltraGridOverride
    {
        private Appearance mActiveCellAppearance, mActiveCellColumnHeaderAppearance, mActiveCellRowSelectorAppearance,
            mActiveRowAppearance, mCardAreaAppearance, mCellAppearance, mFixedHeaderAppearance, mGroupByRowAppearance,
            mHeaderAppearance, mHotTrackHeaderAppearance, mHotTrackRowSelectorAppearance, mRowAlternateAppearance,
            mRowAppearance, mRowSelectorAppearance, mTemplateAddRowAppearance;

        public Appearance ActiveCellAppearance { get { return Get(ref mActiveCellAppearance); } set { mActiveCellAppearance = value; } }
        public Appearance ActiveCellColumnHeaderAppearance { get { return Get(ref mActiveCellColumnHeaderAppearance); } set { mActiveCellColumnHeaderAppearance = value; } }
        public Appearance ActiveCellRowSelectorAppearance { get { return Get(ref mActiveCellRowSelectorAppearance); } set { mActiveCellRowSelectorAppearance = value; } }
        public Appearance ActiveRowAppearance { get { return Get(ref mActiveRowAppearance); } set { mActiveRowAppearance = value; } }
        public Appearance CardAreaAppearance { get { return Get(ref mCardAreaAppearance); } set { mCardAreaAppearance = value; } }
        public Appearance CellAppearance { get { return Get(ref mCellAppearance); } set { mCellAppearance = value; } }
        public Appearance FixedHeaderAppearance { get { return Get(ref mFixedHeaderAppearance); } set { mFixedHeaderAppearance = value; } }
        public Appearance GroupByRowAppearance { get { return Get(ref mGroupByRowAppearance); } set { mGroupByRowAppearance = value; } }
        public Appearance HeaderAppearance { get { return Get(ref mHeaderAppearance); } set { mHeaderAppearance = value; } }
        public Appearance HotTrackHeaderAppearance { get { return Get(ref mHotTrackHeaderAppearance); } set { mHotTrackHeaderAppearance = value; } }
        public Appearance HotTrackRowSelectorAppearance { get { return Get(ref mHotTrackRowSelectorAppearance); } set { mHotTrackRowSelectorAppearance = value; } }
        public Appearance RowAlternateAppearance { get { return Get(ref mRowAlternateAppearance); } set { mRowAlternateAppearance = value; } }
        public Appearance RowAppearance { get { return Get(ref mRowAppearance); } set { mRowAppearance = value; } }
        public Appearance RowSelectorAppearance { get { return Get(ref mRowSelectorAppearance); } set { mRowSelectorAppearance = value; } }
        public Appearance TemplateAddRowAppearance { get { return Get(ref mTemplateAddRowAppearance); } set { mTemplateAddRowAppearance = value; } }

        public AllowAddNew AllowAddNew { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public AllowColSizing AllowColSizing { get; set; }
        public AllowColSwapping AllowColSwapping { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowUpdate { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderPlacement HeaderPlacement { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public RowSizing RowSizing { get; set; }
        public RowFilterMode RowFilterMode { get; set; }
        public SelectType SelectTypeRow { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public SelectType SelectTypeGroupByRow { get; set; }
        public TipStyle TipStyleScroll { get; set; }

        /// <summary>Supplies the filter drop down of the column headers; kept only.</summary>
        public UltraGridFilterUIProvider FilterUIProvider { get; set; }

        private static Appearance Get(ref Appearance field)
        {
            if (field == null) field = new Appearance();
            return field;
        }

        internal Appearance PeekCellAppearance { get { return mCellAppearance; } }
        internal Appearance PeekRowAppearance { get { return mRowAppearance; } }
        internal Appearance PeekRowAlternateAppearance { get { return mRowAlternateAppearance; } }
        internal Appearance PeekHeaderAppearance { get { return mHeaderAppearance; } }
        internal Appearance PeekActiveRowAppearance { get { return mActiveRowAppearance; } }
        internal Appearance PeekActiveCellAppearance { get { return mActiveCellAppearance; } }
    }

    public enum TipStyle { Default, Hide }

    /// <summary>The box above the grid that shows the columns the rows are grouped by.</summary>
    public class GroupByBox
    {
        private Appearance mAppearance, mPromptAppearance, mBandLabelAppearance;
        /// <summary>
        /// Starts as true in this stub, so the group-by box is hidden by default, whereas in the
        /// library it is shown until Hidden is set to true.
        /// </summary>
        private bool mHidden = true;

        internal event EventHandler Changed;

        public bool Hidden
        {
            get { return mHidden; }
            set { mHidden = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public UIElementBorderStyle BorderStyle { get; set; }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }
        public Appearance PromptAppearance { get { return mPromptAppearance ?? (mPromptAppearance = new Appearance()); } set { mPromptAppearance = value; } }
        public Appearance BandLabelAppearance { get { return mBandLabelAppearance ?? (mBandLabelAppearance = new Appearance()); } set { mBandLabelAppearance = value; } }
    }

    /// <summary>A vertical scrolling region of the grid; the stand-in shows the grid as one region.</summary>
    public class ColScrollRegion
    {
        /// <summary>
        /// The width argument is ignored here, whereas in the library the new region takes that
        /// width.
        /// </summary>
        public ColScrollRegion(int width) { }
    }

    public class ColScrollRegionsCollection
    {
        internal ColScrollRegionsCollection() { }

        /// <summary>
        /// Keeps nothing in this stub, whereas the library adds the region to the grid's column
        /// scroll regions.
        /// </summary>
        public void Add(ColScrollRegion region) { }
    }

    /// <summary>Bands that the designer describes; they shape the bands that binding creates.</summary>
    public class BandsSerializer
    {
        private readonly List<UltraGridBand> mBands = new List<UltraGridBand>();

        public void Add(UltraGridBand band) { mBands.Add(band); }

        internal List<UltraGridBand> Bands { get { return mBands; } }
    }

    /// <summary>The whole display definition of a grid: bands, their columns and the shared settings.</summary>
    public class UltraGridLayout
    {
        private readonly BandsCollection mBands;
        private readonly UltraGridOverride mOverride = new UltraGridOverride();
        private readonly GroupByBox mGroupByBox = new GroupByBox();
        private readonly ColScrollRegionsCollection mColScrollRegions = new ColScrollRegionsCollection();
        private readonly BandsSerializer mBandsSerializer = new BandsSerializer();
        private Appearance mAppearance, mCaptionAppearance;
        private AutoFitStyle mAutoFitStyle;
        private ScrollBarLook mScrollBarLook;

        internal UltraGridLayout(UltraGridBase grid)
        {
            Grid = grid;
            mBands = new BandsCollection(this);
            mGroupByBox.Changed += delegate { Changed(); };
        }

        public UltraGridBase Grid { get; private set; }

        public BandsCollection Bands { get { return mBands; } }

        public UltraGridOverride Override { get { return mOverride; } }

        public GroupByBox GroupByBox { get { return mGroupByBox; } }

        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }

        public Appearance CaptionAppearance { get { return mCaptionAppearance ?? (mCaptionAppearance = new Appearance()); } set { mCaptionAppearance = value; } }

        public DefaultableBoolean CaptionVisible { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public AutoFitStyle AutoFitStyle
        {
            get { return mAutoFitStyle; }
            set { mAutoFitStyle = value; Changed(); }
        }

        public ScrollBarLook ScrollBarLook { get { return mScrollBarLook ?? (mScrollBarLook = new ScrollBarLook()); } set { mScrollBarLook = value; } }

        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public Scrollbars Scrollbars { get; set; }
        public TabNavigation TabNavigation { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public ColScrollRegionsCollection ColScrollRegions { get { return mColScrollRegions; } }
        public BandsSerializer BandsSerializer { get { return mBandsSerializer; } }

        /// <summary>The element of the whole grid, for finding the row, cell or header under a point.</summary>
        public UIElement UIElement { get { return Grid == null ? null : Grid.CreateUIElement(); } }

        internal void Changed()
        {
            if (Grid != null) Grid.OnLayoutChanged();
        }

        // ---- Save and Load: the column settings of every band as XML; the column filters only with ColumnFilters ----

        private static bool HasLayout(PropertyCategories categories) { return (categories & ~PropertyCategories.ColumnFilters) != 0; }

        private static bool HasFilters(PropertyCategories categories) { return (categories & PropertyCategories.ColumnFilters) != 0; }

        /// <summary>
        /// Writes a small indented XML document holding the layout's fit style, the group-by box,
        /// and each band's columns, sorted columns, summaries and, with ColumnFilters, filter
        /// conditions, whereas the library's Save writes a binary layout and SaveAsXml produces the
        /// XML form.
        /// </summary>
        public void Save(Stream stream, PropertyCategories propertyCategories)
        {
            bool layout = HasLayout(propertyCategories), filters = HasFilters(propertyCategories);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = false;
            using (XmlWriter w = XmlWriter.Create(stream, settings))
            {
                w.WriteStartElement("GridLayout");
                if (layout)
                {
                    w.WriteAttributeString("AutoFitStyle", mAutoFitStyle.ToString());
                    w.WriteAttributeString("GroupByBoxHidden", mGroupByBox.Hidden.ToString());
                }
                foreach (UltraGridBand band in mBands)
                {
                    w.WriteStartElement("Band");
                    w.WriteAttributeString("Key", band.Key ?? string.Empty);
                    if (filters)
                    {
                        foreach (ColumnFilter filter in band.ColumnFilters.Filters)
                        {
                            foreach (FilterCondition condition in filter.FilterConditions)
                            {
                                w.WriteStartElement("Filter");
                                w.WriteAttributeString("Column", filter.Column.Key);
                                w.WriteAttributeString("Operator", condition.ComparisionOperator.ToString());
                                w.WriteAttributeString("Value", Convert.ToString(condition.CompareValue, System.Globalization.CultureInfo.InvariantCulture));
                                w.WriteEndElement();
                            }
                        }
                    }
                    if (!layout)
                    {
                        w.WriteEndElement();
                        continue;
                    }
                    foreach (UltraGridColumn column in band.Columns)
                    {
                        w.WriteStartElement("Column");
                        w.WriteAttributeString("Key", column.Key ?? string.Empty);
                        w.WriteAttributeString("Hidden", column.Hidden.ToString());
                        w.WriteAttributeString("Width", column.Width.ToString());
                        w.WriteAttributeString("VisiblePosition", column.Header.VisiblePosition.ToString());
                        w.WriteAttributeString("Caption", column.Header.Caption ?? string.Empty);
                        w.WriteAttributeString("SortIndicator", column.SortIndicator.ToString());
                        w.WriteAttributeString("AllowRowFiltering", column.AllowRowFiltering.ToString());
                        w.WriteAttributeString("AllowRowSummaries", column.AllowRowSummaries.ToString());
                        w.WriteEndElement();
                    }
                    foreach (UltraGridColumn sorted in band.SortedColumns)
                    {
                        w.WriteStartElement("Sorted");
                        w.WriteAttributeString("Key", sorted.Key);
                        w.WriteAttributeString("Descending", (sorted.SortIndicator == SortIndicator.Descending).ToString());
                        w.WriteEndElement();
                    }
                    foreach (SummarySettings summary in band.Summaries)
                    {
                        if (summary.SourceColumn == null) continue;
                        w.WriteStartElement("Summary");
                        w.WriteAttributeString("Key", summary.Key ?? string.Empty);
                        w.WriteAttributeString("Type", summary.SummaryType.ToString());
                        w.WriteAttributeString("Column", summary.SourceColumn.Key);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads only the XML written by Save above and throws InvalidDataException for any other
        /// root element, whereas the library's Load reads its binary layout; bands, columns and
        /// filter columns are matched by key and skipped when absent.
        /// </summary>
        public void Load(Stream stream, PropertyCategories propertyCategories)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "GridLayout")
            {
                throw new InvalidDataException("The stream holds no grid layout.");
            }
            bool layout = HasLayout(propertyCategories), filters = HasFilters(propertyCategories);
            AutoFitStyle fit;
            if (layout && Enum.TryParse(root.GetAttribute("AutoFitStyle"), out fit)) mAutoFitStyle = fit;
            bool hidden;
            if (layout && bool.TryParse(root.GetAttribute("GroupByBoxHidden"), out hidden)) mGroupByBox.Hidden = hidden;
            foreach (XmlElement bandElement in root.SelectNodes("Band"))
            {
                UltraGridBand band = mBands.Find(bandElement.GetAttribute("Key"));
                if (band == null) continue;
                if (filters)
                {
                    band.ColumnFilters.ClearAllFilters();
                    foreach (XmlElement f in bandElement.SelectNodes("Filter"))
                    {
                        UltraGridColumn column = band.Columns.Find(f.GetAttribute("Column"));
                        FilterComparisionOperator op;
                        if (column != null && Enum.TryParse(f.GetAttribute("Operator"), out op)) band.ColumnFilters[column].FilterConditions.Add(op, f.GetAttribute("Value"));
                    }
                }
                if (!layout) continue;
                foreach (XmlElement c in bandElement.SelectNodes("Column"))
                {
                    UltraGridColumn column = band.Columns.Find(c.GetAttribute("Key"));
                    if (column == null) continue;
                    column.Hidden = bool.Parse(c.GetAttribute("Hidden"));
                    column.Width = int.Parse(c.GetAttribute("Width"));
                    column.Header.VisiblePosition = int.Parse(c.GetAttribute("VisiblePosition"));
                    column.Header.Caption = c.GetAttribute("Caption");
                    DefaultableBoolean filtering;
                    if (Enum.TryParse(c.GetAttribute("AllowRowFiltering"), out filtering)) column.AllowRowFiltering = filtering;
                    AllowRowSummaries summaries;
                    if (Enum.TryParse(c.GetAttribute("AllowRowSummaries"), out summaries)) column.AllowRowSummaries = summaries;
                }
                band.SortedColumns.Clear();
                foreach (XmlElement s in bandElement.SelectNodes("Sorted"))
                {
                    UltraGridColumn column = band.Columns.Find(s.GetAttribute("Key"));
                    if (column != null) band.SortedColumns.Add(column, bool.Parse(s.GetAttribute("Descending")));
                }
                band.Summaries.Clear();
                foreach (XmlElement s in bandElement.SelectNodes("Summary"))
                {
                    UltraGridColumn column = band.Columns.Find(s.GetAttribute("Column"));
                    SummaryType type;
                    if (column != null && Enum.TryParse(s.GetAttribute("Type"), out type))
                    {
                        band.Summaries.Add(s.GetAttribute("Key"), type, column, SummaryPosition.UseSummaryPositionColumn);
                    }
                }
            }
            Changed();
        }
    }

    public class BandsCollection : IEnumerable
    {
        private readonly List<UltraGridBand> mBands = new List<UltraGridBand>();
        private readonly UltraGridLayout mLayout;

        internal BandsCollection(UltraGridLayout layout)
        {
            mLayout = layout;
        }

        public int Count { get { return mBands.Count; } }

        public UltraGridBand this[int index] { get { return mBands[index]; } }

        public UltraGridBand this[string key]
        {
            get
            {
                UltraGridBand band = Find(key);
                if (band == null) throw new ArgumentException("No band with key " + key);
                return band;
            }
        }

        /// <summary>Every band, for queries.</summary>
        public IEnumerable All { get { return mBands.ToArray(); } }

        internal UltraGridBand Find(string key)
        {
            foreach (UltraGridBand band in mBands)
            {
                if (string.Equals(band.Key, key, StringComparison.OrdinalIgnoreCase)) return band;
            }
            return null;
        }

        internal void Add(UltraGridBand band)
        {
            band.Layout = mLayout;
            band.Index = mBands.Count;
            mBands.Add(band);
        }

        internal void Clear() { mBands.Clear(); }

        public IEnumerator GetEnumerator() { return mBands.GetEnumerator(); }
    }

    /// <summary>Common part of column, group and band headers.</summary>
    public abstract class HeaderBase
    {
        private Appearance mAppearance;
        private string mCaption;

        public string Caption
        {
            get { return mCaption ?? DefaultCaption; }
            set { mCaption = value; OnChanged(); }
        }

        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; OnChanged(); } }

        public object Tag { get; set; }

        internal abstract UltraGridBand Band { get; }

        internal abstract string DefaultCaption { get; }

        internal Appearance PeekAppearance { get { return mAppearance; } }

        internal virtual void OnChanged() { }
    }

    public class BandHeader : HeaderBase
    {
        private readonly UltraGridBand mBand;

        internal BandHeader(UltraGridBand band) { mBand = band; }

        internal override UltraGridBand Band { get { return mBand; } }

        internal override string DefaultCaption { get { return mBand.Key; } }
    }

    public class GroupHeader : HeaderBase
    {
        private readonly UltraGridGroup mGroup;

        internal GroupHeader(UltraGridGroup group) { mGroup = group; }

        internal override UltraGridBand Band { get { return mGroup.Band; } }

        internal override string DefaultCaption { get { return mGroup.Key; } }
    }

    public class ColumnHeader : HeaderBase
    {
        private readonly UltraGridColumn mColumn;
        private int mVisiblePosition = -1;

        internal ColumnHeader(UltraGridColumn column) { mColumn = column; }

        internal UltraGridColumn Column { get { return mColumn; } }

        internal override UltraGridBand Band { get { return mColumn.Band; } }

        /// <summary>The column's place among the band's columns, left to right.</summary>
        public int VisiblePosition
        {
            get { return mVisiblePosition < 0 ? mColumn.Index : mVisiblePosition; }
            set { mVisiblePosition = value; OnChanged(); }
        }

        /// <summary>Always shows a check box in the header that checks or unchecks the whole column.</summary>
        public HeaderCheckBoxVisibility CheckBoxVisibility
        {
            get { return mCheckBoxVisibility; }
            set { mCheckBoxVisibility = value; OnChanged(); }
        }

        private HeaderCheckBoxVisibility mCheckBoxVisibility;

        internal override string DefaultCaption { get { return mColumn.Key; } }

        internal override void OnChanged() { mColumn.OnChanged(); }
    }

    public enum HeaderCheckBoxVisibility { Default, Always }

    /// <summary>A named set of a band's columns shown under a common header.</summary>
    public class UltraGridGroup
    {
        internal UltraGridGroup(string key)
        {
            Key = key;
            Header = new GroupHeader(this);
        }

        public string Key { get; private set; }
        internal UltraGridBand Band { get; set; }
        public GroupHeader Header { get; private set; }
    }

    public class GroupsCollection : IEnumerable
    {
        private readonly List<UltraGridGroup> mGroups = new List<UltraGridGroup>();
        private readonly UltraGridBand mBand;

        internal GroupsCollection(UltraGridBand band) { mBand = band; }

        public IEnumerator GetEnumerator() { return mGroups.GetEnumerator(); }
    }

    public class UltraGridBand
    {
        private readonly ColumnsCollection mColumns;
        private readonly GroupsCollection mGroups;
        private readonly SortedColumnsCollection mSortedColumns;
        private readonly ColumnFiltersCollection mColumnFilters;
        private readonly SummarySettingsCollection mSummaries;
        private readonly UltraGridOverride mOverride = new UltraGridOverride();
        private readonly BandHeader mHeader;
        private bool mColHeadersVisible = true;
        private bool mHidden;

        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            ParentIndex = parentIndex;
            mColumns = new ColumnsCollection(this);
            mGroups = new GroupsCollection(this);
            mSortedColumns = new SortedColumnsCollection(this);
            mColumnFilters = new ColumnFiltersCollection(this);
            mSummaries = new SummarySettingsCollection(this);
            mHeader = new BandHeader(this);
        }

        public string Key { get; set; }

        public int Index { get; internal set; }

        /// <summary>Index of the parent band in the layout, -1 for the root band.</summary>
        internal int ParentIndex { get; set; }

        internal UltraGridLayout Layout { get; set; }

        public UltraGridBand ParentBand { get; internal set; }

        /// <summary>The chaptered column of the parent band whose values are this band's rows.</summary>
        internal UltraGridColumn ParentColumn { get; set; }

        public ColumnsCollection Columns { get { return mColumns; } }

        public GroupsCollection Groups { get { return mGroups; } }

        public SortedColumnsCollection SortedColumns { get { return mSortedColumns; } }

        public ColumnFiltersCollection ColumnFilters { get { return mColumnFilters; } }

        public SummarySettingsCollection Summaries { get { return mSummaries; } }

        public UltraGridOverride Override { get { return mOverride; } }

        public BandHeader Header { get { return mHeader; } }

        public bool ColHeadersVisible
        {
            get { return mColHeadersVisible; }
            set { mColHeadersVisible = value; OnChanged(); }
        }

        internal bool Hidden
        {
            get { return mHidden; }
            set { mHidden = value; OnChanged(); }
        }

        /// <summary>Shows the band's caption line above its rows.</summary>
        public bool HeaderVisible
        {
            get { return mHeaderVisible; }
            set { mHeaderVisible = value; OnChanged(); }
        }

        private bool mHeaderVisible;

        private List<UltraGridColumn> mDesignedColumns;

        /// <summary>The columns the designer gave this band, taken the first time the grid binds.</summary>
        internal List<UltraGridColumn> DesignedColumns
        {
            get { return mDesignedColumns ?? (mDesignedColumns = new List<UltraGridColumn>(mColumns)); }
        }

        internal void CaptureDesign()
        {
            if (mDesignedColumns == null) mDesignedColumns = new List<UltraGridColumn>(mColumns);
        }

        internal UltraGridColumn FindDesignedColumn(string key)
        {
            foreach (UltraGridColumn c in DesignedColumns)
            {
                if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return null;
        }

        /// <summary>The band's depth below the root band.</summary>
        internal int Depth
        {
            get
            {
                int depth = 0;
                for (UltraGridBand b = ParentBand; b != null; b = b.ParentBand) depth++;
                return depth;
            }
        }

        /// <summary>The visible columns in display order.</summary>
        internal List<UltraGridColumn> VisibleColumns
        {
            get
            {
                List<UltraGridColumn> list = new List<UltraGridColumn>();
                foreach (UltraGridColumn c in mColumns)
                {
                    if (!c.Hidden && !c.IsChaptered) list.Add(c);
                }
                list.Sort((a, b) =>
                {
                    int r = a.Header.VisiblePosition.CompareTo(b.Header.VisiblePosition);
                    return r != 0 ? r : a.Index.CompareTo(b.Index);
                });
                return list;
            }
        }

        // ---- settings resolved through band and layout ----

        internal T Resolve<T>(Func<UltraGridOverride, T> get, T unset, T fallback)
        {
            T value = get(mOverride);
            if (!Equals(value, unset)) return value;
            if (Layout != null)
            {
                value = get(Layout.Override);
                if (!Equals(value, unset)) return value;
            }
            return fallback;
        }

        internal void OnChanged()
        {
            if (Layout != null) Layout.Changed();
        }
    }

    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly List<UltraGridColumn> mColumns = new List<UltraGridColumn>();
        private readonly UltraGridBand mBand;

        internal ColumnsCollection(UltraGridBand band) { mBand = band; }

        public int Count { get { return mColumns.Count; } }

        public UltraGridColumn this[int index] { get { return mColumns[index]; } }

        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn column = Find(key);
                if (column == null) throw new ArgumentException("No column with key " + key);
                return column;
            }
        }

        /// <summary>Every column, for queries.</summary>
        public IEnumerable All { get { return mColumns.ToArray(); } }

        internal bool Exists(string key) { return Find(key) != null; }

        public int IndexOf(string key)
        {
            UltraGridColumn column = Find(key);
            return column == null ? -1 : mColumns.IndexOf(column);
        }

        internal int IndexOf(UltraGridColumn column) { return mColumns.IndexOf(column); }

        public void AddRange(object[] columns)
        {
            foreach (object o in columns)
            {
                UltraGridColumn column = o as UltraGridColumn;
                if (column != null) Add(column);
            }
        }

        internal void Add(UltraGridColumn column)
        {
            column.Band = mBand;
            mColumns.Add(column);
        }

        internal void Clear() { mColumns.Clear(); }

        internal UltraGridColumn Find(string key)
        {
            foreach (UltraGridColumn c in mColumns)
            {
                if (string.Equals(c.Key, key, StringComparison.Ordinal)) return c;
            }
            foreach (UltraGridColumn c in mColumns)
            {
                if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return null;
        }

        public IEnumerator<UltraGridColumn> GetEnumerator() { return mColumns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mColumns.GetEnumerator(); }
    }

    public class UltraGridColumn
    {
        private readonly ColumnHeader mHeader;
        private Appearance mCellAppearance;
        private bool mHidden;
        private int mWidth = -1;
        private Type mDataType;
        private ColumnStyle mStyle;
        private ValueList mValueList;
        private Activation mCellActivation = Activation.AllowEdit;
        private EmbeddableEditorBase mEditor;

        public UltraGridColumn(string key)
        {
            Key = key;
            mHeader = new ColumnHeader(this);
        }

        public string Key { get; set; }

        internal int Index { get { return Band == null ? -1 : Band.Columns.IndexOf(this); } }

        public UltraGridBand Band { get; internal set; }

        public UltraGridLayout Layout { get { return Band == null ? null : Band.Layout; } }

        public ColumnHeader Header { get { return mHeader; } }

        public bool Hidden
        {
            get { return mHidden; }
            set { mHidden = value; OnChanged(); }
        }

        /// <summary>Shown in the layout: not hidden and its band shown.</summary>
        public bool IsVisibleInLayout { get { return !mHidden && !IsChaptered && (Band == null || !Band.Hidden); } }

        public int Width
        {
            get { return mWidth < 0 ? DefaultWidth : mWidth; }
            set
            {
                int w = value;
                if (MinWidth > 0 && w < MinWidth) w = MinWidth;
                if (MaxWidth > 0 && w > MaxWidth) w = MaxWidth;
                mWidth = w;
                OnChanged();
            }
        }

        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public bool LockedWidth { get; set; }

        public void ResetWidth()
        {
            mWidth = -1;
            OnChanged();
        }

        private int DefaultWidth { get { return 100; } }

        public Type DataType
        {
            get
            {
                if (mDataType != null) return mDataType;
                if (PropertyDescriptor != null) return PropertyDescriptor.PropertyType;
                return typeof(string);
            }
            set { mDataType = value; }
        }

        public Nullable Nullable { get; set; }

        public ColumnStyle Style { get { return mStyle; } set { mStyle = value; OnChanged(); } }

        public ValueList ValueList { get { return mValueList; } set { mValueList = value; OnChanged(); } }

        public Activation CellActivation { get { return mCellActivation; } set { mCellActivation = value; OnChanged(); } }

        public CellClickAction CellClickAction { get; set; }

        /// <summary>How typing in a drop down cell completes from the cell's value list.</summary>
        public AutoCompleteMode AutoCompleteMode { get; set; }

        /// <summary>True when the bound property can't be written.</summary>
        public bool IsReadOnly { get { return PropertyDescriptor != null && PropertyDescriptor.IsReadOnly; } }

        public Appearance CellAppearance { get { return mCellAppearance ?? (mCellAppearance = new Appearance()); } set { mCellAppearance = value; OnChanged(); } }

        public ButtonDisplayStyle ButtonDisplayStyle { get; set; }

        public CellDisplayStyle CellDisplayStyle { get; set; }

        public DefaultableBoolean AllowRowFiltering { get; set; }

        public AllowRowSummaries AllowRowSummaries { get; set; }

        public ExcludeFromColumnChooser ExcludeFromColumnChooser { get; set; }

        public MergedCellStyle MergedCellStyle { get; set; }
        public MergedCellEvaluationType MergedCellEvaluationType { get; set; }
        public MergedCellContentArea MergedCellContentArea { get; set; }

        internal SortIndicator SortIndicator { get; set; }

        /// <summary>Compares two cells of this column when the rows are sorted; null compares the values.</summary>
        public IComparer SortComparer { get; set; }

        /// <summary>A control that edits and shows the column's cells, such as a combo or a check box.</summary>
        /// <summary>The control or editor component that edits the column's cells.</summary>
        public object EditorComponent { get; set; }

        internal Control EditorControl { get { return EditorComponent as Control; } }

        /// <summary>The editor of the column's cells, whose data filter converts values to text and back.</summary>
        public EmbeddableEditorBase Editor { get { return mEditor ?? (mEditor = new EmbeddableEditorBase()); } }

        /// <summary>The group whose header the column shows under; columns are in no group here.</summary>
        public UltraGridGroup GroupResolved { get { return null; } }

        /// <summary>Holds the rows of a child band rather than a value.</summary>
        public bool IsChaptered { get; internal set; }

        public object Tag { get; set; }

        internal PropertyDescriptor PropertyDescriptor { get; set; }

        internal Appearance PeekCellAppearance { get { return mCellAppearance; } }

        internal IEditorDataFilter DataFilter { get { return mEditor == null ? null : mEditor.DataFilter; } }

        internal void OnChanged()
        {
            if (Band != null) Band.OnChanged();
        }

        public override string ToString() { return Key; }
    }
}
