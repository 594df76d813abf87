using System;
using System.Collections.Generic;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// Binary search for a key in a list sorted by that key.
	/// </summary>
	public static class BinarySearch<TItem, TKey>
	{
		/// <summary>
		/// Searches list[start] to list[start + length - 1]; compare(item, key) is negative when the
		/// item sorts before the key. Returns the index of a match, or, as Array.BinarySearch, the
		/// bitwise complement of the index where key would be inserted.
		/// </summary>
		public static int Find(IList<TItem> list, int start, int length, TKey key, Func<TItem, TKey, int> compare)
		{
			int lo = start;
			int hi = start + length - 1;
			while (lo <= hi)
			{
				int mid = lo + (hi - lo) / 2;
				int c = compare(list[mid], key);
				if (c == 0)
					return mid;
				if (c < 0)
					lo = mid + 1;
				else
					hi = mid - 1;
			}
			return ~lo;
		}
	}
}
