/*
 * Keeps edit controls keyed by Guid and keeps them in step with a parent control's Controls
 * collection as they are added and removed.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace WELTETIX.BaseControls.TableView
{
	public class EditControlDictionary: DictionaryBase
	{
		private Control m_Parent;

		public EditControlDictionary (Control Parent)
		{
			m_Parent = Parent;
		}
		
		public virtual Control this[Guid key]
		{
			get {
				// A missing key gives null, since the cast of a null lookup result does not throw.
				return (Control) Dictionary[key];
			}
		}
		
		public virtual void Add (Guid key, Control value)
		{
			// The dictionary is updated first, so a duplicate key throws before the control is
			// added to the parent.
			Dictionary.Add (key, value);
			m_Parent.Controls.Add (value);
		}

		public virtual bool Contains (Guid key)
		{
			return Dictionary.Contains (key);
		}

		public virtual bool ContainsKey (Guid key)
		{
			return Dictionary.Contains (key);
		}

		public virtual bool ContainsValue (Control value)
		{
			// Linear scan that compares references.
			foreach (Control c in Dictionary.Values) {
				if (c == value)
					return true;
			}
			return false;
		}

		public virtual void Remove (Guid key)
		{
			// An unknown key is ignored. The control is taken off the parent before its entry is
			// removed, because the lookup needs the entry.
			if (ContainsKey (key)) {
				m_Parent.Controls.Remove (this[key]);
				Dictionary.Remove (key);
			}
		}

		public virtual ICollection Keys
		{
			get {
				return Dictionary.Keys;
			}
		}

		public virtual ICollection Values
		{
			get {
				return Dictionary.Values;
			}
		}

	}
}
