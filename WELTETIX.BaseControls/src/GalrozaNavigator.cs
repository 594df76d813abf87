/*
 * Shows a scaled thumbnail of a scroll container with a frame marking the part now on screen, and
 * scrolls the container when the user clicks or drags. ImageRect fits the image into the control,
 * keeping its aspect ratio and centring it. VisibleRect maps the container's DisplayRectangle and
 * ScrollPosition into that rectangle. A mouse press outside the frame jumps the view, and
 * m_LastMouse then tracks the drag until release. The navigator repaints whenever the container
 * scrolls or lays out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	public class GalrozaNavigator : GalrozaThemeControl
	{
		private GalrozaScrollContainerBase m_Control;
		private Image m_Image;
		/// <summary>
		/// Point.Empty means no drag is in progress.
		/// </summary>
		private Point m_LastMouse = Point.Empty;

		public GalrozaNavigator() : base()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.Opaque, false );
		}

		public override Type RendererType
		{
			get { return typeof( INavigatorRenderer ); }
		}

		protected override IRenderer OnCreateDefaultRenderer()
		{
			NavigatorRenderer r = new NavigatorRenderer();

			r.Style = AreaRendererStyle.SolidColor;
			r.Color = Color.Gray;

			r.Display.Style = AreaRendererStyle.Rectangle;
			r.Display.Color = Color.Black;
            r.Display.Normal.ShapeBorder.Color = Color.White;

			return r;
		}

		public GalrozaScrollContainerBase ScrollControl
		{
			get { return m_Control; }

			set
			{
				// The old container is unhooked first so it no longer triggers repaints; removal
				// works because delegates with the same target and method are equal.
				if ( m_Control != null )
				{
					m_Control.ScrollManager.ScrollPositionChanged -= new WELTETIX.BaseControls.ScrollPositionChangedEventHandler( OnScrollPositionChanged );
					m_Control.Layout -= new LayoutEventHandler( OnLayout );
				}

				m_Control = value;

				if ( m_Control != null )
				{
					m_Control.ScrollManager.ScrollPositionChanged += new WELTETIX.BaseControls.ScrollPositionChangedEventHandler( OnScrollPositionChanged );
					m_Control.Layout += new LayoutEventHandler( OnLayout );
				}
			}
		}

		public Image Image
		{
			get { return m_Image; }

			set
			{
				if ( value == null )
				{
					m_Image = null;
				}
				else
				{
					// Scaling by the larger ratio makes the copy fit both dimensions; for example
					// a 400x100 image in a 100x50 control gives r = 4 and a 100x25 bitmap.
					double rx = (double) value.Width / Width;
					double ry = (double) value.Height / Height;
					double r = Math.Max( rx, ry );

					Size s = new Size( (int) ( value.Width / r ), (int) ( value.Height / r ) );
					m_Image = new Bitmap( value, s );
					Refresh();
				}
			}
		}

		private void OnScrollPositionChanged( object sender, ScrollPositionChangedEventArgs e )
		{
			Invalidate();
		}

		private void OnLayout( object sender, LayoutEventArgs e )
		{
			Invalidate();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			if ( !Redraw )
				return;

			INavigatorRenderer r = Renderer as INavigatorRenderer;

			if ( r != null )
				r.Draw( e, e.ClipRectangle, ControlState.Normal, Opacity, VisibleRect, OpacityForeground, ImageRect, m_Image );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			if ( m_Control == null )
				return;

			// The mouse position is read again and turned into client coordinates rather than
			// taken from e.
			Point pt = PointToClient( Control.MousePosition );
			Rectangle rect = VisibleRect;

			if ( !rect.Contains( pt ) )
			{
				// ScrollControl is set here, as the method returns early without it.
				Size sizeClient = m_Control.ScrollAreaSize;

				// Example, taking ImageRect as the full control: Width 100, ScrollAreaSize.Width
				// 1000, frame width 20 and a click at x 50 give dx = -5 + 10 = 5 and x = 50 + (5 -
				// 50) * 10 = -400, so the frame is recentred over 40..60, around the click.
				int dx = (int) Math.Round( Width * ( -pt.X ) / (double) sizeClient.Width ) + rect.Width / 2;
				int dy = (int) Math.Round( Height * ( -pt.Y ) / (double) sizeClient.Height ) + rect.Height / 2;

				int x = (int) Math.Round( pt.X + ( dx - e.X ) * sizeClient.Width / (double) Width );
				int y = (int) Math.Round( pt.Y + ( dy - e.Y ) * sizeClient.Height / (double) Height );

				m_Control.ScrollPosition = new Point( x, y );
			}

			// The drag starts only after the null check above, so OnMouseMove never drags without
			// a container.
			m_LastMouse = new Point( e.X, e.Y );
			Cursor = Cursors.SizeAll;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			if ( m_LastMouse.IsEmpty )
			{
				Point pt = PointToClient( Control.MousePosition );
				Cursor = VisibleRect.Contains( pt ) ? Cursors.Hand : Cursors.Default;
			}
			else
			{
				Rectangle rect = ImageRect;
				Size sizeClient = m_Control.ScrollAreaSize;
				Point pos = m_Control.ScrollPosition;

				// Mouse movement is scaled from ImageRect pixels to container pixels and inverted;
				// moving 10 px right with a 1000 px area and a 100 px image subtracts 100, which
				// moves the frame 10 px right.
				int x = (int) Math.Round( pos.X + (m_LastMouse.X - e.X) * (double) sizeClient.Width / rect.Width );
				int y = (int) Math.Round( pos.Y + (m_LastMouse.Y - e.Y) * (double) sizeClient.Height / rect.Height );

				m_Control.ScrollPosition = new Point( x, y );

				m_LastMouse = new Point( e.X, e.Y );
			}

			base.OnMouseMove( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			Cursor = Cursors.Default;
			m_LastMouse = Point.Empty;

			base.OnMouseUp( e );
		}

		private Rectangle ImageRect
		{
			get
			{
				if ( m_Image != null )
				{
					double rx = (double) m_Image.Width / Width;
					double ry = (double) m_Image.Height / Height;
					double r = Math.Max( rx, ry );

					Size size = new Size( (int) ( m_Image.Width / r ), (int) ( m_Image.Height / r ) );
					Point pos = new Point( ( Width - size.Width ) / 2, ( Height - size.Height ) / 2 );

					return new Rectangle( pos, size );
				}
				else
				{
					return ClientRectangle;
				}
			}
		}

		private Rectangle VisibleRect
		{
			get
			{
				if ( m_Control == null )
					return Rectangle.Empty;

				Rectangle r = ImageRect;
				Rectangle rClient = m_Control.DisplayRectangle;

				Size sizeClient = m_Control.ScrollAreaSize;
				Point ptScroll = m_Control.ScrollPosition;

				// Scroll positions are negative offsets. Example: ImageRect (0,0,100,50), area
				// 1000x500, display 200x100 and scroll (-300,-100) give a frame of (30,10,20,10).
				int x = (int) Math.Round( r.Width * ( -ptScroll.X ) / (double) sizeClient.Width ) + r.Left;
				int y = (int) Math.Round( r.Height * ( -ptScroll.Y ) / (double) sizeClient.Height ) + r.Top;

				int w = (int) Math.Round( r.Width * rClient.Width / (double) sizeClient.Width );
				int h = (int) Math.Round( r.Height * rClient.Height / (double) sizeClient.Height );

				Rectangle n = new Rectangle( x, y, w, h );

				// Clipping keeps the frame inside the image when the display is larger than the
				// scroll area.
				return Rectangle.Intersect( n, ImageRect );
			}
		}
	}
}
