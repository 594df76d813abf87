using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// GALROZA TreeView control.
	/// </summary>
	public class GalrozaTreeView : TreeView
	{
		private bool	m_AutoSize = true;
		private bool	m_MultiSelect;
		private Color	m_DropColor = SystemColors.HotTrack;
		private TreeNode	m_SelStart;
		private TreeNode	m_SelEnd;
		private bool	m_IsDragging;

		#region Constructor(s)

		/// <summary>
		/// <see cref="GalrozaTreeView"/> constructor.
		/// </summary>
		public GalrozaTreeView()
		{
			BorderStyle		= BorderStyle.None;
			Scrollable		= false;
			Text			= "GalrozaTreeView";

			// The handler is removed in Dispose, so the global theme stops referencing this
			// control once it is disposed.
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			ResetRenderer();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reset renderer.
		/// </summary>
		private void ResetRenderer()
		{
			object colorBack = Theme.GlobalInstance.GetObject(typeof(Color), "TreeBackground");
			if (colorBack != null)
				BackColor = (Color)colorBack;

			object colorFore = Theme.GlobalInstance.GetObject(typeof(Color), "TreeForeground");
			if (colorFore != null)
				ForeColor = (Color)colorFore;

			// The hosting scroll container shows around and below the tree, so it gets the same
			// background to avoid a visible seam.
			GalrozaScrollContainerBase scrollContainer = Parent as GalrozaScrollContainerBase;
			if (scrollContainer != null)
				scrollContainer.BackColor = BackColor;
		}

		/// <summary>
		/// OnThemeChanged event delegate.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">Event arguments.</param>
		private void OnThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			// A null type means every kind of theme object may have changed; any other non-colour
			// change leaves the colours as they are.
			if ((e.Type != null) && (e.Type != typeof(Color)))
				return;

			ResetRenderer();
		}

		#endregion // Constructor(s)

		#region Public Methods

		/// <summary>
		/// Add this control to the specified scroll container.
		/// </summary>
		/// <param name="container">
		/// A <see cref="GalrozaScrollContainerBase"/> that will host
		/// this control.
		/// </param>
		public void AddToScrollContainer(GalrozaScrollContainerBase container)
		{
			// The container receives drags over its empty area, so it must accept drops whenever
			// the tree does.
			container.AllowDrop				= AllowDrop;
			container.AutoScroll			= true;
			container.BackColor				= BackColor;
			container.MouseWheel			+= container.ScrollManager.HandleMouseWheel;
			
			Anchor							= AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			AutoSize						= true;
			// The width is matched to the container once; from then on the right anchor keeps it
			// in step while the height follows the content.
			Width							= container.Width;

			container.Controls.Add(this);
		}

		/// <summary>
		/// Ensure that the specified node is visible.
		/// </summary>
		/// <param name="node"></param>
		public void EnsureVisible(TreeNode node)
		{
			GalrozaScrollContainerBase container = Parent as GalrozaScrollContainerBase;
			if (container == null)
				return;

			// if the label of our node is currently outside nice region, scroll
			// the list such that the node is at the top of our list.
			if (Top + node.Bounds.Top < 0 || Top + node.Bounds.Top > container.Height)
				container.ScrollPosition = new Point(0, -node.Bounds.Top);
		}

		#endregion // Public Methods

		#region Public Properties

		/// <summary>
		/// Gets/sets if the contained items are resized automatically
		/// according to the size required to display them.
		/// </summary>
		[DefaultValue(true)]
		public override bool AutoSize
		{
			get{return m_AutoSize;}
			set{m_AutoSize = value;}
		}

		/// <summary>
		/// Color to use for feedback items.
		/// </summary>
		[DefaultValue(typeof(SystemColors), "HotTrack")]
		public Color DropColor
		{
			get{return m_DropColor;}
			set{m_DropColor = value;}
		}

		/// <summary>
		/// Gets/sets if the control allows multiple selection.
		/// </summary>
		[DefaultValue(false)]
		public bool MultiSelect
		{
			get{return m_MultiSelect;}
			set{m_MultiSelect = value;}
		}

		/// <summary>
		/// Get the currently selected nodes as an array.
		/// </summary>
		/// <remarks>
		/// Do not modify the returned array.
		/// </remarks>
		public TreeNode[] SelectedNodes
		{
			get{return (TreeNode[])m_Selection.ToArray(typeof(TreeNode));}
		}

		#endregion // Public Properties

		#region GalrozaTreeView Events

		/// <summary>
		/// Delegate for the SupplyDragImage event.
		/// </summary>
		public delegate void SupplyDragImageEventHandler(object sender, SupplyDragImageEventArgs Args);

		/// <summary>
		/// Delegate for the NodesMoved event.
		/// </summary>
		public delegate void NodeMovedEventHandler(object sender, NodeMovedEventArgs args);

		/// <summary>
		/// SupplyDragImage event.
		/// </summary>
		public event SupplyDragImageEventHandler SupplyDragImage;

		/// <summary>
		/// NodesMoved event.
		/// </summary>
		public event NodeMovedEventHandler NodesMoved;
		#endregion // GalrozaTreeView Events

		#region GalrozaTreeView Drag and Drop drawing methods

		/// <summary>
		/// Available drop modes.
		/// </summary>
		public enum DropModes
		{
			None		= 0,

			BeforeNode	= 0x01,
			OverNode	= 0x02,
			AfterNode	= 0x04,

			All			= 0xffff
		}

		/// <summary>
		/// Draw drop feedback over the tree view.
		/// </summary>
		/// <param name="node">
		/// Node that was pointed by the mouse cursor.
		/// </param>
		/// <param name="modes">
		/// Possible drag modes.
		/// </param>
		public void DrawFeedback(TreeNode node, DropModes modes)
		{
			Graphics g = CreateGraphics();
			Point p = PointToClient(MousePosition);
			Pen pen = new Pen(m_DropColor);

			// The top 3 pixels of a node's row mean "before" and the bottom 3 pixels mean "after";
			// the rest of the row means "over". With a 16-pixel row at Y 32, a pointer at Y 33
			// draws a line at 32 and one at Y 46 draws a line at 48.
			if ((modes & DropModes.BeforeNode) != 0 && p.Y < node.Bounds.Top + 3)
			{
				m_DropMode = DropModes.BeforeNode;

				int nTop = node.Bounds.Top;
				Rectangle rect = node.Bounds;
				TreeNode others = node.PrevVisibleNode;
				// The line is widened to cover the neighbouring node as well, so the marker reads
				// as falling between two rows of different indent.
				if (others != null)
					rect = Rectangle.Union(node.Bounds, others.Bounds);
				g.DrawLine(pen, rect.Left, nTop, rect.Right, nTop);
			}
			else if ((modes & DropModes.AfterNode) != 0 && p.Y > node.Bounds.Bottom - 3)
			{
				m_DropMode = DropModes.AfterNode;

				int nBottom = node.Bounds.Bottom;
				Rectangle rect = node.Bounds;
				TreeNode others = node.NextVisibleNode;
				if (others != null)
					rect = Rectangle.Union(node.Bounds, others.Bounds);
				else
					nBottom--;
				g.DrawLine(pen, rect.Left, nBottom, rect.Right, nBottom);
			}
			else if ((modes & DropModes.OverNode) != 0)
			{
				m_DropMode = DropModes.OverNode;
				g.DrawRectangle(pen, node.Bounds.Left, node.Bounds.Top, node.Bounds.Width - 1, node.Bounds.Height - 1);
			}
			else
				m_DropMode = DropModes.None;

			// The node is stored even for None, so RemoveFeedback can clear whatever was drawn
			// last; the drop itself uses m_DropMode.
			m_DropNode = node;
		}

		/// <summary>
		/// Remove drawn feedback already displayed.
		/// </summary>
		public void RemoveFeedback()
		{
			if (m_DropNode != null)
			{
				// The band is one pixel taller at each side than the node row, so lines drawn on
				// the row's top or bottom edge are erased as well.
				Rectangle rect = new Rectangle(0, m_DropNode.Bounds.Top - 1, Width, m_DropNode.Bounds.Height + 2);
				Invalidate(rect);
				Update();
			}
		}

		#endregion // GalrozaTreeView Drag and Drop drawing methods

		#region GalrozaTreeView Selection methods

		private ArrayList m_Selection = new ArrayList();

		/// <summary>
		/// Select a specified node.
		/// </summary>
		/// <param name="node">Node to select</param>
		public void SelectNode(TreeNode node)
		{
			if (!MultiSelect)
				return;

			// Selected nodes are marked by their own colours, because the native tree only
			// highlights a single selected node.
			node.BackColor = SystemColors.Highlight;
			node.ForeColor = SystemColors.HighlightText;

			// and add to the selection list
			m_Selection.Add(node);
		}

		/// <summary>
		/// Unselect a specified node
		/// </summary>
		/// <param name="node">Node to unselect</param>
		public void UnselectNode(TreeNode node)
		{
			if (!MultiSelect)
				return;

			// unselect the current node
			node.BackColor = BackColor;
			node.ForeColor = ForeColor;
			// Children are unselected too, so a collapsed or removed subtree cannot keep hidden
			// selected nodes.
			m_Selection.Remove(node);

			// fall through all child nodes, too!
			foreach (TreeNode other in node.Nodes)
				UnselectNode(other);
		}

		/// <summary>
		/// Unselect all (known selected) nodes.
		/// </summary>
		public void UnselectAll()
		{
			if (!MultiSelect)
				return;

			foreach (TreeNode node in m_Selection)
			{
				node.BackColor = BackColor;
				node.ForeColor = ForeColor;
			}

			m_Selection.Clear();
		}

		#endregion //GalrozaTreeView Selection methods

		#region GalrozaTreeView Overridden Methods

		/// <summary>
		/// WndProc override.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			// implement auto sizing...
			if (m.Msg == 0x1100 || // TVM_INSERTITEMA
				m.Msg == 0x1132 || // TVM_INSERTITEMW
				m.Msg == 0x1101)   // TVM_DELETEITEM
				if (AutoSize)
					TreeViewHelper.AutoSize(this);
		}

		/// <summary>
		/// OnAfterExpand override.
		/// </summary>
		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand(e);

			if (AutoSize)
				TreeViewHelper.AutoSize(this);
		}

		/// <summary>
		/// OnAfterCollapse override.
		/// </summary>
		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			base.OnAfterCollapse(e);

			if (AutoSize)
				TreeViewHelper.AutoSize(this);
		}

		/// <summary>
		/// OnBeforeSelect override.
		/// </summary>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect(e);

			if (!MultiSelect)
				return;

			// a control-click on an already selected node unselects it
			if (ModifierKeys == Keys.Control &&
				m_Selection.Contains(e.Node))
			{
				UnselectNode(e.Node);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// OnAfterSelect override.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);

			if (!MultiSelect)
			{
				// clear selection array and just select current item
				m_Selection.Clear();
				m_Selection.Add(e.Node);
				return;
			}

			// check if both nodes have the same parent
			bool sameParent = (m_SelStart != null &&
							   m_SelStart.Parent == e.Node.Parent);

			// handle control key for multiple-select
			if (sameParent && ModifierKeys == Keys.Control)
			{
				if (!m_Selection.Contains(e.Node))
					SelectNode(e.Node);
				else
					UnselectNode(e.Node);
				m_SelStart = m_SelEnd = e.Node;
			}

			// handle shift modifier to select a range of nodes
			else if (sameParent && ModifierKeys == Keys.Shift)
			{
				TreeNodeCollection siblings = TreeViewHelper.GetSiblingNodes(e.Node);
				// The old range runs from anchor to end in either direction, so the indexes are
				// swapped into ascending order before the loop; anchor 5 and end 2 unselect 2
				// through 5.
				int nStart = siblings.IndexOf(m_SelStart);
				int nEnd = siblings.IndexOf(m_SelEnd);

				// unselect previous range
				if (nStart > nEnd)
				{
					int nTmp = nStart;
					nStart = nEnd;
					nEnd = nTmp;
				}
				for (int i = nStart; i <= nEnd; i++)
				{
					UnselectNode(siblings[i]);
				}

				// select new range
				nStart = siblings.IndexOf(m_SelStart);
				nEnd = siblings.IndexOf(e.Node);
				if (nStart > nEnd)
				{
					int nTmp = nStart;
					nStart = nEnd;
					nEnd = nTmp;
				}
				for (int i = nStart; i <= nEnd; i++)
				{
					SelectNode(siblings[i]);
				}

				m_SelEnd = e.Node;
			}

			// otherwise toss aside current selection and select new item
			else
			{
				// clear current selection
				UnselectAll();
 
				// select new node
				SelectNode(e.Node);
				m_SelStart = m_SelEnd = e.Node;
			}
		}

		/// <summary>
		/// OnBeforeLabelEdit override.
		/// </summary>
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnBeforeLabelEdit(e);

			// Renaming a label only makes sense for a single node, so editing is refused while
			// several are selected.
			if (m_Selection.Count > 1)
				e.CancelEdit = true;
		}

		/// <summary>
		/// OnMouseDown override.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			TreeNode node = TreeViewHelper.GetNodeUnderMouse(this, false);
			if (node == null)
				return;

			// The rectangle is centred on the press point and is twice the system drag size each
			// way; a drag starts only once the pointer leaves it, so small movements during a
			// click do not start one.
			m_DragRect = new Rectangle(e.X - SystemInformation.DragSize.Width, e.Y - SystemInformation.DragSize.Height, 2 * SystemInformation.DragSize.Width, 2 * SystemInformation.DragSize.Height);
		}

		/// <summary>
		/// OnMouseUp override.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			m_DragRect = Rectangle.Empty;
		}

		/// <summary>
		/// OnMouseMove override.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (e.Button == MouseButtons.Left &&
				!m_IsDragging && !m_DragRect.IsEmpty &&
				!m_DragRect.Contains(e.X, e.Y))
			{
				m_DragRect = Rectangle.Empty;

				TreeNode node = TreeViewHelper.GetNodeUnderMouse(this, false);
				// A press on an unselected node selects it first, so the drag carries that node
				// and not the previous selection.
				if (!m_Selection.Contains(node))
					SelectedNode = node;

				m_IsDragging = true;

				// allow host to give us a draggable image
				SupplyDragImageEventArgs args = new SupplyDragImageEventArgs(SelectedNodes);
				OnSupplyDragImage(args);
				// create a draggable representation of the tree:
				if (args.Image != null)
				{
					if (m_TransparentDrag == null)
					{
						m_TransparentDrag = new TransparentDrag();
						m_TransparentDrag.Opacity = args.Opacity;
					}
					m_TransparentDrag.StartDrag(args.Image, args.Image.Width / 2, - 10);
				}

				IDataObject data = GetDataObject();
				// DoDragDrop does not return until the drop or cancel, so all cleanup below runs
				// after the whole drag has finished.
				DoDragDrop(data, DragDropEffects.All);
				// now that dragging is complete invalidate to
				// remove dragging feedback.
				Invalidate();
				// clear m_IsDragging flag
				m_IsDragging = false;
				if (m_TransparentDrag != null)
				{
					m_TransparentDrag.CompleteDrag();
					m_TransparentDrag = null;
				}
			}
		}

		/// <summary>
		/// OnDragOver override.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			// Only drags started by this control are handled; other drags get the base behaviour.
			if (!m_IsDragging)
			{
				base.OnDragOver(e);
				return;
			}

			// set the default, gets updated by other code
			e.Effect = DragDropEffects.None;
			RemoveFeedback();

			TreeNode node = TreeViewHelper.GetNodeUnderMouse(this, false);
			if (node == null)
				return;

			// retrieve node data
			TreeNode[] dropNodes = e.Data.GetData(typeof(TreeNode[])) as TreeNode[];
			// Dropping onto one of the dragged nodes is refused. Dropping a node into its own
			// subtree is refused as well.
			bool intoSelf = false;
			for (TreeNode parent = node; dropNodes != null && parent != null; parent = parent.Parent)
				if (Array.IndexOf(dropNodes, parent) >= 0)
					intoSelf = true;
			if (dropNodes == null || intoSelf) // disallow drop onto self
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			e.Effect = DragDropEffects.Move;

			// draw insertion point
			DrawFeedback(node, DropModes.All);
		}

		/// <summary>
		/// OnGiveFeedback override.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
		{
			base.OnGiveFeedback(gfbevent);

			if (m_TransparentDrag != null)
			{
				// work out where to show a dragged image
				m_TransparentDrag.MoveDrag();
			}
		}

		/// <summary>
		/// OnDragEnter override.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// do not call base eventhandler just return to signal acceptance!
		}

		/// <summary>
		/// OnDragLeave override.
		/// </summary>
		protected override void OnDragLeave(EventArgs e)
		{
			if (!m_IsDragging)
			{
				base.OnDragLeave(e);
				return;
			}

			m_DropNode = null;
		}

		/// <summary>
		/// OnDragDrop override.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			m_DropNode = null;
			Invalidate();

			if (!m_IsDragging)
			{
				base.OnDragDrop(e);
				return;
			}

			TreeNode node = TreeViewHelper.GetNodeUnderMouse(this, false);
			if (node == null)
				return;

			// in all possible positive drop cases we need to know the
			// tree nodes siblings and the current index
			TreeNodeCollection siblings;
			int nIndex;
			// The mode is the one DrawFeedback last computed from the pointer position, so the
			// drop goes exactly where the marker was shown.
			switch (m_DropMode)
			{
				case DropModes.AfterNode:
				{
					siblings = TreeViewHelper.GetSiblingNodes(node);
					// After a node means the index right past it in the same collection; over a
					// node appends to the end of its children.
					nIndex = siblings.IndexOf(node) + 1;
					break;
				}

				case DropModes.BeforeNode:
				{
					siblings = TreeViewHelper.GetSiblingNodes(node);
					nIndex = siblings.IndexOf(node);
					break;
				}

				case DropModes.OverNode:
				{
					siblings = node.Nodes;
					nIndex = siblings.Count;
					break;
				}

				default: // DropModes.None
					return;
			}

			// retrieve node data
			TreeNode[] dropNodes = e.Data.GetData(typeof(TreeNode[])) as TreeNode[];

			// in all these cases the nodes shall be inserted at the given index
			foreach (TreeNode dropNode in dropNodes)
			{
				// removing a node placed before the target shifts the target index down
				int nOld = siblings.IndexOf(dropNode);
				if (nOld >= 0 && nOld < nIndex)
					nIndex--;

				// remove new node from tree
				dropNode.Remove();

				// add node as last entry to list
				if (nIndex == siblings.Count)
					siblings.Add(dropNode);
				// insert node at specified position in list
				else
					siblings.Insert(nIndex, dropNode);
				nIndex++;
			}
			// expand affected node if required
			if (node.Nodes.Count > 0)
				node.ExpandAll();

			// Notify host
			OnNodesMoved(dropNodes);
		}

		/// <summary>
		/// OnGotFocus override.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Selected nodes are shown in highlight colours only while the control has focus;
			// otherwise they are drawn in the plain control colour.
			OnUpdateNodeColors();
		}

		/// <summary>
		/// OnLostFocus override.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			OnUpdateNodeColors();
		}

		#endregion // GalrozaTreeView Overridden Methods

		#region WELTETIXTreeView Events Methods

		/// <summary>
		/// Get supported data object.
		/// </summary>
		/// <returns>IDataObject</returns>
		protected virtual IDataObject GetDataObject()
		{
			IDataObject data = new DataObject();
			// The payload is keyed by the TreeNode[] type, and OnDragOver and OnDragDrop read the
			// same key.
			data.SetData(typeof(TreeNode[]), SelectedNodes);

			return data;
		}

		/// <summary>
		/// OnSupplyDragImage event method.
		/// </summary>
		/// <param name="Args">SupplyDragImageEventArgs</param>
		protected virtual void OnSupplyDragImage(SupplyDragImageEventArgs Args)
		{
			if (SupplyDragImage != null)
				SupplyDragImage(this, Args);
		}

		/// <summary>
		/// OnNodesMoved event method.
		/// </summary>
		/// <param name="nodes">Nodes that were moved</param>
		protected virtual void OnNodesMoved(TreeNode[] nodes)
		{
			if (NodesMoved != null)
				NodesMoved(this, new NodeMovedEventArgs(nodes));
		}


		/// <summary>
		/// OnUpdateNodeColors event method.
		/// </summary>
		/// <remarks>
		/// Called when the control receives or looses focus!
		/// </remarks>
		protected virtual void OnUpdateNodeColors()
		{
			if (!MultiSelect)
				return;

			if (Focused)
			{
				// make nodes visibly selected
				foreach (TreeNode node in m_Selection)
				{
					node.BackColor = SystemColors.Highlight;
					node.ForeColor = SystemColors.HighlightText;
				}
			}
			else
			{
				// show selected nodes dimmed while the control has no focus
				foreach (TreeNode node in m_Selection)
				{
					node.BackColor = SystemColors.Control;
					node.ForeColor = ForeColor;
				}
			}
		}

		#endregion // WELTETIXTreeView Events methods

		#region Code for handling dragging

		/// <summary>
		/// EventArgs supplied along with SupplyDragImage event.
		/// </summary>
		public class SupplyDragImageEventArgs : EventArgs
		{
			private TreeNode[] m_Nodes;
			private Image m_Image;
			private double m_Opacity;

			public SupplyDragImageEventArgs(TreeNode[] Nodes)
			{
				m_Nodes = Nodes;
				// Opacity starts at 1.0, fully opaque, unless the handler changes it.
				m_Opacity = 1.0;
			}

			public TreeNode[] Nodes
			{
				get{return m_Nodes;}
			}

			public Image Image
			{
				get{return m_Image;}
				set{m_Image = value;}
			}

			public double Opacity
			{
				get{return m_Opacity;}
				set{m_Opacity = value;}
			}
		}

		/// <summary>
		/// <see cref="GalrozaTreeView.NodesMoved"/> event arguments.
		/// </summary>
		public class NodeMovedEventArgs : System.EventArgs
		{
			private System.Collections.IList m_Nodes;

			/// <summary>
			/// <see cref="NodeMovedEventArgs"/> Constructor.
			/// </summary>
			/// <param name="nodes">
			/// Nodes that were moved
			/// </param>
			public NodeMovedEventArgs(System.Collections.IList nodes)
			{
				Nodes = nodes;
			}

			/// <summary>
			/// Nodes that were moved.
			/// </summary>
			public System.Collections.IList Nodes
			{
				get{return m_Nodes;}
				set{m_Nodes = value;}
			}
		}

		/// <summary>
		/// Location at which a potential drag initialized.
		/// </summary>
		private Rectangle m_DragRect = Rectangle.Empty;
		/// <summary>
		/// Draw translucent image when dragging.
		/// </summary>
		private TransparentDrag m_TransparentDrag;
		/// <summary>
		/// When dragging this tells which node we got dropped onto
		/// </summary>
		private TreeNode m_DropNode;

		/// <summary>
		/// How does the drop refer to the current drop node?
		/// </summary>
		private DropModes m_DropMode;

		#endregion // Code for handling dragging
	}
}
