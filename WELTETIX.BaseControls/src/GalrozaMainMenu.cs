/*
 * Main-menu counterpart of the context menu wrapper: every style and theme property forwards to a
 * private GalrozaMenuHelper, which both constructors bind to this menu. It has no popup hook, so
 * owner drawing reaches only the items present when OwnerDraw is set, and the setter refuses to
 * run on an empty menu.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Resources;

using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Windows;

namespace WELTETIX.BaseControls
{
	public class GalrozaMainMenu : MainMenu
	{
		#region Construction

		public GalrozaMainMenu()
		{
			m_Helper.Menu = this;
		}

		public GalrozaMainMenu(MenuItem[] items) : base(items)
		{
			m_Helper.Menu = this;
		}

		#endregion


		#region Members

		private GalrozaMenuHelper m_Helper = new GalrozaMenuHelper();

		#endregion


		#region Properties

		public string ThemeItemID
		{
			get { return m_Helper.ThemeItemID; }
			set { m_Helper.ThemeItemID = value; }
		}

		public VisualStyle VisualStyle
		{
			get { return m_Helper.VisualStyle; }
			set { m_Helper.VisualStyle = value; }
		}

		public HotkeyPrefix HotkeyPrefix
		{
			get { return m_Helper.HotkeyPrefix; }
			set { m_Helper.HotkeyPrefix = value; }
		}

		public double Opacity
		{
			get { return m_Helper.Opacity; }
			set { m_Helper.Opacity = value; }
		}

		public bool OwnerDraw
		{
			get { return m_Helper.OwnerDraw; }
			set
			{
				// Items added after this call stay unhooked; with a Count of 0 the setter throws
				// instead of recording the flag.
				if(this.MenuItems.Count==0)
					throw new Exception("OwnerDraw has to be set after all menu items have been added.");

				m_Helper.OwnerDraw = value;
			}
		}
		#endregion
		
		#region Methods

		public bool CallProcessCmdKey(ref Message msg, Keys keyData)
		{
			return(ProcessCmdKey(ref msg, keyData));
		}

		#endregion
	}
}
