/*
 * Draws the title of an EPG channel entry as a single-line, ellipsis-trimmed label and opens an
 * EpgInfoWindow for that entry when the text is clicked. The text rectangle is measured again
 * whenever the entry or the size changes, and the mouse handlers track whether the pointer is over
 * it to draw a hover highlight. While its handle exists, the control is registered with
 * GalrozaToolTip, which reads the TT_ members for text, font and area.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using WELTETIX.Misc.App;
using WELTETIX.Misc.Drawing;

using WELTETIX.EpgControls;
using WELTETIX.BaseControls;

namespace WELTETIX.RemoteTvApp
{
	public class EpgLabel : Panel, IToolTipClient
	{
		private IEpgChannelEntry mIEpgChannelEntry;
		private EpgInfoWindow mInfoWindow;

		Font mFont;
		StringFormat mStringFormat;
		string mText;
		Rectangle mTextRect;
		/// <summary>
		/// True while the pointer counts as over the text; drives both the hover drawing and
		/// whether a mouse-up opens the info window.
		/// </summary>
		bool mIsOver = false;

		public EpgLabel()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			mFont = new Font("Verdana", 7f, FontStyle.Bold);

			mStringFormat = new StringFormat(StringFormatFlags.NoWrap);
			mStringFormat.Alignment = StringAlignment.Near;
			mStringFormat.LineAlignment = StringAlignment.Center;
			mStringFormat.Trimming = StringTrimming.EllipsisCharacter;
		}

		#region Properties

		public IEpgChannelEntry EpgChannelEntry
		{
			get { return mIEpgChannelEntry; }
			set
			{
				if (mIEpgChannelEntry != value)
				{
					mIEpgChannelEntry = value;
					UpdateTextRect();
				}
			}
		}
		#endregion

		private void ShowInfoWindow()
		{
			if (mIEpgChannelEntry != null)
			{
				mInfoWindow = new EpgInfoWindow(mIEpgChannelEntry);
				mInfoWindow.ShowInTaskbar = false;
				mInfoWindow.StartPosition = FormStartPosition.Manual;

				// Centers the window over the label in screen coordinates, then moves it back
				// inside the screen bounds if it would stick out.
				Point pt = ObjectAlign.Align(ContentAlignment.MiddleCenter,
					mInfoWindow.Size,
					RectangleToScreen(ClientRectangle));

				mInfoWindow.Location = ObjectAlign.MoveToScreenBounds(new Rectangle(pt, mInfoWindow.Size));
				mInfoWindow.Show(FindForm());
			}
		}

		#region Event handlers

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			GalrozaToolTip.Advise(this);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			GalrozaToolTip.Unadvise(this);
			base.OnHandleDestroyed (e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			// Entering counts as over even outside the text; the next mouse move tests again
			// against mTextRect.
			mIsOver = true;
			Refresh();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			mIsOver = false;
			Refresh();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// Repaints only when the over state flips, not on every move.
			if (mTextRect.Contains(e.Location) != mIsOver)
			{
				mIsOver = !mIsOver;
				Refresh();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			Refresh();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			Refresh();

			if (mIsOver)
			{
				ShowInfoWindow();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			UpdateTextRect();
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			Graphics g = e.Graphics;

			Rectangle textRect = mTextRect;

			// Draws a colored copy offset down-right, then the black text one pixel back: hovering
			// gives black at (0,0) over color at (1,1), holding the left button gives black at
			// (1,1) over color at (2,2), so the text looks pressed.
			if (mIsOver && mIEpgChannelEntry != null)
			{
				if (MouseButtons == MouseButtons.Left)
				{
					textRect.Offset(2, 2);
				}
				else
				{
					textRect.Offset(1, 1);
				}

				Brush outlineBrush = new SolidBrush(Color.FromArgb(102, 255, 255));
				g.DrawString(mText, mFont, outlineBrush, textRect, mStringFormat);

				textRect.Offset(-1, -1);
				outlineBrush.Dispose();
			}

			g.DrawString(mText, mFont, Brushes.Black, textRect, mStringFormat);
		}

		#endregion

		#region Service Methods

		private void UpdateTextRect()
		{
			// A null entry or a null title shows as empty text.
			mText = (mIEpgChannelEntry == null || mIEpgChannelEntry.Title == null) ? string.Empty : mIEpgChannelEntry.Title;
			// Reading Handle creates the window handle if it does not exist yet.
			using (Graphics g = Graphics.FromHwnd(Handle))
			{
				// The width is measured within the control width plus 2 pixels, the height is one
				// font line, and the box sits middle-left in the client area.
				int maxWidth = (int) g.MeasureString(mText, mFont, Width, mStringFormat).Width + 2;
				mTextRect = ObjectAlign.AlignRect(ContentAlignment.MiddleLeft,
					new Size(maxWidth, mFont.Height),
					ClientRectangle);
			}
			Invalidate();
		}
		#endregion
		#region IToolTipClient Member

		public Control TT_Control
		{
			get { return this; }
		}

		public Font TT_Font
		{
			get { return mFont; }
		}

		public StringFormat TT_Format
		{
			get { return mStringFormat; }
		}

		public Rectangle TT_Rect
		{
			get { return ClientRectangle; }
		}

		public string TT_Text
		{
			get
			{
				return mText;
			}
		}

		#endregion
	}
}
