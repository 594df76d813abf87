namespace WELTETIX.Misc.App
{
	/// <summary>
	/// Values stored by section and entry; a missing entry gives the default passed in.
	/// </summary>
	public interface IReadOnlyProfile
	{
		string GetValue(string section, string entry, string defaultValue);
		int GetValue(string section, string entry, int defaultValue);
		bool GetValue(string section, string entry, bool defaultValue);
	}

	public interface IProfile : IReadOnlyProfile
	{
		void SetValue(string section, string entry, string value);
		void SetValue(string section, string entry, int value);
		void SetValue(string section, string entry, bool value);
	}
}
