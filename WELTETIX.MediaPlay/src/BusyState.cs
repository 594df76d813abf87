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
		Indeterminate,
		/// <summary>
		/// Names the player's callers use: Idle and Done are Ready (not busy), Busy is Buffering.
		/// </summary>
		Idle = Ready,
		Busy = Buffering,
		Done = Ready
	}
}
