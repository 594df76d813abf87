using System;
using System.Windows.Forms;
using System.ComponentModel;
using WELTETIX.BaseControls.Themes.DesignerSupport;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// This control base class provides themeing functionality for all ElrenoCommon controls which are themable.
	/// </summary>
	public abstract class GalrozaThemeControl : GalrozaControlBase, IRendererClient
	{
		/// <summary>
		/// Always non-null after construction, because ResetRenderer falls back to the shared
		/// default for RendererType.
		/// </summary>
		private IRenderer				m_Renderer;

		public abstract Type RendererType
		{
			get;
		}

		protected abstract IRenderer		OnCreateDefaultRenderer();

		public GalrozaThemeControl()
		{
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			// Calls the abstract RendererType and OnCreateDefaultRenderer before the derived
			// constructor runs, so those members must not depend on derived instance fields.
			ResetRenderer();	
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Control's main color identifier in the Theme.
		/// </summary>
		[Description("Identifies the theme of the control.")]
		[Editor(typeof(ThemeItemIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public virtual string ThemeItemID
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
		private string m_ThemeItemID = "Default";

		public virtual void ResetRenderer()
		{
			// Null renderer?
			if (this.ThemeItemID != null)
			{
				// No => Load it
				m_Renderer = (IRenderer)Theme.GlobalInstance.GetObject(this.RendererType, this.ThemeItemID);
			
				// An ID the theme does not contain falls back to the "Default" item, so older
				// themes still render controls added later.
				if (m_Renderer == null)
				{
					this.InitializeDefaultRenderer();
				}
			}
		}

		/// <summary>
		/// Gets or sets the control renderer.
		/// <value>The control renderer.</value>
		/// </summary>
		/// <exception cref="ArgumentNullException">Value is a null reference.</exception>
		/// <remarks>The renderer assigned to this property is not saved in a theme.</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IRenderer Renderer
		{
			get
			{
				// Covers a null ThemeItemID, where ResetRenderer loads nothing.
				if (m_Renderer == null)
				{
					this.InitializeDefaultRenderer();
				}
				
				return m_Renderer;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				m_Renderer = value;

				this.Invalidate();
			}
		}

		protected virtual void InitializeDefaultRenderer()
		{
			string id = "Default";
			ITheme theme = Theme.GlobalInstance;
			Type rendererType = this.RendererType;

			m_Renderer = (IRenderer)theme.GetObject(rendererType, id);

			if (m_Renderer == null)
			{
				m_Renderer = OnCreateDefaultRenderer();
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

			// Unlike a direct assignment, this replaces any renderer set through Renderer.
			this.ResetRenderer();
		}
	}
}
