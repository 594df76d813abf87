/*
 * A themed, owner-drawn list box built on the WinForms ListControl. Items live in one
 * ArrayListWithEvents of ItemInfo records, each pairing an item with its own selection flag.
 * ObjectCollection, SelectedIndexCollection and SelectedObjectCollection are views over that
 * single list. Drawing goes to an IListBoxRenderer looked up in the global Theme by ThemeItemID;
 * when that lookup fails, a built-in default registered under "Default" is used. A ScrollManager
 * owns the scroll offset that painting, hit-testing and EnsureVisible all apply to item
 * rectangles. Selection changes pass through SetSelected or SelectRange, which raise
 * SelectedIndexChanged, move the DataManager position and repaint.
 */
namespace WELTETIX.BaseControls
{
	using System;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Collections;
	using WELTETIX.BaseControls.Themes;
	using WELTETIX.BaseControls.Themes.DesignerSupport;
	using WELTETIX.Misc.Windows;
	using WELTETIX.Misc.Util;
	using System.Diagnostics;

	/// <summary>
	/// The list box control itself; Items is the property the designer opens by default and
	/// SelectedIndexChanged is its default event.
	/// </summary>
	[DefaultEvent("SelectedIndexChanged")]
	[DefaultProperty("Items")]
	public class GalrozaListBox : ListControl, IGalrozaControl, IRendererClient
	{
		#region Event
		/// <summary>
		/// Raised from OnSelectedIndexChanged, which runs whenever SetSelected, SelectRange,
		/// SetItemsCore or the item collection's RemoveAt and Clear actually change which items are
		/// selected.
		/// </summary>
		public event EventHandler SelectedIndexChanged;
		#endregion Event

		#region dynamic
		/// <summary>
		/// Passed to the renderer for the background and every row, and to the scroll bars through
		/// the scroll manager.
		/// </summary>
		private double		m_Opacity = 1.0;
		private double		m_OpacityForeground = 1.0;
		private string		m_ControlID;
		private bool		m_bRedraw = true;
		/// <summary>
		/// Key under which the renderer is looked up in the global theme; ResetRenderer falls back
		/// to "Default" when nothing is registered under it.
		/// </summary>
		private string		m_ThemeItemID = "Default";
		/// <summary>
		/// Cached renderer; it stays null until the Renderer property or ResetRenderer first fills
		/// it.
		/// </summary>
		private IListBoxRenderer
							m_Renderer;
		private SelectionMode
							m_SelectionMode = SelectionMode.One;
		private DrawMode	m_DrawMode = DrawMode.OwnerDrawFixed;
		/// <summary>
		/// Fixed row height used as the scroll small change, as the rounding step in SetBoundsCore
		/// and as the height of filler rows in OnPaint.
		/// </summary>
		private int			m_ItemHeight = 13;
		private bool		m_bIntegralHeight = true;
		/// <summary>
		/// The single backing store of ItemInfo records. ObjectCollection edits it directly, and
		/// its ListChanged event drives ItemsChanged to resize the scroll area.
		/// </summary>
		private ArrayListWithEvents	
							m_ItemInfos = new ArrayListWithEvents();
		/// <summary>
		/// Only None or FixedSingle can be stored here, because the BorderStyle setter rejects
		/// Fixed3D.
		/// </summary>
		private BorderStyle	m_BorderStyle;
		#region ScrollBarSettings
		internal ScrollManager
							m_ScrollManager;
		#endregion ScrollBarSettings
		#endregion dynamic

		#region member data
		private ObjectCollection m_ListItems;
		private SelectedIndexCollection m_SelectedIndices;
		private SelectedObjectCollection m_SelectedItems;
		/// <summary>
		/// Type-ahead buffer for HandleKeyPress; characters accumulate until a pause of more than
		/// one second, measured against m_SearchTime.
		/// </summary>
		private string			m_SearchPattern = string.Empty;
		private DateTime		m_SearchTime = DateTime.UtcNow;
		/// <summary>
		/// Index of the hot-lit row, or -1 for none. Mouse movement and selection both set it, and
		/// GetDrawItemState turns it into DrawItemState.HotLight.
		/// </summary>
		internal int			m_nHighlightedIndex = -1;
		#endregion member data

		#region constructor
		public GalrozaListBox()
		{
			// ObjectCollection reads m_ItemInfos from this instance, which its field initializer
			// has already filled. The two selected-item views wrap this same collection, so it
			// must be created first.
			m_ListItems = new ObjectCollection(this);
			m_SelectedItems = new SelectedObjectCollection(m_ListItems);
			m_SelectedIndices = new SelectedIndexCollection(m_ListItems);

			// StandardClick is set here because Mono's ListControl clears it (.NET's keeps it).
			this.SetStyle(ControlStyles.UserPaint
				| ControlStyles.StandardClick
				| ControlStyles.Selectable
				| ControlStyles.SupportsTransparentBackColor
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.Opaque, false);
			// Transparent BackColor is only accepted because SupportsTransparentBackColor was
			// enabled just above; setting it before that style would throw.
			this.BackColor = Color.Transparent;

			// The vertical bar steps one row per small change and the horizontal bar is never
			// shown. ResetRenderer later recomputes these steps from the client height.
			m_ScrollManager = new ScrollManager(this);
			m_ScrollManager.HScrollBarMode = ScrollBarMode.Never;
			m_ScrollManager.AutoCalcSmallChange = false;
			m_ScrollManager.VScrollBar.SmallChange = this.ItemHeight;
			m_ScrollManager.ScrollPositionChanged +=new ScrollPositionChangedEventHandler(OnScrollPositionChanged);

			// Mouse-wheel scrolling is handled entirely by the scroll manager.
			this.MouseWheel +=new MouseEventHandler(this.m_ScrollManager.HandleMouseWheel);
			this.KeyDown +=new KeyEventHandler(this.HandleKeyDown);
			this.KeyPress +=new KeyPressEventHandler(this.HandleKeyPress);

			// Every add, remove or replace on the backing list recomputes the scroll height and
			// repaints.
			m_ItemInfos.ListChanged += new ListChangedEventHandler(this.ItemsChanged);

			// watch for theme changes
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(this.OnThemeChanged);
		}

