// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinToolbars): the toolbars
// manager, its ribbon and toolbars, and the dock areas that show them. The ribbon shows as a strip of tab buttons
// over a tool strip of the selected tab's groups; toolbars show as tool strips; popup tools as drop down menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);
    public delegate void BeforeToolbarListDropdownEventHandler(object sender, BeforeToolbarListDropdownEventArgs e);
    public delegate void QuickAccessToolbarModifiedEventHandler(object sender, QuickAccessToolbarModifiedEventArgs e);
    public delegate void BeforeRibbonTabSelectedEventHandler(object sender, BeforeRibbonTabSelectedEventArgs e);

    public class BeforeToolDropdownEventArgs : CancelEventArgs
    {
        internal BeforeToolDropdownEventArgs() { }
    }

    public class BeforeToolbarListDropdownEventArgs : CancelEventArgs
    {
        internal BeforeToolbarListDropdownEventArgs() { }
    }

    public class QuickAccessToolbarModifiedEventArgs : EventArgs
    {
        internal QuickAccessToolbarModifiedEventArgs() { }
    }

    public class BeforeRibbonTabSelectedEventArgs : CancelEventArgs
    {
        internal BeforeRibbonTabSelectedEventArgs(RibbonTab tab) { Tab = tab; }
        public RibbonTab Tab { get; private set; }
    }

    /// <summary>The element of the ribbon's application menu button (for draw filters).</summary>
    public class ApplicationMenuButtonUIElement : UIElement
    {
        internal ApplicationMenuButtonUIElement(UIElement parent, Rectangle rect) : base(parent, rect, null) { }
    }

    public class ToolbarSettings
    {
        private Appearance mAppearance;

        internal ToolbarSettings() { }

        /// <summary>
        /// These three flags are only stored: the stub offers no customize dialog and no floating
        /// or hiding of toolbars, which Infragistics allows or forbids by them.
        /// </summary>
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public GrabHandleStyle GrabHandleStyle { get; set; }
        public bool ForceSerialization { get; set; }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }
    }

    public class MenuSettings
    {
        internal MenuSettings() { }

        public bool ForceSerialization { get; set; }
    }

    public class UltraToolbar
    {
        private readonly ToolsCollection mTools;

        public UltraToolbar(string key)
        {
            Key = key;
            mTools = new ToolsCollection(this);
        }

        public string Key { get; private set; }
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }

        /// <summary>The tools that belong to this toolbar itself.</summary>
        public ToolsCollection NonInheritedTools { get { return mTools; } }

        internal UltraToolbarsManager Manager { get; set; }
    }

    public class UltraToolbarsCollection : IEnumerable<UltraToolbar>
    {
        private readonly List<UltraToolbar> mToolbars = new List<UltraToolbar>();
        private readonly UltraToolbarsManager mManager;

        internal UltraToolbarsCollection(UltraToolbarsManager manager) { mManager = manager; }

        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar t in toolbars)
            {
                t.Manager = mManager;
                mToolbars.Add(t);
            }
            mManager.OnChanged();
        }

        public IEnumerator<UltraToolbar> GetEnumerator() { return mToolbars.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mToolbars.GetEnumerator(); }
    }

    public class RibbonGroup
    {
        private readonly ToolsCollection mTools;

        public RibbonGroup(string key)
        {
            Key = key;
            mTools = new ToolsCollection(this);
        }

        internal string Key { get; private set; }
        public string Caption { get; set; }
        public RibbonGroupLayoutAlignment LayoutAlignment { get; set; }
        public ToolsCollection Tools { get { return mTools; } }

        internal RibbonTab Tab { get; set; }

        internal UltraToolbarsManager Manager { get { return Tab == null ? null : Tab.Manager; } }
    }

    public class RibbonGroupCollection : IEnumerable<RibbonGroup>
    {
        private readonly List<RibbonGroup> mGroups = new List<RibbonGroup>();
        private readonly RibbonTab mTab;

        internal RibbonGroupCollection(RibbonTab tab) { mTab = tab; }

        public RibbonGroup this[string key]
        {
            get
            {
                foreach (RibbonGroup g in mGroups) if (g.Key == key) return g;
                throw new ArgumentException("No ribbon group with key " + key);
            }
        }

        public void AddRange(RibbonGroup[] groups)
        {
            foreach (RibbonGroup g in groups)
            {
                g.Tab = mTab;
                mGroups.Add(g);
            }
            if (mTab.Manager != null) mTab.Manager.OnChanged();
        }

        public IEnumerator<RibbonGroup> GetEnumerator() { return mGroups.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mGroups.GetEnumerator(); }
    }

    public class RibbonTab
    {
        private readonly RibbonGroupCollection mGroups;

        public RibbonTab(string key)
        {
            Key = key;
            mGroups = new RibbonGroupCollection(this);
        }

        public string Key { get; private set; }
        public string Caption { get; set; }
        public int MergeOrder { get; set; }
        public ContextualTabGroup ContextualTabGroup { get; set; }
        public RibbonGroupCollection Groups { get { return mGroups; } }

        internal UltraToolbarsManager Manager { get; set; }
    }

    public class RibbonTabCollection : IEnumerable<RibbonTab>
    {
        private readonly List<RibbonTab> mTabs = new List<RibbonTab>();
        private readonly Ribbon mRibbon;

        internal RibbonTabCollection(Ribbon ribbon) { mRibbon = ribbon; }

        public RibbonTab this[string key]
        {
            get
            {
                RibbonTab tab = Find(key);
                if (tab == null) throw new ArgumentException("No ribbon tab with key " + key);
                return tab;
            }
        }

        public bool Exists(string key) { return Find(key) != null; }

        public void AddRange(RibbonTab[] tabs)
        {
            foreach (RibbonTab t in tabs)
            {
                t.Manager = mRibbon.Manager;
                mTabs.Add(t);
            }
            mRibbon.Manager.OnChanged();
        }

        internal RibbonTab Find(string key)
        {
            foreach (RibbonTab t in mTabs) if (t.Key == key) return t;
            return null;
        }

        public IEnumerator<RibbonTab> GetEnumerator() { return mTabs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mTabs.GetEnumerator(); }
    }

    public class ContextualTabGroup
    {
        private Appearance mCaptionAppearance;

        internal ContextualTabGroup(string key) { Key = key; }

        internal string Key { get; private set; }
        public Appearance CaptionAppearance { get { return mCaptionAppearance ?? (mCaptionAppearance = new Appearance()); } set { mCaptionAppearance = value; } }
    }

    public class ContextualTabGroupsCollection : IEnumerable<ContextualTabGroup>
    {
        private readonly List<ContextualTabGroup> mGroups = new List<ContextualTabGroup>();

        internal ContextualTabGroupsCollection() { }

        public ContextualTabGroup this[string key]
        {
            get
            {
                foreach (ContextualTabGroup g in mGroups) if (g.Key == key) return g;
                throw new ArgumentException("No contextual tab group with key " + key);
            }
        }

        public ContextualTabGroup Add(string key)
        {
            ContextualTabGroup group = new ContextualTabGroup(key);
            mGroups.Add(group);
            return group;
        }

        public bool Exists(string key)
        {
            foreach (ContextualTabGroup g in mGroups) if (g.Key == key) return true;
            return false;
        }

        public IEnumerator<ContextualTabGroup> GetEnumerator() { return mGroups.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mGroups.GetEnumerator(); }
    }

    public class ApplicationMenu
    {
        private bool mVisible = true;
        private readonly Ribbon mRibbon;

        internal ApplicationMenu(Ribbon ribbon) { mRibbon = ribbon; }

        /// <summary>
        /// The setter only stores the flag and asks for a rebuild: BuildRibbon never creates an
        /// application menu button, so nothing visible changes, whereas the Infragistics ribbon
        /// shows or hides its application menu button by this value.
        /// </summary>
        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; mRibbon.Manager.OnChanged(); }
        }
    }

    public class Ribbon
    {
        private readonly RibbonTabCollection mTabs;
        private readonly ContextualTabGroupsCollection mContextualTabGroups = new ContextualTabGroupsCollection();
        private readonly ApplicationMenu mApplicationMenu;
        private bool mVisible;
        private RibbonTab mSelectedTab;

        internal Ribbon(UltraToolbarsManager manager)
        {
            Manager = manager;
            mTabs = new RibbonTabCollection(this);
            mApplicationMenu = new ApplicationMenu(this);
        }

        internal UltraToolbarsManager Manager { get; private set; }

        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; Manager.OnChanged(); }
        }

        public RibbonTabCollection Tabs { get { return mTabs; } }

        /// <summary>The tabs that belong to this ribbon itself.</summary>
        public RibbonTabCollection NonInheritedRibbonTabs { get { return mTabs; } }

        public ContextualTabGroupsCollection ContextualTabGroups { get { return mContextualTabGroups; } }

        public ApplicationMenu ApplicationMenu { get { return mApplicationMenu; } }

        public Image ApplicationMenuButtonImage { get; set; }

        /// <summary>The tab whose groups are shown; the first visible tab until one is chosen.</summary>
        public RibbonTab SelectedTab
        {
            get
            {
                if (mSelectedTab != null && mTabs.Find(mSelectedTab.Key) != null) return mSelectedTab;
                foreach (RibbonTab t in mTabs) return t;
                return null;
            }
            set
            {
                mSelectedTab = value;
                Manager.OnChanged();
            }
        }
    }

    /// <summary>Holds the tools, toolbars and ribbon of a form and shows them in the form's dock areas.</summary>
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private readonly RootToolsCollection mTools;
        private readonly UltraToolbarsCollection mToolbars;
        private readonly Ribbon mRibbon;
        private readonly OptionSetCollection mOptionSets = new OptionSetCollection();
        private readonly ToolbarSettings mToolbarSettings = new ToolbarSettings();
        private readonly MenuSettings mMenuSettings = new MenuSettings();
        private readonly List<UltraToolbarsDockArea> mDockAreas = new List<UltraToolbarsDockArea>();
        private Appearance mAppearance;
        private bool mEnabled = true;
        private int mInit;

        private UltraToolbarsManager()
        {
            mTools = new RootToolsCollection(this);
            mToolbars = new UltraToolbarsCollection(this);
            mRibbon = new Ribbon(this);
            ImageSizeLarge = new Size(32, 32);
        }

        public UltraToolbarsManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public RootToolsCollection Tools { get { return mTools; } }
        public UltraToolbarsCollection Toolbars { get { return mToolbars; } }
        public Ribbon Ribbon { get { return mRibbon; } }
        public OptionSetCollection OptionSets { get { return mOptionSets; } }
        public ToolbarSettings ToolbarSettings { get { return mToolbarSettings; } }
        public MenuSettings MenuSettings { get { return mMenuSettings; } }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }
        public int DesignerFlags { get; set; }
        /// <summary>
        /// This value is never read in this stub, so no dock areas are made for the container; a
        /// dock area shows the manager only when its own ToolbarsManager is set, whereas
        /// Infragistics creates its dock areas inside this container.
        /// </summary>
        public ContainerControl DockWithinContainer { get; set; }
        public Type DockWithinContainerBaseType { get; set; }
        public Size ImageSizeLarge { get; set; }
        public bool Office2007UICompatibility { get; set; }
        public int ShowFullMenusDelay { get; set; }
        /// <summary>
        /// Style is stored, but the stub's plain tool strips ignore it, whereas Infragistics draws
        /// its toolbars and ribbon in the chosen style.
        /// </summary>
        public ToolbarStyle Style { get; set; }

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                mEnabled = value;
                foreach (UltraToolbarsDockArea area in mDockAreas) area.Enabled = value;
            }
        }

        public event ToolClickEventHandler ToolClick;
        public event BeforeToolDropdownEventHandler BeforeToolDropdown;
        /// <summary>
        /// This stub never raises BeforeToolbarListDropdown or QuickAccessToolbarModified, as it
        /// has no toolbar list drop down and no quick access toolbar; Infragistics raises them when
        /// those are opened or changed.
        /// </summary>
        public event BeforeToolbarListDropdownEventHandler BeforeToolbarListDropdown;
        public event QuickAccessToolbarModifiedEventHandler QuickAccessToolbarModified;
        public event BeforeRibbonTabSelectedEventHandler BeforeRibbonTabSelected;

        internal void RaiseToolClick(ToolClickEventArgs e)
        {
            ToolClick?.Invoke(this, e);
        }

        /// <summary>Raises BeforeToolDropdown; false when a handler cancels the drop down.</summary>
        internal bool RaiseBeforeToolDropdown()
        {
            BeforeToolDropdownEventArgs e = new BeforeToolDropdownEventArgs();
            BeforeToolDropdown?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>The user clicked a tab: selects it unless a BeforeRibbonTabSelected handler cancels.</summary>
        internal void SelectTabByUser(RibbonTab tab)
        {
            BeforeRibbonTabSelectedEventArgs e = new BeforeRibbonTabSelectedEventArgs(tab);
            BeforeRibbonTabSelected?.Invoke(this, e);
            if (!e.Cancel) mRibbon.SelectedTab = tab;
        }

        /// <summary>Shows the popup menu tool <paramref name="key"/> as a context menu at <paramref name="screenPoint"/>.</summary>
        public void ShowPopup(string key, Point screenPoint)
        {
            PopupMenuTool popup = mTools.Find(key) as PopupMenuTool;
            if (popup == null) throw new ArgumentException("The manager has no popup menu tool with key " + key);
            if (!RaiseBeforeToolDropdown()) return;
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripBuilder.FillMenu(menu.Items, popup.Tools, this);
            menu.Closed += delegate { menu.BeginInvoke((MethodInvoker)menu.Dispose); };
            menu.Show(screenPoint);
        }

        /// <summary>Shows the merged tools again.</summary>
        public void RefreshMerge()
        {
            OnChanged();
        }

        /// <summary>Writes each tool's visibility and checked state.</summary>
        public void SaveAsBinary(string fileName, bool saveUserCustomizations)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(mTools.Count);
                foreach (ToolBase tool in mTools)
                {
                    w.Write(tool.Key);
                    w.Write(tool.SharedProps.Visible);
                    StateButtonTool state = tool as StateButtonTool;
                    w.Write(state != null && state.Checked);
                }
            }
        }

        /// <summary>Restores what SaveAsBinary wrote for the tools that still exist.</summary>
        public void LoadFromBinary(string fileName)
        {
            // This reads only the format that this stub's SaveAsBinary writes, so a layout file
            // saved by Infragistics itself is not understood; apart from visibility and checked
            // state, tools, toolbars and the ribbon are left as they are.
            using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
            {
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = r.ReadString();
                    bool visible = r.ReadBoolean();
                    bool isChecked = r.ReadBoolean();
                    ToolBase tool = mTools.Find(key);
                    if (tool == null) continue;
                    tool.SharedProps.Visible = visible;
                    StateButtonTool state = tool as StateButtonTool;
                    if (state != null && state.Checked != isChecked) state.Checked = isChecked;
                }
            }
        }

        internal void Register(UltraToolbarsDockArea area)
        {
            if (!mDockAreas.Contains(area)) mDockAreas.Add(area);
            area.Enabled = mEnabled;
        }

        internal void Unregister(UltraToolbarsDockArea area) { mDockAreas.Remove(area); }

        /// <summary>Tools, toolbars or the ribbon changed: the dock areas show them again.</summary>
        internal void OnChanged()
        {
            if (mInit > 0) return;
            foreach (UltraToolbarsDockArea area in mDockAreas) area.RequestRebuild();
        }

        void ISupportInitialize.BeginInit() { mInit++; }

        void ISupportInitialize.EndInit()
        {
            if (mInit > 0) mInit--;
            OnChanged();
        }
    }

    /// <summary>The strip along one side of a form that shows the manager's ribbon (top) and toolbars.</summary>
    public class UltraToolbarsDockArea : Control
    {
        private UltraToolbarsManager mManager;
        private DockedPosition mDockedPosition;
        private bool mRebuildPending;

        public UltraToolbarsDockArea()
        {
            Dock = DockStyle.Top;
            Height = 0;
        }

        public DockedPosition DockedPosition
        {
            get { return mDockedPosition; }
            set
            {
                mDockedPosition = value;
                switch (value)
                {
                    case DockedPosition.Top: Dock = DockStyle.Top; break;
                    case DockedPosition.Bottom: Dock = DockStyle.Bottom; break;
                    case DockedPosition.Left: Dock = DockStyle.Left; break;
                    default: Dock = DockStyle.Right; break;
                }
                RequestRebuild();
            }
        }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return mManager; }
            set
            {
                if (mManager != null) mManager.Unregister(this);
                mManager = value;
                if (mManager != null) mManager.Register(this);
                RequestRebuild();
            }
        }

        public int InitialResizeAreaExtent { get; set; }

        internal void RequestRebuild()
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (mRebuildPending || IsDisposed) return;
            mRebuildPending = true;
            BeginInvoke((MethodInvoker)delegate
            {
                mRebuildPending = false;
                if (!IsDisposed) Rebuild();
            });
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Rebuild();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mManager != null) mManager.Unregister(this);
            base.Dispose(disposing);
        }

        /// <summary>Builds the tool strips of the ribbon and of the toolbars docked on this side.</summary>
        private void Rebuild()
        {
            SuspendLayout();
            while (Controls.Count > 0)
            {
                Control c = Controls[0];
                Controls.RemoveAt(0);
                c.Dispose();
            }
            List<ToolStrip> strips = new List<ToolStrip>();
            if (mManager != null)
            {
                if (mDockedPosition == DockedPosition.Top && mManager.Ribbon.Visible) strips.AddRange(BuildRibbon());
                // Toolbars show only in the top dock area, one strip each in collection order,
                // whatever their DockedRow and DockedColumn; Infragistics docks each toolbar on
                // its own side, row and column.
                if (mDockedPosition == DockedPosition.Top)
                {
                    foreach (UltraToolbar toolbar in mManager.Toolbars) strips.Add(BuildToolbar(toolbar));
                }
            }
            bool vertical = mDockedPosition == DockedPosition.Left || mDockedPosition == DockedPosition.Right;
            int extent = 0;
            for (int i = strips.Count - 1; i >= 0; i--)
            {
                ToolStrip strip = strips[i];
                strip.Dock = vertical ? (mDockedPosition == DockedPosition.Left ? DockStyle.Left : DockStyle.Right) : DockStyle.Top;
                if (vertical) strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                Controls.Add(strip);
            }
            ResumeLayout(true);
            foreach (ToolStrip strip in strips) extent += vertical ? strip.PreferredSize.Width : strip.PreferredSize.Height;
            if (vertical) Width = extent; else Height = extent;
        }

        private IEnumerable<ToolStrip> BuildRibbon()
        {
            Ribbon ribbon = mManager.Ribbon;
            ToolStrip tabs = new ToolStrip();
            tabs.GripStyle = ToolStripGripStyle.Hidden;
            tabs.RenderMode = ToolStripRenderMode.System;
            RibbonTab selected = ribbon.SelectedTab;
            List<RibbonTab> ordered = new List<RibbonTab>(ribbon.Tabs);
            ordered.Sort((a, b) => a.MergeOrder.CompareTo(b.MergeOrder));
            // Contextual tab groups are ignored here: each tab becomes a plain button with no
            // group caption, whereas Infragistics shows contextual tabs under their group's
            // caption.
            foreach (RibbonTab tab in ordered)
            {
                RibbonTab current = tab;
                ToolStripButton button = new ToolStripButton(string.IsNullOrEmpty(tab.Caption) ? tab.Key : tab.Caption);
                button.Checked = tab == selected;
                button.Font = new Font(Font, FontStyle.Bold);
                button.Click += delegate { mManager.SelectTabByUser(current); };
                tabs.Items.Add(button);
            }
            yield return tabs;
            ToolStrip groups = new ToolStrip();
            groups.GripStyle = ToolStripGripStyle.Hidden;
            groups.ImageScalingSize = mManager.ImageSizeLarge;
            if (selected != null)
            {
                bool first = true;
                foreach (RibbonGroup group in selected.Groups)
                {
                    if (!first) groups.Items.Add(new ToolStripSeparator());
                    first = false;
                    ToolStripLabel label = new ToolStripLabel(string.IsNullOrEmpty(group.Caption) ? group.Key : group.Caption);
                    label.ForeColor = SystemColors.GrayText;
                    groups.Items.Add(label);
                    ToolStripBuilder.FillStrip(groups.Items, group.Tools, mManager, true);
                }
            }
            yield return groups;
        }

        private ToolStrip BuildToolbar(UltraToolbar toolbar)
        {
            ToolStrip strip = new ToolStrip();
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.ImageScalingSize = new Size(16, 16);
            Appearance a = mManager.ToolbarSettings.Appearance;
            if (!a.BackColor.IsEmpty && a.BackColor.A == 255) strip.BackColor = a.BackColor;
            ToolStripBuilder.FillStrip(strip.Items, toolbar.NonInheritedTools, mManager, false);
            return strip;
        }
    }

    /// <summary>Turns tools into tool strip items that raise the tools' events.</summary>
    internal static class ToolStripBuilder
    {
        internal static void FillStrip(ToolStripItemCollection items, ToolsCollection tools, UltraToolbarsManager manager, bool ribbon)
        {
            foreach (ToolBase tool in tools)
            {
                if (!tool.DisplayVisible) continue;
                if (tool.InstanceProps.IsFirstInGroup && items.Count > 0 && !(items[items.Count - 1] is ToolStripSeparator)) items.Add(new ToolStripSeparator());
                bool large = ribbon && tool.InstanceProps.PreferredSizeOnRibbon == RibbonToolSize.Large;
                ToolStripItem item = CreateStripItem(tool, manager, large);
                items.Add(item);
            }
        }

        private static ToolStripItem CreateStripItem(ToolBase tool, UltraToolbarsManager manager, bool large)
        {
            ToolStripItem item;
            PopupMenuTool popup = tool as PopupMenuTool;
            PopupGalleryTool gallery = tool as PopupGalleryTool;
            if (popup != null)
            {
                ToolStripDropDownButton button = new ToolStripDropDownButton();
                button.ShowDropDownArrow = popup.DropDownArrowStyle != DropDownArrowStyle.None;
                button.DropDownItems.Add(new ToolStripSeparator());
                button.DropDownOpening += delegate
                {
                    button.DropDownItems.Clear();
                    if (manager.RaiseBeforeToolDropdown()) FillMenu(button.DropDownItems, popup.Tools, manager);
                };
                item = button;
            }
            else if (gallery != null)
            {
                ToolStripDropDownButton button = new ToolStripDropDownButton();
                button.DropDownItems.Add(new ToolStripSeparator());
                button.DropDownOpening += delegate
                {
                    button.DropDownItems.Clear();
                    if (manager.RaiseBeforeToolDropdown()) FillGallery(button.DropDownItems, gallery);
                };
                item = button;
            }
            else
            {
                ToolStripButton button = new ToolStripButton();
                StateButtonTool state = tool as StateButtonTool;
                if (state != null) button.Checked = state.Checked;
                button.Click += delegate { tool.OnClicked(); };
                item = button;
            }
            item.Text = tool.DisplayCaption;
            item.ToolTipText = tool.DisplayCaption;
            item.Enabled = tool.SharedProps.Enabled;
            item.Image = large ? tool.LargeImage : tool.SmallImage;
            item.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            if (large)
            {
                item.TextImageRelation = TextImageRelation.ImageAboveText;
                item.ImageScaling = ToolStripItemImageScaling.None;
            }
            else
            {
                item.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            }
            return item;
        }

        /// <summary>Fills a drop down with menu items for <paramref name="tools"/>.</summary>
        internal static void FillMenu(ToolStripItemCollection items, ToolsCollection tools, UltraToolbarsManager manager)
        {
            foreach (ToolBase tool in tools)
            {
                if (!tool.DisplayVisible) continue;
                if (tool.InstanceProps.IsFirstInGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                ToolBase current = tool;
                ToolStripMenuItem item = new ToolStripMenuItem(tool.DisplayCaption);
                item.Image = tool.SmallImage;
                item.Enabled = tool.SharedProps.Enabled;
                if (tool.SharedProps.Shortcut != Shortcut.None) item.ShortcutKeys = (Keys)tool.SharedProps.Shortcut;
                PopupMenuTool popup = tool as PopupMenuTool;
                PopupGalleryTool gallery = tool as PopupGalleryTool;
                if (popup != null)
                {
                    item.DropDownItems.Add(new ToolStripSeparator());
                    item.DropDownOpening += delegate
                    {
                        item.DropDownItems.Clear();
                        if (manager.RaiseBeforeToolDropdown()) FillMenu(item.DropDownItems, popup.Tools, manager);
                    };
                }
                else if (gallery != null)
                {
                    item.DropDownItems.Add(new ToolStripSeparator());
                    item.DropDownOpening += delegate
                    {
                        item.DropDownItems.Clear();
                        FillGallery(item.DropDownItems, gallery);
                    };
                }
                else
                {
                    StateButtonTool state = tool as StateButtonTool;
                    if (state != null) item.Checked = state.Checked;
                    item.Click += delegate { current.OnClicked(); };
                }
                items.Add(item);
            }
        }

        private static void FillGallery(ToolStripItemCollection items, PopupGalleryTool gallery)
        {
            foreach (GalleryToolItem galleryItem in gallery.Items)
            {
                GalleryToolItem current = galleryItem;
                ToolStripMenuItem item = new ToolStripMenuItem(string.IsNullOrEmpty(galleryItem.Title) ? galleryItem.Key : galleryItem.Title);
                item.ToolTipText = galleryItem.Description;
                item.Checked = gallery.SelectedItem == galleryItem;
                item.Click += delegate { gallery.OnItemClicked(current); };
                items.Add(item);
            }
        }
    }
}
