/*
 * Handler signature for ITheme.ThemeChanged, which receives a ThemeChangedEventArgs instance.
 */
namespace WELTETIX.BaseControls.Themes
{
	public delegate void ThemeChangedHandler(object sender, ThemeChangedEventArgs e);
}