		/// <summary>
		/// The global theme keeps a reference to OnThemeChanged. Without this unsubscription, a
		/// disposed control would stay reachable and keep resetting its renderer on theme changes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(this.OnThemeChanged);
			}
			base.Dispose(disposing);
		}
		#endregion consturctor

		#region public properties

		#region dynamic properties
		[Category("Vendor")]
		[DefaultValue(1.0)]
		[TypeConverter(typeof(OpacityConverter))]
		public virtual double Opacity
		{
			get { return m_Opacity; }
			set
			{
				// Besides storing the value, pushes it to the scroll bars and rebuilds the
				// renderer, which ends in a synchronous Refresh.
				m_Opacity = value;
				m_ScrollManager.SetOpacity(value);
				ResetRenderer();
			}
		}

		[Category("Vendor")]
		[DefaultValue(1.0)]
		[TypeConverter(typeof(OpacityConverter))]
		public double OpacityForeground
		{
			get { return m_OpacityForeground; }
			set
			{
				m_OpacityForeground = value;
				Invalidate();
			}
		}

		[DefaultValue("")]
		public string ControlID
		{
			get { return m_ControlID; }
			set { m_ControlID = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Redraw
		{
			get { return m_bRedraw; }
			set
			{
				// Reading Handle here creates the window handle if it does not exist yet.
				m_bRedraw = value;
				// 11 = WM_SETREDRAW
				Messages.SendMessage(this.Handle, 11, value ? new IntPtr(1) : IntPtr.Zero, IntPtr.Zero);
			}
		}

		[Category("Appearance")]
		[Description("Identifies the theme of the control.")]
		[DefaultValue("Default")]
		[Editor(typeof(ThemeItemIDEditor),
			typeof(System.Drawing.Design.UITypeEditor))]
		public string ThemeItemID
		{
			get { return m_ThemeItemID; }
			set
			{
				m_ThemeItemID = value;
				ResetRenderer();
			}
		}

		public virtual Type RendererType
		{
			get { return typeof(IListBoxRenderer); }
		}

		/// <summary>
		/// Re-fetches the renderer by ThemeItemID, falling back to the default, and copies its
		/// margins to the scroll manager. When the client area has height, it derives scroll steps
		/// from it. Example: 130 px high with 13 px rows gives LargeChange 130, SmallChange 13 and
		/// VSnap 13; with OwnerDrawVariable, VSnap becomes 1 so scrolling is per pixel. It always
		/// finishes with Refresh, so each setter calling it repaints at once.
		/// </summary>
		public virtual void ResetRenderer()
		{
			m_Renderer = (IListBoxRenderer)Theme.GlobalInstance.GetObject(this.RendererType, ThemeItemID);
			if (m_Renderer == null)
			{
				this.InitializeDefaultRenderer();
			}

			m_ScrollManager.DisplayMargin = m_Renderer.Margins;

			int nClientHeight = ClientRectangle.Height;
			// Before layout the client height is 0, so the scroll steps keep their previous values
			// until a later call.
			if (nClientHeight > 0)
			{
				int nSmallChange = ItemHeight;
				m_ScrollManager.VScrollBar.LargeChange = nClientHeight;
				m_ScrollManager.VScrollBar.SmallChange = nSmallChange;
				m_ScrollManager.VSnap = (m_DrawMode == DrawMode.OwnerDrawVariable) ? 1 : nSmallChange;
			}

			this.Refresh();
		}

		public SelectionMode SelectionMode
		{
			get { return m_SelectionMode; }
			set
			{
				// Switching to One keeps only the lowest selected index and switching to None
				// clears everything. The multi modes leave existing flags as they are.
				m_SelectionMode = value;

				switch (m_SelectionMode)
				{
					case SelectionMode.One:
						// selection mode changed from None/MultiSimple/MultiExtended to One
						// reset all selections except topmost topmost selection
						int index = this.SelectedIndex;
						if (index >= 0)
						{
							// Example: with 2, 5 and 7 selected, SelectedIndex is 2, so 3 through
							// Count-1 are cleared and only 2 remains. A single
							// SelectedIndexChanged is raised for the whole batch.
							SelectRange(index + 1, m_ItemInfos.Count - 1, false);
						}
						break;

					case SelectionMode.None:
						// reset all selection
						SelectRange(0, m_ItemInfos.Count - 1, false);
						break;
				}
			}
		}

		/// <summary>
		/// The getter returns the item at the top-left point of the display area, or -1 if there is none. The
		/// setter shifts the scroll position by the item's scrolled rectangle, so that item lands
		/// at the top. Values outside 0..Count-1 are ignored.
		/// </summary>
		public int TopIndex
		{
			get
			{
				return IndexFromPoint(m_ScrollManager.DisplayRectangle.Location);
			}
			set
			{
				if ((value >= 0) && (value < this.Items.Count))
				{
					Rectangle	rcItem = GetItemRectangle(value);
					Point		ptScrollPosition = m_ScrollManager.ScrollPosition;

					// GetItemRectangle already includes the current scroll offset, so subtracting
					// the rectangle's position brings that item to the client origin. Example: if
					// scroll Y is -26 and the item's rectangle top is 39, the new scroll Y is -65.
					ptScrollPosition.Offset(-rcItem.Left, -rcItem.Top);
					m_ScrollManager.ScrollPosition = ptScrollPosition;
				}
			}
		}

		public bool ScrollAlwaysVisible
		{
			// Reports true only for Always, so both Auto and Never read as false, and setting
			// false selects Auto.
			get { return m_ScrollManager.VScrollBarMode == ScrollBarMode.Always; }
			set { m_ScrollManager.VScrollBarMode = value ? ScrollBarMode.Always : ScrollBarMode.Auto; }
		}

		[DefaultValue(BorderStyle.None)]
		public new BorderStyle BorderStyle
		{
			get { return m_BorderStyle;	}
			set	
			{
				// Only None and FixedSingle are allowed. FixedSingle gives the renderer a 1-pixel
				// margin on each side, and ResetRenderer then passes the margins to the scroll
				// manager.
				if (value == BorderStyle.Fixed3D)
				{
					throw new NotSupportedException("GalrozaListBox does not support BorderStyle.Fixed3D");
				}
				
				m_BorderStyle = value;
				Renderer.Margins = (m_BorderStyle == BorderStyle.None) ? new Margins(0, 0, 0, 0) : new Margins(1, 1, 1, 1);

				ResetRenderer();
			}
		}

		[DefaultValue(DrawMode.OwnerDrawFixed)]
		public DrawMode DrawMode
		{
			get { return m_DrawMode; }
			set
			{
				// OwnerDrawVariable makes ResetRenderer snap scrolling per pixel, and it turns off
				// the row rounding in SetBoundsCore.
				m_DrawMode = value;
				ResetRenderer();
			}
		}

		[DefaultValue(13)]
		public virtual int ItemHeight
		{
			get { return m_ItemHeight; }
			set 
			{
				// OnFontChanged also sets this to Font.Height. ResetRenderer then updates the
				// scroll steps from the new value.
				m_ItemHeight = value;
				ResetRenderer();
			}
		}

		[DefaultValue(true)]
		public bool IntegralHeight
		{
			get { return m_bIntegralHeight; }
			set
			{
				// Read only in SetBoundsCore, so a change takes effect at the next bounds change
				// rather than immediately.
				m_bIntegralHeight = value;
				ResetRenderer();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PreferredHeight
		{
			// Assumes every row is as tall as row 0; for example, 20 items at 13 px give 260.
			// ItemsChanged uses this as the scroll area height.
			get { return GetItemHeight(0) * Items.Count; }
		}

		[Localizable(true)]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor",
			typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ObjectCollection Items
		{
			get { return m_ListItems; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SelectedObjectCollection SelectedItems
		{
			get { return m_SelectedItems; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public  SelectedIndexCollection SelectedIndices
		{
			get { return m_SelectedIndices; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override int SelectedIndex
		{
			// Linear scan that returns the lowest selected index, or -1 when nothing is selected.
			// In multi-select modes this hides any higher selections.
			get 
			{
				int i;
				int c;

				for (i = 0, c = m_ListItems.Count; i < c; i++)
				{
					if (m_ListItems.GetSelected(i) == true)
					{
						return i;
					}
				}

				return -1;
			}

			set
			{
				// A negative value clears every selection. A non-negative one goes through
				// SetSelected, which throws for an index past the end or when SelectionMode is
				// None.
				if (value >= 0)
				{
					SetSelected(value, true);
				}
				else
				{
					SelectRange(0, m_ItemInfos.Count - 1, false);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object SelectedItem
		{
			get
			{
				int i = this.SelectedIndex;
				if (i < 0)
				{
					return null;
				}
				return Items[i];
			}
		}

		[DefaultValue(false)]
		public bool MultiColumn
		{
			get { return false; }
			set { Debug.Assert(false, "Setting of 'MultiColumn' not supported yet."); }
		}

		public bool Sorted
		{
			get { return false; }
			set { Debug.Assert(false, "Sorting of 'GalrozaListBox' not supported yet."); }
		}
		#endregion dynamic properties
		#endregion public properties

		#region public methods
		/// <summary>
		/// Pairs with EndUpdate. The flag is a plain bool, so nested calls are not counted: the
		/// first EndUpdate re-enables drawing.
		/// </summary>
		public void BeginUpdate()
		{
			this.Redraw = false;
		}

		public void EndUpdate()
		{
			// Drawing was suppressed while the flag was off, so invalidations made during the
			// update must be repainted here.
			this.Redraw = true;
			this.Refresh();
		}

		/// <summary>
		/// Uses the DisplayMember property of the item when it yields a non-null value, otherwise
		/// the item's own ToString. Items must therefore not be null, and an out-of-range index
		/// throws from the backing ArrayList.
		/// </summary>
		public string GetItemText(int nIndex)
		{
			object item = Items[nIndex];
			
			// get via 'DisplayMember' property if available
			string propertyName = this.DisplayMember;
			if (propertyName != null)
			{
				object propertyVal = Properties.GetProperty(item, propertyName);
				if (propertyVal != null)
				{
					return propertyVal.ToString();
				}
			}
			
			// otherwise simple .ToString()
			return item.ToString();
		}

		// FindString:
		//   same as FindStringExact except that it finds strings that begin with a specified string as opposed
		//   to exact match . Prefix is the string that is to be searched for (case insensitive).
		public int FindString(string s)
		{
			return FindString(s, -1);
		}

		/// <summary>
		/// Compares lower-cased text with the current culture. The search starts right after
		/// nIndexBeforeStart and does not wrap, returning -1 when nothing matches. Example: items
		/// "Apple", "apricot", "Banana" with FindString("AP", 0) return 1.
		/// </summary>
		public int FindString(string s, int nIndexBeforeStart)
		{
			s = s.ToLower();
			for (int i = nIndexBeforeStart + 1, c = Items.Count; i < c; i++)
			{
				if (GetItemText(i).ToLower().StartsWith(s))
				{
					return i;
				}
			}

			return -1;
		}

		// FindStringExact:
		//   getting index of item (case insensitive) from specified start position.
		public int FindStringExact(string s)
		{
			return FindStringExact(s, -1);
		}

		/// <summary>
		/// Same scan as FindString but needs the whole lower-cased text to match; for example,
		/// "banana" matches "Banana" but "ban" does not.
		/// </summary>
		public int FindStringExact(string s, int nIndexBeforeStart)
		{
			s = s.ToLower();
			for (int i = nIndexBeforeStart + 1, c = Items.Count; i < c; i++)
			{
				if (GetItemText(i).ToLower().Equals(s))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Height comes from the renderer's rectangle, so variable row heights are entirely the
		/// renderer's decision.
		/// </summary>
		public virtual int GetItemHeight(int i)
		{
			return (GetItemRectangle(i).Height);
		}

		public void SetSelected(int nIndex, bool bValue)
		{
			// The range check runs before the mode check, so a bad index throws
			// ArgumentOutOfRangeException even in None mode.
			if ((nIndex < 0) || (nIndex >= Items.Count))
			{
				throw new ArgumentOutOfRangeException("nIndex", nIndex, "Specified argument was out of the range of valid values.");
			}

			if (bValue && m_SelectionMode == SelectionMode.None)
			{
				throw new InvalidOperationException("ListBoxInvalidSelectionMode");
			}

			// Re-selecting an already selected item, or clearing an unselected one, raises no
			// event and does not repaint.
			if (m_ListItems.GetSelected(nIndex) != bValue)
			{
				// if SelectionMode is set to One, make sure that only this item is selected
				if (bValue && m_SelectionMode == SelectionMode.One)
				{
					// Clears the current lowest selection, which in One mode is the only one,
					// before the new item is flagged.
					int nCurIndex = this.SelectedIndex;
					if (nCurIndex >= 0)
					{
						m_ListItems.SetSelected(nCurIndex, false);
					}
				}

				m_ListItems.SetSelected(nIndex, bValue);
				OnSelectedIndexChanged(EventArgs.Empty);
				Invalidate();
			}

			// if item was just selected, set it to 'Highlighted'
			if (bValue == true)
			{
				m_nHighlightedIndex = this.SelectedIndex;
			}
		}

		public bool GetSelected(int nItem)
		{
			return m_ListItems.GetSelected(nItem);
		}

		// as opposed to .GetItemBounds(x) which returns client coordinates
		// this method returns client coordinates adjusted by virtual scroll offset
		public Rectangle GetItemRectangle(int nItem)
		{
			Rectangle rc = this.Renderer.GetItemRectangle(this.DisplayRectangle, this.Items, nItem);

			rc.Offset(m_ScrollManager.ScrollPosition);
			// While the vertical bar is shown, rows are narrowed by its width so they are not
			// drawn under it.
			if (m_ScrollManager.HasVScrollBar)
			{
				rc.Width -= m_ScrollManager.VScrollBar.Width;
			}

			return rc;
		}

		/// <summary>
		/// Walks the rows, adding up their heights from the scroll Y offset, and returns the first
		/// row whose band contains pt.Y and whose bottom lies below the display top. Example:
		/// scroll Y -26, 13 px rows, display top 0 and pt.Y 5 give bands -26..-13, -13..0 and
		/// 0..13, so the result is 2. The X coordinate only matters for the display-rectangle test,
		/// and the cost grows linearly with the item count.
		/// </summary>
		public virtual int IndexFromPoint(Point pt)
		{
			// shortcut: an empty list can't ever point to item
			if (this.Items.Count == 0)
			{
				return -1;
			}

			Rectangle rcDisplay = m_ScrollManager.DisplayRectangle;
			if (rcDisplay.Contains(pt) == false)
			{
				return -1;
			}

			// sum of all item heights from first listbox item to mouse pointer
			int nOffset = m_ScrollManager.ScrollPosition.Y;
			// mouse pointer offset
			int nPos = pt.Y;
			// first visible listbox offset
			int nTop = rcDisplay.Top;

			int i;
			int c;
			for (i = 0, c = this.Items.Count; i < c; i++)
			{
				// item height
				int nHeight = GetItemHeight(i);
				// check whether this item is visible and if the mouse pointer is within the item bounds
				if (((nOffset + nHeight) > nTop) && (nPos >= nOffset) && (nPos < (nOffset + nHeight)))
				{
					return i;
				}
				// next item height start 
				nOffset += nHeight;
			}

			return -1;
		}

		public virtual int IndexFromPoint(int x, int y)
		{
			return IndexFromPoint(new Point(x, y));
		}
		#endregion public methods

		#region methods, system overridden
		#region event dispatcher
		/// <summary>
		/// Draws the background, then rows from the first one reaching below the display top until
		/// the running top t passes the display bottom. t is tracked separately from the
		/// rectangles. Any space left is filled with empty rows that use the last row's size, state
		/// None and null text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			IListBoxRenderer renderer = this.Renderer;

			renderer.Draw(e, this.ClientRectangle, this.State, this.Opacity);

			Rectangle rcDisplay = m_ScrollManager.DisplayRectangle; 

			int nTop = rcDisplay.Top;
			int nBottom = rcDisplay.Bottom;

			int l = rcDisplay.Left;
			// first item top
			int t = nTop + m_ScrollManager.ScrollPosition.Y;
			int w = rcDisplay.Width;
			int h = m_ItemHeight;
			Rectangle rc = new Rectangle(l, t, w, h);

			int i = 0;
			int c;
			for (c = this.Items.Count; i < c; i++)
			{
				rc = GetItemRectangle(i);
				h = rc.Height;
				l = rc.Left;
				w = rc.Width;
	
				// Rows scrolled entirely above the display are skipped, but their heights still
				// advance t.
				if (t + h > nTop)
				{
					DrawItemEventArgs itm = new DrawItemEventArgs(e.Graphics, 
						this.Font, 
						rc, 
						i,
						GetDrawItemState(rc, i));
					renderer.DrawItem(
						itm,
						rc,
						this.State, 
						this.Opacity,
						GetItemText(itm.Index));
				}
				if ((t += h) >= nBottom)
				{
					break;
				}
			}

			// Filler rows carry indices continuing past the last item, for example Count, Count+1
			// and so on, so the renderer must not treat them as items.
			while (t < nBottom)
			{
				rc.Y = t;
				renderer.DrawItem(
					new DrawItemEventArgs(e.Graphics, 
						this.Font, 
						rc, 
						i++, 
						DrawItemState.None),
						rc,
						this.State, 
					this.Opacity,
					null);
				t += h;
			}
		}

		// notify listbox parent that the selected index has changed
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// The event is raised first, and only then is the bound CurrencyManager moved to the
			// new SelectedIndex, which is -1 when nothing is selected.
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}

			if (this.DataManager != null)
			{
				this.DataManager.Position = this.SelectedIndex;
			}
		}

		protected override void OnClick(EventArgs e)
		{
			// if nothing is marked as selectable, no further event check is needed
			if (m_SelectionMode != SelectionMode.None)
			{
				// Click carries no coordinates, so the current cursor position is converted to
				// client space instead.
				Point pointToClient = PointToClient(Control.MousePosition);

				int nIndex = IndexFromPoint(pointToClient);
				if (nIndex >= 0)
				{
					// In One mode a click always selects. In the multi modes it toggles, so
					// clicking a selected item deselects it.
					bool bNewValue = (m_SelectionMode == SelectionMode.One) || (!this.GetSelected(nIndex));
					SetSelected(nIndex, bNewValue);
				}
			}
			
			base.OnClick(e);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// every time the user opts to use the updown, set the focus to allow for key strokes
			this.Focus();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			int nIndex = IndexFromPoint(new Point(e.X, e.Y));

			// highlight the current item
			if ((nIndex >= 0) && (nIndex != m_nHighlightedIndex))
			{
				m_nHighlightedIndex = nIndex;
				this.Invalidate();
			}
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e) 
		{
			// empty lists can't have selection made
			if (this.Items.Count == 0)
			{
				return;
			}

			// Only SelectionMode.One navigates. Matching is on KeyData, which includes modifiers,
			// so Shift+Down matches no case here.
			if (m_SelectionMode == SelectionMode.One) 
			{
				switch(e.KeyData) 
				{
					// next item
					case Keys.Right:
					case Keys.Down:
					{
						// GetSourceIndex returns -1 when nothing is selected, so Down then selects
						// row 0, while Up computes -2 and does nothing.
						int nSelIndex = this.GetSourceIndex() + 1;
						// don't allow wrap around when the last item is selected
						if (nSelIndex >= m_ItemInfos.Count)
						{
							break;
						}

						this.SetSelected(nSelIndex, true);
						this.EnsureVisible(nSelIndex);
					}
					break;

					// previous item
					case Keys.Left:
					case Keys.Up:
					{
						int nSelIndex = this.GetSourceIndex() - 1;
						// don't allow wrap around when the first item is selected
						if (nSelIndex < 0)
						{
							break;
						}

						this.SetSelected(nSelIndex, true);
						this.EnsureVisible(nSelIndex);
					}
					break;

					// page down
					case Keys.PageDown:
					{
						// Moves one page of whole rows and clamps at the last item. Example: 100
						// items, index 10 and 7 visible rows select 17; from index 95 it stops at
						// 99.
						int nSelIndex = Math.Max(0, Math.Min(this.Items.Count - 1, GetSourceIndex() + this.GetVisibleItemCount()));
						SetSelected(nSelIndex, true);
						EnsureVisible(nSelIndex);
					}
					break;

					// page up
					case Keys.PageUp:
					{
						// Clamped at 0; with nothing selected, -1 - 7 becomes 0.
						int nSelIndex = Math.Max(0, GetSourceIndex() - GetVisibleItemCount());
						SetSelected(nSelIndex, true);
						EnsureVisible(nSelIndex);
					}
					break;

					case Keys.End:
					{
						if (this.Items.Count > 0)
						{
							this.SelectedIndex = this.Items.Count - 1;
						}
						// Home and End scroll fully to the top or bottom instead of calling
						// EnsureVisible on the chosen row.
						this.m_ScrollManager.ScrollBottom();
					}
					break;

					case Keys.Home:
					{
						if (this.Items.Count > 0)
						{
							this.SelectedIndex = 0;
						}
						this.m_ScrollManager.ScrollTop();
					}
					break;
				}
			}
			else if (m_SelectionMode == SelectionMode.MultiSimple)
			{
				// galroza controls don't support multiple selection, yet
				Debug.Assert(false, "Selection mode 'MultiSimple' not supported.");
			}
			else if (m_SelectionMode == SelectionMode.MultiExtended)
			{
				// galroza controls don't support multiple selection, yet
				Debug.Assert(false, "Selection mode 'MultiExtended' not supported.");
			}
		}

		/// <summary>
		/// Type-ahead: the typed character extends the pattern, and the search starts at the
		/// selected row itself so that a longer pattern can keep the same match. If nothing matches
		/// from there on, it searches again from the top. Example: with "cat", "cow", "dog" and
		/// "cow" selected, typing "c" then "o" within a second keeps "cow".
		/// </summary>
		internal void HandleKeyPress(object sender, KeyPressEventArgs e) 
		{
			DateTime now = DateTime.UtcNow;
			#region timeout?
			if ((now - m_SearchTime).TotalMilliseconds > 1000)
			{
				m_SearchPattern = string.Empty;
			}
			m_SearchTime = now;
			#endregion timeout

			m_SearchPattern = m_SearchPattern + e.KeyChar;

			// get index of search pattern
			int	nFoundIndex = GetSourceIndex() - 1;
			// With row 0 or nothing selected, the value here is -1 or less, so the search below
			// runs from the top directly.
			if (nFoundIndex >= 0)
			{
				nFoundIndex = this.FindString(m_SearchPattern, nFoundIndex);
			}
			if (nFoundIndex < 0)
			{
				nFoundIndex = this.FindString(m_SearchPattern);
			}

			#region pattern found
			// SetSelected throws when SelectionMode is None, so a match in that mode raises
			// InvalidOperationException.
			if (nFoundIndex >= 0)
			{
				// select item
				this.SetSelected(nFoundIndex, true);
				// scroll item into view
				this.EnsureVisible(nFoundIndex);
			}
			#endregion pattern found
		}

		/// <summary>
		/// Overridable starting point for keyboard navigation and type-ahead; by default it is the
		/// lowest selected index.
		/// </summary>
		protected virtual int GetSourceIndex()
		{
			return this.SelectedIndex;
		}

		#region IsInputKey
		/// <summary>
		/// Claims arrows, paging keys and unmodified letters as input keys, so the form does not
		/// use them for its own navigation. With a modifier, Shift+A for example, the value lies
		/// outside Keys.A..Keys.Z and falls back to the base rule.
		/// </summary>
		protected override bool IsInputKey(Keys k)
		{
			switch (k)
			{
				case Keys.Up: 
				case Keys.Down: 
				case Keys.Left: 
				case Keys.Right: 
				case Keys.Home: 
				case Keys.End: 
				case Keys.PageUp: 
				case Keys.PageDown: 
					return true;
			}
			if (k >= Keys.A && k <= Keys.Z)
			{
				return true;
			}
			return base.IsInputKey(k);
		}
		#endregion IsInputKey

		// scroll so that specified item index is visible
		public virtual void EnsureVisible(int i)
		{
			// get display 
			Rectangle rcDisplay = m_ScrollManager.DisplayRectangle;
			// get item rect
			Rectangle rcItem = GetItemRectangle(i);

			// item falls/is below display area
			if (rcItem.Bottom > rcDisplay.Bottom)
			{
				Point ptScrollPosition = m_ScrollManager.ScrollPosition;
				ptScrollPosition.Offset(rcDisplay.Right - rcItem.Right, 
					rcDisplay.Bottom - rcItem.Bottom);
				m_ScrollManager.ScrollPosition = ptScrollPosition;
			}
				// item falls/is above display area
			else if (rcItem.Top < rcDisplay.Top)
			{
				Point ptScrollPosition = m_ScrollManager.ScrollPosition;
				ptScrollPosition.Offset(-rcItem.Left, -rcItem.Top);
				m_ScrollManager.ScrollPosition = ptScrollPosition;
			}
		}
		#endregion event dispatcher

		#region ListControl members
		/// <summary>
		/// No per-item data is cached, so there is nothing to refresh.
		/// </summary>
		protected override void RefreshItem(int nIndex)
		{
			// no caching supported
		}

		protected override void SetItemCore(int nIndex, object value)
		{
			// The collection's indexer creates a fresh ItemInfo, so the replaced item loses its
			// selection flag without raising SelectedIndexChanged.
			this.m_ListItems[nIndex] = value;
			Invalidate();
		}

		// The function goes on to set up the data members and to raise the change events.
		protected override void SetItemsCore(IList value)
		{
			// Selection flags live on the ItemInfo records, so clearing drops them all and the new
			// items start unselected. The event is raised only if something had been selected. The
			// internal methods skip the DataSource check that the public ones apply.
			bool bIndexChanged = this.SelectedIndex >= 0;
			m_ListItems.ClearInternal();

			ICollection collection = value;
			if (collection != null)
			{
				m_ListItems.AddRangeInternal(collection);
			}

			if (bIndexChanged)
			{
				OnSelectedIndexChanged(EventArgs.Empty);
				Invalidate();
			}
		}
		#endregion ListControl members

		#region Control members
		// When matching against the system settings, IntegralHeight is taken into account
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Rounds the height down to whole rows and then adds the renderer's top and bottom
			// margins. Example: 100 px with 13 px rows and 1 px margins gives 91 + 2 = 93.
			// Applying it again to 93 gives 93 again, so repeated layout is stable.
			if (m_bIntegralHeight && (m_DrawMode != DrawMode.OwnerDrawVariable))
			{
				height -= (height % this.ItemHeight);

				// add borders and backgrounds
				Margins margins = this.Margins;
				height += margins.Top + margins.Bottom;
			}
			
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Row height follows the font height, and ResetRenderer then updates the scroll steps.
			this.ItemHeight = Font.Height;
		}
		#endregion Control members
		#endregion methods, system overridden

		#region methods, inherited from BaseControl
		#region methods, protected
		// returns the number of visible items
		protected virtual int GetVisibleItemCount()
		{
			// Counts whole rows of row 0's height that fit in the display; for example, 100 / 13
			// gives 7. Page Up and Page Down use this as their step.
			return m_ScrollManager.DisplayRectangle.Height / GetItemHeight(0);
		}
		#endregion methods, protected
		#region event dispatcher, protected
		// to make listbox update it's items
		protected override void OnDataSourceChanged(EventArgs e)
		{
			// recollect items (probably the collection our property .Items refers to has changed)
			RefreshItems();

			base.OnDataSourceChanged(e);
		}

		protected override void OnDisplayMemberChanged(EventArgs e)
		{
			base.OnDisplayMemberChanged(e);
			// Acts only when bound and the handle exists. It re-reads the items and re-selects the
			// currency position, unless selection is disabled.
			if (this.DataManager != null && this.IsHandleCreated) 
			{
				RefreshItems();
				if (this.SelectionMode != SelectionMode.None)
				{
					this.SelectedIndex = DataManager.Position;
				}
			}
		}

		protected override void OnSelectedValueChanged(EventArgs e)
		{
			base.OnSelectedValueChanged(e);
		}
		#endregion event dispatcher, protected
		#region helper, protected
		/// <summary>
		/// Tries the renderer registered under "Default" for RendererType. If none exists, it
		/// builds one and registers it, so later controls of the same renderer type get that same
		/// instance.
		/// </summary>
		protected virtual void InitializeDefaultRenderer()
		{
			string kPath = "Default";	// path to the default skin
			ITheme theme = Theme.GlobalInstance;
			m_Renderer = (IListBoxRenderer)theme.GetObject(this.RendererType, kPath);
			if (m_Renderer == null)
			{
				m_Renderer = OnCreateDefaultRenderer();
				theme.SetObject(this.RendererType, kPath, m_Renderer);
			}
		}

		/// <summary>
		/// Fallback look built from system colors: a framed background, solid grey rows, and
		/// Highlight colors for ControlState.Down. Subclasses can override it to supply another
		/// fallback.
		/// </summary>
		protected virtual IListBoxRenderer OnCreateDefaultRenderer()
		{
			ListBoxRenderer	renderer = new ListBoxRenderer();
			
			// background settings
			renderer.Background.Style = AreaRendererStyle.Frame;
			renderer.Background.SetColor(ControlState.Normal, Color.FromKnownColor(KnownColor.WindowFrame));
			renderer.Background.SetAlternateColor(ControlState.Normal, Color.FromKnownColor(KnownColor.Window));

			// item background settings
			renderer.ItemBackground.Style = AreaRendererStyle.SolidColor;
			renderer.ItemBackground.SetColor(ControlState.Normal, Color.FromArgb(0xF0, 0xF0, 0xF0));
			renderer.ItemBackground.SetColor(ControlState.Down, Color.FromKnownColor(KnownColor.Highlight));

			// text settings
			renderer.TextRenderer.SetTextColor(ControlState.Normal, Color.FromKnownColor(KnownColor.WindowText));
			renderer.TextRenderer.SetTextColor(ControlState.Down, Color.FromKnownColor(KnownColor.HighlightText));

			return renderer;
		}

		/// <summary>
		/// Lazily creates the default renderer on first access, so painting and layout work even
		/// before any theme lookup.
		/// </summary>
		protected IListBoxRenderer Renderer
		{
			// creating a default style if it does not already exist
			get
			{
				if (m_Renderer == null)
				{
					InitializeDefaultRenderer();
				}

				return m_Renderer;
			}
		}

		protected ControlState State
		{
			// Only two states are produced: Disabled when the control is disabled, otherwise
			// Normal.
			get
			{
				if (!this.Enabled)
				{
					return ControlState.Disabled;
				}

				return ControlState.Normal;
			}
		}
		#endregion helper, protected
		#region event dispatcher, private
		// some theme property has changed
		private void OnThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			// type unknown or to this renderer used?
			if ((e.Type != null) && (e.Type != this.RendererType))
			{
				return;
			}

			ResetRenderer();
		}

		/// <summary>
		/// Flags combine; for example, a selected row under the mouse gets Selected | HotLight.
		/// </summary>
		private DrawItemState GetDrawItemState(Rectangle rc, int i)
		{
			DrawItemState state = DrawItemState.None;

			if (GetSelected(i))
			{
				state |= DrawItemState.Selected;
			}

			if (i == m_nHighlightedIndex)
			{
				state |= DrawItemState.HotLight;
			}

			return state;
		}

		private void SelectedIndicesChanged(object sender, ListChangedEventArgs e)
		{
			OnSelectedIndexChanged(EventArgs.Empty);
			Invalidate();
		}

		/// <summary>
		/// Keeps the scroll width and sets the height to PreferredHeight after every list change,
		/// then repaints.
		/// </summary>
		private void ItemsChanged(object sender, ListChangedEventArgs e)
		{
			m_ScrollManager.ScrollAreaSize = 
				new Size(m_ScrollManager.ScrollAreaSize.Width, this.PreferredHeight);
			Invalidate();
		}

		// sets the specified range of items to the specified value
		private int SelectRange(int iFirst, int iLast, bool bVal)
		{
			int nChanges = 0;

			while (iFirst <= iLast)
			{
				if (m_ListItems.GetSelected(iFirst) != bVal)
				{
					m_ListItems.SetSelected(iFirst, bVal);
					++nChanges;
				}

				++iFirst;
			}

			if (nChanges > 0)
			{
				OnSelectedIndexChanged(EventArgs.Empty);
				this.Invalidate();
			}

			return nChanges;
		}

		private void OnScrollPositionChanged(object sender, ScrollPositionChangedEventArgs e)
		{
			// scroll position has changed
			Refresh();
		}
		#endregion event dispatcher, private

		/// <summary>
		/// Copies the items of a data source that is an IList. Any other data source leaves the
		/// list empty. No selection event is raised here.
		/// </summary>
		private void RefreshItems()
		{
			Items.ClearInternal();

			IList list = this.DataSource as IList;
			if (list != null)
			{
				int i, c;
				for (i = 0, c = list.Count; i < c; i++)
				{
					Items.AddInternal(list[i]);
				}
			}
		}

		private void CheckNoDataSource() 
		{
			if (this.DataSource != null) 
			{
				throw new ArgumentException("Write access to items denied: DataSource locks items");
			}
		}

		/// <summary>
		/// Read by SetBoundsCore to add the border space after rounding the height.
		/// </summary>
		internal Margins Margins
		{
			get { return Renderer.Margins; }
		}
		#endregion methods, inherited from BaseControl

		#region internal classes
		/// <summary>
		/// IList view over the owner's m_ItemInfos; its indices are the item indices. Public
		/// mutators throw while a DataSource is set. Every change lands in the shared list, whose
		/// ListChanged event resizes the scroll area.
		/// </summary>
		public class ObjectCollection : IList
		{
			#region stuff for auto-generated enumerator
			/// <summary>
			/// Reads the live list by index, so Current always reflects the item at that position
			/// at the moment it is read.
			/// </summary>
			private class Enumerator : IEnumerator
			{
				private ObjectCollection m_Items;
				private int m_nIndex = -1;

				public Enumerator(ObjectCollection c)
				{
					m_Items = c;
				}

				public void Reset()
				{
					m_nIndex = -1;
				}

				public object Current
				{
					get { return m_Items[m_nIndex]; }
				}

				public bool MoveNext()
				{
					return (++m_nIndex < m_Items.Count);
				}
			}
			#endregion stuff for auto-generated enumerator

			private GalrozaListBox m_Owner;			// owning listbox
			private ArrayList m_Items;				// modifications are done directly on listbox's information array

			#region Constructor
			public ObjectCollection(GalrozaListBox owner)
			{
				m_Owner = owner;
				// modifications are done directly on listbox's information array
				m_Items = m_Owner.m_ItemInfos;
			}
			#endregion Constructor

			/// <summary>
			/// Reads or writes only the flag; the owner's SetSelected and SelectRange raise the
			/// event and repaint.
			/// </summary>
			public bool GetSelected(int nIndex)
			{
				return ((ItemInfo)m_Items[nIndex]).m_bSelected;
			}

			public void SetSelected(int nIndex, bool bValue)
			{
				ItemInfo item = (ItemInfo)m_Items[nIndex];
				if (item.m_bSelected != bValue)
				{
					item.m_bSelected = bValue;
				}
			}

			public void AddRange(ICollection items)
			{
				m_Owner.CheckNoDataSource();
				AddRangeInternal(items);
			}

			// throws if DataSource is set
			#region IList
			public bool IsReadOnly
			{
				get { return false; }
			}

			public object this[int nIndex]
			{
				get { return ((ItemInfo)m_Items[nIndex]).m_Item; }
				// Replacing an item creates a new, unselected record. This path neither checks the
				// DataSource nor raises a selection event.
				set 
				{
					m_Items[nIndex] = new ItemInfo(value); 
				}
			}

			/// <summary>
			/// The selection flag is read before removal, so the event is raised only when a
			/// selected item disappears. Later items shift down by one index.
			/// </summary>
			public void RemoveAt(int nIndex)        
			{
				m_Owner.CheckNoDataSource();
				bool bSelected = m_Owner.GetSelected(nIndex);
				m_Items.RemoveAt(nIndex);
				if (bSelected)
				{
					m_Owner.OnSelectedIndexChanged(EventArgs.Empty);
				}
			}

			public void Insert(int nIndex, object value)
			{
				m_Owner.CheckNoDataSource();
				m_Items.Insert(nIndex, new ItemInfo(value));
			}
			
			public void Remove(object value)
			{
				m_Owner.CheckNoDataSource();
				int nIndex = IndexOf(value);
				if (nIndex >= 0)
				{
					RemoveAt(nIndex);
				}
			}

			public bool Contains(object value)
			{
				return (IndexOf(value) >= 0);
			}

			public void Clear()
			{
				m_Owner.CheckNoDataSource();
				// Captures whether anything was selected before clearing, because afterwards no
				// flags exist to check.
				bool bIndexChanged = (m_Owner.SelectedIndex >= 0);
				ClearInternal();
				if (bIndexChanged)
				{
					m_Owner.OnSelectedIndexChanged(EventArgs.Empty);
				}
			}

			/// <summary>
			/// Compares with Equals on the stored items and returns the first match, or -1.
			/// </summary>
			public int IndexOf(object value)
			{
				int nCount = m_Items.Count;
				for (int i = 0; i < nCount; i++)
				{
					if (this[i].Equals(value))
					{
						return i;
					}
				}

				return -1;
			}
			
			public int Add(object value)
			{
				m_Owner.CheckNoDataSource();
				// Returns the new item's index as reported by ArrayList.Add.
				return m_Items.Add(new ItemInfo(value));
			}

			public bool IsFixedSize
			{
				get { return false; }
			}
			#endregion IList

			#region ICollection
			public bool IsSynchronized
			{
				get { return m_Items.IsSynchronized; }
			}

			public int Count
			{
				get { return m_Items.Count; }
			}

			/// <summary>
			/// Copies the items themselves, not their ItemInfo records, in list order starting at
			/// nIndex.
			/// </summary>
			public void CopyTo(Array array, int nIndex)
			{
				foreach (object obj in this)
				{
					array.SetValue(obj, nIndex++);
				}
			}
			
			public object SyncRoot
			{
				get { return m_Items.SyncRoot; }
			}
			#endregion ICollection

			public IEnumerator GetEnumerator()
			{
				return new Enumerator(this);
			}

			// Remove items without throwing if this.DataSource is not null
			internal void ClearInternal()
			{
				m_Items.Clear();
			}

			/// <summary>
			/// Each item gets a new unselected record.
			/// </summary>
			internal void AddRangeInternal(ICollection items)
			{
				foreach (object obj in items)
				{
					m_Items.Add(new ItemInfo(obj));
				}
			}

			internal void AddInternal(object obj)
			{
				m_Items.Add(new ItemInfo(obj));
			}
		}

		/// <summary>
		/// Read-only base for the selection views. It stores no list of its own and rescans the
		/// selection flags on each access, so Count and the indexer cost linear time and always
		/// reflect the current state. Every mutator throws NotSupportedException.
		/// </summary>
		public abstract class SelectedCollection : IList
		{
			#region stuff for auto-generated enumerator
			public abstract IEnumerator GetEnumerator();
			#endregion stuff for auto-generated enumerator

			protected ObjectCollection m_Items;			// item collection

			#region Constructor
			public SelectedCollection(ObjectCollection Items)
			{
				m_Items = Items;
			}
			#endregion Constructor

			#region IList
			public object this[int nIndex]
			{
				get
				{
					// An index past the last selected item maps to -1, and the item indexer then
					// throws ArgumentOutOfRangeException.
					return m_Items[GetSelectedItemIndex(nIndex)];
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public void RemoveAt(int nIndex)        
			{
				throw new NotSupportedException();
			}

			public void Insert(int nIndex, object value)
			{
				throw new NotSupportedException();
			}
			
			public void Remove(object value)
			{
				throw new NotSupportedException();
			}

			public bool Contains(object value)
			{
				return (IndexOf(value) >= 0);
			}

			/// <summary>
			/// Matches items by reference, unlike ObjectCollection.IndexOf, which uses Equals.
			/// Selected indices are matched by value.
			/// </summary>
			public int IndexOf(object o)
			{
				// Count is read once before the loop, but each indexed lookup rescans the flags,
				// so a search costs quadratic time in the item count.
				for (int i = 0, c = Count; i < c; i++)
				{
					if ((this is SelectedIndexCollection) ? ((o is int) && ((int)o == GetSelectedItemIndex(i))) : (o == this[i]))
					{
						return i;
					}
				}

				return -1;
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}
			
			public int Add(object o)
			{
				throw new NotSupportedException();
			}

			public bool IsFixedSize
			{
				get { return false; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public int Count
			{
				get 
				{ 
					// Counts the flags on every call; nothing is cached.
					int nCount = 0;

					for (int i = m_Items.Count - 1; i >= 0; --i)
					{
						if (m_Items.GetSelected(i))
						{
							++nCount;
						}
					}

					return nCount;
				}
			}
			#endregion IList

			#region ICollection
			public void CopyTo(Array array, int nIndex)
			{
				foreach (object o in this)
				{
					array.SetValue(o, nIndex++);
				}
			}
			
			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return this; }
			}
			#endregion ICollection

			/// <summary>
			/// Maps the nth selected item to its item index by counting down. Example: with flags
			/// on 1, 4 and 6, asking for 1 skips item 1 and returns 4; asking for 3 returns -1.
			/// </summary>
			protected int GetSelectedItemIndex(int nSelIndex)
			{
				for (int i = 0, c = m_Items.Count; i < c; i++)
				{
					if (m_Items.GetSelected(i))
					{
						if (nSelIndex == 0)
						{
							return i;
						}
						--nSelIndex;
					}
				}

				return -1;
			}
		}

		/// <summary>
		/// Selection view whose elements are item indices (ints) rather than items.
		/// </summary>
		public class SelectedIndexCollection : SelectedCollection
		{
			#region stuff for auto-generated enumerator
			private class Enumerator : IEnumerator
			{
				private ObjectCollection m_Items;
				private int m_nIndex = -1;
				private int m_nSelIndex = -1;

				public Enumerator(ObjectCollection items)
				{
					m_Items = items;
				}

				public void Reset()
				{
					m_nIndex = m_nSelIndex = -1;
				}

				public object Current
				{
					get { return m_nIndex; }
				}

				/// <summary>
				/// Advances to the next flagged item; Current then returns that item's index.
				/// </summary>
				public bool MoveNext()
				{
					while (++m_nIndex < m_Items.Count)
					{
						if (m_Items.GetSelected(m_nIndex))
						{
							++m_nSelIndex;
							return true;
						}
					}

					return false;
				}
			}
			#endregion stuff for auto-generated enumerator

			#region Constructor
			public SelectedIndexCollection(ObjectCollection Items) : base(Items)
			{
			}
			#endregion Constructor

			/// <summary>
			/// Hides the base indexer so callers get the item index as an int instead of the item.
			/// </summary>
			public new int this[int nIndex]
			{
				get
				{
					return GetSelectedItemIndex(nIndex);
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public override IEnumerator GetEnumerator()
			{
				return new Enumerator(m_Items);
			}
		}

		/// <summary>
		/// Selection view whose elements are the selected items themselves, in list order.
		/// </summary>
		public class SelectedObjectCollection : SelectedCollection
		{
			#region stuff for auto-generated enumerator
			private class Enumerator : IEnumerator
			{
				private ObjectCollection m_Items;
				private int m_nIndex = -1;

				public Enumerator(ObjectCollection items)
				{
					m_Items = items;
				}

				public void Reset()
				{
					m_nIndex = -1;
				}

				public object Current
				{
					get { return m_Items[m_nIndex]; }
				}

				public bool MoveNext()
				{
					while (++m_nIndex < m_Items.Count)
					{
						if (m_Items.GetSelected(m_nIndex))
						{
							return true;
						}
					}

					return false;
				}
			}
			#endregion stuff for auto-generated enumerator

			#region Constructor
			public SelectedObjectCollection(ObjectCollection Items) : base(Items)
			{
			}
			#endregion Constructor

			public override IEnumerator GetEnumerator()
			{
				return new Enumerator(m_Items);
			}
		}

		/// <summary>
		/// Per-item record in the shared backing list. The flag defaults to false, so every newly
		/// added or replaced item starts unselected.
		/// </summary>
		private class ItemInfo
		{
			public object m_Item;			// holds the item itself
			public bool m_bSelected;		// flag shows if this item is currently marked as selected

			public ItemInfo(object Item)
			{
				m_Item = Item;
			}
		}
		#endregion internal classes
	}
}
