namespace WELTETIX.BaseControls
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Serialization;
	using WELTETIX.Misc.Util;
	using WELTETIX.BaseControls.TableView;

	/// <summary>
	/// The grid engine of the table views: rows of cells under a header row, one cell object
	/// per column (GetCell) serving every row. It paints header and cells, keeps focus and the
	/// selected rows, passes mouse and key events to the cells (and so to their behaviours),
	/// hosts the edit controls, sizes, moves, hides and sorts columns, and remembers the column
	/// layout per list name (GetSettings/RestoreSettings).
	/// Positions given to cells are data positions: Row -1 is the header, Column is the index in
	/// Columns. Display positions count the visible columns in the order they are shown.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class TableViewBase : GalrozaScrollContainer, ITableView
	{
		#region Events:
		public event SortingEventHandler SortingChanged;
		public event PositionEventHandler CellGotFocus;
		public event PositionKeyPressCancelEventHandler CellKeyPress;
		public event PositionToolTipEventHandler CellToolTip;
		public event PositionCancelEventHandler EditStarting;
		public event PositionCancelEventHandler EditEnded;
		#endregion

		#region Variables:
		private AttachedControlsList m_AttachedControls;
		private ColumnInfoCollection m_Columns;
		private ISelection m_Selection = new SelectionBase();
		private int m_RowCount;

		private Position m_FocusCellPosition = Position.Empty;
		private Position m_MouseDownPosition = Position.Empty;
		private Position m_ContextMenuPosition = Position.Empty;
		private Position m_MouseOverPosition = Position.Empty;
		private ICell m_MouseOverCell;
		private bool m_MouseDown;
		private bool m_ClearSelectionOnMouseUp;
		/// <summary>
		/// The row a shift selection started from, -1 when none is running.
		/// </summary>
		private int m_ShiftSelStart = -1;
		private bool m_DrawFocusCellStyle;

		private int m_HeaderHeight = 20;
		private int m_CellHeight = 16;
		private Color m_TableGridLineColor = SystemColors.Control;
		private TableGridLineStyle m_TableGridLineStyle = TableGridLineStyle.Grid;
		private bool m_DrawHeaderGridLine;

		protected int m_SortingColumn = -1;
		protected ListSortDirection m_SortDirection = ListSortDirection.Ascending;

		/// <summary>
		/// List name -> ListSetting, the remembered column layouts.
		/// </summary>
		private Hashtable m_ListSettings = new Hashtable();

		private ColumnInfo m_SizingColumn;
		private int m_SizingStartX;
		private int m_SizingStartWidth;
		private ColumnInfo m_MovingColumn;
		private bool m_Moving;
		private Point m_MouseDownPoint;

		private ToolTip m_ToolTip = new ToolTip();
		#endregion

		#region Constructor:
		public TableViewBase()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			// Clicks and double clicks are told apart in OnMouseDown/OnMouseUp.
			SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);

			m_AttachedControls = new AttachedControlsList(this);
			m_Columns = new ColumnInfoCollection(this);
			m_Selection.Changed += new EventHandler(OnSelectionChanged);
			ContextMenu = new DataViewContextMenu(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_ToolTip.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties:
		public ColumnInfoCollection Columns
		{
			get { return m_Columns; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISelection Selection
		{
			get { return m_Selection; }
		}

		[Browsable(false)]
		public AttachedControlsList AttachedControls
		{
			get { return m_AttachedControls; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RowCount
		{
			get { return m_RowCount; }
			set
			{
				if (m_FocusCellPosition.Row >= value)
				{
					SetFocusCell(Position.Empty);
				}
				m_RowCount = value;
				m_Selection.Maximum = value;
				OnColumnsChanged();
			}
		}

		[Browsable(false)]
		public Position FocusCellPosition
		{
			get { return m_FocusCellPosition; }
		}

		[Browsable(false)]
		public int FocusRow
		{
			get { return m_FocusCellPosition.Row; }
		}

		/// <summary>
		/// The cell position the left or right button went down on, Empty when no button is down.
		/// </summary>
		[Browsable(false)]
		public Position MouseDownPosition
		{
			get { return m_MouseDownPosition; }
		}

		/// <summary>
		/// Whether the focus cell is drawn in the focus colours; otherwise it looks like the other
		/// cells of the selected row.
		/// </summary>
		public virtual bool DrawFocusCellStyle
		{
			get { return m_DrawFocusCellStyle; }
			set
			{
				m_DrawFocusCellStyle = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		public int CurrentHeaderHeight
		{
			get { return m_HeaderHeight; }
			protected set
			{
				m_HeaderHeight = Math.Max(0, value);
				OnColumnsChanged();
			}
		}

		[Browsable(false)]
		public int CurrentCellHeight
		{
			get { return m_CellHeight; }
			protected set
			{
				m_CellHeight = Math.Max(1, value);
				OnColumnsChanged();
			}
		}

		[Browsable(false)]
		public Color CurrentTableGridLineColor
		{
			get { return m_TableGridLineColor; }
			protected set
			{
				m_TableGridLineColor = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		public TableGridLineStyle CurrentTableGridLineStyle
		{
			get { return m_TableGridLineStyle; }
			protected set
			{
				m_TableGridLineStyle = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		public bool CurrentDrawHeaderGridLine
		{
			get { return m_DrawHeaderGridLine; }
			protected set
			{
				m_DrawHeaderGridLine = value;
				InvalidateHeader();
			}
		}

		[Browsable(false)]
		public int SortingColumn
		{
			get { return m_SortingColumn; }
		}

		[Browsable(false)]
		public ListSortDirection SortDirection
		{
			get { return m_SortDirection; }
		}

		/// <summary>
		/// Sets the tooltip shown for the control; null hides it.
		/// </summary>
		[Browsable(false)]
		public string ToolTipText
		{
			set { m_ToolTip.SetToolTip(this, value); }
		}
		#endregion

		#region Cells:
		/// <summary>
		/// Returns the cell of a data position. Row -1 is the header row; Int32.MinValue as row or
		/// column addresses the fill cells.
		/// </summary>
		public abstract ICell GetCell(int Row, int Column);

		public ICell GetCell(Position Pos)
		{
			return GetCell(Pos.Row, Pos.Column);
		}

		/// <summary>
		/// True for a position that names a data cell of an existing row and column.
		/// </summary>
		private bool IsDataCellPosition(Position Pos)
		{
			return (Pos.Row >= 0) && (Pos.Row < m_RowCount) && (Pos.Column >= 0) && (Pos.Column < m_Columns.Count);
		}

		public Image GetCellImage(Position Pos)
		{
			ICell cell = GetCell(Pos);
			Bitmap image = new Bitmap(Math.Max(1, m_Columns[Pos.Column].Width), m_CellHeight);
			using (Graphics g = Graphics.FromImage(image))
			{
				Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
				if ((cell != null) && (cell.Visual != null))
				{
					cell.Visual.DrawCell(cell, Pos, DrawCellStatus.Normal, new PaintEventArgs(g, rect), rect);
				}
			}
			return image;
		}
		#endregion

		#region Columns and positions:
		/// <summary>
		/// The visible columns in the order they are shown.
		/// </summary>
		private ArrayList VisibleColumns()
		{
			ArrayList columns = new ArrayList();
			foreach (ColumnInfo column in m_Columns.DisplayOrder)
			{
				if (column.Visible)
				{
					columns.Add(column);
				}
			}
			return columns;
		}

		private static int TotalWidth(ArrayList Columns, int Count)
		{
			int width = 0;
			for (int i = 0; i < Count; i++)
			{
				width += ((ColumnInfo)Columns[i]).Width;
			}
			return width;
		}

		public Position DisplayPositionFromPosition(Position Pos)
		{
			if ((Pos.Column < 0) || (Pos.Column >= m_Columns.Count))
			{
				return Pos;
			}
			// A hidden column has no display column.
			int column = VisibleColumns().IndexOf(m_Columns[Pos.Column]);
			return new Position(Pos.Row, (column >= 0) ? column : Int32.MinValue);
		}

		public Position PositionFromDisplayPosition(Position DisplayPos)
		{
			ArrayList columns = VisibleColumns();
			if ((DisplayPos.Column < 0) || (DisplayPos.Column >= columns.Count))
			{
				return new Position(DisplayPos.Row, Int32.MinValue);
			}
			return new Position(DisplayPos.Row, ((IList)m_Columns).IndexOf(columns[DisplayPos.Column]));
		}

		/// <summary>
		/// The client rectangle of a display position. The header row stays at the top; a column
		/// outside the visible ones is the fill area right of the last column, and a row below the
		/// last (Int32.MinValue) the area under the rows.
		/// </summary>
		public Rectangle DisplayPositionToDisplayRect(Position Pos)
		{
			Rectangle display = DisplayRectangle;
			Point scroll = ScrollPosition;
			ArrayList columns = VisibleColumns();

			int x, width;
			if ((Pos.Column >= 0) && (Pos.Column < columns.Count))
			{
				x = TotalWidth(columns, Pos.Column);
				width = ((ColumnInfo)columns[Pos.Column]).Width;
			}
			else if (Pos.Row < -1)
			{
				// Under the rows the fill spans the whole width.
				x = -scroll.X;
				width = display.Width;
			}
			else
			{
				x = TotalWidth(columns, columns.Count);
				width = Math.Max(0, display.Width - scroll.X - x);
			}

			int y, height;
			if (Pos.Row == -1)
			{
				y = display.Y;
				height = m_HeaderHeight;
			}
			else if (Pos.Row >= 0)
			{
				y = display.Y + m_HeaderHeight + Pos.Row * m_CellHeight + scroll.Y;
				height = m_CellHeight;
			}
			else
			{
				y = display.Y + m_HeaderHeight + m_RowCount * m_CellHeight + scroll.Y;
				height = Math.Max(0, display.Bottom - y);
			}
			return new Rectangle(display.X + scroll.X + x, y, width, height);
		}

		/// <summary>
		/// The display position under a client point (Empty outside the display area); see
		/// DisplayPositionToDisplayRect for the fill positions.
		/// </summary>
		public Position DisplayPositionAtPoint(Point ClientPoint)
		{
			Rectangle display = DisplayRectangle;
			if (!display.Contains(ClientPoint))
			{
				return Position.Empty;
			}

			int row = -1;
			if (ClientPoint.Y >= display.Y + m_HeaderHeight)
			{
				row = (ClientPoint.Y - display.Y - m_HeaderHeight - ScrollPosition.Y) / m_CellHeight;
				if (row >= m_RowCount)
				{
					row = Int32.MinValue;
				}
			}

			ArrayList columns = VisibleColumns();
			int x = ClientPoint.X - display.X - ScrollPosition.X;
			int left = 0;
			for (int i = 0; i < columns.Count; i++)
			{
				int width = ((ColumnInfo)columns[i]).Width;
				if ((x >= left) && (x < left + width))
				{
					return new Position(row, i);
				}
				left += width;
			}
			return new Position(row, Int32.MinValue);
		}

		/// <summary>
		/// Client coordinates to coordinates in the whole (unscrolled) table area.
		/// </summary>
		public Point PointClientToAbsolute(Point Relativ)
		{
			return new Point(Relativ.X - ScrollPosition.X, Relativ.Y - ScrollPosition.Y);
		}

		/// <summary>
		/// Called by the columns and the collection when the layout changes.
		/// </summary>
		internal void OnColumnsChanged()
		{
			if (m_Columns == null)
			{
				return;
			}
			ArrayList columns = VisibleColumns();
			ScrollAreaSize = new Size(TotalWidth(columns, columns.Count), m_HeaderHeight + m_RowCount * m_CellHeight);
			m_AttachedControls.UpdateControlBounds();
			Invalidate();
		}

		/// <summary>
		/// Sizes the visible columns whose AutoSizeMode asks for it to their header and/or cells.
		/// </summary>
		public void AutoSizeDisplayColumns()
		{
			foreach (ColumnInfo column in VisibleColumns())
			{
				if (column.AutoSizeMode != TableView.AutoSizeMode.Off)
				{
					AutoSizeColumn(column, column.AutoSizeMode);
				}
			}
		}

		/// <summary>
		/// Fits a column to its header and all its cells.
		/// </summary>
		public void AutoSizeDisplayColumn(int DisplayColumn)
		{
			ArrayList columns = VisibleColumns();
			if ((DisplayColumn >= 0) && (DisplayColumn < columns.Count))
			{
				AutoSizeColumn((ColumnInfo)columns[DisplayColumn], TableView.AutoSizeMode.HeaderAndCell);
			}
		}

		private void AutoSizeColumn(ColumnInfo Column, TableView.AutoSizeMode Mode)
		{
			int index = ((IList)m_Columns).IndexOf(Column);
			int width = 0;
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				if (((Mode & TableView.AutoSizeMode.Header) != 0) && (m_HeaderHeight > 0))
				{
					ICell header = GetCell(-1, index);
					if (header != null)
					{
						width = header.GetRequiredSize(new Position(-1, index), g).Width;
					}
				}
				if ((Mode & TableView.AutoSizeMode.Cell) != 0)
				{
					for (int row = 0; row < m_RowCount; row++)
					{
						ICell cell = GetCell(row, index);
						if (cell != null)
						{
							width = Math.Max(width, cell.GetRequiredSize(new Position(row, index), g).Width);
						}
					}
				}
			}
			Column.Width = Math.Max(Column.MinWidth, width);
		}

		/// <summary>
		/// Menu items that show or hide the hideable columns, checked while shown.
		/// </summary>
		public GalrozaMenuItemList GetShowHideColumnMenu()
		{
			GalrozaMenuItemList items = new GalrozaMenuItemList();
			foreach (ColumnInfo column in m_Columns.DisplayOrder)
			{
				if (!column.Hideable)
				{
					continue;
				}
				int index = ((IList)m_Columns).IndexOf(column);
				ICell header = GetCell(-1, index);
				string text = (header != null) ? header.GetDisplayText(new Position(-1, index)) : column.ID;
				GalrozaMenuItem item = new GalrozaMenuItem(text, new EventHandler(OnShowHideColumnClick), column);
				item.Checked = column.Visible;
				items.Add(item);
			}
			return items;
		}

		private void OnShowHideColumnClick(object sender, EventArgs e)
		{
			ColumnInfo column = (ColumnInfo)((MenuItem)sender).Tag;
			// The last visible column stays.
			if (!column.Visible || (VisibleColumns().Count > 1))
			{
				column.Visible = !column.Visible;
			}
		}

		/// <summary>
		/// Puts a column where the header at the given client point is shown.
		/// </summary>
		private void MoveColumn(ColumnInfo Column, Point ClientPoint)
		{
			ArrayList columns = VisibleColumns();
			Position target = DisplayPositionAtPoint(new Point(ClientPoint.X, DisplayRectangle.Y));
			ColumnInfo targetColumn = (ColumnInfo)columns[(target.Column >= 0) ? target.Column : columns.Count - 1];
			if (targetColumn != Column)
			{
				ArrayList order = m_Columns.DisplayOrder;
				int to = order.IndexOf(targetColumn);
				order.Remove(Column);
				order.Insert(to, Column);
				OnColumnsChanged();
			}
		}

		/// <summary>
		/// The resizeable column whose right header border is within 3 pixels of the point.
		/// </summary>
		private ColumnInfo ColumnBorderAtPoint(Point ClientPoint)
		{
			if ((m_HeaderHeight == 0) || (DisplayPositionAtPoint(ClientPoint).Row != -1))
			{
				return null;
			}
			int right = DisplayRectangle.X + ScrollPosition.X;
			foreach (ColumnInfo column in VisibleColumns())
			{
				right += column.Width;
				if (Math.Abs(ClientPoint.X - right) <= 3)
				{
					return column.Resizeable ? column : null;
				}
			}
			return null;
		}
		#endregion

		#region Focus and Selection:
		public bool SetFocusCell(Position FocusPos)
		{
			return SetFocusCell(FocusPos, true);
		}

		/// <summary>
		/// Moves the focus to a data cell (or nowhere, Empty). UpdateSelection makes the focus row
		/// the only selected row. Returns false when the cell cannot take the focus, the open edit
		/// cannot be ended or a cell cancels.
		/// </summary>
		public bool SetFocusCell(Position FocusPos, bool UpdateSelection)
		{
			Position oldPos = m_FocusCellPosition;
			ICell newCell = null;
			if (!FocusPos.IsEmpty)
			{
				if (!IsDataCellPosition(FocusPos))
				{
					return false;
				}
				newCell = GetCell(FocusPos);
				if ((newCell == null) || !newCell.CanReceiveFocus)
				{
					return false;
				}
			}

			bool changed = (FocusPos != oldPos);
			if (changed)
			{
				ICell oldCell = IsDataCellPosition(oldPos) ? GetCell(oldPos) : null;
				if (oldCell != null)
				{
					if (oldCell.IsEditing(oldPos) && !oldCell.EndEdit(false))
					{
						return false;
					}
					PositionCancelEventArgs leaving = new PositionCancelEventArgs(oldPos, oldCell);
					oldCell.OnFocusLeaving(leaving);
					if (leaving.Cancel)
					{
						return false;
					}
				}
				if (newCell != null)
				{
					PositionCancelEventArgs entering = new PositionCancelEventArgs(FocusPos, newCell);
					newCell.OnFocusEntering(entering);
					if (entering.Cancel)
					{
						return false;
					}
				}

				m_FocusCellPosition = FocusPos;
				if (oldCell != null)
				{
					oldCell.OnFocusLeft(new PositionEventArgs(oldPos, oldCell));
				}
				InvalidateRow(oldPos.Row);
				InvalidateRow(FocusPos.Row);
			}

			if (UpdateSelection)
			{
				m_ShiftSelStart = -1;
				if (FocusPos.IsEmpty)
				{
					m_Selection.Clear();
				}
				else
				{
					m_Selection.Set(FocusPos.Row);
				}
			}

			if (changed)
			{
				if (newCell != null)
				{
					newCell.OnFocusEntered(new PositionEventArgs(FocusPos, newCell));
				}
				OnCellGotFocus(new PositionEventArgs(FocusPos, GetCell(FocusPos)));
			}
			return true;
		}

		public bool SetFocusOnCells()
		{
			return Focus();
		}

		/// <summary>
		/// Scrolls a display position into view.
		/// </summary>
		public void ShowCell(Position DisplayPosition)
		{
			Rectangle rect = DisplayPositionToDisplayRect(DisplayPosition);
			Rectangle display = DisplayRectangle;
			Point scroll = ScrollPosition;

			if (DisplayPosition.Row >= 0)
			{
				int top = display.Y + m_HeaderHeight;
				if (rect.Top < top)
				{
					scroll.Y += top - rect.Top;
				}
				else if (rect.Bottom > display.Bottom)
				{
					scroll.Y -= Math.Min(rect.Bottom - display.Bottom, rect.Top - top);
				}
			}
			if (DisplayPosition.Column >= 0)
			{
				if (rect.Left < display.Left)
				{
					scroll.X += display.Left - rect.Left;
				}
				else if (rect.Right > display.Right)
				{
					scroll.X -= Math.Min(rect.Right - display.Right, rect.Left - display.Left);
				}
			}
			ScrollPosition = scroll;
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			InvalidateDataRows();
		}

		/// <summary>
		/// Moves the focus to Pos and selects the rows from the row a shift selection started
		/// on (the focus row when it starts) to Pos.
		/// </summary>
		private void SelectRangeTo(Position Pos)
		{
			int start = (m_ShiftSelStart >= 0) ? m_ShiftSelStart : Math.Max(0, FocusRow);
			if (SetFocusCell(Pos, false))
			{
				m_ShiftSelStart = start;
				int[] rows = new int[Math.Abs(Pos.Row - start) + 1];
				for (int i = 0; i < rows.Length; i++)
				{
					rows[i] = Math.Min(start, Pos.Row) + i;
				}
				m_Selection.Set(rows);
			}
		}

		protected virtual void OnCellGotFocus(PositionEventArgs e)
		{
			if (CellGotFocus != null)
			{
				CellGotFocus(this, e);
			}
		}
		#endregion

		#region Editing:
		/// <summary>
		/// The cell being edited (always the focus cell), or null.
		/// </summary>
		private ICell EditingCell
		{
			get
			{
				if (!IsDataCellPosition(m_FocusCellPosition))
				{
					return null;
				}
				ICell cell = GetCell(m_FocusCellPosition);
				return ((cell != null) && cell.IsEditing(m_FocusCellPosition)) ? cell : null;
			}
		}

		/// <summary>
		/// Ends an open edit; false when the cell refused the value.
		/// </summary>
		private bool EndEdit(bool Cancel)
		{
			ICell cell = EditingCell;
			return (cell == null) || cell.EndEdit(Cancel);
		}

		public void CancelEdit()
		{
			EndEdit(true);
		}

		public virtual void OnEditStarting(PositionCancelEventArgs e)
		{
			if (EditStarting != null)
			{
				EditStarting(this, e);
			}
		}

		public virtual void OnEditEnded(PositionCancelEventArgs e)
		{
			InvalidateCell(e.Position);
			if (EditEnded != null)
			{
				EditEnded(this, e);
			}
		}

		/// <summary>
		/// Escape cancels the open edit, Enter and Tab commit it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (EditingCell != null)
			{
				if (keyData == Keys.Escape)
				{
					CancelEdit();
					return true;
				}
				if ((keyData == Keys.Enter) || (keyData == Keys.Tab))
				{
					EndEdit(false);
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			InvalidateDataRows();
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			// Leaving the control commits the open edit, or drops it when the value is refused.
			if (!EndEdit(false))
			{
				CancelEdit();
			}
			InvalidateDataRows();
		}
		#endregion

		#region Invalidation:
		public void InvalidateHeader()
		{
			Rectangle display = DisplayRectangle;
			Invalidate(new Rectangle(display.X, display.Y, display.Width, m_HeaderHeight));
		}

		public void InvalidateDataRows()
		{
			Rectangle display = DisplayRectangle;
			Invalidate(Rectangle.FromLTRB(display.Left, display.Top + m_HeaderHeight, display.Right, display.Bottom));
		}

		/// <summary>
		/// Invalidates the cell of a data position.
		/// </summary>
		public void InvalidateCell(Position Pos)
		{
			Invalidate(DisplayPositionToDisplayRect(DisplayPositionFromPosition(Pos)));
		}

		private void InvalidateRow(int Row)
		{
			if (Row >= 0)
			{
				Rectangle rect = DisplayPositionToDisplayRect(new Position(Row, 0));
				Invalidate(new Rectangle(DisplayRectangle.X, rect.Y, DisplayRectangle.Width, rect.Height));
			}
		}

		protected override void OnScrollPositionChanged(ScrollPositionChangedEventArgs e)
		{
			base.OnScrollPositionChanged(e);
			m_AttachedControls.UpdateControlBounds();
			Invalidate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (m_Columns != null)
			{
				m_AttachedControls.UpdateControlBounds();
			}
		}
		#endregion

		#region Painting:
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Every pixel of the display area is painted by a cell.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Redraw)
			{
				return;
			}
			Graphics g = e.Graphics;
			Rectangle display = DisplayRectangle;
			ArrayList columns = VisibleColumns();
			bool active = ContainsFocus;
			Pen gridPen = new Pen(m_TableGridLineColor);

			// Data rows, below the header:
			//--------------------------------
			g.SetClip(Rectangle.FromLTRB(display.Left, display.Top + m_HeaderHeight, display.Right, display.Bottom), System.Drawing.Drawing2D.CombineMode.Intersect);
			int firstRow = Math.Max(0, -ScrollPosition.Y / m_CellHeight);
			int lastRow = Math.Min(m_RowCount - 1, (display.Height - m_HeaderHeight - ScrollPosition.Y) / m_CellHeight);
			for (int row = firstRow; row <= lastRow; row++)
			{
				for (int i = 0; i <= columns.Count; i++)
				{
					// The last pass paints the fill cell right of the columns.
					Position displayPos = new Position(row, (i < columns.Count) ? i : Int32.MinValue);
					Position pos = PositionFromDisplayPosition(displayPos);
					Rectangle rect = DisplayPositionToDisplayRect(displayPos);

					DrawCellStatus status = DrawCellStatus.Normal;
					if (i < columns.Count)
					{
						if (m_Selection.Contains(row))
						{
							status = DrawCellStatus.Selected;
						}
						if (m_DrawFocusCellStyle && (pos == m_FocusCellPosition))
						{
							status = DrawCellStatus.Focus;
						}
						if ((status != DrawCellStatus.Normal) && !active)
						{
							status |= DrawCellStatus.Inactive;
						}
					}
					PaintCell(e, pos, rect, status);

					if ((i < columns.Count) && ((m_TableGridLineStyle & TableGridLineStyle.Vertical) != 0))
					{
						g.DrawLine(gridPen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
					}
				}
				if ((m_TableGridLineStyle & TableGridLineStyle.Horizontal) != 0)
				{
					Rectangle rect = DisplayPositionToDisplayRect(new Position(row, 0));
					g.DrawLine(gridPen, display.Left, rect.Bottom - 1, rect.Left + TotalWidth(columns, columns.Count) - 1, rect.Bottom - 1);
				}
			}
			// The area below the last row:
			PaintCell(e, Position.Empty, DisplayPositionToDisplayRect(Position.Empty), DrawCellStatus.Normal);
			g.ResetClip();

			// Header row:
			//--------------------------------
			if (m_HeaderHeight > 0)
			{
				g.SetClip(new Rectangle(display.X, display.Y, display.Width, m_HeaderHeight));
				for (int i = 0; i <= columns.Count; i++)
				{
					Position displayPos = new Position(-1, (i < columns.Count) ? i : Int32.MinValue);
					Position pos = PositionFromDisplayPosition(displayPos);
					Rectangle rect = DisplayPositionToDisplayRect(displayPos);

					DrawCellStatus status = DrawCellStatus.Normal;
					if ((i < columns.Count) && (pos.Column == m_SortingColumn))
					{
						status = (m_SortDirection == ListSortDirection.Ascending) ? DrawCellStatus.SortingAsc : DrawCellStatus.SortingDesc;
					}
					PaintCell(e, pos, rect, status);

					if ((i < columns.Count) && m_DrawHeaderGridLine)
					{
						g.DrawLine(gridPen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
					}
				}
				// While a column is dragged, a bar shows where it will go.
				if (m_Moving)
				{
					Point mouse = PointToClient(Control.MousePosition);
					Position target = DisplayPositionAtPoint(new Point(mouse.X, display.Y));
					int targetColumn = (target.Column >= 0) ? target.Column : columns.Count - 1;
					Rectangle rect = DisplayPositionToDisplayRect(new Position(-1, targetColumn));
					// A column moved right lands after the target, one moved left before it.
					int x = (columns.IndexOf(m_MovingColumn) < targetColumn) ? rect.Right - 2 : rect.Left;
					g.FillRectangle(SystemBrushes.Highlight, x, rect.Top, 2, rect.Height);
				}
				g.ResetClip();
			}
			gridPen.Dispose();
		}

		private void PaintCell(PaintEventArgs e, Position Pos, Rectangle Rect, DrawCellStatus Status)
		{
			if ((Rect.Width <= 0) || (Rect.Height <= 0) || !Rect.IntersectsWith(e.ClipRectangle))
			{
				return;
			}
			ICell cell = GetCell(Pos);
			if ((cell != null) && (cell.Visual != null))
			{
				cell.Visual.DrawCell(cell, Pos, Status, e, Rect);
			}
		}
		#endregion

		#region Mouse handling:
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// A value the open edit refuses keeps the edit, and the press does nothing else.
			if (!EndEdit(false))
			{
				return;
			}
			if (!Focused)
			{
				Focus();
			}

			ColumnInfo border = ColumnBorderAtPoint(e.Location);
			if ((border != null) && (e.Button == MouseButtons.Left))
			{
				if (e.Clicks == 2)
				{
					AutoSizeDisplayColumn(VisibleColumns().IndexOf(border));
				}
				else
				{
					m_SizingColumn = border;
					m_SizingStartX = e.X;
					m_SizingStartWidth = border.Width;
				}
				return;
			}

			Position pos = PositionFromDisplayPosition(DisplayPositionAtPoint(e.Location));
			if (DisplayPositionAtPoint(e.Location).IsEmpty)
			{
				return;
			}
			ICell cell = GetCell(pos);
			m_ContextMenuPosition = pos;
			if (cell == null)
			{
				return;
			}

			if (e.Clicks == 2)
			{
				if (e.Button == MouseButtons.Left)
				{
					cell.OnDoubleClick(new PositionEventArgs(pos, cell));
				}
				return;
			}

			m_MouseDown = true;
			m_MouseDownPosition = pos;
			m_MouseDownPoint = e.Location;
			// The cell sees the press before the focus and the selection change.
			cell.OnMouseDown(new PositionMouseEventArgs(pos, cell, e));

			if (IsDataCellPosition(pos))
			{
				bool multiple = m_Selection.AllowMultipleSelection;
				if (e.Button == MouseButtons.Left)
				{
					if (multiple && (Control.ModifierKeys == Keys.Control))
					{
						if (SetFocusCell(pos, false))
						{
							if (m_Selection.Contains(pos.Row))
							{
								m_Selection.Remove(pos.Row);
							}
							else
							{
								m_Selection.Add(pos.Row);
							}
						}
					}
					else if (multiple && (Control.ModifierKeys == Keys.Shift))
					{
						SelectRangeTo(pos);
					}
					else if (m_Selection.Contains(pos.Row) && (m_Selection.Selected.Length > 1))
					{
						// A press on one of several selected rows keeps them for a drag; the
						// release selects the row alone.
						m_ClearSelectionOnMouseUp = SetFocusCell(pos, false);
					}
					else
					{
						SetFocusCell(pos, true);
					}
				}
				else if (e.Button == MouseButtons.Right)
				{
					SetFocusCell(pos, !m_Selection.Contains(pos.Row));
				}
			}
			else if ((pos.Row == -1) && (pos.Column >= 0) && (e.Button == MouseButtons.Left) && m_Columns[pos.Column].Moveable)
			{
				m_MovingColumn = m_Columns[pos.Column];
			}
			InvalidateHeader();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (m_SizingColumn != null)
			{
				m_SizingColumn.Width = Math.Max(m_SizingColumn.MinWidth, m_SizingStartWidth + e.X - m_SizingStartX);
				return;
			}
			if (m_MovingColumn != null)
			{
				if (!m_Moving && (Math.Abs(e.X - m_MouseDownPoint.X) > SystemInformation.DragSize.Width))
				{
					m_Moving = true;
				}
				if (m_Moving)
				{
					InvalidateHeader();
					return;
				}
			}
			// Over a header border the cursor offers the column sizing.
			if ((e.Button == MouseButtons.None) && (ColumnBorderAtPoint(e.Location) != null))
			{
				Cursor = Cursors.VSplit;
			}
			else if (Cursor == Cursors.VSplit)
			{
				Cursor = Cursors.Default;
			}

			Position displayPos = DisplayPositionAtPoint(e.Location);
			Position pos = PositionFromDisplayPosition(displayPos);
			ICell cell = displayPos.IsEmpty ? null : GetCell(pos);
			if ((pos != m_MouseOverPosition) || (cell != m_MouseOverCell))
			{
				LeaveMouseOverCell();
				m_MouseOverPosition = pos;
				m_MouseOverCell = cell;
				if (cell != null)
				{
					cell.OnMouseEnter(new PositionEventArgs(pos, cell));
				}
			}
			if (cell != null)
			{
				cell.OnMouseMove(new PositionMouseEventArgs(pos, cell, e));
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			ScrollManager.HandleMouseWheel(this, e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			LeaveMouseOverCell();
		}

		private void LeaveMouseOverCell()
		{
			if (m_MouseOverCell != null)
			{
				m_MouseOverCell.OnMouseLeave(new PositionEventArgs(m_MouseOverPosition, m_MouseOverCell));
				m_MouseOverCell = null;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (m_SizingColumn != null)
			{
				m_SizingColumn = null;
				return;
			}
			if (!m_MouseDown)
			{
				return;
			}
			m_MouseDown = false;

			Position pos = m_MouseDownPosition;
			m_MouseDownPosition = Position.Empty;
			InvalidateHeader();

			if (m_MovingColumn != null)
			{
				bool moved = m_Moving;
				if (moved)
				{
					MoveColumn(m_MovingColumn, e.Location);
				}
				m_MovingColumn = null;
				m_Moving = false;
				// A dragged header is no click.
				if (moved)
				{
					return;
				}
			}

			ICell cell = GetCell(pos);
			if (cell == null)
			{
				return;
			}
			PositionMouseEventArgs args = new PositionMouseEventArgs(pos, cell, e);
			cell.OnMouseUp(args);
			if (m_ClearSelectionOnMouseUp)
			{
				m_ClearSelectionOnMouseUp = false;
				if (!args.SkipDeselect)
				{
					SetFocusCell(m_FocusCellPosition, true);
				}
			}
			// A click is a press and release on the same cell.
			if ((e.Button == MouseButtons.Left) && (PositionFromDisplayPosition(DisplayPositionAtPoint(e.Location)) == pos))
			{
				cell.OnClick(new PositionEventArgs(pos, cell));
			}
		}
		#endregion

		#region Keyboard handling:
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & ~Keys.Shift)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
				case Keys.Enter:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (IsDataCellPosition(m_FocusCellPosition))
			{
				ICell cell = GetCell(m_FocusCellPosition);
				if (cell != null)
				{
					cell.OnKeyDown(new PositionKeyEventArgs(m_FocusCellPosition, cell, e));
					if (e.Handled)
					{
						return;
					}
				}
			}
			HandleKeyNavigation(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (IsDataCellPosition(m_FocusCellPosition))
			{
				ICell cell = GetCell(m_FocusCellPosition);
				if (cell != null)
				{
					cell.OnKeyUp(new PositionKeyEventArgs(m_FocusCellPosition, cell, e));
				}
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			Position pos = m_FocusCellPosition;
			PositionKeyPressCancelEventArgs args = new PositionKeyPressCancelEventArgs(pos, GetCell(pos), e);
			OnKeyPress(args);
			// The focus cell gets the key unless a handler cancelled it or moved the focus.
			if (!args.Cancel && IsDataCellPosition(pos) && (m_FocusCellPosition == pos) && (args.Cell != null))
			{
				args.Cell.OnKeyPress(args);
			}
		}

		/// <summary>
		/// Called for every character typed, also without a focus cell, before the focus cell gets
		/// it. Reimplement and call base.
		/// </summary>
		protected virtual void OnKeyPress(PositionKeyPressCancelEventArgs e)
		{
			if (CellKeyPress != null)
			{
				CellKeyPress(this, e);
			}
		}

		private void HandleKeyNavigation(KeyEventArgs e)
		{
			ArrayList columns = VisibleColumns();
			if ((m_RowCount == 0) || (columns.Count == 0))
			{
				return;
			}
			bool hasFocus = IsDataCellPosition(m_FocusCellPosition);
			int row = hasFocus ? m_FocusCellPosition.Row : -1;
			int column = hasFocus ? DisplayPositionFromPosition(m_FocusCellPosition).Column : 0;
			int step = 0;
			int page = Math.Max(1, (DisplayRectangle.Height - m_HeaderHeight) / m_CellHeight - 1);

			switch (e.KeyCode)
			{
				case Keys.Up:       row--;                      break;
				case Keys.Down:     row++;                      break;
				case Keys.PageUp:   row -= page;                break;
				case Keys.PageDown: row += page;                break;
				case Keys.Home:     row = 0;                    break;
				case Keys.End:      row = m_RowCount - 1;       break;
				case Keys.Left:     step = -1;                  break;
				case Keys.Right:    step = 1;                   break;
				default:            return;
			}
			row = Math.Max(0, Math.Min(m_RowCount - 1, row));
			if (column < 0)
			{
				column = 0;
			}

			// Left and right pass over cells that cannot take the focus.
			Position pos = PositionFromDisplayPosition(new Position(row, column));
			for (int c = column + step; (step != 0) && (c >= 0) && (c < columns.Count); c += step)
			{
				Position next = PositionFromDisplayPosition(new Position(row, c));
				ICell cell = GetCell(next);
				if ((cell != null) && cell.CanReceiveFocus)
				{
					pos = next;
					break;
				}
			}

			if (e.Shift && m_Selection.AllowMultipleSelection)
			{
				SelectRangeTo(pos);
			}
			else
			{
				SetFocusCell(pos, true);
			}
			ShowCell(DisplayPositionFromPosition(m_FocusCellPosition));
			e.Handled = true;
		}
		#endregion

		#region Context menu and tooltip:
		/// <summary>
		/// The items the cell last pressed (or the focus cell) offers for the context menu.
		/// </summary>
		public GalrozaMenuItemList GetDataViewContextMenus()
		{
			GalrozaMenuItemList items = new GalrozaMenuItemList();
			Position pos = m_ContextMenuPosition.IsEmpty ? m_FocusCellPosition : m_ContextMenuPosition;
			ICell cell = GetCell(pos);
			if (cell != null)
			{
				cell.OnContextMenuPopUp(new PositionContextMenuEventArgs(pos, cell, items));
			}
			m_ContextMenuPosition = Position.Empty;
			// The menu takes the mouse, so the release of the press that opened it may not come.
			m_MouseDown = false;
			m_MouseDownPosition = Position.Empty;
			InvalidateHeader();
			return items;
		}

		public virtual void OnGetToolTipText(PositionToolTipEventArgs Args)
		{
			if (CellToolTip != null)
			{
				CellToolTip(this, Args);
			}
		}
		#endregion

		#region Sorting:
		/// <summary>
		/// Sets the sort column (an index in Columns, -1 for none) and direction.
		/// </summary>
		public void SetSorting(int Column, ListSortDirection SortDirection)
		{
			if ((Column >= 0) && (Column < m_Columns.Count) && !m_Columns[Column].Sortable)
			{
				return;
			}
			if ((Column == m_SortingColumn) && (SortDirection == m_SortDirection))
			{
				return;
			}
			m_SortingColumn = Column;
			m_SortDirection = SortDirection;
			OnSortingChanged(new SortingEventArgs(Column, SortDirection));
		}

		/// <summary>
		/// Will be called when the user changes the sorting of the rows. Reimplement and call base.
		/// </summary>
		protected virtual void OnSortingChanged(SortingEventArgs e)
		{
			Invalidate();
			if (SortingChanged != null)
			{
				SortingChanged(this, e);
			}
		}
		#endregion

		#region Settings:
		/// <summary>
		/// Remembers the column layout (widths, display order, visibility, sort column) under a
		/// list name, so RestoreListSetting can apply it when that list is shown again.
		/// </summary>
		protected void RememberListSetting(string ListName, ColumnInfoCollection Columns)
		{
			if ((ListName == null) || (Columns.Count == 0))
			{
				return;
			}
			ListSetting setting = new ListSetting(ListName);
			ArrayList order = Columns.DisplayOrder;
			for (int i = 0; i < order.Count; i++)
			{
				ColumnInfo column = (ColumnInfo)order[i];
				setting.ColumnSettings.Add(new ColumnSetting(column.ID, column.Width, i, column.Visible));
			}
			setting.SortingColumn = m_SortingColumn;
			m_ListSettings[ListName] = setting;
		}

		/// <summary>
		/// Applies the layout remembered for a list name to the columns, matched by their ID.
		/// Columns without a remembered setting keep their size and follow the others.
		/// </summary>
		protected void RestoreListSetting(string ListName, ColumnInfoCollection Columns)
		{
			ListSetting setting = (ListName != null) ? (ListSetting)m_ListSettings[ListName] : null;
			if (setting == null)
			{
				return;
			}

			ColumnSetting[] columnSettings = new ColumnSetting[setting.ColumnSettings.Count];
			int[] displayIndices = new int[columnSettings.Length];
			for (int i = 0; i < columnSettings.Length; i++)
			{
				columnSettings[i] = (ColumnSetting)setting.ColumnSettings[i];
				displayIndices[i] = columnSettings[i].DisplayIndex;
			}
			Array.Sort(displayIndices, columnSettings);

			ArrayList order = new ArrayList();
			foreach (ColumnSetting columnSetting in columnSettings)
			{
				foreach (ColumnInfo column in Columns)
				{
					if ((column.ID != null) && (column.ID == columnSetting.ID) && !order.Contains(column))
					{
						column.Width = Math.Max(column.MinWidth, columnSetting.Width);
						column.Visible = columnSetting.Visible || !column.Hideable;
						order.Add(column);
						break;
					}
				}
			}
			foreach (ColumnInfo column in Columns.DisplayOrder)
			{
				if (!order.Contains(column))
				{
					order.Add(column);
				}
			}
			Columns.DisplayOrder.Clear();
			Columns.DisplayOrder.AddRange(order);
			OnColumnsChanged();

			if ((setting.SortingColumn >= 0) && (setting.SortingColumn < Columns.Count))
			{
				SetSorting(setting.SortingColumn, m_SortDirection);
			}
		}

		/// <summary>
		/// Returns a string containing all remembered list settings (XML).
		/// </summary>
		public virtual string GetSettings()
		{
			ListSetting[] settings = new ListSetting[m_ListSettings.Count];
			m_ListSettings.Values.CopyTo(settings, 0);
			StringWriter writer = new StringWriter();
			new XmlSerializer(typeof(ListSetting[])).Serialize(writer, settings);
			return writer.ToString();
		}

		/// <summary>
		/// Takes the list settings from a string of GetSettings. Null, empty or unreadable text
		/// leaves the settings as they are.
		/// </summary>
		public virtual void RestoreSettings(string Settings)
		{
			if ((Settings == null) || (Settings.Length == 0))
			{
				return;
			}
			XmlTextReader reader = new XmlTextReader(new StringReader(Settings));
			reader.DtdProcessing = DtdProcessing.Prohibit;
			reader.XmlResolver = null;
			try
			{
				ListSetting[] settings = (ListSetting[])new XmlSerializer(typeof(ListSetting[])).Deserialize(reader);
				m_ListSettings.Clear();
				foreach (ListSetting setting in settings)
				{
					if (setting.ListName != null)
					{
						m_ListSettings[setting.ListName] = setting;
					}
				}
			}
			catch (InvalidOperationException)
			{
			}
			finally
			{
				reader.Close();
			}
		}
		#endregion
	}
}
