namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// How a video destination renders: the renderer flags (PreferVmr9, UseVmr9, UseWindowless)
	/// and the window flags (WindowFlags) in one value. It combines with | and tests with &amp; as
	/// an int; the two groups use separate bits.
	/// </summary>
	public struct DestinationDisplayOptions
	{
		[System.Flags]
		public enum WindowFlags
		{
			ShowInParent = 0x100,
			ShowWindow = 0x200
		}

		public static readonly DestinationDisplayOptions PreferVmr9 = 0x1;
		public static readonly DestinationDisplayOptions UseVmr9 = 0x2;
		public static readonly DestinationDisplayOptions UseWindowless = 0x4;

		private int mValue;

		public static implicit operator int(DestinationDisplayOptions options)
		{
			return options.mValue;
		}

		public static implicit operator DestinationDisplayOptions(int value)
		{
			DestinationDisplayOptions options;
			options.mValue = value;
			return options;
		}

		public static explicit operator DestinationDisplayOptions(WindowFlags flags)
		{
			return (int)flags;
		}
	}
}
