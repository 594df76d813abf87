using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Controls hosted on a table view over a cell (the edit controls). Each keeps its cell
	/// position and its margins inside the cell; UpdateControlBounds lays them out again after
	/// scrolling or column changes.
	/// </summary>
	public class AttachedControlsList
	{
		private TableViewBase m_View;
		private ArrayList m_Entries = new ArrayList();

		private class Entry
		{
			public Control Control;
			public Position Position;
			public Margins Margins;
		}

		public AttachedControlsList(TableViewBase View)
		{
			m_View = View;
		}

		public void Add(Control Control, Position Position, Margins Margins)
		{
			Entry entry = new Entry();
			entry.Control = Control;
			entry.Position = Position;
			entry.Margins = Margins;
			m_Entries.Add(entry);

			// The view places the control itself, so the scroll manager must not move it too.
			m_View.StationaryControls.Add(Control);
			m_View.Controls.Add(Control);
		}

		public void Remove(Control Control)
		{
			for (int i = m_Entries.Count - 1; i >= 0; i--)
			{
				if (((Entry)m_Entries[i]).Control == Control)
				{
					m_Entries.RemoveAt(i);
				}
			}
			m_View.Controls.Remove(Control);
			m_View.StationaryControls.Remove(Control);
		}

		public void UpdateControlBounds()
		{
			foreach (Entry entry in m_Entries)
			{
				Rectangle rect = m_View.DisplayPositionToDisplayRect(m_View.DisplayPositionFromPosition(entry.Position));
				rect.X += entry.Margins.Left;
				rect.Y += entry.Margins.Top;
				rect.Width -= entry.Margins.Left + entry.Margins.Right;
				rect.Height -= entry.Margins.Top + entry.Margins.Bottom;
				entry.Control.Bounds = rect;
			}
		}
	}
}
