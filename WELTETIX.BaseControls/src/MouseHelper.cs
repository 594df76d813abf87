using System;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Follows the mouse over a control: whether it is over it and whether the left button is
	/// held down on it.
	/// </summary>
	public class MouseHelper
	{
		private Control m_Control;
		private bool m_bMouseOver;
		private bool m_bMouseDown;

		public MouseHelper(Control control)
		{
			m_Control = control;
			m_Control.MouseEnter += new EventHandler(OnMouseEnter);
			m_Control.MouseLeave += new EventHandler(OnMouseLeave);
			m_Control.MouseDown += new MouseEventHandler(OnMouseDown);
			m_Control.MouseUp += new MouseEventHandler(OnMouseUp);
		}

		public bool MouseDown
		{
			get { return m_bMouseDown; }
		}

		public bool MouseOver
		{
			get { return m_bMouseOver; }
		}

		/// <summary>
		/// The control's state with Down while pressed, else MouseOver while hovered.
		/// </summary>
		public ControlState State
		{
			get
			{
				ControlState state = ControlsHelper.GetState(m_Control);
				if (m_bMouseDown)
					return state | ControlState.Down;
				if (m_bMouseOver)
					return state | ControlState.MouseOver;
				return state;
			}
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			m_bMouseOver = true;
			m_Control.Invalidate();
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			m_bMouseOver = false;
			m_Control.Invalidate();
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				m_bMouseDown = true;
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				m_bMouseDown = false;
		}
	}
}
