/*
 * Names the kind of theme change: an item added, changed or deleted, or a reset.
 */
namespace WELTETIX.BaseControls.Themes
{
	public enum ThemeChangedType
	{
		ItemAdded = 0,
		ItemChanged,
		ItemDeleted,
		Reset
	}
}
