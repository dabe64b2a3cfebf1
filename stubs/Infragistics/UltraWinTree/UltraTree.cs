// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinTree): a tree of keyed nodes
// with check boxes and multiple selection, shown by a plain TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.UltraWinTree
{
    public enum NodeStyle { Default, Standard, CheckBox }

    public enum SelectType { Default, Extended }

    public enum ScrollBounds { Default, None }

    public enum NodePosition { Previous, Next }

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        internal NodeEventArgs(UltraTreeNode node) { TreeNode = node; }
        public UltraTreeNode TreeNode { get; private set; }
    }

    /// <summary>Settings of the whole tree, or of one node over the tree's.</summary>
    public class Override
    {
        private Appearance mNodeAppearance, mSelectedNodeAppearance;

        internal event EventHandler Changed;

        private NodeStyle mNodeStyle;

        public NodeStyle NodeStyle { get { return mNodeStyle; } set { mNodeStyle = value; Changed?.Invoke(this, EventArgs.Empty); } }

        public SelectType SelectionType { get; set; }

        public Appearance NodeAppearance
        {
            get
            {
                if (mNodeAppearance == null)
                {
                    mNodeAppearance = new Appearance();
                    mNodeAppearance.Changed += delegate { Changed?.Invoke(this, EventArgs.Empty); };
                }
                return mNodeAppearance;
            }
            set { mNodeAppearance = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public Appearance SelectedNodeAppearance { get { return mSelectedNodeAppearance ?? (mSelectedNodeAppearance = new Appearance()); } set { mSelectedNodeAppearance = value; } }

        internal Appearance PeekNodeAppearance { get { return mNodeAppearance; } }
        internal Appearance PeekSelectedNodeAppearance { get { return mSelectedNodeAppearance; } }
    }

    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> mNodes = new List<UltraTreeNode>();
        private readonly UltraTree mTree;
        private readonly UltraTreeNode mParent;

        internal TreeNodesCollection(UltraTree tree, UltraTreeNode parent)
        {
            mTree = tree;
            mParent = parent;
        }

        internal int Count { get { return mNodes.Count; } }

        internal UltraTreeNode this[int index] { get { return mNodes[index]; } }

        internal int IndexOf(UltraTreeNode node) { return mNodes.IndexOf(node); }

        public UltraTreeNode Add(string key, string text)
        {
            UltraTreeNode node = new UltraTreeNode(key, text);
            Add(node);
            return node;
        }

        public void Add(UltraTreeNode node)
        {
            Insert(mNodes.Count, node);
        }

        internal void Insert(int index, UltraTreeNode node)
        {
            if (node.ParentCollection != null) node.ParentCollection.RemoveSilently(node);
            node.ParentCollection = this;
            mNodes.Insert(index, node);
            node.Attach(Tree);
            TreeNodeCollection view = ViewNodes;
            if (view != null) view.Insert(index, node.ViewNode);
        }

        public void Clear()
        {
            foreach (UltraTreeNode n in mNodes) n.ParentCollection = null;
            mNodes.Clear();
            TreeNodeCollection view = ViewNodes;
            if (view != null) view.Clear();
            if (Tree != null) Tree.SelectedNodes.Clear();
        }

        internal void RemoveSilently(UltraTreeNode node)
        {
            mNodes.Remove(node);
            node.ViewNode.Remove();
            if (Tree != null) Tree.SelectedNodes.Remove(node);
        }

        internal UltraTreeNode ParentNode { get { return mParent; } }

        internal UltraTree Tree { get { return mParent == null ? mTree : mParent.Control; } }

        private TreeNodeCollection ViewNodes
        {
            get
            {
                if (mParent != null) return mParent.ViewNode.Nodes;
                return mTree == null ? null : mTree.View.Nodes;
            }
        }

        public IEnumerator<UltraTreeNode> GetEnumerator() { return new List<UltraTreeNode>(mNodes).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTreeNode
    {
        private readonly TreeNodesCollection mNodes;
        private readonly Override mOverride = new Override();
        private readonly TreeNode mViewNode;
        private CheckState mCheckedState = CheckState.Unchecked;
        private string mText;

        public UltraTreeNode(string key, string text)
        {
            Key = key;
            mText = text;
            mViewNode = new TreeNode(text ?? string.Empty);
            mViewNode.Tag = this;
            mNodes = new TreeNodesCollection(null, this);
            mOverride.Changed += delegate { ApplyLook(); };
        }

        public string Key { get; set; }

        public string Text
        {
            get { return mText; }
            set
            {
                mText = value;
                mViewNode.Text = value ?? string.Empty;
            }
        }

        public object Tag { get; set; }

        public TreeNodesCollection Nodes { get { return mNodes; } }

        public Override Override { get { return mOverride; } }

        internal UltraTree Control { get; private set; }

        internal int Index { get { return ParentCollection == null ? -1 : ParentCollection.IndexOf(this); } }

        public Rectangle Bounds { get { return mViewNode.Bounds; } }

        /// <summary>Checked, unchecked or indeterminate; a change raises the tree's AfterCheck.</summary>
        public CheckState CheckedState
        {
            get { return mCheckedState; }
            set
            {
                if (mCheckedState == value) return;
                // The TreeView check box has only two states, so Indeterminate is shown as
                // unchecked here, while the library's tree can draw a third, indeterminate state.
                mCheckedState = value;
                if (Control != null) Control.SetViewChecked(this, value == CheckState.Checked);
                else mViewNode.Checked = value == CheckState.Checked;
                if (Control != null) Control.RaiseAfterCheck(this);
            }
        }

        /// <summary>Moves the node next to <paramref name="node"/>.</summary>
        public void Reposition(UltraTreeNode node, NodePosition position)
        {
            if (node == null || node == this) return;
            TreeNodesCollection target = node.ParentCollection;
            if (target == null) return;
            if (ParentCollection != null) ParentCollection.RemoveSilently(this);
            ParentCollection = null;
            int index = target.IndexOf(node);
            if (position == NodePosition.Next) index++;
            target.Insert(index, this);
        }

        internal TreeNodesCollection ParentCollection { get; set; }

        internal TreeNode ViewNode { get { return mViewNode; } }

        internal void Attach(UltraTree tree)
        {
            Control = tree;
            foreach (UltraTreeNode child in mNodes) child.Attach(tree);
            ApplyLook();
        }

        /// <summary>Shows the node's font, colours and check state.</summary>
        internal void ApplyLook()
        {
            mViewNode.Checked = mCheckedState == CheckState.Checked;
            Appearance a = mOverride.PeekNodeAppearance;
            if (Control == null) return;
            Font baseFont = Control.Font;
            mViewNode.NodeFont = a != null && a.HasFont ? a.FontData.CreateFont(baseFont) : null;
            bool selected = Control.SelectedNodes.Contains(this);
            Appearance sel = Control.Override.PeekSelectedNodeAppearance;
            if (selected)
            {
                mViewNode.BackColor = sel != null && !sel.BackColor.IsEmpty ? sel.BackColor : SystemColors.Highlight;
                mViewNode.ForeColor = sel != null && !sel.ForeColor.IsEmpty ? sel.ForeColor : SystemColors.HighlightText;
            }
            else
            {
                mViewNode.BackColor = a != null ? a.BackColor : Color.Empty;
                mViewNode.ForeColor = a != null ? a.ForeColor : Color.Empty;
            }
        }

        public override string ToString() { return mText; }
    }

    /// <summary>The element of one node row (for draw filters); its context is the node.</summary>
    public class UltraTreeNodeUIElement : UIElement
    {
        internal UltraTreeNodeUIElement(UIElement parent, Rectangle rect, UltraTreeNode node) : base(parent, rect, node) { }

        public UltraTreeNode Node { get { return (UltraTreeNode)Context; } }
    }

    /// <summary>The selected nodes; the drag payload of a tree.</summary>
    public class SelectedNodesCollection : IEnumerable<UltraTreeNode>, ICloneable
    {
        private readonly List<UltraTreeNode> mNodes = new List<UltraTreeNode>();
        private readonly UltraTree mTree;

        internal SelectedNodesCollection(UltraTree tree) { mTree = tree; }

        public int Count { get { return mNodes.Count; } }
        public UltraTreeNode this[int index] { get { return mNodes[index]; } }
        internal bool Contains(UltraTreeNode node) { return mNodes.Contains(node); }

        internal void Add(UltraTreeNode node)
        {
            if (mNodes.Contains(node)) return;
            mNodes.Add(node);
            node.ApplyLook();
        }

        internal void Remove(UltraTreeNode node)
        {
            if (mNodes.Remove(node)) node.ApplyLook();
        }

        internal void Clear()
        {
            List<UltraTreeNode> old = new List<UltraTreeNode>(mNodes);
            mNodes.Clear();
            foreach (UltraTreeNode n in old) n.ApplyLook();
        }

        /// <summary>Orders the nodes as they appear in the tree, top to bottom.</summary>
        public void SortByPosition()
        {
            mNodes.Sort((a, b) => Position(a).CompareTo(Position(b)));
        }

        private static int Position(UltraTreeNode node)
        {
            TreeView view = node.ViewNode.TreeView;
            if (view == null) return node.Index;
            int i = 0;
            for (TreeNode n = view.Nodes.Count > 0 ? view.Nodes[0] : null; n != null; n = n.NextVisibleNode ?? Next(n), i++)
            {
                if (n == node.ViewNode) return i;
            }
            return i;
        }

        private static TreeNode Next(TreeNode n)
        {
            if (n.Nodes.Count > 0) return n.Nodes[0];
            for (TreeNode p = n; p != null; p = p.Parent)
            {
                if (p.NextNode != null) return p.NextNode;
            }
            return null;
        }

        public object Clone()
        {
            SelectedNodesCollection copy = new SelectedNodesCollection(mTree);
            copy.mNodes.AddRange(mNodes);
            return copy;
        }

        public IEnumerator<UltraTreeNode> GetEnumerator() { return new List<UltraTreeNode>(mNodes).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTree : UltraControlBase
    {
        private readonly TreeViewWithFilter mView;
        private readonly TreeNodesCollection mNodes;
        private readonly SelectedNodesCollection mSelectedNodes;
        private Override mOverride = new Override();
        private ScrollBarLook mScrollBarLook;
        private bool mSettingChecks;
        private Point mMouseDownPoint;
        private UltraTreeNode mMouseDownNode;

        public UltraTree()
        {
            mView = new TreeViewWithFilter(this);
            mNodes = new TreeNodesCollection(this, null);
            mSelectedNodes = new SelectedNodesCollection(this);
            mView.Dock = DockStyle.Fill;
            mView.HideSelection = false;
            mView.AfterCheck += OnViewAfterCheck;
            mView.NodeMouseClick += OnViewNodeMouseClick;
            mView.MouseDown += (s, e) => { mMouseDownPoint = e.Location; mMouseDownNode = GetNodeFromPoint(e.Location); OnMouseDown(e); };
            mView.MouseUp += (s, e) => OnMouseUp(e);
            mView.MouseMove += OnViewMouseMove;
            mView.KeyDown += (s, e) => OnKeyDown(e);
            mView.DoubleClick += (s, e) => OnDoubleClick(e);
            mView.DragOver += (s, e) => OnDragOver(e);
            mView.DragDrop += (s, e) => OnDragDrop(e);
            mView.DragEnter += (s, e) => OnDragEnter(e);
            mView.DragLeave += (s, e) => OnDragLeave(e);
            mView.QueryContinueDrag += (s, e) => OnQueryContinueDrag(e);
            mView.GiveFeedback += (s, e) => OnGiveFeedback(e);
            Controls.Add(mView);
            mOverride.Changed += delegate { ApplyOverride(); };
            ApplyOverride();
        }

        protected override Size DefaultSize { get { return new Size(121, 97); } }

        public TreeNodesCollection Nodes { get { return mNodes; } }

        public SelectedNodesCollection SelectedNodes { get { return mSelectedNodes; } }

        public Override Override
        {
            get { return mOverride; }
            set
            {
                mOverride = value ?? new Override();
                mOverride.Changed += delegate { ApplyOverride(); };
                ApplyOverride();
            }
        }

        /// <summary>
        /// Kept only: the TreeView draws standard scroll bars, while the library's tree styles its
        /// scroll bars with these settings.
        /// </summary>
        public ScrollBarLook ScrollBarLook { get { return mScrollBarLook ?? (mScrollBarLook = new ScrollBarLook()); } set { mScrollBarLook = value; } }

        /// <summary>
        /// Stored and never read here, so it changes no scrolling, unlike the library's control.
        /// </summary>
        public ScrollBounds ScrollBounds { get; set; }

        public bool HideSelection { get { return mView.HideSelection; } set { mView.HideSelection = value; } }

        public override bool AllowDrop { get { return mView.AllowDrop; } set { mView.AllowDrop = value; base.AllowDrop = value; } }

        /// <summary>Lets a filter draw over the nodes (for one, a drop position line).</summary>
        public IUIElementDrawFilter DrawFilter
        {
            get { return mDrawFilter; }
            set { mDrawFilter = value; mView.Invalidate(); }
        }

        private IUIElementDrawFilter mDrawFilter;

        public event AfterNodeChangedEventHandler AfterCheck;

        /// <summary>Raised when the user starts dragging selected nodes.</summary>
        public event EventHandler SelectionDragStart;

        internal TreeView View { get { return mView; } }

        public UltraTreeNode GetNodeFromPoint(Point point)
        {
            TreeNode n = mView.GetNodeAt(point);
            return n == null ? null : (UltraTreeNode)n.Tag;
        }

        public void ExpandAll() { mView.ExpandAll(); }

        public new DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects)
        {
            return mView.DoDragDrop(data, allowedEffects);
        }

        public new void Invalidate()
        {
            base.Invalidate();
            mView.Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            mView.Font = Font;
        }

        private void ApplyOverride()
        {
            // Only the tree's own Override is read for the node style, and a TreeView turns check
            // boxes on or off for every node at once. A node's own NodeStyle, SelectionType and
            // SelectedNodeAppearance have no effect in this stub, unlike the library's tree, which
            // applies them to the nodes concerned.
            mView.CheckBoxes = mOverride.NodeStyle == NodeStyle.CheckBox;
            foreach (UltraTreeNode n in mNodes) n.Attach(this);
        }

        internal void SetViewChecked(UltraTreeNode node, bool isChecked)
        {
            mSettingChecks = true;
            try
            {
                node.ViewNode.Checked = isChecked;
            }
            finally
            {
                mSettingChecks = false;
            }
        }

        internal void RaiseAfterCheck(UltraTreeNode node)
        {
            AfterCheck?.Invoke(this, new NodeEventArgs(node));
        }

        private void OnViewAfterCheck(object sender, TreeViewEventArgs e)
        {
            if (mSettingChecks) return;
            UltraTreeNode node = (UltraTreeNode)e.Node.Tag;
            node.CheckedState = e.Node.Checked ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>Click selects the node; with Extended selection Ctrl adds to the selection and Shift extends it.</summary>
        private void OnViewNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            UltraTreeNode node = (UltraTreeNode)e.Node.Tag;
            bool extended = mOverride.SelectionType == SelectType.Extended;
            if (extended && (ModifierKeys & Keys.Control) != 0)
            {
                if (mSelectedNodes.Contains(node)) mSelectedNodes.Remove(node);
                else mSelectedNodes.Add(node);
            }
            else if (extended && (ModifierKeys & Keys.Shift) != 0 && mSelectedNodes.Count > 0 && mSelectedNodes[0].ParentCollection == node.ParentCollection)
            {
                TreeNodesCollection siblings = node.ParentCollection;
                int a = siblings.IndexOf(mSelectedNodes[0]), b = siblings.IndexOf(node);
                mSelectedNodes.Clear();
                for (int i = Math.Min(a, b); i <= Math.Max(a, b); i++) mSelectedNodes.Add(siblings[i]);
            }
            else if (!(mSelectedNodes.Contains(node) && e.Button == MouseButtons.Right))
            {
                mSelectedNodes.Clear();
                mSelectedNodes.Add(node);
            }
            mView.SelectedNode = e.Node;
        }

        /// <summary>The TreeView that shows the nodes; after it paints, the draw filter may draw over each node.</summary>
        private sealed class TreeViewWithFilter : TreeView
        {
            private const int WM_PAINT = 0x000F;
            private readonly UltraTree mTree;

            public TreeViewWithFilter(UltraTree tree) { mTree = tree; }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                // The filter runs here only after the TreeView has finished painting. It is
                // offered only node-row elements and only the BeforeDrawForeground phase. The
                // library's control offers each element it draws, in each phase the filter asks
                // for.
                if (m.Msg == WM_PAINT && mTree.DrawFilter != null && IsHandleCreated) PaintFilter();
            }

            private void PaintFilter()
            {
                using (Graphics g = CreateGraphics())
                {
                    for (TreeNode n = TopNode; n != null && n.Bounds.Top < ClientSize.Height; n = n.NextVisibleNode)
                    {
                        Rectangle r = new Rectangle(0, n.Bounds.Top, ClientSize.Width, n.Bounds.Height);
                        UIElement element = new UltraTreeNodeUIElement(null, r, (UltraTreeNode)n.Tag);
                        DrawFilterHelper.Filter(mTree.DrawFilter, element, g, DrawPhase.BeforeDrawForeground);
                    }
                }
            }
        }

        private void OnViewMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
            if (e.Button != MouseButtons.Left || mMouseDownNode == null || !mSelectedNodes.Contains(mMouseDownNode)) return;
            Size drag = SystemInformation.DragSize;
            if (Math.Abs(e.X - mMouseDownPoint.X) > drag.Width || Math.Abs(e.Y - mMouseDownPoint.Y) > drag.Height)
            {
                mMouseDownNode = null;
                SelectionDragStart?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
