/*
 * Setting Form hooks the form's Load and Closed events and unhooks those of any previous form.
 * Restore applies the saved string only when it holds exactly five invariant-culture integers;
 * otherwise the form keeps its own bounds. On Closed, the bounds and state are written back in the
 * same format.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace WELTETIX.Misc.App
{
	/// <summary>
	/// Keeps a form's bounds and state across runs in UserSettings, section "WindowPersist",
	/// entry Form.Name, value "x,y,width,height,state". The saved bounds are applied when the form
	/// loads, and stored again when it closes.
	/// </summary>
	public class WindowPersist
	{
		public const string Section = "WindowPersist";

		public Form Form
		{
			get { return m_Form; }
			set
			{
				if (m_Form == value)
					return;
				if (m_Form != null)
				{
					m_Form.Load -= new EventHandler(OnLoad);
					m_Form.Closed -= new EventHandler(OnClosed);
				}
				m_Form = value;
				if (m_Form != null)
				{
					m_Form.Load += new EventHandler(OnLoad);
					m_Form.Closed += new EventHandler(OnClosed);
					// A form whose handle already exists may be past Load, so the saved bounds are
					// applied at once.
					if (m_Form.IsHandleCreated)
						Restore();
				}
			}
		}

		private void OnLoad(object sender, EventArgs e)
		{
			Restore();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			Form f = (Form)sender;
			// Maximized and minimized forms report RestoreBounds, so the normal-size rectangle is
			// what gets saved.
			Rectangle r = f.WindowState == FormWindowState.Normal ? f.Bounds : f.RestoreBounds;
			// Minimized is saved as Normal, so a form never comes back minimized.
			FormWindowState state = f.WindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
			UserSettings.Global.SetValue(Section, f.Name, string.Format(CultureInfo.InvariantCulture,
				"{0},{1},{2},{3},{4}", r.X, r.Y, r.Width, r.Height, (int)state));
		}

		private void Restore()
		{
			string text = UserSettings.Global.GetValue(Section, m_Form.Name, (string)null);
			if (text == null)
				return;
			string[] parts = text.Split(',');
			int[] v = new int[5];
			if (parts.Length != v.Length)
				return;
			for (int i = 0; i < v.Length; i++)
				if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v[i]))
					return;
			m_Form.StartPosition = FormStartPosition.Manual;
			m_Form.Bounds = new Rectangle(v[0], v[1], v[2], v[3]);
			// Example: "10,20,800,600,2" gives bounds (10, 20, 800, 600) and state 2, Maximized;
			// the manual start position keeps the form from choosing its own location.
			m_Form.WindowState = (FormWindowState)v[4];
		}

		private Form m_Form;
	}
}
