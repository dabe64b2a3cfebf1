// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinEditors): text, combo,
// check box, colour picker, numeric and track bar editors. Each hosts the plain Windows Forms control that does the
// editing, plus any edit buttons, and raises the editor's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    public class EditorButtonEventArgs : EventArgs
    {
        internal EditorButtonEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; private set; }
    }

    /// <summary>A button shown at the side of an editor; clicking it raises the editor's EditorButtonClick.</summary>
    public class EditorButton
    {
        private Appearance mAppearance;

        public EditorButton()
        {
        }

        public EditorButton(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
        public string Text { get; set; }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }
    }

    public class EditorButtonsCollection : IEnumerable<EditorButton>
    {
        private readonly List<EditorButton> mButtons = new List<EditorButton>();

        internal event EventHandler Changed;

        internal EditorButtonsCollection() { }

        public int Add(EditorButton button)
        {
            mButtons.Add(button);
            Changed?.Invoke(this, EventArgs.Empty);
            return mButtons.Count - 1;
        }

        public void Clear()
        {
            mButtons.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<EditorButton> GetEnumerator() { return mButtons.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mButtons.GetEnumerator(); }
    }

    /// <summary>The common part of the editors: the hosted control, the edit buttons and the value events.</summary>
    public abstract class EditorControlBase : UltraControlBase
    {
        /// <summary>
        /// Only buttons on the right side are kept here, while the suite's editors also take a
        /// ButtonsLeft collection.
        /// </summary>
        private readonly EditorButtonsCollection mButtonsRight = new EditorButtonsCollection();
        private readonly List<Button> mButtonControls = new List<Button>();
        private readonly EmbeddableEditorBase mEditor = new EmbeddableEditorBase();
        private Control mInner;

        protected EditorControlBase()
        {
            mButtonsRight.Changed += delegate { RebuildButtons(); };
            mEditor.ExitingEditMode += delegate
            {
                CommitEdit();
                AfterExitEditMode?.Invoke(this, EventArgs.Empty);
            };
        }

        protected override Size DefaultSize { get { return new Size(100, 21); } }

        public EditorButtonsCollection ButtonsRight { get { return mButtonsRight; } }

        public event EditorButtonEventHandler EditorButtonClick;

        public event EventHandler ValueChanged;

        /// <summary>Raised when the user leaves the editor, after what was typed became the value.</summary>
        public event EventHandler AfterExitEditMode;

        /// <summary>The editor, whose data filter converts values to text and back.</summary>
        public EmbeddableEditorBase Editor { get { return mEditor; } }

        public IEditorDataFilter DataFilter
        {
            get { return mEditor.DataFilter; }
            set { mEditor.DataFilter = value; }
        }

        /// <summary>The plain control that does the editing, filling the space beside the buttons.</summary>
        internal Control Inner
        {
            get { return mInner; }
            set
            {
                mInner = value;
                mInner.Dock = DockStyle.Fill;
                Controls.Add(mInner);
                mInner.BringToFront();
                mInner.KeyDown += (s, e) => OnKeyDown(e);
                mInner.KeyUp += (s, e) => OnKeyUp(e);
                mInner.KeyPress += (s, e) => OnKeyPress(e);
                mInner.MouseDown += (s, e) => OnMouseDown(e);
                mInner.MouseUp += (s, e) => OnMouseUp(e);
                mInner.MouseClick += (s, e) => OnClick(e);
                mInner.DoubleClick += (s, e) => OnDoubleClick(e);
                mInner.Validating += (s, e) => CommitEdit();
                mInner.Leave += (s, e) => AfterExitEditMode?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Writes what is typed to the value.</summary>
        internal virtual void CommitEdit() { }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        protected virtual void OnEditorButtonClick(EditorButtonEventArgs e)
        {
            EditorButtonClick?.Invoke(this, e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (mInner != null) mInner.Font = ResolvedFont;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            foreach (Button b in mButtonControls) b.Enabled = Enabled;
        }

        protected override void OnAppearanceChanged()
        {
            base.OnAppearanceChanged();
            if (mInner == null || PeekAppearance == null) return;
            if (!PeekAppearance.BackColor.IsEmpty && PeekAppearance.BackColor.A == 255) mInner.BackColor = PeekAppearance.BackColor;
            if (!PeekAppearance.ForeColor.IsEmpty) mInner.ForeColor = PeekAppearance.ForeColor;
            if (PeekAppearance.HasFont) mInner.Font = ResolvedFont;
        }

        private void RebuildButtons()
        {
            foreach (Button b in mButtonControls)
            {
                Controls.Remove(b);
                b.Dispose();
            }
            mButtonControls.Clear();
            AddButtons(mButtonsRight, DockStyle.Right);
            if (mInner != null) mInner.BringToFront();
        }

        private void AddButtons(EditorButtonsCollection buttons, DockStyle dock)
        {
            foreach (EditorButton editorButton in buttons)
            {
                EditorButton current = editorButton;
                Button b = new Button();
                b.Text = string.IsNullOrEmpty(current.Text) ? "..." : current.Text;
                b.Image = current.Appearance.ImageValue;
                b.Dock = dock;
                b.Width = Math.Max(22, TextRenderer.MeasureText(b.Text, Font).Width + 8);
                b.TabStop = false;
                b.Enabled = Enabled;
                b.Click += delegate { OnEditorButtonClick(new EditorButtonEventArgs(current)); };
                mButtonControls.Add(b);
                Controls.Add(b);
            }
        }

        /// <summary>The text of <paramref name="value"/> through the data filter.</summary>
        internal string ToDisplay(object value)
        {
            object converted;
            if (EditorDataFilterConvertArgs.Apply(mEditor.DataFilter, ConversionDirection.EditorToDisplay, value, typeof(string), this, out converted))
            {
                return converted == null ? string.Empty : converted.ToString();
            }
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The value that <paramref name="text"/> stands for, through the data filter; the text itself without one.</summary>
        internal object FromDisplay(string text, Type type)
        {
            object converted;
            if (EditorDataFilterConvertArgs.Apply(mEditor.DataFilter, ConversionDirection.DisplayToEditor, text, type, this, out converted))
            {
                return converted;
            }
            return text;
        }
    }

    /// <summary>A single or multi line text editor with optional edit buttons.</summary>
    public class UltraTextEditor : EditorControlBase
    {
        private readonly TextBox mTextBox = new TextBox();
        private object mValue;
        private bool mSetting;

        public UltraTextEditor()
        {
            mTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Inner = mTextBox;
            mTextBox.TextChanged += delegate
            {
                if (mSetting) return;
                base.Text = mTextBox.Text;
                OnTextChanged(EventArgs.Empty);
            };
        }

        public override string Text
        {
            get { return mTextBox.Text; }
            set
            {
                mSetting = true;
                try
                {
                    mTextBox.Text = value ?? string.Empty;
                    base.Text = mTextBox.Text;
                }
                finally
                {
                    mSetting = false;
                }
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>The edited value: what the data filter makes of the text, or the text.</summary>
        public object Value
        {
            get
            {
                if (DataFilter == null) return Text;
                return mValue;
            }
            set
            {
                mValue = value;
                Text = ToDisplay(value);
                OnValueChanged(EventArgs.Empty);
            }
        }

        internal override void CommitEdit()
        {
            if (DataFilter != null) mValue = FromDisplay(Text, typeof(object));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!mSetting && DataFilter == null) OnValueChanged(EventArgs.Empty);
        }

        public bool ReadOnly { get { return mTextBox.ReadOnly; } set { mTextBox.ReadOnly = value; } }
        public bool Multiline { get { return mTextBox.Multiline; } set { mTextBox.Multiline = value; } }
        public bool AcceptsTab { get { return mTextBox.AcceptsTab; } set { mTextBox.AcceptsTab = value; } }

        /// <summary>Shows that the text goes on beyond the box; the stand-in lets the box scroll instead.</summary>
        public bool ShowOverflowIndicator { get; set; }

        public void SelectAll() { mTextBox.SelectAll(); }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            mTextBox.Focus();
        }
    }

    /// <summary>A drop down list of value list items; the value is the data value of the selected item.</summary>
    public class UltraComboEditor : EditorControlBase
    {
        private readonly ComboBox mCombo = new ComboBox();
        private readonly ValueList mValueList = new ValueList();
        private int mItemCount = -1;

        public UltraComboEditor()
        {
            mCombo.DropDownStyle = ComboBoxStyle.DropDown;
            Inner = mCombo;
            mCombo.SelectedIndexChanged += delegate { OnValueChanged(EventArgs.Empty); };
            mCombo.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
            mCombo.DropDown += delegate { SyncItems(); };
        }

        public ValueListItemsCollection Items { get { SyncItems(); return mValueList.ValueListItems; } }

        internal ValueList ValueList { get { return mValueList; } }

        public int SelectedIndex
        {
            get { SyncItems(); return mCombo.SelectedIndex; }
            set { SyncItems(); mCombo.SelectedIndex = value; }
        }

        public override string Text
        {
            get { return mCombo.Text; }
            set { mCombo.Text = value; }
        }

        /// <summary>Shows the items added since the list was last shown.</summary>
        private void SyncItems()
        {
            ValueListItemsCollection items = mValueList.ValueListItems;
            // The list is filled again only when the item count changes, so an item whose text
            // changes while the count stays the same keeps its old text in the list. The suite's
            // combo editor shows its value list as it stands.
            if (items.Count == mItemCount && mCombo.Items.Count == items.Count) return;
            int selected = mCombo.SelectedIndex;
            mCombo.BeginUpdate();
            mCombo.Items.Clear();
            foreach (ValueListItem item in items) mCombo.Items.Add(item.ToString());
            mCombo.EndUpdate();
            mItemCount = items.Count;
            if (selected < mCombo.Items.Count) mCombo.SelectedIndex = selected;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SyncItems();
        }
    }

    /// <summary>A check box with text and an appearance for the checked state.</summary>
    public class UltraCheckEditor : EditorControlBase
    {
        private readonly CheckBox mCheck = new CheckBox();
        private Appearance mCheckedAppearance;

        public UltraCheckEditor()
        {
            mCheck.AutoSize = false;
            mCheck.BackColor = Color.Transparent;
            Inner = mCheck;
            mCheck.CheckedChanged += delegate
            {
                OnCheckedChanged(EventArgs.Empty);
                OnValueChanged(EventArgs.Empty);
            };
        }

        public event EventHandler CheckedChanged;

        public bool Checked { get { return mCheck.Checked; } set { mCheck.Checked = value; } }

        public ContentAlignment CheckAlign { get { return mCheck.CheckAlign; } set { mCheck.CheckAlign = value; } }

        /// <summary>
        /// The checked appearance is only stored, and nothing in this stub applies it. The suite's
        /// check editor draws itself with this appearance while it is checked.
        /// </summary>
        public Appearance CheckedAppearance { get { return mCheckedAppearance ?? (mCheckedAppearance = new Appearance()); } set { mCheckedAppearance = value; } }

        public Color ImageTransparentColor { get; set; }

        public override string Text
        {
            get { return mCheck.Text; }
            set { mCheck.Text = value; base.Text = value; }
        }

        private void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        protected override void OnAppearanceChanged()
        {
            base.OnAppearanceChanged();
            if (PeekAppearance != null)
            {
                mCheck.TextAlign = PeekAppearance.TextAlignment(ContentAlignment.MiddleLeft);
                mCheck.Image = PeekAppearance.ImageValue;
            }
        }
    }

    /// <summary>Shows a colour and lets the user pick another from the colour dialog.</summary>
    public class UltraColorPicker : EditorControlBase
    {
        private readonly Panel mSwatch = new Panel();
        private Color mColor = Color.Black;

        public UltraColorPicker()
        {
            mSwatch.Paint += PaintSwatch;
            mSwatch.Click += delegate { PickColor(); };
            Inner = mSwatch;
            // This stub adds a Pick button that opens the Windows colour dialog, whereas the
            // suite's colour picker drops down its own palette of custom, web and system colours.
            ButtonsRight.Add(new EditorButton("Pick"));
        }

        public Color Color
        {
            get { return mColor; }
            set
            {
                if (mColor == value) return;
                mColor = value;
                mSwatch.Invalidate();
                OnValueChanged(EventArgs.Empty);
            }
        }

        protected override void OnEditorButtonClick(EditorButtonEventArgs e)
        {
            base.OnEditorButtonClick(e);
            PickColor();
        }

        private void PickColor()
        {
            if (!Enabled) return;
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = mColor;
                dialog.FullOpen = true;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) Color = dialog.Color;
            }
        }

        private void PaintSwatch(object sender, PaintEventArgs e)
        {
            Rectangle r = mSwatch.ClientRectangle;
            r.Inflate(-2, -2);
            if (mColor.A < 255) ControlPaint.DrawGrid(e.Graphics, r, new Size(4, 4), Color.White);
            using (SolidBrush brush = new SolidBrush(mColor)) e.Graphics.FillRectangle(brush, r);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
        }
    }

    public enum NumericType { Integer, Double }

    /// <summary>A numeric editor with spin buttons, between MinValue and MaxValue.</summary>
    public class UltraNumericEditor : EditorControlBase
    {
        private readonly NumericUpDown mUpDown = new NumericUpDown();
        private NumericType mNumericType;

        public UltraNumericEditor()
        {
            mUpDown.Minimum = int.MinValue;
            mUpDown.Maximum = int.MaxValue;
            Inner = mUpDown;
            mUpDown.ValueChanged += delegate { OnValueChanged(EventArgs.Empty); };
        }

        public NumericType NumericType
        {
            get { return mNumericType; }
            set
            {
                mNumericType = value;
                mUpDown.DecimalPlaces = value == NumericType.Integer ? 0 : 3;
            }
        }

        public object MinValue
        {
            get { return ToNumber(mUpDown.Minimum); }
            set { mUpDown.Minimum = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        public object MaxValue
        {
            get { return ToNumber(mUpDown.Maximum); }
            set { mUpDown.Maximum = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>The number, as an int, double or decimal after NumericType.</summary>
        public object Value
        {
            get { return ToNumber(mUpDown.Value); }
            set
            {
                decimal d = value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                mUpDown.Value = Math.Max(mUpDown.Minimum, Math.Min(mUpDown.Maximum, d));
            }
        }

        internal override void CommitEdit()
        {
            mUpDown.Validate();
        }

        private object ToNumber(decimal d)
        {
            if (mNumericType == NumericType.Double) return (double)d;
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, d));
        }
    }

    public enum TrackBarViewStyle { Default, VS2010 }

    /// <summary>A slider between MinValue and MaxValue.</summary>
    public class UltraTrackBar : EditorControlBase
    {
        private readonly TrackBar mTrackBar = new TrackBar();

        public UltraTrackBar()
        {
            mTrackBar.TickStyle = TickStyle.None;
            mTrackBar.AutoSize = false;
            Inner = mTrackBar;
            mTrackBar.ValueChanged += delegate { OnValueChanged(EventArgs.Empty); };
        }

        /// <summary>
        /// The view style is only stored, and nothing in this stub reads it, whereas in the suite
        /// it selects how the track bar is drawn.
        /// </summary>
        public TrackBarViewStyle ViewStyle { get; set; }

        public int MinValue { get { return mTrackBar.Minimum; } set { mTrackBar.Minimum = value; } }

        public int MaxValue { get { return mTrackBar.Maximum; } set { mTrackBar.Maximum = value; } }

        public int SmallChange { get { return mTrackBar.SmallChange; } set { mTrackBar.SmallChange = value; } }

        public int Value
        {
            get { return mTrackBar.Value; }
            set { mTrackBar.Value = Math.Max(mTrackBar.Minimum, Math.Min(mTrackBar.Maximum, value)); }
        }
    }

    /// <summary>Lets a grid cell be shown and edited by a hosted control. The options form only declares one; the stand-in
    /// grid edits such cells as text.</summary>
    public class UltraControlContainerEditor : Component
    {
        public UltraControlContainerEditor(IContainer container)
        {
            if (container != null) container.Add(this);
        }
    }
}
