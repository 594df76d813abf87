/*
 * Shows trace output in a read-only monospaced text box. A nested TraceListener is added to
 * Trace.Listeners when the window handle is created and removed when it is destroyed, so text is
 * taken only while a window exists. Each Write or WriteLine from any thread is passed to the
 * form's thread with BeginInvoke before it reaches the text box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows.Forms
{
	/// <summary>
	/// Shows the lines written to System.Diagnostics.Trace while it is open.
	/// </summary>
	public class TraceForm : Form
	{
		public TraceForm()
		{
			m_TextBox = new TextBox();
			m_TextBox.Multiline = true;
			m_TextBox.ReadOnly = true;
			m_TextBox.ScrollBars = ScrollBars.Both;
			m_TextBox.WordWrap = false;
			m_TextBox.Font = new Font(FontFamily.GenericMonospace, 8.25f);
			m_TextBox.Dock = DockStyle.Fill;
			Controls.Add(m_TextBox);
			Text = "Trace";
			Name = "TraceForm";
			ShowInTaskbar = false;
			Size = new Size(600, 300);
			m_Listener = new Listener(this);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A handle can be created more than once, and this check keeps one registration so
			// that no line is shown twice.
			if (!Trace.Listeners.Contains(m_Listener))
				Trace.Listeners.Add(m_Listener);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Trace.Listeners.Remove(m_Listener);
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Appends text on the form's thread, whichever thread traced it.
		/// </summary>
		private void Append(string text)
		{
			try
			{
				// BeginInvoke needs a handle, so text traced before the window exists, or after it
				// closes, is dropped.
				if (IsHandleCreated)
					BeginInvoke(new Action<string>(m_TextBox.AppendText), text);
			}
			catch (InvalidOperationException)
			{
				// The window went away after the test above.
			}
		}

		private class Listener : TraceListener
		{
			public Listener(TraceForm form)
			{
				m_Form = form;
			}

			public override void Write(string message)
			{
				m_Form.Append(message);
			}

			public override void WriteLine(string message)
			{
				m_Form.Append(message + Environment.NewLine);
			}

			private readonly TraceForm m_Form;
		}

		private readonly TextBox m_TextBox;
		private readonly Listener m_Listener;
	}
}
