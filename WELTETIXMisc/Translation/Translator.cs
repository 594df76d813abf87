using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace WELTETIX.Translation
{
	/// <summary>
	/// Asks its providers for a key in the current culture, then in each parent culture down to
	/// the invariant culture (the providers' default texts).
	/// </summary>
	public class Translator : ITranslate
	{
		public static Translator Global
		{
			get { return s_Global; }
		}

		public event CultureChangedEventHandler CultureChanged;

		public CultureInfo CurrentCulture
		{
			get { return m_CurrentCulture; }
			set
			{
				if (Equals(m_CurrentCulture, value))
					return;
				m_CurrentCulture = value;
				if (CultureChanged != null)
					CultureChanged(value);
			}
		}

		/// <summary>
		/// first: the provider is asked before those added earlier.
		/// </summary>
		public void Add(ITranslatorProvider provider, bool first)
		{
			lock (m_Providers)
			{
				if (first)
					m_Providers.Insert(0, provider);
				else
					m_Providers.Add(provider);
			}
		}

		public string Localize(string key)
		{
			ITranslatorProvider[] providers;
			lock (m_Providers)
				providers = m_Providers.ToArray();
			for (CultureInfo c = m_CurrentCulture; ; c = c.Parent)
			{
				foreach (ITranslatorProvider p in providers)
				{
					string text = p.Localize(key, c);
					if (text != null)
						return text;
				}
				if (c.Name.Length == 0)
					return null;
			}
		}

		private static readonly Translator s_Global = new Translator();

		private CultureInfo m_CurrentCulture = Thread.CurrentThread.CurrentUICulture;
		private readonly List<ITranslatorProvider> m_Providers = new List<ITranslatorProvider>();
	}
}
