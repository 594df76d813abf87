using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Arguments of StartDrag: the dragged indices, and what a handler supplies for the drag
	/// (data, image, allowed effects; None cancels the drag).
	/// </summary>
	public class StartDragEventArgs : EventArgs
	{
		private int[] m_Indices;
		private object m_Tag;
		private object m_Data;
		private Image m_Image;
		private DragDropEffects m_AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;

		public StartDragEventArgs(int[] indices)
		{
			m_Indices = indices;
		}

		public int[] Indices
		{
			get { return m_Indices; }
		}

		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public object Data
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public Image Image
		{
			get { return m_Image; }
			set { m_Image = value; }
		}

		public DragDropEffects AllowedEffects
		{
			get { return m_AllowedEffects; }
			set { m_AllowedEffects = value; }
		}
	}
}
