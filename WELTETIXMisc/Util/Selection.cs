/*
 * ISelection describes an index selection, and ISelectionStore describes a holder of one.
 * SelectionBase keeps the indices in a SortedSet, so Selected returns an ascending copy. Add, Set
 * and Clear all go through Update, which snapshots the set, applies the change and raises Changed
 * only when the result differs from the snapshot. Remove and a lowered Maximum raise Changed
 * directly.
 */
using System;
using System.Collections.Generic;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// A set of selected indices from 0 to Maximum - 1.
	/// </summary>
	public interface ISelection
	{
		/// <summary>
		/// Raised whenever the set of selected indices changes.
		/// </summary>
		event EventHandler Changed;
		int Maximum { get; set; }
		bool AllowMultipleSelection { get; set; }
		/// <summary>
		/// The selected indices in ascending order.
		/// </summary>
		int[] Selected { get; }
		bool Contains(int index);
		void Add(int index);
		void Add(int[] indices);
		void Remove(int index);
		void Set(int index);
		void Set(int[] indices);
		void Clear();
	}

	public interface ISelectionStore
	{
		ISelection Selection { get; set; }
	}

	/// <summary>
	/// Indices outside 0 to Maximum - 1 are ignored. Without multiple selection an index added
	/// replaces the one selected.
	/// </summary>
	public class SelectionBase : ISelection
	{
		public event EventHandler Changed;

		public int Maximum
		{
			get { return m_Maximum; }
			set
			{
				m_Maximum = value;
				// Example: lowering Maximum from 10 to 4 drops indices 4 to 9 and raises Changed
				// once; raising Maximum drops nothing and raises nothing.
				if (m_Selected.RemoveWhere(i => i >= m_Maximum) > 0)
					OnChanged();
			}
		}

		public bool AllowMultipleSelection
		{
			get { return m_AllowMultipleSelection; }
			set { m_AllowMultipleSelection = value; }
		}

		public int[] Selected
		{
			get
			{
				int[] a = new int[m_Selected.Count];
				m_Selected.CopyTo(a);
				return a;
			}
		}

		public bool Contains(int index)
		{
			return m_Selected.Contains(index);
		}

		public void Add(int index)
		{
			Update(false, new int[] { index });
		}

		public void Add(int[] indices)
		{
			Update(false, indices);
		}

		public void Remove(int index)
		{
			if (m_Selected.Remove(index))
				OnChanged();
		}

		public void Set(int index)
		{
			Update(true, new int[] { index });
		}

		public void Set(int[] indices)
		{
			Update(true, indices);
		}

		public void Clear()
		{
			Update(true, new int[0]);
		}

		protected virtual void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private void Update(bool clear, int[] indices)
		{
			SortedSet<int> old = new SortedSet<int>(m_Selected);
			// Without multiple selection, a non-empty list clears the set first, even if none of
			// its indices is in range. Inside the loop the last valid index wins, so Set([2, 4])
			// leaves only 4.
			if (clear || !m_AllowMultipleSelection && indices.Length > 0)
				m_Selected.Clear();
			foreach (int i in indices)
			{
				if (i < 0 || i >= m_Maximum)
					continue;
				if (!m_AllowMultipleSelection)
					m_Selected.Clear();
				m_Selected.Add(i);
			}
			// Set(3) when only 3 is already selected leaves the set equal to the snapshot, so no
			// event is raised.
			if (!m_Selected.SetEquals(old))
				OnChanged();
		}

		private readonly SortedSet<int> m_Selected = new SortedSet<int>();
		private int m_Maximum;
		/// <summary>
		/// Multiple selection is on by default; Maximum starts at 0, so nothing can be selected
		/// until it is set.
		/// </summary>
		private bool m_AllowMultipleSelection = true;
	}
}
