/*
 * Each change made through the overridden members raises ListChanged once, after the base list has
 * changed, with the index where the change happened.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// An ArrayList that raises ListChanged when items are added, removed or replaced.
	/// </summary>
	[Serializable]
	public class ArrayListWithEvents : ArrayList
	{
		public event ListChangedEventHandler ListChanged;

		public override int Add(object value)
		{
			int i = base.Add(value);
			OnListChanged(ListChangedType.ItemAdded, i);
			return i;
		}

		public override void Insert(int index, object value)
		{
			base.Insert(index, value);
			OnListChanged(ListChangedType.ItemAdded, index);
		}

		public override void Remove(object obj)
		{
			// Goes through RemoveAt, so exactly one ItemDeleted event is raised; an absent object
			// raises nothing.
			int i = IndexOf(obj);
			if (i >= 0)
				RemoveAt(i);
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			OnListChanged(ListChangedType.ItemDeleted, index);
		}

		public override void Clear()
		{
			base.Clear();
			// Reset carries -1 because no single index applies, and it is raised even when the
			// list was already empty.
			OnListChanged(ListChangedType.Reset, -1);
		}

		public override object this[int index]
		{
			get { return base[index]; }
			set
			{
				base[index] = value;
				OnListChanged(ListChangedType.ItemChanged, index);
			}
		}

		protected virtual void OnListChanged(ListChangedType type, int index)
		{
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(type, index));
		}
	}
}
