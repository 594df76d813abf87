namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Alle in einem Grid/einer Liste möglichen Richtungsänderungen
	/// </summary>
	public enum Movement
	{
		/// <summary>
		/// Values start at 0 and go up in declaration order, so inserting a member shifts every
		/// later value.
		/// </summary>
		Left = 0,
		Right,
		Up,
		Down,
		PageUp,
		PageDown,
		First,
		Last
	} // enum Movement
}
