using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;

using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The GalrozaLabel class represents a very simple label control.
	/// </summary>
	public class GalrozaLabel : GalrozaThemeControl
	{
		//-----------------------------------------------------
		// Private attributes
		//-----------------------------------------------------

		private IToolTipClient m_ToolTipClient = null;
		/// <summary>
		/// The label's format is shared with the tool tip client, so changes here show in the tip
		/// too.
		/// </summary>
		private StringFormat m_Format;
		private bool m_bDrawDisabled = false;
		/// <summary>
		/// Starts as true although the designer default says false, so the designer will serialize
		/// false.
		/// </summary>
		private bool m_bAutoSize = true;

		//-----------------------------------------------------
		// Constructors
		//-----------------------------------------------------

		/// <summary>
		/// Constructs a new GalrozaLabel instance.
		/// </summary>
		public GalrozaLabel() : base()
		{
			m_Format = new StringFormat( StringFormatFlags.NoWrap );
			m_Format.HotkeyPrefix = HotkeyPrefix.Show;

			TextAlign = ContentAlignment.MiddleLeft;

			SetStyle( ControlStyles.Selectable, false );
		}

		//-----------------------------------------------------
		// Behavior
		//-----------------------------------------------------

		/// <summary>
		/// Indicates that the label adjusts it's size automatically.
		/// </summary>
		[Browsable( true )]
		[DefaultValue( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public override bool AutoSize
		{
			get
			{
				return m_bAutoSize;
			}

			set
			{
				m_bAutoSize = value;

				// Raising a text change re-applies the size when auto sizing is switched on.
				OnTextChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Indicates that the label shows its text as a tool tip.
		/// </summary>
		[DefaultValue( false )]
		public bool AutoTip
		{
			get
			{
				return m_ToolTipClient != null && GalrozaToolTip.IsAdvised( m_ToolTipClient );
			}

			set
			{
				// Setting true again creates and advises a new client without unadvising the
				// previous one.
				if ( value )
				{
					m_ToolTipClient = new GalrozaLabelToolTipClient( this );
					GalrozaToolTip.Advise( m_ToolTipClient );
				}
				else
				{
					// Unadvise gets the current client, which is null if it was never enabled.
					GalrozaToolTip.Unadvise( m_ToolTipClient );
					m_ToolTipClient = null;
				}
			}
		}

		/// <summary>
		/// Allows to specify the horizontal text alignment.
		/// </summary>
		public ContentAlignment TextAlign
		{
			get { return AlignConverter.GetContentAlignment( m_Format.Alignment, m_Format.LineAlignment ); }

			set
			{
				m_Format.Alignment = AlignConverter.GetHorizontalStringAlignment( value );
				m_Format.LineAlignment = AlignConverter.GetVerticalStringAlignment( value );
			}
		}
		
		/// <summary>
		/// Allows to specify the text trimming.
		/// </summary>
		public StringTrimming Trimming
		{
			get { return m_Format.Trimming; }
			
			set { m_Format.Trimming = value; }
		}
		
		/// <summary>
		/// Indicates wether special keys (like "&") should be used to format
		/// the label text.
		/// </summary>
		public bool UseMnemonic
		{
			get { return ( m_Format.HotkeyPrefix == HotkeyPrefix.Show ); }
			
			set
			{
				m_Format.HotkeyPrefix = value ? HotkeyPrefix.Show : HotkeyPrefix.None;
				Invalidate();
			}
		}
	
		/// <summary>
		/// Gets the string format used to draw the label.
		/// </summary>
		public StringFormat StringFormat
		{
			get { return m_Format; }
			// The assigned format replaces the one that TextAlign, Trimming, UseMnemonic and
			// MultiLine edit.
			set { m_Format = value; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating if this label is selectable or not.
		/// </summary>
		public bool Selectable
		{
			get { return GetStyle( ControlStyles.Selectable ); }
			set { SetStyle( ControlStyles.Selectable, value ); }
		}
		
		/// <summary>
		/// Sets the draw state to <c>ControlState.Disabled</c> independent from the actual enabled state.
		/// </summary>
		[DefaultValue( false )]
		public bool DrawDisabled
		{
			get { return m_bDrawDisabled; }
			set { m_bDrawDisabled = value; }
		}
		
		public bool MultiLine
		{
			// Multi-line means the NoWrap flag is cleared.
			get { return ( m_Format.FormatFlags & StringFormatFlags.NoWrap ) == 0; }
			
			set
			{
				if ( value )
				{
					m_Format.FormatFlags &= ~StringFormatFlags.NoWrap;
				}
				else
				{
					m_Format.FormatFlags |= StringFormatFlags.NoWrap;
				}
			}
		}
		
		/// <summary>
		/// Gets the preferred height of the control.
		/// </summary>
		public virtual int PreferredHeight
		{
			get { return PreferredSize.Height; }
		}
		
		/// <summary>
		/// Gets the preferred width of the control.
		/// </summary>
		public virtual int PreferredWidth
		{
			get { return PreferredSize.Width; }
		}
		
		/// <summary>
		/// Gets the preferred Size of the control.
		/// </summary>
		public Size PreferredSize
		{
			get
			{
				string text = Text;
				
				// An empty text is measured as "X" so the auto sized label keeps one line of
				// height.
				if ( text == string.Empty )
					text = "X";
			
				Themes.TextRenderer r = Renderer as Themes.TextRenderer;

				Size s;
				
				// The theme's own text measurement is preferred, since it may use a different font
				// than the control.
				using ( Graphics g = CreateGraphics() )
				{
					if ( r != null )
						s = r.GetTextSize( g, text );
					else
						s = g.MeasureString( text, this.Font, PointF.Empty, m_Format ).ToSize();
				}

				// With a border, one pixel per side is added, then the border margins.
				if ( !DrawingHelper.IsEmpty( LabelRenderer.MarginsBorder ) )
				{
					s = DrawingHelper.Inflate( s, 1, 1 );
					s = DrawingHelper.Inflate( s, LabelRenderer.MarginsBorder );
				}

				return s;
			}
		}

		public override Type RendererType
		{
			get { return typeof( ILabelRenderer ); }
		}

		//-----------------------------------------------------
		// Events
		//-----------------------------------------------------
		
		protected override void OnPaint( PaintEventArgs e )
		{
			if ( !Redraw )
				return;

			// DrawDisabled forces the disabled look even while the control is enabled.
			ControlState state = m_bDrawDisabled ? ControlState.Disabled : ControlsHelper.GetState( this );
			LabelRenderer.Draw( e, ClientRectangle, state, Opacity, Text, m_Format );
		}
		
		/// <summary>
		/// Event method invoked when the control's text value changes.
		/// </summary>
		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );

			// Auto sizing follows every text change, so Size tracks the measured text.
			if ( AutoSize )
				Size = PreferredSize;

			Invalidate();
		}

		protected ILabelRenderer LabelRenderer
		{
			// Throws if the renderer does not implement ILabelRenderer.
			get { return (ILabelRenderer) Renderer; }
		}
		//-----------------------------------------------------
		// Protected members
		//-----------------------------------------------------

		/// <summary>
		/// Constructs the default renderer.
		/// </summary>
		protected override IRenderer OnCreateDefaultRenderer()
		{
			return new LabelRenderer();
		}
	}
}
