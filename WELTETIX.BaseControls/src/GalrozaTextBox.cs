using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using WELTETIX.Misc.Windows;
using System.Drawing.Imaging;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// A class that additionally supports transparency.
	/// </summary>
    public class GalrozaTextBox : TextBox, IGalrozaControl
    {
		//
		// ControlsHelper
		//

		/// <summary>
		/// The ControlsHelper object to globally associate with the ControlID, paint options, style, etc. (CHG2,121-007 4/16/04)
		/// </summary>
        private ControlsHelper m_helper;

        /// <summary>
        /// The ControlsHelper object to globally associate with the ControlID, paint options, style, etc. 
        /// </summary>
        [DefaultValue(""), Category("Fabrikam")]
        public string ControlID
        {
            get
            {
                return m_helper.ControlID;
            }
            set
            {
                m_helper.ControlID = value;
            }
        }

        /// <summary>
        /// The opacity for the background of this control
        ///  opacity of 1 is full opaque
        ///  opacity of 0 is fully transparant
        /// </summary>
        [Description("The alpha value used to blend the control's background." 
            + "Valid values are 0 through 1. 0 means transparent, 1 means opaque."), DefaultValue(1.0), Category("Fabrikam")]
        public double Opacity
        {
            get
            {
                return m_helper.Opacity;
            }
            set
            {
                m_helper.Opacity = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The opacity for the foreground of the label
        ///  opacity of 1 is full opaque
        ///  opacity of 0 is fully transparant
        /// </summary>
        [Description("The alpha value used to blend the control's text." 
            + "Valid values are 0 through 1. 0 means transparent, 1 means opaque."), DefaultValue(1.0), Category("Fabrikam"), TypeConverter(typeof(OpacityConverter))]
        public double OpacityForeground
        {
            get
            {
                return m_helper.OpacityForeground;
            }
            set
            {
                m_helper.OpacityForeground = value;
                Invalidate();
            }
        }


		//
		//
		//
		/// <summary>
		/// A flag indicating whether the control is being drawn on idle
		/// or by ourselves.
		/// 
		/// True if the class shouldn't redraw, but pass it on. (CHG2.122-004 4/13/04)
		/// 
		/// </summary>
		private bool m_bRedraw = true;

		/// <summary>
		/// Redraw property.  Indicates whether or not the class should
		/// redraw its client area, or if it should pass it on to the
		/// base class.  True if the class shouldn't redraw it. (CHG2.122-004 4/13/04)
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public bool Redraw
		{
			get
			{
				return m_bRedraw;
			}
			set
			{
				m_bRedraw = value;
			}
		}

		/// <summary>
		/// A flag indicating whether we're currently processing
		/// the WndProc.
		/// </summary>
		private bool m_bInWndProc = false;

		/// <summary>
		/// Set when a double click was received; decides whether
		/// the next left button release fires Click or DoubleClick.
		/// </summary>
		private bool m_bDoubleClickFired = false;

		/// <summary>
		/// Store whether the caret (text cursor) is currently painted
		/// or not.
		/// </summary>
		private bool m_bCaretState = true;

		/// <summary>
		/// Used to compensate for a change of the text box contents
		/// that occurs on mouse click.
		/// </summary>
		private int m_nLastUnselectedPos;

		/// <summary>
		/// BackColor for the control.  We can't use the normal BackColor, because we use it under the covers for alpha blending. (CHG2.121-007 4/16/04)
		/// </summary>
		public override Color BackColor 
		{ 
			get 
			{ 
				if ( m_bInWndProc )
				{ 
					// Inside message handling the base class sees a fully transparent colour, so
					// it never paints a solid background over the blended one.
					return Color.FromArgb( 0, base.BackColor );  // Might be supporting alpha blending under the covers; hide it. (CHG2.122-004 4/13/04)
				}
				else
				{
					return base.BackColor;
				}
			}
			set 
			{ 
				base.BackColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Determines the line alignment
		/// </summary>
		private StringAlignment m_LineAlignment;

		/// <summary>
		/// Specify the line alignment; note that, in ThemeMaker, the choices should be
		///  restricted to StringAlignment.Center and StringAlignment.Far (CHG2.121-007 4/16/04)
		/// </summary>
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment LineAlignment 
		{
			set 
			{ 
				m_LineAlignment = value; 
				Invalidate();
			}
			get 
			{ 
				return m_LineAlignment;
			}
		}

        /// <summary>
        /// Get/set the border style
        /// </summary>
        public BorderStyle BorderStyle
        {
            set
            {
                // UserPaint is flipped off around the base setter so the native control can
                // recreate or restyle itself, then flipped back; the toggle does nothing before
                // the first paint.
                ToggleUserPaintAfterMessage();
                base.BorderStyle = value;
                ToggleUserPaintAfterMessage();
                Invalidate();
            }
            get
            {
                return base.BorderStyle;
            }
        }

		/// <summary>
		/// Variable holding the caret's width
		/// </summary>
		private int m_nCaretWidth = 1;
		
		/// <summary>
		/// Width of the caret cursor
		/// </summary>
		[DefaultValue(1)]
		public int CaretWidth
		{
			set
			{
				m_nCaretWidth = value;
				Invalidate();
			}
			get
			{
				return m_nCaretWidth;
			}
		}

        /// <summary>
        /// Get/Set Multiline for Document Edit constrol
        /// </summary>
        public override bool Multiline
        {
            set
            {
                ToggleUserPaintAfterMessage();
                base.Multiline = value;
                ToggleUserPaintAfterMessage();
                Invalidate();
            }
            get
            {
                return base.Multiline;
            }
        }

        /// <summary>
        /// BackgroundImage for the control.
        /// </summary>
        [DefaultValue( null ), Browsable( true ), Category("Fabrikam") ]
        public override Image BackgroundImage 
        {
            set
            {
                base.BackgroundImage = value ;
                Invalidate();
            }
            get 
            {
                return base.BackgroundImage ;
            }
        }
        
        /// <summary>
        /// Default constructor for GalrozaTextBox class
        /// </summary>
        public GalrozaTextBox()
        {
            // The helper must exist before anything else, because ControlID and both opacity
            // properties read and write through it.
            m_helper = new ControlsHelper( this ); // (CHG2.121-007 4/16/04)

            // Init variables etc.
            InitializeComponent();

            // Set styles.
            SetStyle( ControlStyles.ResizeRedraw | 
                ControlStyles.SupportsTransparentBackColor | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.DoubleBuffer, true); 
            // Opaque is cleared and the base colour made transparent so the parent shows through
            // where the blended bitmap has alpha below 255.
            SetStyle( ControlStyles.Opaque, false );
            base.BackColor = Color.Transparent;

            // Init the Picture control which we use to redirect events to.
            m_PictureBox  = new RedirectingPicture( this );
            // The docked picture box covers the whole client area and shows the composed bitmap;
            // the text box itself never shows its native rendering.
            Controls.Add( m_PictureBox );
            m_PictureBox.Dock = DockStyle.Fill;
        }

        // It seems that WS_EX_TRANSPARENT doesn't do the trick for
        // our TextBox, so we use this trick that uses a control 
        // lying behind ourselves to cut out the actual
        // area that we don't want to repaint:
        // see http://www.codeproject.com/cs/miscctrl/cstransparentctrls3.asp
        //
        private class RedirectingPicture : PictureBox
        {
            private GalrozaTextBox m_TextBox;
        
            public RedirectingPicture( GalrozaTextBox tb )
            {
                m_TextBox = tb;

                SetStyle( ControlStyles.UserPaint | 
                    ControlStyles.Selectable | 
                    ControlStyles.AllPaintingInWmPaint | 
                    ControlStyles.DoubleBuffer, true);

                Cursor = null;
            }
 
            protected override void WndProc(ref Message m)
            {
                // The previous flag is saved and restored so nested or re-entrant messages leave
                // the outer state intact.
                bool bInWndProcState = m_TextBox.m_bInWndProc;
                m_TextBox.m_bInWndProc = true;

                switch( m.Msg )
                {
                    case Messages.WM_PAINT:
                       if ( !m_TextBox.m_bRedraw )
                        {
                            // The flag must be restored before the early return, or BackColor
                            // would keep reporting a transparent colour.
                            m_TextBox.m_bInWndProc = bInWndProcState;
                            return;
                        }
                        break;

                    // Handle mouse events
                    //
                    case Messages.WM_MOUSEMOVE:     
                    case Messages.WM_LBUTTONDOWN:     
                    case Messages.WM_LBUTTONDBLCLK:     
                    case Messages.WM_RBUTTONDOWN:     
                    case Messages.WM_MOUSELEAVE:     
                        // Mouse input is posted to the text box so clicks and drags on the overlay
                        // still move the caret and selection.
                        Messages.PostMessage( Parent.Handle, ( uint ) m.Msg, m.WParam, m.LParam );
                        break;
                        
                    case Messages.WM_LBUTTONUP:   // mouse button up events
                        Messages.PostMessage( Parent.Handle, ( uint ) m.Msg, m.WParam, m.LParam );
                        // A button release can end a selection, so the text box repaints to show
                        // it.
                        Parent.Invalidate();
                        break;
                }

                base.WndProc( ref m );
                m_TextBox.m_bInWndProc = bInWndProcState;
            }
        }
        private RedirectingPicture m_PictureBox;

		private System.Windows.Forms.Timer caretTimer;
		
		/// <summary>
		/// Fired when the Text has changed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			Invalidate();
		}
		
		/// <summary>
		/// Fired when we get the focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();

			// Start caret timer.
			caretTimer = new System.Windows.Forms.Timer(components);
			// The blink period follows the system caret blink setting.
			caretTimer.Interval = (int) User32.GetCaretBlinkTime();
			caretTimer.Tick += new EventHandler(OnCaretTimerTick);
			caretTimer.Enabled = true;
		}

		/// <summary>
		/// Fired when we loose the focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
			if (caretTimer != null)
			{
				// Without disposing, each focus gain would leave another timer toggling the caret.
				caretTimer.Dispose();
			}
		}

		/// <summary>
		/// Fired when the font has changed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged(EventArgs e)
		{
			ToggleUserPaintAfterMessage();
			base.OnFontChanged (e);
			ToggleUserPaintAfterMessage();
			Invalidate();
		}

		private bool keyDown = false;
		private bool isPaintedOnce = false;

		/// <summary>
		/// Our very own window procedure:
		/// we catch some messages to do the painting ourselves.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			bool bInWndProcState = m_bInWndProc;
			m_bInWndProc = true;

			// The native handler runs first, so the selection and caret position are already
			// updated when the caret state is reset below.
			base.WndProc (ref m);
  
			switch( m.Msg )
			{							
			case Messages.WM_PAINT:
				// After this point, setting BorderStyle, Multiline or Font toggles UserPaint
				// around the base call.
				isPaintedOnce = true;
				DoPaint();
				break;
				
				// Handle mouse events.
				//
			case Messages.WM_HSCROLL:
			case Messages.WM_VSCROLL:
			case Messages.WM_LBUTTONDOWN :
			case Messages.WM_RBUTTONDOWN :
				// Scrolling or clicking shows the caret at once instead of waiting for the next
				// blink.
				m_bCaretState = true;
				Invalidate();
				break;

			case Messages.WM_LBUTTONDBLCLK:
				m_bDoubleClickFired = true;
				m_bCaretState = true;
				Invalidate();
				break;

			case Messages.WM_LBUTTONUP :
				break;

				// Handle key events.
				//                
			case Messages.WM_KEYDOWN:				
				switch (m.WParam.ToInt32())
				{
					case VK.VK_HOME:
					case VK.VK_END:
					case VK.VK_LEFT:
					case VK.VK_RIGHT:
					case VK.VK_UP:
					case VK.VK_DOWN:
						// While a navigation key is held, the timer keeps the caret visible so it
						// does not flicker while moving.
						keyDown = true;
						break;
				}
				m_bCaretState = true;
				Invalidate();
				break;				
				
			case Messages.WM_KEYUP:
				switch (m.WParam.ToInt32())
				{
					case VK.VK_HOME:
					case VK.VK_END:
					case VK.VK_LEFT:
					case VK.VK_RIGHT:
					case VK.VK_UP:
					case VK.VK_DOWN:
						keyDown = false;
						Invalidate();
						break;
				}
				break;
				
			case Messages.WM_MOUSEMOVE :
				// A non-zero WParam means a button or modifier is held, as in a drag selection.
				if (m.WParam.ToInt32() != 0)
				{
					Invalidate();
				}
				break;                
			}
			m_bInWndProc = bInWndProcState;
		}

		/// <summary>
		/// Fired on mouse movement.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (e.Button != MouseButtons.None)
			{
				Refresh();
			}
		}

		/// <summary>
		/// Fires Click or DoubleClick when the left button is released
		/// inside the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point pt = new Point(e.X, e.Y);
				// The release counts as a click only inside the client area; the double-click flag
				// is still cleared either way.
				if (ClientRectangle.Contains(pt))
				{
					if (m_bDoubleClickFired)
					{
						OnDoubleClick(EventArgs.Empty);
					}
					else
					{
						OnClick(EventArgs.Empty);
					}
				}
				m_bDoubleClickFired = false;
			}
			base.OnMouseUp (e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Support to fire the caret timer.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCaretTimerTick(object sender, EventArgs e)
		{
			// Each tick flips the caret visibility, except that a held navigation key keeps it on.
			m_bCaretState = !m_bCaretState;
			if (keyDown)
			{
				m_bCaretState = true;
			}
			Invalidate();
		}
        
        /// <summary>
		/// Determine the maximum number of lines visible
		/// with the given control height and font.
		/// </summary>
		private int MaxVisibleLines
		{
			get
			{
				// Integer division drops any partly visible line; for example, a height of 50 and
				// a font height of 16 give 3.
				return Height / Font.Height;
			}
		}

		/// <summary>
		/// Core drawing function.
		/// </summary>
		private void DoPaint()
		{
			// Get client rectangle and return
			// if it's empty.
			Rectangle rect = DisplayRectangle;
			// Zero or negative sizes would make the Bitmap constructor throw.
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}

			Bitmap bmp = new Bitmap(rect.Width, rect.Height);
			// UserPaint must be off during WM_PRINTCLIENT so the native control draws its own text
			// into the bitmap, and on again afterwards so it does not draw on screen.
			SetStyle(ControlStyles.UserPaint, false);
			using( Graphics gfx = Graphics.FromImage(bmp) )
			{
				// Let the textbox paint itself onto our
				// graphics context.
				IntPtr pGfx = gfx.GetHdc();
				Messages.SendMessage(Handle, Messages.WM_PRINTCLIENT, pGfx, (IntPtr) (PRF.PRF_ERASEBKGND | PRF.PRF_CLIENT) );
				gfx.ReleaseHdc(pGfx);

				// Paint the caret, if necessary.
				if (Focused && m_bCaretState)
				{					
					Point pt = FindCaret();
					Pen pen = new Pen(ForeColor, (float)CaretWidth);
					gfx.DrawLine(pen, pt.X, pt.Y+1, pt.X, pt.Y + Font.Height);
				}
			}
			SetStyle(ControlStyles.UserPaint, true);

			//
			// Alpha blending:
			//
			// This is different than in ControlsHelper, because we need to blit in colors in the background,
			//	   foreground, and selection color 

			ImageAttributes imageAttr = new ImageAttributes();
			ColorMap[] map = new ColorMap[3];

			// Each map swaps an opaque colour for the same RGB at the given opacity; only exact
			// matches of the background, text and highlight colours are blended, and anti-aliased
			// edge pixels keep full alpha.
			map[0] = CreateColorMap(	base.BackColor,   Opacity);
			map[1] = CreateColorMap(	ForeColor,   OpacityForeground);

			//  We always want to use the system's color, even if it's high contrast, etc.
			map[2] = CreateColorMap(	Color.FromKnownColor(KnownColor.Highlight), OpacityForeground);

			imageAttr.SetRemapTable(map);

			Bitmap result = null;
			result = new Bitmap(rect.Width, rect.Height);

			using( Graphics gfx = Graphics.FromImage(result) )
			{
				//Draw the image to cover   
                //
				if (m_LineAlignment == StringAlignment.Near)
				{
					gfx.DrawImage(bmp, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, imageAttr);
				}
				else
				{					
					// caution! it must be this.Text not base.Text,
					// if text is null, we need to invent dummy text to get the right height
					String txt = Text;
					// MeasureString gives no line height for empty text, so a placeholder stands
					// in; a trailing newline gets an extra character so its empty last line is
					// counted.
					if(( txt == null ) || ( txt == string.Empty ))
						txt = "X";
					else	// consider traling blanks; these are not shown in SINGLELINE-mode by MeasureString
						if( txt.EndsWith("\n"))
							txt +="Y";
					
					StringFormat textFormat = new StringFormat( Multiline ? default(StringFormatFlags) : StringFormatFlags.NoWrap );
					Size sz = Size.Ceiling(gfx.MeasureString(txt, base.Font, rect.Size, textFormat));
					
					int freeZone = rect.Height - sz.Height;
					// For Center, (freeZone + 1) / 2 rounds up; for example, height 30 and text 17
					// leave 13 free and give a yPos of 7. Far uses the whole free zone.
					int yPos = m_LineAlignment == StringAlignment.Center ? (freeZone +1) / 2 : freeZone;

					DrawYRotatedImage(gfx, bmp, rect, imageAttr, yPos);
				}
			}

			bmp.Dispose();
			Image oldImage = m_PictureBox.Image;
			m_PictureBox.Image = result;
			if (oldImage != null)
			{
				oldImage.Dispose();
			}
	}
		private static void DrawYRotatedImage(Graphics gr, Image img, Rectangle rc, ImageAttributes attr, int y)
		{			
			// The bottom y rows of the native rendering, which are empty space below the text,
			// wrap around to the top, which shifts the text down by y.
			gr.DrawImage(img, new Rectangle(rc.Left, rc.Top + y, rc.Width, rc.Height - y) , 0, 0, rc.Width, rc.Height - y, GraphicsUnit.Pixel, attr);			
			gr.DrawImage(img, new Rectangle(rc.Left, rc.Top, rc.Width, y), 0 ,rc.Height - y , rc.Width, y, GraphicsUnit.Pixel, attr);
		}


		private static ColorMap CreateColorMap(Color color, double opacity)
		{
			ColorMap map = new ColorMap();
			map.OldColor = Color.FromArgb(255, color);
			// For example, an opacity of 0.5 gives alpha (int)127.5 = 127. Values outside 0 to 1
			// make FromArgb throw.
			map.NewColor = Color.FromArgb((int)(opacity*255), color);
			return map;
		}

		/// <summary>
		/// Find the position of the caret/cursor in our window.
		/// This function uses the EM_POSFROMCHAR message to get the position
		/// from the character position.
		/// This adjusts the position properly, when the beginning
		/// of the selection is at the caret.
		/// </summary>
		/// <returns>Caret position.</returns>
		private Point FindCaret()
		{
			int nIndex = SelectionStart;
			int nLength = SelectionLength;

			// We have to look at the last unselected position.
			if (nLength == 0)
			{				
				// With no selection, the caret position is remembered so a later selection can
				// tell which end the caret sits on.
				m_nLastUnselectedPos = nIndex;
			}
			else if (m_nLastUnselectedPos <= nIndex)
			{
				// The selection grew forward from the remembered position, so the caret is at its
				// end.
				nIndex += nLength;
			}
			
			// Get the string until the selection end.
			string str = Text;
			int nLen = str.Length;
			if (nIndex < nLen)
			{
				// The low word of the result is X and the high word is Y, which the Point(int)
				// constructor splits.
				return new Point(Messages.SendMessage(Handle, Messages.EM_POSFROMCHAR, (IntPtr) nIndex, IntPtr.Zero));
			}
			else if (nIndex == 0)
			{
				/* If there's no text, just the caret should
				 * be at the end.
				 */
				return new Point(1, 0);
			}
			else
			{
				/* The end of the selection is beyond the last
				 * character index.  What we try to find is the
				 * trailing whitespace position.
				 *
				 * NOTE: EM_POSFROMCHAR does not seem to work properly
				 * when the last character index points to non-displayable
				 * characters and their width is checked.  Therefore we
				 * don't determine the width of the last character, but
				 * the width of a string composed of the last character
				 * (if a character) and some random other character. We
				 * then subtract the second character's width from
				 * the caret position to get the exact width of the
				 * character.  What a bit of a mess, is it not?
				 * ;-)
				 */
				Point ptResult = new Point(Messages.SendMessage(Handle, Messages.EM_POSFROMCHAR, (IntPtr) (nIndex - 1), IntPtr.Zero));
				using (Graphics g = CreateGraphics())
				{
					// The width of the last character is measured as the width of it plus "X",
					// minus the width of "X" alone.
					string strTemp = Text.Substring(nLen - 1, 1) + "X";
					SizeF sizeCurFont = g.MeasureString(strTemp, Font);
					SizeF sizeTmpFont = g.MeasureString("X", Font);
					ptResult.X += (int) (sizeCurFont.Width - sizeTmpFont.Width);					
				}
				
				char chLastChar = Text[Text.Length-1];
				if (chLastChar == '\n')
				{
					// After a trailing newline, the caret goes to the start of the next line.
					ptResult.X = 1;
					ptResult.Y = ptResult.Y + Font.Height;
				}
				
				return ptResult;
			}
		}

		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		
		/// <summary>
		/// Since passing the class a transparentHDC doesn't work anymore, use an 
		/// extra picturebox under the class to help with the transparency blits 
		/// onscreen, and make the actual text plain white.  (CHG2,121-007 4/14/04)
		/// </summary>
		private void ToggleUserPaintAfterMessage()
		{
			if ( isPaintedOnce )
			{
				// This flips the current state, so every call must be paired with a second call
				// around the base operation.
				SetStyle( ControlStyles.UserPaint, !GetStyle( ControlStyles.UserPaint ) );
			}
		}

	}
}
