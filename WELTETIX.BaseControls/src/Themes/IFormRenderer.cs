using System.Drawing.Printing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Form renderer with resize zones, border areas and corner radius.
	/// </summary>
	public interface IFormRenderer: IImageRenderer, IRenderer
	{
		/// <summary>
		/// Horizontal and vertical resize zones
		/// </summary>
		System.Drawing.Printing.Margins MarginsResize { get; set; }

		/// <summary>
		/// Horizontal and vertical border areas
		/// </summary>
		System.Drawing.Printing.Margins MarginsBorder { get; set; }

		/// <summary>
		/// Radius of the rounded window corners
		/// </summary>
		int EdgeRadius { get; set; }
	} // interface IFormRenderer
} // namespace WELTETIX.BaseControls.Themes
