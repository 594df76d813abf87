namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Anzeigen-Modus von Scrollbalken
	/// </summary>
	public enum ScrollBarMode
	{
		/// <summary>
		/// immer anzeigen
		/// </summary>
		Always = 0,

		/// <summary>
		/// niemals anzeigen
		/// </summary>
		Never,

		/// <summary>
		/// nur anzeigen wenn notwendig
		/// </summary>
		Automatic,
		Auto = Automatic
    } // enum ScrollBarMode
}
