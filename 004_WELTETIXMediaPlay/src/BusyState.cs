namespace WELTETIX.MediaPlay
{
	public enum BusyState
	{
		/// <summary>
		/// Ready is 0, so a default value means not busy.
		/// </summary>
		Ready = 0,
		Buffering,
		Seeking,
		Indeterminate
	}
}
