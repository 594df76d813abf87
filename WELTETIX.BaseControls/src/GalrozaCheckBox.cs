/*
 * A check box that keeps a CheckState with an optional indeterminate third state. It renders
 * through a check-box renderer or, in Button appearance, a button renderer. Clicks cycle through
 * all states, while Space, Enter and mnemonics only flip Checked. The default check-box renderer
 * loads a bitmap per state and makes the indeterminate images by blending unchecked and checked
 * images.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using WELTETIX.BaseControls;
using RenderersSY = WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls {
	public class GalrozaCheckBox : GalrozaCheckable {
		/// <summary>
		/// Equal weighting of the unchecked and checked images in the indeterminate blend.
		/// </summary>
		private const double m_BlendFactor=.5;

		public event EventHandler CheckStateChanged;
		private bool m_bThreeState = false;
		private CheckState m_CheckState=CheckState.Unchecked;

		#region Public Properties
		public bool ThreeState {
			get {return this.m_bThreeState;}
			set {this.m_bThreeState = value;}
		}

		public override Type RendererType {
			get {
				if(this.Appearance==Appearance.Normal)
					return typeof(WELTETIX.BaseControls.Themes.ICheckBoxRenderer);
				return typeof(WELTETIX.BaseControls.Themes.IButtonRenderer);
			}
		}

		/// <summary>
		/// True for both Checked and Indeterminate; setting true while indeterminate moves to
		/// Checked.
		/// </summary>
		public override bool Checked {
			get { return this.m_CheckState != CheckState.Unchecked; }
			set { this.CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}
		/// <summary>
		/// CheckedChanged fires only when Checked flips, while CheckStateChanged fires on every
		/// change. For example, Checked to Indeterminate raises only CheckStateChanged. Assigning
		/// the current state does nothing.
		/// </summary>
		public CheckState CheckState {
			get { return this.m_CheckState; }
			set {
				if(this.m_CheckState != value) {
					bool PrevChecked = this.Checked;
					this.m_CheckState = value;

					if(PrevChecked != this.Checked)
						this.OnCheckedChanged(EventArgs.Empty);
					this.OnCheckStateChanged(EventArgs.Empty);
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// Adds the Indeterminate flag so the renderer can pick the indeterminate images.
		/// </summary>
		public override ControlState State {
			get {
				ControlState flags = base.State;
				if(this.CheckState==CheckState.Indeterminate) flags |= ControlState.Indeterminate;
				return flags;
			}
		}
		#endregion

		protected virtual void OnCheckStateChanged(EventArgs e) {
			if(this.CheckStateChanged!=null)
				this.CheckStateChanged(this, e);
		}
		/// <summary>
		/// The three-state cycle is Unchecked, then Checked, then Indeterminate, then back to
		/// Unchecked.
		/// </summary>
		protected override void HandleClickEvent() {
			if(this.ThreeState) {
				switch(this.CheckState) {
					case CheckState.Checked:
						this.CheckState = CheckState.Indeterminate; break;
					case CheckState.Unchecked:
						this.CheckState = CheckState.Checked; break;
					case CheckState.Indeterminate:
						this.CheckState = CheckState.Unchecked; break;
				}
			}
			else
				this.Checked = !this.Checked;
		}
		/// <summary>
		/// Even in ThreeState, the keyboard never reaches Indeterminate, and from Indeterminate
		/// Space gives Unchecked because that state counts as checked. Space is ignored when
		/// IgnoreSpaceKey is set, and Enter only counts with SelectViaEnter.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e) {
			if((e.KeyData == Keys.Space && !IgnoreSpaceKey) || (e.KeyData == Keys.Return && SelectViaEnter))
				this.Checked = !this.Checked;
			base.OnKeyUp (e);
		}
		protected override bool ProcessMnemonic(char charCode) {
			// A disabled control does not consume its mnemonic.
			if(!this.Enabled) return false;
			if(Control.IsMnemonic(charCode, this.Text)) {
				this.Checked = !this.Checked;
				return true;
			}
			return false;
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
			this.Focus();
		}

		#region Renderer Overrides
		protected override WELTETIX.BaseControls.Themes.IButtonRenderer OnCreateDefaultRenderer() {
			// Button appearance keeps the base button renderer.
			if(this.Appearance==Appearance.Button) return base.OnCreateDefaultRenderer();

			RenderersSY.CheckBoxRenderer renderer=new RenderersSY.CheckBoxRenderer();
			renderer.Image=ControlsHelper.LoadBitmap("checkBoxNormal.png");
			renderer.ImageMouseOver=ControlsHelper.LoadBitmap("checkBoxMouseOver.png");
			renderer.ImageDown=ControlsHelper.LoadBitmap("checkBoxDown.png");
			renderer.ImageDisabled=ControlsHelper.LoadBitmap("checkBoxDisabled.png");

			renderer.ImageChecked=ControlsHelper.LoadBitmap("checkBoxChecked.png");
			renderer.ImageCheckedMouseOver=ControlsHelper.LoadBitmap("checkBoxCheckedMouseOver.png");
			renderer.ImageCheckedDisabled=ControlsHelper.LoadBitmap("checkBoxCheckedDisabled.png");
			renderer.ImageCheckedDown=ControlsHelper.LoadBitmap("checkBoxCheckedDown.png");

			renderer.ImageIndeterminate=ImageHelper.AlphaBlend(renderer.Image,renderer.ImageChecked,m_BlendFactor);
			renderer.ImageIndeterminateMouseOver=ImageHelper.AlphaBlend(renderer.ImageMouseOver,renderer.ImageCheckedMouseOver,m_BlendFactor);
			renderer.ImageIndeterminateDisabled=ImageHelper.AlphaBlend(renderer.ImageDisabled,renderer.ImageCheckedDisabled,m_BlendFactor);
			renderer.ImageIndeterminateDown=ImageHelper.AlphaBlend(renderer.ImageDown,renderer.ImageCheckedDown,m_BlendFactor);


			renderer.Text.Color=Color.Black;
			renderer.Text.ColorDisabled=Color.Gray;

			RenderersSY.AreaRenderer focus=renderer.Focus;
			focus.Style=AreaRendererStyle.Rectangle;
			focus.Color=Color.Empty;
			focus.ShapeBorder.Color=Color.Black;
			focus.ShapeBorder.DashStyle=System.Drawing.Drawing2D.DashStyle.Dot;
			focus.Margins=new Margins(22,1,3,3);

			return renderer;
		}
		#endregion
	}
}
