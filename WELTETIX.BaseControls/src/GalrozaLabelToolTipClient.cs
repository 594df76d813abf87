using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The GalrozaLabelToolTipClient class represents a tooltip client with the
	/// label's text on it.
	/// </summary>
	public class GalrozaLabelToolTipClient : GalrozaToolTipClient
	{
		/// <summary>
		/// Constructs a new GalrozaLabelToolTipClient instance.
		/// </summary>
		public GalrozaLabelToolTipClient( GalrozaLabel l ) : base( l )
		{
		}

		/// <summary>
		/// Gets the tool tip's font. This is the actual font used by the
		/// label.
		/// </summary>
		public override Font TT_Font
		{
			get
			{
				// Uses the renderer font when it has one so the tip matches the label text, else
				// the control font.
				TextRendererBase r = Label.Renderer as TextRendererBase;

				if ( r == null )
					return TT_Control.Font;

				return r.Font;
			}
		}

		/// <summary>
		/// Gets the format the tool tip should use to draw it's text. This is
		/// the actual format used by the label.
		/// </summary>
		public override StringFormat TT_Format
		{
			get { return Label.StringFormat; }
		}

		private GalrozaLabel Label
		{
			// Valid because the only constructor takes a GalrozaLabel.
			get { return (GalrozaLabel) TT_Control; }
		}
	}
}
