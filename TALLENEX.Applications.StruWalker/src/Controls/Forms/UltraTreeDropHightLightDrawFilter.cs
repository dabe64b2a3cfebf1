using System;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
	/// <summary>
	/// Draw filter of a tree that reorders its nodes by drag and drop: it remembers the node the
	/// cursor is over and whether a drop there goes above it, onto it or below it, and draws that
	/// place as a line above or below the node or a frame round it.
	/// </summary>
	public class UltraTreeDropHightLightDrawFilter : IUIElementDrawFilter
	{
		public delegate void QueryStateAllowedForNodeEventHandler(object sender, QueryStateAllowedForNodeEventArgs e);

		/// <summary>Asks which drop positions a node allows.</summary>
		public class QueryStateAllowedForNodeEventArgs : EventArgs
		{
			public QueryStateAllowedForNodeEventArgs(UltraTreeNode node, DropLinePositionEnum statesAllowed)
			{
				Node = node;
				StatesAllowed = statesAllowed;
			}

			public UltraTreeNode Node { get; private set; }

			public DropLinePositionEnum StatesAllowed { get; set; }
		}

		private UltraTreeNode mDropHightLightNode;
		private DropLinePositionEnum mDropLinePosition = DropLinePositionEnum.None;
		private const int DropLineWidth = 2;

		public event EventHandler Invalidate;

		public event QueryStateAllowedForNodeEventHandler QueryStateAllowedForNode;

		/// <summary>The node the cursor is over, or null.</summary>
		public UltraTreeNode DropHightLightNode
		{
			get { return mDropHightLightNode; }
		}

		public DropLinePositionEnum DropLinePosition
		{
			get { return mDropLinePosition; }
		}

		/// <summary>How far, in pixels, from a node's top or bottom edge a drop goes above or below it.</summary>
		public int EdgeSensitivity { get; set; }

		public void ClearDropHighlight()
		{
			SetDropHighlightNode(null, DropLinePositionEnum.None);
		}

		/// <summary>Sets the node under <paramref name="pointInTreeCoords"/> and the drop position there.</summary>
		public void SetDropHighlightNode(UltraTreeNode node, Point pointInTreeCoords)
		{
			if (node == null)
			{
				ClearDropHighlight();
				return;
			}

			QueryStateAllowedForNodeEventArgs e = new QueryStateAllowedForNodeEventArgs(node, DropLinePositionEnum.All);
			if (QueryStateAllowedForNode != null)
				QueryStateAllowedForNode(this, e);

			Rectangle bounds = node.Bounds;
			int distanceFromTop = pointInTreeCoords.Y - bounds.Top;
			int distanceFromBottom = bounds.Bottom - pointInTreeCoords.Y;
			bool upperHalf = distanceFromTop < bounds.Height / 2.0;

			DropLinePositionEnum position;
			if (distanceFromTop < EdgeSensitivity && (e.StatesAllowed & DropLinePositionEnum.AboveNode) != 0)
				position = DropLinePositionEnum.AboveNode;
			else if (distanceFromBottom <= EdgeSensitivity && (e.StatesAllowed & DropLinePositionEnum.BelowNode) != 0)
				position = DropLinePositionEnum.BelowNode;
			else if ((e.StatesAllowed & DropLinePositionEnum.OnNode) != 0)
				position = DropLinePositionEnum.OnNode;
			else if (upperHalf && (e.StatesAllowed & DropLinePositionEnum.AboveNode) != 0)
				position = DropLinePositionEnum.AboveNode;
			else if ((e.StatesAllowed & DropLinePositionEnum.BelowNode) != 0)
				position = DropLinePositionEnum.BelowNode;
			else if ((e.StatesAllowed & DropLinePositionEnum.AboveNode) != 0)
				position = DropLinePositionEnum.AboveNode;
			else
				position = DropLinePositionEnum.None;

			SetDropHighlightNode(position == DropLinePositionEnum.None ? null : node, position);
		}

		private void SetDropHighlightNode(UltraTreeNode node, DropLinePositionEnum position)
		{
			if (node == mDropHightLightNode && position == mDropLinePosition)
				return;

			mDropHightLightNode = node;
			mDropLinePosition = position;

			if (Invalidate != null)
				Invalidate(this, EventArgs.Empty);
		}

		#region IUIElementDrawFilter

		public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
		{
			if (mDropHightLightNode == null)
				return DrawPhase.None;

			UltraTreeNode node = drawParams.Element.GetContext(typeof(UltraTreeNode)) as UltraTreeNode;
			return node == mDropHightLightNode ? DrawPhase.BeforeDrawForeground : DrawPhase.None;
		}

		public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
		{
			Graphics g = drawParams.Graphics;
			if (g == null)
				return false;

			Rectangle r = drawParams.Element.Rect;
			switch (mDropLinePosition)
			{
				case DropLinePositionEnum.OnNode:
					using (Pen pen = new Pen(SystemColors.Highlight, DropLineWidth))
						g.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);
					break;
				case DropLinePositionEnum.AboveNode:
					using (Pen pen = new Pen(SystemColors.ControlText, DropLineWidth))
						g.DrawLine(pen, r.Left, r.Top, r.Right, r.Top);
					break;
				case DropLinePositionEnum.BelowNode:
					using (Pen pen = new Pen(SystemColors.ControlText, DropLineWidth))
						g.DrawLine(pen, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
					break;
			}

			// The node itself is still drawn by the tree.
			return false;
		}

		#endregion
	}
}
