/*
 * A process-wide tool tip service held entirely in static state: one tip window, one timer and the
 * client whose tip is showing are shared by every advised client. Advise hooks the client
 * control's MouseHover, MouseLeave and MouseDown events. A hover looks the control up among the
 * clients, checks the text and the cursor position, and calls Show; leaving the control, pressing
 * a mouse button or the timer's tick all end in Hide. The window and the timer are created on the
 * first Show and reused afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The tool tip service: for each advised client, a tip window shows the client's TT_Text
	/// (in its TT_Font and TT_Format) below TT_Rect of TT_Control when the mouse rests over it,
	/// and hides when the mouse leaves, is pressed, or after a while.
	/// </summary>
	public class GalrozaToolTip
	{
		/// <summary>
		/// Milliseconds a tip stays up before the timer hides it, here 5 seconds.
		/// </summary>
		private const int ShowTime = 5000;

		private static ArrayList s_Clients = new ArrayList();
		private static TipWindow s_Window;
		private static IToolTipClient s_Current;
		private static Timer s_Timer;

		private GalrozaToolTip()
		{
		}

		public static void Advise(IToolTipClient client)
		{
			// Null and already advised clients are ignored, so each client's control is hooked
			// only once.
			if (client == null || s_Clients.Contains(client))
				return;

			s_Clients.Add(client);
			Control c = client.TT_Control;
			c.MouseHover += new EventHandler(OnMouseHover);
			c.MouseLeave += new EventHandler(OnHide);
			c.MouseDown += new MouseEventHandler(OnMouseDown);
		}

		public static void Unadvise(IToolTipClient client)
		{
			if (client == null || !s_Clients.Contains(client))
				return;

			// Hides only when this client's tip is the one showing; another client's tip stays up.
			if (client == s_Current)
				Hide();

			s_Clients.Remove(client);
			Control c = client.TT_Control;
			// Removing a new delegate for the same static method unhooks the one Advise added,
			// since delegates compare by target and method.
			c.MouseHover -= new EventHandler(OnMouseHover);
			c.MouseLeave -= new EventHandler(OnHide);
			c.MouseDown -= new MouseEventHandler(OnMouseDown);
		}

		public static bool IsAdvised(IToolTipClient client)
		{
			return s_Clients.Contains(client);
		}

		private static IToolTipClient FindClient(object control)
		{
			// Linear search by control reference; when two clients share one control, the first
			// advised answers.
			foreach (IToolTipClient client in s_Clients)
			{
				if (client.TT_Control == control)
					return client;
			}
			return null;
		}

		private static void OnMouseHover(object sender, EventArgs e)
		{
			IToolTipClient client = FindClient(sender);
			if (client == null)
				return;

			Control c = client.TT_Control;
			string text = client.TT_Text;
			// TT_Rect is in the control's client coordinates, so the screen cursor is converted
			// before the test; empty text or a cursor outside the rect shows nothing.
			if (text == null || text == string.Empty || !client.TT_Rect.Contains(c.PointToClient(Cursor.Position)))
				return;

			Show(client, text);
		}

		private static void OnMouseDown(object sender, MouseEventArgs e)
		{
			Hide();
		}

		private static void OnHide(object sender, EventArgs e)
		{
			Hide();
		}

		private static void Show(IToolTipClient client, string text)
		{
			// A window the user closed is disposed, so a new one replaces it.
			if (s_Window == null || s_Window.IsDisposed)
				s_Window = new TipWindow();
			if (s_Timer == null)
			{
				s_Timer = new Timer();
				s_Timer.Interval = ShowTime;
				// The tick goes to the same handler as MouseLeave, so expiry is just a Hide.
				s_Timer.Tick += new EventHandler(OnHide);
			}

			s_Current = client;
			s_Window.SetText(text, client.TT_Font, client.TT_Format);

			// Below the tip area, so the window never covers what the mouse rests on.
			Rectangle rcArea = client.TT_Control.RectangleToScreen(client.TT_Rect);
			// Example: with the cursor at screen x 500 and the area's bottom at screen y 300, the
			// window's top left is (500, 302) before it is passed to
			// ObjectAlign.MoveToScreenBounds.
			Rectangle rc = new Rectangle(new Point(Cursor.Position.X, rcArea.Bottom + 2), s_Window.Size);
			s_Window.Location = ObjectAlign.MoveToScreenBounds(rc);
			s_Window.Show();

			// Stop then Start restarts the countdown, so every new tip gets the full ShowTime.
			s_Timer.Stop();
			s_Timer.Start();
		}

		private static void Hide()
		{
			s_Current = null;
			if (s_Timer != null)
				s_Timer.Stop();
			if (s_Window != null && !s_Window.IsDisposed)
				s_Window.Hide();
		}

		/// <summary>
		/// A borderless window that shows the tip text and takes no activation.
		/// </summary>
		private class TipWindow : Form
		{
			private string m_Text = string.Empty;
			private Font m_Font;
			private StringFormat m_Format;

			public TipWindow()
			{
				FormBorderStyle = FormBorderStyle.None;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				TopMost = true;
				BackColor = SystemColors.Info;
				ForeColor = SystemColors.InfoText;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);
			}

			/// <summary>
			/// The tip appears without taking focus from the form the user is working in.
			/// </summary>
			protected override bool ShowWithoutActivation
			{
				get { return true; }
			}

			public void SetText(string text, Font font, StringFormat format)
			{
				m_Text = text;
				m_Font = (font != null) ? font : Control.DefaultFont;
				// The tip shows the whole text, so trimming and wrapping are off.
				m_Format = new StringFormat((format != null) ? format : StringFormat.GenericDefault);
				m_Format.Trimming = StringTrimming.None;
				m_Format.FormatFlags |= StringFormatFlags.NoWrap;

				using (Graphics g = CreateGraphics())
				{
					Size size = Size.Ceiling(g.MeasureString(m_Text, m_Font, PointF.Empty, m_Format));
					// The 6 and 4 pixels match the Inflate(-3, -2) in OnPaint: 3 pixels on the
					// left and right, 2 on the top and bottom, so the measured text fits its
					// drawing area.
					ClientSize = new Size(size.Width + 6, size.Height + 4);
				}
				Invalidate();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle rc = ClientRectangle;
				e.Graphics.Clear(BackColor);
				ControlPaint.DrawBorder(e.Graphics, rc, SystemColors.InfoText, ButtonBorderStyle.Solid);
				using (Brush brush = new SolidBrush(ForeColor))
				{
					e.Graphics.DrawString(m_Text, m_Font, brush, Rectangle.Inflate(rc, -3, -2), m_Format);
				}
			}
		}
	}
}
