using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The face of a GalrozaComboBox, drawn for the combo box's style: it shows the text only in
	/// DropDownList style, where no text box lies over it.
	/// </summary>
	public class GalrozaComboBoxButton : GalrozaButton
	{
		public override Type RendererType
		{
			get { return typeof(IComboBoxRenderer); }
		}

		/// <summary>
		/// The space between the face and the text, from the renderer.
		/// </summary>
		public Margins TextMargins
		{
			get
			{
				IComboBoxRenderer r = Renderer as IComboBoxRenderer;
				return (r != null) ? r.TextMargins : new Margins(0, 0, 0, 0);
			}
			set
			{
				IComboBoxRenderer r = Renderer as IComboBoxRenderer;
				if (r != null)
					r.TextMargins = value;
			}
		}

		protected override IButtonRenderer OnCreateDefaultRenderer()
		{
			Themes.ComboBoxRenderer renderer = new Themes.ComboBoxRenderer();
			renderer.Image = ControlsHelper.LoadBitmap("buttonNormal.png");
			renderer.ImageMouseOver = ControlsHelper.LoadBitmap("buttonMouseOver.png");
			renderer.ImageDown = ControlsHelper.LoadBitmap("buttonDown.png");
			renderer.ImageDisabled = ControlsHelper.LoadBitmap("buttonDisabled.png");
			renderer.Margins = new Margins(14, 15, 8, 8);
			renderer.TextMargins = new Margins(4, 4, 2, 2);
			renderer.Focus.Style = AreaRendererStyle.None;
			return renderer;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			IComboBoxRenderer r = Renderer as IComboBoxRenderer;
			GalrozaComboBox comboBox = Parent as GalrozaComboBox;
			if (r == null || comboBox == null)
			{
				base.OnPaint(e);
				return;
			}

			if (Redraw)
				r.Draw(e, ClientRectangle, State, Opacity, Text, ForegroundRenderer, comboBox.DropDownStyle);
		}
	}
}
