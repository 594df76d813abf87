/*
 * Draws, lays out and edits one kind of cell for a cell view, and acts as a base class that
 * subclasses extend by overriding GetDisplayText, GetImage, GetEditValue and SetEditValue. Colours
 * and background renderers come from a VisualStyle looked up in the global Theme by ThemeItemID,
 * and are looked up again when the theme changes. Draw paints the background, then the image and
 * text, then the border, then the selection border. Text and image rectangles are computed lazily
 * from FinalSize and the margins, and every layout or visual change marks them stale. Input
 * handlers call GCellView.StartEdit according to the StartEditMode flags; the edit then runs from
 * StartEdit to EndEdit through a TextBox by default.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Text;
using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;
using System.Drawing.Imaging;

namespace WELTETIX.BaseControls.GCellView
{
	public class GCellBase : IGCell, ICloneable, IDisposable
	{
		#region Events

		/// <summary>
		/// Raised by OnLayoutChanged when Size changes; VisualChanged is raised by OnVisualChanged
		/// after any appearance setter. Both also mark the cached rectangles stale.
		/// </summary>
		public event CellChangedHandler LayoutChanged = null;
		public event CellChangedHandler VisualChanged = null;

		#endregion

		#region Fields
		/// <summary>
		/// The owning view, which the click and key handlers use to start an edit; it must be set
		/// before those handlers can start one.
		/// </summary>
		protected GalrozaGCellView m_CellView = null;
		/// <summary>
		/// m_Size is the requested size, which MinimumSize also returns; m_FinalSize is the size
		/// actually assigned, and the text and image rectangles are computed from it.
		/// </summary>
		private Size m_Size = new Size(100, 20);
		private Size m_FinalSize = new Size(100, 20);
		private Margins m_ForegroundMargin = new Margins(0, 0, 0, 0);
		private string m_ThemeItemID = "CellView";
		private VisualStyle m_VisualStyle = new VisualStyle();
		/// <summary>
		/// A null font is allowed; GetCellFont then falls back to Control.DefaultFont.
		/// </summary>
		private Font m_Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
		private IList m_List = null;

		private Color m_ForeColor = SystemColors.WindowText;
		private Color m_SelectionForeColor = SystemColors.HighlightText;
		private Color m_InactiveSelectionForeColor = SystemColors.WindowText;
		private Color m_FocusForeColor = SystemColors.HighlightText;
		/// <summary>
		/// Color.Transparent acts as "no border": OnDrawBorder and OnDrawSelectionBorder skip any
		/// colour equal to it, so by default focused cells get no focus border.
		/// </summary>
		private Color m_BorderColor = Color.Transparent;
		private Color m_SelectionBorderColor = SystemColors.ActiveBorder;
		private Color m_InactiveSelectionBorderColor = SystemColors.InactiveBorder;
		private Color m_FocusBorderColor = Color.Transparent;

		/// <summary>
		/// Both rectangles are in cell-local coordinates with the origin at the cell's top-left
		/// corner. OnDrawForeground offsets them to the display rectangle, and
		/// m_InternalRectanglesValid says whether they match the current size, margins and font.
		/// </summary>
		private Rectangle m_TextRectangle;
		private Rectangle m_ImageRectangle;
		private bool m_InternalRectanglesValid;

		private IAreaRenderer m_Background = null;
		private IAreaRenderer m_SelectionBackground = null;
		private IAreaRenderer m_InactiveSelectionBackground = null;
		private IAreaRenderer m_FocusBackground = null;

		private StringFormat m_StringFormat = new StringFormat(StringFormat.GenericDefault);
		private TextRenderingHint m_TextAntialias = TextRenderingHint.SystemDefault;
		private ContentAlignment m_ImageAlignment = ContentAlignment.MiddleCenter;
		private ImageSizeMode m_ImageSizeMode = ImageSizeMode.FillWithRatio;
		private int m_TextImageDistance = 2;
		/// <summary>
		/// Left at the enum's zero value, Overlay, so by default text and image share the whole
		/// foreground area.
		/// </summary>
		private TextImageRelation m_TextImageRelation;
		/// <summary>
		/// The shadow size is taken off the image area's width and height, and the shadow colour is
		/// black at alpha 40.
		/// </summary>
		private int m_ImageDropShadowSize = 3;
		private Color m_ImageDropShadowColor = Color.FromArgb(40, Color.Black);

		/// <summary>
		/// The edit state: a non-null m_EditControl means an edit is in progress, and m_EditIndex
		/// is -1 whenever no edit is active.
		/// </summary>
		private StartEditMode m_StartEditMode = StartEditMode.None;
		private int m_EditIndex = -1;
		private Control m_EditControl = null;

		private bool m_Disposed;
		/// <summary>
		/// Holds the draw state only while DrawText runs, because DrawText's signature carries no
		/// state; GetTextColor reads it. It is reset to 0 afterwards, so a DrawText call made
		/// outside OnDrawForeground uses ForeColor.
		/// </summary>
		private DrawState m_TextDrawState;
		#endregion

		#region Construction

		/// <summary>
		/// Sets up single-line text with an ellipsis, left-aligned and vertically centred. It
		/// subscribes to the global ThemeChanged event, so the theme holds a reference to this cell
		/// until Dispose, and then applies the themed VisualStyle, which overwrites the default
		/// colours and backgrounds.
		/// </summary>
		public GCellBase()
		{
			m_StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
			m_StringFormat.Trimming = StringTrimming.EllipsisCharacter;
			m_StringFormat.Alignment = StringAlignment.Near;
			m_StringFormat.LineAlignment = StringAlignment.Center;
			Theme.GlobalInstance.ThemeChanged += new ThemeChangedHandler(OnThemeChanged);
			ResetRenderer();
		}

		/// <summary>
		/// Copies the appearance settings of another cell. The StringFormat is copied and the
		/// background renderers are cloned, so changing or disposing them in one cell does not
		/// affect the other. This constructor does not chain to the default one: it neither
		/// subscribes to ThemeChanged nor calls ResetRenderer, and Font, ForegroundMargins,
		/// ThemeItemID and the drop-shadow settings keep their field defaults.
		/// </summary>
		public GCellBase(GCellBase Cell)
		{
			m_CellView = Cell.GCellView;
			m_Size = Cell.Size;
			m_ForeColor = Cell.ForeColor;
			m_SelectionForeColor = Cell.SelectionForeColor;
			m_InactiveSelectionForeColor = Cell.InactiveSelectionForeColor;
			m_FocusForeColor = Cell.FocusForeColor;
			m_BorderColor = Cell.BorderColor;
			m_SelectionBorderColor = Cell.SelectionBorderColor;
			m_InactiveSelectionBorderColor = Cell.InactiveSelectionBorderColor;
			m_FocusBorderColor = Cell.FocusBorderColor;
			m_StringFormat = new StringFormat(Cell.m_StringFormat);
			m_ImageAlignment = Cell.ImageAlignment;
			m_ImageSizeMode = Cell.ImageSizeMode;
			m_TextAntialias = Cell.TextAntialias;
			m_TextImageRelation = Cell.TextImageRelation;
			m_TextImageDistance = Cell.TextImageDistance;

			if (Cell.Background != null)
			{
				m_Background = (IAreaRenderer)Cell.Background.Clone();
			}
			if (Cell.SelectionBackground != null)
			{
				m_SelectionBackground = (IAreaRenderer)Cell.SelectionBackground.Clone();
			}
			if (Cell.InactiveSelectionBackground != null)
			{
				m_InactiveSelectionBackground = (IAreaRenderer)Cell.InactiveSelectionBackground.Clone();
			}
			if (Cell.FocusBackground != null)
			{
				m_FocusBackground = (IAreaRenderer)Cell.FocusBackground.Clone();
			}
		}

		/// <summary>
		/// The finalizer path passes false, so only the disposed flag is set and no managed object
		/// is touched.
		/// </summary>
		~GCellBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// With disposing true, this unsubscribes from the theme and disposes the owned Background
		/// renderer; m_Disposed keeps a second call from doing this again.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				if (disposing)
				{
					Theme.GlobalInstance.ThemeChanged -= new ThemeChangedHandler(OnThemeChanged);
					if (m_Background != null)
					{
						m_Background.Dispose();
					}
				}
			}
			m_Disposed = true;
		}

		#endregion

		#region Rendering

		/// <summary>
		/// Setting the ID resolves the style again at once; a null ID skips the lookup and keeps
		/// the current style.
		/// </summary>
		public string ThemeItemID
		{
			get { return m_ThemeItemID;}
			set
			{
				m_ThemeItemID = value;
				ResetRenderer();
			}
		}
		private Type RendererType
		{
			get { return typeof(VisualStyle); }
		}

		/// <summary>
		/// Fetches the VisualStyle registered under ThemeItemID. If the theme has none, the current
		/// style and colours stay as they are; otherwise the VisualStyle setter pushes the new
		/// colours and backgrounds.
		/// </summary>
		private void ResetRenderer()
		{
			if (ThemeItemID != null)
			{
				VisualStyle NewRenderer = (VisualStyle)Theme.GlobalInstance.GetObject(RendererType, ThemeItemID);
				if (NewRenderer != null)
				{
					VisualStyle = NewRenderer;
				}
			}
		}
		
		/// <summary>
		/// A null e.Type means the change may affect every type, so only changes that name a
		/// different type are ignored.
		/// </summary>
		private void OnThemeChanged(Object sender, ThemeChangedEventArgs e)
		{
			if (e.Type != null && e.Type != RendererType)
			{
				return;
			}
			ResetRenderer();
		}

		/// <summary>
		/// Assigning a style copies its four fore colours and builds new solid-colour renderers for
		/// the four backgrounds; border colours are not taken from the style. VisualChanged fires
		/// once for each setter that changes something and once more at the end. A null style
		/// throws on the first member access.
		/// </summary>
		public VisualStyle VisualStyle
		{
			get { return m_VisualStyle; }
			set
			{
				m_VisualStyle = value;
				ForeColor = m_VisualStyle.ForeColor;
				SelectionForeColor = m_VisualStyle.ForeColorSelected;
				InactiveSelectionForeColor = m_VisualStyle.ForeColorSelectedInactive;
				FocusForeColor = m_VisualStyle.ForeColorFocused;
				
				Background = new AreaRenderer(AreaRendererStyle.SolidColor, m_VisualStyle.BackColor, m_VisualStyle.BackColorAlt, 0);
				FocusBackground = new AreaRenderer(AreaRendererStyle.SolidColor, m_VisualStyle.BackColorFocused, Color.Empty, 0);
				SelectionBackground = new AreaRenderer(AreaRendererStyle.SolidColor, m_VisualStyle.BackColorSelected, Color.Empty, 0);
				InactiveSelectionBackground = new AreaRenderer(AreaRendererStyle.SolidColor, m_VisualStyle.BackColorSelectedInactive, Color.Empty, 0);
				
				OnVisualChanged();
			}
		}

		public Font Font
		{
			get { return m_Font; }
			set
			{
				if (m_Font != value)
				{
					m_Font = value;
					OnVisualChanged();
				}
			}
		}

		/// <summary>
		/// The cell owns this renderer: the previous one is disposed on replacement and in Dispose.
		/// The equality check keeps a re-assignment of the same instance from disposing the
		/// renderer being kept. The other three backgrounds are replaced without being disposed.
		/// </summary>
		public IAreaRenderer Background
		{
			get { return m_Background; }
			set
			{
				if (m_Background != value)
				{
					if (m_Background != null)
					{
						m_Background.Dispose();
					}
					m_Background = value;
					OnVisualChanged();
				}
			}
		}

		public Color ForeColor
		{
			get { return m_ForeColor;}
			set
			{
				if (m_ForeColor != value)
				{
					m_ForeColor = value;
					OnVisualChanged();
				}
			}
		}

		public IAreaRenderer SelectionBackground
		{
			get { return m_SelectionBackground; }
			set
			{
				if (m_SelectionBackground != value)
				{
					m_SelectionBackground = value;
					OnVisualChanged();
				}
			}
		}

		public Color SelectionForeColor
		{
			get { return m_SelectionForeColor;}
			set
			{
				if (m_SelectionForeColor != value)
				{
					m_SelectionForeColor = value;
					OnVisualChanged();
				}
			}
		}

		public IAreaRenderer InactiveSelectionBackground
		{
			get { return m_InactiveSelectionBackground; }
			set
			{
				if (m_InactiveSelectionBackground != value)
				{
					m_InactiveSelectionBackground = value;
					OnVisualChanged();
				}
			}
		}

		public Color InactiveSelectionForeColor
		{
			get { return m_InactiveSelectionForeColor;}
			set
			{
				if (m_InactiveSelectionForeColor != value)
				{
					m_InactiveSelectionForeColor = value;
					OnVisualChanged();
				}
			}
		}

		public IAreaRenderer FocusBackground
		{
			get { return m_FocusBackground; }
			set
			{
				if (m_FocusBackground != value)
				{
					m_FocusBackground = value;
					OnVisualChanged();
				}
			}
		}

		public Color FocusForeColor
		{
			get { return m_FocusForeColor;}
			set
			{
				if (m_FocusForeColor != value)
				{
					m_FocusForeColor = value;
					OnVisualChanged();
				}
			}
		}

		/// <summary>
		/// A fixed opacity of 1.0 that is passed to every background renderer.
		/// </summary>
		public double Opacity
		{
			get{ return 1.0;}
		}

		/// <summary>
		/// Translates between ContentAlignment and the StringFormat's Alignment and LineAlignment
		/// through ObjectAlign; the setter raises VisualChanged even when the value does not
		/// change.
		/// </summary>
		public ContentAlignment TextAlignment
		{
			get { return ObjectAlign.StringFormatToContentAlignment(m_StringFormat); }
			set
			{
				ObjectAlign.ContentAlignmentToStringFormat(value, m_StringFormat);
				OnVisualChanged();
			}
		}

		public TextRenderingHint TextAntialias
		{
			get { return m_TextAntialias; }
			set
			{
				if (m_TextAntialias != value)
				{
					m_TextAntialias = value;
					OnVisualChanged();
				}
			}
		}

		/// <summary>
		/// Subclasses may change this format directly, but doing so raises no change event and does
		/// not mark the rectangles stale.
		/// </summary>
		protected StringFormat StringFormat
		{
			get { return m_StringFormat; }
		}

		public ContentAlignment ImageAlignment
		{
			get { return m_ImageAlignment; }
			set
			{
				if (m_ImageAlignment != value)
				{
					m_ImageAlignment = value;
					OnVisualChanged();
				}
			}
		}

		public ImageSizeMode ImageSizeMode
		{
			get { return m_ImageSizeMode; }
			set
			{
				if (m_ImageSizeMode != value)
				{
					m_ImageSizeMode = value;
					OnVisualChanged();
				}
			}
		}

		public int TextImageDistance
		{
			get { return m_TextImageDistance; }
			set
			{
				if (m_TextImageDistance != value)
				{
					m_TextImageDistance = value;
					OnVisualChanged();
				}
			}
		}

		public TextImageRelation TextImageRelation
		{
			get { return m_TextImageRelation; }
			set
			{
				if (m_TextImageRelation != value)
				{
					m_TextImageRelation = value;
					OnVisualChanged();
				}
			}
		}

		public int ImageDropShadowSize
		{
			get { return m_ImageDropShadowSize; }
			set
			{
				if (m_ImageDropShadowSize != value)
				{
					m_ImageDropShadowSize = value;
					OnVisualChanged();
				}
			}
		}
		
		public Color ImageDropShadowColor
		{
			get { return m_ImageDropShadowColor; }
			set
			{
				if (m_ImageDropShadowColor != value)
				{
					m_ImageDropShadowColor = value;
					OnVisualChanged();
				}
			}
		}

		public Color BorderColor
		{
			get { return m_BorderColor; }
			set
			{
				if (m_BorderColor != value)
				{
					m_BorderColor = value;
					OnVisualChanged();
				}
			}
		}
		public Color SelectionBorderColor
		{
			get { return m_SelectionBorderColor; }
			set
			{
				if (m_SelectionBorderColor != value)
				{
					m_SelectionBorderColor = value;
					OnVisualChanged();
				}
			}
		}

		public Color InactiveSelectionBorderColor
		{
			get { return m_InactiveSelectionBorderColor; }
			set
			{
				if (m_InactiveSelectionBorderColor != value)
				{
					m_InactiveSelectionBorderColor = value;
					OnVisualChanged();
				}
			}
		}

		public Color FocusBorderColor
		{
			get { return m_FocusBorderColor; }
			set
			{
				if (m_FocusBorderColor != value)
				{
					m_FocusBorderColor = value;
					OnVisualChanged();
				}
			}
		}

		/// <summary>
		/// These flags decide which inputs start an edit; changing them raises no event.
		/// </summary>
		public StartEditMode StartEditMode
		{
			get { return m_StartEditMode; }
			set { m_StartEditMode = value; }
		}

		/// <summary>
		/// The new instance is created through the runtime type's public parameterless constructor,
		/// so it gets theme defaults rather than this cell's settings.
		/// </summary>
		public virtual object Clone()
		{
			return Activator.CreateInstance(GetType());	// We don't copy data unless the class is sealed
		}
		#endregion

		#region IGCell

		/// <summary>
		/// Moves the ListChanged subscription from the old binding list to the new one; a plain
		/// IList gets no change notifications. A Reset notification with index -1 is then sent to
		/// OnListChanged directly, so subclasses refresh even when the new list cannot notify.
		/// </summary>
		public virtual System.Collections.IList List
		{
			get { return m_List; }
			set
			{
				IBindingList l = m_List as IBindingList;
				if (l != null)
				{
					l.ListChanged -= new ListChangedEventHandler(OnListChanged);
				}
				m_List = value;
				l = m_List as IBindingList;
				if (l != null)
				{
					l.ListChanged += new ListChangedEventHandler(OnListChanged);
				}
				OnListChanged(m_List, new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		public virtual Size MinimumSize
		{
			get { return m_Size; }
		}

		/// <summary>
		/// A size change raises LayoutChanged, while FinalSize and ForegroundMargins below only
		/// mark the internal rectangles stale and raise no event.
		/// </summary>
		public virtual Size Size
		{
			get { return m_Size; }
			set
			{
				if (m_Size != value)
				{
					m_Size = value;
					OnLayoutChanged();
				}
			}
		}

		public virtual Size FinalSize
		{
			get { return m_FinalSize; }
			set
			{
				if (m_FinalSize != value)
				{
					m_FinalSize = value;
					OnInternalLayoutChanged();
				}
			}
		}

		public Margins ForegroundMargins
		{
			get { return m_ForegroundMargin; }
			set
			{
				if (m_ForegroundMargin != value)
				{
					m_ForegroundMargin = value;
					OnInternalLayoutChanged();
				}
			}
		}

		/// <summary>
		/// Left or right feedback draws a vertical line at the rectangle's horizontal centre, inset
		/// 4 px at each end, with 4x4 circles at both ends. Example: Rect (10,0,20,30) gives x=20,
		/// a line from y=4 to y=26, and circles at (18,0) and (18,26). Hit feedback outlines Rect;
		/// the left and right flags take precedence over Hit.
		/// </summary>
		public virtual void DrawDragDropFeedback(PaintEventArgs e, int Index, DragDropFeedback Feedback, Rectangle Rect)
		{
			Graphics g = e.Graphics;
			Pen p = new Pen(Color.Black);
			if ((Feedback & (DragDropFeedback.DropCellLeft | DragDropFeedback.DropCellRight)) != 0)
			{
				int x = Rect.X + Rect.Width / 2;
				g.DrawLine(p, x, Rect.Top + 4, x, Rect.Bottom - 4);
				Rectangle r = new Rectangle(x - 2, Rect.Top, 4, 4);
				g.DrawEllipse(p, r);
				r.Y = Rect.Bottom - 4;
				g.DrawEllipse(p, r);
			}
			else if ((Feedback & DragDropFeedback.DropCellHit) != 0)
			{
				g.DrawRectangle(p, Rect);
			}
			p.Dispose();
		}

		public virtual DragDropTestInfo DragDropTest(Point CellPoint, DragDropTestInfo Test)
		{
			return Test;
		}

		/// <summary>
		/// The selection border is painted last so it lies on top of the plain border, and only for
		/// the selected, focused or inactive-selected states.
		/// </summary>
		public virtual void Draw(PaintEventArgs E, int Index, DrawState ADrawState, Rectangle ClientRect)
		{
			OnDrawBackground(E, Index, ADrawState, ClientRect);
			OnDrawForeground(E, Index, ADrawState, ClientRect);
			OnDrawBorder(E, Index, ADrawState, ClientRect);
			if ((ADrawState & (DrawState.Selected | DrawState.Focused | DrawState.InactiveSelected)) != 0)
			{
				OnDrawSelectionBorder(E, Index, ADrawState, ClientRect);
			}
		}

		/// <summary>
		/// Renders the cell into a new 32-bit ARGB bitmap with draw state 0, so the normal
		/// background and ForeColor are used; the caller owns the returned bitmap.
		/// </summary>
		public virtual Image GetDragImage(int Index, Rectangle CellRect)
		{
			Bitmap b = new Bitmap(CellRect.Width, CellRect.Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b);
			Draw(new PaintEventArgs(g, CellRect), Index, 0, CellRect);
			g.Dispose();
			return b;
		}

		#endregion

		#region Editing

		public virtual bool CanEdit
		{
			get { return m_StartEditMode != StartEditMode.None; }
		}

		public virtual bool IsEditing
		{
			get { return m_EditControl != null; }
		}

		public int EditIndex
		{
			get { return m_EditIndex; }
		}

		public Control EditControl
		{
			get { return m_EditControl; }
		}

		/// <summary>
		/// Refuses to start when no start mode is set or an edit is already running. A null start
		/// value is replaced by GetEditValue, and the index and control are recorded only when
		/// InternalStartEdit succeeds. The control is returned through AnEditControl and is not
		/// added to any parent here.
		/// </summary>
		public virtual bool StartEdit(int Index, object StartEditValue, out Control AnEditControl)
		{
			AnEditControl = null;
			if (!CanEdit || IsEditing)
				return false;
			if (StartEditValue == null)
				StartEditValue = GetEditValue(Index);
			if (InternalStartEdit(Index, StartEditValue, out AnEditControl))
			{
				m_EditControl = AnEditControl;
				m_EditIndex = Index;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when no edit is active. Cancel drops the edit without calling SetEditValue.
		/// A commit succeeds only if InternalEndEdit and then SetEditValue both return true;
		/// otherwise the edit stays active and false is returned. The edit control is not disposed
		/// here.
		/// </summary>
		public virtual bool EndEdit(bool Cancel)
		{
			if (IsEditing)
			{
				if (Cancel)
				{
					m_EditControl = null;
					m_EditIndex = -1;
					return true;
				}
				object Value;
				if (InternalEndEdit(out Value) && SetEditValue(m_EditIndex, Value))
				{
					m_EditControl = null;
					m_EditIndex = -1;
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// The default editor is a white TextBox placed on the cell-local TextRectangle. The start
		/// value is converted to text with its TypeConverter, and a null value gives an empty box.
		/// </summary>
		protected virtual bool InternalStartEdit(int Index, object StartEditValue, out Control EditControl)
		{
			TextBox tb = new TextBox();
			tb.Bounds = TextRectangle;
			tb.BackColor = Color.White;
			tb.TextAlign = ObjectAlign.ConvertAlign(TextAlignment);
			if (StartEditValue != null)
			{
				tb.Text = TypeDescriptor.GetConverter(StartEditValue).ConvertToString(StartEditValue);
			}
			else
			{
				tb.Text = null;
			}
			EditControl = tb;
			return true;
		}

		/// <summary>
		/// This casts the edit control to TextBox, so a subclass that overrides InternalStartEdit
		/// with another control type must override this as well.
		/// </summary>
		protected virtual bool InternalEndEdit(out object EditValue)
		{
			EditValue = ((TextBox)m_EditControl).Text;
			return true;
		}

		/// <summary>
		/// The base cell has no value source: it supplies null as the start value, and SetEditValue
		/// below accepts any value without storing it.
		/// </summary>
		protected virtual object GetEditValue(int index)
		{
			return null;
		}

		protected virtual bool SetEditValue(int index, object value)
		{
			return true;
		}

		#endregion

		#region User Interaction

		public virtual bool CanSelect(int Index, Point CellPoint)
		{
			return true;
		}

		public virtual void OnMouseDown(IndexMouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(IndexMouseEventArgs e)
		{
		}

		public virtual void OnMouseMove(IndexMouseEventArgs e)
		{
		}

		public virtual void OnMouseEnter(IndexEventArgs e)
		{
		}

		public virtual void OnMouseLeave(IndexEventArgs e)
		{
		}

		/// <summary>
		/// Starts an edit only if the DoubleClick flag is set, no modifier key is held and the
		/// mouse point lies inside TextRectangle; the point is compared with the cell-local
		/// rectangle as given.
		/// </summary>
		public virtual void OnDoubleClick(IndexMouseEventArgs e)
		{
			if ((StartEditMode & StartEditMode.DoubleClick) == StartEditMode.DoubleClick && Control.ModifierKeys == 0)
			{
				if (TextRectangle.Contains(e.MouseEventArgs.X, e.MouseEventArgs.Y))
				{
					GCellView.StartEdit(e.Index, null);
				}
			}
		}

		public virtual void OnClick(IndexMouseEventArgs e)
		{
			if ((StartEditMode & StartEditMode.SingleClick) == StartEditMode.SingleClick && Control.ModifierKeys == 0)
			{
				if (TextRectangle.Contains(e.MouseEventArgs.X, e.MouseEventArgs.Y))
				{
					GCellView.StartEdit(e.Index, null);
				}
			}
		}

		public virtual void OnKeyUp(IndexKeyEventArgs e)
		{
		}

		/// <summary>
		/// F2 and Return each start an edit only when their own StartEditMode flag is set.
		/// </summary>
		public virtual void OnKeyDown(IndexKeyEventArgs e)
		{
			bool StartEdit = e.KeyEventArgs.KeyCode == Keys.F2 && (StartEditMode & StartEditMode.F2Key) == StartEditMode.F2Key;
			StartEdit |= e.KeyEventArgs.KeyCode == Keys.Return && (StartEditMode & StartEditMode.Enter) == StartEditMode.Enter;
			if (StartEdit)
			{
				GCellView.StartEdit(e.Index, null);
			}
		}

		public virtual void OnKeyPress(IndexKeyPressEventArgs e)
		{
		}

		public virtual void OnFocusLeaving(IndexCancelEventArgs e)
		{
		}

		public virtual void OnFocusLeft(IndexEventArgs e)
		{
		}

		public virtual void OnFocusEntering(IndexCancelEventArgs e)
		{
		}

		public virtual void OnFocusEntered(IndexEventArgs e)
		{
		}

		public virtual void OnIndexDragAccept(IndexDragEventArgs e)
		{
		}

		public virtual void OnIndexDragDrop(IndexDragEventArgs e)
		{
		}

		public virtual void OnContextMenuItems(IndexContextMenuItemsCancelEventArgs e)
		{

		}

		public virtual void OnToolTip(IndexToolTipEventArgs e)
		{
		}

		#endregion

		#region Change Notifications



		protected virtual void OnLayoutChanged()
		{
			m_InternalRectanglesValid = false;
			if (LayoutChanged != null)
			{
				LayoutChanged(this);
			}
		}

		/// <summary>
		/// FinalSize and margin changes only mark the rectangles stale and raise no event.
		/// </summary>
		protected virtual void OnInternalLayoutChanged()
		{
			m_InternalRectanglesValid = false;
		}

		/// <summary>
		/// Visual changes also mark the rectangles stale, because the font and the text-image
		/// relation affect the layout.
		/// </summary>
		protected virtual void OnVisualChanged()
		{
			m_InternalRectanglesValid = false;
			if (VisualChanged != null)
			{
				VisualChanged(this);
			}
		}

		protected virtual void OnGCellViewChanged()
		{
		}

		protected virtual void OnListChanged(object sender, ListChangedEventArgs e)
		{
		}

		#endregion

		#region Rendering

		/// <summary>
		/// OnGCellViewChanged runs only when a different view is assigned.
		/// </summary>
		public GalrozaGCellView GCellView
		{
			get
			{
				return m_CellView;
			}
			set
			{
				if (m_CellView != value)
				{
					m_CellView = value;
					OnGCellViewChanged();
				}
			}
		}

		/// <summary>
		/// By default the displayed text is the row index, for example 5 gives "5".
		/// </summary>
		protected virtual string GetDisplayText(int Index)
		{
			return Index.ToString();
		}

		protected virtual Image GetImage(int Index)
		{
			return null;
		}

		protected virtual Font GetCellFont()
		{
			if (m_Font == null)
			{
				return Control.DefaultFont;
			}
			return m_Font;
		}

		/// <summary>
		/// Only one background is painted, chosen in the order Selected, Focused, InactiveSelected;
		/// with none of these flags the normal Background is used. Example: Selected|Focused paints
		/// SelectionBackground. A null renderer leaves that state unpainted.
		/// </summary>
		protected virtual void OnDrawBackground(PaintEventArgs E, int Index, DrawState DrawState, Rectangle Rect)
		{
			if ((DrawState & (WELTETIX.BaseControls.GCellView.DrawState.Selected | WELTETIX.BaseControls.GCellView.DrawState.Focused | WELTETIX.BaseControls.GCellView.DrawState.InactiveSelected)) == 0)
			{
				if (m_Background != null)
				{
					m_Background.Draw(E, Rect, Opacity);
				}
			}
			else if ((DrawState & WELTETIX.BaseControls.GCellView.DrawState.Selected) != 0)
			{
				if (m_SelectionBackground != null)
				{
					m_SelectionBackground.Draw(E, Rect, Opacity);
				}
			}
			else if ((DrawState & WELTETIX.BaseControls.GCellView.DrawState.Focused) != 0)
			{
				if (m_FocusBackground != null)
				{
					m_FocusBackground.Draw(E, Rect, Opacity);
				}
			}
			else if ((DrawState & WELTETIX.BaseControls.GCellView.DrawState.InactiveSelected) != 0)
			{
				if (m_InactiveSelectionBackground != null)
				{
					m_InactiveSelectionBackground.Draw(E, Rect, Opacity);
				}
			}
		}

		/// <summary>
		/// The width and height are reduced by 1 so the 1-px pen stays inside Rect.
		/// </summary>
		protected virtual void OnDrawBorder(PaintEventArgs E, int Index, DrawState DrawState, Rectangle Rect)
		{
			if (m_BorderColor != Color.Transparent)
			{
				Pen p = new Pen(m_BorderColor);
				E.Graphics.DrawRectangle(p, Rect.X, Rect.Y, Rect.Width - 1, Rect.Height - 1);
				p.Dispose();
			}
		}

		/// <summary>
		/// The choice order here is Focused, Selected, InactiveSelected, unlike the background and
		/// text colour, which check Selected first. The rectangle is shrunk by 1 px and drawn with
		/// a 2-px pen. Example: Rect (0,0,100,20) becomes SelectRect (1,1,98,18) and is drawn as
		/// (1,1,97,17).
		/// </summary>
		protected virtual void OnDrawSelectionBorder(PaintEventArgs E, int Index, DrawState ADrawState, Rectangle Rect)
		{
			Rectangle SelectRect = Rect;
			SelectRect.Inflate(-1, -1);
			if ((ADrawState & DrawState.Focused) != 0)
			{
				if (m_FocusBorderColor != Color.Transparent)
				{
					Pen p = new Pen(m_FocusBorderColor, 2);
					E.Graphics.DrawRectangle(p, SelectRect.X, SelectRect.Y, SelectRect.Width - 1, SelectRect.Height - 1);
					p.Dispose();
				}
			}
			else if ((ADrawState & DrawState.Selected) != 0)
			{
				if (m_SelectionBorderColor != Color.Transparent)
				{
					Pen p = new Pen(m_SelectionBorderColor, 2);
					E.Graphics.DrawRectangle(p, SelectRect.X, SelectRect.Y, SelectRect.Width - 1, SelectRect.Height - 1);
					p.Dispose();
				}
			}
			else if ((ADrawState & DrawState.InactiveSelected) != 0)
			{
				if (m_InactiveSelectionBorderColor != Color.Transparent)
				{
					Pen p = new Pen(m_InactiveSelectionBorderColor, 2);
					E.Graphics.DrawRectangle(p, SelectRect.X, SelectRect.Y, SelectRect.Width - 1, SelectRect.Height - 1);
					p.Dispose();
				}
			}
		}

		/// <summary>
		/// Both rectangle properties recompute the cached layout on first access after any
		/// invalidating change.
		/// </summary>
		protected virtual Rectangle TextRectangle
		{
			get
			{
				if (!m_InternalRectanglesValid)
				{
					UpdateInternalRectangles();
				}
				return m_TextRectangle;
			}
		}

		protected virtual Rectangle ImageRectangle
		{
			get
			{
				if (!m_InternalRectanglesValid)
				{
					UpdateInternalRectangles();
				}
				return m_ImageRectangle;
			}
		}

		/// <summary>
		/// Starts from FinalSize less the margins, with each dimension at least 1; for example
		/// 100x20 with all margins 2 gives (2,2,96,16). With text above image and a font height of
		/// 13, the text gets height 15, and the image gets FinalSize.Height minus 15 = 5 at Y=17.
		/// With image before text, the image becomes a 16x16 square at (2,2), and the text starts
		/// at X=19 and runs to the cell's right edge (81 px wide). Other relations leave text and
		/// image sharing the full area.
		/// </summary>
		protected virtual void UpdateInternalRectangles()
		{
			m_ImageRectangle = new Rectangle(m_ForegroundMargin.Left, m_ForegroundMargin.Top, Math.Max(1, FinalSize.Width - m_ForegroundMargin.Left - m_ForegroundMargin.Right), Math.Max(1, FinalSize.Height - m_ForegroundMargin.Top - m_ForegroundMargin.Bottom));
			m_TextRectangle = m_ImageRectangle;

			if (m_TextImageRelation == TextImageRelation.TextAboveImage)
			{
				m_TextRectangle.Height = GetCellFont().Height + 2;
				m_ImageRectangle.Height = FinalSize.Height - m_TextRectangle.Height;
				m_ImageRectangle.Y += m_TextRectangle.Height;
			}
			else if (m_TextImageRelation == TextImageRelation.ImageAboveText)
			{
				m_TextRectangle.Height = GetCellFont().Height + 2;
				m_ImageRectangle.Height = FinalSize.Height - m_TextRectangle.Height;
				m_TextRectangle.Y += m_ImageRectangle.Height;
			}
			else if (m_TextImageRelation == TextImageRelation.ImageBeforeText)
			{
				m_ImageRectangle.Width = m_ImageRectangle.Height;
				m_TextRectangle.X = m_ImageRectangle.Right + 1;
				m_TextRectangle.Width = Math.Max(0, FinalSize.Width - m_TextRectangle.X);
			}

			m_InternalRectanglesValid = true;
		}

		/// <summary>
		/// Each rectangle is moved from cell-local coordinates into DisplayRect and clipped to it.
		/// The image is drawn first so the text lies over it, and null or empty text draws nothing.
		/// </summary>
		protected virtual void OnDrawForeground(PaintEventArgs E, int Index, DrawState DrawState, Rectangle DisplayRect)
		{
			Image i = GetImage(Index);
			if (i != null)
			{
				Rectangle ImageRect = ImageRectangle;
				ImageRect.Offset(DisplayRect.X, DisplayRect.Y);
				ImageRect.Intersect(DisplayRect);

				DrawImage(E.Graphics, ImageRect, i);
			}

			string Text = GetDisplayText(Index);
			if ((Text != null) && (Text.Length > 0))
			{
				Rectangle TextRect = TextRectangle;
				TextRect.Offset(DisplayRect.X, DisplayRect.Y);
				TextRect.Intersect(DisplayRect);

				m_TextDrawState = DrawState;
				DrawText(E.Graphics, TextRect, Text);
				m_TextDrawState = 0;
			}
		}

		/// <summary>
		/// Sets the antialias hint on the caller's Graphics and does not restore it.
		/// </summary>
		protected virtual void DrawText(Graphics g, Rectangle DisplayRect, string Text)
		{
			using (SolidBrush brush = new SolidBrush(GetTextColor()))
			{
				g.TextRenderingHint = m_TextAntialias;
				g.DrawString(Text, GetCellFont(), brush, DisplayRect, m_StringFormat);
			}
		}

		/// <summary>
		/// Checks Selected, then Focused, then InactiveSelected, the same order as
		/// OnDrawBackground.
		/// </summary>
		private Color GetTextColor()
		{
			if ((m_TextDrawState & DrawState.Selected) != 0)
				return m_SelectionForeColor;
			if ((m_TextDrawState & DrawState.Focused) != 0)
				return m_FocusForeColor;
			if ((m_TextDrawState & DrawState.InactiveSelected) != 0)
				return m_InactiveSelectionForeColor;
			return m_ForeColor;
		}

		/// <summary>
		/// The area is first reduced by the shadow size to leave room for the shadow on the right
		/// and bottom, and r records where the image actually went. NormalSize aligns the image at
		/// its own size without scaling, Fill stretches it, and FillWithRatio keeps the aspect
		/// ratio. For r=(0,0,16,16) and size 3, the shadow strips are (16,3,3,16) on the right and
		/// (3,16,13,3) below; the right strip also covers the corner.
		/// </summary>
		protected virtual void DrawImage(Graphics g, Rectangle DisplayRect, Image AnImage)
		{
			DisplayRect.Width -= m_ImageDropShadowSize;
			DisplayRect.Height -= m_ImageDropShadowSize;
			
			Rectangle r = DisplayRect;
			switch (m_ImageSizeMode)
			{
				case ImageSizeMode.NormalSize:
					Point Origin = ObjectAlign.Align(ImageAlignment, AnImage.Size, DisplayRect);
					r = new Rectangle(Origin, AnImage.Size);
					g.DrawImage(AnImage, new Rectangle(Origin, AnImage.Size));
					break;
				case ImageSizeMode.Fill:
					g.DrawImage(AnImage, r);
					break;
				case ImageSizeMode.FillWithRatio:
					r = ObjectAlign.FillWithRatio(AnImage.Size, DisplayRect);
					g.DrawImage(AnImage, r);
					break;
			}

			if (m_ImageDropShadowSize != 0)
			{
				Brush b = new SolidBrush(m_ImageDropShadowColor);

				Rectangle shadowRect1 = new Rectangle(r.Right, r.Top + m_ImageDropShadowSize, m_ImageDropShadowSize, r.Height);
				g.FillRectangle(b, shadowRect1);
				Rectangle shadowRect2 = new Rectangle(r.Left + m_ImageDropShadowSize, r.Bottom, r.Width - m_ImageDropShadowSize, m_ImageDropShadowSize);
				g.FillRectangle(b, shadowRect2);

				b.Dispose();
			}
		}

		#endregion
	}
}
