using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Windows;
using WELTETIX.Misc.App;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls
{
	public class GalrozaApplicationForm : GalrozaForm
	{
		/// <summary>
		/// Parameterless form uses the custom caption and borderless frame.
		/// </summary>
		public GalrozaApplicationForm()
			: this(false)
		{
		}

		public GalrozaApplicationForm(bool bStandardNCStyle)
		{
			// Must be stored before the panels' visibility and DisplayRectangle read it.
			m_bStandardNCStyle = bStandardNCStyle;
			if (!m_bStandardNCStyle)
				this.FormBorderStyle = FormBorderStyle.None;

			m_CaptionPanel.Visible = !m_bStandardNCStyle;
			m_MenuPanel.Visible = false;

			// With a normal taskbar the working area already excludes it, so it is used as is.
			if ((Shell.GetTaskbarState() & Shell.AppBarState.AutoHide) == 0)
				this.MaximizedBounds = SystemInformation.WorkingArea;
			else
			{
				// Taskbar is visible and overlays the maximised form window
				// Must provide an adjustment of the maximised bounds so as to leave some visible for the caption bar
				Rectangle r = SystemInformation.WorkingArea;
				DockStyle eTaskbarPos = Shell.GetTaskbarPos();
				// Trims 2 pixels off the side where the taskbar sits, leaving that strip uncovered
				// when maximised. E.g. bottom taskbar, working area 0,0,1920,1080 gives
				// 0,0,1920,1078. Fill or None leaves the working area unchanged.
				switch (eTaskbarPos)
				{
					case DockStyle.Top:
						r = new Rectangle(r.Left, r.Top + 2, r.Width, r.Height - 2);
						break;
					case DockStyle.Bottom:
						r = new Rectangle(r.Left, r.Top, r.Width, r.Height - 2);
						break;
					case DockStyle.Left:
						r = new Rectangle(r.Left + 2, r.Top, r.Width - 2, r.Height);
						break;
					case DockStyle.Right:
						r = new Rectangle(r.Left, r.Top, r.Width - 2, r.Height);
						break;
				}
				this.MaximizedBounds = r;
			}

			// The filter is created here, before ResetRenderer, which hands it the resize border.
			m_MessageFilter = new MouseMessageFilter(this);
			Application.AddMessageFilter(m_MessageFilter);

			ResetRenderer();
		}

		protected override void Dispose(bool disposing)
		{
			// The application keeps the filter registered until it is removed, so it must come off
			// when the form goes.
			if (disposing)
				Application.RemoveMessageFilter(m_MessageFilter);
			base.Dispose(disposing);
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool WindowPersist
		{
			// True only while the shared persister is bound to this form; setting false unbinds it
			// whatever it held.
			get { return m_WindowPersist.Form == this; }
			set { m_WindowPersist.Form = value ? this : null; }
		}

        private bool m_AppleStyle = false;
        /// <summary>
        /// OnLoad reads this to decide whether the menu panel sits inside the caption or on the
        /// form.
        /// </summary>
        public bool AppleStyle
        {
            get { return m_AppleStyle; }
            set      
            {
                m_AppleStyle = value;
                this.PerformLayout();
            }
        }

		public bool CanResize
		{
			get { return m_MessageFilter.ClientAreaResizing; }
			set { m_MessageFilter.ClientAreaResizing = value; }
		}

		public bool CanNcMove
		{
			get { return m_MessageFilter.ClientAreaDragging; }
			set { m_MessageFilter.ClientAreaDragging = value; }
		}

		public bool ToolTipsOverDisabledChildren
		{
			get { return m_MessageFilter.RedirectMouseMove; }
			set { m_MessageFilter.RedirectMouseMove = value; }
		}

		private GalrozaCaptionPanel m_CaptionPanel = new GalrozaCaptionPanel();

		private GalrozaMainMenuPanel m_MenuPanel = new GalrozaMainMenuPanel();

		/// <summary>
		/// Only a GalrozaMainMenu is kept by the panel. In Apple style the panel is cut to its
		/// minimum width because it shares the caption bar.
		/// </summary>
		public new MainMenu Menu
		{
			get { return m_MenuPanel.Menu; }
			set
			{
				m_MenuPanel.Menu = value as GalrozaMainMenu;
				if (value != null)
				{
					if (AppleStyle)
						m_MenuPanel.Width = m_MenuPanel.MinSize.Width;
					m_MenuPanel.Refresh();
					m_MenuPanel.Visible = true;
				}
				else
					m_MenuPanel.Visible = false;

				this.PerformLayout();
			}
		}

		/// <summary>
		/// Sizes the form around the view, keeping the current non-client space. E.g. form 400x300,
		/// display area 390x260, view 200x100: ClientSize becomes 210x140.
		/// </summary>
		public void SetView(Control view)
		{
			// View client area dimensions
			Rectangle rClient = this.DisplayRectangle;

			// Total form bounds
			Rectangle rForm = this.Bounds;

			// Anchor the view to all four sides of the form
			view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			// Push the view to the top left corner
			view.Location = rClient.Location;

            // For CheckBox group boxes MS has made BackColor settable with a func that catches exceptions
            // If so then we'll set it to transparent so that we don't get grey corners when
            // the background is rounded.
            try
            {
                view.BackColor = Color.Transparent;
            }
            catch { }

            // Make the form as big as the view
            // There may be room for some removable non-client adornments so don't just copy the client size.
            this.ClientSize = new Size(view.Width + rForm.Width - rClient.Width,
                view.Height + rForm.Height - rClient.Height);

			// Uses the size just set, so the form cannot shrink below the view.
			this.MinimumSize = this.Size; // No shrinking below this point

			// Place the view in the form
			this.Controls.Add(view);
		}

		public bool IsFormControl(Control control)
		{
			return m_CaptionPanel == control || m_MenuPanel == control;
		}

		/// <summary>
		/// The top skips the border, the custom caption (when used) and the menu bar (unless Apple
		/// style). E.g. border top 4, caption 24, menu 20: view area starts at 48.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Margins margins = this.Renderer.MarginsBorder;
				int top = margins.Top;
				if (!m_bStandardNCStyle)
					top += m_CaptionPanel.Height;
				if (!AppleStyle)
					top += __MenuPanelHeight;

				return new Rectangle(margins.Left,
					top,
					this.Width - margins.Left - margins.Right,
					this.Height - top - margins.Bottom);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Ensure min/max buttons
			UInt32 dwA = WindowStyles.WS_SYSMENU;
			UInt32 dwR = 0;
			if (this.MinimizeBox)
				dwA |= WindowStyles.WS_MINIMIZEBOX;
			else
				dwR |= WindowStyles.WS_MINIMIZEBOX;
			if (this.MaximizeBox)
				dwA |= WindowStyles.WS_MAXIMIZEBOX;
			else
				dwR |= WindowStyles.WS_MAXIMIZEBOX;
			// Reading Handle creates the window if needed; the style bits then follow MinimizeBox
			// and MaximizeBox.
			WindowStyles.ModifyStyle(this.Handle, dwR, dwA);

			// Resize panel on sizechange (although setting Anchor doesn't seem to always work)
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			// This is just to stop the panel taking focus. There is an outstanding (ie. wierd) bug in Windows Forms where,
			// on ToggleAutoHidden with child focused, a spurious GotFocus on the child causes a momentary switch to maximised window state.
			// To fix this need to store focus owner before auto-hide and restore in LostFocus (which seems to fix the problem).			
			this.SetStyle(ControlStyles.Selectable, false);

			int dimMargin = Math.Max(Renderer.MarginsBorder.Left, Renderer.MarginsBorder.Right);
			// Keeps caption buttons at least the corner radius in from the outer edge. E.g. radius
			// 10, widest side margin 3: offset at least 7.
			m_CaptionPanel.ButtonOffset = Math.Max(this.Renderer.EdgeRadius - dimMargin, m_CaptionPanel.ButtonOffset);
			m_CaptionPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			// Panels are positioned before they are added, and clipped only after both are in
			// place.
			__UpdateChildren();

			this.Controls.Add(m_CaptionPanel);
			if (AppleStyle)
			{
				m_MenuPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				m_CaptionPanel.Controls.Add(m_MenuPanel);
                m_CaptionPanel.TextAlignment = StringAlignment.Far;
			}
			else
			{
				m_MenuPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				this.Controls.Add(m_MenuPanel);
			}

			__UpdateClipRegion();
			__ClipChildren();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			__UpdateClipRegion();
			base.OnSizeChanged(e);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			__ClipChildren();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (!AppleStyle)
				m_CaptionPanel.Refresh();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (m_MenuPanel.Menu != null)
			{
				// Menu shortcuts are given the key first; the base sees it only if the menu
				// declines.
				bool bProcessed = m_MenuPanel.Menu.CallProcessCmdKey(ref msg, keyData);
				if (bProcessed)
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		public override void ResetRenderer()
		{
			// The caption's theme item is set before the base reloads the renderer.
			m_CaptionPanel.ThemeItemID = ThemeItemID;

			base.ResetRenderer();

			if (Renderer != null)
			{
				// The filter is only assigned in the constructor body, so any earlier call finds
				// it null.
				if (m_MessageFilter != null)
					m_MessageFilter.ResizingBorder = Renderer.MarginsResize;

				this.BackColor = (Renderer as FormRenderer).Color;
			}

			__UpdateChildren();
			__UpdateClipRegion();
			__ClipChildren();
		}

		// Used by custom windows for separate buttons that call the application Help function
		internal void CallHelp()
		{
			this.OnHelpRequested(new HelpEventArgs(Cursor.Position));
		}

		protected GalrozaCaptionPanel CaptionPanel
		{
			get { return m_CaptionPanel; }
		}

		private int __MenuPanelHeight
		{
			get
			{
				// No space is reserved for the menu bar while no menu is set.
				if (Menu == null)
					return 0;
				else
					return m_MenuPanel.Height;
			}
		}

		/// <summary>
		/// Children reaching into a rounded corner get a region so they don't paint over it.
		/// </summary>
		private void __ClipChildren()
		{
			if (this.WindowState == FormWindowState.Minimized)
				return;

			int dimEdgeRadius = Renderer.EdgeRadius;
			if (dimEdgeRadius > 0)
			{
				Margins margins = this.Renderer.MarginsBorder;

				// The inner radius would be zero or negative.
				if (margins.Top >= dimEdgeRadius)
					return; // Border is too narrow for clip to be helpful, so don't bother

				// Inner radius is the edge radius less the top border. E.g. radius 10, top border
				// 3: inner radius 7.
				Region rgnClient = new Region(GraphicsHelper.GetRoundedRectanglePath(
					margins.Left, margins.Top,
					this.Width - margins.Left - margins.Right,
					this.Height - margins.Top - margins.Bottom,
					dimEdgeRadius - margins.Top));
				foreach (Control ctl in this.Controls)
				{
					if ((ctl.Left < dimEdgeRadius && ctl.Top < dimEdgeRadius)
						||
						(ctl.Right > this.Width - dimEdgeRadius && ctl.Top  < dimEdgeRadius)
						||
						(ctl.Left < dimEdgeRadius && ctl.Bottom > this.Height - dimEdgeRadius)
						||
						(ctl.Right > this.Width - dimEdgeRadius && ctl.Bottom > this.Height - dimEdgeRadius))
					{
						Region rgn = rgnClient.Clone();
						// Each child gets its own copy, shifted into that child's coordinates.
						rgn.Translate(-ctl.Left, -ctl.Top);
						ctl.Region = rgn;
					}
					else
						ctl.Region = null;
				}
			}
			else
				foreach (Control ctl in this.Controls)
					if (ctl.Region != null)
						ctl.Region = null;
		}

		private void __UpdateClipRegion()
		{
			// Skipped while minimised; resize and layout after restoring recompute it.
			if (this.WindowState == FormWindowState.Minimized)
				return;

			int dimEdgeRadius = Renderer.EdgeRadius;
			if (dimEdgeRadius > 0)
				this.Region = new Region(GraphicsHelper.GetRoundedRectanglePath(0, 0,
					this.Width, this.Height, dimEdgeRadius));
			else if (this.Region != null)
				this.Region = null;
		}

		private void __UpdateChildren()
		{
			// extract client area rectangle
			Rectangle clientRectangle = this.ClientRectangle;

			// Get the rectilinear component of edge radii
			Margins margins = this.Renderer.MarginsBorder;

			// The caption and menu panels must occupy all the space between the form borders
			// minus either the main body background border and that part of the client area used by rounded corners.
			// Default behavior will size to smallest rectangle on which the corner rounding function will work,
			// ie. use Renderer.EdgeRadius.
			if (AppleStyle)
			{
				m_CaptionPanel.Top = clientRectangle.Top + margins.Top;
				m_CaptionPanel.Left = clientRectangle.Left + margins.Left;
				m_CaptionPanel.Width = clientRectangle.Width - margins.Left - margins.Right;
				m_MenuPanel.Left = clientRectangle.Left + margins.Left;
                if (ControlBox) // Apple menu is narrower; actually needs view floating right
                    m_MenuPanel.Left += 30;
				// Centres the menu vertically in the caption. E.g. caption 24, menu 18: 3 pixels
				// down.
				m_MenuPanel.Top = clientRectangle.Top +
					(m_CaptionPanel.Height - m_MenuPanel.Height) / 2;
				m_MenuPanel.Width = m_MenuPanel.MinSize.Width; // Width doesn't matter except for rendering
			}
			else
			{
				m_CaptionPanel.Top = clientRectangle.Top + margins.Top;
				m_CaptionPanel.Left = clientRectangle.Left + margins.Left;
				m_CaptionPanel.Width = clientRectangle.Width
					- margins.Left - margins.Right;
				m_MenuPanel.Left = clientRectangle.Left + margins.Left;
				// The menu sits directly under the caption.
				m_MenuPanel.Top = m_CaptionPanel.Bottom;
				m_MenuPanel.Width = clientRectangle.Width
					- margins.Left - margins.Right;
			}
		}

		private MouseMessageFilter m_MessageFilter;
		private WindowPersist m_WindowPersist = new WindowPersist();
		private bool m_bStandardNCStyle;
	}
}
