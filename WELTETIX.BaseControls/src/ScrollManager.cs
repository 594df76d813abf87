using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The scrolling engine of a control: it places a horizontal and a vertical scroll bar and a
	/// corner panel on the owner, keeps them in step with the scroll position, and with
	/// AutoScroll moves the owner's child controls.
	/// </summary>
	/// <remarks>
	/// ScrollPosition is the offset of the content against the display area: (0, 0) at the
	/// start, negative while scrolled, down to (-MaximumHScroll, -MaximumVScroll).
	/// </remarks>
	public class ScrollManager
	{
		private Control				m_Owner;
		private GalrozaHScrollBar	m_HScrollBar;
		private GalrozaVScrollBar	m_VScrollBar;
		private Panel				m_BottomRightPanel;
		private ArrayList			m_StationaryControls = new ArrayList();

		private string				m_ThemeItemID = "Default";
		private bool				m_bAutoScroll;
		private bool				m_bAutoCalcLargeChange = true;
		private bool				m_bAutoCalcSmallChange = true;
		private bool				m_bAutoSizeScrollBars;
		private bool				m_bMouseWheelScrollHorizontal;
		private ScrollContainerCornermode	m_CornerMode = ScrollContainerCornermode.NoFill;
		private ScrollBarMode		m_HScrollBarMode = ScrollBarMode.Automatic;
		private ScrollBarMode		m_VScrollBarMode = ScrollBarMode.Automatic;
		private Margins				m_DisplayMargin = new Margins(0, 0, 0, 0);
		private int					m_nVSnap = 1;

		private Point				m_ScrollPosition = Point.Empty;
		private Size				m_ScrollAreaSize = Size.Empty;
		private Rectangle			m_DisplayRectangle = Rectangle.Empty;
		private bool				m_bHasHScrollBar;
		private bool				m_bHasVScrollBar;
		private bool				m_bInLayout;
		private bool				m_bUpdatingBars;
		private bool				m_bBarsAdded;

		public event ScrollPositionChangedEventHandler ScrollPositionChanged;

		public ScrollManager(Control owner)
		{
			m_Owner = owner;

			m_HScrollBar = new GalrozaHScrollBar();
			m_HScrollBar.ClipValue = true;
			m_HScrollBar.Visible = false;
			m_HScrollBar.ValueChanged += new EventHandler(OnScrollBarValueChanged);

			m_VScrollBar = new GalrozaVScrollBar();
			m_VScrollBar.ClipValue = true;
			m_VScrollBar.Visible = false;
			m_VScrollBar.ValueChanged += new EventHandler(OnScrollBarValueChanged);

			m_BottomRightPanel = new Panel();
			m_BottomRightPanel.BackColor = SystemColors.Control;
			m_BottomRightPanel.Visible = false;

			// The bars join the owner's controls at its first resize, layout or handle: the owner
			// answers DisplayRectangle from its scroll manager, which it holds only once this
			// constructor has returned.
			m_Owner.Resize += new EventHandler(OnOwnerResize);
			m_Owner.Layout += new LayoutEventHandler(OnOwnerLayout);
			m_Owner.HandleCreated += new EventHandler(OnOwnerResize);
		}

		#region Properties
		public string ThemeItemID
		{
			get { return m_ThemeItemID; }
			set
			{
				m_ThemeItemID = value;
				m_HScrollBar.ThemeItemID = value;
				m_VScrollBar.ThemeItemID = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// With AutoScroll the scroll area is the extent of the owner's child controls, and
		/// scrolling moves them.
		/// </summary>
		public bool AutoScroll
		{
			get { return m_bAutoScroll; }
			set
			{
				m_bAutoScroll = value;
				UpdateLayout();
			}
		}

		public bool AutoCalcLargeChange
		{
			get { return m_bAutoCalcLargeChange; }
			set
			{
				m_bAutoCalcLargeChange = value;
				UpdateLayout();
			}
		}

		public bool AutoCalcSmallChange
		{
			get { return m_bAutoCalcSmallChange; }
			set
			{
				m_bAutoCalcSmallChange = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// The scroll bars take the thickness their renderers give.
		/// </summary>
		public bool AutoSizeScrollBars
		{
			get { return m_bAutoSizeScrollBars; }
			set
			{
				m_bAutoSizeScrollBars = value;
				m_HScrollBar.AutoSize = value;
				m_VScrollBar.AutoSize = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// The mouse wheel scrolls horizontally when there is nothing to scroll vertically.
		/// </summary>
		public bool MouseWheelScrollHorizontal
		{
			get { return m_bMouseWheelScrollHorizontal; }
			set { m_bMouseWheelScrollHorizontal = value; }
		}

		/// <summary>
		/// Vertical positions are multiples of VSnap (list rows); the far end is always reached.
		/// </summary>
		public int VSnap
		{
			get { return m_nVSnap; }
			set
			{
				m_nVSnap = Math.Max(1, value);
				ScrollPosition = m_ScrollPosition;
			}
		}

		public ScrollContainerCornermode CornerMode
		{
			get { return m_CornerMode; }
			set
			{
				m_CornerMode = value;
				UpdateLayout();
			}
		}

		public ScrollBarMode HScrollBarMode
		{
			get { return m_HScrollBarMode; }
			set
			{
				m_HScrollBarMode = value;
				UpdateLayout();
			}
		}

		public ScrollBarMode VScrollBarMode
		{
			get { return m_VScrollBarMode; }
			set
			{
				m_VScrollBarMode = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// Space kept free around the display area (a header, a border); the scroll bars lie
		/// inside it.
		/// </summary>
		public Margins DisplayMargin
		{
			get { return m_DisplayMargin; }
			set
			{
				m_DisplayMargin = (value != null) ? value : new Margins(0, 0, 0, 0);
				UpdateLayout();
			}
		}

		public Point ScrollPosition
		{
			get { return m_ScrollPosition; }
			set { SetScrollPosition(value); }
		}

		public Size ScrollAreaSize
		{
			get { return m_ScrollAreaSize; }
			set
			{
				m_ScrollAreaSize = value;
				UpdateLayout();
			}
		}

		/// <summary>
		/// The part of the owner's client area the content shows in, without margins and scroll
		/// bars.
		/// </summary>
		public Rectangle DisplayRectangle
		{
			get { return m_DisplayRectangle; }
		}

		/// <summary>
		/// Child controls that keep their place while the others scroll.
		/// </summary>
		public IList StationaryControls
		{
			get { return m_StationaryControls; }
		}

		public bool CanHScroll
		{
			get { return MaximumHScroll > 0; }
		}

		public bool CanVScroll
		{
			get { return MaximumVScroll > 0; }
		}

		public bool HasHScrollBar
		{
			get { return m_bHasHScrollBar; }
		}

		public bool HasVScrollBar
		{
			get { return m_bHasVScrollBar; }
		}

		public int MinimumHScroll
		{
			get { return 0; }
		}

		public int MinimumVScroll
		{
			get { return 0; }
		}

		public int MaximumHScroll
		{
			get { return Math.Max(0, m_ScrollAreaSize.Width - m_DisplayRectangle.Width); }
		}

		public int MaximumVScroll
		{
			get { return Math.Max(0, m_ScrollAreaSize.Height - m_DisplayRectangle.Height); }
		}

		public int HScrollBarHeight
		{
			get { return m_HScrollBar.Height; }
		}

		public int VScrollBarWidth
		{
			get { return m_VScrollBar.Width; }
		}

		public Panel BottomRightPanel
		{
			get { return m_BottomRightPanel; }
		}

		public GalrozaHScrollBar HScrollBar
		{
			get { return m_HScrollBar; }
		}

		public GalrozaVScrollBar VScrollBar
		{
			get { return m_VScrollBar; }
		}
		#endregion

		#region Operations
		public void SetOpacity(double opacity)
		{
			m_HScrollBar.Opacity = opacity;
			m_VScrollBar.Opacity = opacity;
		}

		public void HandleMouseWheel(object sender, MouseEventArgs e)
		{
			int nSteps = Math.Sign(e.Delta) * Math.Max(1, SystemInformation.MouseWheelScrollLines);
			if (CanVScroll)
			{
				ScrollPosition = new Point(m_ScrollPosition.X, m_ScrollPosition.Y + nSteps * m_VScrollBar.SmallChange);
			}
			else if (m_bMouseWheelScrollHorizontal && CanHScroll)
			{
				ScrollPosition = new Point(m_ScrollPosition.X + nSteps * m_HScrollBar.SmallChange, m_ScrollPosition.Y);
			}
		}

		public void ScrollTop()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, -MinimumVScroll);
		}

		public void ScrollBottom()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, -MaximumVScroll);
		}

		public void ScrollLeft()
		{
			ScrollPosition = new Point(-MinimumHScroll, m_ScrollPosition.Y);
		}

		public void ScrollRight()
		{
			ScrollPosition = new Point(-MaximumHScroll, m_ScrollPosition.Y);
		}

		public void ScrollLineUp()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, m_ScrollPosition.Y + m_VScrollBar.SmallChange);
		}

		public void ScrollLineDown()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, m_ScrollPosition.Y - m_VScrollBar.SmallChange);
		}

		public void ScrollLineLeft()
		{
			ScrollPosition = new Point(m_ScrollPosition.X + m_HScrollBar.SmallChange, m_ScrollPosition.Y);
		}

		public void ScrollLineRight()
		{
			ScrollPosition = new Point(m_ScrollPosition.X - m_HScrollBar.SmallChange, m_ScrollPosition.Y);
		}

		public void ScrollPageUp()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, m_ScrollPosition.Y + m_DisplayRectangle.Height);
		}

		public void ScrollPageDown()
		{
			ScrollPosition = new Point(m_ScrollPosition.X, m_ScrollPosition.Y - m_DisplayRectangle.Height);
		}

		public void ScrollPageLeft()
		{
			ScrollPosition = new Point(m_ScrollPosition.X + m_DisplayRectangle.Width, m_ScrollPosition.Y);
		}

		public void ScrollPageRight()
		{
			ScrollPosition = new Point(m_ScrollPosition.X - m_DisplayRectangle.Width, m_ScrollPosition.Y);
		}

		/// <summary>
		/// Scrolls the least distance that brings the control (a child or a deeper descendant of
		/// the owner) into the display area; where it does not fit, its left and top edges win.
		/// </summary>
		public void ScrollControlIntoView(Control c)
		{
			Rectangle rc = c.Bounds;
			for (Control parent = c.Parent; parent != null && parent != m_Owner; parent = parent.Parent)
			{
				rc.Offset(parent.Location);
			}

			Rectangle rcDisplay = m_DisplayRectangle;
			int dx = 0, dy = 0;
			if (rc.Right > rcDisplay.Right)
				dx = rcDisplay.Right - rc.Right;
			if (rc.Left + dx < rcDisplay.Left)
				dx = rcDisplay.Left - rc.Left;
			if (rc.Bottom > rcDisplay.Bottom)
				dy = rcDisplay.Bottom - rc.Bottom;
			if (rc.Top + dy < rcDisplay.Top)
				dy = rcDisplay.Top - rc.Top;

			ScrollPosition = new Point(m_ScrollPosition.X + dx, m_ScrollPosition.Y + dy);
		}
		#endregion

		#region Implementation
		private void SetScrollPosition(Point pt)
		{
			// Snap to whole rows, then keep within the scroll range.
			if (m_nVSnap > 1)
				pt.Y = -(int)Math.Round((double)-pt.Y / m_nVSnap) * m_nVSnap;
			pt.X = Math.Min(-MinimumHScroll, Math.Max(-MaximumHScroll, pt.X));
			pt.Y = Math.Min(-MinimumVScroll, Math.Max(-MaximumVScroll, pt.Y));

			if (pt == m_ScrollPosition)
				return;

			Point ptOld = m_ScrollPosition;
			m_ScrollPosition = pt;

			if (m_bAutoScroll)
				MoveChildren(pt.X - ptOld.X, pt.Y - ptOld.Y);

			UpdateScrollBarValues();
			m_Owner.Invalidate();

			if (ScrollPositionChanged != null)
				ScrollPositionChanged(this, new ScrollPositionChangedEventArgs(ptOld, pt));
		}

		private bool IsScrolled(Control c)
		{
			return c != m_HScrollBar && c != m_VScrollBar && c != m_BottomRightPanel
				&& !m_StationaryControls.Contains(c);
		}

		private void MoveChildren(int dx, int dy)
		{
			bool bInLayout = m_bInLayout;
			m_bInLayout = true;
			m_Owner.SuspendLayout();
			foreach (Control c in m_Owner.Controls)
			{
				if (IsScrolled(c))
					c.Location = new Point(c.Left + dx, c.Top + dy);
			}
			m_Owner.ResumeLayout(false);
			m_bInLayout = bInLayout;
		}

		/// <summary>
		/// The extent of the scrolled child controls, measured from the display origin at scroll
		/// position (0, 0).
		/// </summary>
		private Size GetChildrenExtent()
		{
			int nWidth = 0, nHeight = 0;
			foreach (Control c in m_Owner.Controls)
			{
				if (IsScrolled(c))
				{
					nWidth = Math.Max(nWidth, c.Right - m_ScrollPosition.X - m_DisplayMargin.Left);
					nHeight = Math.Max(nHeight, c.Bottom - m_ScrollPosition.Y - m_DisplayMargin.Top);
				}
			}
			return new Size(nWidth, nHeight);
		}

		private void OnOwnerResize(object sender, EventArgs e)
		{
			UpdateLayout();
		}

		private void OnOwnerLayout(object sender, LayoutEventArgs e)
		{
			UpdateLayout();
		}

		private void OnScrollBarValueChanged(object sender, EventArgs e)
		{
			if (m_bUpdatingBars)
				return;

			ScrollPosition = new Point(-m_HScrollBar.Value, -m_VScrollBar.Value);
		}

		private static bool IsBarShown(ScrollBarMode mode, bool bNeeded)
		{
			return mode == ScrollBarMode.Always || (mode == ScrollBarMode.Automatic && bNeeded);
		}

		/// <summary>
		/// Works out which scroll bars show, the display area, and the bounds and ranges of the
		/// bars; then keeps the scroll position in the new range.
		/// </summary>
		private void UpdateLayout()
		{
			if (m_bInLayout)
				return;
			m_bInLayout = true;

			if (!m_bBarsAdded)
			{
				m_bBarsAdded = true;
				m_Owner.Controls.Add(m_HScrollBar);
				m_Owner.Controls.Add(m_VScrollBar);
				m_Owner.Controls.Add(m_BottomRightPanel);
			}

			if (m_bAutoScroll)
				m_ScrollAreaSize = GetChildrenExtent();

			Size client = m_Owner.ClientSize;
			Margins m = m_DisplayMargin;
			int nLeft = m.Left, nTop = m.Top;
			int nWidth = Math.Max(0, client.Width - m.Left - m.Right);
			int nHeight = Math.Max(0, client.Height - m.Top - m.Bottom);
			int nBarHeight = m_HScrollBar.Height;
			int nBarWidth = m_VScrollBar.Width;

			bool bV = IsBarShown(m_VScrollBarMode, m_ScrollAreaSize.Height > nHeight);
			bool bH = IsBarShown(m_HScrollBarMode, m_ScrollAreaSize.Width > nWidth - (bV ? nBarWidth : 0));
			if (bH && !bV)
				bV = IsBarShown(m_VScrollBarMode, m_ScrollAreaSize.Height > nHeight - nBarHeight);
			m_bHasHScrollBar = bH;
			m_bHasVScrollBar = bV;

			m_DisplayRectangle = new Rectangle(nLeft, nTop,
				Math.Max(0, nWidth - (bV ? nBarWidth : 0)), Math.Max(0, nHeight - (bH ? nBarHeight : 0)));

			// The corner between two bars goes to one of them, to the corner panel, or stays
			// empty.
			bool bBoth = bH && bV;
			int nHBarWidth = m_DisplayRectangle.Width;
			int nVBarHeight = m_DisplayRectangle.Height;
			if (bBoth && m_CornerMode == ScrollContainerCornermode.FillWithHScrollBar)
				nHBarWidth = nWidth;
			if (bBoth && m_CornerMode == ScrollContainerCornermode.FillWithVScrollBar)
				nVBarHeight = nHeight;

			m_HScrollBar.SetBounds(nLeft, nTop + nHeight - nBarHeight, nHBarWidth, nBarHeight);
			m_VScrollBar.SetBounds(nLeft + nWidth - nBarWidth, nTop, nBarWidth, nVBarHeight);
			m_BottomRightPanel.SetBounds(nLeft + nWidth - nBarWidth, nTop + nHeight - nBarHeight, nBarWidth, nBarHeight);

			m_HScrollBar.Visible = bH;
			m_VScrollBar.Visible = bV;
			m_BottomRightPanel.Visible = bBoth && m_CornerMode == ScrollContainerCornermode.NoFill;
			if (bH)
				m_HScrollBar.BringToFront();
			if (bV)
				m_VScrollBar.BringToFront();
			if (m_BottomRightPanel.Visible)
				m_BottomRightPanel.BringToFront();

			m_bUpdatingBars = true;
			UpdateScrollBarRange(m_HScrollBar, m_ScrollAreaSize.Width, m_DisplayRectangle.Width);
			UpdateScrollBarRange(m_VScrollBar, m_ScrollAreaSize.Height, m_DisplayRectangle.Height);
			m_bUpdatingBars = false;

			m_bInLayout = false;

			SetScrollPosition(m_ScrollPosition);
			UpdateScrollBarValues();
		}

		private void UpdateScrollBarRange(GalrozaScrollBarBase bar, int nArea, int nDisplay)
		{
			bar.Minimum = 0;
			bar.Maximum = Math.Max(0, nArea - 1);
			if (m_bAutoCalcLargeChange)
				bar.LargeChange = Math.Max(1, nDisplay);
			if (m_bAutoCalcSmallChange)
				bar.SmallChange = Math.Max(1, nDisplay / 10);
		}

		private void UpdateScrollBarValues()
		{
			m_bUpdatingBars = true;
			m_HScrollBar.Value = -m_ScrollPosition.X;
			m_VScrollBar.Value = -m_ScrollPosition.Y;
			m_bUpdatingBars = false;
		}
		#endregion
	}
}
