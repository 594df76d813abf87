namespace WELTETIX.BaseControls
{
	/// <summary>
	/// How the groups of a group cell view open when its list is set: all expanded, all
	/// collapsed, or as the user left them.
	/// </summary>
	public enum GroupViewCollapseMode
	{
		ExpandAll,
		CollapseAll,
		RememberedState
	}

	/// <summary>
	/// Supplies the value an item is grouped (or sorted) by; null leaves it to the property.
	/// </summary>
	public delegate object GetGroupObjectEventHandler(object sender, int index);
}
