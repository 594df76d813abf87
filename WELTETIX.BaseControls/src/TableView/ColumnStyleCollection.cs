/*
 * A typed list of GalrozaColumnStyle objects built on CollectionBase. Each method casts or passes
 * through to the inner List, so storage and ordering come from the base class.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView
{

	[DesignTimeVisible(false)]
	public class ColumnStyleCollection : CollectionBase
	{
		public GalrozaColumnStyle this[int index]
		{
			get { return (GalrozaColumnStyle)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Returns the index where the style was stored. Duplicates are accepted.
		/// </summary>
		public int Add (GalrozaColumnStyle obj)
		{
			return List.Add (obj);
		}

		public int IndexOf (GalrozaColumnStyle obj)
		{
			return List.IndexOf (obj);
		}

		public void Insert (int index, GalrozaColumnStyle obj)
		{
			List.Insert (index, obj);
		}

		public void Remove (GalrozaColumnStyle obj)
		{
			List.Remove (obj);
		}

		public bool Contains (GalrozaColumnStyle obj)
		{
			return List.Contains (obj);
		}
	}
}
