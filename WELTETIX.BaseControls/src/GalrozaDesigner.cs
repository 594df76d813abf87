/*
 * A design-time designer that removes sizing grips from auto-sized controls. When the control
 * implements IAutoSize with AutoSize on, a vertical lock clears top and bottom sizing and a
 * horizontal lock clears left and right.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WELTETIX.BaseControls;

namespace WELTETIX.BaseControls {
	public class GalrozaDesigner : ControlDesigner {
		#region ControlDesigner overrides
		public override SelectionRules SelectionRules {
			get {
				SelectionRules rules = base.SelectionRules;
				IAutoSize AutoSizeCtrl = this.Control as IAutoSize;
				if (AutoSizeCtrl != null && AutoSizeCtrl.AutoSize) {
					AutoSizeHelper helper = AutoSizeCtrl.AutoSizeHelper;
					if (helper.VLock)
						rules = (SelectionRules)((int)rules & ~((int)SelectionRules.TopSizeable + (int)SelectionRules.BottomSizeable));
					if (helper.HLock)
						rules = (SelectionRules)((int)rules & ~((int)SelectionRules.LeftSizeable + (int)SelectionRules.RightSizeable));
				}
				return rules;
			}
		}

		#endregion
	}
}
