/*
 * Table cell that reads and writes one property of the row objects in a list, taking the row from
 * Position.Row and the property named by a PropertyDescriptor. Without a descriptor the cell shows
 * each row's ToString and ignores writes; with one, editing also follows the descriptor's
 * read-only flag.
 */
using System;
using System.Windows.Forms;
using WELTETIX.Misc.Util;
using System.Reflection;
using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView
{
    public class DbCellBase : CellBase
    {
		protected PropertyDescriptor m_PropertyDescriptor;
		protected System.Collections.IList m_List;

		/// <summary>
		/// Getter resolved on the first GetValue from the type of the list's first item, then
		/// reused for every later row.
		/// </summary>
		protected System.Reflection.MethodInfo m_MethodInfoGet;

		public DbCellBase(System.Collections.IList List, PropertyDescriptor Desc)
		{
			m_PropertyDescriptor = Desc;
			m_List = List;
		}

		public PropertyDescriptor PropertyDescriptor 
		{
			get { return m_PropertyDescriptor; }
		}

		public System.Collections.IList List 
		{ 
			get { return m_List; } 
		}

		public override object GetValue(Position Pos)
		{
			// A row at or past the end of the list yields null instead of throwing.
			if (m_List.Count <= Pos.Row)
				return null;
			if( m_PropertyDescriptor == null)
			{
				return m_List[ Pos.Row].ToString();
			}
			else
			{
				object data;
				if (m_MethodInfoGet == null) {
					data = m_List[0];
					m_MethodInfoGet = data.GetType().GetProperty(m_PropertyDescriptor.Name).GetGetMethod();
				}
				data = m_List[Pos.Row];
				if (data != null) {
					return m_MethodInfoGet.Invoke(data, null);
				} else return null;
			}
		}

		public override void SetValue(Position Pos, object Value)
		{
			if(m_PropertyDescriptor == null)
			{
				return;
			}
			if( m_List.Count <= Pos.Row)
			{
				return;
			}
			
			// get the object
			object o = m_List[ Pos.Row];
			
			// get the property info
			PropertyInfo pi = o.GetType().GetProperty( m_PropertyDescriptor.Name);
			
			if( pi != null)
			{
				try
				{
					// we want to see if the value has actually changed before we re-update
					// this grid
					object oldValue = null;
					bool bChanged = true;
					// The write happens only when the stored value is a different reference; after
					// setting, the object is put back into its row slot.
					oldValue = pi.GetValue( o, null);
					if( oldValue == Value)
						bChanged = false;
					
					if( bChanged)
					{
                        // set value 
						pi.SetValue( o, Value, null);

						// we need to set the item back 
						m_List[ Pos.Row] = o;
					}

				}
				catch
				{
					// pass errors on to the caller
					throw;
				}
			}
		}

		public override bool EnableEdit 
		{ 
			get 
			{ 
				if(m_PropertyDescriptor != null)
				{
					return base.EnableEdit && !m_PropertyDescriptor.IsReadOnly;
				}
				else
				{
					return base.EnableEdit; 
				}
			}
			set 
			{ 
				if(m_PropertyDescriptor != null)
				{
					base.EnableEdit = value && !m_PropertyDescriptor.IsReadOnly; 
				}
				else
				{
					// Without a descriptor, editing is switched off whatever value is given.
					base.EnableEdit = false;
				}
			} 
		}
    }
}
