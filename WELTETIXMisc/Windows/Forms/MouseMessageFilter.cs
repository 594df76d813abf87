using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows.Forms
{
	/// <summary>
	/// Lets a form without a frame be moved and resized by its client area: a left press on the
	/// form or on a child whose ClientToNonClientRedirection is set starts a move, or a resize when
	/// it lies within ResizingBorder of the form's edge; the form then follows the mouse until the
	/// button is released. This is done here in managed code, so it works on every platform.
	/// Register it with Application.AddMessageFilter.
	/// </summary>
	public class MouseMessageFilter : IMessageFilter
	{
		public MouseMessageFilter(Form form)
		{
			m_Form = form;
		}

		public bool ClientAreaResizing
		{
			get { return m_ClientAreaResizing; }
			set { m_ClientAreaResizing = value; }
		}

		public bool ClientAreaDragging
		{
			get { return m_ClientAreaDragging; }
			set { m_ClientAreaDragging = value; }
		}

		/// <summary>
		/// Mouse moves over a disabled child are passed on to it (so its tool tip shows); Windows
		/// only, as other platforms take no such message.
		/// </summary>
		public bool RedirectMouseMove
		{
			get { return m_RedirectMouseMove; }
			set { m_RedirectMouseMove = value; }
		}

		public Margins ResizingBorder
		{
			get { return m_ResizingBorder; }
			set { m_ResizingBorder = value ?? new Margins(0, 0, 0, 0); }
		}

		public bool PreFilterMessage(ref Message m)
		{
			if (m_Tracking)
			{
				if (m.Msg == WM_MOUSEMOVE && (Control.MouseButtons & MouseButtons.Left) != 0)
				{
					Track(Cursor.Position);
					return true;
				}
				if (m.Msg == WM_MOUSEMOVE || m.Msg == WM_LBUTTONUP)
				{
					m_Tracking = false;
					m_Capture.Capture = false;
					return m.Msg == WM_LBUTTONUP;
				}
				return false;
			}
			if (m.Msg != WM_LBUTTONDOWN && m.Msg != WM_MOUSEMOVE && m.Msg != WM_MOUSEWHEEL)
				return false;
			Control target = Control.FromHandle(m.HWnd);
			if (target == null || target.FindForm() != m_Form)
				return false;
			if (m.Msg == WM_LBUTTONDOWN)
				return StartTracking(target);
			Control under = ControlHelper.FindControlByPoint(m_Form, m_Form.PointToClient(Cursor.Position));
			if (under == null || under == target || !Platform.IsWindows)
				return false;
			if (m.Msg == WM_MOUSEMOVE && m_RedirectMouseMove && !under.Enabled)
			{
				Point p = under.PointToClient(Cursor.Position);
				Messages.PostMessage(under.Handle, (uint)m.Msg, m.WParam, (IntPtr)((p.X & 0xFFFF) | (p.Y << 16)));
			}
			IMouseMessageFilterControl filterControl = under as IMouseMessageFilterControl;
			if (m.Msg == WM_MOUSEWHEEL && filterControl != null && filterControl.MouseWheelRedirection)
			{
				Messages.SendMessage(under.Handle, m.Msg, m.WParam, m.LParam);
				return true;
			}
			return false;
		}

		private bool StartTracking(Control target)
		{
			IMouseMessageFilterControl filterControl = target as IMouseMessageFilterControl;
			if (target != m_Form && (filterControl == null || !filterControl.ClientToNonClientRedirection))
				return false;
			if (m_Form.WindowState != FormWindowState.Normal)
				return false;
			Point p = m_Form.PointToClient(Cursor.Position);
			Size size = m_Form.ClientSize;
			m_Left = p.X < m_ResizingBorder.Left;
			m_Right = p.X >= size.Width - m_ResizingBorder.Right;
			m_Top = p.Y < m_ResizingBorder.Top;
			m_Bottom = p.Y >= size.Height - m_ResizingBorder.Bottom;
			bool resize = m_ClientAreaResizing && (m_Left || m_Right || m_Top || m_Bottom);
			if (!resize && !m_ClientAreaDragging)
				return false;
			if (!resize)
				m_Left = m_Right = m_Top = m_Bottom = false;
			m_Start = Cursor.Position;
			m_StartBounds = m_Form.Bounds;
			m_Capture = target;
			// Keeps the mouse messages coming while the pointer is outside the control.
			m_Capture.Capture = true;
			m_Tracking = true;
			return true;
		}

		private void Track(Point pointer)
		{
			int dx = pointer.X - m_Start.X, dy = pointer.Y - m_Start.Y;
			Rectangle b = m_StartBounds;
			if (!(m_Left || m_Right || m_Top || m_Bottom))
			{
				m_Form.Location = new Point(b.X + dx, b.Y + dy);
				return;
			}
			Size min = m_Form.MinimumSize;
			int left = b.Left, top = b.Top, right = b.Right, bottom = b.Bottom;
			if (m_Left)
				left = Math.Min(b.Left + dx, b.Right - min.Width);
			if (m_Right)
				right = Math.Max(b.Right + dx, b.Left + min.Width);
			if (m_Top)
				top = Math.Min(b.Top + dy, b.Bottom - min.Height);
			if (m_Bottom)
				bottom = Math.Max(b.Bottom + dy, b.Top + min.Height);
			m_Form.Bounds = Rectangle.FromLTRB(left, top, right, bottom);
		}

		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_MOUSEWHEEL = 0x020A;

		private readonly Form m_Form;
		private bool m_ClientAreaResizing = true;
		private bool m_ClientAreaDragging = true;
		private bool m_RedirectMouseMove;
		private Margins m_ResizingBorder = new Margins(0, 0, 0, 0);

		private bool m_Tracking;
		private bool m_Left, m_Top, m_Right, m_Bottom;
		private Point m_Start;
		private Rectangle m_StartBounds;
		private Control m_Capture;
	}
}
