/*
 * Builds a checkbox tree that mirrors an UltraGrid's bands, groups and columns, and lets the user
 * show or hide grid columns by checking nodes. The constructor fills the tree from the grid layout
 * and expands it. Checking a column node writes straight to that column's Hidden flag. The same
 * check state is then copied to every selected node, with a flag stopping the copies from starting
 * further copy passes.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    public partial class GridOptionsForm : BaseForm
    {
        /// <summary>
        /// Set while AfterCheck copies a check state to the selected nodes, so each nested
        /// AfterCheck updates its own column but does not loop again.
        /// </summary>
        private bool mApplyingCheckState = false;

        public GridOptionsForm(UltraGrid grid)
        {
            InitializeComponent();
            PopulateTree(grid);
            mColumnTree.ExpandAll();
        }

        private void PopulateTree(UltraGrid grid)
        {
            Dictionary<UltraGridBand, UltraTreeNode> bandNodesByBand = new Dictionary<UltraGridBand, UltraTreeNode>();
            Dictionary<UltraGridGroup, UltraTreeNode> groupNodesByGroup = new Dictionary<UltraGridGroup, UltraTreeNode>();

            // All band nodes are created first, so the second pass can attach a child band under
            // its parent's node whatever order the bands come in.
            foreach (UltraGridBand band in grid.DisplayLayout.Bands)
            {
                UltraTreeNode node = new UltraTreeNode(band.Key, band.Header.Caption);
                node.Tag = band;
                node.CheckedState = CheckState.Indeterminate;
                node.Override.NodeStyle = NodeStyle.Standard;
                node.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
                bandNodesByBand.Add(band, node);
            }

            foreach (UltraGridBand band in grid.DisplayLayout.Bands)
            {
                UltraTreeNode node = bandNodesByBand[band];

                if (band.ParentBand == null)
                {
                    mColumnTree.Nodes.Add(node);
                }
                else
                {
                    bandNodesByBand[band.ParentBand].Nodes.Add(node);
                }

                foreach (UltraGridGroup group in band.Groups)
                {
                    // Node keys are prefixed with the band key, so the same group or column key in
                    // two bands gives distinct keys, e.g. band "A" with group "G" gives "A/G" and
                    // with column "C" gives "A+C".
                    UltraTreeNode groupNode = new UltraTreeNode(band.Key + "/" + group.Key, group.Header.Caption);
                    groupNode.Override.NodeStyle = NodeStyle.Standard;
                    groupNode.Override.NodeAppearance.FontData.Bold = DefaultableBoolean.True;
                    groupNodesByGroup.Add(group, groupNode);
                    node.Nodes.Add(groupNode);
                }

                foreach (UltraGridColumn column in band.Columns)
                {
                    // Chaptered columns are skipped and get no node.
                    if (!column.IsChaptered)
                    {
                        UltraTreeNode columnNode = new UltraTreeNode(band.Key + "+" + column.Key, column.Header.Caption);
                        // The initial check mirrors current visibility, so a hidden column starts
                        // unchecked.
                        columnNode.CheckedState = column.Hidden ? CheckState.Unchecked : CheckState.Checked;

                        if (column.GroupResolved == null)
                        {
                            node.Nodes.Add(columnNode);
                        }
                        else
                        {
                            // This band's group nodes were all added to the map before its columns
                            // are visited, so the lookup finds the column's group node.
                            UltraTreeNode groupNode = groupNodesByGroup[column.GroupResolved];
                            groupNode.Nodes.Add(columnNode);
                        }
                        columnNode.Tag = column;
                    }
                }
            }
        }

        /// <summary>
        /// Change the visibility of the column associated with the node in the tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnTree_AfterCheck(object sender, NodeEventArgs e)
        {
            // Only column nodes carry an UltraGridColumn tag; band nodes hold the band and group
            // nodes hold nothing, so their checks change no grid state.
            if (e.TreeNode.Tag is UltraGridColumn)
            {
                UltraGridColumn column = e.TreeNode.Tag as UltraGridColumn;
                // Any state but Unchecked shows the column.
                column.Hidden = (e.TreeNode.CheckedState == CheckState.Unchecked);
                // Give the functionality of having multiple nodes of checking, instead of just one
                if (!mApplyingCheckState)
                {
                    mApplyingCheckState = true;
                    // Each assignment below raises AfterCheck for that node and updates its
                    // column, e.g. with three column nodes selected, unchecking one hides all
                    // three.
                    foreach (UltraTreeNode node in mColumnTree.SelectedNodes)
                    {
                        node.CheckedState = e.TreeNode.CheckedState;
                    }
                    mApplyingCheckState = false;
                }
                
            }
        }
    }
}
