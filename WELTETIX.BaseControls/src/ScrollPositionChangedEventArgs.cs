using System;
using System.Drawing;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The scroll position before and after a change.
	/// </summary>
	public class ScrollPositionChangedEventArgs : EventArgs
	{
		private Point m_OldValue;
		private Point m_NewValue;

		public ScrollPositionChangedEventArgs(Point oldValue, Point newValue)
		{
			m_OldValue = oldValue;
			m_NewValue = newValue;
		}

		public Point OldValue
		{
			get { return m_OldValue; }
		}

		public Point NewValue
		{
			get { return m_NewValue; }
		}
	}
}
