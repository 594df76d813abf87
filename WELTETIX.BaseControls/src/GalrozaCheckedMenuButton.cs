/*
 * A button that drops down a menu of checkable text entries, one per element of Items. Each click
 * builds a new owner-drawn context menu from Items, shows it under the button and sets Checked
 * only while the menu is open. Choosing a menu entry flips the IsChecked flag on the matching
 * Items entry, which is found by the menu entry's index, and then raises CheckedStateChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A plain data holder; IsChecked is the state that the menu shows and that a menu click
	/// toggles.
	/// </summary>
	public class GalrozaCheckedMenuButtonItem 
	{
		public string Text;
		public bool IsChecked;
		public object Tag;

		public GalrozaCheckedMenuButtonItem(string text, bool isChecked, object tag)
		{
			this.Text = text;
			this.IsChecked = isChecked;
			this.Tag = tag;
		}
	}

	/// <summary>
	/// Makes CheckedStateChanged the event that the designer wires on double-click.
	/// </summary>
	[System.ComponentModel.DefaultEvent("CheckedStateChanged")] 
	public class GalrozaCheckedMenuButton : GalrozaCheckable
	{
		public event EventHandler CheckedStateChanged;

		public GalrozaCheckedMenuButton()
		{
		}

		/// <summary>
		/// Backing field for Checked; ShowMenu sets it to true and then back to false.
		/// </summary>
		private bool m_bChecked;
		/// <summary>
		/// Created on first access. Entries must be GalrozaCheckedMenuButtonItem, because ShowMenu
		/// and OnMenuItemClick cast to that type.
		/// </summary>
		private System.Collections.ArrayList m_Items;

    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
		System.ComponentModel.Browsable(false)]
		public System.Collections.ArrayList Items
		{
			get
			{
				if (this.m_Items == null)
					this.m_Items = new System.Collections.ArrayList();

				return this.m_Items;
			}
		}

		[System.ComponentModel.Browsable(false), 
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public override bool Checked
		{
			get{return this.m_bChecked;}
			set{this.m_bChecked = value;}
		}
		
		public override Type RendererType
		{
			get{return typeof(WELTETIX.BaseControls.Themes.ICheckedMenuButtonRenderer);}
		}

		#region Events
		protected virtual void OnCheckedStateChanged(EventArgs e)
		{
			if (this.CheckedStateChanged != null) 
				this.CheckedStateChanged(this,e);
		}
		#endregion

		protected override void HandleClickEvent()
		{
			// Creates the renderer before the first menu is shown, if the button was clicked
			// before one was set.
			if (this.Renderer == null)
					this.InitializeDefaultRenderer();		
			
			this.ShowMenu();
		}

		protected virtual void ShowMenu()
		{
			// Checked is true across the call to menu.Show and is reset once Show returns.
			Checked = true;
			GalrozaContextMenu menu = new GalrozaContextMenu();
			System.Collections.IList items = this.Items;
			// Menu entries are added in the same order as Items, so a menu entry's Index equals
			// the Items index that OnMenuItemClick reads.
			for (int i = 0, n = items.Count; i < n; i ++)
			{
				GalrozaCheckedMenuButtonItem it = (GalrozaCheckedMenuButtonItem)items[i];
				GalrozaMenuItem mitem = new GalrozaMenuItem(it.Text);
				mitem.Checked = it.IsChecked;
				mitem.Click += new EventHandler(this.OnMenuItemClick);
				menu.MenuItems.Add(mitem);

			}
			menu.OwnerDraw =true;
			// The point (0, Height) is in button coordinates, so the menu opens at the button's
			// lower-left corner.
			menu.Show(this, new System.Drawing.Point(0,this.Height));
			Checked = false;
		}

		/// <summary>
		/// The open menu is not updated. The new state appears the next time ShowMenu rebuilds the
		/// menu, and the event does not say which entry changed.
		/// </summary>
		private void OnMenuItemClick(object sender, EventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			GalrozaCheckedMenuButtonItem item = (GalrozaCheckedMenuButtonItem)this.Items[menuItem.Index];
			item.IsChecked = !item.IsChecked;
			this.OnCheckedStateChanged(EventArgs.Empty);
		}

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs kevent)
		{
			// do not activate
		}

		/// <summary>
		/// Builds the default look from bitmaps loaded by file name, with one image per state,
		/// including two checked states. It adds a dotted black rectangle as the focus marker,
		/// which has its own margins inside the button.
		/// </summary>
		protected override WELTETIX.BaseControls.Themes.IButtonRenderer OnCreateDefaultRenderer()
		{
			WELTETIX.BaseControls.Themes.CheckedMenuButtonRenderer renderer = new WELTETIX.BaseControls.Themes.CheckedMenuButtonRenderer();
			renderer.Image        = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonNormal.png");
			renderer.ImageMouseOver  = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonMouseOver.png");
			renderer.ImageDown       = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonDown.png");
			renderer.ImageDisabled = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonDisabled.png");
			renderer.ImageChecked       = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonChecked.png");
			renderer.ImageCheckedMouseOver   = WELTETIX.BaseControls.ControlsHelper.LoadBitmap("CheckedMenuButtonCheckedOver.png");

			renderer.Text.Color = Color.Black;
			renderer.Margins    = new System.Drawing.Printing.Margins(14, 48, 8,8);

			WELTETIX.BaseControls.Themes.AreaRenderer focusRenderer = renderer.Focus;
			focusRenderer.Style = WELTETIX.BaseControls.Themes.AreaRendererStyle.Rectangle;
			focusRenderer.Color = Color.Empty;
			focusRenderer.ShapeBorder.Color = Color.Black;
			focusRenderer.ShapeBorder.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			focusRenderer.Margins = new System.Drawing.Printing.Margins(7, 26,3,5);
		
			return renderer;
		}

	}
}
