using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Printing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	[DefaultEvent("SelectedIndexChanged")]
	public class GalrozaCycleButton : GalrozaMenuButton
	{
        // Indicates that the text of the selected item will show in the button renderer text area
		private bool m_bShowItemText = false;        
        // Indicates that the icon of the selected item will show in the buttom renderer area
        private bool m_bShowItemImage = false;
		// Indicates if the button image renderer will have a cycle button or not
		private bool m_IsCycle = true;

		private ImageRenderer m_irIcon = new ImageRenderer();
		

		public GalrozaCycleButton()
		{			
		}


		#region properties
				
		// Gets or sets if the icon of the selectedItem will show into the button renderer area
		[DefaultValue(false)]
		public bool ShowItemImage
		{
			get
			{
				return m_bShowItemImage;
			}
			set
			{
				m_bShowItemImage = value;				
			}
		}

		// Gets or sets if the text of the selectedItem will show into the button renderer area
		[DefaultValue(false)]
		public bool ShowItemText
		{
			get
			{
				return m_bShowItemText;
			}
			set
			{
				m_bShowItemText = value;				
			}
		}

		// Gets or sets if the button reneder will show a cycle area to cycle through the items
		[DefaultValue(true)]
		public bool IsCycle
		{
			get
			{
				return m_IsCycle;
			}

			set
			{
				m_IsCycle = value;
			}
		}

		public override Type RendererType
		{
			get { return typeof(ICycleButtonRenderer); }
		}

        public override AutoSizeHelper AutoSizeHelper
        {
            get
            {
				return new AutoSizeHelper(Renderer.OriginalSize, false, true);
            }
        }

		#endregion


		// Handle the Click Event
		protected override void HandleClickEvent()
		{
			if(Renderer == null)
			{
				InitializeDefaultRenderer();
			}

			Point pMouse = PointToClient(Cursor.Position);
			// A click inside the cycle area steps through the items; a click anywhere else opens
			// the menu.
			if(m_IsCycle)
			{
				if(((ICycleButtonRenderer)Renderer).GetCycleRectangle(ClientRectangle).Contains(pMouse))
				{
					Cycle();
					return;
				}
			}
			ShowMenu();
		}

		protected virtual void Cycle()
		{
			if(DataManager == null)
			{
				return;
			}

			int nCount = DataManager.Count;
		    // Holding Shift steps backwards.
		    int dir = 1;
		    if (ModifierKeys == Keys.Shift) {
			dir = -1;
		    }
		    // Adding nCount keeps the sum positive before the modulo, so with 3 items, index 0 and
		    // Shift gives (0+3-1)%3 = 2; with index -1 and no Shift it gives (-1+3+1)%3 = 0.
		    SelectedIndex = nCount == 0 ? 0 : (SelectedIndex + nCount + dir) % nCount;
		}


		// Callback when we needs a repaint in the client area.		
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if(!Redraw)
			{
				return;
			}
			if(Renderer == null)
			{
				InitializeDefaultRenderer();				
			}

			string text = Text;
			// An index of -1 means no item is selected, so the control's own text is kept.
			if(ShowItemText && SelectedIndex >= 0)
			{
				text = GetItemText(SelectedIndex);
			}

			Image currImage = Image;			
			if(ShowItemImage && SelectedIndex >= 0)
			{
				currImage = GetItemImage(SelectedIndex);
			}

			ControlState state = State;

            m_irIcon.SetImage(state, currImage);
			Renderer.Draw(e, ClientRectangle, state, Opacity, text, m_irIcon);
		}


		protected override IButtonRenderer OnCreateDefaultRenderer()
		{
			CycleButtonRenderer crRenderer = new CycleButtonRenderer();
			crRenderer.Image = ControlsHelper.LoadBitmap("CycleButtonNormal.png");
			crRenderer.ImageMouseOver = ControlsHelper.LoadBitmap("CycleButtonMouseOver.png");
			crRenderer.ImageDown = ControlsHelper.LoadBitmap("CycleButtonDown.png");
			crRenderer.ImageDisabled = ControlsHelper.LoadBitmap("CycleButtonDisabled.png");
			crRenderer.ImageChecked = ControlsHelper.LoadBitmap("CycleButtonChecked.png");
			crRenderer.ImageCheckedMouseOver = ControlsHelper.LoadBitmap("CycleButtonCheckedOver.png");
			
			crRenderer.Text.Color = Color.Black;
			// The margins leave space at the right for the cycle area and line up with the cycle
			// rectangle used by the hit test.
			crRenderer.Margins = new Margins(14,48,8,8);
			crRenderer.CycleMargins = new Margins(0,22,0,0);
			crRenderer.TextMargins = new Margins(7,22,0,0);
			AreaRenderer Focus = crRenderer.Focus;
			Focus.Style = AreaRendererStyle.Rectangle;
			Focus.Color = Color.Empty;
			Focus.ShapeBorder.Color = Color.Black;
			Focus.ShapeBorder.DashStyle = DashStyle.Dot;
			Focus.Margins = new Margins(7, 26,3,5);

			return crRenderer;
		}
	}
}
