/*
 * A table cell bound to a list property that shows its value through VisualImage with one default
 * BehaviorBase.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView {
	public class DbImageCell : DbCellBase {
		public DbImageCell(System.Collections.IList List,PropertyDescriptor Desc) : base(List,Desc){
			this.Visual=new VisualImage();
			this.Behaviors.Add(new BehaviorBase());
		}

	}
}
