// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): the grid control.
// It shows its rows in a plain DataGridView: the first band's columns head the grid, expanded rows show their child
// rows below them (with a caption line of the child band's columns), a filter line heads the rows while filtering
// is on, and summary lines follow them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Unlike Infragistics' grid, which draws its rows, headers and cells itself as UI elements,
    /// this stub puts everything into a virtual-mode DataGridView. RefreshDisplay flattens the
    /// visible rows into a list of lines (captions, headers, filter, data and summary lines). The
    /// view then asks the grid for each value, edit and paint by line index and column.
    /// </summary>
    public class UltraGrid : UltraGridBase
    {
        private enum LineKind { Data, BandCaption, BandHeader, Filter, Summary }

        private sealed class Line
        {
            public LineKind Kind;
            public UltraGridRow Row;
            public UltraGridBand Band;
            public SummarySettings[] Summaries;
            /// <summary>The rows that a caption, header or summary line belongs to.</summary>
            public RowsCollection Rows;
        }

        private readonly GridView mView;
        private readonly List<Line> mLines = new List<Line>();
        private int mColumnOffset;
        private bool mRefreshing;

        public UltraGrid()
        {
            mView = new GridView(this);
            mView.Dock = DockStyle.Fill;
            Controls.Add(mView);
        }

        protected override Size DefaultSize { get { return new Size(300, 200); } }

        public event CellEventHandler ClickCellButton;
        public event ClickCellEventHandler ClickCell;
        public event CellEventHandler CellChange;
        public event CellEventHandler AfterCellUpdate;
        public event BeforeCellUpdateEventHandler BeforeCellUpdate;
        public event AfterHeaderCheckStateChangedEventHandler AfterHeaderCheckStateChanged;

        /// <summary>Does what a key or button of the grid would: CommitRow writes the pending edit.</summary>
        public bool PerformAction(UltraGridAction action)
        {
            // Only CommitRow does anything in this stub; every other UltraGridAction returns false
            // and has no effect. Infragistics' grid carries out its other actions too, such as
            // moving between cells or entering and leaving edit mode.
            switch (action)
            {
                case UltraGridAction.CommitRow:
                    EndEdit();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Checks every cell of <paramref name="column"/> in <paramref name="rows"/>, or unchecks them all when all are checked.</summary>
        private void ToggleHeaderCheckBox(UltraGridColumn column, RowsCollection rows)
        {
            bool allChecked = HeaderChecked(column, rows);
            foreach (UltraGridRow row in rows)
            {
                UltraGridCell cell = row.Cells[column];
                if (CanEdit(cell)) cell.SetValue(!allChecked, false);
            }
            AfterHeaderCheckStateChanged?.Invoke(this, new AfterHeaderCheckStateChangedEventArgs(column, rows));
            mView.Invalidate();
        }

        private static bool HeaderChecked(UltraGridColumn column, RowsCollection rows)
        {
            if (rows == null || rows.Count == 0) return false;
            foreach (UltraGridRow row in rows)
            {
                object v = row.Cells[column].Value;
                if (!(v is bool) || !(bool)v) return false;
            }
            return true;
        }

        internal DataGridView View { get { return mView; } }

        /// <summary>The element of the whole grid; ElementFromPoint finds the row, cell or header under a point.</summary>
        internal override UIElement CreateUIElement()
        {
            if (mUIElement == null || mUIElement.Rect != ClientRectangle) mUIElement = new GridUIElement(this);
            return mUIElement;
        }

        private GridUIElement mUIElement;

        /// <summary>The grid's element. The same row, cell or header gives the same element while the display stays.</summary>
        private sealed class GridUIElement : UIElement
        {
            private readonly UltraGrid mGrid;
            private readonly Dictionary<object, UIElement> mElements = new Dictionary<object, UIElement>();

            public GridUIElement(UltraGrid grid) : base(null, grid.ClientRectangle, grid)
            {
                mGrid = grid;
            }

            private UIElement Cached(object context, Rectangle rect, Func<UIElement> create)
            {
                UIElement element;
                if (!mElements.TryGetValue(context, out element) || element.Rect != rect)
                {
                    element = create();
                    mElements[context] = element;
                }
                return element;
            }

            public override UIElement ElementFromPoint(Point point)
            {
                DataGridView view = mGrid.mView;
                Point p = view.PointToClient(mGrid.PointToScreen(point));
                DataGridView.HitTestInfo hit = view.HitTest(p.X, p.Y);
                if (hit.Type == DataGridViewHitTestType.ColumnHeader && hit.ColumnIndex >= 0)
                {
                    UltraGridColumn column = view.Columns[hit.ColumnIndex].Tag as UltraGridColumn;
                    Rectangle rect = view.GetCellDisplayRectangle(hit.ColumnIndex, -1, false);
                    if (column != null) return Cached(column.Header, rect, () => new HeaderUIElement(this, rect, column.Header));
                }
                if (hit.RowIndex >= 0 && hit.RowIndex < mGrid.mLines.Count)
                {
                    Line line = mGrid.mLines[hit.RowIndex];
                    if (line.Kind == LineKind.Data)
                    {
                        Rectangle rowRect = view.GetRowDisplayRectangle(hit.RowIndex, false);
                        UIElement rowElement = Cached(line.Row, rowRect, () => new RowUIElement(this, rowRect, line.Row));
                        UltraGridCell cell = hit.ColumnIndex >= 0 ? mGrid.CellAt(hit.RowIndex, hit.ColumnIndex) : null;
                        if (cell == null) return rowElement;
                        Rectangle cellRect = view.GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
                        return Cached(cell, cellRect, () => new CellUIElement(rowElement, cellRect, cell));
                    }
                }
                return Rect.Contains(point) ? this : null;
            }
        }

        // ---- events raised for the model ----

        internal override bool RaiseBeforeCellUpdate(UltraGridCell cell, object newValue)
        {
            BeforeCellUpdateEventArgs e = new BeforeCellUpdateEventArgs(cell, newValue);
            BeforeCellUpdate?.Invoke(this, e);
            return !e.Cancel;
        }

        internal override void RaiseAfterCellUpdate(UltraGridCell cell)
        {
            AfterCellUpdate?.Invoke(this, new CellEventArgs(cell));
        }

        internal override void OnSelectionChanged(Type type)
        {
            if (!mRefreshing) Invalidate(true);
        }

        internal override void EndEdit()
        {
            if (mView.IsCurrentCellInEditMode) mView.EndEdit();
        }

        internal override void OnBound()
        {
            if (IsHandleCreated) RefreshDisplay();
        }

        // ---- building the display ----

        internal override void RefreshDisplay()
        {
            if (mRefreshing) return;
            mRefreshing = true;
            try
            {
                mUIElement = null;
                int firstShown = mView.RowCount > 0 ? Math.Max(0, mView.FirstDisplayedScrollingRowIndex) : 0;
                BuildLines();
                BuildColumns();
                ApplyOptions();
                mView.RowCount = 0;
                mView.RowCount = mLines.Count;
                for (int i = 0; i < mLines.Count; i++) SetCellTypes(i);
                // The rows shown, the active cell and the selection stay as they were.
                if (mLines.Count > 0) mView.FirstDisplayedScrollingRowIndex = Math.Min(firstShown, mLines.Count - 1);
                int activeLine = LineOf(ActiveRow);
                if (activeLine >= 0)
                {
                    int column = ActiveCell != null ? ViewColumnOf(ActiveCell.Column) : -1;
                    if (column < 0) column = Math.Min(mColumnOffset, mView.Columns.Count - 1);
                    if (column >= 0 && mView.Columns[column].Visible) mView.CurrentCell = mView.Rows[activeLine].Cells[column];
                }
                SyncViewSelection();
                mView.Invalidate();
            }
            finally
            {
                mRefreshing = false;
            }
        }

        private UltraGridBand RootBand { get { return DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null; } }

        private bool HasChildBands
        {
            get { return DisplayLayout.Bands.Count > 1 && DisplayLayout.ViewStyle != ViewStyle.SingleBand; }
        }

        private void BuildLines()
        {
            mLines.Clear();
            UltraGridBand root = RootBand;
            if (root == null) return;
            if (root.HeaderVisible) mLines.Add(new Line { Kind = LineKind.BandCaption, Band = root, Rows = Rows });
            // In this stub, any root column whose AllowRowFiltering is True gives a typed filter
            // line. Infragistics' grid by default offers filtering through header icons and shows
            // a filter row only when the override's FilterUIType asks for one.
            if (FilteringOn(root)) mLines.Add(new Line { Kind = LineKind.Filter, Band = root });
            AddRows(Rows, false);
        }

        private void AddRows(RowsCollection rows, bool withHeader)
        {
            bool headerAdded = !withHeader;
            foreach (UltraGridRow row in rows)
            {
                if (row.Hidden || row.IsFilteredOut || row.Band.Hidden) continue;
                if (!headerAdded)
                {
                    if (rows.Band.HeaderVisible) mLines.Add(new Line { Kind = LineKind.BandCaption, Band = rows.Band, Rows = rows });
                    if (rows.Band.ColHeadersVisible) mLines.Add(new Line { Kind = LineKind.BandHeader, Band = rows.Band, Rows = rows });
                    headerAdded = true;
                }
                mLines.Add(new Line { Kind = LineKind.Data, Row = row, Band = row.Band });
                if (row.Expanded && HasChildBands)
                {
                    foreach (UltraGridChildBand child in row.ChildBands)
                    {
                        if (!child.Band.Hidden) AddRows(child.Rows, true);
                    }
                }
            }
            if (rows.Band != null && rows.Band.Summaries.Count > 0)
            {
                List<SummarySettings> list = new List<SummarySettings>(rows.Band.Summaries);
                mLines.Add(new Line { Kind = LineKind.Summary, Band = rows.Band, Summaries = list.ToArray(), Rows = rows });
            }
        }

        private static bool FilteringOn(UltraGridBand band)
        {
            foreach (UltraGridColumn c in band.Columns)
            {
                if (c.AllowRowFiltering == DefaultableBoolean.True) return true;
            }
            return false;
        }

        private void BuildColumns()
        {
            UltraGridBand root = RootBand;
            List<UltraGridColumn> rootColumns = root == null ? new List<UltraGridColumn>() : root.VisibleColumns;
            int count = rootColumns.Count;
            foreach (Line line in mLines)
            {
                if (line.Band != null && line.Band != root) count = Math.Max(count, line.Band.VisibleColumns.Count);
            }
            mColumnOffset = HasChildBands ? 1 : 0;
            mView.Columns.Clear();
            if (mColumnOffset == 1)
            {
                DataGridViewTextBoxColumn expander = new DataGridViewTextBoxColumn();
                expander.Width = 18;
                expander.ReadOnly = true;
                expander.Resizable = DataGridViewTriState.False;
                expander.HeaderText = string.Empty;
                expander.SortMode = DataGridViewColumnSortMode.NotSortable;
                expander.Frozen = true;
                mView.Columns.Add(expander);
            }
            for (int i = 0; i < count; i++)
            {
                DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
                c.SortMode = DataGridViewColumnSortMode.Programmatic;
                if (i < rootColumns.Count)
                {
                    UltraGridColumn column = rootColumns[i];
                    c.HeaderText = column.Header.Caption;
                    Appearance header = ResolveHeaderAppearance(column.Header);
                    if (!header.BackColor.IsEmpty && header.BackColor.A == 255) c.HeaderCell.Style.BackColor = header.BackColor;
                    if (!header.ForeColor.IsEmpty) c.HeaderCell.Style.ForeColor = header.ForeColor;
                    if (header.HasFont) c.HeaderCell.Style.Font = header.FontData.CreateFont(Font);
                    if (header.TextHAlign != HAlign.Default) c.HeaderCell.Style.Alignment = (DataGridViewContentAlignment)(int)header.TextAlignment(ContentAlignment.MiddleLeft);
                    c.Width = Math.Max(2, column.Width);
                    c.Tag = column;
                    if (column.MinWidth > 0) c.MinimumWidth = column.MinWidth;
                    c.Resizable = column.LockedWidth ? DataGridViewTriState.False : DataGridViewTriState.True;
                    c.HeaderCell.SortGlyphDirection = column.SortIndicator == SortIndicator.Ascending ? SortOrder.Ascending
                        : column.SortIndicator == SortIndicator.Descending ? SortOrder.Descending : SortOrder.None;
                }
                mView.Columns.Add(c);
            }
            switch (DisplayLayout.AutoFitStyle)
            {
                case AutoFitStyle.ResizeAllColumns:
                    foreach (DataGridViewColumn c in mView.Columns)
                    {
                        if (c.Index >= mColumnOffset)
                        {
                            c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            UltraGridColumn column = c.Tag as UltraGridColumn;
                            c.FillWeight = column == null ? 100 : Math.Max(1, column.Width);
                        }
                    }
                    break;
                case AutoFitStyle.ExtendLastColumn:
                    if (mView.Columns.Count > mColumnOffset) mView.Columns[mView.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    break;
            }
        }

        private void ApplyOptions()
        {
            UltraGridOverride o = DisplayLayout.Override;
            UltraGridBand root = RootBand;
            mView.RowHeadersVisible = o.RowSelectors != DefaultableBoolean.False && (root == null || root.Override.RowSelectors != DefaultableBoolean.False);
            mView.ColumnHeadersVisible = root == null || root.ColHeadersVisible;
            SelectType select = root == null ? o.SelectTypeRow : root.Resolve(x => x.SelectTypeRow, SelectType.Default, SelectType.Extended);
            // SelectType.None and Single both still let the user select a row in this stub. In
            // Infragistics' grid, None allows no selection at all.
            mView.MultiSelect = select == SelectType.Extended || select == SelectType.Default;
            CellClickAction click = root == null ? o.CellClickAction : root.Resolve(x => x.CellClickAction, CellClickAction.Default, CellClickAction.Default);
            mView.SelectionMode = click == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            mView.AllowUserToResizeColumns = o.AllowColSizing != AllowColSizing.None;
            mView.AllowUserToOrderColumns = o.AllowColMoving != AllowColMoving.NotAllowed;
            mView.AllowUserToResizeRows = o.RowSizing != RowSizing.Fixed;
            mView.AutoSizeRowsMode = o.RowSizing == RowSizing.AutoFree ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
            mView.BorderStyle = DisplayLayout.BorderStyle == UIElementBorderStyle.None ? BorderStyle.None : BorderStyle.FixedSingle;
            Color back = DisplayLayout.Appearance.BackColor;
            mView.BackgroundColor = back.IsEmpty || back.A < 255 ? SystemColors.Window : back;
            // Every value other than Vertical maps to ScrollBars.Both here, so None or Horizontal
            // still lets both bars appear when the content overflows. Infragistics' grid shows no
            // scroll bar for None.
            mView.ScrollBars = DisplayLayout.Scrollbars == Scrollbars.Vertical ? ScrollBars.Vertical : ScrollBars.Both;
        }

        private void SetCellTypes(int lineIndex)
        {
            Line line = mLines[lineIndex];
            if (line.Kind != LineKind.Data) return;
            DataGridViewRow viewRow = mView.Rows[lineIndex];
            List<UltraGridColumn> columns = line.Band.VisibleColumns;
            for (int i = 0; i < columns.Count; i++)
            {
                UltraGridCell cell = line.Row.Cells[columns[i]];
                DataGridViewCell wanted = CellFor(cell);
                int index = i + mColumnOffset;
                if (index >= mView.Columns.Count) break;
                if (wanted != null) viewRow.Cells[index] = wanted;
            }
        }

        /// <summary>A check box, button or drop down cell when the cell needs one; null for plain text.</summary>
        private static DataGridViewCell CellFor(UltraGridCell cell)
        {
            ColumnStyle style = cell.Style;
            Type type = cell.Column.DataType;
            if (style == ColumnStyle.CheckBox || (style == ColumnStyle.Default && (type == typeof(bool) || type == typeof(bool?))) || cell.EditorControl is CheckBox || IsCheckEditor(cell.EditorControl))
            {
                return new DataGridViewCheckBoxCell();
            }
            if (style == ColumnStyle.Button)
            {
                DataGridViewButtonCell button = new DataGridViewButtonCell();
                button.FlatStyle = FlatStyle.Standard;
                return button;
            }
            ValueList valueList = cell.ValueList;
            if (valueList != null)
            {
                DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
                foreach (ValueListItem item in valueList.ValueListItems) combo.Items.Add(item.ToString());
                string text = cell.Text;
                if (!combo.Items.Contains(text)) combo.Items.Add(text);
                return combo;
            }
            return null;
        }

        private static bool IsCheckEditor(Control control)
        {
            return control is Infragistics.Win.UltraWinEditors.UltraCheckEditor;
        }

        // ---- mapping between the view and the model ----

        private int LineOf(UltraGridRow row)
        {
            if (row == null) return -1;
            for (int i = 0; i < mLines.Count; i++)
            {
                if (mLines[i].Kind == LineKind.Data && mLines[i].Row == row) return i;
            }
            return -1;
        }

        private int ViewColumnOf(UltraGridColumn column)
        {
            int i = column.Band.VisibleColumns.IndexOf(column);
            return i < 0 ? -1 : i + mColumnOffset;
        }

        private UltraGridColumn ColumnAt(Line line, int viewColumn)
        {
            if (line == null || line.Band == null) return null;
            int i = viewColumn - mColumnOffset;
            List<UltraGridColumn> columns = line.Band.VisibleColumns;
            return i >= 0 && i < columns.Count ? columns[i] : null;
        }

        private UltraGridCell CellAt(int lineIndex, int viewColumn)
        {
            if (lineIndex < 0 || lineIndex >= mLines.Count) return null;
            Line line = mLines[lineIndex];
            if (line.Kind != LineKind.Data) return null;
            UltraGridColumn column = ColumnAt(line, viewColumn);
            return column == null ? null : line.Row.Cells[column];
        }

        private bool CanEdit(UltraGridCell cell)
        {
            if (cell == null) return false;
            if (cell.ActivationResolved != Activation.AllowEdit) return false;
            if (cell.Column.PropertyDescriptor != null && cell.Column.PropertyDescriptor.IsReadOnly) return false;
            UltraGridBand band = cell.Band;
            return band.Resolve(x => x.AllowUpdate, DefaultableBoolean.Default, DefaultableBoolean.True) != DefaultableBoolean.False;
        }

        private void SyncViewSelection()
        {
            if (!IsHandleCreated) return;
            bool old = mRefreshing;
            mRefreshing = true;
            try
            {
                mView.ClearSelection();
                foreach (UltraGridRow row in Selected.Rows)
                {
                    int line = LineOf(row);
                    if (line >= 0) mView.Rows[line].Selected = true;
                }
            }
            finally
            {
                mRefreshing = old;
            }
        }

        // ---- the view ----

        /// <summary>The DataGridView that shows the grid's lines; it asks the grid for every value.</summary>
        private sealed class GridView : DataGridView
        {
            private readonly UltraGrid mGrid;

            public GridView(UltraGrid grid)
            {
                mGrid = grid;
                VirtualMode = true;
                AllowUserToAddRows = false;
                AllowUserToDeleteRows = false;
                RowHeadersWidth = 24;
                EnableHeadersVisualStyles = false;
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                BackgroundColor = SystemColors.Window;
                DoubleBuffered = true;
            }

            private UltraGrid.Line LineAt(int index)
            {
                return index >= 0 && index < mGrid.mLines.Count ? mGrid.mLines[index] : null;
            }

            protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
            {
                base.OnCellValueNeeded(e);
                Line line = LineAt(e.RowIndex);
                if (line == null) return;
                UltraGridColumn column = mGrid.ColumnAt(line, e.ColumnIndex);
                switch (line.Kind)
                {
                    case LineKind.BandCaption:
                        e.Value = e.ColumnIndex == mGrid.mColumnOffset ? line.Band.Header.Caption : null;
                        return;
                    case LineKind.BandHeader:
                        e.Value = column == null ? null : column.Header.Caption;
                        return;
                    case LineKind.Filter:
                        if (column == null) return;
                        ColumnFilter filter = line.Band.ColumnFilters[column];
                        e.Value = filter.FilterConditions.Count > 0 ? Convert.ToString(filter.FilterConditions[0].CompareValue) : null;
                        return;
                    case LineKind.Summary:
                        e.Value = SummaryText(line, column);
                        return;
                }
                if (e.ColumnIndex < mGrid.mColumnOffset)
                {
                    e.Value = null;
                    return;
                }
                if (column == null) return;
                UltraGridCell cell = line.Row.Cells[column];
                DataGridViewCell viewCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (viewCell is DataGridViewCheckBoxCell)
                {
                    object v = cell.Value;
                    e.Value = v is bool && (bool)v;
                }
                else
                {
                    e.Value = cell.Text;
                }
            }

            private static string SummaryText(Line line, UltraGridColumn column)
            {
                if (column == null) return null;
                List<string> parts = new List<string>();
                foreach (SummarySettings s in line.Summaries)
                {
                    if (s.SourceColumn == column) parts.Add(s.FormatValue(s.Compute(line.Rows)));
                }
                return parts.Count == 0 ? null : string.Join(Environment.NewLine, parts.ToArray());
            }

            protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
            {
                base.OnCellValuePushed(e);
                Line line = LineAt(e.RowIndex);
                if (line == null) return;
                UltraGridColumn column = mGrid.ColumnAt(line, e.ColumnIndex);
                if (column == null) return;
                if (line.Kind == LineKind.Filter)
                {
                    ColumnFilter filter = line.Band.ColumnFilters[column];
                    filter.FilterConditions.Clear();
                    string text = e.Value as string;
                    // A typed filter value always becomes a single Contains condition here, and
                    // only the first condition is read back for display. Infragistics' filter row
                    // lets the user pick the comparison operator.
                    if (!string.IsNullOrEmpty(text)) filter.FilterConditions.Add(FilterComparisionOperator.Contains, text);
                    return;
                }
                if (line.Kind != LineKind.Data) return;
                UltraGridCell cell = line.Row.Cells[column];
                object value = e.Value is bool ? e.Value : GridBinding.ParseCell(cell, e.Value ?? string.Empty);
                cell.Value = value;
            }

            protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
            {
                base.OnCellFormatting(e);
                Line line = LineAt(e.RowIndex);
                if (line == null) return;
                if (line.Kind != LineKind.Data)
                {
                    e.CellStyle.BackColor = line.Kind == LineKind.Filter ? SystemColors.Info : SystemColors.Control;
                    e.CellStyle.Font = new Font(mGrid.Font, line.Kind == LineKind.BandHeader ? FontStyle.Bold : FontStyle.Italic);
                    e.CellStyle.Padding = new Padding(line.Band.Depth * 12, 0, 0, 0);
                    return;
                }
                if (e.ColumnIndex < mGrid.mColumnOffset) return;
                UltraGridColumn column = mGrid.ColumnAt(line, e.ColumnIndex);
                if (column == null) return;
                UltraGridCell cell = line.Row.Cells[column];
                bool alternate = line.Row.Index % 2 == 1;
                Appearance a = mGrid.ResolveCellAppearance(cell, alternate);
                bool enabled = cell.ActivationResolved != Activation.Disabled;
                if (!a.BackColor.IsEmpty && a.BackColor.A == 255 && a.BackColorAlpha != Alpha.Transparent) e.CellStyle.BackColor = a.BackColor;
                Color fore = enabled ? a.ForeColor : (a.ForeColorDisabled.IsEmpty ? SystemColors.GrayText : a.ForeColorDisabled);
                if (!fore.IsEmpty) e.CellStyle.ForeColor = fore;
                if (a.HasFont) e.CellStyle.Font = a.FontData.CreateFont(mGrid.Font);
                if (a.TextHAlign != HAlign.Default || a.TextVAlign != VAlign.Default)
                {
                    e.CellStyle.Alignment = ToViewAlignment(a.TextAlignment(ContentAlignment.MiddleLeft));
                }
                if (e.ColumnIndex == mGrid.mColumnOffset && line.Band.Depth > 0)
                {
                    e.CellStyle.Padding = new Padding(line.Band.Depth * 12, 0, 0, 0);
                }
                if (a.ImageValue != null) e.CellStyle.Padding = new Padding(e.CellStyle.Padding.Left + a.ImageValue.Width + 2, 0, 0, 0);
            }

            private static DataGridViewContentAlignment ToViewAlignment(ContentAlignment a)
            {
                return (DataGridViewContentAlignment)(int)a;
            }

            /// <summary>The column whose header check box is at the cell, and the rows it checks.</summary>
            private UltraGridColumn HeaderCheckColumn(int rowIndex, int columnIndex, out RowsCollection rows)
            {
                rows = null;
                if (columnIndex < 0) return null;
                UltraGridColumn column;
                if (rowIndex == -1)
                {
                    column = Columns[columnIndex].Tag as UltraGridColumn;
                    rows = mGrid.Rows;
                }
                else
                {
                    Line line = LineAt(rowIndex);
                    if (line == null || line.Kind != LineKind.BandHeader) return null;
                    column = mGrid.ColumnAt(line, columnIndex);
                    rows = line.Rows;
                }
                // Only Always shows a header check box in this stub. Infragistics' grid also shows
                // one for WhenUsingCheckEditor when the column uses a check editor.
                return column != null && column.Header.CheckBoxVisibility == HeaderCheckBoxVisibility.Always ? column : null;
            }

            private static Rectangle CheckBoxBounds(Rectangle cell)
            {
                return new Rectangle(cell.X + 3, cell.Y + (cell.Height - 13) / 2, 13, 13);
            }

            protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
            {
                base.OnCellPainting(e);
                RowsCollection checkRows;
                UltraGridColumn checkColumn = HeaderCheckColumn(e.RowIndex, e.ColumnIndex, out checkRows);
                if (checkColumn != null && !e.Handled)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
                    Rectangle box = CheckBoxBounds(e.CellBounds);
                    ControlPaint.DrawCheckBox(e.Graphics, box, HeaderChecked(checkColumn, checkRows) ? ButtonState.Checked : ButtonState.Normal);
                    Rectangle text = new Rectangle(box.Right + 3, e.CellBounds.Y, Math.Max(0, e.CellBounds.Right - box.Right - 3), e.CellBounds.Height);
                    TextRenderer.DrawText(e.Graphics, checkColumn.Header.Caption, e.CellStyle.Font ?? mGrid.Font, text, e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                    e.Handled = true;
                    return;
                }
                if (e.Handled || e.RowIndex < 0) return;
                Line line = LineAt(e.RowIndex);
                if (line == null) return;
                if (e.ColumnIndex >= 0 && e.ColumnIndex < mGrid.mColumnOffset)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                    if (line.Kind == LineKind.Data && line.Row.ChildBands.Count > 0 && line.Row.HasChild())
                    {
                        Rectangle box = new Rectangle(e.CellBounds.X + 4, e.CellBounds.Y + (e.CellBounds.Height - 9) / 2, 9, 9);
                        e.Graphics.FillRectangle(SystemBrushes.Window, box);
                        e.Graphics.DrawRectangle(SystemPens.ControlDark, box);
                        e.Graphics.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
                        if (!line.Row.Expanded) e.Graphics.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
                    }
                    e.Handled = true;
                    return;
                }
                if (line.Kind != LineKind.Data || e.ColumnIndex < 0) return;
                UltraGridColumn column = mGrid.ColumnAt(line, e.ColumnIndex);
                if (column == null) return;
                UltraGridCell cell = line.Row.Cells[column];
                DataGridViewPaintParts parts = e.PaintParts;
                if (mGrid.DrawFilter != null)
                {
                    UIElement element = new CellUIElement(null, e.CellBounds, cell);
                    if (DrawFilterHelper.Filter(mGrid.DrawFilter, element, e.Graphics, DrawPhase.BeforeDrawFocus)) parts &= ~DataGridViewPaintParts.Focus;
                }
                Appearance a = mGrid.ResolveCellAppearance(cell, line.Row.Index % 2 == 1);
                if (a.ImageBackground != null || a.ImageValue != null)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                    if (a.ImageBackground != null)
                    {
                        Rectangle inner = e.CellBounds;
                        inner.Inflate(-1, -1);
                        Appearance back = new Appearance();
                        back.ImageBackground = a.ImageBackground;
                        back.ImageBackgroundStyle = a.ImageBackgroundStyle;
                        back.DrawBackground(e.Graphics, inner, true);
                    }
                    e.Paint(e.ClipBounds, parts & ~(DataGridViewPaintParts.Background | DataGridViewPaintParts.Border));
                    Image image = a.ImageValue;
                    if (image != null)
                    {
                        Rectangle r = e.CellBounds;
                        int h = Math.Min(image.Height, r.Height - 2);
                        int w = image.Height > 0 ? image.Width * h / image.Height : image.Width;
                        int x = a.ImageHAlign == HAlign.Right ? r.Right - w - 2 : a.ImageHAlign == HAlign.Center ? r.X + (r.Width - w) / 2 : r.X + 2;
                        e.Graphics.DrawImage(image, new Rectangle(x, r.Y + (r.Height - h) / 2, w, h));
                    }
                    e.Handled = true;
                }
                else if (parts != e.PaintParts)
                {
                    e.Paint(e.ClipBounds, parts);
                    e.Handled = true;
                }
            }

            protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
            {
                base.OnCellBeginEdit(e);
                Line line = LineAt(e.RowIndex);
                if (line == null) { e.Cancel = true; return; }
                if (line.Kind == LineKind.Filter) return;
                UltraGridCell cell = mGrid.CellAt(e.RowIndex, e.ColumnIndex);
                if (cell == null || !mGrid.CanEdit(cell))
                {
                    e.Cancel = true;
                    return;
                }
            }

            protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
            {
                base.OnCurrentCellDirtyStateChanged(e);
                if (!IsCurrentCellDirty) return;
                UltraGridCell cell = mGrid.CellAt(CurrentCellAddress.Y, CurrentCellAddress.X);
                if (CurrentCell is DataGridViewCheckBoxCell || CurrentCell is DataGridViewComboBoxCell)
                {
                    CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
                if (cell != null) mGrid.CellChange?.Invoke(mGrid, new CellEventArgs(cell));
            }

            protected override void OnCurrentCellChanged(EventArgs e)
            {
                base.OnCurrentCellChanged(e);
                if (mGrid.mRefreshing) return;
                UltraGridCell cell = mGrid.CellAt(CurrentCellAddress.Y, CurrentCellAddress.X);
                if (cell != null)
                {
                    mGrid.ActiveCell = cell;
                }
                else
                {
                    Line line = LineAt(CurrentCellAddress.Y);
                    if (line != null && line.Kind == LineKind.Data) mGrid.ActiveRow = line.Row;
                }
            }

            protected override void OnSelectionChanged(EventArgs e)
            {
                base.OnSelectionChanged(e);
                if (mGrid.mRefreshing) return;
                List<UltraGridRow> rows = new List<UltraGridRow>();
                foreach (DataGridViewRow r in SelectedRows)
                {
                    Line line = LineAt(r.Index);
                    if (line != null && line.Kind == LineKind.Data) rows.Add(line.Row);
                }
                rows.Sort((a, b) => mGrid.LineOf(a).CompareTo(mGrid.LineOf(b)));
                mGrid.Selected.Rows.SetSilently(rows);
            }

            protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
            {
                base.OnCellMouseClick(e);
                RowsCollection checkRows;
                UltraGridColumn checkColumn = HeaderCheckColumn(e.RowIndex, e.ColumnIndex, out checkRows);
                if (checkColumn != null && e.Button == MouseButtons.Left && CheckBoxBounds(new Rectangle(Point.Empty, GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Size)).Contains(e.Location))
                {
                    mGrid.ToggleHeaderCheckBox(checkColumn, checkRows);
                    return;
                }
                if (e.RowIndex < 0) return;
                Line line = LineAt(e.RowIndex);
                if (line == null || line.Kind != LineKind.Data) return;
                if (e.ColumnIndex >= 0 && e.ColumnIndex < mGrid.mColumnOffset)
                {
                    line.Row.Expanded = !line.Row.Expanded;
                    return;
                }
                UltraGridCell cell = mGrid.CellAt(e.RowIndex, e.ColumnIndex);
                if (cell == null) return;
                mGrid.ClickCell?.Invoke(mGrid, new ClickCellEventArgs(cell));
                // A left click on an editable Color-style cell opens a modal ColorDialog in this
                // stub. Infragistics' grid edits such a cell through a drop-down color picker.
                if (cell.Style == ColumnStyle.Color && mGrid.CanEdit(cell) && e.Button == MouseButtons.Left)
                {
                    using (ColorDialog dialog = new ColorDialog())
                    {
                        if (cell.Value is Color) dialog.Color = (Color)cell.Value;
                        if (dialog.ShowDialog(this) == DialogResult.OK) cell.Value = dialog.Color;
                    }
                }
            }

            protected override void OnCellContentClick(DataGridViewCellEventArgs e)
            {
                base.OnCellContentClick(e);
                UltraGridCell cell = mGrid.CellAt(e.RowIndex, e.ColumnIndex);
                if (cell != null && Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewButtonCell && cell.ActivationResolved != Activation.Disabled)
                {
                    mGrid.ClickCellButton?.Invoke(mGrid, new CellEventArgs(cell));
                }
            }

            protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
            {
                base.OnColumnHeaderMouseClick(e);
                UltraGridColumn column = Columns[e.ColumnIndex].Tag as UltraGridColumn;
                if (column == null || e.Button != MouseButtons.Left) return;
                if (column.Header.CheckBoxVisibility == HeaderCheckBoxVisibility.Always && CheckBoxBounds(new Rectangle(Point.Empty, GetCellDisplayRectangle(e.ColumnIndex, -1, false).Size)).Contains(e.Location)) return;
                HeaderClickAction action = column.Band.Resolve(x => x.HeaderClickAction, HeaderClickAction.Default, HeaderClickAction.Default);
                if (action != HeaderClickAction.SortSingle && action != HeaderClickAction.SortMulti) return;
                bool descending = column.SortIndicator == SortIndicator.Ascending;
                if (action == HeaderClickAction.SortSingle || (ModifierKeys & Keys.Control) == 0)
                {
                    foreach (UltraGridColumn other in column.Band.SortedColumns)
                    {
                        if (other != column) other.SortIndicator = SortIndicator.None;
                    }
                    column.Band.SortedColumns.Clear();
                }
                column.Band.SortedColumns.Add(column, descending);
            }

            protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
            {
                base.OnColumnWidthChanged(e);
                if (mGrid.mRefreshing || mGrid.DisplayLayout.AutoFitStyle != AutoFitStyle.None) return;
                UltraGridColumn column = e.Column.Tag as UltraGridColumn;
                if (column != null)
                {
                    mGrid.mRefreshing = true;
                    column.Width = e.Column.Width;
                    mGrid.mRefreshing = false;
                }
            }

            protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
            {
                base.OnColumnDisplayIndexChanged(e);
                if (mGrid.mRefreshing) return;
                UltraGridColumn column = e.Column.Tag as UltraGridColumn;
                if (column != null) column.Header.VisiblePosition = e.Column.DisplayIndex - mGrid.mColumnOffset;
            }

            /// <summary>
            /// Every conversion or commit error is dropped silently and the edit is cancelled.
            /// Infragistics' grid reports data errors through its Error event.
            /// </summary>
            protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
            {
                e.ThrowException = false;
                e.Cancel = true;
            }

            // Mouse and keys reach the grid as if the grid itself had them.
            protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); mGrid.OnMouseDown(e); }
            protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); mGrid.OnMouseUp(e); }
            protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); mGrid.OnMouseMove(e); }
            protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); mGrid.OnMouseLeave(e); }
            protected override void OnClick(EventArgs e) { base.OnClick(e); mGrid.OnClick(e); }
            protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); mGrid.OnDoubleClick(e); }
            protected override void OnKeyDown(KeyEventArgs e) { mGrid.OnKeyDown(e); if (!e.Handled) base.OnKeyDown(e); }
            protected override void OnKeyUp(KeyEventArgs e) { mGrid.OnKeyUp(e); if (!e.Handled) base.OnKeyUp(e); }
            protected override void OnKeyPress(KeyPressEventArgs e) { mGrid.OnKeyPress(e); if (!e.Handled) base.OnKeyPress(e); }
            protected override void OnEnter(EventArgs e) { base.OnEnter(e); }
        }
    }

    /// <summary>The element of one grid cell; its context is the cell.</summary>
    public class CellUIElement : UIElement
    {
        internal CellUIElement(UIElement parent, Rectangle rect, UltraGridCell cell) : base(parent, rect, cell) { }
    }

    /// <summary>The element of one row; its context is the row.</summary>
    internal class RowUIElement : UIElement
    {
        internal RowUIElement(UIElement parent, Rectangle rect, UltraGridRow row) : base(parent, rect, row) { }
    }

    /// <summary>The element of one column header; its context is the header.</summary>
    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(UIElement parent, Rectangle rect, ColumnHeader header) : base(parent, rect, header) { }
    }
}
