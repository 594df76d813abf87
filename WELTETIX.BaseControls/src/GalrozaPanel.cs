/*
 * A transparent, double-buffered panel that hands its painting to a renderer object taken from the
 * global theme. The renderer is looked up by RendererType and ThemeItemID. The constructor first
 * secures a renderer for the "Default" item, creating and registering one if the theme has none.
 * Changing ThemeItemID, or a ThemeChanged event for this renderer type, looks the renderer up
 * again and repaints. Redraw turns painting off for this panel and for its direct IGalrozaControl
 * children. Subclasses override RendererType and OnCreateDefaultRenderer to get their own kind of
 * renderer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using System.Drawing.Design;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.Translation;
using WELTETIX.BaseControls.Themes.DesignerSupport;

namespace WELTETIX.BaseControls
{
	public class GalrozaPanel : Panel, IGalrozaControl, IRendererClient, IMouseMessageFilterControl
	{
		/// <summary>
		/// OnPaint casts this to IPanelRenderer; when it is null the panel falls back to Panel's
		/// own painting.
		/// </summary>
		private IRenderer m_Renderer;
		private string control_id = String.Empty;
		private bool m_bRedraw = true;

		private double m_OpacityForeground = 1.0;
		private double m_Opacity = 1.0;
		private string m_ThemeItemID = "Default";

		private bool m_bClientToNonClientRedirection = true;
		private bool m_bMouseWheelRedirection = true;

		public GalrozaPanel()
		{
			// Every instance subscribes to the global theme and unsubscribes when disposed.
			Theme.GlobalInstance.ThemeChanged +=new ThemeChangedHandler(OnThemeChanged);

			// SupportsTransparentBackColor has to be on before BackColor is set to Transparent
			// below, because WinForms rejects a transparent back color otherwise.
			SetStyle( ControlStyles.UserPaint |	ControlStyles.ResizeRedraw |
					  ControlStyles.SupportsTransparentBackColor |
						 ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
						 true );
			SetStyle( ControlStyles.Opaque, false );

			BackColor = Color.Transparent;

			// This calls the virtual RendererType and OnCreateDefaultRenderer, so a subclass's
			// overrides are used here even though that subclass's constructor has not run yet.
			InitializeDefaultRenderer();
		}

		#region WELTETIX Properties

		#region Public Properties

		[ Category("Contoso"),
		DefaultValue( "" ) ]
		public string ControlID
		{
			get{ return control_id; }
			set{ control_id = value; }
		}

		[ Category("Contoso"),
		DefaultValue( 1.0 ) ]
		public virtual double Opacity
		{
			get{ return m_Opacity; }
			set
			{
				m_Opacity = value;
				Invalidate();
			}
		}

		[ Category("Contoso"),
		DefaultValue( 1.0 ) ]
		public double OpacityForeground
		{
			get{ return m_OpacityForeground; }
			set
			{
				m_OpacityForeground = value;
				Invalidate();
			}
		}
		
		[ Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public bool Redraw
		{
			get
			{
				return m_bRedraw;
			}
			set
			{
				// Passed on only to direct children that implement IGalrozaControl; each child is
				// expected to pass it further down itself.
				m_bRedraw = value;

				foreach (Control control in Controls)
				{
					IGalrozaControl galrozaControl = control as IGalrozaControl;
					if(galrozaControl!=null)
					{
						galrozaControl.Redraw = value;
					}
				}
			}
		}

		[ Editor(typeof(ThemeItemIDEditor),typeof(UITypeEditor)),
		Description("The Panel's theme item."),
		DefaultValue("Default"),
		Category("Appearance")]
		public virtual string ThemeItemID
		{
			get{return m_ThemeItemID;}
			set
			{
				m_ThemeItemID = value;
				ResetRenderer();
			}
		}

		#endregion
		#region IRendererClient Interface

		public virtual Type RendererType
		{
			get{return typeof(IPanelRenderer);}
		}

		public virtual void ResetRenderer()
		{
			// A null item ID keeps the current renderer and skips the repaint, so a renderer
			// assigned from outside is not replaced by later theme changes.
			if (ThemeItemID!=null)
			{
				// This can give null if the theme holds no object for this type and item;
				// OnThemeChanged then falls back to the Default renderer.
				m_Renderer = (IRenderer)Theme.GlobalInstance.GetObject(RendererType, m_ThemeItemID);
				Invalidate();
			}
		}

		#endregion
		#region IMouseMessageFilterControl Interface

		[ Category("Contoso"),
		DefaultValue( true ) ]
		public bool ClientToNonClientRedirection
		{
			get
			{
				return m_bClientToNonClientRedirection;
			}
			set
			{
				m_bClientToNonClientRedirection = value;
			}
		}

		[ Category("Contoso"),
		DefaultValue( true ) ]
		public bool MouseWheelRedirection
		{
			get
			{
				return m_bMouseWheelRedirection;
			}
			set
			{
				m_bMouseWheelRedirection = value;
			}
		}

		#endregion

		#region Internal Properties

		public virtual ControlState State
		{
			get
			{
				return ControlsHelper.GetState( this );
			}
		}

		public bool Selectable
		{
			get
			{
				return GetStyle( ControlStyles.Selectable );
			}
			set
			{
				SetStyle( ControlStyles.Selectable, value );
			}
		}

		#endregion

		#region protected Properties

		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		Browsable(false) ]
		public IRenderer Renderer
		{
			get{ return m_Renderer; }
			set
			{
				// Null is refused here, so only a theme lookup can leave the panel without a
				// renderer.
				if( value == null )
				{
					throw new ArgumentNullException( );
				}

				m_Renderer = value;
				Invalidate();
			}
		}

		#endregion

		#endregion // WELTETIX Properties

		#region Overriden Methods

		protected override void OnPaint( PaintEventArgs e )
		{
			// With Redraw off, nothing is painted at all, not even the background.
			if( !m_bRedraw )	return;

			if( m_Renderer != null )
			{
				((IPanelRenderer)m_Renderer).Draw( e, ClientRectangle, State, Opacity );
			}
			else
			{
				base.OnPaint( e );
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The global event holds a reference to every subscribed panel. Removing the
				// handler stops disposed panels from being called on theme changes. A new delegate
				// for the same method and target removes the one added in the constructor.
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Operations

		#region Default renderer

		protected virtual IRenderer OnCreateDefaultRenderer()
		{
			PanelRenderer pRenderer =  new PanelRenderer();

			pRenderer.Style = AreaRendererStyle.SolidColor;
			// Only the Normal state gets a color here: a solid light gray.
			pRenderer.SetColor( ControlState.Normal, Color.FromArgb( 202, 202, 204 ) );

			return pRenderer;
		}

		
		#endregion
		#region Renderers support methods

		protected virtual void InitializeDefaultRenderer()
		{
			string sDefaultThemeItemID = "Default";
			
			ITheme theme = Theme.GlobalInstance;

			Type rendererType = RendererType;
			// A renderer created below is registered under Default for this renderer type, so
			// later instances find it in the theme instead of creating another.
			m_Renderer = (IRenderer)theme.GetObject(rendererType, sDefaultThemeItemID);
			if(m_Renderer==null)
			{
				m_Renderer = OnCreateDefaultRenderer();
				theme.SetObject(rendererType,sDefaultThemeItemID,m_Renderer);
			}
		}

		#endregion

		#endregion // Operations

		#region OnThemeChanged handling

		private void OnThemeChanged(object sender, ThemeChangedEventArgs e )
		{
			// A null Type means the change concerns every renderer type; a change for any other
			// single type is ignored.
			if(e.Type!=null && e.Type!=RendererType)
			{
				return;
			}

			ResetRenderer();

			// This happens when the theme no longer has an object for this item; the Default
			// renderer is then looked up again or recreated.
			if(m_Renderer==null && ThemeItemID!=null)
			{
				// we lost our root renderer
				InitializeDefaultRenderer();

			}
		}
		#endregion

	}

}
