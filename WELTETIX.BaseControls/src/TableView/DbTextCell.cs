/*
 * Text cell over a list with a default visual and behavior; it gets a text editor of the
 * descriptor's property type only when a descriptor exists.
 */
using System;
using System.Windows.Forms;
using WELTETIX.Misc.Util;
using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView
{
    public class DbTextCell : DbCellBase
    {
        public DbTextCell(System.Collections.IList List, PropertyDescriptor Desc) : base(List, Desc)
		{
			Visual = new VisualBase();
			if(Desc != null) 
			{				
				Data = new EditTextBox(Desc.PropertyType, Desc.Converter);
			}
			Behaviors.Add(new BehaviorBase());
		}
    }
}
