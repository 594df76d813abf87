namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Specifies what should be done with the CornerPanel in a galrozaScrollContainer when both scrollbars are active
	/// </summary>
	public enum ScrollContainerCornermode
	{
		/// <summary>
		/// Used when both scroll bars are visible and a corner panel remains between them.
		/// </summary>
		NoFill,
		FillWithVScrollBar,
		FillWithHScrollBar,
		/// <summary>
		/// The corner between the scroll bars stays empty: no corner panel.
		/// </summary>
		Hidden,
		None = Hidden
    } // enum ScrollContainerCornermode
}
