// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinTabControl): a tab control
// whose tabs each show a page control, with a shared page whose controls show on every tab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    public enum UltraTabControlStyle { Default, SingleRow }

    /// <summary>The page a tab shows.</summary>
    public class UltraTabPageControl : Panel
    {
        internal UltraTab Tab { get; set; }
    }

    /// <summary>The page whose controls show on every tab.</summary>
    public class UltraTabSharedControlsPage : Panel
    {
    }

    public class UltraTab
    {
        private string mText;
        private UltraTabPageControl mTabPage;

        public UltraTab() : this(string.Empty) { }

        public UltraTab(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public string Text { get { return mText ?? Key; } set { mText = value; Invalidate(); } }


        public UltraTabPageControl TabPage
        {
            get { return mTabPage; }
            set
            {
                mTabPage = value;
                if (value != null) value.Tab = this;
                Invalidate();
            }
        }

        public int Index { get { return TabControl == null ? -1 : TabControl.Tabs.IndexOf(this); } }

        internal UltraTabControl TabControl { get; set; }

        internal Rectangle Bounds { get; set; }

        private void Invalidate()
        {
            if (TabControl != null) TabControl.OnTabsChanged();
        }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>
    {
        private readonly List<UltraTab> mTabs = new List<UltraTab>();
        private readonly UltraTabControl mControl;

        internal UltraTabsCollection(UltraTabControl control) { mControl = control; }

        public int Count { get { return mTabs.Count; } }
        public UltraTab this[int index] { get { return mTabs[index]; } }
        public UltraTab this[string key]
        {
            get
            {
                foreach (UltraTab t in mTabs) if (t.Key == key) return t;
                throw new ArgumentException("No tab with key " + key);
            }
        }

        internal int IndexOf(UltraTab tab) { return mTabs.IndexOf(tab); }

        internal void Add(UltraTab tab)
        {
            tab.TabControl = mControl;
            mTabs.Add(tab);
            mControl.OnTabsChanged();
        }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab t in tabs) Add(t);
        }

        public IEnumerator<UltraTab> GetEnumerator() { return new List<UltraTab>(mTabs).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTabControl : UltraControlBase
    {
        private const int RowHeight = 20;
        private int mHeaderHeight = RowHeight + 2;
        private readonly UltraTabsCollection mTabs;
        private UltraTab mSelectedTab;
        private UltraTabSharedControlsPage mSharedControlsPage;

        public UltraTabControl()
        {
            mTabs = new UltraTabsCollection(this);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override Size DefaultSize { get { return new Size(200, 150); } }

        public UltraTabsCollection Tabs { get { return mTabs; } }

        public UltraTabControlStyle Style { get; set; }

        public UltraTabSharedControlsPage SharedControlsPage
        {
            get { return mSharedControlsPage; }
            set
            {
                mSharedControlsPage = value;
                ShowSelectedPage();
            }
        }

        public UltraTab SelectedTab
        {
            get
            {
                if (mSelectedTab == null || mSelectedTab.TabControl != this)
                {
                    foreach (UltraTab t in mTabs) return t;
                    return null;
                }
                return mSelectedTab;
            }
            set
            {
                mSelectedTab = value;
                ShowSelectedPage();
            }
        }

        /// <summary>The tab that has the focus: the selected tab.</summary>
        public UltraTab ActiveTab
        {
            // This stub makes ActiveTab the same as SelectedTab, so setting it switches the shown
            // page; in Infragistics the active tab is the one with the keyboard focus and can
            // differ from the selected tab.
            get { return SelectedTab; }
            set { SelectedTab = value; }
        }

        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = ClientRectangle;
                return new Rectangle(r.X + 1, r.Y + mHeaderHeight, Math.Max(0, r.Width - 2), Math.Max(0, r.Height - mHeaderHeight - 1));
            }
        }

        internal void OnTabsChanged()
        {
            ShowSelectedPage();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is UltraTabPageControl || e.Control is UltraTabSharedControlsPage) ShowSelectedPage();
        }

        /// <summary>Shows the selected tab's page (inside the shared page, behind its controls) and hides the others.</summary>
        private void ShowSelectedPage()
        {
            UltraTab selected = SelectedTab;
            Control host = this;
            if (mSharedControlsPage != null)
            {
                if (mSharedControlsPage.Parent != this) Controls.Add(mSharedControlsPage);
                mSharedControlsPage.Dock = DockStyle.Fill;
                mSharedControlsPage.Visible = true;
                host = mSharedControlsPage;
            }
            foreach (UltraTab tab in mTabs)
            {
                UltraTabPageControl page = tab.TabPage;
                if (page == null) continue;
                if (page.Parent != host) host.Controls.Add(page);
                page.Dock = DockStyle.Fill;
                page.Visible = tab == selected;
                if (tab == selected) page.SendToBack();
            }
            LayoutTabs();
            Invalidate();
        }

        /// <summary>Places the tabs in a row; those that do not fit the width wrap to further rows, unless the style keeps one row.</summary>
        private void LayoutTabs()
        {
            int x = 2, y = 2;
            foreach (UltraTab tab in mTabs)
            {
                int w = TextRenderer.MeasureText(tab.Text ?? string.Empty, Font).Width + 16;
                if (Style != UltraTabControlStyle.SingleRow && x > 2 && x + w > Width - 2)
                {
                    x = 2;
                    y += RowHeight;
                }
                tab.Bounds = new Rectangle(x, y, w, RowHeight);
                x += w;
            }
            if (mHeaderHeight != y + RowHeight)
            {
                mHeaderHeight = y + RowHeight;
                PerformLayout();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutTabs();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            LayoutTabs();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Appearance.DrawBackground(e.Graphics, ClientRectangle, Enabled);
            Rectangle body = new Rectangle(0, mHeaderHeight - 1, Width - 1, Height - mHeaderHeight);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, body);
            UltraTab selected = SelectedTab;
            foreach (UltraTab tab in mTabs)
            {
                if (tab.Bounds.IsEmpty) continue;
                Rectangle r = tab.Bounds;
                if (tab == selected) r = new Rectangle(r.X, r.Y - 2, r.Width, r.Height + 3);
                e.Graphics.FillRectangle(tab == selected ? SystemBrushes.Window : SystemBrushes.Control, r);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width, r.Height - (tab == selected ? 1 : 0));
                TextRenderer.DrawText(e.Graphics, tab.Text, Font, r, ResolvedForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (UltraTab tab in mTabs)
            {
                if (tab.Bounds.Contains(e.Location))
                {
                    SelectedTab = tab;
                    break;
                }
            }
        }
    }
}
