/*
 * Wraps a WinForms ContextMenu and keeps its style, theme key, hotkey display, opacity and
 * owner-draw switch in a private GalrozaMenuHelper, which also does the drawing. Each property
 * forwards to that helper. Each popup re-applies the owner-draw setting, so items added after
 * construction get hooked too.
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
	public class GalrozaContextMenu : ContextMenu
	{
		#region Construction

		public GalrozaContextMenu() :
			this(false)
		{
		}

		private GalrozaMenuHelper m_Helper = new GalrozaMenuHelper();

		/// <summary>
		/// The helper's Menu must be set before OwnerDraw, because setting OwnerDraw walks the
		/// menu's items at once. The default constructor arrives here with false.
		/// </summary>
		public GalrozaContextMenu(bool bOwnerDraw)
		{
			m_Helper.Menu = this;
			this.OwnerDraw = bOwnerDraw;
		}

		public GalrozaContextMenu(MenuItem[] items) : base(items)
		{
			m_Helper.Menu = this;
		}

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
			set { m_Helper.OwnerDraw = value; }
		}

		#endregion


		#region Methods

		public bool CallProcessCmdKey(ref Message msg, Keys keyData)
		{
			return(ProcessCmdKey(ref msg, keyData));
		}

		protected override void OnPopup(EventArgs e)
		{
			base.OnPopup(e);

			m_Helper.ApplyOwnerDrawn();
		}

		#endregion
	}
}
