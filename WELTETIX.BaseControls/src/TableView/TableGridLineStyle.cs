using System;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Enumerator for GridLine-Type
	/// </summary>
	public enum TableGridLineStyle
	{
		/// <summary>
		/// Keine Grid-Lines
		/// </summary>
		None = 0,

		/// <summary>
		/// Nur Horizontale Grid-Lines
		/// </summary>
		Horizontal = 1,

		/// <summary>
		/// Nur Vertikale Grid-Lines
		/// </summary>
		Vertical = 2,

		/// <summary>
		/// Horizontale und Vertikale Grid-Lines
		/// </summary>
		Grid = Horizontal | Vertical
	} // enum TableGridLineStyle
}
