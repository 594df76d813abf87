using System.Drawing;
using System.Drawing.Printing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Default renderers used to draw a calendar.
	/// </summary>
	public class CalendarStyle : ICalendarStyle
	{
		#region Class Data
		
		private string m_Name;
		ImageRenderer m_Background = new ImageRenderer ();
		ImageRenderer m_HeaderBackground = new ImageRenderer ();
		TextRenderer m_HeaderCaption = new TextRenderer ();
		TextRenderer m_HeaderWeekdayText = new TextRenderer ();
		TextRenderer m_HeaderWeekendText = new TextRenderer ();
		ImageRenderer m_CellBackground = new ImageRenderer ();
		ImageRenderer m_CellMarkedBackground = new ImageRenderer ();
		ImageRenderer m_CellSelection = new ImageRenderer ();
		TextRenderer m_CellText = new TextRenderer ();
		TextRenderer m_CellMarkedText = new TextRenderer ();

		#endregion
		#region Constructor Functions

		/// <summary>
		/// Initializes a new instance of the CalendarStyle class.
		/// </summary>
		public CalendarStyle ()
		{
			// One font instance is shared by the header caption, weekday, weekend and cell text
			// renderers.
			Font font = new Font ("Microsoft Sans Serif", 8);
			m_Background.Style = AreaRendererStyle.SolidColor;
			m_Background.Color = Color.White;
			
			// The header uses a vertical gradient at 90 degrees, from WhiteSmoke to LightGray, for
			// the normal state.
			AreaRenderer ar = m_HeaderBackground.Normal;
			ar.Color = Color.WhiteSmoke;
			ar.AlternateColor = Color.LightGray;
			ar.Style = AreaRendererStyle.LinearGradient;
			ar.Angle = 90;

			m_HeaderCaption.Font = font;
			m_HeaderCaption.Color = Color.Black;
			m_HeaderCaption.Align = ContentAlignment.TopCenter;
			m_HeaderWeekdayText.Font = font;
			m_HeaderWeekdayText.Color = Color.Black;
			m_HeaderWeekdayText.Align = ContentAlignment.MiddleCenter;
			m_HeaderWeekendText.Font = font;
			m_HeaderWeekendText.Color = Color.Red;
			m_HeaderWeekendText.Align = ContentAlignment.MiddleCenter;

			// Reading Normal creates the normal-state renderer, so the style applies to that state
			// only.
			m_CellBackground.Normal.Style = AreaRendererStyle.None;
			ar = m_CellMarkedBackground.Normal;
			ar.Style = AreaRendererStyle.SolidColor;
			ar.Color = Color.AliceBlue;
			ar = m_CellSelection.Normal;
			ar.Style = AreaRendererStyle.Ellipse;
			ar.Color = Color.LightBlue;
			// The selection ellipse is inset by one pixel at the bottom.
			ar.Margins = new Margins (0, 0, 0, 1);						
			m_CellText.Font = font;
			m_CellText.Align = ContentAlignment.MiddleCenter;
			// Marked cells get their own bold font rather than the shared one.
			m_CellMarkedText.Font = new Font ("Microsoft Sans Serif", 8, FontStyle.Bold);
			m_CellMarkedText.Align = ContentAlignment.MiddleCenter;
			m_CellMarkedText.Color = Color.Blue;
		}
		
		#endregion
		#region Preperties

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		/// <summary>
		/// Used to draw the background of the calendar header.
		/// </summary>
		public IImageRenderer HeaderBackground
		{
			get
			{
				return m_HeaderBackground;
			}
		}

		public IImageRenderer Background
		{
			get
			{
				return m_Background;
			}
		}

		/// <summary>
		/// Called to get the Renderer to draw the header caption
		/// </summary>
		public ITextRenderer HeaderCaption
		{
			get
			{
				return m_HeaderCaption;
			}
		}

		/// <summary>
		/// Called to get the Renderer to draw the weekday text on the calendar.
		/// </summary>
		public ITextRenderer HeaderWeekdayText
		{
			get
			{
				return m_HeaderWeekdayText;
			}
		}

		/// <summary>
		/// Called to get the Renderer to draw the weekend text on the calendar.
		/// </summary>
		public ITextRenderer HeaderWeekendText
		{
			get
			{
				return m_HeaderWeekendText;
			}
		}

		public IImageRenderer CellBackground
		{
			get
			{
				return m_CellBackground;
			}
		}

		public IImageRenderer CellMarkedBackground
		{
			get
			{
				return m_CellMarkedBackground;
			}
		}

		public IImageRenderer CellSelection
		{
			get
			{
				return m_CellSelection;
			}
		}

		public ITextRenderer CellText
		{
			get
			{
				return m_CellText;
			}
		}

		public ITextRenderer CellMarkedText
		{
			get
			{
				return m_CellMarkedText;
			}
		}

		#endregion
	}
}
