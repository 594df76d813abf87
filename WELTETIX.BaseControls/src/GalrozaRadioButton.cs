namespace WELTETIX.BaseControls
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;

	using WELTETIX.BaseControls.Themes;
	using WELTETIX.BaseControls.Themes.DesignerSupport;

	/// <summary>
	///		Implments a basic radio button.
	/// </summary>
	public class GalrozaRadioButton : GalrozaCheckable
	{
		////////////////////////////////////////////////////////////////////////
		#region Properties
		////////////////////////////////////////////////////////////////////////

		#region RendererType
		public override Type RendererType
		{
			get
			{
				return (Appearance == Appearance.Button) ? typeof(IButtonRenderer) : typeof(IRadioButtonRenderer);
			}
		}
		#endregion

		#region Checked
		public override bool Checked
		{
			get
			{
				return m_bChecked;
			}
			set
			{
				m_bChecked = value;

				// Manage siblings appropriately.
				if (value)
				{
					// Turn on tab stop so accessibility tools can find the control.
					//
					TabStop = true;

					// Clear siblings.
					if (Parent != null)
					{
						// Stops after the first checked sibling, which relies on at most one radio
						// button per parent being checked at a time.
						foreach (Control sibling in Parent.Controls)
						{
							GalrozaRadioButton rb = sibling as GalrozaRadioButton;
							if (rb != null && rb != this && rb.Checked)
							{
								// Setting false on the sibling does not recurse into this loop and
								// raises no event itself, so the event is raised just below.
								rb.Checked = false;
								rb.TabStop = false;
								rb.OnCheckedChanged(EventArgs.Empty);
								break;
							}
						}
					}

					// Seeing how this is a radio button, it will fire a change.
					OnCheckedChanged(EventArgs.Empty);
				}
				// Setting false only repaints; it never raises CheckedChanged from this setter.
				Invalidate();
			}
		}
		#endregion
		
		////////////////////////////////////////////////////////////////////////
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Event handlers
		////////////////////////////////////////////////////////////////////////

		#region OnKeyUp
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Associate space key and "enter" key with "click."

			if ((e.KeyData == Keys.Space && IgnoreSpaceKey == false) || (e.KeyData == Keys.Return && SelectViaEnter))
				Checked = true;

			base.OnKeyUp (e);
		}
		#endregion

		////////////////////////////////////////////////////////////////////////
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Methods
		////////////////////////////////////////////////////////////////////////

		#region HandleClickEvent
		protected override void HandleClickEvent()
		{
			// Tab stop is set to true if we are checked.  It is set to false if we are cleared by siblings
			// further up in this class.
			//
			if (Checked == false)
			{
				// Seeing how we were clicked, we are gonna be checked.
				Checked = true;

				// Grab focus so we get extra rendering with themes.
				Focus();
				Invalidate();
			}
		}
		#endregion

		#region ProcessMnemonic
		/// <summary>
		/// A mnemonic only moves focus; it does not check the button.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			if (Enabled == false)
			{
				return false;
			}

			if (IsMnemonic(charCode, Text))
			{
				Focus();
				return true;
			}
			return false;
		}
		#endregion

		#region OnCreateDefaultRenderer
		protected override IButtonRenderer OnCreateDefaultRenderer()
		{
			if (Appearance == Appearance.Button)
			{
				// Do not do default look.
				return base.OnCreateDefaultRenderer ();
			}

			// A new renderer with freshly loaded images is built on each call for the non-button
			// appearance.
			Themes.RadioButtonRenderer renderer = new Themes.RadioButtonRenderer();

			// Checked images.
			renderer.ImageCheckedDown		= ControlsHelper.LoadBitmap("radioButtonCheckedDown.png");
			renderer.ImageChecked			= ControlsHelper.LoadBitmap("radioButtonChecked.png");
			renderer.ImageCheckedDisabled	= ControlsHelper.LoadBitmap("radioButtonCheckedDisabled.png");
			renderer.ImageCheckedMouseOver	= ControlsHelper.LoadBitmap("radioButtonCheckedMouseOver.png");

			// Always unchecked now
			renderer.Image				= ControlsHelper.LoadBitmap("radioButtonNormal.png");
			renderer.ImageDown			= ControlsHelper.LoadBitmap("radioButtonDown.png");
			renderer.ImageDisabled		= ControlsHelper.LoadBitmap("radioButtonDisabled.png");
			renderer.ImageMouseOver		= ControlsHelper.LoadBitmap("radioButtonMouseOver.png");

			renderer.Text.Color = Color.Black;

			// Render a nice frame.
			AreaRenderer focus = renderer.Focus;
			focus.Style			= AreaRendererStyle.Rectangle;
			// An empty fill colour leaves only the dotted border visible.
			focus.Color			= Color.Empty;
			focus.ShapeBorder.Color	= Color.Black;
			focus.ShapeBorder.DashStyle	= System.Drawing.Drawing2D.DashStyle.Dot;
			// The 22 pixel left margin keeps the dotted focus frame off the radio glyph and around
			// the text.
			focus.Margins = new System.Drawing.Printing.Margins(22, 1, 3, 3);

			return renderer;
		}
		#endregion

		////////////////////////////////////////////////////////////////////////
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Class Data
		////////////////////////////////////////////////////////////////////////

		private bool m_bChecked;

		////////////////////////////////////////////////////////////////////////
		#endregion
	}
}
