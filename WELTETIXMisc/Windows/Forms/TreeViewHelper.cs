using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows.Forms
{
	public static class TreeViewHelper
	{
		/// <summary>
		/// Sets the tree view's height to show all its expanded nodes.
		/// </summary>
		public static void AutoSize(TreeView treeView)
		{
			int rows = CountVisible(treeView.Nodes);
			int frame = treeView.Height - treeView.ClientSize.Height;
			treeView.Height = rows * treeView.ItemHeight + frame;
		}

		/// <summary>
		/// The collection the node belongs to: its parent's nodes, or the tree's root nodes.
		/// </summary>
		public static TreeNodeCollection GetSiblingNodes(TreeNode node)
		{
			if (node.Parent != null)
				return node.Parent.Nodes;
			return node.TreeView != null ? node.TreeView.Nodes : null;
		}

		/// <summary>
		/// The node in the row under the mouse pointer; with onLabel only when the pointer is on
		/// the node's label.
		/// </summary>
		public static TreeNode GetNodeUnderMouse(TreeView treeView, bool onLabel)
		{
			Point p = treeView.PointToClient(Control.MousePosition);
			TreeNode node = treeView.GetNodeAt(p);
			if (node != null && onLabel && !node.Bounds.Contains(p))
				return null;
			return node;
		}

		private static int CountVisible(TreeNodeCollection nodes)
		{
			int n = 0;
			foreach (TreeNode node in nodes)
				n += 1 + (node.IsExpanded ? CountVisible(node.Nodes) : 0);
			return n;
		}
	}
}
