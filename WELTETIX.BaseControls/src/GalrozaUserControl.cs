using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using WELTETIX.Misc;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes.DesignerSupport;
using WELTETIX.Misc.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A themable, transparent base control. It draws with an IPanelRenderer taken from the global
	/// theme, looked up by ThemeItemID.
	/// </summary>
	public class GalrozaUserControl : UserControl, IGalrozaControl, IRendererClient, IMouseMessageFilterControl
	{
		#region Members

		private IRenderer				m_Renderer;

		private string					control_id = string.Empty;
		private bool					m_bRedraw = true;
		private double					m_OpacityForeground = 1.0;
        private double					m_Opacity = 1.0;

        private string m_ThemeItemID = "Default";

		private bool					m_bClientToNonClientRedirection = true;
		private bool					m_bMouseWheelRedirection = true;
		#endregion
		
		public GalrozaUserControl() : base()
		{
			// Subscribes to the global theme; the handler is removed again when the control is
			// disposed.
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);

			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// Painting everything in WM_PAINT with double buffering avoids flicker, and it is what
			// makes the transparent background colour render.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
			BackColor = Color.Transparent;

			// Runs inside the base constructor, so an override of RendererType or
			// OnCreateDefaultRenderer executes before the derived constructor.
			InitializeDefaultRenderer();
		}

		[DefaultValue("")]
		[Category("Elreno")]
		public string ControlID
		{
			set
			{
				control_id = value;
			}
			get
			{
				return control_id;
			}
		}
        /// <summary>
        /// Control transparency. 
        /// 1.0 - transparency 0%. 0.0 - transparency 100%.
        /// </summary>
        [Category("Elreno")]
        [DefaultValue(1.0)]
        public virtual double Opacity
        {
            get
            {
                return this.m_Opacity;
            }
            set
            {
                this.m_Opacity = value;
                this.Invalidate();
            }
        }

		/// <summary>
		/// Transparency property of controls child objects.
		/// 1.0 - transparency 0%. 0.0 - transparency 100%.
		/// </summary>
		[Category("Elreno")]
		[DefaultValue(1.0)]
		public double OpacityForeground
		{
			get
			{
				return this.m_OpacityForeground;
			}
			set
			{
				this.m_OpacityForeground = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Disable/enable painting messages for control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Redraw
		{
			set
			{
				this.m_bRedraw = value;

				// Propagates only to direct children that implement IGalrozaControl. Each child
				// then propagates to its own children in turn.
				foreach (Control control in this.Controls)
				{
					IGalrozaControl galroza_control = control as IGalrozaControl;
					if (galroza_control != null)
					{
						galroza_control.Redraw = value;
					}
				}
			}
			get
			{
				return this.m_bRedraw;
			}
		}

		/// <summary>
		/// Gets or sets the theme item identifier of the panel.
		/// <value>The theme item identifies a <see cref="IPanelRenderer"/> object.</value>
		/// </summary>
		/// <remarks>
		/// <para>If the item identified by <see cref="ThemeItemID"/> does not exist, the
		///	panel will use a default theme object. This allows existing themes to continue
		///	to work even if new objects are added <b>Elreno.BaseControls</b> because the theme will be missing these item, but still work.</para>
		/// </remarks>
		[Description("The Panel's theme item.")]
		[Editor(typeof(ThemeItemIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public virtual string ThemeItemID
		{
			set
			{
				m_ThemeItemID = value;

				// Setting the ID replaces the renderer, even one assigned directly through
				// Renderer.
				ResetRenderer();
			}
			get
			{
				return m_ThemeItemID;
			}
		}

		public virtual Type RendererType
		{
			get
			{
				return typeof(IPanelRenderer);
			}
		}

		/// <summary>
		/// A missing theme item leaves the renderer null, and OnPaint then falls back to default
		/// painting. Only the theme change handler restores a default renderer.
		/// </summary>
		public virtual void ResetRenderer()
		{
			// Null renderer?
			if (this.ThemeItemID != null)
			{
				// No => Load it
				m_Renderer = (IRenderer)Theme.GlobalInstance.GetObject(this.RendererType, this.m_ThemeItemID);

				this.Invalidate();
			}
		}

		/// <summary>
		/// Disable client to non-client area message redirection.
		/// </summary>
		[DefaultValue(true)]
		[Category("Elreno")]
		public bool ClientToNonClientRedirection
		{
			set
			{
				this.m_bClientToNonClientRedirection = value;
			}
			get
			{
				return this.m_bClientToNonClientRedirection;
			}
		}

		/// <summary>
		/// Disable mouse wheel message redirection.
		/// </summary>
		[DefaultValue(true)]
		[Category("Elreno")]
		public bool MouseWheelRedirection
		{
			set
			{
				this.m_bMouseWheelRedirection = value;
			}
			get
			{
				return this.m_bMouseWheelRedirection;
			}
		}

		public virtual ControlState State
		{
			get
			{
				return ControlsHelper.GetState(this);
			}
		}

		// This 'Selectable' property overrides Control.Selectable, which is
		// internal. It's overriden here to make it public so that it displays in Visual Studio
		public bool Selectable
		{
			get
			{
				return GetStyle(ControlStyles.Selectable);
			}
			set
			{
				SetStyle(ControlStyles.Selectable, value);
			}
		}

		#region Renderers
		/// <summary>
		/// Gets or sets the renderer for the panel.
		/// <value>The renderer for the panel.</value>
		/// </summary>
		/// <exception cref="ArgumentNullException">Value is a null reference.</exception>
		/// <remarks>The renderer assigned to this property is not saved in a theme.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IRenderer Renderer
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				m_Renderer = value;
				this.Invalidate();
			}
			get 
			{
				return m_Renderer;
			}
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			// While Redraw is false nothing is painted, not even the base background.
			if (this.m_bRedraw)
			{
				if (m_Renderer != null)
				{
					((IPanelRenderer)m_Renderer).Draw(e, this.ClientRectangle, State, Opacity);
				}
				else
				{
					base.OnPaint(e);
				}
			}
		}

		protected virtual IRenderer OnCreateDefaultRenderer()
		{
			PanelRenderer defaultRenderer = new PanelRenderer();
			defaultRenderer.Style = AreaRendererStyle.SolidColor;
			// The default renderer is a flat grey fill used when the theme has no "Default" panel
			// item.
			defaultRenderer.SetColor(ControlState.Normal, Color.FromArgb(202, 202, 204));
			return defaultRenderer;
		}

		protected virtual void InitializeDefaultRenderer()
		{
			string id = "Default";
			ITheme theme = Theme.GlobalInstance;
			Type rendererType = this.RendererType;

			// The default is looked up under "Default" no matter what ThemeItemID is.
			m_Renderer = (IRenderer)theme.GetObject(rendererType, id);

			if (m_Renderer == null)
			{
				m_Renderer = OnCreateDefaultRenderer();
				// The created default is stored in the global theme, so every later control of
				// this renderer type shares that same instance.
				theme.SetObject(rendererType, id, m_Renderer);
			}
		}

		private void OnThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			// Ignore theme changes for other renderers
			if (e.Type != null && e.Type != this.RendererType)
			{
				return;
			}

			this.ResetRenderer();

			// If theme doesn't contain needed renderer, initialize the default.
			if ((m_Renderer == null) && (this.ThemeItemID != null))
			{
				this.InitializeDefaultRenderer();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}
	}
}
