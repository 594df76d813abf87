/*
 * Builds a themed replacement for the standard message box from the same button, icon and
 * default-button choices, with an optional "Don't show again" check box. The constructor does all
 * layout in one pass: the message label first, then the icon centered beside it, then the check
 * box below, then buttons placed right to left from the widest of the text and a 292-pixel
 * minimum. OnLoad widens the form to fit the caption. OnPaint draws the icon in the rectangle
 * computed during layout. OnClosing stores the chosen result under the given entry name when the
 * box is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using WELTETIX.Misc.App;

namespace WELTETIX.BaseControls
{
	internal class GalrozaMessageBoxImpl : GalrozaApplicationForm
	{
		#region Private Fields

		/// <summary>
		/// Area for the icon, set during layout and used by OnPaint; it stays empty when no icon is
		/// chosen.
		/// </summary>
		private Rectangle m_IconRect;
		private Icon m_Icon;
		private GalrozaLabel m_TextBox;
		private GalrozaCheckBox m_CheckBox;
		private GalrozaButton m_Button1;
		private GalrozaButton m_Button2;
		private GalrozaButton m_Button3;
		/// <summary>
		/// Settings key for the "Don't show again" choice; null means no check box is created.
		/// </summary>
		private string m_Entry;

		#endregion
		#region Constructors

		public GalrozaMessageBoxImpl( string dontAskAgain, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
		{
			m_Entry = dontAskAgain;
			
			// Falls back to a single OK button if the buttons value matches no case below.
			DialogResult[] results = new DialogResult[] {DialogResult.OK};

			switch (buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore :
					results = new DialogResult[] {DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
					break;
				case MessageBoxButtons.OK :
					results = new DialogResult[] {DialogResult.OK};
					break;
				case MessageBoxButtons.OKCancel :
					results = new DialogResult[] {DialogResult.OK, DialogResult.Cancel};
					break;
				case MessageBoxButtons.RetryCancel :
					results = new DialogResult[] {DialogResult.Retry, DialogResult.Cancel};
					break;
				case MessageBoxButtons.YesNo :
					results = new DialogResult[] {DialogResult.Yes, DialogResult.No};
					break;
				case MessageBoxButtons.YesNoCancel :
					results = new DialogResult[] {DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
					break;
			}
			// WinForms gives Asterisk and Information the same value, and does the same for Error,
			// Hand and Stop, and for Exclamation and Warning, so the first matching branch of each
			// group decides the icon. MessageBoxIcon.None matches nothing, leaving m_Icon null and
			// showing no icon.
			if (icon == MessageBoxIcon.Asterisk) 
			{
				m_Icon = SystemIcons.Asterisk;
			} 
			else if (icon == MessageBoxIcon.Error) 
			{
				m_Icon = SystemIcons.Error;
			} 
			else if (icon == MessageBoxIcon.Exclamation) 
			{
				m_Icon = SystemIcons.Exclamation;
			} 
			else if (icon == MessageBoxIcon.Hand) 
			{
				m_Icon = SystemIcons.Hand;
			} 
			else if (icon == MessageBoxIcon.Information) 
			{
				m_Icon = SystemIcons.Information;
			} 
			else if (icon == MessageBoxIcon.Question) 
			{
				m_Icon = SystemIcons.Question;
			} 
			else if (icon == MessageBoxIcon.Stop) 
			{
				m_Icon = SystemIcons.Error;
			} 
			else if (icon == MessageBoxIcon.Warning) 
			{
				m_Icon = SystemIcons.Warning;
			}

			ThemeItemID = GalrozaMessageBox.ThemeItemID;
			

			Rectangle r = this.DisplayRectangle;

			SuspendLayout();

			m_TextBox = new GalrozaLabel();
			m_TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_TextBox.AutoSize = true;
			m_TextBox.BackColor = Color.Transparent;			
			m_TextBox.Location = new Point( r.Left + 8, r.Top + 8 );
			m_TextBox.MultiLine = true;
			m_TextBox.TabIndex = 0;
			m_TextBox.TabStop = false;
			// Turns literal backslash-r-backslash-n sequences in the text into real line breaks,
			// so escaped text from settings or translations shows on separate lines.
			m_TextBox.Text = text.Replace("\\r\\n", "\r\n");
			Controls.Add( m_TextBox );

			// Lowest edge of the message area; the check box and buttons are stacked below it.
			int textBoxesBottom = m_TextBox.Bottom;

			// Centers the icon and the label on each other vertically. For a 32-pixel icon and a
			// 20-pixel label, height is 32, the icon sits at the top offset, and the label moves
			// down by 6.
			if (m_Icon != null)
			{
				int height = Math.Max(m_TextBox.Height, m_Icon.Height);
				textBoxesBottom = m_TextBox.Top + height;
				m_IconRect = new Rectangle( r.Left + 8, r.Top + 8 + (height - m_Icon.Height) / 2, m_Icon.Width, m_Icon.Height);
				m_TextBox.Left = m_IconRect.Right + 8;
				m_TextBox.Top += (height - m_TextBox.Height) / 2;
			}

			// The right edge the buttons line up against: the label's right edge, or 292 if the
			// label ends further left, so short messages still get a minimum width.
			int buttonX = Math.Max( m_TextBox.Right, 292 );

			// Fixed here, before buttons are placed, so the form width depends only on the text
			// and the 292 minimum plus an 8-pixel margin.
			int clientWidth = buttonX + 8;

			if( m_Entry != null )
			{
				m_CheckBox = new GalrozaCheckBox();
				m_CheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				m_CheckBox.AutoSize = true;
				m_CheckBox.BackColor = Color.Transparent;
				m_CheckBox.Location = new Point( r.Left + 13, textBoxesBottom + 8 );
				m_CheckBox.TabIndex = 0;
				m_CheckBox.Text = WELTETIX.Translation.TranslatorHelper.Localize("GalrozaMessageBox.DontShowAgain", "Don't show again");
				Controls.Add( m_CheckBox );

				textBoxesBottom = m_CheckBox.Bottom;
			}

			// Buttons are placed right to left. Each one ends at buttonX, and buttonX then moves
			// left by that button's width plus an 8-pixel gap, so results[2] is rightmost and
			// results[0] leftmost.
			if (results.Length > 2)
			{
				m_Button3 = new GalrozaButton();
				m_Button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				m_Button3.AutoSize = true;
				m_Button3.BackColor = Color.Transparent;
				m_Button3.DialogResult = results[2];
				m_Button3.Location = new Point( buttonX - m_Button3.Width, textBoxesBottom + 8 );
				m_Button3.TabIndex = 3;
				// The translation key is built from the result name, for example
				// "GalrozaMessageBox.Retry", and the untranslated name is the fallback.
				m_Button3.Text = WELTETIX.Translation.TranslatorHelper.Localize("GalrozaMessageBox." + results[2].ToString(), results[2].ToString());
				Controls.Add( m_Button3 );
				
				buttonX -= m_Button3.Width + 8;
			}

			if (results.Length > 1)
			{
				m_Button2 = new GalrozaButton();
				m_Button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				m_Button2.AutoSize = true;
				m_Button2.BackColor = Color.Transparent;
				m_Button2.DialogResult = results[1];
				m_Button2.Location = new Point( buttonX - m_Button2.Width, textBoxesBottom + 8 );
				m_Button2.TabIndex = 2;
				m_Button2.Text = WELTETIX.Translation.TranslatorHelper.Localize("GalrozaMessageBox." + results[1].ToString(), results[1].ToString());
				Controls.Add( m_Button2 );
				
				buttonX -= m_Button2.Width + 8;
			}

			m_Button1 = new GalrozaButton();
			m_Button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			m_Button1.AutoSize = true;
			m_Button1.BackColor = Color.Transparent;
			m_Button1.DialogResult = results[0];
			m_Button1.Location = new Point( buttonX - m_Button1.Width, textBoxesBottom + 8 );
			m_Button1.TabIndex = 1;
			m_Button1.Text = WELTETIX.Translation.TranslatorHelper.Localize("GalrozaMessageBox." + results[0].ToString(), results[0].ToString());
			Controls.Add( m_Button1 );

			CanResize = false;
			// The height ends 8 pixels below the first button; all buttons share one top, so any
			// of them gives the same bottom.
			ClientSize = new Size( clientWidth, m_Button1.Bottom + 8 );
			
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;

			if (owner != null)
				StartPosition = FormStartPosition.CenterParent;
			else
				StartPosition = FormStartPosition.CenterScreen;

			Text = caption;

			ResumeLayout(false);

			// A default button that does not exist for the chosen buttons is ignored, leaving the
			// focus wherever the form puts it.
			switch(defaultButton) 
			{
				case MessageBoxDefaultButton.Button1 :
					m_Button1.Select();
					break;
				case MessageBoxDefaultButton.Button2 :
					if (m_Button2 != null)
						m_Button2.Select();
					break;
				case MessageBoxDefaultButton.Button3 :
					if (m_Button3 != null)
						m_Button3.Select();
					break;
			}
		}
		#endregion
		#region Protected Methods
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			
			// Makes the form wide enough for the caption panel's preferred width, which may be
			// more than the width set during layout.
			int width = CaptionPanel.PreferredSize.Width;
			if (width > Width)
				Width = width;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes the dialog even when the buttons have no Cancel result.
			if (keyData == Keys.Escape) 
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey (keyData);
		}


		protected override void OnClosing(CancelEventArgs e)
		{
			// Stores the dialog result as an int under the entry name, so a caller can read it
			// later and skip showing the box.
			if (m_CheckBox != null && m_CheckBox.Checked)
				UserSettings.Global.SetValue( "DontAskAgain", m_Entry, (int) DialogResult); 

			base.OnClosing (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if( m_Icon != null )
			{
				e.Graphics.DrawIconUnstretched(m_Icon, m_IconRect);
			}
		}
		#endregion
	}
}
