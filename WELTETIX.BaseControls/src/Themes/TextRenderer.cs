using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Collections;

using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Abstract Base class for text renderer. Implements state specific 
	/// fonts and text colors. 
	/// </summary>
	public abstract class TextRendererBase : RendererBase
	{
		#region Construction


		public TextRendererBase()
		{
		}

		#endregion
		#region Public Properties
		/// <summary>
		/// Gets or sets the font. If the font isn't set, the default control font 
		/// (Control.DefaultFont) will be used.
		/// </summary>
		public virtual Font Font
		{
			// Never returns null; an unset font falls back to Control.DefaultFont.
			get { return (m_Font == null) ? Control.DefaultFont : m_Font; }
			set { m_Font = value; }
		}

		/// <summary>
		/// Gets or sets the color of the text for state Normal.
		/// </summary>
		public Color Color
		{
			get { return GetTextColor(ControlState.Normal); }
			set { SetTextColor(ControlState.Normal, value); }
		}

		/// <summary>
		/// Gets or sets the color of the text for state Disabled.
		/// </summary>
		public Color ColorDisabled
		{
			get { return GetTextColor(ControlState.Disabled); }
			set { SetTextColor(ControlState.Disabled, value); }
		}

		/// <summary>
		/// Gets or sets the color of the text for state MouseOver.
		/// </summary>
		public Color ColorMouseOver
		{
			get { return GetTextColor(ControlState.MouseOver); }
			set { SetTextColor(ControlState.MouseOver, value); }
		}

		/// <summary>
		/// Gets or sets the color of the text for state Down.
		/// </summary>
		public Color ColorDown
		{
			get { return GetTextColor(ControlState.Down); }
			set { SetTextColor(ControlState.Down, value); }
		}

		/// <summary>
		/// Gets or sets the text color for state Checked.
		/// </summary>
		public Color ColorChecked
		{
			get { return GetTextColor(ControlState.Checked); }
			set { SetTextColor(ControlState.Checked, value); }
		}

		/// <summary>
		/// Gets or sets the text color for state ReadOnly.
		/// </summary>
		public Color ColorReadOnly
		{
			get { return GetTextColor(ControlState.ReadOnly); }
			set { SetTextColor(ControlState.ReadOnly, value); }
		}

		/// <summary>
		/// Gets the text color for a specified ControlState. If
		/// no color was assigned, the color for state Normal will be returned.
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public Color GetTextColor(ControlState state)
		{
			// States without their own color take the Normal color; black is used when even that
			// is unset.
			Object orgColor = ControlStateHelper.GetFallbackObject(m_Colors, state);
			return (orgColor == null) ? Color.Black: (Color) orgColor;
		}

		/// <summary>
		/// Sets the text color for a specified ControlState.
		/// </summary>
		/// <param name="state">The control state.</param>
		/// <param name="Color">The text color.</param>
		public void SetTextColor(ControlState state, Color Color)
		{
			// Colors are keyed by the exact state value, so combined states need their own
			// entries.
			m_Colors[state] = Color;
		}
		#endregion

		#region Private fields
		private Font m_Font;
		private Hashtable  m_Colors = new Hashtable();
		#endregion
	}

	/// <summary>
	/// Provides a mechanism to draw a string with a given format, font and color
	/// in a given rectangle.
	/// </summary>
	[ThemeType(typeof(ITextRenderer))]
	public class TextRenderer : TextRendererBase, ITextRenderer
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TextRenderer()
		{
			// Ampersands become underlined hotkey letters by default.
			m_Format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			this.Align = ContentAlignment.TopLeft;
		}

		#region Public Methods and Properties
		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="e">The PaintEventArgs.</param>
		/// <param name="rcDest">The client rectangle.</param>
		/// <param name="state">The control state.</param>
		/// <param name="opacity">The opacity (0.0 - 1.0)</param>
		/// <param name="text">The text.</param>
		public void Draw(PaintEventArgs e, Rectangle rcDest, 
			ControlState state, double opacity, string text)
		{
			// get text's color:
			Color cText = Color.FromArgb((int)(opacity * 255.0), GetTextColor(state));
			Font fTmp = Font;
			if (fTmp == null)
			{
				fTmp = System.Windows.Forms.Control.DefaultFont;
			}
			// The hint is set on the shared Graphics and is not restored afterwards.
			e.Graphics.TextRenderingHint = m_TextRenderingHint;
			using (SolidBrush brush = new SolidBrush(cText))
			e.Graphics.DrawString(text, fTmp , brush, 
				DrawingHelper.Deflate(rcDest, Margins),
				m_Format);

		}

		/// <summary>
		/// Gets the needed size for a text using the renderer's font.
		/// </summary>
		/// <param name="gr">Graphics context</param>
		/// <param name="text">Text</param>
		/// <returns>Size of text</returns>
		public virtual Size GetTextSize(Graphics gr, string text)
		{
			// Measures a single line up to 30000 px wide, regardless of MultiLine, and rounds up
			// to whole pixels.
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			return Size.Ceiling(gr.MeasureString(text, Font, 30000, format)); 
		}

		/// <summary>
		/// Gets or sets the text align.
		/// </summary>
		public ContentAlignment Align
		{
			get
			{
				return AlignConverter.GetContentAlignment(
					Format.Alignment,
					Format.LineAlignment);
			}
			set
			{
				// The one ContentAlignment value is split into horizontal and vertical string
				// alignment; the getter combines them again.
				Format.Alignment = AlignConverter.GetHorizontalStringAlignment(value);
				Format.LineAlignment = AlignConverter.GetVerticalStringAlignment(value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how the character prefix ampersand
		/// '&' will be handled.
		/// </summary>
		public HotkeyPrefix HotkeyPrefix
		{
			get { return Format.HotkeyPrefix; }
			set { Format.HotkeyPrefix = value; }
		}

		/// <summary>
		/// Gets or sets how the text will be trimmed, if it's 
		/// too long to fit in the rectangle.
		/// </summary>
		public StringTrimming Trimming
		{
			get { return Format.Trimming; }
			set { Format.Trimming = value; }
		}
		
		/// <summary>
		/// Gets or sets whether the text will be aligned on
		/// multiple lines or only one line.
		/// </summary>
		public bool MultiLine
		{
			// MultiLine is simply the absence of NoWrap, so this shares the flag with the Format
			// object.
			get { return ((Format.FormatFlags & StringFormatFlags.NoWrap) == 0); }
			set 
			{ 
				if (value)
				{
					Format.FormatFlags &= (~StringFormatFlags.NoWrap);
				} 
				else 
				{
					Format.FormatFlags |=  StringFormatFlags.NoWrap;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text rendering (anti aliasing) hint
		/// for {see Draw}.
		/// </summary>
		public TextRenderingHint TextRenderingHint
		{
			get { return this.m_TextRenderingHint; }
			set { this.m_TextRenderingHint = value; }
		}

		protected StringFormat Format
		{
			get { return m_Format; }
		}

		#endregion

		TextRenderingHint m_TextRenderingHint;
		StringFormat m_Format = new StringFormat();
	}

}
