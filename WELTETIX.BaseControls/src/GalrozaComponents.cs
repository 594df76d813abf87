/*
 * Draws a custom window caption bar and supplies its caption buttons. When the panel's handle is
 * created it looks up its form. According to ControlBox, MaximizeBox, MinimizeBox and HelpButton,
 * it lays out close, maximize, minimize and help buttons from the right edge and a system-menu
 * icon at the left, and keeps the space between them as the text rectangle. Button clicks,
 * double-clicks and right-clicks on the panel all lead to the same handlers, which change the
 * form's WindowState, close it, call its help or show the Win32 system menu. The panel must
 * already sit on a form when its handle is created and when it paints, since most members use the
 * result of FindForm directly.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WELTETIX.Misc.Windows;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes.TypeConverters;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Класс панели, к которой привязаны кнопки системного меню окна,
	/// и позволяющий двигать окно, захватив за это место за эту панель.
	/// </summary>
	public class GalrozaCaptionPanel : GalrozaPanel
	{
		// members

		private GalrozaCaptionButton buttonIcon, buttonHelp, buttonMin, buttonClose;
		/// <summary>
		/// Created only when the form has a maximize or minimize box; OnMaximize swaps its icon ID
		/// between maximize and restore.
		/// </summary>
		protected GalrozaCaptionButton buttonMax;
		/// <summary>
		/// Gap in pixels between neighbouring caption buttons and between the outer buttons and the
		/// panel edges; it starts at the system frame border width.
		/// </summary>
		private int m_ButtonOffset = SystemInformation.FrameBorderSize.Width;
		private StringAlignment m_TextAlignment;
		/// <summary>
		/// Area left between the icon and the right-hand buttons; OnHandleCreated builds it,
		/// UpdateTextRect rebuilds it on each resize, it is passed to the renderer as the text area
		/// and it is exposed as FreeAreaRectangle.
		/// </summary>
		private Rectangle m_TextRect;
		private bool m_RenderText = true;

		public GalrozaCaptionPanel()
		{
			Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Height = SystemInformation.CaptionHeight;
			Name = "GalrozaCaptionPanel";
			// Standard click and double-click handling is switched off; OnMouseDown detects
			// double-clicks itself through e.Clicks.
			SetStyle(ControlStyles.StandardClick |
					 ControlStyles.StandardDoubleClick, false);
		}

		public override string ThemeItemID
		{
			get { return base.ThemeItemID; }
			// Only children that already exist receive the new ID, and the caption buttons are
			// added only in OnHandleCreated.
			set { base.ThemeItemID = value; ApplyThemeItemIDToChildren(); }
		}

		public override Type RendererType
		{
			get { return typeof(ICaptionPanelRenderer); }
		}

		public ICaptionPanelRenderer CaptionPanelRenderer
		{
			get
			{
				// The default renderer is created lazily on first access, so this property never
				// returns before a renderer exists.
				if (Renderer == null)
					InitializeDefaultRenderer();
				return (ICaptionPanelRenderer)Renderer;
			}
		}

		public System.Drawing.Size TextSize
		{
			get
			{
				Form form = FindForm();
				return CaptionPanelRenderer.GetTextSize(CreateGraphics(), form.Text);
			}
		}

		public bool RenderText
		{
			get { return m_RenderText; }
			set { m_RenderText = value; Invalidate(); }
		}

		/// <summary>
		/// Получает размер, подходящий для кнопок.
		/// </summary>
		public System.Drawing.Size CaptionButtonSize
		{
			get { return new Size(21, 21); }
		}

		public System.Drawing.Size PreferredSize
		{
			get
			{
				Form f = FindForm();
				System.Drawing.Size txt_size = TextSize;
				// Each button slot is counted as button width plus gap; with a text width of 100
				// and an offset of 4, the width is 108, plus 50 for close and icon, 50 for
				// maximize and minimize and 25 for help, giving 233.
				int xbd = CaptionButtonSize.Width + ButtonOffset;
				int w = txt_size.Width + ButtonOffset * 2;
				if (f.ControlBox) w += xbd + xbd;
				if (f.MaximizeBox || f.MinimizeBox) w += xbd + xbd;
				if (f.HelpButton) w += xbd;
				return new System.Drawing.Size(w, txt_size.Height);
			}
		}

		public int ButtonOffset
		{
			get { return m_ButtonOffset; }
			set { m_ButtonOffset = value; }
		}

		public StringAlignment TextAlignment
		{
			get { return m_TextAlignment; }
			set { m_TextAlignment = value; }
		}

		public Rectangle FreeAreaRectangle
		{
			get { return m_TextRect; }
		}

		// private and public methods

		public static Font GetSystemCaptionFont()
		{
			User32.NONCLIENTMETRICS ncm = new User32.NONCLIENTMETRICS();
			// The structure size must be filled in before the call so that SystemParametersInfo
			// knows which layout of NONCLIENTMETRICS to write.
			ncm.cbSize = Marshal.SizeOf(typeof(User32.NONCLIENTMETRICS));
			bool b = User32.SystemParametersInfo(User32.SPI_GETNONCLIENTMETRICS,
										ncm.cbSize, ref ncm, 0);
			// If the system call fails, null is returned instead of a font.
			if (!b) return null;
			return Font.FromLogFont(ncm.lfCaptionFont);
		}

		protected override IRenderer OnCreateDefaultRenderer()
		{
			CaptionPanelRenderer r = new CaptionPanelRenderer();
			r.Style = AreaRendererStyle.LinearGradient;
			r.SetColor(ControlState.Normal, Color.Black);
			r.SetAlternateColor(ControlState.Normal, Color.DarkGray);
			r.SetAngle(ControlState.Normal, 90);
			r.Text.Align = ContentAlignment.MiddleLeft;
			r.Text.MultiLine = false;
			return r;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			Form f = FindForm();
			Size bs = CaptionButtonSize;
			int xbd = ButtonOffset;
			// Buttons are placed right to left; with Width 200 and an offset of 4, close sits at
			// 175, maximize at 150 and minimize at 125, and right ends at 121.
			int right = Width - xbd;

			if (f.ControlBox)
			{
				buttonClose = new GalrozaCaptionButton();
				buttonClose.ForegroundThemeItemID = "IconCaptionClose";
				buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				buttonClose.Size = bs;
				buttonClose.Left = right - buttonClose.Width;
				buttonClose.TabStop = false;
				buttonClose.Click += OnClose;
				Controls.Add(buttonClose);
				right -= buttonClose.Width + xbd;
			}

			if (f.MaximizeBox || f.MinimizeBox)
			{
				buttonMax = new GalrozaCaptionButton();
				// The initial icon follows the form's current state, so a form that opens
				// maximized shows the restore icon.
				buttonMax.ForegroundThemeItemID = (f.WindowState != FormWindowState.Maximized) ?
					"IconCaptionMaximize" : "IconCaptionRestore";
				buttonMax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				buttonMax.Size = bs;
				buttonMax.Left = right - buttonMax.Width;
				buttonMax.TabStop = false;
				buttonMax.Click += OnMaximize;
				// Without a maximize box the button is still shown, so that minimize keeps its
				// position, but it is disabled and drawn at half opacity.
				if (!f.MaximizeBox)
				{
					buttonMax.Enabled = false;
					buttonMax.Opacity = 0.5;
				}
				Controls.Add(buttonMax);
				right -= buttonMax.Width + xbd;

				buttonMin = new GalrozaCaptionButton();
				buttonMin.ForegroundThemeItemID = "IconCaptionMinimize";
				buttonMin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				buttonMin.Size = bs;
				buttonMin.Left = right - buttonMin.Width;
				buttonMin.TabStop = false;
				buttonMin.Click += OnMinimize;
				buttonMin.Enabled = f.MinimizeBox;
				if (!f.MinimizeBox)
				{
					buttonMin.Enabled = false;
					buttonMin.Opacity = 0.5;
				}
				Controls.Add(buttonMin);
				right -= buttonMin.Width + xbd;
			}

			if (f.HelpButton)
			{
				buttonHelp = new GalrozaCaptionButton();
				buttonHelp.ForegroundThemeItemID = "IconCaptionHelp";
				buttonHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				buttonHelp.Size = bs;
				buttonHelp.Left = right - buttonHelp.Width;
				buttonHelp.TabStop = false;
				buttonHelp.Click += OnHelp;
				Controls.Add(buttonHelp);
				right -= buttonHelp.Width + xbd;
			}

			int left = xbd;

			if (f.ControlBox)
			{
				buttonIcon = new GalrozaCaptionButton();
				buttonIcon.ForegroundThemeItemID = "IconCaption";
				buttonIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				buttonIcon.Size = SystemInformation.SmallIconSize;
				buttonIcon.Left = xbd;
				buttonIcon.Top = (Height - buttonIcon.Height) / 2;
				buttonIcon.TabStop = false;
				buttonIcon.Click += OnSysMenu;
				Controls.Add(buttonIcon);
				// With an offset of 4 and a 16-pixel icon at Left 4, Right is 20 and left becomes
				// 24, which matches the value UpdateTextRect computes later.
				left += buttonIcon.Right;
			}

			m_TextRect = new Rectangle(left, 0, right - left, Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Redraw)
				return;

			// When TextAlignment is Far, the form title is replaced by an empty string; when
			// RenderText is false, null is passed instead.
			string text = (m_TextAlignment != StringAlignment.Far) ?
				FindForm().Text : String.Empty;

			if (Renderer == null)
				InitializeDefaultRenderer();

			if (m_RenderText)
				((ICaptionPanelRenderer)Renderer).Draw(e, ClientRectangle, State, Opacity, m_TextRect, text);
			else
				((ICaptionPanelRenderer)Renderer).Draw(e, ClientRectangle, State, Opacity, m_TextRect, null);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateTextRect();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// A double-click anywhere on the panel toggles maximize through the same handler as
			// the maximize button.
			if (e.Clicks == 2)
			{
				OnMaximize(this, EventArgs.Empty);
				return;
			}

			if (e.Button == MouseButtons.Right)
			{
				Form f = this.FindForm();
				if (f != null && f.ControlBox)
					OnSysMenu(new Point(e.X, e.Y));
			}
			else
			{
				Form f = FindForm();
				// When the form is not in the Normal state, mouse capture is released and
				// WM_NCLBUTTONDOWN with HTCAPTION is sent, so that Windows treats the press as one
				// on the form's own caption.
				if (f != null && f.WindowState != FormWindowState.Normal)
				{
					User32.ReleaseCapture();
					Messages.SendMessage(f.Handle, Messages.WM_NCLBUTTONDOWN,
						(IntPtr)Messages.HitTest.HTCAPTION, IntPtr.Zero);
				}
			}
		}

		private void OnSysMenu(object sender, EventArgs e)
		{
			// From the icon button, the menu opens at the panel's bottom-left corner;
			// PointToScreen converts this point in OnSysMenu(Point).
			OnSysMenu(new Point(0, Height));
		}

		private void OnSysMenu(Point point)
		{
			Form f = FindForm();

			bool CanResize = true;
			GalrozaApplicationForm appf = f as GalrozaApplicationForm;
			// Resizing counts as allowed unless the form is a GalrozaApplicationForm whose
			// CanResize is false.
			if (appf != null) CanResize = appf.CanResize;

			IntPtr menu = User32.GetSystemMenu(f.Handle, 0);
			Point rp = PointToScreen(point);

			// A status of 0 enables the item and a status of 1 grays it, as mapped by
			// EnableMenuItem below; Restore is available only when the window is maximized or
			// minimized.
			int status = (f.WindowState != FormWindowState.Normal) ? 0 : 1;
			EnableMenuItem(menu, User32.CMD_RESTORE, status);

			status = 0; // При обычной ширине окна - это всегда true
			EnableMenuItem(menu, User32.CMD_MOVE, status);

			status = CanResize ? 0 : 1;
			EnableMenuItem(menu, User32.CMD_SIZE, status);

			status = (!f.MinimizeBox || (f.WindowState == FormWindowState.Minimized))
					? 1 : 0; // это значение - когда окно не свернуто
			EnableMenuItem(menu, User32.CMD_MINIMIZE, status);

			status = (!f.MaximizeBox || (f.WindowState == FormWindowState.Maximized))
					? 1 : 0; // это значение - когда окно не максимизировано
			EnableMenuItem(menu, User32.CMD_MAXIMIAZE, status);

			status = 0; // При любой ширине окна - это всегда true
			EnableMenuItem(menu, User32.CMD_CLOSE, status);

			// TPM_RETURNCMD makes TrackPopupMenu return the chosen command ID instead of posting
			// it, and TPM_NONOTIFY suppresses notification messages during selection.
			const uint iMask = User32.TPM_NONOTIFY |
				User32.TPM_RETURNCMD |
				User32.TPM_LEFTALIGN;

			int rc = User32.TrackPopupMenu(menu, iMask, rp.X, rp.Y, 0, f.Handle, IntPtr.Zero);

			// Restore reuses OnMaximize, which switches a maximized form back to Normal and
			// updates the button icon.
			if (rc == User32.CMD_RESTORE)
			{
				OnMaximize(this, EventArgs.Empty); return;
			}
			if (rc == User32.CMD_MINIMIZE)
			{
				OnMinimize(this, EventArgs.Empty); return;
			}
			if (rc == User32.CMD_MAXIMIAZE)
			{
				OnMaximize(this, EventArgs.Empty); return;
			}
			if (rc == User32.CMD_CLOSE)
			{
				OnClose(this, EventArgs.Empty); return;
			}

			// Any other chosen command is posted to the form as WM_SYSCOMMAND; a result of 0 means
			// the menu was dismissed without a choice.
			if (rc != 0) Messages.PostMessage(f.Handle,
				Messages.WM_SYSCOMMAND, (IntPtr)rc, IntPtr.Zero);
		}

		int EnableMenuItem(IntPtr hMenu, uint cmdID, int enable)
		{
			// The system menu item is turned on or grayed out; the return value is passed through
			// from User32.EnableMenuItem.
			uint iEnable = (enable == 0) ? User32.MenuFlags.MF_ENABLED : User32.MenuFlags.MF_GRAYED;
			return User32.EnableMenuItem(hMenu, cmdID, iEnable);
		}

		private void OnHelp(object sender, EventArgs e)
		{
			GalrozaApplicationForm f = FindForm() as GalrozaApplicationForm;
			if (f != null) f.CallHelp();
		}

		private void OnMinimize(object sender, EventArgs e)
		{
			Form f = FindForm();
			// This acts as a toggle between Minimized and Normal, and does nothing on forms
			// without a minimize box.
			if (!f.MinimizeBox) return;
			if (f.WindowState != FormWindowState.Minimized)
				f.WindowState = FormWindowState.Minimized;
			else
				f.WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// This toggles between Maximized and Normal and keeps the maximize button's icon in step;
		/// forms without a maximize box ignore it.
		/// </summary>
		protected virtual void OnMaximize(object sender, EventArgs e)
		{
			Form f = this.FindForm();
			if (!f.MaximizeBox) return;
			if (f.WindowState != FormWindowState.Maximized)
			{
				f.WindowState = FormWindowState.Maximized;
				if (buttonMax != null) buttonMax.ForegroundThemeItemID = "IconCaptionRestore";
			}
			else
			{
				f.WindowState = FormWindowState.Normal;
				if (buttonMax != null) buttonMax.ForegroundThemeItemID = "IconCaptionMaximize";
			}
		}

		private void OnClose(object sender, EventArgs e)
		{
			FindForm().Close();
		}

		private void ApplyThemeItemIDToChildren()
		{
			string s = ThemeItemID;

			foreach (Control c in Controls)
			{
				IRendererClient rc = c as IRendererClient;

				if (rc != null)
					rc.ThemeItemID = s;
			}
		}

		private void UpdateTextRect()
		{
			Form f = FindForm();

			if (f == null) return;

			int xbd = ButtonOffset;
			int left = xbd;
			int right = Width;

			// The left edge moves past the icon only when both the icon and the close button
			// exist; after that, each later check that finds its button moves the right edge to
			// that button's Left.
			if (f.ControlBox && buttonIcon != null && buttonClose != null)
			{
				left = buttonIcon.Right + xbd;
				right = buttonClose.Left;
			}

			if ((f.MaximizeBox || f.MinimizeBox))
				if (buttonMin != null)
					right = buttonMin.Left;

			if (f.HelpButton && buttonHelp != null)
				right = buttonHelp.Left;

			m_TextRect = new Rectangle(left, 0, right - left, Height);
		}
	}

	/// <summary>
	/// Caption button whose default look has no focus frame, a transparent background and 2-pixel
	/// margins on each side.
	/// </summary>
	public class GalrozaCaptionButton : GalrozaButton
	{
		public override Type RendererType
		{
			get { return typeof(ICaptionButtonRenderer); }
		}

		protected override IButtonRenderer OnCreateDefaultRenderer()
		{
			CaptionButtonRenderer renderer = new CaptionButtonRenderer();
			renderer.Margins = new System.Drawing.Printing.Margins(2, 2, 2, 2);
			renderer.Focus.Style = AreaRendererStyle.None;
			renderer.Normal.Style = AreaRendererStyle.SolidColor;
			renderer.Normal.Color = Color.Transparent;
			renderer.MouseOver.Style = AreaRendererStyle.SolidColor;
			// Hover and pressed states darken the background with black at alpha 15 and 30
			// respectively.
			renderer.MouseOver.Color = Color.FromArgb(15, Color.Black);
			renderer.Down.Style = AreaRendererStyle.SolidColor;
			renderer.Down.Color = Color.FromArgb(30, Color.Black);
			return renderer;
		}
	}
}
