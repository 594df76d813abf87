using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws a <see cref="System.Windows.Forms.ListBox"/>.
	/// </summary>
	[ThemeType (typeof (IListBoxRenderer))]
	public class ListBoxRenderer : RendererBase, IListBoxRenderer
	{
		#region Class Data

		/// <summary>
		/// Default row height in pixels; GetItemRectangle multiplies it by the item index, so a
		/// zero or negative value stacks or inverts every row.
		/// </summary>
		private int m_nItemHeight = 13;
		private ImageRenderer m_irBgd = new ImageRenderer ();
		private ImageRenderer m_irItemBgd = new ImageRenderer ();
		private TextRenderer m_trItem = new TextRenderer ();

		bool m_bHighlightHover;

		#endregion

		#region IListBoxRenderer Members

		/// <summary>
		/// Draws the background of the <see cref="System.Windows.Forms.ListBox"/>.
		/// </summary>
		/// <param name="e"><see cref="System.Windows.Forms.PaintEventArgs"/> passed by the <see cref="System.Windows.Forms.Control.OnPaint"/> method.</param>
		/// <param name="rc"><see cref="System.Drawing.Rectangle"/> that the whole ListBox will occupy.</param>
		/// <param name="state">State to draw.</param>
		/// <param name="opacity">Opacity to draw.</param>
		public void Draw (
			PaintEventArgs e,
			Rectangle rc,
			ControlState state,
			double opacity)
		{
			// The background is drawn before the clip is set, so its border in the margins is
			// painted; the clip is left on the Graphics for the item drawing that follows.
			m_irBgd.Draw (e, rc, state, opacity);

			// Setup a clipping region.
			Margins margins = Margins;
			// Example: a 100x50 rectangle at the origin with margins of 2 on every side clips to
			// (2,2)-(98,48), keeping items off the border.
			e.Graphics.SetClip (
				Rectangle.FromLTRB (
					rc.Left + margins.Left,
					rc.Top + margins.Top,
					rc.Right - margins.Right,
					rc.Bottom - margins.Bottom));
		}

		/// <summary>
		/// Draws ListBoxItem background and text.
		/// </summary>
		/// <param name="e"><see cref="System.Windows.Forms.DrawItemEventArgs"/> passed by the <see cref="System.Windows.Forms.ListBox.DrawItem"/> event.</param>
		/// <param name="rcDest">Rectangle where the item will be drawn.</param>
		/// <param name="cs">Item state.</param>
		/// <param name="opacity">Opacity to draw.</param>
		/// <param name="text">Item's text to draw.</param>
		public void DrawItem (
			DrawItemEventArgs e,
			Rectangle rcDest,
			ControlState cs,
			double opacity,
			string text)
		{
			DrawItemState ds = e.State;
			ControlState state = ControlState.Normal;

			// With hover highlighting the hot item shows as Down and the selection is not marked;
			// without it the selected item shows as Down.
			if (m_bHighlightHover)
			{
				if ((ds & DrawItemState.HotLight) != 0)
					state = ControlState.Down;
			}
			else
			{
				if ((ds & DrawItemState.Selected) != 0)
					state = ControlState.Down;
			}

			// Check if the item is odd-numbered.
			if (state == ControlState.Normal && (e.Index & 1) == 1)
				state = ControlState.Alternate;

			// A PaintEventArgs is built over the item rectangle because the image and text
			// renderers take paint arguments, not DrawItemEventArgs.
			PaintEventArgs pe = new PaintEventArgs (e.Graphics, rcDest);
			m_irItemBgd.Draw (pe, rcDest, state, opacity);
			m_trItem.Draw (pe, rcDest, state, opacity, text);
		}

		/// <summary>
		/// Retrieves a drawning <see cref="System.Drawing.Rectangle"/> for an item by its index.
		/// </summary>
		/// <param name="rc">Non-client <see cref="System.Drawing.Rectangle"/>.</param>
		/// <param name="items">List of the items which are going to be drawn.</param>
		/// <param name="nItem">Item's index to calculate its drawning rectangle.</param>
		/// <returns>Drawning <see cref="System.Drawing.Rectangle"/>.</returns>
		public Rectangle GetItemRectangle (Rectangle rc, System.Collections.IList items, int nItem)
		{
			Margins margins = Margins;
			// The top is taken from the margin alone, not rc.Top, and ignores the items list and
			// scrolling. Example: top margin 2 and height 13 put item 3 at y = 41.
			return new Rectangle (
				rc.Left + margins.Left,
				margins.Top + nItem * ItemHeight,
				rc.Width - margins.Left - margins.Right,
				ItemHeight);
		}

		/// <summary>
		/// Retrieves or sets <see cref="System.Windows.Forms.ListBox"/> margins.
		/// </summary>
		public override Margins Margins
		{
			get
			{
				return base.Margins;
			}
			set
			{
				// The background renderer gets the same margins so its border lines up with the
				// clip region set in Draw.
				base.Margins = value;
				m_irBgd.Margins = value;
			}
		}

		/// <summary>
		/// Retrieves or sets item's height.
		/// </summary>
		public int ItemHeight
		{
			get
			{
				return m_nItemHeight;
			}
			set
			{
				m_nItemHeight = value;
			}
		}

		/// <summary>
		/// Retrieves or sets whether to highlight item under cursor.
		/// </summary>
		public bool HighlightHover
		{
			get
			{
				return m_bHighlightHover;
			}
			set
			{
				m_bHighlightHover = value;
			}
		}

		#endregion
			
		#region IRendererUser Members

		/// <summary>
		/// Retrieves a <see cref="ImageRenderer"/> object to customize
		/// <see cref="System.Windows.Forms.ListBox"/>'s background.
		/// </summary>
		public ImageRenderer Background
		{
			get
			{
				return m_irBgd;
			}
		}
		
		/// <summary>
		/// Retrieves a <see cref="ImageRenderer"/> object to customize
		/// <see cref="System.Windows.Forms.ListBox"/> items' background.
		/// </summary>
		public ImageRenderer ItemBackground
		{
			get
			{
				return m_irItemBgd;
			}
		}

		/// <summary>
		/// Retrieves a <see cref="TextRenderer"/> object to customize
		/// <see cref="System.Windows.Forms.ListBox"/> items' text.
		/// </summary>
		public TextRenderer TextRenderer
		{
			get
			{
				return m_trItem;
			}
		}
		#endregion
	}
}
