/*
 * Stores theme objects keyed by type and name, with removal, per-type enumeration, batched
 * BeginUpdate/EndUpdate changes and a ThemeChanged event.
 */
using System;
using System.Collections;

namespace WELTETIX.BaseControls.Themes
{
	public interface ITheme
	{
		object GetObject(Type type, string name);
		void SetObject(Type type, string name, object obj);
		bool RemoveObject(Type type, string name);
		bool RemoveType(Type type);
		bool RemoveAll();

		IDictionaryEnumerator GetEnumerator(Type type);

		void BeginUpdate();
		void EndUpdate();

		event ThemeChangedHandler ThemeChanged;
	}
}
