using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using WELTETIX.Misc.Windows;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Panel that draws a GalrozaMainMenu as a bar, tracks hover and opens each item's popup
	/// itself.
	/// </summary>
	public class GalrozaMainMenuPanel : Panel
	{
		#region Construction

		public GalrozaMainMenuPanel() : base()
		{
			this.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Top;
			this.Height = SystemInformation.MenuHeight;

			// Set the style of the Panel
			this.SetStyle(	ControlStyles.UserPaint | ControlStyles.ResizeRedraw | 
							ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);

			SetStyle(	ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(	ControlStyles.Opaque, false);
		}

		#endregion
	
		#region Constants

		private const int c_MenuItemGap = 12;

		#endregion
			

		#region Members

		private GalrozaMainMenu m_Menu;
		private Rectangle m_HoverRect = Rectangle.Empty;
		private Point m_MousePos = Point.Empty;
		#endregion

		#region Properties
		/// <summary>
		/// Throws if any item at any depth is not a GalrozaMenuItem, because the panel's loops cast
		/// every item to that type.
		/// </summary>
		public GalrozaMainMenu Menu
		{
			get { return m_Menu; }
			set
			{
				m_Menu = value;
				if(m_Menu!=null)
					__CheckMenu(m_Menu.MenuItems);
			}
		}

		/// <summary>
		/// Width is the sum of item widths and height is the smallest item height. With no items
		/// this returns Int32.MaxValue as the height.
		/// </summary>
		public Size MinSize
		{
			get
			{
				if(Menu==null)
					return Size.Empty;

				int w = 0, h = Int32.MaxValue;
                Size size;

				foreach(GalrozaMenuItem item in Menu.MenuItems)
				{
					size = __GetMenuItemSize(item);

					w += size.Width;

				    if(h>size.Height)
						h = size.Height;
				}

				return new Size(w, h);				
			}
		}
		#endregion

		#region Events
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if(Menu==null)
				return;

			// Draw background
			if(Menu.VisualStyle.BackColorAlt != Color.Transparent)
			{
				e.Graphics.FillRectangle(new SolidBrush(Menu.VisualStyle.BackColorAlt), 0, 0, this.Width, this.Height);
			}

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.HotkeyPrefix = HotkeyPrefix.Show;

            int x = 0;
            Size size;
            
			foreach(GalrozaMenuItem item in Menu.MenuItems)
			{
				size = __GetMenuItemSize(item);

				Rectangle rect = new Rectangle(x, 0, size.Width, size.Height);
				
				if(item.OwnerDraw)
				{
					// Item is owner-drawn, so send the appropriate draw message to the item

					DrawItemState state = DrawItemState.Default;
					// Hover is matched by rectangle equality, so hover rectangles must come from
					// __GetMenuItemSize layout.
					if(rect.Equals(this.HoverRect))
						state = DrawItemState.HotLight;

					DrawItemEventArgs args = new DrawItemEventArgs(e.Graphics, this.Font, rect, item.Index, state);
					item.FireDrawItem(args);
				}
				else
				{
					// Item is not owner-drawn, let's draw it
					e.Graphics.DrawString(item.Text, this.Font, new SolidBrush(Menu.VisualStyle.ForeColor), rect, stringFormat);
				}
				
				x += size.Width;
			}
		}

		protected override void WndProc(ref Message m)
		{
			const int WM_MENUCHAR = 0x0120;
			switch(m.Msg)
			{
				case WM_MENUCHAR:
				{
					// If a menu is owner-drawn, Windows doesn't contain the mnemonic lookup,
					// so Alt+<n> and subsequent <n> does not work. Handle this situation here.
					if(Menu!=null && Menu.OwnerDraw)
					{
						// For an owner-drawn menu, WM_MENUCHAR is answered by matching the typed
						// character against the submenu mnemonics.
						char charCode = (char)(int)m.WParam;

						foreach(MenuItem item in Menu.MenuItems)
							if(item.Handle==m.LParam)
							{
								foreach(MenuItem mitem in item.MenuItems)
									if(char.ToLower(mitem.Mnemonic)==char.ToLower(charCode))
									{
										// The low word is the item index, and MNC_EXECUTE makes
										// Windows choose the item and close the menu.
										m.Result = (IntPtr)(item.MenuItems.IndexOf(mitem) | (int)MenuCharResultFlags.MNC_EXECUTE);
										this.HoverRect = Rectangle.Empty;
										return;
									}
							}
					}
					break;
				}
			}
			base.WndProc(ref m);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		
			if(Menu==null)
				return;
			
			Rectangle rect;
			GalrozaMenuItem item = __GetMenuItem(new Point(e.X, e.Y), out rect);
			if(item!=null)
			{
				item.FirePopup(EventArgs.Empty);

				// Add the message filter that lets us follow the mouse while the popup is tracked
				MouseMessageHook.Advise(this, new int[] { (int)WM.WM_MOUSEMOVE });

				rect = this.RectangleToScreen(rect);

				// Blocks, until tracking is finished
				User32.TrackPopupMenu(item.Handle, (uint)TrackPopupMenuFlags.TPM_LEFTALIGN, rect.Left, rect.Bottom, 0, this.Handle, IntPtr.Zero);

				// Remove the message filter
				MouseMessageHook.Unadvise(this);
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Performance: The mouse pos may be exact the same as last time, because
			// the message hook will send it twice for the client and the window.

			Point pt = new Point(e.X, e.Y);
			if(m_MousePos==pt)
				return;

			m_MousePos = pt;

			if(Menu==null)
				return;

			Rectangle rect;
			GalrozaMenuItem item = __GetMenuItem(pt, out rect);

			// While a popup is tracked, moving onto another item cancels the popup, then a posted
			// click opens the new one.
			if(MouseMessageHook.IsAdvised(this))
			{
				// A popup is open: cancel it and post a click to ourselves,
				// so that the popup of the item under the mouse opens.

				if(item!=null)
				{
					// Enforce drawing so that previous selected item is deselected
					if(!this.HoverRect.Equals(rect))
					{
						this.HoverRect = rect;
						Messages.PostMessage(this.Handle, (uint)WM.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);

						// Packs client coordinates into lParam as low word x and high word y.
						int nMouseParam = e.X | (e.Y<<16);
						Messages.PostMessage(this.Handle, (uint)WM.WM_LBUTTONDOWN, IntPtr.Zero, (IntPtr)nMouseParam);
					}
				}
			}
			else
			{
				if(!this.HoverRect.Equals(rect))
				{
					m_HoverRect = rect;
					Invalidate();
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);

			// While a popup is open the hovered item stays highlighted.
			if(!MouseMessageHook.IsAdvised(this))
				this.HoverRect = Rectangle.Empty;
		}
		
		#endregion
		
		/// <summary>
		/// Alt plus a top-level mnemonic simulates a click on that item's left edge to open its
		/// popup.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			if((ModifierKeys & Keys.Alt)!=0 && Menu!=null)
			{
				int x = 0;
				Size size;

				foreach(GalrozaMenuItem item in Menu.MenuItems)
				{
					size = __GetMenuItemSize(item);

					if(char.ToLower(item.Mnemonic)==char.ToLower(charCode))
					{
						Rectangle rect = new Rectangle(x, 0, size.Width, size.Height);

						this.HoverRect = rect;
						Messages.PostMessage(this.Handle, (uint)WM.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);

						int nMouseParam = rect.Left | (rect.Top<<16);
						Messages.PostMessage(this.Handle, (uint)WM.WM_LBUTTONDOWN, IntPtr.Zero, (IntPtr)nMouseParam);

						return true;
					}

					x += size.Width;
				}
			}

			return base.ProcessMnemonic (charCode);
		}

		private Rectangle HoverRect
		{
			get { return m_HoverRect; }
			set
			{
				m_HoverRect = value;
				Invalidate();
			}
		}

		private void __CheckMenu(Menu.MenuItemCollection items)
		{
			if(items==null)
				return;

			foreach(MenuItem item in items)
			{
				if(!(item is GalrozaMenuItem))
					throw new Exception("Menu may only contain GalrozaMenuItem objects!");

				__CheckMenu(item.MenuItems);
			}
		}

		private GalrozaMenuItem __GetMenuItem(Point pt)
		{
			Rectangle rc;
			return __GetMenuItem(pt, out rc);
		}
		
		private GalrozaMenuItem __GetMenuItem(Point pt, out Rectangle rect)
		{
			if(Menu!=null)
			{
				int nOffset = 0;
                Size size;

				foreach(GalrozaMenuItem mi in Menu.MenuItems)
				{
					size = __GetMenuItemSize(mi);

					rect = new Rectangle(nOffset, 0, size.Width, size.Height);
				
					if(rect.Contains(pt))
						return mi;

					nOffset += size.Width;
				}
			}

			rect = Rectangle.Empty;
			return null;
		}

		/// <summary>
		/// Creates a Graphics on every call, and hit testing, painting and mnemonics each call this
		/// once per item. Owner-drawn sizes come from the helper's measure handler.
		/// </summary>
		private Size __GetMenuItemSize(GalrozaMenuItem item)
		{
			Size size = Size.Empty;

			using(Graphics graphics = this.CreateGraphics())
			{
				if(item.OwnerDraw)
				{
					MeasureItemEventArgs args = new MeasureItemEventArgs(graphics, item.Index);
					item.FireMeasureItem(args);

					size = new Size(args.ItemWidth + c_MenuItemGap, args.ItemHeight);
				}
				else
				{
					SizeF itemSize = graphics.MeasureString(item.Text, this.Font);
					
					size = new Size( (int)itemSize.Width + c_MenuItemGap, (int)itemSize.Height );
				}

			}
			
			return size;
		}
	}
}
