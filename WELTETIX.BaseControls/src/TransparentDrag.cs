/*
 * Shows an image in a borderless layered top-level window that follows the cursor during a drag,
 * blended with per-pixel alpha and a constant opacity. StartDrag creates the window on first use,
 * sets the image, positions it and shows it without activation. MoveDrag repositions it, and
 * CompleteDrag disposes it so the next StartDrag builds a fresh one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WELTETIX.Misc.Windows;

namespace WELTETIX.BaseControls
{
	public class TransparentDrag
	{
		#region inner classes
		private class DragForm : Form
		{
			private Image m_DragImage = null;

			private double m_DragOpacity = 1.0;

			public DragForm()
			{
				SetStyle(ControlStyles.Selectable, false);     // Prevents having to click form to show
				AllowDrop = false;
				FormBorderStyle = FormBorderStyle.None;
				ShowInTaskbar = false;
				// Disabled and kept off the taskbar so the overlay takes no input and does not
				// appear as an application window.
				Enabled	= false;
			}

			public Image DragImage
			{
				get
				{
					return m_DragImage;
				}

				set
				{
					m_DragImage = value;
					UpdateDragImage();
				}
			}

			public double DragOpacity
			{
				get
				{
					return m_DragOpacity;
				}

				set
				{
					m_DragOpacity = value;
					UpdateDragImage();
				}
			}

			private void UpdateDragImage()
			{
				Bitmap dragBitmap = m_DragImage as Bitmap;

				// Only Bitmap images are drawn; any other Image leaves the window content
				// unchanged.
				if( dragBitmap != null )
				{
					IntPtr screenDC = User32.GetDC( IntPtr.Zero );
					IntPtr memDC = GDI32.CreateCompatibleDC( screenDC );
					IntPtr hBitmap = IntPtr.Zero;
					IntPtr hOldBitmap = IntPtr.Zero;

					try
					{
						hBitmap = dragBitmap.GetHbitmap( Color.FromArgb( 0 ) );  
						hOldBitmap = GDI32.SelectObject( memDC, hBitmap );

						User32.SIZE newSize = new User32.SIZE( dragBitmap.Width, dragBitmap.Height );
						User32.POINT srcLocation = new User32.POINT( 0, 0 );
						User32.POINT newLocation = new User32.POINT (this.Left, this.Top );

						User32.BLENDFUNCTION blend = new User32.BLENDFUNCTION();
						blend.BlendOp = User32.AC_SRC_OVER;
						blend.BlendFlags = 0;
						// Constant alpha scales the whole image: 0.5 gives 255 × 0.5 = 127.5,
						// which the cast truncates to 127.
						blend.SourceConstantAlpha = (byte) ( 255.0 * m_DragOpacity );
						blend.AlphaFormat = 1; // AC_SRC_ALPHA

						User32.UpdateLayeredWindow( Handle, screenDC, ref newLocation, 
													ref newSize, memDC, ref srcLocation, 0, 
													ref blend, User32.ULW_ALPHA );
					}
					finally
					{
						GDI32.ReleaseDC( IntPtr.Zero, screenDC );
						if( hBitmap != IntPtr.Zero )
						{
							// The original bitmap is selected back first because GDI cannot delete
							// a bitmap that is still selected into a DC.
							GDI32.SelectObject( memDC, hOldBitmap );
							GDI32.DeleteObject( hBitmap );
						}
						GDI32.DeleteDC (memDC );
					}
				}
			}

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					// UpdateLayeredWindow only works on windows created with this extended style.
					cp.ExStyle |= User32.WS_EX_LAYERED;
					return cp;
				}
			}
		}
		#endregion

		#region Instance Members

		DragForm m_DragForm = null;

		int m_OffsetX;

		int m_OffsetY;

		double m_Opacity = 0.5;
		#endregion

		public TransparentDrag()
		{
		}
	
		public double Opacity
		{
			get
			{
				return m_Opacity;
			}

			set
			{
				m_Opacity = value;

				if( m_DragForm != null )
				{
					m_DragForm.Opacity = m_Opacity;
				}
			}
		}

		public void StartDrag( Image Image, int OffsetX, int OffsetY )
		{
			m_OffsetX = OffsetX;
			m_OffsetY = OffsetY;

			// The form persists across StartDrag calls until CompleteDrag; a null Image keeps the
			// previous picture.
			if( m_DragForm == null )
			{
				m_DragForm = new DragForm();
				m_DragForm.DragOpacity = m_Opacity;
			}

			if( Image != null )
			{
				m_DragForm.DragImage = Image;
			}

			MoveDrag();
    
			// Shows the window without activating it, so keyboard focus stays where it was.
			User32.ShowWindow( m_DragForm.Handle, User32.SW_SHOWNOACTIVATE );
		}

		public void CompleteDrag()
		{
			if( m_DragForm != null )
			{
				m_DragForm.Dispose();
				m_DragForm = null;
			}
		}
    
		public void MoveDrag()
		{
			if( m_DragForm != null )
			{
				Point tempPoint = Cursor.Position;
				// The offsets keep the grab point under the cursor: cursor (300, 200) with offset
				// (10, 5) puts the window at (290, 195).
				tempPoint.X -= m_OffsetX;
				tempPoint.Y -= m_OffsetY;
				m_DragForm.Location = tempPoint;
			}
		}

		public void MoveDrag( Point APoint )
		{
			if( m_DragForm != null )
			{
				Point tempPoint = APoint;
				tempPoint.X -= m_OffsetX;
				tempPoint.Y -= m_OffsetY;
				m_DragForm.Location = tempPoint;
			}
		}

		public static Control GetFocusedControl()
		{
			// Stays null when this thread has no focused window or the focused handle does not
			// belong to a WinForms control.
			Control focusedControl = null;
			IntPtr focusedHandle = User32.GetFocus();
			if (focusedHandle != IntPtr.Zero)
			{
				focusedControl = Control.FromHandle(focusedHandle);
			}
			
			return focusedControl;
		}

	}
}
