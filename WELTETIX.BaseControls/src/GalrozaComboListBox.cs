/*
 * Builds the drop-down list a GalrozaComboBox shows in its pop-up window. It is a list box that
 * names its own renderer interface and, by default, gets a renderer drawn in system colours. The
 * owning combo box is held in m_ComboBox.
 */
using System;
using System.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The drop-down list of a GalrozaComboBox; the combo box shows it in its pop-up window.
	/// </summary>
	public class GalrozaComboListBox : GalrozaListBox
	{
		/// <summary>
		/// The combo box the list belongs to.
		/// </summary>
		internal GalrozaComboBox m_ComboBox;

		public override Type RendererType
		{
			get { return typeof(IComboListBoxRenderer); }
		}

		protected override IListBoxRenderer OnCreateDefaultRenderer()
		{
			ComboListBoxRenderer renderer = new ComboListBoxRenderer();

			// A framed background in system window colours; the 1-pixel margins below keep the
			// items inside the frame.
			renderer.Background.Style = AreaRendererStyle.Frame;
			renderer.Background.SetColor(ControlState.Normal, Color.FromKnownColor(KnownColor.WindowFrame));
			renderer.Background.SetAlternateColor(ControlState.Normal, Color.FromKnownColor(KnownColor.Window));
			renderer.Margins = new System.Drawing.Printing.Margins(1, 1, 1, 1);

			renderer.ItemBackground.Style = AreaRendererStyle.SolidColor;
			renderer.ItemBackground.SetColor(ControlState.Normal, Color.FromKnownColor(KnownColor.Window));
			// The Down state draws an item in Highlight, and its text in HighlightText further
			// down, so it stands out from Normal items in Window and WindowText.
			renderer.ItemBackground.SetColor(ControlState.Down, Color.FromKnownColor(KnownColor.Highlight));

			renderer.TextRenderer.SetTextColor(ControlState.Normal, Color.FromKnownColor(KnownColor.WindowText));
			renderer.TextRenderer.SetTextColor(ControlState.Down, Color.FromKnownColor(KnownColor.HighlightText));

			return renderer;
		}
	}
}
