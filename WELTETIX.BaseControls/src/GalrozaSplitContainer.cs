/*
 * Draws the splitter bar with a renderer taken from the global theme. The renderer is keyed by an
 * orientation-specific renderer type plus ThemeItemID. ResetRenderer and the Renderer getter look
 * it up. When nothing is found, they fall back to a "Default" entry, which
 * InitializeDefaultRenderer builds and stores in the theme if it is absent. Theme changes that
 * concern this type (or all types) refetch the renderer, and splitter moves repaint only the
 * splitter area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WELTETIX.Misc.Windows;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls{

	public class GalrozaSplitContainer : System.Windows.Forms.SplitContainer, IRendererClient {

		private ISplitContainerRenderer m_Renderer;

		public GalrozaSplitContainer()
			: base() {

			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);

			// The handler is removed in Dispose, so the global theme stops referencing this
			// control once it is disposed.
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			SplitterMoved += new SplitterEventHandler(OnSplitterMoved);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// True only while InitializeDefaultRenderer stores its new default in the theme, so
		/// OnThemeChanged ignores any change event raised by that SetObject call instead of
		/// re-entering ResetRenderer.
		/// </summary>
		private bool m_bInitializing = false;

		private string m_ThemeItemID = "Default";
		[System.ComponentModel.DefaultValue("Default")]
		public string ThemeItemID {
			get { return this.m_ThemeItemID; }
			set {
				this.m_ThemeItemID = value;
				this.ResetRenderer();
			}
		}

		/// <summary>
		/// Vertical orientation selects IVSplitContainerRenderer and anything else selects
		/// IHSplitContainerRenderer, so changing Orientation changes which theme entries are looked
		/// up.
		/// </summary>
		public Type RendererType {
			get {
				if (Orientation == Orientation.Vertical) {
					return typeof(IVSplitContainerRenderer);
				} else {
					return typeof(IHSplitContainerRenderer);
				}
			}
		}

		/// <summary>
		/// Fetches the renderer from the theme manager.
		/// </summary>
		public void ResetRenderer() {
			this.m_Renderer = (ISplitContainerRenderer)Theme.GlobalInstance.GetObject(this.RendererType, this.ThemeItemID);
			// With a null ThemeItemID and no theme entry, m_Renderer stays null here until the
			// Renderer getter falls back to the default.
			if (this.m_Renderer == null && this.ThemeItemID != null) {
				InitializeDefaultRenderer();
			}
			Invalidate();
		}

		/// <summary>
		/// Creates a default renderer (if theme doesn't contain one already).
		/// </summary>
		protected virtual void InitializeDefaultRenderer() {
			string sThemeItemID = "Default";
			ITheme theme = Theme.GlobalInstance;
			this.m_Renderer = (ISplitContainerRenderer)theme.GetObject(this.RendererType, sThemeItemID);
			if (this.m_Renderer == null) {
				if (Orientation == Orientation.Horizontal) {
					this.m_Renderer = new HSplitContainerRenderer();
				} else {
					this.m_Renderer = new VSplitContainerRenderer();
				}
				// The cast to the shared base lets one block set style, colour and margins for
				// either orientation.
				SplitContainerRenderer renderer = (SplitContainerRenderer)this.m_Renderer;
				renderer.Style = AreaRendererStyle.Rectangle;
				renderer.Normal.Color = SystemColors.Control;
				renderer.Normal.ShapeBorder.Color = SystemColors.ControlDark;
				renderer.Normal.Margins = new System.Drawing.Printing.Margins(0, 1, 0, 1);

				this.m_bInitializing = true;
				theme.SetObject(this.RendererType, sThemeItemID, this.m_Renderer);
				this.m_bInitializing = false;
			}
		}

		/// <summary>
		/// Discards a cached renderer whose interface no longer matches Orientation, for example
		/// after switching from Horizontal to Vertical. It then refetches by ThemeItemID and
		/// finally falls back to the Default item.
		/// </summary>
		protected ISplitContainerRenderer Renderer {
			get {
				if (Orientation == Orientation.Horizontal && !(this.m_Renderer is IHSplitContainerRenderer)) {
					m_Renderer = null;
				}
				if (Orientation == Orientation.Vertical && !(this.m_Renderer is IVSplitContainerRenderer)) {
					m_Renderer = null;
				}
				if (this.m_Renderer == null) {
					this.m_Renderer = (ISplitContainerRenderer)Theme.GlobalInstance.GetObject(this.RendererType, ThemeItemID);
				}
				if (this.m_Renderer == null) {
					InitializeDefaultRenderer();
				}
				return this.m_Renderer;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Only the splitter rectangle is painted, always at full opacity.
			this.Renderer.Draw(e, SplitterRectangle, ControlsHelper.GetState(this), 1.0);
		}

		private void OnSplitterMoved(object sender, SplitterEventArgs e) {
			Invalidate(SplitterRectangle);
		}

		private void OnThemeChanged(object sender, ThemeChangedEventArgs e) {
			if (this.m_bInitializing) {
				return;
			}
			// A null e.Type means the change applies to every renderer type.
			if (e.Type != null && e.Type != RendererType) {
				return;
			}
			this.ResetRenderer();
		}
	}
}
