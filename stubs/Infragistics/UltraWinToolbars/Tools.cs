// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinToolbars): tools.
// The manager's Tools hold the root tools; toolbars, ribbon groups and popup menus hold instances that share the
// root tool of the same key: its caption, images, visibility, checked state, menu tools and gallery items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Imitates toolbar tools whose state is looked up by key. A tool added to a ToolsCollection
    /// that already has an owner is copied with MemberwiseClone and given fresh instance
    /// properties, and for PopupMenuTool and PopupGalleryTool a fresh empty collection. Each read
    /// of shared state goes through RootTool, which finds the manager's tool of the same key.
    /// RootTool falls back to the tool itself while its collection resolves no manager or the
    /// manager holds no such key. Changes to appearances, shared or instance properties, and
    /// collections all end in the manager's OnChanged. A click raises ToolClick on the instance, on
    /// its root and on the manager, and checking a state button unchecks the other checked buttons
    /// of its option set.
    /// </summary>
    public enum DockedPosition { Top, Bottom, Left, Right }
    public enum DropDownArrowStyle { Default, None }
    public enum GrabHandleStyle { Default, None }
    public enum ItemStyle { Default, TextOnlyInMenus }
    public enum RibbonGroupLayoutAlignment { Default, Center }
    public enum RibbonToolSize { Default, Large }
    public enum SelectionDisplayStyle { Default, OutlineAccentColor }
    public enum StateButtonMenuDisplayStyle { Default, DisplayToolImage }
    public enum ToolbarStyle { Default, Office2007 }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
    public delegate void GalleryToolItemEventHandler(object sender, GalleryToolItemEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        internal ToolClickEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; private set; }
    }

    public class GalleryToolItemEventArgs : EventArgs
    {
        internal GalleryToolItemEventArgs(GalleryToolItem item) { Item = item; }
        public GalleryToolItem Item { get; private set; }
    }

    /// <summary>The images of a tool in one size.</summary>
    public class AppearancesHolder
    {
        private Appearance mAppearance;

        internal AppearancesHolder() { }
        internal event EventHandler Changed;

        public Appearance Appearance
        {
            get
            {
                if (mAppearance == null) Appearance = new Appearance();
                return mAppearance;
            }
            set
            {
                mAppearance = value ?? new Appearance();
                mAppearance.Changed += delegate { Changed?.Invoke(this, EventArgs.Empty); };
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        internal Image Image { get { return mAppearance == null ? null : mAppearance.ImageValue; } }
    }

    /// <summary>What all instances of a tool share.</summary>
    public class SharedProps
    {
        private string mCaption;
        private bool mEnabled = true, mVisible = true;
        private readonly AppearancesHolder mAppearancesSmall = new AppearancesHolder();
        private readonly AppearancesHolder mAppearancesLarge = new AppearancesHolder();

        internal event EventHandler Changed;

        internal SharedProps()
        {
            mAppearancesSmall.Changed += delegate { OnChanged(); };
            mAppearancesLarge.Changed += delegate { OnChanged(); };
        }

        public string Caption { get { return mCaption; } set { mCaption = value; OnChanged(); } }
        public bool Enabled { get { return mEnabled; } set { mEnabled = value; OnChanged(); } }
        public bool Visible { get { return mVisible; } set { mVisible = value; OnChanged(); } }
        public Shortcut Shortcut { get; set; }
        public AppearancesHolder AppearancesSmall { get { return mAppearancesSmall; } }
        public AppearancesHolder AppearancesLarge { get { return mAppearancesLarge; } }

        private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>What belongs to one place a tool is shown in.</summary>
    public class InstanceProps
    {
        internal InstanceProps() { }

        internal event EventHandler Changed;
        private bool mIsFirstInGroup;

        public bool IsFirstInGroup { get { return mIsFirstInGroup; } set { mIsFirstInGroup = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public RibbonToolSize PreferredSizeOnRibbon { get; set; }
    }

    public abstract class ToolBase
    {
        private readonly SharedProps mShared = new SharedProps();
        private InstanceProps mInstanceProps = new InstanceProps();

        internal ToolBase(string key)
        {
            Key = key;
            mShared.Changed += delegate { OnChanged(); };
            mInstanceProps.Changed += delegate { OnChanged(); };
        }

        public string Key { get; private set; }

        /// <summary>The properties every instance shares: the root tool's once the tool is placed in a manager.</summary>
        public SharedProps SharedProps { get { return RootTool.mShared; } }

        /// <summary>This object's own shared properties, as the designer sets them.</summary>
        public SharedProps SharedPropsInternal { get { return mShared; } }

        public InstanceProps InstanceProps { get { return mInstanceProps; } }

        /// <summary>Names of sub-objects that resources are applied to; kept only.</summary>
        public string ForceApplyResources { get; set; }

        public event ToolClickEventHandler ToolClick;

        /// <summary>The collection that holds this tool.</summary>
        internal ToolsCollectionBase Owner { get; set; }

        internal UltraToolbarsManager ToolbarsManager { get { return Owner == null ? null : Owner.Manager; } }

        /// <summary>The manager's tool of the same key, or this tool when there is none.</summary>
        internal ToolBase RootTool
        {
            get
            {
                UltraToolbarsManager manager = ToolbarsManager;
                if (manager == null || manager.Tools == Owner) return this;
                ToolBase root = manager.Tools.Find(Key);
                return root ?? this;
            }
        }

        /// <summary>A new instance of this tool, sharing its root tool.</summary>
        internal ToolBase CreateInstance()
        {
            ToolBase copy = (ToolBase)MemberwiseClone();
            copy.Owner = null;
            copy.ToolClick = null;
            copy.mInstanceProps = new InstanceProps();
            copy.mInstanceProps.Changed += delegate { copy.OnChanged(); };
            copy.OnCreatedAsInstance();
            return copy;
        }

        internal virtual void OnCreatedAsInstance() { }

        /// <summary>Raised by a click on any instance: this tool's ToolClick, the root tool's and the manager's.</summary>
        internal void RaiseToolClick()
        {
            ToolClickEventArgs e = new ToolClickEventArgs(this);
            ToolClick?.Invoke(this, e);
            ToolBase root = RootTool;
            if (root != this) root.ToolClick?.Invoke(root, e);
            UltraToolbarsManager manager = ToolbarsManager ?? root.ToolbarsManager;
            if (manager != null) manager.RaiseToolClick(e);
        }

        /// <summary>Called when the user clicks the tool.</summary>
        internal virtual void OnClicked()
        {
            RaiseToolClick();
        }

        internal void OnChanged()
        {
            UltraToolbarsManager manager = ToolbarsManager ?? RootTool.ToolbarsManager;
            if (manager != null) manager.OnChanged();
        }

        internal string DisplayCaption
        {
            get
            {
                string caption = SharedProps.Caption;
                if (string.IsNullOrEmpty(caption)) caption = mShared.Caption;
                return string.IsNullOrEmpty(caption) ? Key : caption;
            }
        }

        internal bool DisplayVisible { get { return SharedProps.Visible && mShared.Visible; } }

        internal Image SmallImage { get { return SharedProps.AppearancesSmall.Image ?? mShared.AppearancesSmall.Image; } }

        internal Image LargeImage { get { return SharedProps.AppearancesLarge.Image ?? mShared.AppearancesLarge.Image ?? SmallImage; } }

        public override string ToString() { return Key; }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
    }

    /// <summary>A tool that is checked or not; tools of the same option set are checked one at a time.</summary>
    public class StateButtonTool : ToolBase
    {
        private bool mChecked;

        public StateButtonTool(string key) : base(key) { }

        public StateButtonTool(string key, string optionSetKey) : base(key)
        {
            OptionSetKey = optionSetKey;
        }

        public string OptionSetKey { get; set; }

        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        /// <summary>Shared by all instances; a change raises ToolClick.</summary>
        public bool Checked
        {
            get { return ((StateButtonTool)RootTool).mChecked; }
            set
            {
                StateButtonTool root = (StateButtonTool)RootTool;
                if (root.mChecked == value) return;
                root.mChecked = value;
                if (value) UncheckOthersInOptionSet(root);
                OnChanged();
                RaiseToolClick();
            }
        }

        private void UncheckOthersInOptionSet(StateButtonTool root)
        {
            UltraToolbarsManager manager = root.ToolbarsManager;
            if (manager == null || string.IsNullOrEmpty(root.OptionSetKey)) return;
            foreach (ToolBase tool in manager.Tools)
            {
                StateButtonTool other = tool as StateButtonTool;
                if (other != null && other != root && other.OptionSetKey == root.OptionSetKey && other.mChecked)
                {
                    other.mChecked = false;
                    other.RaiseToolClick();
                }
            }
        }

        internal override void OnClicked()
        {
            StateButtonTool root = (StateButtonTool)RootTool;
            UltraToolbarsManager manager = root.ToolbarsManager;
            OptionSet set = manager == null || string.IsNullOrEmpty(root.OptionSetKey) ? null : manager.OptionSets.Find(root.OptionSetKey);
            if (root.mChecked && set != null && !set.AllowAllUp) return;
            Checked = !root.mChecked;
        }
    }

    /// <summary>A tool that drops down a menu of tools.</summary>
    public class PopupMenuTool : ToolBase
    {
        private ToolsCollection mTools;

        public PopupMenuTool(string key) : base(key)
        {
            mTools = new ToolsCollection(this);
        }

        /// <summary>The menu's tools: the root tool's, shared by all instances.</summary>
        public ToolsCollection Tools { get { return ((PopupMenuTool)RootTool).mTools; } }

        public DropDownArrowStyle DropDownArrowStyle { get; set; }

        internal override void OnCreatedAsInstance()
        {
            mTools = new ToolsCollection(this);
        }

        internal override void OnClicked() { }
    }

    public class GalleryToolItemSettings
    {
        internal GalleryToolItemSettings() { }

        public SelectionDisplayStyle SelectionDisplayStyle { get; set; }
        public TextPlacement TextPlacement { get; set; }
    }

    public class GalleryToolItem
    {
        internal GalleryToolItem(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class GalleryToolItemCollection : IEnumerable<GalleryToolItem>
    {
        private readonly List<GalleryToolItem> mItems = new List<GalleryToolItem>();
        private readonly PopupGalleryTool mTool;

        internal GalleryToolItemCollection(PopupGalleryTool tool) { mTool = tool; }

        public GalleryToolItem Add(string key)
        {
            GalleryToolItem item = new GalleryToolItem(key);
            mItems.Add(item);
            mTool.OnChanged();
            return item;
        }

        public void Clear()
        {
            mItems.Clear();
            mTool.OnChanged();
        }

        internal GalleryToolItem Find(string key)
        {
            foreach (GalleryToolItem item in mItems) if (item.Key == key) return item;
            return null;
        }

        public IEnumerator<GalleryToolItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    /// <summary>A tool that drops down a list of gallery items, one of them selected.</summary>
    public class PopupGalleryTool : ToolBase
    {
        private GalleryToolItemCollection mItems;
        private readonly GalleryToolItemSettings mItemSettings = new GalleryToolItemSettings();
        private GalleryToolItem mSelectedItem;

        public PopupGalleryTool(string key) : base(key)
        {
            mItems = new GalleryToolItemCollection(this);
        }

        /// <summary>The items: the root tool's, shared by all instances.</summary>
        public GalleryToolItemCollection Items { get { return ((PopupGalleryTool)RootTool).mItems; } }

        public GalleryToolItemSettings ItemSettings { get { return mItemSettings; } }

        public ItemStyle ItemStyle { get; set; }

        public bool AllowResizeDropDown { get; set; }

        public int MaxDropDownColumns { get; set; }

        public bool ShowPreviewInRibbon { get; set; }

        public GalleryToolItem SelectedItem
        {
            get { return ((PopupGalleryTool)RootTool).mSelectedItem; }
            set
            {
                ((PopupGalleryTool)RootTool).mSelectedItem = value;
                OnChanged();
            }
        }

        public string SelectedItemKey
        {
            get { return SelectedItem == null ? null : SelectedItem.Key; }
            set { SelectedItem = value == null ? null : Items.Find(value); }
        }

        public event GalleryToolItemEventHandler GalleryToolItemClick;

        internal override void OnCreatedAsInstance()
        {
            mItems = new GalleryToolItemCollection(this);
        }

        /// <summary>The user picked <paramref name="item"/>: it becomes the selected item and GalleryToolItemClick is raised.</summary>
        internal void OnItemClicked(GalleryToolItem item)
        {
            SelectedItem = item;
            PopupGalleryTool root = (PopupGalleryTool)RootTool;
            GalleryToolItemEventArgs e = new GalleryToolItemEventArgs(item);
            GalleryToolItemClick?.Invoke(this, e);
            if (root != this) root.GalleryToolItemClick?.Invoke(root, e);
        }

        internal override void OnClicked() { }
    }

    /// <summary>Tools of the same option set; AllowAllUp false keeps one of them checked.</summary>
    public class OptionSet
    {
        public OptionSet(string key)
        {
            Key = key;
            AllowAllUp = true;
        }

        internal string Key { get; private set; }
        public bool AllowAllUp { get; set; }
    }

    public class OptionSetCollection : IEnumerable<OptionSet>
    {
        private readonly List<OptionSet> mSets = new List<OptionSet>();

        internal OptionSetCollection() { }

        public void Add(OptionSet set) { mSets.Add(set); }

        internal OptionSet Find(string key)
        {
            foreach (OptionSet s in mSets) if (s.Key == key) return s;
            return null;
        }

        public IEnumerator<OptionSet> GetEnumerator() { return mSets.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mSets.GetEnumerator(); }
    }

    /// <summary>A keyed list of tools.</summary>
    public abstract class ToolsCollectionBase : IEnumerable<ToolBase>
    {
        private readonly List<ToolBase> mTools = new List<ToolBase>();

        internal ToolsCollectionBase() { }

        public int Count { get { return mTools.Count; } }

        public ToolBase this[int index] { get { return mTools[index]; } }

        /// <summary>The tool with <paramref name="key"/>, or null.</summary>
        public ToolBase this[string key] { get { return Find(key); } }

        public void Clear()
        {
            foreach (ToolBase t in mTools) t.Owner = null;
            mTools.Clear();
            OnChanged();
        }

        internal abstract UltraToolbarsManager Manager { get; }

        internal ToolBase Find(string key)
        {
            foreach (ToolBase t in mTools) if (t.Key == key) return t;
            return null;
        }

        internal void AddInternal(ToolBase tool)
        {
            tool.Owner = this;
            mTools.Add(tool);
            OnChanged();
        }

        internal void OnChanged()
        {
            UltraToolbarsManager manager = Manager;
            if (manager != null) manager.OnChanged();
        }

        public IEnumerator<ToolBase> GetEnumerator() { return new List<ToolBase>(mTools).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The manager's root tools.</summary>
    public class RootToolsCollection : ToolsCollectionBase
    {
        private readonly UltraToolbarsManager mManager;

        internal RootToolsCollection(UltraToolbarsManager manager) { mManager = manager; }

        internal override UltraToolbarsManager Manager { get { return mManager; } }

        public void Add(ToolBase tool) { AddInternal(tool); }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase t in tools) AddInternal(t);
        }
    }

    /// <summary>The tools of a toolbar, ribbon group or popup menu: instances of the manager's tools.</summary>
    public class ToolsCollection : ToolsCollectionBase
    {
        private readonly object mOwner;

        internal ToolsCollection(object owner) { mOwner = owner; }

        internal override UltraToolbarsManager Manager
        {
            get
            {
                ToolBase tool = mOwner as ToolBase;
                if (tool != null) return tool.ToolbarsManager ?? (tool.RootTool == tool ? null : tool.RootTool.ToolbarsManager);
                RibbonGroup group = mOwner as RibbonGroup;
                if (group != null) return group.Manager;
                UltraToolbar toolbar = mOwner as UltraToolbar;
                return toolbar == null ? null : toolbar.Manager;
            }
        }

        /// <summary>Adds <paramref name="tool"/>, or a new instance of it when it already has a place.</summary>
        public ToolBase Add(ToolBase tool)
        {
            ToolBase instance = tool.Owner == null ? tool : tool.CreateInstance();
            AddInternal(instance);
            return instance;
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase t in tools) Add(t);
        }

        /// <summary>Adds an instance of the manager's tool with <paramref name="key"/>.</summary>
        public ToolBase AddTool(string key)
        {
            UltraToolbarsManager manager = Manager;
            ToolBase root = manager == null ? null : manager.Tools.Find(key);
            if (root == null) throw new ArgumentException("The manager has no tool with key " + key);
            return Add(root);
        }
    }
}
