using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// The CheckedMenuButtonRenderer class represents the theme button check
	/// marks used for menus and checkboxes.
	/// </summary>
	[ ThemeType( typeof( ICheckedMenuButtonRenderer ) )]
	public class CheckedMenuButtonRenderer : ButtonRendererBase, ICheckedMenuButtonRenderer
	{
		/// <summary>
		/// Constructs a new CheckedMenuButtonRenderer instance.
		/// </summary>
		public CheckedMenuButtonRenderer() : base()
		{
			// Check marks keep a 2 pixel content margin on every side.
			ContentMargins = new Margins( 2, 2, 2, 2 );
		}

		/// <summary>
		/// Uses the whole given rectangle as the background image rectangle.
		/// </summary>
		protected override Rectangle GetBackgroundImageRectangle( Rectangle rc )
		{
			// The background image fills the whole rectangle, with no margins taken off.
			return rc;
		}
	}
}
