using System.Globalization;

namespace WELTETIX.Translation
{
	public delegate void CultureChangedEventHandler(CultureInfo culture);

	public interface ITranslate
	{
		/// <summary>
		/// The text for key in the current culture, or null when no provider knows the key.
		/// </summary>
		string Localize(string key);
	}

	/// <summary>
	/// A source of texts for one culture at a time; null when it has no text for the key.
	/// </summary>
	public interface ITranslatorProvider
	{
		string Localize(string key, CultureInfo culture);
	}
}
