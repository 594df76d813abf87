/*
 * Carries the rows being dragged, along with the allowed effects, drag data, image and opacity
 * that handlers can set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	public class RowDragEventArgs : EventArgs
	{
		/// <summary>
		/// Defaults to DragDropEffects.None (0) unless a handler sets it.
		/// </summary>
		private DragDropEffects m_AllowedEffects;
		private int[] m_Rows;
		private object m_DragData;
		private Image m_DragImage;
		/// <summary>
		/// Starts at 0.5 and is not range-checked when set.
		/// </summary>
		private double m_Opacity = 0.5;
		
		public RowDragEventArgs (int[] DragRows)
		{
			// The array is stored as given, not copied.
			m_Rows = DragRows;
		}
		
		public int[] Rows
		{
			get {
				return m_Rows;
			}
		}
		
		public DragDropEffects AllowedEffects
		{
			get {
				return m_AllowedEffects;
			}
			set {
				m_AllowedEffects = value;
			}
		}
		
		public object Data
		{
			get {
				return m_DragData;
			}
			set {
				m_DragData = value;
			}
		}
		
		public Image Image
		{
			get {
				return m_DragImage;
			}
			set {
				m_DragImage = value;
			}
		}
		
		public double Opacity
		{
			get {
				return m_Opacity;
			}
			set {
				m_Opacity = value;
			}
		}
	}
}
