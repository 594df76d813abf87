/*
 * Form whose whole surface is drawn by a renderer taken from the global theme, keyed by
 * RendererType and ThemeItemID. If the theme has no entry for that key, the "Default" entry is
 * used; if that is missing too, a solid-colour renderer is created and stored under "Default" for
 * later lookups. Theme change events for this renderer type, or events with no type, trigger a
 * fresh lookup.
 */
namespace WELTETIX.BaseControls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;

	using WELTETIX.BaseControls.Themes;
	using WELTETIX.BaseControls.Themes.DesignerSupport;

	public class GalrozaForm : Form, IRendererClient
	{
		public GalrozaForm() : base()
		{
			// The handler is removed in Dispose, so the global theme stops referencing this
			// form once it is disposed.
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			// User painting with Opaque cleared, together with the empty OnPaintBackground, leaves
			// all drawing to the renderer in OnPaint.
			SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
		}

		[
			Category("Appearance"), 
			Editor(typeof(ThemeItemIDEditor), typeof(System.Drawing.Design.UITypeEditor)),
			Description("Identifies the theme of the control."),
			DefaultValue("Default")
		]
		public string ThemeItemID
		{
			get
			{
				return m_ThemeItemID;
			}
			set
			{
				m_ThemeItemID = value;
				ResetRenderer();
			}
		}

		#region IRendererClient Members
		public virtual Type RendererType
		{
			get
			{
				return typeof(IFormRenderer);
			}
		}

		public virtual void ResetRenderer()
		{
			// May store null when the theme lacks this ThemeItemID; the Renderer getter then falls
			// back to the default on next use.
			m_Renderer = (IFormRenderer)Theme.GlobalInstance.GetObject(RendererType, ThemeItemID);
			Invalidate();
		}
		#endregion

		protected IFormRenderer Renderer
		{
			get
			{
				if (m_Renderer == null)
				{
					m_Renderer = (IFormRenderer)Theme.GlobalInstance.GetObject(RendererType, ThemeItemID);
					if (m_Renderer == null)
					{
						InitializeDefaultRenderer();
					}
				}
				return m_Renderer;
			}
		}

		#region Overrides
		protected override void OnPaint(PaintEventArgs e)
		{
			// Always passes the Normal state; the form's Opacity goes to the renderer with it.
			Renderer.Draw(e, this.ClientRectangle, ControlState.Normal, this.Opacity);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A fresh delegate still removes the original, because delegates compare equal by
				// target and method.
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Method
		protected virtual void InitializeDefaultRenderer()
		{
			string key = "Default";
			ITheme theme = Theme.GlobalInstance;
			Type rendererType = this.RendererType;
			m_Renderer = (IFormRenderer)theme.GetObject(rendererType, key);
			if (m_Renderer == null)
			{
				m_Renderer = OnCreateDefaultRenderer();
				// Registering the new renderer means later forms find it under "Default" instead
				// of each building its own.
				theme.SetObject(rendererType, key, m_Renderer);
			}
		}

		protected virtual IFormRenderer OnCreateDefaultRenderer()
		{
			FormRenderer	renderer	= new FormRenderer();

			renderer.Style	= AreaRendererStyle.SolidColor;
			renderer.Color	= Color.FromArgb(0xCA, 0xCA, 0xCC);

			return renderer;
		}
		#endregion

		void OnThemeChanged(Object sender, ThemeChangedEventArgs e)
		{
			// A null Type means the change applies to every renderer type.
			if (e.Type != null && e.Type != RendererType)
			{
				return;
			}
			ResetRenderer();
			if (m_Renderer == null)
			{
				InitializeDefaultRenderer();
			}
			return;
		}

		private IFormRenderer m_Renderer;
		private string m_ThemeItemID = "Default";
	}
}
