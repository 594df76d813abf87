/*
 * Holds the look of one Menu and draws its items while owner drawing is on. The constructor seeds
 * a VisualStyle from system colors, then lets the global Theme replace it and the checkmark image,
 * and does so again on each matching theme change through a weakly held forwarder. Setting
 * OwnerDraw walks the whole item tree to hook or unhook the measure and draw handlers.
 * OnMenuMeasureItem and OnMenuDrawItem use the same border, image-square and gap sizes, so the
 * drawn layout fits the measured one.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using WELTETIX.Misc.Windows;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	internal class GalrozaMenuHelper
	{
		#region Construction/Destruction

		public GalrozaMenuHelper()
		{
			m_VisualStyle = new VisualStyle();
			m_VisualStyle.BackColor = SystemColors.Menu;
			m_VisualStyle.BackColorHotTrack = SystemColors.Highlight;
			m_VisualStyle.BackColorSelected = SystemColors.Highlight;
			m_VisualStyle.ForeColor = SystemColors.MenuText;
			m_VisualStyle.ForeColorDisabled = SystemColors.GrayText;
			m_VisualStyle.ForeColorHotTrack = SystemColors.MenuText;
			m_VisualStyle.ForeColorSelected = SystemColors.MenuText;
			m_VisualStyle.GridLineColor = SystemColors.GrayText;
			m_VisualStyle.CellFont = SystemInformation.MenuFont;

			// The event keeps only the forwarder, and the forwarder holds this helper through a
			// weak reference, so the global theme does not keep the helper alive.
			m_ThemeHandler = new ThemeChangedHandler(new WeakThemeHandler(this).OnThemeChanged);
			Theme.GlobalInstance.ThemeChanged += m_ThemeHandler;
			// Runs after the defaults, so a themed style found under ThemeItemID overrides the
			// system colors; without a theme entry the system colors stay.
			ResetRenderer();
		}

		/// <summary>
		/// Runs once the helper is collectable; the global theme's ThemeChanged delegate only
		/// holds a weak forwarder, which this unsubscribe removes.
		/// </summary>
		~GalrozaMenuHelper()
		{
			Theme.GlobalInstance.ThemeChanged -= m_ThemeHandler;
		}

		private sealed class WeakThemeHandler
		{
			private readonly WeakReference m_Target;

			public WeakThemeHandler(GalrozaMenuHelper target)
			{
				m_Target = new WeakReference(target);
			}

			public void OnThemeChanged(object sender, ThemeChangedEventArgs e)
			{
				// Target is null once the helper has been collected but before its finalizer has
				// unsubscribed; the notification is then dropped.
				GalrozaMenuHelper target = m_Target.Target as GalrozaMenuHelper;
				if(target!=null)
					target.OnThemeChanged(sender, e);
			}
		}

		#endregion


		#region Constants

		/// <summary>
		/// Pixels between the image square and the text, and the inset on each side of an item;
		/// measuring and drawing both use these two.
		/// </summary>
		private const int c_ImageTextGap = 2;
		private const int c_BorderWidth = 2;

		#endregion
		

		#region Members

		private Menu m_Menu;
		private bool m_OwnerDraw;
		private VisualStyle m_VisualStyle;
		private Image m_CheckMark;
		private HotkeyPrefix m_HotkeyPrefix = HotkeyPrefix.Show;
		private double m_Opacity = 1.0;
		/// <summary>
		/// Key under which ResetRenderer looks up the VisualStyle in the global theme.
		/// </summary>
		private string m_ThemeItemID = "Menu";
		private ThemeChangedHandler m_ThemeHandler;

		#endregion


		#region Properties

		public string ThemeItemID
		{
			get { return m_ThemeItemID; }
			set
			{
				m_ThemeItemID = value;
				ResetRenderer();
			}
		}

		#endregion

		private Type RendererType
		{
			get { return(typeof(VisualStyle)); }
		}

		private void ResetRenderer()
		{
			// A null ID skips both lookups and keeps the current style and checkmark; a lookup
			// that returns null also keeps the old value.
			if(ThemeItemID!=null)
			{
				object theme = Theme.GlobalInstance.GetObject(RendererType, ThemeItemID);
				if(theme!=null)
					VisualStyle = (VisualStyle)theme;

			    theme = Theme.GlobalInstance.GetObject(typeof(Image), "MenuCheckMark");
				if(theme!=null)
					m_CheckMark = (Image)theme;
			}
		}

		// Event handler

		private void OnThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			// A null Type means every kind of theme object changed; otherwise only a VisualStyle
			// change triggers a reload.
			if ((e.Type != null) && (e.Type != RendererType))
				return;

			ResetRenderer();
		}


		#region Properties

		public VisualStyle VisualStyle
		{
			get { return m_VisualStyle; }

			set
			{
				m_VisualStyle = value;
			}
		}

		public Menu Menu
		{
			get { return m_Menu; }
			set { m_Menu = value; }
		}

		public HotkeyPrefix HotkeyPrefix
		{
			get { return m_HotkeyPrefix; }
			set { m_HotkeyPrefix = value; }
		}

		public double Opacity
		{
			get { return m_Opacity; }
			set { m_Opacity = value; }
		}

		public bool OwnerDraw
		{
			get { return m_OwnerDraw; }
			set
			{
				// Applies at once to the items present now, so Menu must already be set.
				m_OwnerDraw = value;
				ApplyOwnerDrawn();
			}
		}
		#endregion


		#region Methods

		public void ApplyOwnerDrawn()
		{
			if(m_OwnerDraw)
				__MakeOwnerDrawn(Menu.MenuItems);
			else
				__ResetOwnerDrawn(Menu.MenuItems);
		}

		private void __MakeOwnerDrawn(Menu.MenuItemCollection items)
		{
			foreach(MenuItem item in items)
			{
				// Hook up the drawing and measuring event
				item.OwnerDraw = true;
				item.DrawItem += new DrawItemEventHandler(this.OnMenuDrawItem);
				item.MeasureItem += new MeasureItemEventHandler(this.OnMenuMeasureItem);

				// Recurses into submenus so that items at every depth are measured and drawn here.
				if(item.IsParent)
					__MakeOwnerDrawn(item.MenuItems);
			}
		}

		private void __ResetOwnerDrawn(Menu.MenuItemCollection items)
		{
			foreach(MenuItem item in items)
			{
				// Unhook the drawing and measuring event
				item.OwnerDraw = false;
				// Removing a handler that is not attached has no effect, so resetting a menu that
				// was never owner-drawn is harmless.
				item.DrawItem -= new DrawItemEventHandler(this.OnMenuDrawItem);
				item.MeasureItem -= new MeasureItemEventHandler(this.OnMenuMeasureItem);

				if(item.IsParent)
					__ResetOwnerDrawn(item.MenuItems);
			}
		}

		private void OnMenuDrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem item = sender as MenuItem;

			// A main-menu item is a top-level item of a MainMenu; it is drawn as a bar entry with
			// centered text and no image column.
			bool bMainMenuItem = (Menu is MainMenu) && (item.Parent == Menu);
			bool bLastMainItem = bMainMenuItem && (item.Index == Menu.MenuItems.Count-1);

			bool bChecked = ((e.State & DrawItemState.Checked) != 0);
			bool bDisabled = ((e.State & DrawItemState.Disabled) != 0);
			bool bHotLight = ((e.State & DrawItemState.HotLight) != 0);
			bool bSelected = ((e.State & DrawItemState.Selected) != 0);

            IntPtr hdc, hwnd;
			int nExtAttr;

			// Below full opacity, the window that owns this device context becomes a layered
			// window with that alpha; for example, Opacity 0.8 gives alpha (byte)204. Main-bar
			// items skip this step.
			if(this.Opacity<1.0)
			{
				hdc = e.Graphics.GetHdc();
				hwnd = User32.WindowFromDC(hdc);

				if(!bMainMenuItem && User32.IsWindow(hwnd)!=0)
				{
					// Get extended window attributes
					nExtAttr = WindowLong.GetWindowLong(hwnd, (int)GetWindowLongIndices.GWL_EXSTYLE);
					WindowLong.SetWindowLong(hwnd, (int)GetWindowLongIndices.GWL_EXSTYLE, nExtAttr | (int)ExtendedWindowStyles.WS_EX_LAYERED);
					User32.SetLayeredWindowAttributes(hwnd, 0, (byte)(this.Opacity*255), (uint)LayeredWindowAttributes.LWA_ALPHA);
				}

				// The HDC must be released before the Graphics is used for the drawing below.
				e.Graphics.ReleaseHdc(hdc);
			}

			// Draw background

			Rectangle rc = e.Bounds;
			Color color = bMainMenuItem ? m_VisualStyle.BackColorAlt : VisualStyle.BackColor;

			// A disabled item keeps its base color; hot tracking wins over selection.
			if(!bDisabled)
			{
				if(bHotLight)
					color = m_VisualStyle.BackColorHotTrack;
				else if(bSelected)
					color = m_VisualStyle.BackColorSelected;
			}
			
			if(color!= Color.Transparent)
				e.Graphics.FillRectangle(new SolidBrush(color), rc);
			
			// For the last bar item, the strip from its right edge to the form's client width plus
			// 2*c_BorderWidth is filled with BackColor; a 500 px client with the item's right edge
			// at 300 gives a 204 px strip.
			if(bLastMainItem)
			{
				// Need to also fill the rest of the panel.
				Form form = Menu.GetMainMenu().GetForm();
				if(form!=null)
				{
					Rectangle rcItem = e.Bounds;
					Rectangle rect = new Rectangle(rcItem.Right, e.Bounds.Top,
													form.ClientSize.Width-e.Bounds.Right + 2*c_BorderWidth, e.Bounds.Height);

					e.Graphics.FillRectangle(new SolidBrush(m_VisualStyle.BackColor), rect);
				}
			}

			// An item whose text is "-" is a separator: a line through its vertical middle, with
			// no image or text.
			if(item.Text=="-")
			{
				// Draw the separator
				int nSep = e.Bounds.Top + e.Bounds.Height/2;
				e.Graphics.DrawLine(new Pen(m_VisualStyle.GridLineColor), e.Bounds.Left, nSep, e.Bounds.Right, nSep);
				return;
			}

			// Insets 2 px on each side: bounds of 100x20 at the origin become 96x16 at (2,2).
			rc.Inflate(-c_BorderWidth, -c_BorderWidth);

			if(!bMainMenuItem)
			{
				// Draw the image/checkmark
				Image img = bChecked ? m_CheckMark : __GetImage(item);
				if(img!=null)
				{
					Rectangle rcImage = new Rectangle(rc.Left, rc.Top, rc.Height, rc.Height);
					Size size = img.Size;
					// The image gets a square as tall as the inset row. Larger images are scaled
					// down keeping their aspect and then centered: a 32x16 image in a 16 px square
					// gets sf 2 and is drawn 16x8, 4 px from the top.
					if(size.Width>rcImage.Width || size.Height>rcImage.Height)
					{
						double sf = Math.Max((double)size.Width/rcImage.Width, (double)size.Height/rcImage.Height);
						size.Width = (int)(size.Width/sf);
						size.Height = (int)(size.Height/sf);
					}
		            
					e.Graphics.DrawImage(img, rcImage.Left+(rcImage.Width-size.Width)/2, rcImage.Top+(rcImage.Height-size.Height)/2, size.Width, size.Height);
				}
			}

			// Draw the text and insert the mnemonic
			color = m_VisualStyle.ForeColor;

			if(bDisabled)
				color = m_VisualStyle.ForeColorDisabled;
			else if(bHotLight)
				color = m_VisualStyle.ForeColorHotTrack;
			else if(bSelected)
				color = m_VisualStyle.ForeColorSelected;

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = bMainMenuItem ? StringAlignment.Center : StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.HotkeyPrefix = m_HotkeyPrefix;

			Rectangle rcText = rc;
			if(!bMainMenuItem)
			{
				// Pull the rectangle in to allow for the image
				rcText.Offset(rc.Height + c_ImageTextGap, 0);
				// Text starts past the image square plus the gap and gives up the same amount at
				// the right; in a 96x16 rect it starts at +18 and runs for 60 px.
				rcText.Width -= 2*(rc.Height+c_ImageTextGap);
			}
			e.Graphics.DrawString(item.Text, VisualStyle.CellFont, new SolidBrush(color), rcText, stringFormat);

			// Draw shortcut
			if(item.ShowShortcut && item.Shortcut!=0)
			{
				// The shortcut shares the text rectangle but is right-aligned, with no hotkey
				// prefix processing.
				stringFormat.Alignment = StringAlignment.Far;
				stringFormat.HotkeyPrefix = HotkeyPrefix.None;
				e.Graphics.DrawString(__TranslateShortcut(item.Shortcut), VisualStyle.CellFont, new SolidBrush(color), rcText, stringFormat);
			}
		}

		private void OnMenuMeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem item = sender as MenuItem;

			bool bMainMenuItem = (Menu is MainMenu) && (item.Parent == Menu);

			if(item.Text=="-")
			{
				// Separators measure 0 wide, so only their 5 px height counts.
				e.ItemWidth = 0;
				e.ItemHeight = 5;		// Separator has this height
				return;
			}
		
			// Insert text and translate mnemonic
			string itemText = item.Text;
			// An empty text is measured as "X", so the item gets a text-height row instead of
			// zero.
			if(itemText==string.Empty) itemText = "X";	// Let's avoid empty menu items

			if(item.ShowShortcut && item.Shortcut!=0)
			{
				// The shortcut text is appended to the label so that its width is included, with
				// no extra gap between the two.
				itemText += __TranslateShortcut(item.Shortcut);
			}

			StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
			stringFormat.HotkeyPrefix = HotkeyPrefix.Show;

			SizeF textSize = e.Graphics.MeasureString(itemText, m_VisualStyle.CellFont, PointF.Empty, stringFormat);

			// Text measuring 60x15 gives 64x19; a popup item then adds 2*(15+2)=34 for a width of
			// 98, which matches the image column and right reserve that OnMenuDrawItem subtracts.
			e.ItemWidth = (int)textSize.Width + 2*c_BorderWidth;
			e.ItemHeight = (int)textSize.Height + 2*c_BorderWidth;

			if(!bMainMenuItem)
			{
				// Add a square for the image
				e.ItemWidth += 2 * ((int)textSize.Height + c_ImageTextGap);
			}
		}

		private Image __GetImage(MenuItem item)
		{
			// __GetImage yields an image only for a GalrozaMenuItem; other MenuItem types draw no
			// image.
			GalrozaMenuItem full = item as GalrozaMenuItem;
			if(full==null)
				return null;

			return(full.Image);
		}

		private string __TranslateShortcut(Shortcut shortcut)
		{
			// Shortcut names join their keys without separators, so CtrlShiftS becomes
			// Ctrl+Shift+S; names without modifiers, such as F5, stay unchanged.
			string str = shortcut.ToString();
			str = str.Replace("Alt", "Alt+");
			str = str.Replace("Ctrl", "Ctrl+");
			str = str.Replace("Shift", "Shift+");

			return str;
		}
		#endregion
	}
}
