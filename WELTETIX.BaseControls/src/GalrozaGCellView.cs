/*
 * Shows a bound list as a scrollable grid of cells, leaving geometry, painting and hit testing to
 * the abstract OnLayout* methods a subclass supplies. Data enters through DataSource, which must
 * be an IList or an IListSource with one list; that source drives the cell count, the selection's
 * Maximum and a focus index kept in step with the BindingContext's CurrencyManager. Mouse and key
 * input is hit-tested into cell indices and turned into focus and selection changes, then passed
 * first to the view's Cell* events and, unless cancelled, to the IGCell involved. Clicks are split
 * from double clicks with a timer, moves past the drag threshold start a drag with a translucent
 * tiled image, and editing hosts a cell-supplied control as a child until EndEdit removes it.
 * Client points become layout points by subtracting ScrollPosition, and layout rectangles are
 * offset by ScrollPosition before they are invalidated.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls.Themes;

using WELTETIX.BaseControls.GCellView;

namespace WELTETIX.BaseControls {
	/// <summary>
	/// Summary description for GalrozaGCellView.
	/// </summary>
  [ToolboxItem(false)]
  public abstract class GalrozaGCellView : GalrozaScrollContainer, ISelectionStore{

	  /// <summary>
	  /// Signature of DrawDragDropFeedback handlers; OnDrawDragDropFeedback passes the graphics,
	  /// the target bounds, the cell index and the feedback kind.
	  /// </summary>
	  public delegate void DrawDragDropFeedbackEventHandler(object sender, 
	    Graphics g, Rectangle Bounds, int Index, DragDropFeedback Feedback);

	  /// <summary>
	  /// NonCellArea starts a rubber band only when the press missed every cell, None never starts
	  /// one, and Everywhere starts one from any press and also stops cell presses from starting a
	  /// drag in OnMouseMove.
	  /// </summary>
	  public enum RubberBandModes {NonCellArea, None, Everywhere};

	  /// <summary>
	  /// Set by OnMouseDown and acted on by OnMouseUp: WaitDoubleClick arms the double-click timer
	  /// so the click is delayed, Click raises OnClick at once, and NoClick raises nothing.
	  /// </summary>
	  private enum MouseClickState {NoClick, Click, WaitDoubleClick};

      //---------------------
      // CellClick
      //
      private IndexMouseCancelEventHandler CellClickEvent;

      /// <summary>
      /// Explicit accessors combine handlers into the private backing delegate; OnClick raises this
      /// only when the pressed cell is a data cell, and setting Cancel stops the cell's own
      /// OnClick.
      /// </summary>
      public event IndexMouseCancelEventHandler CellClick{
		  add{
			  CellClickEvent =
				  (IndexMouseCancelEventHandler) Delegate.Combine(this.CellClickEvent, value);
		  }
		  remove{
			  CellClickEvent = 
				  (IndexMouseCancelEventHandler) Delegate.Remove(this.CellClickEvent, value);
		  }
      }
      //---------------------
      // CellDoubleClick
      //
      private IndexMouseCancelEventHandler CellDoubleClickEvent;

      /// <summary>
      /// Raised from OnDoubleClick for data cells; setting Cancel keeps the cell's OnDoubleClick
      /// from running.
      /// </summary>
      public event IndexMouseCancelEventHandler CellDoubleClick{
		  add{
			  CellDoubleClickEvent =
				  (IndexMouseCancelEventHandler) Delegate.Combine(this.CellDoubleClickEvent, value);
		  }
		  remove{
			  CellDoubleClickEvent = 
				  (IndexMouseCancelEventHandler) Delegate.Remove(this.CellDoubleClickEvent, value);
		  }
      }
      //---------------------
      // CellKeyDown
      //
      private IndexKeyCancelEventHandler CellKeyDownEvent;

      /// <summary>
      /// Raised from HandleKeys for the focused cell before that cell sees the key; setting Cancel
      /// also skips arrow and page navigation.
      /// </summary>
      public event IndexKeyCancelEventHandler CellKeyDown{
		  add{
			  CellKeyDownEvent =
				  (IndexKeyCancelEventHandler) Delegate.Combine(this.CellKeyDownEvent, value);
		  }
		  remove{
			  CellKeyDownEvent = 
				  (IndexKeyCancelEventHandler) Delegate.Remove(this.CellKeyDownEvent, value);
		  }
      }
      //---------------------
      // CellKeyUp
      //
      private IndexKeyCancelEventHandler CellKeyUpEvent;

      /// <summary>
      /// Raised from OnKeyUp for the focused cell; setting Cancel keeps the cell's OnKeyUp from
      /// running.
      /// </summary>
      public event IndexKeyCancelEventHandler CellKeyUp{
		  add{
			  CellKeyUpEvent =
				  (IndexKeyCancelEventHandler) Delegate.Combine(this.CellKeyUpEvent, value);
		  }
		  remove{
			  CellKeyUpEvent = 
				  (IndexKeyCancelEventHandler) Delegate.Remove(this.CellKeyUpEvent, value);
		  }
      }
      //---------------------
      // CellKeyPress
      //
      private IndexKeyPressCancelEventHandler CellKeyPressEvent;

      /// <summary>
      /// Raised from OnKeyPress for the focused cell after tab, enter and clipboard control
      /// characters have been filtered out.
      /// </summary>
      public event IndexKeyPressCancelEventHandler CellKeyPress{
		  add{
			  CellKeyPressEvent =
				  (IndexKeyPressCancelEventHandler) Delegate.Combine(this.CellKeyPressEvent, value);
		  }
		  remove{
			  CellKeyPressEvent = 
				  (IndexKeyPressCancelEventHandler) Delegate.Remove(this.CellKeyPressEvent, value);
		  }
      }
      //---------------------
      // CellContextMenu
      //
      private IndexContextMenuItemsCancelEventHandler CellContextMenuEvent;

      /// <summary>
      /// Raised while the context menu pops up, after the hit cell has added its own items, and
      /// only when the cell did not set Cancel.
      /// </summary>
      public event IndexContextMenuItemsCancelEventHandler CellContextMenu{
		  add{
			  CellContextMenuEvent =
				  (IndexContextMenuItemsCancelEventHandler) Delegate.Combine(this.CellContextMenuEvent, value);
		  }
		  remove{
			  CellContextMenuEvent = 
				  (IndexContextMenuItemsCancelEventHandler) Delegate.Remove(this.CellContextMenuEvent, value);
		  }
      }
      //---------------------
      // CellToolTip
      //
      private IndexToolTipCancelEventHandler CellToolTipEvent;

      /// <summary>
      /// OnMouseMove raises this when the pointer enters a new cell and tooltips are active; a
      /// handler that sets Cancel supplies the text itself, otherwise the cell's OnToolTip does.
      /// </summary>
      public event IndexToolTipCancelEventHandler CellToolTip{
		  add{
			  CellToolTipEvent =
				  (IndexToolTipCancelEventHandler) Delegate.Combine(this.CellToolTipEvent, value);
		  }
		  remove{
			  CellToolTipEvent = 
				  (IndexToolTipCancelEventHandler) Delegate.Remove(this.CellToolTipEvent, value);
		  }
      }
      //---------------------
      // CellStartEdit
      //
      private IndexCancelEventHandler CellStartEditEvent;

      /// <summary>
      /// Raised by StartEdit after the cell reports CanEdit; setting Cancel stops the edit before
      /// the cell creates its control.
      /// </summary>
      public event IndexCancelEventHandler CellStartEdit{
		  add{
			  CellStartEditEvent =
				  (IndexCancelEventHandler) Delegate.Combine(this.CellStartEditEvent, value);
		  }
		  remove{
			  CellStartEditEvent = 
				  (IndexCancelEventHandler) Delegate.Remove(this.CellStartEditEvent, value);
		  }
      }
      //---------------------
      // CellEndEdit
      //
      private IndexCancelEventHandler CellEndEditEvent;

      /// <summary>
      /// Raised by EndEdit after the edit control has been removed, with Cancel telling whether the
      /// edit was discarded.
      /// </summary>
      public event IndexCancelEventHandler CellEndEdit{
		  add{
			  CellEndEditEvent =
				  (IndexCancelEventHandler) Delegate.Combine(this.CellEndEditEvent, value);
		  }
		  remove{
			  CellEndEditEvent = 
				  (IndexCancelEventHandler) Delegate.Remove(this.CellEndEditEvent, value);
		  }
      }
      //---------------------
      // IndexDragDrop
      //
      private IndexDragEventHandler IndexDragDropEvent;

      /// <summary>
      /// Raised from OnDragDrop with a fresh layout drop test at the drop point; it fires whether
      /// or not IndexDragAccept has handlers.
      /// </summary>
      public event IndexDragEventHandler IndexDragDrop{
		  add{
			  IndexDragDropEvent =
				  (IndexDragEventHandler) Delegate.Combine(this.IndexDragDropEvent, value);
		  }
		  remove{
			  IndexDragDropEvent = 
				  (IndexDragEventHandler) Delegate.Remove(this.IndexDragDropEvent, value);
		  }
      }
      //---------------------
      // IndexDragAccept
      //
      private IndexDragEventHandler IndexDragAcceptEvent;

      /// <summary>
      /// Raised on drag enter and on every drag over, only while AllowDrop is set; the
      /// DragDropFeedback a handler leaves decides what OnPaint draws over the target cell.
      /// </summary>
      public event IndexDragEventHandler IndexDragAccept{
		  add{
			  IndexDragAcceptEvent =
				  (IndexDragEventHandler) Delegate.Combine(this.IndexDragAcceptEvent, value);
		  }
		  remove{
			  IndexDragAcceptEvent = 
				  (IndexDragEventHandler) Delegate.Remove(this.IndexDragAcceptEvent, value);
		  }
      }
      //---------------------
      // StartDrag
      //
      private StartDragEventHandler StartDragEvent;

      /// <summary>
      /// Raised first in OnItemDrag; a handler cancels the drag by setting AllowedEffects to None
      /// and may supply Data and Image itself.
      /// </summary>
      public event StartDragEventHandler StartDrag{
		  add{
			  StartDragEvent =
				  (StartDragEventHandler) Delegate.Combine(this.StartDragEvent, value);
		  }
		  remove{
			  StartDragEvent = 
				  (StartDragEventHandler) Delegate.Remove(this.StartDragEvent, value);
		  }
      }
      //---------------------
      // SupplyDataObject
      //
      private DataObjectEventHandler SupplyDataObjectEvent;

      /// <summary>
      /// Raised only when the StartDrag handlers left Data null; a DataObject set here becomes the
      /// drag payload.
      /// </summary>
      public event DataObjectEventHandler SupplyDataObject{
		  add{
			  SupplyDataObjectEvent =
				  (DataObjectEventHandler) Delegate.Combine(this.SupplyDataObjectEvent, value);
		  }
		  remove{
			  SupplyDataObjectEvent = 
				  (DataObjectEventHandler) Delegate.Remove(this.SupplyDataObjectEvent, value);
		  }
      }
      //---------------------
      // DrawDragDropFeedback
      //
      private DrawDragDropFeedbackEventHandler DrawDragDropFeedbackEvent;

      /// <summary>
      /// Invoked from OnDrawDragDropFeedback so that host code can paint custom drop feedback.
      /// </summary>
      public event DrawDragDropFeedbackEventHandler DrawDragDropFeedback{
		  add{
			  DrawDragDropFeedbackEvent =
				  (DrawDragDropFeedbackEventHandler) Delegate.Combine(this.DrawDragDropFeedbackEvent, value);
		  }
		  remove{
			  DrawDragDropFeedbackEvent = 
				  (DrawDragDropFeedbackEventHandler) Delegate.Remove(this.DrawDragDropFeedbackEvent, value);
		  }
      }
      //---------------------
      
	  public GalrozaGCellView() : base() {
		  // All painting happens in OnPaint, which draws the background itself because
		  // OnPaintBackground is empty; double buffering hides the partial frames.
		  SetStyle(
			  ControlStyles.UserPaint 
			  | ControlStyles.Selectable 
			  | ControlStyles.AllPaintingInWmPaint
			  | ControlStyles.DoubleBuffer
			  ,true);

		  // Click and DoubleClick are not raised by the framework; OnMouseDown, OnMouseUp and the
		  // double-click timer decide when OnClick and OnDoubleClick run.
		  SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);

		  EnableSelectionScroll = true;

		  CornerMode = ScrollContainerCornermode.FillWithVScrollBar;
		  AreaRenderer Background = new AreaRenderer();
		  this.Background = Background;
		  Background.Style = AreaRendererStyle.SolidColor;

		  Size = new System.Drawing.Size(200, 200);

		  // The field is set directly so no selection, currency or edit logic runs during
		  // construction; -1 means no focused cell.
		  m_FocusIndex = -1;
		  m_HighlightFocusCell = false;

		  // The Selection setter hooks Changed to a repaint and sets Maximum to CellCount, which
		  // is 0 here since no DataSource has been set yet.
		  Selection = new SelectionBase();

		  m_HandledKeys = WELTETIX.BaseControls.HandledKeys.Default;

		  // An empty hit result so OnMouseMove can test IsHit before any press has been recorded.
		  m_MouseDownHitTestInfo = new HitTestInfo();

		  // The interval equals the system double-click time; a tick delivers the delayed single
		  // click unless a second press stops the timer first.
		  m_DoubleClickTimer = new System.Windows.Forms.Timer();
		  m_DoubleClickTimer.Interval = System.Windows.Forms.SystemInformation.DoubleClickTime;
		  m_DoubleClickTimer.Tick += new EventHandler(WaitDoubleClickTick);

		  // The drag image is drawn at 30% opacity and follows the pointer through OnGiveFeedback.
		  m_TransparentDrag = new TransparentDrag();
		  m_TransparentDrag.Opacity = 0.3;

		  // The menu's items are rebuilt on every Popup from the position of the last mouse press.
		  ContextMenu = new GalrozaContextMenu(true);
		  ContextMenu.Popup += new System.EventHandler(OnContextMenuPopup);

		  m_ToolTip = new System.Windows.Forms.ToolTip();
		  // Tooltips wait one second and start inactive, which matches the DefaultValue(false) on
		  // ToolTipActive.
		  m_ToolTip.InitialDelay = 1000;
		  ToolTipActive = false;
	  }

	  private IAreaRenderer m_Background;

	  public IAreaRenderer Background {
		  get {
			  return m_Background;
		  }

		  // Any renderer change repaints the whole control; a null renderer draws nothing behind
		  // the cells and makes GetDragImage fill with white.
		  set {
			  m_Background = value;
			  Invalidate();
		  }
	  }

	  /// <summary>
	  /// Pen color for the rubber-band outline drawn by OnPaintMouseSelectionFrame.
	  /// </summary>
	  private Color m_MouseSelectionFrameColor = Color.Gray;
		[
			Category("Appearance"),
			Description("The color of the frame of the rectangle spawned with left button to select items.")
		]
  	public Color MouseSelectionFrameColor {
		  get {
			  return m_MouseSelectionFrameColor;
		  }

		  set {
			  m_MouseSelectionFrameColor = value;
		  }
	  }

	  /// <summary>
	  /// The default is black at alpha 30 of 255, a light translucent shade; Color.Transparent
	  /// skips the fill completely.
	  /// </summary>
	  private Color m_MouseSelectionBackgroundColor = Color.FromArgb(30, 0, 0, 0);
		[
			Category("Appearance"),
			Description("The color of the background of the rectangle spawned with left button to select items. Set to Color.Transparent to disabled background.")
		]
  	public Color MouseSelectionBackgroundColor {
		  get {
			  return m_MouseSelectionBackgroundColor;
		  }

		  set {
			  m_MouseSelectionBackgroundColor = value;
		  }
	  }

	  /// <summary>
	  /// With no initializer this starts as NonCellArea, the enum's first member, which matches the
	  /// DefaultValue attribute.
	  /// </summary>
	  private RubberBandModes m_RubberBandMode;

		// RubberBand is the getting-a-selection-rectangle-thing you may get when dragging
		// around in the non-cell-area.

		[
			Category("Behavior"),	
			DefaultValue(RubberBandModes.NonCellArea),	
  			Description("Determines how to handle rubberband mouse selection.")
		]
	  public RubberBandModes RubberBandMode {
		  get {
			  return m_RubberBandMode;
		  }

		  set {
			  m_RubberBandMode = value;
		  }
	  }
	  //---------------------------------------------
	  // DataSource support, simple ILIst based
	  //

	  private System.Collections.IList m_ListCache;
	  /// <summary>
	  /// Set while bound to a BindingContext; its PositionChanged drives the focus and
	  /// OnFocusIndexChanged writes the focus back to it.
	  /// </summary>
	  private CurrencyManager m_CurrencyManager;

	  /// <summary>
	  /// An IListSource without a list collection yields GetList() on every call and is never
	  /// cached; a plain IList is cached in m_ListCache until DataSource changes; any other source
	  /// gives null.
	  /// </summary>
	  protected System.Collections.IList List{
		  get {
			  if(m_ListCache == null){
				  IListSource listSource = DataSource as IListSource;
				  if(listSource != null) {		
					  if(listSource.ContainsListCollection) {
						  // Last test(.NET 1.1) containslistcollection is never returns true.
						  return null;
					  } else {
						  return listSource.GetList();
					  }
				  } else {
					  m_ListCache = DataSource as IList;
				  }
			  }
			  return m_ListCache; 
		  }
	  }

	  /// <summary>
	  /// Resolved the same way as List but never cached; it is null when the resolved list does not
	  /// implement IBindingList.
	  /// </summary>
	  protected System.ComponentModel.IBindingList BindingList {
		  get {
			  IListSource listSource = DataSource as IListSource;
			  if(listSource != null) {		
				  if(listSource.ContainsListCollection) {
				    // Last test(.NET 1.1) containslistcollection is never returns true.
				    return null;
				  } else {
				    return listSource.GetList() as IBindingList;
				  }
			  } else {
				  return DataSource as IBindingList;
			  }
		  }
	  }

	  private Object m_DataSource;

	  [
		  RefreshProperties(RefreshProperties.All),
		  Category("Data"),
		  DefaultValue(null),
		  TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design"),
		  Description("Indicates the source of data for the View."),
	  ]
	  public Object DataSource{

		  get { return m_DataSource; }

		  // Changes are applied only when the new value is a different object; assigning the
		  // current source again does nothing.
		  set{
			  if(m_DataSource != value) {
				  // Both unhooks run while m_DataSource still holds the old source, so they find
				  // the old currency manager and the old list.
				  DisconnectCurrencyMgr();
				  DisconnectBindingListEvent();
				  InternalClear();

				  m_ListCache = null;

				  // The field is cleared before validation, so an invalid value that throws leaves
				  // the view empty and unbound.
				  m_DataSource = null;

				  if(value == null) {
					  InternalSetup();
				  } else {

					  // A DataSet, for example, is an IListSource whose ContainsListCollection is
					  // true and is rejected here, while a DataTable exposes a single list and is
					  // accepted.
					  if(!((value is IList) || (value is IListSource))) {
						  throw new Exception("Invalid DataSource");
					  }

					  if(value is IListSource) {
						  IListSource ls = (IListSource)value;

						  if(ls.ContainsListCollection) {
							  throw new Exception("Invalid DataSource");
						  }
					  }

					  m_DataSource = value;

					  // Setup runs before connecting so Selection.Maximum already matches the new
					  // count when ConnectCurrencyMgr moves the focus to the current position.
					  InternalSetup();
					  ConnectCurrencyMgr();
					  ConnectBindingListEvent();									
				  }					
				  // Called for every real change, including a change to null.
				  OnDataSourceChanged();
			  }
		  }
	  }

	  /// <summary>
	  /// Detaches from the old context's manager before the base class applies the new context,
	  /// then attaches to the manager the new context returns for DataSource.
	  /// </summary>
	  protected override void OnBindingContextChanged(EventArgs e) {
		  DisconnectCurrencyMgr();
		  base.OnBindingContextChanged(e);
		  ConnectCurrencyMgr();
	  }

	  protected virtual void OnDataSourceChanged() {
		  // empty
	  }

	  /// <summary>
	  /// Connects only when a list can be resolved; SyncPosition then moves the focus straight to
	  /// the manager's current position.
	  /// </summary>
	  private void ConnectCurrencyMgr() {
		  if((BindingContext != null) && (List != null)) {
			  m_CurrencyManager = (CurrencyManager) BindingContext[DataSource];

			  if(m_CurrencyManager != null) {
				  m_CurrencyManager.PositionChanged += new EventHandler(PositionChanged);
				  SyncPosition();
			  }
		  }
	  }

	  private void DisconnectCurrencyMgr() {
		  if(m_CurrencyManager != null) {
			  // Removal with a new delegate instance works because delegates compare equal when
			  // their target and method match.
			  m_CurrencyManager.PositionChanged -= new EventHandler(PositionChanged);
			  m_CurrencyManager = null;
		  }
	  }

	  /// <summary>
	  /// Position changes can come from another thread, so they are posted to the UI thread with
	  /// BeginInvoke and handled there later.
	  /// </summary>
	  private void PositionChanged(Object sender, EventArgs e) {

		  if(InvokeRequired) {
			  BeginInvoke(new EventHandler(PositionChanged), new Object[] {sender, e});
			  return;
		  }

		  SyncPosition();
	  }

	  /// <summary>
	  /// Only lists that implement IBindingList report changes; for other lists the view learns of
	  /// changes only through a new DataSource or an explicit setup.
	  /// </summary>
	  private void ConnectBindingListEvent() {
		  IBindingList BList = List as IBindingList;
		  if(BList != null) {
			  BList.ListChanged +=
				  new System.ComponentModel.ListChangedEventHandler(OnListChanged);
		  }
	  }

	  private void DisconnectBindingListEvent() {
		  IBindingList BList = List as IBindingList;
		  if(BList != null) {
			  BList.ListChanged -=
				  new System.ComponentModel.ListChangedEventHandler(OnListChanged);
		  }
	  }

	  /// <summary>
	  /// Events are posted to the UI thread first; events from any list other than the current List
	  /// are ignored.
	  /// </summary>
	  protected virtual void OnListChanged(Object sender, ListChangedEventArgs e) {
		  if(InvokeRequired) {
			  BeginInvoke(new System.ComponentModel.ListChangedEventHandler(OnListChanged), 
				  new Object[] {sender, e});
			  return;
		  }

		  if(sender != null && sender == List)  {
			  switch(e.ListChangedType) {
			  // Moved and changed items need only a repaint, added and deleted items update the
			  // selection range, and a reset or schema change clears focus and selection before
			  // SyncPosition restores the focus from the currency manager.
			  case(ListChangedType.ItemMoved):
			  case(ListChangedType.ItemChanged):
				  Invalidate();
				  break;
			  case(ListChangedType.ItemAdded):
			  case(ListChangedType.ItemDeleted):
				  OnCellCountChanged();
				  break;
			  case(ListChangedType.Reset):
			  case(ListChangedType.PropertyDescriptorAdded):
			  case(ListChangedType.PropertyDescriptorDeleted):
			  case(ListChangedType.PropertyDescriptorChanged):
				  InternalSetup();
				  SyncPosition();
				  break;
			  }
			  // Every case, handled or not, ends with a full repaint.
			  Invalidate();
		  }
	  }
	  //---------------------------------------------

	  //---------------------------------------------
	  // Cell count support
	  //
	  protected int CellCount {
		  // Zero when there is no list; with an IListSource each call resolves the list through
		  // GetList again.
		  get 	{
			  System.Collections.IList list = List;
			  if(list == null || list.Count == 0) {
				  return 0;
			  }
			  return list.Count;
		  }
	  }

	  /// <summary>
	  /// Keeps the selection's upper bound equal to the cell count, so indices past the end of a
	  /// shrunk list cannot stay selected.
	  /// </summary>
	  protected virtual void OnCellCountChanged() {
		  if(Selection != null) {
			  Selection.Maximum = CellCount;
		  }
	  }
	  //---------------------------------------------

	  //---------------------------------------------
	  // Currency support
	  //
	  protected virtual void SyncPosition() {
		  // A position of -1, as in an empty list, leaves the focus alone; otherwise the
		  // FocusIndex setter also makes that index the whole selection.
		  if(m_CurrencyManager != null && m_CurrencyManager.Position >= 0) {
			  FocusIndex = m_CurrencyManager.Position;
		  }
	  }
	  //---------------------------------------------

      //---------------------------------------------
      // Overrideable functions to handle layout
      //
      protected abstract void OnLayoutDrawCells(PaintEventArgs e, Point Offset);
      protected abstract void OnLayoutDragDropDrawFeedback(PaintEventArgs e, Point Offset,
					GCellView.DragDropTestInfo Info);
      protected abstract Image OnLayoutGetDragImage(int Index);
      protected abstract Image OnLayoutGetCellImage(int Index);
      /// <summary>
      /// Receives points already in layout coordinates, because HitTest removes the scroll offset
      /// first.
      /// </summary>
      protected abstract GCellView.HitTestInfo OnLayoutHitTest(Point APoint);
      /// <summary>
      /// The drag handlers pass points that are already in layout coordinates.
      /// </summary>
      protected abstract GCellView.DragDropTestInfo OnLayoutDragDropTest(Point APoint);
      /// <summary>
      /// A negative result means there is nowhere to move; HandleKeyNavigation then leaves focus
      /// and selection unchanged and can be called with Index -1 when nothing has focus.
      /// </summary>
      protected abstract int OnLayoutGetNext(int Index, GCellView.Movement Move);

      /// <summary>
      /// Used for shift-click and shift-arrow selection; callers drop any index for which
      /// IsSelectableIndex is false.
      /// </summary>
      protected abstract int[] OnLayoutGetIndexRange(int StartIndex, int EndIndex);
      /// <summary>
      /// Receives the rubber-band rectangle in layout coordinates.
      /// </summary>
      protected abstract int[] OnLayoutGetIndices(Rectangle EnclosingRect);
      protected abstract GCellView.IGCell OnLayoutGetCell(int Index);
      /// <summary>
      /// Returns layout coordinates, and Rectangle.Empty when a cell has no visible rectangle;
      /// callers offset the result by ScrollPosition before invalidating or placing controls.
      /// </summary>
      protected abstract Rectangle OnLayoutGetDataCellRect(int Index);
      /// <summary>
      /// An empty result makes ShowCell return false without scrolling.
      /// </summary>
      protected abstract Rectangle OnLayoutShowCell(int Index);
      //---------------------------------------------

	  protected virtual void InternalClear() {
		  // Going through the setter clears the selection as well; the explicit Clear covers the
		  // case where focus was already -1 and the setter did nothing.
		  FocusIndex = -1;
		  Selection.Clear();
	  }

	  protected virtual void InternalSetup() {
		  // Clears focus and selection first so the new Maximum never cuts off a selection that
		  // belongs to the old data.
		  InternalClear();
		  OnCellCountChanged();
	  }

	  /// <summary>
	  /// Every index is selectable here; overrides also restrict focus, because SetFocusIndex
	  /// ignores any non-negative index this rejects.
	  /// </summary>
	  public virtual bool IsSelectableIndex(int Index) {
		  return true;
	  }

	  /// <summary>
	  /// Converts a client point into layout coordinates: with ScrollPosition (0, -300), a click at
	  /// client y 50 is tested at y 350.
	  /// </summary>
	  public GCellView.HitTestInfo HitTest(Point APoint) {
		  APoint.X -= ScrollPosition.X;
		  APoint.Y -= ScrollPosition.Y;
          return OnLayoutHitTest(APoint);
	  }

	  /// <summary>
	  /// Returns true when the view had to scroll to reveal the cell; ScrollPosition is assigned
	  /// even when it is unchanged.
	  /// </summary>
	  public bool ShowCell(int Index) {
      Rectangle Bounds = OnLayoutShowCell(Index);

		  if(!Bounds.IsEmpty) {
			  bool bScrolled = false;

              Point NewScroll;
			
			  NewScroll = new Point(ScrollPosition.X, ScrollPosition.Y);

              // Moves the layout rectangle into client coordinates so it can be compared with the
              // visible area.
              Bounds.Offset(ScrollPosition);

              // A cell above or left of the view is brought in with a 10-pixel margin: a client Y
              // of -40 subtracts -50, so the cell ends up 10 pixels below the top edge.
              if (Bounds.X < 0) {
                  NewScroll.X -= Bounds.X - 10;
                  bScrolled = true;
              }
              if (Bounds.Y < 0) {
                  NewScroll.Y -= Bounds.Y - 10;
                  bScrolled = true;
              }

              // The far-edge checks run only for a strictly positive X or Y, so a cell that starts
              // at 0 and is larger than the view is not scrolled.
              if (Bounds.X > 0) {
                  if (Bounds.Right > DisplayRectangle.Right) {
                      NewScroll.X -= Bounds.Right - DisplayRectangle.Right + 10;
                      bScrolled = true;
                  }
              }

              if (Bounds.Y > 0) {
                  // A cell whose bottom is 230 in a display ending at 200 subtracts 40 from the
                  // scroll Y, which leaves its bottom at 190, 10 pixels inside.
                  if (Bounds.Bottom > DisplayRectangle.Bottom) {
                      NewScroll.Y -= Bounds.Bottom - DisplayRectangle.Bottom + 10;
                      bScrolled = true;
                  }
              }
		
              ScrollPosition = NewScroll;

			  return bScrolled;
		  }
		
		  return false;
	  }
		
	  public bool CellVisible(int Index) {
		  // True when any part of the cell overlaps the visible area.
		  Rectangle rect = OnLayoutGetDataCellRect(Index);

		  if(rect.IsEmpty) {
			  return false;
		  }

		  // The client rectangle is shifted by the negated scroll offset into layout coordinates;
		  // with ScrollPosition (0, -300) it covers layout y from 300 to 300 plus the height.
		  Rectangle vrect = ClientRectangle;
		  vrect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
		  return vrect.IntersectsWith(rect);
	  }

	  public void Invalidate(int CellIndex) {
		  // Out-of-range indices, including -1, are ignored, so callers may pass a cleared focus
		  // index as it is.
		  if(CellIndex < 0 || CellIndex >= CellCount) {
			  return;
		  }

		  //Using Rectangle.Empty because IGCell.GetDataCellRect can return Rectangle.Empty to indicate error or invisible cell.
		  Rectangle Bounds = OnLayoutGetDataCellRect(CellIndex);
		  if(Bounds != Rectangle.Empty) {
			  // Converts the layout rectangle back to client coordinates for Invalidate.
			  Bounds.Offset(ScrollPosition);
			  Invalidate(Bounds);
		  }
	  }

	  /// <summary>
	  /// Left empty because OnPaint fills the background itself, so no separate erase pass happens.
	  /// </summary>
	  protected override void OnPaintBackground(PaintEventArgs pevent) {
		  // empty
	  }

	  protected override void OnPaint(PaintEventArgs e) {
		  // Redraw comes from the base container; while it is false nothing is painted.
		  if(Redraw == false) {
			  return;
		  }

		  // A clip rectangle that starts past the DisplayRectangle's width or height has nothing
		  // to draw.
		  if((e.ClipRectangle.X >= DisplayRectangle.Width) 
			  || (e.ClipRectangle.Y >= DisplayRectangle.Height)) {
			  return;
		  }

		  // The layers are the background, then the cells, then the rubber band, then the drop
		  // feedback on top.
		  if(m_Background != null) {
			  m_Background.Draw(e, ClientRectangle, Opacity);
		  }

      OnLayoutDrawCells(e, ScrollPosition);

		  if(m_MouseSelecting){
			  Rectangle Rect = GetMouseSelectionRectangle();

			  // The band is stored in layout coordinates and shifted into client coordinates for
			  // drawing.
			  Rect.Offset(ScrollPosition);

			  OnPaintMouseSelectionFrame(e.Graphics, Rect);
		  }

      // Feedback is drawn only while a drag targets a cell and the accepted feedback is not None.
      if(m_DragDropInfo != null && 
          m_DragDropInfo.Index != -1 && 
          m_DragDropInfo.DragDropFeedback != DragDropFeedback.None) 
        {
			  OnLayoutDragDropDrawFeedback(e, ScrollPosition, m_DragDropInfo);
		  }
	  }

	  /// <summary>
	  /// The fill is skipped for Transparent, and the outline uses width and height minus one so
	  /// that a band W pixels wide covers exactly the same pixels as the fill.
	  /// </summary>
	  protected virtual void OnPaintMouseSelectionFrame(Graphics G, Rectangle Rect) {
		  if(m_MouseSelectionBackgroundColor != Color.Transparent) {
			  Brush BgBrush = new SolidBrush(m_MouseSelectionBackgroundColor);
			  G.FillRectangle(BgBrush, Rect);
			  BgBrush.Dispose();
		  }
		
		  Pen FrPen = new Pen(m_MouseSelectionFrameColor);
		  G.DrawRectangle(FrPen, Rect.X, Rect.Y, Rect.Width - 1, Rect.Height - 1);
		  FrPen.Dispose();
	  }

		/// <summary>
		/// Stores both scrollbar positions as fractions before the base layout and restores them
		/// afterwards, so resizing keeps the same relative view.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			// The edit control is placed only once, when editing starts, so a layout of this
			// control first tries to commit the edit and cancels it if the cell rejects the value.
			if(levent.AffectedControl == this && IsEditing && !EndEdit(false)) {
				//If editing with invalid value cancel edit.
				EndEdit(true);
			}

			//Store scroll bars position since if they are visible the layout changes.
			int hRange = HScrollBar.Maximum - HScrollBar.Minimum - HScrollBar.LargeChange + 1;
			int vRange = VScrollBar.Maximum - VScrollBar.Minimum - VScrollBar.LargeChange + 1;
			// The reachable span is Maximum - Minimum - LargeChange + 1: with Min 0, Max 999 and
			// LargeChange 200 the span is 800, so Value 400 gives 0.5. A span of zero or less
			// stores 0.
			double hPos = hRange > 0 ? (double)(HScrollBar.Value - HScrollBar.Minimum)
				/ (double)hRange : 0.0;
			double vPos = vRange > 0 ? (double)(VScrollBar.Value - VScrollBar.Minimum)
				/ (double)vRange : 0.0;

			base.OnLayout (levent);

			//Restore scrollbar positions.
			HScrollBar.Value = HScrollBar.Minimum + (int)(hPos * (HScrollBar.Maximum - HScrollBar.Minimum - HScrollBar.LargeChange + 1));
			// The same fraction is applied to the new span: after layout with Max 1499 and
			// LargeChange 300 the span is 1200, and 0.5 gives Value 600.
			VScrollBar.Value = VScrollBar.Minimum + (int)(vPos * (VScrollBar.Maximum - VScrollBar.Minimum - VScrollBar.LargeChange + 1));
		}

		/// <summary>
		///  For internal use only.
		/// </summary>
		protected Rectangle GetMouseSelectionRectangle() {
			// Normalizes the two corners in layout coordinates: start (100,50) and end (40,80)
			// give x 40, y 50, width 60, height 30.
			Rectangle Rect = new Rectangle( 
				Math.Min(m_MouseSelectStartPoint.X, m_MouseSelectEndPoint.X), 
				Math.Min(m_MouseSelectStartPoint.Y, m_MouseSelectEndPoint.Y),
				Math.Abs(m_MouseSelectStartPoint.X - m_MouseSelectEndPoint.X),
				Math.Abs(m_MouseSelectStartPoint.Y - m_MouseSelectEndPoint.Y));

			return Rect;
		}

		/// <summary>
		///  For internal use only.
		/// </summary>
		protected Point GetValidClientPoint(Point InPoint) {
			Size ScrollAreaSize = this.ScrollAreaSize;

            // The limit is the larger of the scroll area and the display size; with a scroll area
            // 150 wide and a display 200 wide, X is clamped to 0..200.
            int MaxWidth = System.Math.Max(ScrollAreaSize.Width, DisplayRectangle.Width);
		    int MaxHeight = System.Math.Max(ScrollAreaSize.Height, DisplayRectangle.Height);

            if(InPoint.X < 0) {
				InPoint.X = 0;
			} else if(InPoint.X > MaxWidth) {
				InPoint.X = MaxWidth;
			}

			if(InPoint.Y < 0) {
				InPoint.Y = 0;
			} else if(InPoint.Y > MaxHeight) {
				InPoint.Y = MaxHeight;
			}

			return InPoint;
		}
			
		/// <summary>
		///  For internal use only.
		/// </summary>
		private void UpdateMouseSelection(Point NewPoint){
			// Returns a legal client point that has been
			// truncated to be within the boundaries of the view
			// and the client area.
			NewPoint = GetValidClientPoint(NewPoint);

			// Repeated moves to the same end point are ignored, which avoids reselecting and
			// repainting.
			if(NewPoint != m_MouseSelectEndPoint){

				// Invalidate the old mouse selection rectangle, so
				// that it will be removed from the view when a 
				// new rectangle is drawn around the enlarged selection area.

				Rectangle Rect = GetMouseSelectionRectangle();
				// The old band is invalidated in client coordinates so its outline is erased.
				Rect.Offset(ScrollPosition);
				
				Invalidate(Rect);

				m_MouseSelectEndPoint = NewPoint;

				// Each update starts again from the selection taken when the band began, so
				// shrinking the band deselects cells it no longer covers.
				Selection.Set(m_PreMouseSelectSelection);
				
				int[] Indices = OnLayoutGetIndices(GetMouseSelectionRectangle());

				if(Indices != null && Indices.Length > 0){
					// Non-selectable indices are dropped before they can reach the selection.
					ArrayList LegalIndices = new ArrayList();
				
					foreach(int Index in Indices) {
						if(IsSelectableIndex(Index)) {
							LegalIndices.Add(Index);
						}
					}

					Indices = (int[])LegalIndices.ToArray(typeof(int));
				}

				if(Indices != null && Indices.Length > 0){
					// Multiple selection adds every covered cell and moves focus to the first
					// without resetting the selection; single selection makes the first covered
					// cell the only selected one.
					if(Selection.AllowMultipleSelection){
						Selection.Add(Indices);
						SetFocusIndex(Indices[0], false);
					}	else {
						SetFocusIndex(Indices[0], true);
					}
				}

				// A full repaint is needed because the selection may have changed anywhere in the
				// band.
				Invalidate();
			}
		}

	  // Focus Support

	  private int m_FocusIndex;

	  [
		  Browsable(false),
		  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	  ]
	  public int FocusIndex {
		  get {
			  return m_FocusIndex;
		  }

		  set {
			  // Setting the property also replaces the selection with just this index, or clears
			  // it when the index is out of range.
			  SetFocusIndex(value, true);
		  }
	  }

	  private bool m_HighlightFocusCell;
		
	  public bool HighlightFocusCell {
		  get {
			  return m_HighlightFocusCell;
		  }

		  // Only stored and repainted here; the layout's cell drawing decides how the flag is
		  // shown.
		  set {
			  m_HighlightFocusCell = value;
			  Invalidate();
		  }
	  }

	  // Special index for storing the "startpoint" when Selecting and then using the arrow
	  // keys to extend the selection.
	  private int m_ShiftKeySelStart;

	  /// <summary>
	  /// Does nothing for the current index, for a non-negative index IsSelectableIndex rejects, or
	  /// when an active edit cannot be committed. Otherwise it repaints the old and new cells; with
	  /// bUpdateSelection it also drops the shift anchor and makes the index the whole selection,
	  /// or clears the selection for -1 or any index at or past CellCount, which still becomes the
	  /// focus.
	  /// </summary>
	  protected void SetFocusIndex(int Index, bool bUpdateSelection) {
		  if(m_FocusIndex != Index) {
			  if(Index >= 0 && !IsSelectableIndex(Index)) {
				  return;
			  }

			  if(IsEditing) {
				  //Exit if cell is being edited and current value is invalid.
				  if(!(EndEdit(false))) {
					  return;
				  }
			  }

			  Invalidate(m_FocusIndex);
			  m_FocusIndex = Index;
			  Invalidate(m_FocusIndex);

			  if(bUpdateSelection)
			  {
				  m_ShiftKeySelStart = -1;
				  if(Index >= 0 && Index < CellCount)
				  {
					  Selection.Set(Index);
				  }
				  else
				  {
					  Selection.Clear();
				  }
			  }

			  OnFocusIndexChanged();
		  }
	  }

	  /// <summary>
	  /// Writes a non-negative focus back to the currency manager only when it differs, so the
	  /// PositionChanged that follows finds the focus already in place.
	  /// </summary>
	  protected virtual void OnFocusIndexChanged() {
		  int pos = FocusIndex;

		  if(pos >= 0) {
			  if(m_CurrencyManager != null && m_CurrencyManager.Position != pos) {
					m_CurrencyManager.Position = pos;
				}
		  }
	  }

	  //
	  //---------------------------------------------

	  //---------------------------------------------
	  // Selection support
	  //

	  private ISelection m_Selection;

	  [
		  Browsable(false),
		  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	  ]
	  public ISelection Selection	{
		  get {
			  return m_Selection;
		  }

		  // The old selection is unhooked so that only the current one triggers repaints; the new
		  // one gets the current cell count as its Maximum.
		  set {
			  if(m_Selection != null) {
				  m_Selection.Changed -= new EventHandler(OnSelectionChanged);
			  }

			  m_Selection = value;

			  if(m_Selection != null) {
				  m_Selection.Changed += new EventHandler(OnSelectionChanged);
				  m_Selection.Maximum = CellCount;
			  }
		  }
	  }
	  //---------------------------------------------

	  //---------------------------------------------
	  // Marks support
	  //

	  private ISelection m_Marks;

	  [
		  Browsable(false),
		  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
	  ]
	  public ISelection Marks	{
		  get {
			  return m_Marks;
		  }

		  // Hooked and bounded like Selection; any change to the marks repaints the view.
		  set	{
			  if(m_Marks != null) {
				  m_Marks.Changed -= new EventHandler(OnMarksChanged);
			  }

			  m_Marks = value;

			  if(m_Marks != null) {
				  m_Marks.Changed += new EventHandler(OnMarksChanged);
				  m_Marks.Maximum = CellCount;
			  }
		  }
	  }

	  //---------------------------------------------

	  private void OnSelectionChanged(object sender, EventArgs e) {
		  Invalidate();
	  }

	  private void OnMarksChanged(object sender, EventArgs e)	{
		  Invalidate();
	  }

	  protected override void OnLostFocus(EventArgs e) {
		  base.OnLostFocus(e);
		  // Focus changes repaint the whole control.
		  Invalidate();
	  }

	  protected override void OnGotFocus(EventArgs e)	{
		  base.OnGotFocus(e);
		  Invalidate();
	  }

	  //---------------------------------------------
	  // Drag support
	  //

	  protected TransparentDrag m_TransparentDrag;
	  /// <summary>
	  /// m_DragOverInfo is the last raw layout test during a drag; m_DragDropInfo is the accepted
	  /// target that OnPaint draws feedback for.
	  /// </summary>
	  protected GCellView.DragDropTestInfo m_DragOverInfo;
	  protected GCellView.DragDropTestInfo m_DragDropInfo;
	  /// <summary>
	  /// True while DoDragDrop runs, which stops OnMouseMove from starting another drag.
	  /// </summary>
	  protected bool m_MouseDragging;

	  /// <summary>
	  /// Starts a drag only from a pressed cell that is selected. StartDrag handlers may cancel or
	  /// supply data and an image; SupplyDataObject fills in missing data and GetDragImage a
	  /// missing image. When no data is produced, the translucent image is started and completed
	  /// but no drag happens.
	  /// </summary>
	  protected virtual void OnItemDrag(Object sender, ItemDragEventArgs ev) {
		  //Check that drag thing was originated from a cell, otherwise exit.
		  int No = ((HitTestInfo)ev.Item).Index;

		  if(No == -1 || !(Selection.Contains(No))) {
			  return;
		  }

		  Image TheImage = null;

		  StartDragEventArgs args = null;

		  args = new StartDragEventArgs(Selection.Selected);

		  args.Tag = ((GCellView.HitTestInfo)ev.Item).Cell;

		  OnStartDrag(args);

		  if(args.AllowedEffects == DragDropEffects.None) {
			  return;	// Drag Cancelled. Return without starting drag.
		  }

		  if(args.Data == null) {
			  DataObjectEventArgs a = new DataObjectEventArgs(Selection.Selected);
			  a.Tag = ((GCellView.HitTestInfo)ev.Item).Cell;

			  OnSupplyDataObject(a);

			  if(a.DataObject != null) {
				  args.Data = a.DataObject;
			  }
		  }

		  if(args.Image == null) {
			  TheImage = GetDragImage(args.Indices);
		  } else {
			  TheImage = args.Image;
		  }

		  if(TheImage != null) {
			  // An image over 256 pixels on either side, such as 512×256, is redrawn at the size
			  // ObjectAlign.FillWithRatio gives for a 256×256 box.
			  if(TheImage.Width > 256 || TheImage.Height > 256) {
				  Size OutSize = ObjectAlign.FillWithRatio(TheImage.Size,
					  new Size(256, 256));
					
				  Bitmap bm = new Bitmap(OutSize.Width, OutSize.Height);
				  Graphics gr = Graphics.FromImage(bm);
				  gr.DrawImage(TheImage, 0, 0, OutSize.Width, OutSize.Height);
				  gr.Dispose();

				  // The hotspot sits at the image's horizontal center, 10 pixels above its top
				  // edge.
				  m_TransparentDrag.StartDrag(bm, bm.Size.Width / 2, -10);
			  } else {
				  m_TransparentDrag.StartDrag(TheImage, 
					  TheImage.Size.Width / 2, -10);
			  }
		  }

		  if(args.Data != null) {	
			  m_MouseDragging = true;
			  // DoDragDrop returns only when the drag ends; the press record is then cleared so
			  // the next mouse move cannot start a drag from the same press.
			  DoDragDrop(args.Data, args.AllowedEffects);
			  m_MouseDownEventArgs = null;
			  m_MouseDragging = false;
		  }
			
		  // Runs in every case, including when no data was supplied, so the translucent image
		  // never outlives the attempt.
		  m_TransparentDrag.CompleteDrag();
	  }

	  protected virtual void OnStartDrag(StartDragEventArgs e) {
		  if(StartDragEvent != null) {
			  StartDragEvent(this, e);
		  }
	  }

	  protected virtual void OnSupplyDataObject(DataObjectEventArgs e) {
		  if(SupplyDataObjectEvent != null) {
			  SupplyDataObjectEvent(this, e);
		  }
	  }

	  protected override void OnDragEnter(DragEventArgs e)	{
		 // A fresh info is created even when nobody accepts drops, because OnDragLeave and
		 // OnDragOver read its Index.
		 m_DragDropInfo = new GCellView.DragDropTestInfo();

		  base.OnDragEnter(e);

		  if(AllowDrop && IndexDragAcceptEvent != null) {
			  Point OutPoint = PointToClient(new Point(e.X, e.Y));
			  OutPoint.Offset(-ScrollPosition.X, -ScrollPosition.Y);

			  m_DragOverInfo = OnLayoutDragDropTest(OutPoint);

			  // A clone, so the accepted state can change without altering the raw test result.
			  m_DragDropInfo = (GCellView.DragDropTestInfo) m_DragOverInfo.Clone();

			  GCellView.IndexDragEventArgs args = new GCellView.IndexDragEventArgs(m_DragOverInfo.Index, m_DragOverInfo.Cell,
				  m_DragOverInfo.DragDropFeedback, e);
				
			  IndexDragAcceptEvent(this, args);

			  // The handler's DragDropFeedback replaces the layout's suggestion; OnPaint draws it
			  // only for an index of 0 or more.
			  m_DragDropInfo.DragDropFeedback = args.DragDropFeedback;

			  if(m_DragDropInfo.Index > -1) {
				  Invalidate();
			  }
		  }
	  }

	  protected override void OnDragLeave(EventArgs e)	{
		  base.OnDragLeave (e);

		  // Repaints to erase feedback that was drawn over a cell, then drops both drag states.
		  if(m_DragDropInfo.Index > -1)	{
			  Invalidate();
		  }
		  m_DragOverInfo = null;
		  m_DragDropInfo = null;
	  }

	  protected override void OnDragOver(DragEventArgs e)	{
		  base.OnDragOver (e);

		  if(AllowDrop && IndexDragAcceptEvent != null)	{
			  Point OutPoint = PointToClient(new Point(e.X, e.Y));
			  OutPoint.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				
			  // The drop target is tested again at every move, in layout coordinates.
			  m_DragOverInfo = OnLayoutDragDropTest(OutPoint);

			  GCellView.IndexDragEventArgs args = new GCellView.IndexDragEventArgs(m_DragOverInfo.Index, m_DragOverInfo.Cell,
				  m_DragOverInfo.DragDropFeedback, e);
				
			  IndexDragAcceptEvent(this, args);

			  // When the view's handlers leave the effect at None, the cell under the pointer gets
			  // its own chance to accept the drag.
			  if(args.DragEventArgs.Effect == DragDropEffects.None && args.Cell != null) {
				  args.Cell.OnIndexDragAccept(args);
			  }
				
			  // Accepted state changes only when the target cell or the feedback changes: moving
			  // from cell 3 to cell 4 invalidates cell 3 and records cell 4, and a None feedback
			  // stores -1 so nothing is drawn.
			  if(m_DragDropInfo.Index != m_DragOverInfo.Index ||
				  m_DragDropInfo.DragDropFeedback != args.DragDropFeedback) {
				  
				  if(m_DragDropInfo.Index >= 0) {
					  Invalidate(m_DragDropInfo.Index);
				  }

				  m_DragDropInfo.DragDropFeedback = args.DragDropFeedback;

				  if(m_DragDropInfo.DragDropFeedback != DragDropFeedback.None) {
					  m_DragDropInfo.Index = m_DragOverInfo.Index;
					  m_DragDropInfo.Cell = m_DragOverInfo.Cell;
				  } else {
					  m_DragDropInfo.Index = -1;
					  m_DragDropInfo.Cell = null;
				  }
			  }
			  Invalidate();
		  }
	  }

	  protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent) {
		  base.OnGiveFeedback (gfbevent);

		  // The system cursors stay, and the translucent image is moved along with the pointer.
		  gfbevent.UseDefaultCursors = true;
			
		  m_TransparentDrag.MoveDrag();
	  }

	  protected override void OnDragDrop(DragEventArgs e) {
		  base.OnDragDrop(e);

		  if(IndexDragDropEvent != null) {
			  Point OutPoint = PointToClient(new Point(e.X, e.Y));
			  OutPoint.Offset(-ScrollPosition.X, -ScrollPosition.Y);
			  // The drop is tested again at the drop point rather than taken from the last
			  // drag-over result.
			  GCellView.DragDropTestInfo Info = OnLayoutDragDropTest(OutPoint);
			  IndexDragDropEvent(this,
				  new GCellView.IndexDragEventArgs(Info.Index, Info.Cell,
					  Info.DragDropFeedback, e));
		  }

		  // Clears the accepted target so OnPaint stops drawing feedback after the drop.
		  m_DragDropInfo = null;
			
		  Invalidate();
	  }

	  /// <summary>
	  /// Tiles up to 25 cell images into a roughly square grid, sizing every tile to the largest
	  /// width and height and stretching smaller images to fit. Returns null when no cell yields an
	  /// image.
	  /// </summary>
	  public virtual Image GetDragImage(int[] Indices) {
		  ArrayList DragImages = new ArrayList();

		  int MaxWidth = 0;
		  int MaxHeight = 0;

		  int MaxTiles = Math.Min(Indices.Length, 25);
		  // True when indices were cut off at 25; the last two rows are then faded to show there
		  // are more.
		  bool FirstTile = MaxTiles < Indices.Length;

		  for(int i = 0; i < MaxTiles; i++) {
			  Image CellImage = OnLayoutGetDragImage(Indices[i]);
			  if(CellImage != null)	{
				  MaxWidth = Math.Max(MaxWidth, CellImage.Width);
				  MaxHeight = Math.Max(MaxHeight, CellImage.Height);

				  DragImages.Add(CellImage);
			  }
		  }

			// Cells without an image are skipped, so the grid is sized from the images actually
			// collected.
			MaxTiles = DragImages.Count;

			if(MaxTiles == 0) {
				return null;
			}

			// Ten images give 4 columns and 3 rows, filled 4, 4 and 2; 25 images give a 5×5 grid.
			int Columns = (int) Math.Ceiling(Math.Sqrt(MaxTiles));
			int Rows = (MaxTiles + Columns - 1) / Columns;

			Bitmap bm = new Bitmap(Columns * MaxWidth, Rows * MaxHeight);

			Rectangle TileRect = new Rectangle(0, 0, MaxWidth, MaxHeight);

			Graphics gr = Graphics.FromImage(bm);

			// The view's own background sits behind the tiles, or white when no renderer is set.
			if(Background != null) {
				Rectangle Rect = new Rectangle(new Point(0, 0), bm.Size);
				Background.Draw(
					new PaintEventArgs(gr, Rect), Rect, Opacity);
			} else {
				Brush BrushWhite = new SolidBrush(Color.White);
				gr.FillRectangle(BrushWhite, new Rectangle(new Point(0, 0), bm.Size));
				BrushWhite.Dispose();
			}

			for(int i = 0; i < Rows; i++)	{
				ImageAttributes attribs = null;

				// Matrix33 scales alpha: with more than 25 indices the second-to-last row is drawn
				// at 40% and the last row at 20% opacity.
				if(FirstTile) {
					if(i == Rows - 1 || i == Rows - 2) {
						attribs = new ImageAttributes();
						ColorMatrix matrix = new ColorMatrix();						
						matrix.Matrix33 = 0.4f;

						if(i == Rows - 1) {
							matrix.Matrix33 = 0.2f;
						}

						attribs.SetColorMatrix(matrix);
					}
				}				

				for(int j = 0; j < Columns; j++) {
					int n = Columns * i + j;

					if(n >= MaxTiles) {
						break;
					}

					Image TileImage = (Image)DragImages[n];

					if(attribs == null) {
						gr.DrawImage(TileImage, TileRect);	
					} else {
						gr.DrawImage(TileImage, TileRect, 0, 0, TileImage.Width, TileImage.Height,
							GraphicsUnit.Pixel, attribs);
					}

					// Tiles advance one tile width per column, and each new row starts again at x
					// 0.
					TileRect.X += TileRect.Width;
				}

				TileRect.X = 0;
				TileRect.Y += TileRect.Height;
			}

			gr.Dispose();

			return bm;
		}
		//---------------------------------------------

		//---------------------------------------------
		// GetCellImage support
		//
		public virtual Image GetCellImage(int Index) {
			return OnLayoutGetCellImage(Index);
		}
		//---------------------------------------------

		public virtual void OnDrawDragDropFeedback(Graphics g, Rectangle Bounds, int Index, DragDropFeedback Feedback) {
			if(DrawDragDropFeedbackEvent != null) {
				DrawDragDropFeedbackEvent(this, g, Bounds, Index, Feedback);
			}
		}

		// ContextMenu support
		private void OnContextMenuPopup(object sender , System.EventArgs e)	{
			short CurIndex;

			// Works from the last recorded press; when none is stored, the menu keeps its current
			// items.
			if(m_MouseDownEventArgs == null) {
				return;
			}
			
			HitTestInfo info = HitTest(new Point(m_MouseDownEventArgs.X, m_MouseDownEventArgs.Y));
				
			// Items are rebuilt only when the press hit a cell; on a miss the items from the
			// previous popup stay.
			if((info.IsHit)) {
				Menu.MenuItemCollection CurMenuItems = ContextMenu.MenuItems;
				GCellView.IndexContextMenuItemsCancelEventArgs args;

				CurMenuItems.Clear();
					
				//Give Cell a chance to add it's own items
				args = new GCellView.IndexContextMenuItemsCancelEventArgs(info.Index, info.Cell, 
					CellMouseEventArgs(m_MouseDownEventArgs, info.CellPoint));

				// The cell adds its items first, with mouse coordinates relative to the cell; if
				// it sets Cancel, CellContextMenu is not raised.
				info.Cell.OnContextMenuItems(args);

				GalrozaMenuItemList Items = args.ContextMenuItems;
				if(Items != null) {
					if(Items.Count > 0) {
						for(CurIndex = 0 ; CurIndex < Items.Count ; CurIndex++)	{
							CurMenuItems.Add(Items[CurIndex]);
						}
					}
				}

				if(!(args.Cancel)) {
					//Then let other people to.
					args = new GCellView.IndexContextMenuItemsCancelEventArgs(info.Index, info.Cell,
						CellMouseEventArgs(m_MouseDownEventArgs, info.CellPoint));

					// View handlers get fresh args, and their items are appended after the cell's.
					OnCellContextMenu(args);

					Items = args.ContextMenuItems;
					if(Items != null) {
						if(Items.Count > 0) {
							for(CurIndex = 0 ; CurIndex < Items.Count ; CurIndex++)	{
								CurMenuItems.Add(Items[CurIndex]);
							}
						}
					}
				}
			}
		}

		protected virtual void OnCellContextMenu(GCellView.IndexContextMenuItemsCancelEventArgs e) {
			if(CellContextMenuEvent != null) {
				CellContextMenuEvent(this, e);
			}
		}



		protected System.Windows.Forms.ToolTip m_ToolTip;

		[
			Category("Apperance"),
			Description("Enable ToolTip support."),
			DefaultValue(false)
		]
		public virtual bool ToolTipActive {
			get {
				// Wraps the tooltip component's Active flag; OnMouseMove and OnMouseDown change
				// the text only while it is true.
				return m_ToolTip.Active;
			}
			set {
				m_ToolTip.Active = value;
			}
		}

		[
			Category("Apperance"),
			Description("The ToolTip text.")
		]
		public string ToolTipText {
			// The whole control has one tooltip text, swapped as the pointer moves from cell to
			// cell and cleared on each press.
			get {
				return m_ToolTip.GetToolTip(this);
			}
			set	{
				m_ToolTip.SetToolTip(this, value);
			}
		}

		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.Windows.Forms.ToolTip ToolTip	{
			get {
				return m_ToolTip;
			}
		}

		/// <summary>
		/// Raises CellToolTip; OnMouseMove raises the event directly instead of calling this.
		/// </summary>
		public virtual void OnGetToolTipText(GCellView.IndexToolTipCancelEventArgs Args){
			if(CellToolTipEvent != null) {
				CellToolTipEvent(this, Args);
			}
		}

		/// <summary>
		/// Non-null exactly while an edit is active; IsEditing is derived from it.
		/// </summary>
		protected IGCell m_EditCell;
		protected Control m_EditControl;

		public virtual bool IsEditing {
			get {
				return m_EditCell != null;
			}
		}

		/// <summary>
		/// Refuses while another edit is active, for indices without a cell, for cells that cannot
		/// edit, or when CellStartEdit cancels. The cell creates the control and reports through
		/// its return value whether it took over. The control's location is treated as relative to
		/// the cell: an offset (2,2) for a cell at layout (0,400) with ScrollPosition (0,-300)
		/// lands at client (2,102).
		/// </summary>
		public virtual bool StartEdit(int Index, object StartEditValue) {
			if(IsEditing) {
				//Already editing one cell, exit!
				return false;
			}

			GCellView.IGCell Cell = OnLayoutGetCell(Index);
				
			if(Cell != null) {
				//Cell is defined ie. index is not illegal so check for edit support
				//and call "external" function to let things cancel the edit.
				if(!(Cell.CanEdit)) {
					return false;
				}

				GCellView.IndexCancelEventArgs e = 
					new GCellView.IndexCancelEventArgs(Index, Cell);
				OnCellStartEdit(e);

				if(e.Cancel) {
					return false;
				}

				bool Handled = Cell.StartEdit(Index, StartEditValue, out m_EditControl);

				if(Handled) {
					m_EditCell = Cell;

					Rectangle Bounds = OnLayoutGetDataCellRect(Index);

					m_EditControl.Location = new Point(
						m_EditControl.Left + Bounds.Left + ScrollPosition.X,
						m_EditControl.Top + Bounds.Top + ScrollPosition.Y);

					Controls.Add(m_EditControl);

					// Losing focus ends the edit through EditControl_LostFocus, committing or else
					// cancelling.
					m_EditControl.LostFocus += new EventHandler(EditControl_LostFocus);

					m_EditControl.Show();
					m_EditControl.BringToFront();
					m_EditControl.Focus();
				}

				return Handled;
			}

			return false;
		}

		/// <summary>
		/// Returns true when no edit is active. The cell decides whether the edit can end; when it
		/// refuses, the editor stays and false is returned.
		/// </summary>
		public virtual bool EndEdit(bool Cancel) {
			if(!(IsEditing)) {
				return true;
			}

			bool Handled = m_EditCell.EndEdit(Cancel);

			if(Handled) {
				// Unhooked before Focus() moves focus away from the editor; otherwise its
				// LostFocus would call back into EndEdit during the teardown.
				m_EditControl.LostFocus -= new EventHandler(EditControl_LostFocus);

				Focus();

				if(Controls.Contains(m_EditControl)) {
					Controls.Remove(m_EditControl);
				}

				// The args carry FocusIndex and the Cancel flag; the fields are cleared before
				// CellEndEdit runs, so handlers already see IsEditing as false.
				GCellView.IndexCancelEventArgs e = new GCellView.IndexCancelEventArgs(FocusIndex, m_EditCell);
				e.Cancel = Cancel;

				m_EditControl = null;
				m_EditCell = null;

				OnCellEndEdit(e);

				return true;
			}

			return false;
		}

		private void EditControl_LostFocus(object sender, EventArgs e) {
			// Commits first and cancels only when the cell rejects the value, so an edit does not
			// stay open after focus leaves unless the cell also refuses the cancel.
			if(!(EndEdit(false))) {
				EndEdit(true);
			}
		}

		protected delegate bool EndEditHandler(bool Cancel);

		public void OnCellStartEdit(GCellView.IndexCancelEventArgs e) {
			if(CellStartEditEvent != null) {
				CellStartEditEvent(this, e);
			}
		}

		public void OnCellEndEdit(GCellView.IndexCancelEventArgs e) {
			if(CellEndEditEvent != null) {
				CellEndEditEvent(this, e);
			}
		}

		/// <summary>
		/// The last press; it is cleared after a double click or a finished drag and read by click,
		/// double-click, context-menu and drag-threshold logic.
		/// </summary>
		protected MouseEventArgs m_MouseDownEventArgs;
		protected GCellView.HitTestInfo m_MouseDownHitTestInfo;
		protected GCellView.HitTestInfo m_MouseMoveHitTestInfo;
		/// <summary>
		/// Set when a plain left press hits an already selected cell in multiple selection, so the
		/// selection shrinks to that cell on release unless a drag or a rubber band starts first.
		/// </summary>
		protected bool m_ClearSelectionOnMouseUp;
		private System.Windows.Forms.Timer m_DoubleClickTimer;
		private MouseClickState m_MouseClickState;
		/// <summary>
		/// The selection taken when a rubber band starts; each band update rebuilds from it.
		/// </summary>
		protected int[] m_PreMouseSelectSelection;
		/// <summary>
		/// The band's anchor, stored in layout coordinates so it stays on the same content when the
		/// view scrolls.
		/// </summary>
		protected Point m_MouseSelectStartPoint;
		protected Point m_MouseSelectEndPoint;
		protected bool m_MouseSelecting;

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);

			// Make sure nothing reacts next time MouseMove is called.
			// Nothing is the same as MoveCurrentMouseHotIndex(-1);
			m_MouseMoveHitTestInfo = new GCellView.HitTestInfo();
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);

			//Cancel ToolTip
			if(ToolTipActive) {
				ToolTipText = null;
			}

			m_MouseClickState = MouseClickState.NoClick;

			// The second press of a double click stops the pending single click timer and raises
			// DoubleClick instead. Only a press this view saw before is its first click: Mono keeps
			// the count at 2 when a dialog opened on the double click took the release.
			if(e.Clicks == 2 && m_MouseDownEventArgs != null) {
				m_DoubleClickTimer.Enabled = false;
				OnDoubleClick(new EventArgs());
				m_MouseDownEventArgs = null;
				return;
			}

			// Read before Focus() so the click-state logic below knows whether this press also
			// brought focus to the view.
			bool Focused = this.Focused;	// OK.
			if(!(Focused)) {
				Focus();
			}

			// Compared after the press is handled: an unchanged focus means the press landed on
			// the already focused cell, which is what makes a delayed click possible.
			int OldFocusIndex = FocusIndex;
	
			GCellView.HitTestInfo info = HitTest(new Point(e.X, e.Y));

			if(info.IsHit && info.IsDataCell && IsSelectableIndex(info.Index)) {
				if(info.Cell.CanSelect(info.Index, info.CellPoint)) {
					if(e.Button == MouseButtons.Left) {

						// With no modifiers, pressing an already selected cell keeps a multiple
						// selection so it can be dragged, and the shrink is left to mouse up;
						// otherwise the cell becomes the only selection.
						if(Control.ModifierKeys == 0) {
							if(Selection.AllowMultipleSelection && Selection.Contains(info.Index)) {
								m_ClearSelectionOnMouseUp = true;
								Selection.Add(info.Index);
								SetFocusIndex(info.Index, false);
							} else {
								SetFocusIndex(info.Index, true);
							}
						} else if((Control.ModifierKeys & Keys.Control) != 0) {
							// Ctrl toggles the cell in a multiple selection and moves focus
							// without resetting the selection.
							if(Selection.AllowMultipleSelection) {
								SetFocusIndex(info.Index, false);

								if(Selection.Contains(info.Index)) {
									Selection.Remove(info.Index);
								} else {
									Selection.Add(info.Index);
								}

								Invalidate(info.Index);
							} else {
								SetFocusIndex(info.Index, true);
							}

						} else if((Control.ModifierKeys & Keys.Shift) != 0)	{

							// Shift replaces the selection with the layout range from the focus,
							// or from 0 when nothing has focus, to the pressed cell; focus stays
							// put, so focus 3 and a shift press on 7 select range(3,7).
							if(Selection.AllowMultipleSelection) {

								int RangeStart = FocusIndex;

								if(RangeStart < 0) {
									RangeStart = 0;
								}

								Selection.Clear();

								int[] Range = OnLayoutGetIndexRange(RangeStart, info.Index);

								foreach(int r in Range) {
									if(IsSelectableIndex(r)) {
										Selection.Add(r);
									}
								}

								Invalidate();
							} else {
								SetFocusIndex(info.Index, true);
							}
						}
					} else if(e.Button == MouseButtons.Right) {  
						// A right press on an unfocused selected cell moves focus but keeps the
						// selection for the context menu; on an unselected cell it selects only
						// that cell; on the focused cell nothing changes.
						if(FocusIndex != info.Index) {
							if(Selection.Contains(info.Index)) {
								m_ClearSelectionOnMouseUp = false;
								Selection.Add(info.Index);
								SetFocusIndex(info.Index, m_ClearSelectionOnMouseUp);
							} else {
								SetFocusIndex(info.Index, true);
							}
						}
					}
				}
			} else if(info.IsDataCell && e.Button == MouseButtons.Left && Control.ModifierKeys == 0) {
				// Reached only when the press did not qualify above but still reports a data cell;
				// a plain left press there clears focus and selection.
				SetFocusIndex(-1, true);
			}

			if(info.IsHit) {
				// Every hit cell receives the press in cell coordinates, selectable or not.
				info.Cell.OnMouseDown(new GCellView.IndexMouseEventArgs(info.Index, info.Cell,
					info.CellPoint, CellMouseEventArgs(e, info.CellPoint)));
				}

			// With the view already focused, a press on the unchanged focused data cell waits for
			// a possible double click and a press on a non-data cell clicks at once; when this
			// press brought focus, only non-data cells click.
			if(e.Clicks == 1 && e.Button == MouseButtons.Left && info.IsHit) {
					 if(Focused) {
						 if(info.IsDataCell) {
							 if(OldFocusIndex == FocusIndex) {
								 m_MouseClickState = MouseClickState.WaitDoubleClick;
							 }
						 } else {
							 m_MouseClickState = MouseClickState.Click;
						 }
					 } else {
						 if(!(info.IsDataCell))
							 m_MouseClickState = MouseClickState.Click;
					 }
				 }

			m_MouseDownHitTestInfo = info;
			m_MouseDownEventArgs = e;
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);

			if(m_MouseSelecting) {
				Rectangle Rect = GetMouseSelectionRectangle();
				// The band is stored in layout coordinates, so it is offset before being
				// invalidated to erase it.
				Rect.Offset(ScrollPosition);
				Invalidate(Rect);

				m_MouseSelecting = false;
			}

			if(m_ClearSelectionOnMouseUp) {
				m_ClearSelectionOnMouseUp = false;

				int OldIndex = FocusIndex;

				// Without this call the control is redrawn twice.
				SetFocusIndex(-1, true);

				SetFocusIndex(OldIndex, true);
			}

			switch(m_MouseClickState) {
				case MouseClickState.WaitDoubleClick: {
					// The timer delivers the single click later; a second press inside the
					// interval stops it in OnMouseDown and raises OnDoubleClick instead.
					m_DoubleClickTimer.Enabled = true;
					} break;
				case MouseClickState.Click: {
					OnClick(new EventArgs());
					} break;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			// If scrolling with the scroll thumb or selecting with the keyboard
			// skip this.
			if(IsFastMouseScroll) {
				return;
			}
			
			GCellView.HitTestInfo info = HitTest(new Point(e.X, e.Y));

			// Hot-cell tracking: the cell left gets OnMouseLeave and the cell entered gets
			// OnMouseEnter, and the tooltip text is cleared and worked out again on each change.
			if(m_MouseMoveHitTestInfo.Index != info.Index) {
				if(m_MouseMoveHitTestInfo.IsHit) {
					m_MouseMoveHitTestInfo.Cell.OnMouseLeave(new GCellView.IndexEventArgs(
						m_MouseMoveHitTestInfo.Index, m_MouseMoveHitTestInfo.Cell));

					if(ToolTipActive) {
						ToolTipText = null;
					}
				}

				m_MouseMoveHitTestInfo = info;

				if(m_MouseMoveHitTestInfo.IsHit) {
					m_MouseMoveHitTestInfo.Cell.OnMouseEnter(
						new GCellView.IndexEventArgs(m_MouseMoveHitTestInfo.Index, m_MouseMoveHitTestInfo.Cell));

					if(ToolTipActive) {
						GCellView.IndexToolTipCancelEventArgs args = 
							new GCellView.IndexToolTipCancelEventArgs(m_MouseMoveHitTestInfo.Index, m_MouseMoveHitTestInfo.Cell);

						if(CellToolTipEvent != null) {
							CellToolTipEvent(this, args);
						}

						// A handler that set Cancel supplied the text; otherwise the cell's
						// OnToolTip provides it.
						if(args.Cancel) {
							ToolTipText = args.ToolTipText;
						} else {
							GCellView.IndexToolTipEventArgs a = 
								new GCellView.IndexToolTipEventArgs(
								m_MouseMoveHitTestInfo.Index, m_MouseMoveHitTestInfo.Cell);

							m_MouseMoveHitTestInfo.Cell.OnToolTip(a);

							ToolTipText = a.ToolTipText;
						}
					}
				}
			}

			if(e.Button == MouseButtons.Left) {
				// A rubber band starts when the press was outside any cell, or anywhere in
				// Everywhere mode, and only when the selection allows several items.
				if(m_RubberBandMode == RubberBandModes.Everywhere
					|| (m_RubberBandMode != RubberBandModes.None && !(m_MouseDownHitTestInfo.IsHit))) {
					// A band starts once per press, only with a recorded press and multiple
					// selection; with Shift or Ctrl held it adds to the current selection,
					// otherwise it starts from an empty one.
					if(!m_MouseSelecting 
						&& m_MouseDownEventArgs != null && Selection.AllowMultipleSelection) {	//Start MouseSelecting if over non-celll area.
						if((Control.ModifierKeys & Keys.Shift) != 0 ||
							(Control.ModifierKeys & Keys.Control) != 0) {
							m_PreMouseSelectSelection = Selection.Selected;
						} else {
							m_PreMouseSelectSelection = new int[] {};
						}

						// The press point is converted to layout coordinates, so the anchor stays
						// on the same content while the view scrolls.
						m_MouseSelectStartPoint = 
							new Point(m_MouseDownEventArgs.X-ScrollPosition.X, 
							m_MouseDownEventArgs.Y-ScrollPosition.Y);

						m_MouseSelecting = true;
						m_ClearSelectionOnMouseUp = false;
					}

					if(m_MouseSelecting) {
						//Update mouse selection.
						UpdateMouseSelection(new Point(e.X - ScrollPosition.X, e.Y - ScrollPosition.Y));
						// Paints at once so the band keeps up with the pointer.
						Update();
					}
				}

				if(m_RubberBandMode != RubberBandModes.Everywhere && m_MouseDownHitTestInfo.IsHit
					&& !m_MouseDragging && m_MouseDownEventArgs != null) {

					// The threshold box is centered on the press and twice the system drag size;
					// with a 4×4 drag size it spans from 4 pixels before the press to 4 after, and
					// leaving it starts the drag.
					Rectangle dragrect = new Rectangle(
						m_MouseDownEventArgs.X,
						m_MouseDownEventArgs.Y,
						2 * SystemInformation.DragSize.Width,
						2 * SystemInformation.DragSize.Height);
			
					dragrect.Offset(-dragrect.Width / 2, -dragrect.Height / 2);

					if(dragrect.Contains(new Point(e.X, e.Y)) == false) {
						m_ClearSelectionOnMouseUp = false;

						OnItemDrag(this, new ItemDragEventArgs(MouseButtons.Left, m_MouseDownHitTestInfo));
					}
				}
			}
		}

		private void WaitDoubleClickTick(object sender, EventArgs e) {
			// The timer is stopped at once so each delayed click is delivered a single time.
			m_DoubleClickTimer.Enabled = false;
			OnClick(new EventArgs());
		}

		protected override void OnClick(EventArgs e) {
			base.OnClick(e);

			if(m_MouseDownEventArgs != null) {
				// Uses the recorded press position rather than the release position, so the click
				// goes to the cell that was pressed.
				GCellView.HitTestInfo info = HitTest(new Point(m_MouseDownEventArgs.X, m_MouseDownEventArgs.Y));

				if(info.IsHit) {
					GCellView.IndexMouseCancelEventArgs args =
						new GCellView.IndexMouseCancelEventArgs(info.Index, info.Cell, m_MouseDownEventArgs);

					if(info.IsDataCell) {
						OnCellClick(args);
					}

					if(!(args.Cancel)) {
						info.Cell.OnClick(new GCellView.IndexMouseEventArgs(info.Index, info.Cell,
							info.CellPoint, CellMouseEventArgs(m_MouseDownEventArgs, info.CellPoint)));
					}
				}
			}
		}


		protected virtual void OnCellClick(GCellView.IndexMouseCancelEventArgs e) {
			if(CellClickEvent != null) {
				CellClickEvent(this, e);
			}
		}

		protected override void OnDoubleClick(EventArgs e) {
			base.OnDoubleClick(e);
			
			// Only called from OnMouseDown when a previous press is stored, so
			// m_MouseDownEventArgs is set here.
			GCellView.HitTestInfo info = HitTest(new Point(m_MouseDownEventArgs.X, m_MouseDownEventArgs.Y));

			if(info.IsHit) {
				GCellView.IndexMouseCancelEventArgs args =
					new GCellView.IndexMouseCancelEventArgs(info.Index, info.Cell, m_MouseDownEventArgs);

				if(info.IsDataCell) {
					OnCellDoubleClick(args);
				}

				if(!(args.Cancel)) {
					info.Cell.OnDoubleClick(new GCellView.IndexMouseEventArgs(info.Index, info.Cell,
						info.CellPoint, CellMouseEventArgs(m_MouseDownEventArgs, info.CellPoint)));
				}
			}
		}

		protected virtual void OnCellDoubleClick(GCellView.IndexMouseCancelEventArgs e) {
			if(CellDoubleClickEvent != null) {
				CellDoubleClickEvent(this, e);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel (e);

			// The wheel scrolls only without modifier keys.
			if(Control.ModifierKeys == 0) {
				try	{
					if(e.Delta >= 120 || e.Delta <= -120) {
					  int Y;

					  Point DesiredPos = ScrollPosition;

					  // Each notch moves 20 pixels per system scroll line: with 3 lines, a delta
					  // of +120 adds 60 to Y, scrolling toward the top.
					  Y = DesiredPos.Y + 20 * SystemInformation.MouseWheelScrollLines * System.Math.Sign(e.Delta);

					  // ScrollPosition.Y stays between -MaximumVScroll and 0, so 0 is the top and
					  // more negative values scroll further down.
					  if(Y > 0)	{
						Y = 0;
					  }
					
					  if(Y < -MaximumVScroll) {
						Y = -MaximumVScroll;
					  }

					  ScrollPosition = new Point(ScrollPosition.X, Y);
					}
				} catch {}
			}
		}

		protected override void OnScrollPositionChanged(ScrollPositionChangedEventArgs e) {
			base.OnScrollPositionChanged(e);

			// If scrolling, the selection rectangle moves so update the 
			// mouse move tabular index selection accordingly.
			if(m_MouseSelecting) {
				// Just as when the mouse moves over a new point when
				// mouse selecting the following code updates
				// the m_MouseSelectEndPoint to the new point.
				Point oNewPoint = PointToClient(Control.MousePosition);
				// The band's end point is taken from the current cursor position in layout
				// coordinates, so scrolling during a band extends it just as moving the mouse
				// does.
				oNewPoint.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				UpdateMouseSelection(oNewPoint);
			}
		}

		protected MouseEventArgs CellMouseEventArgs(MouseEventArgs e, Point CellPoint)	{
			// Keeps button, click count and wheel delta but replaces the coordinates with the
			// cell-relative point.
			return new MouseEventArgs(e.Button, e.Clicks, CellPoint.X, CellPoint.Y, e.Delta);
		}

		/// <summary>
		/// Flags choosing which keys the view processes itself for navigation and for ending edits.
		/// </summary>
		protected HandledKeys m_HandledKeys;

		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public HandledKeys HandledKeys {
			get {
				return m_HandledKeys;
			}

			set {
				m_HandledKeys = value;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown (e);

			// All key-down handling, including navigation, goes through HandleKeys, which
			// subclasses may override.
			HandleKeys(e);
		}

		protected virtual void OnKeyDown(GCellView.IndexKeyCancelEventArgs e) {
			if(CellKeyDownEvent != null) {
				CellKeyDownEvent(this, e);
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)	{
			base.OnKeyUp (e);

			// Key-up goes only to the focused cell: CellKeyUp first, then the cell itself unless
			// cancelled.
			if(FocusIndex > -1)	{
				GCellView.IGCell Cell = OnLayoutGetCell(FocusIndex);

				if(Cell != null) {
					GCellView.IndexKeyCancelEventArgs args = 
						new GCellView.IndexKeyCancelEventArgs(FocusIndex, Cell, e);
					OnKeyUp(args);

					if(!(args.Cancel))	{
						Cell.OnKeyUp(new GCellView.IndexKeyEventArgs(FocusIndex, Cell, e));
					}
				}
			}
		}

		protected virtual void OnKeyUp(GCellView.IndexKeyCancelEventArgs e) {
			if(CellKeyUpEvent != null) {
				CellKeyUpEvent(this, e);
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress (e);

			if(e.KeyChar == '\t' || e.KeyChar == '\r' || e.KeyChar == 0x03
				|| e.KeyChar == 0x16 || e.KeyChar == 0x18) {	
				//Ignore Tab or Enter keypress
				//Ignore Copy, Paste or Cut chars.
				return;
			}

			// Other key presses go to the focused cell after CellKeyPress, unless a handler sets
			// Cancel.
			if(FocusIndex > -1) {
				GCellView.IGCell Cell = OnLayoutGetCell(FocusIndex);

				if(Cell != null) {
					GCellView.IndexKeyPressCancelEventArgs args = 
						new GCellView.IndexKeyPressCancelEventArgs(FocusIndex, Cell, e);
					OnKeyPress(args);

					if(!(args.Cancel)) {
						Cell.OnKeyPress(new GCellView.IndexKeyPressEventArgs(FocusIndex, Cell, e));
					}
				}
			}
		}

		protected virtual void OnKeyPress(GCellView.IndexKeyPressCancelEventArgs e) {
			if(CellKeyPressEvent != null) {
				CellKeyPressEvent(this, e);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg , Keys keyData) {
			// Escape discards an active edit and Enter commits it; each key is consumed only when
			// the cell accepts ending the edit.
			if(keyData == Keys.Escape && (this.HandledKeys & HandledKeys.Escape) == HandledKeys.Escape) {
					if(IsEditing) {
						if(EndEdit(true)) {
							return true;
						}
					}
				}

			if(keyData == Keys.Return && (this.HandledKeys & HandledKeys.Enter) == HandledKeys.Enter) {
					if(IsEditing) {
						if(EndEdit(false)) {
							return true;
						}
					}
				}

			// While editing, Tab commits; if the cell rejects the value, Tab goes to HandleKeys
			// instead and is still consumed, so focus does not leave the view.
			if(keyData == Keys.Tab && (this.HandledKeys & HandledKeys.Tab) == HandledKeys.Tab) {
					if(IsEditing) {
						if(EndEdit(false)) {
							return true;
						}

						HandleKeys(new KeyEventArgs(keyData));

						return true;
					}
				}

			// Delete is not treated as a command key during an edit, so it reaches the edit
			// control.
			if(keyData == Keys.Delete && IsEditing)	{	//Let cell handle the delete-key.
				return false;
			}

			return base.ProcessCmdKey(ref msg,keyData);
		}

		protected override bool IsInputKey(Keys keyData) {
			// Handled arrows become input keys, so OnKeyDown receives them instead of the form
			// using them to move focus.
			if(IsHandledKey(keyData)) {
				return true;	//If these are handled we want to receive them(PreviewKeyDown).
			}

			return base.IsInputKey(keyData);
		}

		virtual protected bool IsHandledKey(Keys keyData) {
			// Shift is masked off, so Shift+Left counts like Left, while Ctrl+Left does not match.
			switch (keyData & ~Keys.Shift) {
				case Keys.Left:
				case Keys.Right:
				case Keys.Down:
				case Keys.Up:
					return((this.HandledKeys & HandledKeys.Arrows) == HandledKeys.Arrows);
				default:
					return false;
			}
		}

		virtual protected void HandleKeys(KeyEventArgs e) {
			// Either the Arrows or the PageDownUpHomeEnd flag enables the whole path; with a
			// focused cell the key goes to CellKeyDown, then the cell, and navigation runs only if
			// neither cancelled nor handled it.
			if((this.HandledKeys & HandledKeys.Arrows) == HandledKeys.Arrows
				|| (this.HandledKeys & HandledKeys.PageDownUpHomeEnd) == HandledKeys.PageDownUpHomeEnd) {
				if(FocusIndex >= 0) {
					GCellView.IGCell Cell = OnLayoutGetCell(FocusIndex);

					if(Cell != null) {
						GCellView.IndexKeyCancelEventArgs args = 
							new GCellView.IndexKeyCancelEventArgs(FocusIndex, Cell, e);
						OnKeyDown(args);

						if(!(args.Cancel)) {
							Cell.OnKeyDown(new GCellView.IndexKeyEventArgs(FocusIndex, Cell, e));

							if(!(e.Handled)) {
								HandleKeyNavigation(e);
							}
						}
					}
				} else {
					// With nothing focused, navigation runs directly and the layout is asked for
					// the next cell from index -1.
					HandleKeyNavigation(e);
				}
			}
		}

		virtual protected void HandleKeyNavigation(KeyEventArgs e) {
			bool KeyHandled = true;
			
			int NewFocusIndex = -1;

			// (^) Page Up.
			// (v) Page Down.
			// (<-) Move left one cell.
			// (->) Move right one cell.
			// (^) Move up one cell.
			// (v) Move down one cell.
			// (Home) Move to first cell.
			// (End) Move to last cell.

			GCellView.Movement Move = GCellView.Movement.Right;

			// Right is only a starting value; keys outside the list leave KeyHandled false, so no
			// move is requested.
			switch(e.KeyCode) {
				case Keys.Left:
					Move = GCellView.Movement.Left;
					break;
				case Keys.Right:
					Move = GCellView.Movement.Right;
					break;
				case Keys.Up:
					Move = GCellView.Movement.Up;
					break;
				case Keys.Down:
					Move = GCellView.Movement.Down;
					break;
				case Keys.PageUp:
					Move = GCellView.Movement.PageUp;
					break;
				case Keys.PageDown:
					Move = GCellView.Movement.PageDown;
					break;
				case Keys.Home:
					Move = GCellView.Movement.First;
					break;
				case Keys.End:
					Move = GCellView.Movement.Last;
					break;
				default:
					KeyHandled = false;
					break;
			}

			if(KeyHandled) {
				NewFocusIndex = OnLayoutGetNext(FocusIndex, Move);
			}

			if(NewFocusIndex >= 0) {
				// Shift in multiple selection sets the anchor on the first shifted move and
				// selects the anchor-to-new range: from focus 5, Shift+Down to 9 selects
				// range(5,9), and a further move to 13 selects range(5,13).
				if(e.Shift && Selection.AllowMultipleSelection) {
					if(m_ShiftKeySelStart < 0) {	// Indicates that we are starting to select.
						m_ShiftKeySelStart = FocusIndex;
					}

					int[] Range = OnLayoutGetIndexRange(m_ShiftKeySelStart, NewFocusIndex);

					ArrayList Legal = new ArrayList();

					foreach(int r in Range) {
						if(IsSelectableIndex(r)) {
							Legal.Add(r);
						}
					}

					Selection.Set((int[])Legal.ToArray(typeof(int)));

					// Focus moves without resetting the selection so the anchor survives; a plain
					// move goes through the setter, which clears the anchor.
					SetFocusIndex(NewFocusIndex, false);
				} else {
					FocusIndex = NewFocusIndex;
				}

				ShowCell(NewFocusIndex);
			}

			// Navigation keys are marked handled even when the layout found no next cell.
			e.Handled = KeyHandled;
		}
	}
}
