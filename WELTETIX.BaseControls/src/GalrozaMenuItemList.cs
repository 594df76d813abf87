/*
 * Typed list of menu items built on CollectionBase; the indexer casts each stored entry back to
 * MenuItem, and Add returns the new index.
 */
using System.Collections;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
	public class GalrozaMenuItemList : System.Collections.CollectionBase
	{
		public GalrozaMenuItemList()
		{
		}

		public int Add(MenuItem item)
		{
			return List.Add(item);
		}

		public void Remove(MenuItem item)
		{
			List.Remove(item);
		}

		public MenuItem this[int index]
		{
			get
			{
				return(MenuItem)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
