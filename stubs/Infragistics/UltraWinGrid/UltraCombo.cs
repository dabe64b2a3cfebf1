// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): the grid combo, an
// editor whose drop down lists the rows of its data source. The value is the value member of the chosen row; the
// text is its display member.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Builds the combo from a text box, a drop button and one button per entry in ButtonsRight,
    /// which are rebuilt whenever that collection changes. The drop button raises BeforeDropDown
    /// and, unless it is cancelled, opens a list of the first band's visible rows. Clicking or
    /// activating an item sets SelectedRow, which writes that row's display member, or its value
    /// member when no display member is set, into the text.
    /// </summary>
    public class UltraCombo : UltraGridBase
    {
        private readonly TextBox mText = new TextBox();
        private readonly Button mDropButton = new Button();
        private readonly EditorButtonsCollection mButtonsRight = new EditorButtonsCollection();
        private readonly List<Button> mEditorButtons = new List<Button>();
        private UltraComboStyle mDropDownStyle;
        private UltraGridRow mSelectedRow;
        private ToolStripDropDown mDropDown;

        public UltraCombo()
        {
            mDropButton.Text = "\u25BC";
            mDropButton.Font = new Font(FontFamily.GenericSansSerif, 6f);
            mDropButton.Dock = DockStyle.Right;
            mDropButton.Width = 18;
            mDropButton.TabStop = false;
            mDropButton.Click += delegate { ToggleDropDown(); };
            mText.Dock = DockStyle.Fill;
            mText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            mText.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
            mText.KeyDown += (s, e) => OnKeyDown(e);
            mText.MouseUp += (s, e) => OnClick(e);
            Controls.Add(mText);
            Controls.Add(mDropButton);
            mButtonsRight.Changed += delegate { RebuildButtons(); };
        }

        protected override Size DefaultSize { get { return new Size(100, 21); } }

        public EditorButtonsCollection ButtonsRight { get { return mButtonsRight; } }

        public event EditorButtonEventHandler EditorButtonClick;

        public event CancelEventHandler BeforeDropDown;

        /// <summary>
        /// Stored but never read, so in this stub it draws no border, unlike Infragistics, where it
        /// sets how the control's border is drawn.
        /// </summary>
        public UIElementBorderStyle BorderStyle { get; set; }

        public string ValueMember { get; set; }

        public string DisplayMember { get; set; }

        public int DropDownWidth { get; set; }

        public UltraComboStyle DropDownStyle
        {
            get { return mDropDownStyle; }
            set
            {
                mDropDownStyle = value;
                mText.ReadOnly = value == UltraComboStyle.DropDownList;
                mText.BackColor = SystemColors.Window;
            }
        }

        public override string Text
        {
            get { return mText.Text; }
            set { mText.Text = value ?? string.Empty; }
        }

        /// <summary>The row chosen in the drop down.</summary>
        internal UltraGridRow SelectedRow
        {
            get { return mSelectedRow; }
            set
            {
                mSelectedRow = value;
                mText.Text = value == null ? string.Empty : Convert.ToString(CellValue(value, DisplayMember ?? ValueMember));
            }
        }

        /// <summary>The rows as value (value member) and text (display member) pairs, for cells that this combo edits.</summary>
        internal ValueList CreateValueList()
        {
            ValueList list = new ValueList();
            foreach (UltraGridRow row in Rows)
            {
                list.ValueListItems.Add(CellValue(row, ValueMember), Convert.ToString(CellValue(row, DisplayMember ?? ValueMember)));
            }
            return list;
        }

        private static object CellValue(UltraGridRow row, string key)
        {
            if (string.IsNullOrEmpty(key) || !row.Band.Columns.Exists(key)) return row.ListObject;
            return row.Cells[key].Value;
        }

        private void RebuildButtons()
        {
            foreach (Button b in mEditorButtons)
            {
                Controls.Remove(b);
                b.Dispose();
            }
            mEditorButtons.Clear();
            foreach (EditorButton editorButton in mButtonsRight)
            {
                EditorButton current = editorButton;
                Button b = new Button();
                b.Text = string.IsNullOrEmpty(current.Text) ? "..." : current.Text;
                b.Dock = DockStyle.Right;
                b.Width = Math.Max(22, TextRenderer.MeasureText(b.Text, Font).Width + 8);
                b.TabStop = false;
                b.Click += delegate { EditorButtonClick?.Invoke(this, new EditorButtonEventArgs(current)); };
                mEditorButtons.Add(b);
                Controls.Add(b);
            }
            mText.BringToFront();
        }

        private void ToggleDropDown()
        {
            if (mDropDown != null && mDropDown.Visible)
            {
                mDropDown.Close();
                return;
            }
            CancelEventArgs e = new CancelEventArgs();
            BeforeDropDown?.Invoke(this, e);
            if (e.Cancel) return;
            // The drop down here is a plain list view, unlike Infragistics, whose drop down is a
            // grid of the combo's rows.
            ListView list = new ListView();
            list.View = System.Windows.Forms.View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            list.MultiSelect = false;
            UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null;
            List<UltraGridColumn> columns = band == null ? new List<UltraGridColumn>() : band.VisibleColumns;
            foreach (UltraGridColumn c in columns) list.Columns.Add(c.Header.Caption, Math.Max(40, c.Width));
            list.HeaderStyle = band != null && band.ColHeadersVisible ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
            foreach (UltraGridRow row in Rows)
            {
                if (row.Hidden) continue;
                ListViewItem item = new ListViewItem(columns.Count > 0 ? row.Cells[columns[0]].Text : Convert.ToString(row.ListObject));
                for (int i = 1; i < columns.Count; i++) item.SubItems.Add(row.Cells[columns[i]].Text);
                item.Tag = row;
                item.Selected = row == mSelectedRow;
                list.Items.Add(item);
            }
            int width = Math.Max(DropDownWidth > 0 ? DropDownWidth : Width, 100);
            list.Size = new Size(width, Math.Min(300, 24 + 18 * Math.Max(1, list.Items.Count)));
            list.ItemActivate += delegate
            {
                if (list.SelectedItems.Count == 1) SelectedRow = (UltraGridRow)list.SelectedItems[0].Tag;
                mDropDown.Close();
            };
            list.MouseClick += delegate
            {
                if (list.SelectedItems.Count == 1) SelectedRow = (UltraGridRow)list.SelectedItems[0].Tag;
                mDropDown.Close();
            };
            mDropDown = new ToolStripDropDown();
            mDropDown.Padding = Padding.Empty;
            ToolStripControlHost host = new ToolStripControlHost(list);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            mDropDown.Items.Add(host);
            mDropDown.Show(this, new Point(0, Height));
        }
    }
}
