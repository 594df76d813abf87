/*
 * Shows the items of a bound list as a grid of equal cells, optionally split into groups that are
 * stacked vertically, each with a header row and a collapsible data area. OnCalcGroups builds
 * m_GroupInfos from a per-item value read through GetGroupObject handlers or by reflection;
 * OnCalcLayout then derives cell size, column count and each group's Bounds, and marks the layout
 * valid. Drawing, hit testing, drag-drop tests and keyboard movement map between list indices,
 * per-group positions (row times CellsX plus column) and view coordinates using those stored
 * metrics. Groups are rebuilt before layout whenever the data, item count or grouping settings
 * change, while template and column settings only trigger a deferred layout. Collapse state is
 * tracked by group identifier and can be saved to or restored from an XML string.
 */
using System; 
using System.ComponentModel; 
using System.Reflection; 
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Design; 

using System.Xml;
using System.Xml.Serialization;
using System.IO;

using System.Windows.Forms;
using WELTETIX.BaseControls.GCellView;

namespace WELTETIX.BaseControls { 
    [ToolboxItem(true)] 
    public class GalrozaGroupCellView : GalrozaGCellView { 
        #region Fields
		
		/// <summary>
		/// Backing delegate for GetGroupObject. OnGetGroupObject calls it with the item index and
		/// uses a non-null result instead of reading the group property by reflection.
		/// </summary>
		private GetGroupObjectEventHandler m_GetGrpObjEventHandler; 
		/// <summary>
		/// Backing delegate for GetGroupSortObject, consulted the same way by OnGetGroupSortObject
		/// for each item's sort value.
		/// </summary>
		private GetGroupObjectEventHandler m_GetGrpObjSortEventHandler;
		/// <summary>
		/// Single template cell that draws every data item. It is wired through the DataCell
		/// setter, which keeps its List and GCellView in step with this view.
		/// </summary>
		private IGCell				m_DataCell; 
		private IGHeaderCell		m_HeaderCell;
		/// <summary>
		/// Zero lets OnCalcLayout derive the column count from the available width; any other value
		/// is used as the column count.
		/// </summary>
		private int					m_FixedColumns;
		/// <summary>
		/// When true, OnCalcLayout spends spare horizontal width: on wider gaps in automatic-column
		/// mode, and on wider cells in fixed-column mode.
		/// </summary>
		private bool				m_DynamicWidth = true;
		private string				m_GroupPropertyName; 
		private string				m_GroupSortPropertyName; 
		private bool				m_EnableGrouping =false; 
		private Margins				m_ViewMargins = new Margins(0, 0, 0, 0);
		private Margins				m_DataCellAreaMargins = new Margins(5, 5, 5, 5);
		private Size				m_CellDistance = new Size(10,10);
		/// <summary>
		/// Vertical gap added below every group when groups are stacked, in OnCalcLayout and
		/// AdjustGroupBoundsForCollapse alike.
		/// </summary>
		private int					m_GroupDistance = 0; 
		private GroupViewCollapseMode m_CollapseMode; 
		/// <summary>
		/// Group list in display order. It is passed to HeaderCell as its GroupInfoList and is only
		/// cleared, refilled and sorted in place, never replaced.
		/// </summary>
		private GroupInfoList		m_GroupInfos = new GroupInfoList(); 
		/// <summary>
		/// Cleared by OnCalcGroups and at the start of OnCalcLayout, and set only when OnCalcLayout
		/// completes. The drawing methods return early while it is false, so stale group bounds are
		/// not painted.
		/// </summary>
		private bool				m_LayoutValid = false; 
		/// <summary>
		/// True only when OnCalcGroups found a non-empty list, grouping enabled and a header
		/// template; OnCalcLayout then refuses to lay out without a HeaderCell.
		/// </summary>
		private bool				m_IsGrouping = false;
        /// <summary>
        /// Group identifiers captured by CoreRememberCollapseState or read from XML.
        /// CoreRestoreCollapseState reapplies collapse state by matching these values, not by group
        /// position.
        /// </summary>
        private ArrayList m_CollapsedGroups = new ArrayList(); 
		private ArrayList		m_ExpandedGroups = new ArrayList(); 
		/// <summary>
		/// Cached group index for FindGroupIndex. OnCalcGroups resets it to 0 because the previous
		/// index may no longer exist after regrouping.
		/// </summary>
		private int					m_LastFindGroup;
		 
		/// <summary>
		/// Cell size after OnCalcLayout: the template's MinimumSize, widened in fixed-column
		/// dynamic mode. Hit tests and cell rectangles use this value, not the template size.
		/// </summary>
		protected Size m_DCellFinalSize = new Size(); 
		
		/// <summary>
		/// Gap between cells after OnCalcLayout; its width grows when automatic columns spread
		/// spare width.
		/// </summary>
		protected Size m_DCellFinalDistance = new Size(); 
		/// <summary>
		/// Grid pitch, cell size plus gap. Column and row numbers are found by dividing offsets by
		/// it, and OnCalcLayout bails out before setting the layout valid if either side is zero.
		/// </summary>
		protected Size m_DCellFinalOverAllSize = new Size(); 
		 
	    #endregion
		 
		#region Events 
		/// <summary>
		/// Explicit accessors keep the handlers in a private field so OnGetGroupObject can invoke
		/// the delegate directly and read its return value. Adding a handler affects grouping only
		/// on the next OnCalcGroups call.
		/// </summary>
		public event GetGroupObjectEventHandler GetGroupObject { 
			add { m_GetGrpObjEventHandler += value; } 
			remove { m_GetGrpObjEventHandler -= value; } 
		} 
 
		/// <summary>
		/// Same pattern as GetGroupObject, for the per-item sort value. It is consulted only when
		/// GroupSortPropertyName names a property found on the first item, since only then does
		/// OnCalcGroups call OnGetGroupSortObject.
		/// </summary>
		public event GetGroupObjectEventHandler GetGroupSortObject { 
			add { m_GetGrpObjSortEventHandler += value; } 
			remove { m_GetGrpObjSortEventHandler -= value; } 
		} 

	    #endregion
		
		#region Construction / Destruction 
		 
		/// <summary> 
		/// Constructs GalrozaGroupCellView object 
		/// </summary> 
		public GalrozaGroupCellView() : base() { 
			// Templates are assigned through the properties so their change events are hooked, and
			// each assignment requests a deferred layout.
			DataCell = new GCell(); 
			HeaderCell = new GHeaderCell(); 
		} 
 
		 
		/// <summary> 
		/// Disposes GalrozaGroupCellView object 
		/// </summary> 
		protected override void Dispose(bool disposing) { 
			// Templates are disposed only on an explicit dispose, and whichever objects are
			// assigned at that moment are disposed, including templates supplied by the caller.
			base.Dispose(disposing); 
			if (disposing) { 
				if (DataCell != null) { 
					DataCell.Dispose(); 
				} 
				if (HeaderCell != null) { 
					HeaderCell.Dispose(); 
				} 
			} 
		} 

		#endregion
 
		#region Properties 
 
		/// <summary> 
		/// Gets/sets IGCell object. This is the template for 
		/// DataCells 
		/// </summary> 
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public IGCell DataCell { 
			get { return m_DataCell; } 
			// Interface references compare by identity, so assigning the current template again
			// does nothing. The outgoing template is unhooked and detached from List and GCellView
			// before the new one is attached, so its events no longer reach this view.
			set { 
				if(value != m_DataCell) { 
					if (m_DataCell != null) { 
						m_DataCell.VisualChanged -= 
							new CellChangedHandler(this.OnCellVisualChanged); 
						m_DataCell.LayoutChanged -= 
							new CellChangedHandler(this.OnCellLayoutChanged);  
						m_DataCell.List = null; 
						m_DataCell.GCellView = null; 
					} 
					m_DataCell = value; 
					if (m_DataCell != null) { 
						m_DataCell.List = this.List; 
						m_DataCell.GCellView = this; 
						m_DataCell.VisualChanged += 
							new CellChangedHandler(this.OnCellVisualChanged); 
						m_DataCell.LayoutChanged += 
							new CellChangedHandler(this.OnCellLayoutChanged); 
					} 
					// Requests a deferred layout through OnViewLayoutChanged; groups are not
					// recomputed here.
					OnDataCellChanged(); 
				} 
			} 
		} 
 
		/// <summary> 
		/// Gets/sets IGCell object. This is the template for 
		/// HeaderCells 
		/// </summary> 
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public IGHeaderCell HeaderCell { 
			get { return m_HeaderCell; } 
			set { 
				// Same swap pattern as DataCell.
				if(value != m_HeaderCell) { 
					if (m_HeaderCell != null) { 
						m_HeaderCell.VisualChanged -= 
							new CellChangedHandler(this.OnCellVisualChanged); 
						m_HeaderCell.LayoutChanged -= 
							new CellChangedHandler(this.OnCellLayoutChanged);  
						m_HeaderCell.List = null; 
						m_HeaderCell.GCellView = null;
					} 
					m_HeaderCell = value; 
					if (m_HeaderCell != null) { 
						m_HeaderCell.List = this.List; 
						m_HeaderCell.GCellView = this;
						// Only the incoming header is given the group list; the outgoing one is
						// detached from List and GCellView, but its GroupInfoList is left as it
						// was.
						m_HeaderCell.GroupInfoList = m_GroupInfos;
						m_HeaderCell.VisualChanged += 
							new CellChangedHandler(this.OnCellVisualChanged); 
						m_HeaderCell.LayoutChanged += 
							new CellChangedHandler(this.OnCellLayoutChanged); 
					} 
					// Whether grouping is active depends on HeaderCell, but groups are only
					// recalculated on the next OnCalcGroups call, not by this change.
					OnHeaderCellChanged(); 
				} 
			} 
		} 

		public int FixedColumns {
			get { return m_FixedColumns; }
			set { 
				// Changing the column count only reruns the layout, deferred through
				// PerformLayout; the groups themselves stay as they are.
				if (m_FixedColumns != value) {
					m_FixedColumns = value;
					OnViewLayoutChanged();
				}
			}
		}

		public bool DynamicCellWidth {
			get { return m_DynamicWidth; }
			set { 
				// Same deferred relayout as FixedColumns.
				if (m_DynamicWidth != value) {
					m_DynamicWidth = value;
					OnViewLayoutChanged();
				}
			}
		}
 
		/// <summary> 
		/// Gets/sets property name of objects in objectlist to group  
		/// </summary> 
		public string GroupPropertyName { 
			get { return m_GroupPropertyName; } 
			set { 
				// Groups are rebuilt before the layout because OnCalcLayout reads the group list
				// and each group's cell count; Invalidate then repaints with the new bounds. A
				// null name with grouping on yields one group with a visible header.
				if (m_GroupPropertyName != value) { 
					m_GroupPropertyName = value; 
					OnCalcGroups();
					OnCalcLayout();
					Invalidate();
				}
			} 
		}
 
		[DefaultValue(null)] 
		public string GroupSortPropertyName { 
			get { return m_GroupSortPropertyName; } 
			set { 
				// As with GroupPropertyName, a change regroups, relays out and repaints.
				if (m_GroupSortPropertyName != value) { 
					m_GroupSortPropertyName = value; 
					OnCalcGroups(); 
					OnCalcLayout();  
					Invalidate(); 
				} 
			} 
		} 
 
		/// <summary> 
		/// Gets/sets whether the grouping is on 
		/// Grouping only works, if a template object is set to the HeaderCell property 
		/// </summary> 
		public virtual bool EnableGrouping { 
			get { return m_EnableGrouping; } 
			set { 
				// Enabling has effect only with a HeaderCell and a non-empty List; otherwise
				// OnCalcGroups keeps a single ungrouped group.
				if(m_EnableGrouping != value) { 
					m_EnableGrouping = value; 
					OnCalcGroups(); 
					OnCalcLayout();  
				} 
			} 
		} 

		/// <summary>
		/// Gets/sets the distance of cells from the view edges
		/// </summary>
		public Margins ViewMargins { 
			get { return m_ViewMargins; } 
			set { 
				// Margins is a class, so editing the returned object's fields does not reach
				// OnCalcLayout; only assigning a new object relays out.
				m_ViewMargins = value; 
				OnCalcLayout(); 
			} 
		} 
 
		/// <summary>
		/// Gets/sets the distance of cells from the view edges
		/// </summary>
		public Margins DataCellAreaMargins { 
			get { return m_DataCellAreaMargins; } 
			set { 
				m_DataCellAreaMargins = value; 
				OnCalcLayout(); 
			} 
		} 
 
		/// <summary> 
		/// Gets/sets distance between two cells 
		/// </summary> 
		public Size DataCellDistance { 
			get { return m_CellDistance; } 
			set { 
				// Size is a struct, so only assignment can change it, and each assignment relays
				// out immediately rather than through PerformLayout.
				m_CellDistance = value; 
				OnCalcLayout(); 
			} 
		} 
 
		public int GroupDistance { 
			get { return m_GroupDistance; } 
			set { 
				// Relays out immediately; collapse changes also use this value when restacking
				// groups.
				m_GroupDistance = value; 
				OnCalcLayout(); 
			} 
		} 
 
		public GroupViewCollapseMode CollapseMode { 
			get { return m_CollapseMode; } 
			set { 
				// Not applied on assignment. OnCalcGroups reads the mode the next time groups are
				// rebuilt, to choose each new group's initial state.
				m_CollapseMode = value;
			} 
		} 
		#endregion 

		#region Interface methods
		#region Groups

		public void ExpandGroup(int Index) { 
			// Index is a group index, not an item index; a negative value expands every group.
			OnSetGroupCollapse(Index, false); 
		} 
		 
		public void CollapseGroup(int Index) { 
			// Ignored when there is no HeaderCell or it reports CanCollapse false; a negative
			// Index collapses every group.
			OnSetGroupCollapse(Index, true); 
		} 
		 
		public bool IsGroupCollapsed(int Index) { 
			// Index is a group index and must lie within m_GroupInfos.
			return m_GroupInfos[Index].Collapsed;  
		} 
		 
		public string RememberGroupCollapseState() { 
			// Returns null when grouping is off or the first group has no identifier. Otherwise
			// the XML lists only the collapsed identifiers, captured from the current state just
			// before serializing.
			if (!EnableGrouping) { 
				return null; 
			} 
			
			// Can't serialize without key object
			if (m_GroupInfos.Count == 0 || m_GroupInfos[0].GroupIdentifier == null) { 
				return null; 
			} 
		 
			CoreRememberCollapseState(); 
			string returnValue = null; 
		 
			StringWriter writer = null; 
			XmlSerializer serializer = null; 
			XmlTextWriter xmlWriter = null; 
			try { 
				writer = new StringWriter(); 
				// The serializer is given the first group's identifier type as the only extra
				// element type, so the identifiers are expected to share that type.
				serializer = new XmlSerializer(typeof(ArrayList), new Type[] { m_GroupInfos[0].GroupIdentifier.GetType() }); 
				xmlWriter = new XmlTextWriter(writer); 
				serializer.Serialize(xmlWriter, m_CollapsedGroups); 
		 
			} catch (Exception) { 
			} finally { 
				// Flushing and closing the XML writer before reading the StringWriter makes the
				// returned text include everything written. After a swallowed failure the text may
				// be empty or partial rather than null.
				if (xmlWriter != null) { 
					xmlWriter.Flush(); 
					xmlWriter.Close(); 
				} 
				if (writer != null) { 
					returnValue = writer.ToString(); 
				} 
			} 
			return returnValue; 
		} 
		 
		public void RestoreGroupCollapseState(string State) { 
			// Does nothing when grouping is off, State is null or empty, or the current groups
			// lack identifiers, so it must run after grouping has produced identified groups.
			if (!EnableGrouping) { 
				return; 
			} 
			if (State == null || State.Length == 0) { 
				return; 
			} 
			 
			// Can't deserialize without key object
			if (m_GroupInfos.Count == 0 || m_GroupInfos[0].GroupIdentifier == null) { 
				return; 
			} 
		 
			XmlSerializer serializer = null; 
			XmlTextReader reader = null; 
			try { 
				// Built the same way as in RememberGroupCollapseState, so the first current
				// group's identifier type must match the type that was saved.
				serializer = new XmlSerializer(typeof(ArrayList), new Type[] { m_GroupInfos[0].GroupIdentifier.GetType() }); 
				reader = new XmlTextReader(new StringReader(State)); 
				// DTDs are rejected and no external resources are resolved while parsing State.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;
				// The saved list replaces the collapsed set, and every current group whose
				// identifier it does not contain (by ArrayList.Contains, so by Equals) is treated
				// as expanded.
				m_CollapsedGroups = (ArrayList)serializer.Deserialize(reader); 
				m_ExpandedGroups.Clear(); 
				foreach (GroupInfo inf in m_GroupInfos) { 
					if (!m_CollapsedGroups.Contains(inf.GroupIdentifier)){ 
						m_ExpandedGroups.Add(inf.GroupIdentifier); 
					} 
				} 
				// Restacks from group 0 so the bounds match the new states without a full layout
				// pass.
				CoreRestoreCollapseState(); 
				AdjustGroupBoundsForCollapse(0); 
			} catch (Exception) { 
			} finally { 
				// Any parse or cast failure is swallowed; if it happens before the assignment
				// above, the previous collapsed set is kept.
				if (reader != null) { 
					reader.Close(); 
				} 
			} 
		} 	 
		#endregion
		#endregion


		#region Event handling

		#region Hittest
		/// <summary>
		/// Returns hit test info about a point in view coordinates.
		/// </summary>
		protected override HitTestInfo OnLayoutHitTest(Point APoint) { 
 
			// Scans groups in order and stops at the first whose Bounds contain the point. A
			// header hit reports the group index as both index and position, with the point
			// relative to the group's top-left; any other point in the group is moved into
			// data-area coordinates and tested cell by cell. A point outside every group gives an
			// empty HitTestInfo.
			for (int i=0; i<m_GroupInfos.Count; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				Rectangle gRect = group.Bounds; 
				if (gRect.Contains(APoint)) { 
		 
					Rectangle headerRect = group.HeaderRectangle; 
					if (headerRect.Contains(APoint)) { 
						Point p = new Point(APoint.X - gRect.Left, APoint.Y - gRect.Top); 
						return new HitTestInfo(i, i, HeaderCell, p, false); 
					} else { 
						// APoint is a struct parameter, so these changes stay local to this call.
						APoint.X -=  group.Bounds.Left; 
						APoint.Y -= group.DataRectangle.Top; 
						return HitTestDataCell(APoint, group); 
					} 
				} 
			} 
			return new HitTestInfo();
		} 
 
		/// <summary>
		/// Returns DragDropTestInfo info about a point in view coordinates.
		/// </summary>
		protected override DragDropTestInfo OnLayoutDragDropTest(Point APoint) { 
 
			// Same group scan as OnLayoutHitTest; dropping on a header reports DropCellHit with
			// the group index.
			for (int i=0; i<m_GroupInfos.Count; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				Rectangle gRect = group.Bounds; 
				if (gRect.Contains(APoint)) { 
					Rectangle headerRect = group.HeaderRectangle; 
					if (headerRect.Contains(APoint)) { 
						return new DragDropTestInfo(i, HeaderCell, DragDropFeedback.DropCellHit); 
					} else { 
						APoint.X -=  group.Bounds.Left; 
						APoint.Y -= group.DataRectangle.Top; 
						return DragDropTestDataCell(APoint, group); 
					} 
				} 
			} 
			return new DragDropTestInfo();
		} 
		#endregion

		#region DrawingRegion
		 
		/// <summary> 
		/// Called when cells are drawn. This is where 
		/// OnDraw is called 
		/// </summary> 
		/// <param name="e">EventArgs</param> 
		/// <param name="Offset">View offset</param> 
		protected override void OnLayoutDrawCells(PaintEventArgs e, Point Offset) { 
			// Nothing is drawn until OnCalcLayout has succeeded.
			if (!m_LayoutValid) { 
				return; 
			} 
			 
			Rectangle clipRect = e.ClipRectangle; 
			// Group bounds are in view coordinates, so the clip is shifted back by the scroll
			// offset before searching.
			clipRect.Offset(-Offset.X, -Offset.Y); 
			int firstGroup = GetNearestGroupIndex(clipRect.Location, 0); 
			// The second search starts at firstGroup, so the loop covers the groups from the
			// clip's top-left to its bottom-right.
			int lastGroup = GetNearestGroupIndex(new Point(clipRect.Right, clipRect.Bottom), firstGroup); 
			if (firstGroup < 0 || lastGroup < 0 || CellCount == 0) { 
				return; 
			} 
			 
			for (int i = firstGroup; i <= lastGroup; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				Rectangle gRect = group.Bounds; 
				// Collapsed groups already have Bounds.Height equal to HeaderHeight; expanded ones
				// are cut to the header. A hidden header then drops to zero height and is skipped.
				// Example: HeaderHeight 20 and expanded bounds height 200 give a 20-pixel header
				// rectangle, or 0 when the header is hidden.
				if (!group.Collapsed) { 
					gRect.Height = group.HeaderHeight; 
				} 
				 
				if (!group.HeaderVisible) { 
					gRect.Height -= group.HeaderHeight; 
				} 
				 
				gRect.X += Offset.X; 
				gRect.Y += Offset.Y; 
				if (gRect.Height > 0) { 
					// The header template is drawn with the group index, not an item index.
					HeaderCell.Draw(e, i, 0, gRect); 
				} 
				 
				if (!group.Collapsed) { 
					// Data cells receive the group's top-left; GetDataCellRect adds the header
					// height itself.
					Point p = new Point(Offset.X + group.Bounds.Left, Offset.Y + group.Bounds.Top); 
					OnDrawDataCells(e, p, group); 
				} 
			} 
		} 
 
		/// <summary> 
		/// Called to draw DragDrop feedback 
		/// </summary> 
		/// <param name="e">EventArgs</param> 
		/// <param name="Offset">View coordinate offset</param> 
		/// <param name="Info">DragDropTestInfo object</param> 
		protected override void OnLayoutDragDropDrawFeedback(PaintEventArgs e,  Point Offset, DragDropTestInfo Info) { 
			if (!m_LayoutValid) { 
				return; 
			} 
					 
			// Drops onto a group header get no insertion feedback.
			if (Info.Cell is IGHeaderCell) { 
				return; 
			} 
			 
			Rectangle r = OnLayoutGetDataCellRect(Info.Index); 
			 
			// An index equal to List.Count means after the last item. It has no cell, so the
			// previous item's rectangle is used and the bar is later placed on its right.
			if (Info.Index == List.Count && ((Info.DragDropFeedback & DragDropFeedback.DropCellLeft) != 0)) { 
				r = OnLayoutGetDataCellRect(Info.Index - 1); 
			} 
			 
			if (r.IsEmpty) { 
				return; 
			} 
			 
			// Rectangles are in view coordinates and are moved by the scroll offset for painting.
			r.Offset(Offset); 
			// A drop onto a cell gets feedback over the whole cell.
			if ((Info.DragDropFeedback & DragDropFeedback.DropCellHit) != 0) { 
				DataCell.DrawDragDropFeedback(e, Info.Index, Info.DragDropFeedback, r); 
				return; 
			} 
			 
			if ((Info.DragDropFeedback & 
				(DragDropFeedback.DropCellLeft | DragDropFeedback.DropCellRight)) != 0) { 
				// The bar fills the gap beside the cell: after it for right drops or past-the-end
				// drops, before it otherwise. Example: a cell at x 15, width 100, gap 10 gives a
				// right bar from 115 to 125 and a left bar from 5 to 15.
				if ((Info.DragDropFeedback & DragDropFeedback.DropCellRight) != 0 || 
					Info.Index == List.Count) { 
					r.Offset(m_DCellFinalSize.Width, 0); 
				} else { 
					r.Offset(-m_DCellFinalDistance.Width, 0); 
				} 
				r.Width = m_DCellFinalDistance.Width; 
				// Clipped to DisplayRectangle so a bar reaching past the display stays inside the
				// visible area.
				r.Intersect(DisplayRectangle); 
				DataCell.DrawDragDropFeedback(e, Info.Index, Info.DragDropFeedback, r); 
				 
				return; 
			} 
		} 
 
		protected override Image OnLayoutGetCellImage(int Index) { 
			if (DataCell != null) { 
				// The rectangle is empty for unknown indices and collapsed groups, in which case
				// no image is made.
				Rectangle r = OnLayoutGetDataCellRect(Index); 
				if (!r.IsEmpty) { 
					// The image holds only the cell, so it is drawn at the origin. The caller
					// receives the Bitmap; only the Graphics is disposed here.
					r.Offset(-r.X, -r.Y); 
					Bitmap bmap = new Bitmap(r.Width, r.Height); 
					Graphics g = Graphics.FromImage(bmap); 
					DataCell.Draw(new PaintEventArgs(g, r), Index, 0, r); 
					g.Dispose(); 
					return bmap; 
				} 
			} 
			return null; 
		} 
 
		protected override Image OnLayoutGetDragImage(int Index) { 
			if (DataCell != null) { 
				Rectangle r = OnLayoutGetDataCellRect(Index); 
				if (!r.IsEmpty) { 
					// The template builds the drag image from a cell-sized rectangle at the
					// origin.
					r.Offset(-r.X, -r.Y); 
					return DataCell.GetDragImage(Index, r); 
				} 
			} 
			return null; 
		} 
 
		/// <summary> 
		/// Returns client area rectangle of a cell with given index. 
		/// </summary> 
		/// <param name="Index">Cell index</param> 
		/// <returns>Rectangle object</returns> 
		protected override Rectangle OnLayoutShowCell(int Index) { 
			// View-coordinate rectangle of the cell, or empty when its group is collapsed or the
			// index is in no group.
			return OnLayoutGetDataCellRect(Index); 
		}  
		#endregion
 
		#region Cells and their metrics		 
		/// <summary> 
		/// Returns a cell object for the layout type 
		/// </summary> 
		/// <param name="Index">Index of object to display in cell</param> 
		/// <returns>CellRect</returns> 
		protected override IGCell OnLayoutGetCell(int Index) { 
			// Every index uses the same template cell.
			return DataCell; 
		} 

		/// <summary> 
		/// Returns client area rectangle of a given cell index 
		/// </summary> 
		/// <param name="Index">Cell index</param> 
		/// <returns>Rectangle object</returns> 
		protected override Rectangle OnLayoutGetDataCellRect(int Index) { 
			// Maps an item index to its group, then to its position in that group, then to a
			// group-relative rectangle shifted by the group's origin. Example: group Bounds at
			// (0,300), header 20, area margins 5, pitch 110x60, CellsX 3: position 4 is column 1,
			// row 1, giving x 115 and y 85, so (115,385) in view coordinates.
			int i = FindGroupIndex(Index); 
			if (i < 0) { 
				return Rectangle.Empty; 
			} 
			GroupInfo group = m_GroupInfos[i]; 
			if (group.Collapsed) { 
				return Rectangle.Empty; 
			}  
			Rectangle rect = GetDataCellRect(group.IndexToPosition(Index), group); 
			// Out-of-range positions stay empty instead of being shifted.
			if (rect != Rectangle.Empty) { 
				rect.X += group.Bounds.X; 
				rect.Y += group.Bounds.Y; 
			} 
			return rect; 
		}

		/// <summary> 
		/// Returns index of the visual "next" item. 
		/// </summary> 
		/// <param name="Index">Index of current item.</param> 
		/// <param name="Move">Move to a direction.</param> 
		/// <returns>Index of the next visual item</returns> 
		protected override int OnLayoutGetNext(int Index, Movement Move) { 
			// Moves in group positions rather than list indices, so the order follows the grid
			// even when a group's items lie far apart in the list. An index in no group, or in a
			// collapsed group, is returned unchanged.
			int gi = FindGroupIndex(Index); 
			if (gi < 0) { 
				return Index; 
			} 
			GroupInfo group = m_GroupInfos[gi]; 
			if (group.Collapsed) { 
				return Index; 
			} 
		 
			int position  = group.IndexToPosition(Index); 
			int newPosition = -1; 
		 
			switch (Move) { 
				case Movement.Left : 
					newPosition = position-1; 
					break; 
				case Movement.Right : 
					newPosition = position+1; 
					break; 
				case Movement.Up : 
					newPosition = position-group.CellsX; 
					break; 
				case Movement.Down : 
					newPosition = position+group.CellsX; 
					break; 
				case Movement.PageUp : 
					// One page is the number of whole rows that fit the display, times CellsX.
					// Example: height 600, row pitch 60, CellsX 3 gives 10 rows, a jump of 30
					// positions.
					newPosition = position-DisplayRectangle.Height/m_DCellFinalOverAllSize.Height*group.CellsX; 
					break; 
				case Movement.PageDown : 
					newPosition = position+DisplayRectangle.Height/m_DCellFinalOverAllSize.Height*group.CellsX; 
					break; 
				case Movement.First : 
					// First and Last stay inside the current group.
					newPosition = 0; 
					break; 
				case Movement.Last : 
					// The last cell of the current group.
					newPosition = group.CellCount-1; 
					break; 
			} 
			 
			// Moving past either end jumps to the first cell of the next expanded group or the
			// last cell of the previous one, however far the move overshot. With no such group the
			// position is clamped within the current group below.
			if (newPosition >= group.CellCount) { 
				while (++gi < m_GroupInfos.Count) { 
					GroupInfo nextGroup = m_GroupInfos[gi]; 
					if (!nextGroup.Collapsed) { 
						group = nextGroup; 
						newPosition = 0; 
						break; 
					} 
				} 
			} else if (newPosition < 0) { 
				while (--gi >= 0) { 
					GroupInfo nextGroup = m_GroupInfos[gi]; 
					if (!nextGroup.Collapsed) { 
						group = nextGroup; 
						newPosition = nextGroup.CellCount-1;  
						break; 
					} 
				} 
			} 
			 
			if (newPosition >= group.CellCount) { 
				newPosition = group.CellCount-1; 
			} else if (newPosition < 0) { 
				newPosition = 0; 
			} 
			 
			// A negative mapping falls back to index 0.
			int newIndex = group.PositionToIndex(newPosition); 
			if (newIndex < 0) { 
				newIndex = 0; 
			} 
            return newIndex; 
		} 
 
        /// <summary>
        /// Returns item indices in visual order between two items, possibly across groups; if
        /// EndIndex lies in an earlier group the endpoints are swapped. The start group contributes
        /// from StartIndex's position to its end, middle groups all positions, and the end group
        /// from its first position to EndIndex's. Collapsed groups contribute nothing, and unknown
        /// indices give an empty array.
        /// </summary>
        protected override int[] OnLayoutGetIndexRange(int StartIndex, int EndIndex) { 
            int gStart = FindGroupIndex(StartIndex); 
            int gEnd = FindGroupIndex(EndIndex); 
            if (gStart < 0 || gEnd < 0) { 
                return new int[0]; 
            } 
            if (gStart > gEnd) { 
                int t = gStart; 
                gStart = gEnd; 
                gEnd = t; 
                t = StartIndex; 
                StartIndex = EndIndex; 
                EndIndex = t; 
            } 
 
            System.Collections.ArrayList indices = new System.Collections.ArrayList(); 
            for (int groupIndex = gStart; groupIndex <= gEnd; groupIndex++) { 
                GroupInfo group = m_GroupInfos[groupIndex]; 
                if (!group.Collapsed) { 
                    // -1 marks an open end, meaning the group's first or last position.
                    int firstIndex, lastIndex = -1; 
                    if (groupIndex == gStart) { 
                        firstIndex = StartIndex ; 
                    } else { 
                        firstIndex = -1; 
                    } 
                    if (groupIndex == gEnd) { 
                        lastIndex = EndIndex ; 
                    } else { 
                        lastIndex = -1; 
                    } 
 
                    int firstPos = -1; 
                    int lastPos = -1; 
 
                    if (firstIndex < 0) { 
                        firstPos = 0;  
                    } else { 
                        firstPos = group.IndexToPosition(firstIndex); 
                    } 
                    if (lastIndex < 0) { 
                        lastPos = group.CellCount - 1;  
                    } else { 
                        lastPos = group.IndexToPosition(lastIndex); 
                    } 
 
                    // Within one group the two positions may arrive in either order.
                    if (firstPos > lastPos) { 
                        int t = firstPos; 
                        firstPos = lastPos; 
                        lastPos = t; 
                    } 
 
                    // Example: starting at position 3 of a 5-cell group and ending at position 1
                    // of the next group collects positions 3, 4, then 0, 1.
                    for (int i = firstPos; i <= lastPos; i++) { 
                        indices.Add(group.PositionToIndex(i)); 
                    } 
 
                } 
            } 
 
            return (int[])indices.ToArray(typeof(int)); 
        }



		/// <summary>
		/// Returns all cell indices contained in given rectangle
		/// </summary>
		/// <param name="EnclosingRect">View coordinates</param>
		/// <returns>Index array</returns>
		protected override int[] OnLayoutGetIndices(Rectangle EnclosingRect) { 
 
			// Groups are stacked top to bottom, so once some group meets the rectangle, the next
			// expanded group that misses it ends the search. Collapsed groups are skipped and
			// never end it.
			bool recordIndices = false; 
			ArrayList indices = new ArrayList(); 
 
			for (int i=0; i<m_GroupInfos.Count; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				if (group.Collapsed) { 
					continue; 
				} 
				Rectangle rect = group.DataRectangle; 
				Rectangle cRect = rect; 
				cRect.Intersect(EnclosingRect); 
 
				if (!cRect.IsEmpty) { 
					recordIndices = true; 
					// GetPositions expects coordinates relative to the group's data area.
					cRect.Offset(-rect.X, -rect.Y); 
					int[] pos = GetPositions(cRect, group); 
					for (int j=0; j<pos.Length; j++) { 
						indices.Add(group.PositionToIndex(pos[j])); 
					} 
				} else if (recordIndices) { 
					break; 
				} 
			} 
			return (int[])indices.ToArray(typeof(int));
		} 
		#endregion
		#endregion

		#region Internals

		/// <summary>
		/// Performs initialization. This function is called
		/// after EditorSite property has been initialized
		/// </summary>
		protected override void InternalSetup() {
			// Groups must exist before layout, which reads them.
			base.InternalSetup();
            OnCalcGroups();
            OnCalcLayout();
		}

		protected override void OnCellCountChanged() { 
            // A new item count changes group membership, so groups are rebuilt before the layout.
            base.OnCellCountChanged(); 
            OnCalcGroups(); 
            OnCalcLayout();  
        } 
 
		#region Events
		/// <summary> 
		/// Called when the DataCell template has changed 
		/// </summary> 
		protected virtual void OnDataCellChanged() { 
			// Template changes only request a deferred layout.
			OnViewLayoutChanged(); 
		} 
 
		/// <summary> 
		/// Called when the HeaderCell template has changed 
		/// </summary> 
		protected virtual void OnHeaderCellChanged() { 
			OnViewLayoutChanged(); 
		} 

        private void OnCellLayoutChanged(object sender) {
            // Cell layout changes relayout later; visual changes only repaint.
            OnViewLayoutChanged(); 
        } 
 
        private void OnCellVisualChanged(object sender) {
            Invalidate(); 
        } 

		/// <summary> 
		/// This member overrides OnDataSourceChanged 
		/// </summary> 
		protected override void OnDataSourceChanged() { 
			base.OnDataSourceChanged(); 
			// Templates are given the new list only when it is non-null; groups and layout are
			// then recalculated in that order.
			IList list = this.List; 
			if (list != null) { 
				if (DataCell != null) { 
					DataCell.List = list; 
				} 
				if (HeaderCell != null) { 
					HeaderCell.List = list; 
				} 
			} 
            OnCalcGroups();  
            OnCalcLayout(); 
        }

		/// <summary>
		/// Called, when the control needs to calculate new layout
		/// for this view
		/// </summary>
		protected virtual void OnViewLayoutChanged() { 
			// This calls OnLayout later
			PerformLayout(this, null); 
		} 

		/// <summary> 
		/// This member overrides OnLayout 
		/// </summary> 
		protected override void OnLayout(LayoutEventArgs levent) { 
			// Layout runs twice: once so ScrollAreaSize is current when base.OnLayout runs, and
			// once more with the DisplayRectangle that results.
			OnCalcLayout(); 
			base.OnLayout(levent); 
			// Unfortunately the display rectangle changes after layout
			// triggered by scrollbar addition/deletion
			OnCalcLayout(); 
			Invalidate(); 
		} 
		#endregion
		#region Layout
		/// <summary>
		/// Calculates metrics for cell placement 
		/// </summary>
		virtual protected void OnCalcLayout() { 
			// Marked invalid first, so any early return below leaves drawing disabled; each early
			// return sets the scroll area to the client size.
			m_LayoutValid = false; 
		 
			// With no groups, no data template, or grouping active without a header, there is
			// nothing to lay out.
			if (m_GroupInfos.Count == 0 || DataCell == null || (m_IsGrouping && HeaderCell == null)) { 
				ScrollAreaSize = ClientSize; 
				return; 
			} 
		 
      
			int clientWidth = ClientSize.Width;
      
			// Holds the column count used for every group.
			int fixedColumnsWidth = 0;
      
			// Width left for the cell grid after both margin sets, never negative. Example:
			// display 500, view margins 0, area margins 5 and 5 give 490.
			int displayWidth = Math.Max(
				0,
				DisplayRectangle.Width - 
				ViewMargins.Left - ViewMargins.Right -
				m_DataCellAreaMargins.Left - m_DataCellAreaMargins.Right);

			// Calc cell size and placement 
			m_DCellFinalSize = DataCell.MinimumSize; 
			m_DCellFinalDistance = m_CellDistance; 
			m_DCellFinalOverAllSize = new Size(
				m_DCellFinalSize.Width + m_CellDistance.Width, 
				m_DCellFinalSize.Height + m_CellDistance.Height);

			// A zero pitch would divide by zero in the column count and in hit testing.
			if (m_DCellFinalOverAllSize.Width == 0 || m_DCellFinalOverAllSize.Height == 0) {
				ScrollAreaSize = ClientSize; 
				return; 
			} 
 
			if (FixedColumns == 0) { 
				// Adding one gap lets the last column go without a trailing gap. Example: width
				// 490, cell 100, gap 10, pitch 110 gives (490+10)/110 = 4 columns and a grid
				// 4*110-10 = 430 wide.
				fixedColumnsWidth = (displayWidth + m_CellDistance.Width) / m_DCellFinalOverAllSize.Width; 
 
				if (fixedColumnsWidth > 0) { 
					clientWidth = fixedColumnsWidth * m_DCellFinalOverAllSize.Width - m_CellDistance.Width; 
					clientWidth = Math.Min(clientWidth, displayWidth); 
 
					// Provide width to get complete view display
					if (DynamicCellWidth) { 
						// Spare width is spread over the gaps between columns; cell size is
						// unchanged. Example: 490-430 = 60 over 3 gaps adds 20, giving gap 30 and
						// pitch 130. With one column nothing is spread.
						int diff = displayWidth - clientWidth; 
						if (diff > 0 && fixedColumnsWidth > 1) { 
							int shift = diff / (fixedColumnsWidth - 1); 
							m_DCellFinalDistance.Width += shift; 
							m_DCellFinalOverAllSize.Width += shift; 
						} 
					} 
				} else { 
					// Not even one cell fits, so one column spans the whole width.
					clientWidth = displayWidth; 
					fixedColumnsWidth = 1; 
				} 
			} else { 
				fixedColumnsWidth = FixedColumns; 
				// Without dynamic width, fixed columns keep the template's minimum cell size and
				// the grid may exceed the display.
				if (!DynamicCellWidth) { 
					clientWidth = fixedColumnsWidth * m_DCellFinalOverAllSize.Width - m_CellDistance.Width; 
				} else { 
					// Cells widen to share the width but never shrink below MinimumSize. Example:
					// width 490, 3 columns, gap 10 gives (490-20)/3 = 156 per cell, pitch 166,
					// grid 488.
					int cellWidth = (displayWidth - m_CellDistance.Width * (FixedColumns - 1)) / FixedColumns; 
					m_DCellFinalSize.Width = Math.Max(cellWidth, m_DCellFinalSize.Width); 
					m_DCellFinalOverAllSize.Width = m_DCellFinalSize.Width + 
						m_DCellFinalDistance.Width; 
					clientWidth = fixedColumnsWidth * m_DCellFinalOverAllSize.Width - m_CellDistance.Width; 
				} 
 
				// In fixed-column mode the margins are added back to the grid width.
				clientWidth += ViewMargins.Left + ViewMargins.Right + 
					m_DataCellAreaMargins.Left + m_DataCellAreaMargins.Right; 
			} 
 
			// The scroll width never drops below the header's minimum width.
			if (HeaderCell != null) {
				clientWidth = Math.Max(clientWidth, HeaderCell.MinimumSize.Width); 
			}
 
			// Build group info 
			int groupTop = ViewMargins.Top; 
 
			// Every group gets the same width: the display width inside the view margins, or
			// clientWidth when larger.
			int panelWidth = Math.Max( 
				DisplayRectangle.Width - ViewMargins.Left - ViewMargins.Right, 
				clientWidth); 
 
			foreach (GroupInfo group in m_GroupInfos) { 
				// Rows round up. Example: 7 cells in 3 columns gives 3 rows.
				int rows = group.CellCount/fixedColumnsWidth; 
				if (group.CellCount%fixedColumnsWidth!= 0) { 
					rows++; 
				} 
				 
				// No gap follows the last row. Example: 3 rows, pitch 60, gap 10, margins 5 and 5
				// give 180. DataHeight is stored for collapsed groups too, so
				// AdjustGroupBoundsForCollapse can expand them later without a layout pass.
				group.DataHeight = rows*m_DCellFinalOverAllSize.Height - DataCellDistance.Height + 
					m_DataCellAreaMargins.Top + m_DataCellAreaMargins.Bottom ;  
				group.HeaderHeight	= HeaderCell != null ? HeaderCell.Size.Height : 0; 
				group.CellsX = fixedColumnsWidth; 
				// A collapsed group keeps only its header height and has no rows.
				if (group.Collapsed) { 
					group.CellsY = 0; 
					group.Bounds = new Rectangle(
						ViewMargins.Left, groupTop, panelWidth, group.HeaderHeight); 
				} else { 
					group.CellsY = rows; 
					group.Bounds = new Rectangle(
						ViewMargins.Left, groupTop, panelWidth, group.DataHeight + group.HeaderHeight); 
				} 
				// Groups are stacked with GroupDistance between them.
				groupTop += group.Bounds.Height + GroupDistance; 
			} 
		 
			// Templates receive the final sizes; the header spans clientWidth.
			DataCell.FinalSize = m_DCellFinalSize; 
			if (HeaderCell != null) {
				HeaderCell.FinalSize = new Size(clientWidth, HeaderCell.Size.Height);
			}

			Rectangle lastRect = m_GroupInfos[m_GroupInfos.Count - 1].Bounds; 
			// The scroll height ends at the last group's bottom plus the bottom view margin.
			ScrollAreaSize = new Size(clientWidth, lastRect.Bottom + ViewMargins.Bottom); 
			m_LayoutValid = true; 
		}  
		 
		/// <summary>
		/// Collapsing requires a header that allows it; expanding is always allowed.
		/// </summary>
		private void OnSetGroupCollapse(int Index, bool Collapse) { 
			if (Collapse) { 
				if (HeaderCell == null || !HeaderCell.CanCollapse) { 
					return; 
				} 
			} 
			// A non-negative Index must name a group, and nothing happens if that group already
			// has the requested state. A negative Index sets every group without that check.
			if (Index > -1) { 
				GroupInfo group = m_GroupInfos[Index]; 
				if (group.Collapsed == Collapse) { 
					return; 
				} 
				group.Collapsed = Collapse; 
			} else { 
				for (int i = 0; i < m_GroupInfos.Count; i++) { 
					GroupInfo group = m_GroupInfos[i]; 
					group.Collapsed = Collapse; 
				} 
			} 
			// Only groups from Index down move, since those above keep their size; a negative
			// Index restacks from group 0.
			AdjustGroupBoundsForCollapse(Index); 
		} 
 
		/// <summary>
		/// Re-stacks the groups from FirstGroupIndex downward after a collapse change, without a
		/// full layout pass. A negative index means all groups, so stacking starts at 0. Heights,
		/// GroupDistance and ViewMargins.Bottom follow the same rules as OnCalcLayout.
		/// </summary>
		private void AdjustGroupBoundsForCollapse(int FirstGroupIndex) { 
			int index = Math.Max(0, FirstGroupIndex); 
			// Stacking starts at the first changed group's current top, so groups above keep their
			// place. At least one group must exist.
			int groupTop = m_GroupInfos[index].Bounds.Top; 
			for (int i = index; i < m_GroupInfos.Count; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				Rectangle rect = group.Bounds; 
				if (group.Collapsed) {
					group.CellsY = 0;
					rect.Height = group.HeaderHeight;
				} else {
					// Rounds up. Example: 7 cells with CellsX 3 gives (7+2)/3 = 3 rows. Zero
					// columns gives no rows.
					group.CellsY = group.CellsX > 0 ? (group.CellCount + group.CellsX - 1) / group.CellsX : 0;
					// Uses the heights stored by the last OnCalcLayout; widths and cell metrics
					// are not recalculated.
					rect.Height = group.HeaderHeight + group.DataHeight; 
				}
				rect.Y = groupTop; 
				group.Bounds = rect; 
				groupTop += rect.Height + GroupDistance; 
			} 
			 
			Rectangle lastRect = m_GroupInfos[m_GroupInfos.Count - 1].Bounds; 
			// The scroll width comes from the last group's width here, which OnCalcLayout set to
			// the shared panel width.
			ScrollAreaSize = new Size(lastRect.Width, lastRect.Bottom + ViewMargins.Bottom); 
			Invalidate();			 
		} 

        /// <summary>
        /// Rebuilds m_GroupInfos in one of three forms: one ungrouped group for the whole list, one
        /// headed group when no property is named, or one group per distinct value. Layout is
        /// marked invalid because group bounds are now stale; every call in this class is followed
        /// by OnCalcLayout.
        /// </summary>
        protected virtual void OnCalcGroups() { 
            m_LastFindGroup = 0; 
            m_LayoutValid = false; 
            // An empty or null list, grouping switched off, or no header template all yield a
            // single group without grouping.
            if (List == null || List.Count == 0 || !EnableGrouping || (EnableGrouping && HeaderCell == null)) { 
                m_GroupInfos.Clear(); 
                GroupInfo group = new GroupInfo(List, null, null, null, false); 
                m_GroupInfos.Add(group); 
                m_IsGrouping = false; 
                return; 
            } else { 
                m_IsGrouping = true; 
            } 
            if (GroupPropertyName == null) { 
                m_GroupInfos.Clear(); 
                GroupInfo group = new GroupInfo(List, null, null, null, false);  
				group.HeaderVisible = true; 
                m_GroupInfos.Add(group); 
                return; 
            } 
             
            // Current states are captured by identifier before the groups are replaced, so they
            // can be reapplied to the new groups below.
            if (m_CollapseMode == GroupViewCollapseMode.RememberedState) { 
                CoreRememberCollapseState(); 
            } 
             
            // Maps each group key to its group while items are scanned in list order.
            Hashtable groups = new Hashtable(); 

            try { 
				
                int indexes = List.Count; 
                // The property is named by the first item's type; each item's value is read through
                // its own type's property of that name. Items with a null value, or without the
                // property, share one group with an empty name. A missing property on the first
                // item throws; that exception is swallowed and no item is grouped.
                PropertyInfo groupProperty = List[0].GetType().GetProperty(GroupPropertyName); 
                PropertyInfo sortProperty = null; 
                if (GroupSortPropertyName != null) { 
                    sortProperty = List[0].GetType().GetProperty(GroupSortPropertyName); 
                } 
                for (int i = 0; i < indexes; i++) { 
                    object v = OnGetGroupObject(i, groupProperty); 
                    // Without a sort property, a group's sort object is its group value.
                    object v2 = v; 
                    if (sortProperty != null) { 
                        v2 = OnGetGroupSortObject(i, sortProperty); 
                    } 
                    // Groups are keyed by the value's Equals/GetHashCode, so equal values from
                    // different items share one group. The sort object comes from the first item
                    // of each group. A Hashtable takes no null key, so DBNull keys the null group.
                    object key = (v != null) ? v : DBNull.Value; 
                    if (!groups.ContainsKey(key)) { 
                        MappedGroupInfo group = new MappedGroupInfo(List, v, v2, Convert.ToString(v), true); 
                        // New groups start expanded for ExpandAll and RememberedState and
                        // collapsed for CollapseAll; RememberedState is corrected after sorting.
                        switch (m_CollapseMode) { 
                            case GroupViewCollapseMode.ExpandAll: 
                            case GroupViewCollapseMode.RememberedState: 
                                group.Collapsed = false; 
                                break; 
                            case GroupViewCollapseMode.CollapseAll: 
                                group.Collapsed = true;  
                                break; 
                        } 
                        group.AddMapIndex(i); 
                        groups.Add(key, group); 
                    } else { 
                        ((MappedGroupInfo)groups[key]).AddMapIndex(i); 
                    } 
                } 
            } catch (Exception) { 
            } 

            // If an exception stopped the scan midway, the groups built so far are still
            // published.
            m_GroupInfos.Clear(); 
			
            foreach (MappedGroupInfo g in groups.Values) { 
                // Each group's mapping is updated once all its item indices have been added.
                g.UpdateMapping(); 
                m_GroupInfos.Add(g); 
            } 
            // Hashtable enumeration order is unspecified, so the display order comes from this
            // Sort alone.
            m_GroupInfos.Sort(); 
			
            if (m_CollapseMode == GroupViewCollapseMode.RememberedState) { 
                // Remembered states are matched to the new groups by identifier.
                CoreRestoreCollapseState(); 
            } 
        } 

        /// <summary>
        /// A handler result wins; only null falls back to reflection. The property is looked up
        /// again on each item's own type by PInfo's name, so items of different types can supply
        /// it.
        /// </summary>
        virtual protected object OnGetGroupObject(int Index, PropertyInfo PInfo) { 
            object v = null; 
            if (m_GetGrpObjEventHandler != null) { 
                v = m_GetGrpObjEventHandler(this, Index); 
            } 
            if (v == null) { 
                PropertyInfo itemProperty = List[Index].GetType().GetProperty(PInfo.Name); 
                if (itemProperty != null) { 
                    v = itemProperty.GetValue(List[Index], null); 
                } 
            } 
            return v; 
        } 
 
        /// <summary>
        /// Same lookup as OnGetGroupObject, driven by the sort handler.
        /// </summary>
        virtual protected object OnGetGroupSortObject(int Index, PropertyInfo PInfo) { 
            object v = null; 
            if (m_GetGrpObjSortEventHandler != null) { 
                v = m_GetGrpObjSortEventHandler(this, Index); 
            }  
            if (v == null) { 
                PropertyInfo itemProperty = List[Index].GetType().GetProperty(PInfo.Name); 
                if (itemProperty != null) { 
                    v = itemProperty.GetValue(List[Index], null); 
                } 
            } 
            return v; 
        } 

		#region Drawing
        /// <summary>
        /// Offset is the group's top-left with the view offset applied.
        /// </summary>
        virtual protected void OnDrawDataCells(PaintEventArgs e, Point Offset, GroupInfo Group) {
            if (!m_LayoutValid) { 
                return; 
            } 
 
            Rectangle clipRect = e.ClipRectangle; 
            // Removing the header height as well puts the clip in the header-less grid space that
            // GetPositions uses, while GetDataCellRect adds the header back.
            clipRect.Offset(-Offset.X, -Offset.Y - Group.HeaderHeight); 
             
            int focusIndex = FocusIndex; 
            bool hasFocus = HighlightFocusCell; 
            int aIndex = -1; 
            int[] positions = GetPositions(clipRect, Group); 
            for (int i = 0; i < positions.Length; i++) { 
                aIndex = Group.PositionToIndex(positions[i]); 
                if (aIndex >= 0) { 
                    Rectangle rect = GetDataCellRect(positions[i], Group); 
                    // Empty rectangles have width 0 and are skipped.
                    if (rect.Width != 0) { 
                        rect.Offset(Offset); 
                        DrawState drawState = 0; 
                        if (Marks != null && Marks.Contains(aIndex)) { 
                            drawState = DrawState.Marked; 
                        } 
                        // Focus wins over selection: with HighlightFocusCell on, the focused cell
                        // is drawn Focused plus any Marked flag, without a selected state.
                        // Selected cells are drawn Selected while the control has focus and
                        // PassiveSelected otherwise.
                        if (hasFocus && aIndex == focusIndex) { 
                            DataCell.Draw(e, aIndex, DrawState.Focused | drawState, rect); 
                        } else if (Selection != null && Selection.Contains(aIndex)) { 
                            drawState = drawState | 
                                (Focused ? DrawState.Selected : DrawState.PassiveSelected); 
                            DataCell.Draw(e, aIndex, drawState, rect); 
                        } else { 
                            DataCell.Draw(e, aIndex, drawState, rect); 
                        } 
                    } 
                } 
            } 
        }
		#endregion

		#region Hittest
        /// <summary>
        /// APoint is relative to the group's left edge and data-area top, and points in the gaps
        /// between cells miss. Example: pitch 110, cell width 100, area margin 5: x 210 gives 205,
        /// remainder 95, column 1, inside point 95; x 217 gives 212, remainder 102, a gap, so no
        /// hit.
        /// </summary>
        private HitTestInfo HitTestDataCell(Point APoint, GroupInfo Group) { 
            HitTestInfo info = new HitTestInfo(); 
            int x = APoint.X - m_DataCellAreaMargins.Left; 
            int y = APoint.Y - m_DataCellAreaMargins.Top; 
            if (x < 0 || y < 0) { 
                return info; 
            } 
            if ((x % m_DCellFinalOverAllSize.Width) > m_DCellFinalSize.Width) { 
                return info; 
            } 
            if ((y % m_DCellFinalOverAllSize.Height) > m_DCellFinalSize.Height) { 
                return info; 
            } 
             
            int posX = x / m_DCellFinalOverAllSize.Width; 
            int posY = y / m_DCellFinalOverAllSize.Height; 
            // Points right of the last column or past the group's last cell miss.
            if (posX >= Group.CellsX) { 
                return info; 
            } 
             
            int position = posY*Group.CellsX + posX; 
            if (position > Group.CellCount - 1) { 
                return info; 
            } 
             
            // The hit point is returned relative to the cell's top-left.
            Point p = new Point(
			    x - posX*m_DCellFinalOverAllSize.Width, 
                y - posY*m_DCellFinalOverAllSize.Height); 
             
            return new HitTestInfo(Group.PositionToIndex(position), position, DataCell, p, true); 
        } 
 
 
        /// <summary>
        /// Vertical gaps miss. Left of the grid gives DropCellLeft at the row's first column, and a
        /// point in the gap right of a cell gives DropCellRight for that cell; only a point on a
        /// cell gives DropCellHit, which the template then refines.
        /// </summary>
        private DragDropTestInfo DragDropTestDataCell(Point APoint, GroupInfo Group) { 
            DragDropFeedback feedback = DragDropFeedback.DropCellHit;
            DragDropTestInfo Info = new DragDropTestInfo(); 
            // Offsets for cells 
            int x = APoint.X - m_DataCellAreaMargins.Left; 
            int y = APoint.Y - m_DataCellAreaMargins.Top; 
            if (y < 0 || (y % m_DCellFinalOverAllSize.Height) > m_DCellFinalSize.Height) { 
                return Info; 
            } 
 
            int posX = 0; 
            int posY = y / m_DCellFinalOverAllSize.Height; 
            if (x < 0){ 
                feedback = DragDropFeedback.DropCellLeft;  
            } else if (x > m_DCellFinalOverAllSize.Width*Group.CellsX-m_DCellFinalDistance.Width) { 
                feedback = DragDropFeedback.DropCellRight;  
            } else { 
                posX = x / m_DCellFinalOverAllSize.Width; 
                if ((x % m_DCellFinalOverAllSize.Width) > m_DCellFinalSize.Width) { 
                    feedback = DragDropFeedback.DropCellRight; 
                } 
            } 
             
            int position = posY*Group.CellsX + posX; 
            // DropCellLeft may name the position just past the last cell; other feedback needs an
            // existing cell.
            if (feedback == DragDropFeedback.DropCellLeft) { 
                if (position > Group.CellCount) { 
                    return Info; 
                } 
            } else if (position >= Group.CellCount){ 
                return Info; 
            } 
             
            DragDropTestInfo newInfo = new DragDropTestInfo(Group.PositionToIndex(position), DataCell, feedback);  
            // Left and right feedback is final and skips the template test.
            if ((feedback & DragDropFeedback.DropCellHit) == 0) { 
                return newInfo; 
            } 
             
            // The point is made relative to the hit cell before the template tests it.
            APoint.Offset(
                -posX*m_DCellFinalOverAllSize.Width - m_DataCellAreaMargins.Left, 
                -posY*m_DCellFinalOverAllSize.Height - m_DataCellAreaMargins.Top); 
             
            return DataCell.DragDropTest(APoint, newInfo); 
        }
		#endregion
		#endregion
		#region CellCountMetrics 
        /// <summary>
        /// The rectangle is relative to the group's top-left and includes the header height; it is
        /// empty for positions outside the group or zero columns. Example: CellsX 3, position 4,
        /// pitch 110x60, cell 100x50, margins 5, header 20 give (115,85,100,50).
        /// </summary>
        virtual protected Rectangle GetDataCellRect(int Position, GroupInfo Group) { 
            if (Position < 0 || Position >= Group.CellCount) { 
                return Rectangle.Empty; 
            } 
            if (Group.CellsX == 0) { 
                return Rectangle.Empty; 
            } 

			// Calc coordinates
			// ((index % cellPerWidth) * nCellWidth, (index / CellsPerWidth) * nCellHeight)
            int x = Position%Group.CellsX; 
            int y = Position/Group.CellsX; 
            Rectangle rect = new Rectangle(
                x*m_DCellFinalOverAllSize.Width + m_DataCellAreaMargins.Left, 
                y*m_DCellFinalOverAllSize.Height + m_DataCellAreaMargins.Top + Group.HeaderHeight, 
                m_DCellFinalSize.Width, 
                m_DCellFinalSize.Height); 
            return rect; 
        } 


		protected int[] GetPositions(Rectangle EnclosingRect, GroupInfo Group) {
			int Left, Right, Top, Bottom;
			if (!GetPositionValues(EnclosingRect, Group, out Left, out Right, out Top, out Bottom)) {
				return new int[] {};
			}
			
			int cCount = Group.CellCount;
			ArrayList positions = new ArrayList();
			// Positions are collected row by row, leaving out cells past CellCount in a partly
			// filled last row. Example: CellsX 3, CellCount 7, rows 1 to 2, columns 0 to 2 give 3,
			// 4, 5, 6.
			for (int i = Top; i <= Bottom; i++) {
				for (int j = Left; j <= Right; j++) {
					int aIndex = i*Group.CellsX + j;
					if (aIndex < cCount) {
						positions.Add(aIndex);
					}
				}
			}
			return (int[])positions.ToArray(typeof(int));
		}

		/// <summary>
		/// Turns a rectangle in header-less grid space into inclusive column and row ranges,
		/// returning false when it overlaps no cell. Edges before the grid clamp to the first
		/// column or row, edges beyond it to the last.
		/// </summary>
		protected bool GetPositionValues(Rectangle EnclosingRect, 
            GroupInfo Group, 
            out int Left, out int Right, out int Top, out int Bottom) {  
			Left = -1;
			Right = -1; 
			Top = -1; 
			Bottom = -1; 
 
			// The grid area's height comes from Bounds.Height minus the area margins.
			Rectangle viewRect = new Rectangle(
				m_DataCellAreaMargins.Left, 
				m_DataCellAreaMargins.Top, 
				Group.CellsX*m_DCellFinalOverAllSize.Width - m_DCellFinalDistance.Width, 
				Math.Max(0, Group.Bounds.Height - 
					m_DataCellAreaMargins.Top - m_DataCellAreaMargins.Bottom)); 
 
			if (EnclosingRect.Left < viewRect.Left) { 
				Left = 0; 
			} else if (EnclosingRect.Left > viewRect.Right) { 
				Left = -1; 
			} else { 
				// Adding one gap makes a left edge inside the gap before a column start at that
				// column. Example: margin 5, gap 10, pitch 110: left 110 gives 115/110 = 1, left
				// 104 gives 0.
				Left = (EnclosingRect.Left - viewRect.Left + m_DCellFinalDistance.Width)/ 
					m_DCellFinalOverAllSize.Width; 
			} 
 
			if (EnclosingRect.Right < viewRect.Left) { 
				Right = -1; 
			} else if (EnclosingRect.Right > viewRect.Right) { 
				Right = Group.CellsX-1; 
			} else { 
				Right = Math.Min((EnclosingRect.Right - viewRect.Left)/m_DCellFinalOverAllSize.Width,  Group.CellsX-1);  
			} 
 
			if (EnclosingRect.Top < viewRect.Top) { 
				Top = 0; 
			} else if (EnclosingRect.Top > viewRect.Bottom) { 
				Top = -1; 
			} else { 
				Top = (EnclosingRect.Top - viewRect.Top + m_DCellFinalDistance.Height)/m_DCellFinalOverAllSize.Height; 
			} 
 
			if (EnclosingRect.Bottom < viewRect.Top) { 
				Bottom = -1; 
			} else if (EnclosingRect.Bottom > viewRect.Bottom) { 
				// A collapsed group has CellsY 0, so a clamped bottom becomes -1 and the result is
				// false.
				Bottom = Group.CellsY-1; 
			} else { 
				Bottom = (EnclosingRect.Bottom - viewRect.Top)/m_DCellFinalOverAllSize.Height; 
			} 
			 
			if (Left < 0 || Right < 0 || Top < 0 || Bottom < 0 || Left > Right || Top > Bottom) { 
				return false; 
			} 
			return true;
		} 


		/// <summary>
		/// Clamps the point inside the stacked groups, using the last group's horizontal extent,
		/// then scans from startIndex. A point in the GroupDistance gap above a group maps to the
		/// group before it; -1 when no group matches.
		/// </summary>
		protected int GetNearestGroupIndex(Point APoint, int startIndex) { 			
			Rectangle lastRect = m_GroupInfos[m_GroupInfos.Count - 1].Bounds; 
			if (APoint.X <= lastRect.Left) { 
				APoint.X = lastRect.Left + 1; 
			} else if (APoint.X >= lastRect.Right) { 
				APoint.X = lastRect.Right - 1; 
			} 
 
			int viewTop = ViewMargins.Top; 
			if (APoint.Y <= viewTop) { 
				APoint.Y = viewTop + 1; 
			} else if (APoint.Y >= lastRect.Bottom) { 
				APoint.Y = lastRect.Bottom - 1; 
			} 
			 
			for (int i = Math.Max(0, startIndex); i < m_GroupInfos.Count; i++) { 
				GroupInfo group = m_GroupInfos[i]; 
				Rectangle gRect = group.Bounds; 
				if (gRect.Contains(APoint)) { 
					return i; 
				} else if (APoint.Y < group.Bounds.Top) { 
					return i-1; 
				} 
			} 
			return -1; 
		} 
		/// <summary>
		/// Tries the cached group first, so repeated lookups within one group skip the scan;
		/// otherwise scans from the start and caches the hit. The group list must not be empty.
		/// </summary>
		private int FindGroupIndex(int Index) { 
			if (m_GroupInfos[m_LastFindGroup].ContainsIndex(Index)) { 
				return m_LastFindGroup; 
			} 
			 
			for (int i = 0; i < m_GroupInfos.Count; i++) { 
				if (m_GroupInfos[i].ContainsIndex(Index)) { 
					m_LastFindGroup = i; 
					return i; 
				} 
			} 
			return -1; 
		} 
		#endregion

		#region State
		/// <summary>
		/// Splits the current groups' identifiers into the collapsed and expanded sets.
		/// </summary>
		private void CoreRememberCollapseState() { 
			m_CollapsedGroups.Clear(); 
			m_ExpandedGroups.Clear(); 
 
			foreach (GroupInfo inf in m_GroupInfos) { 
				if (inf.Collapsed) { 
					m_CollapsedGroups.Add(inf.GroupIdentifier); 
				} else { 
					m_ExpandedGroups.Add(inf.GroupIdentifier); 
				} 
			}	 
		} 
	
	 	private void CoreRestoreCollapseState() { 
			// The larger set decides the default, collapsed on a tie: groups start in that state
			// and only those listed in the other set are switched. Example: 3 collapsed and 1
			// expanded make every group collapsed except the one listed as expanded, and new
			// groups stay collapsed. With both sets empty, every group ends up collapsed.
			bool allCollapsed = m_CollapsedGroups.Count >= m_ExpandedGroups.Count; 
		 
			foreach (GroupInfo inf in m_GroupInfos) { 
				inf.Collapsed = allCollapsed; 
				if (!inf.Collapsed) { 
					foreach (object o in m_CollapsedGroups) { 
						IComparable comparable = o as IComparable; 
						// Matching uses the stored object's IComparable.CompareTo; identifiers
						// that are not IComparable never match and keep the default.
						if (comparable != null && comparable.CompareTo(inf.GroupIdentifier) == 0) { 
							inf.Collapsed = true; 
							break; 
						} 
					} 
				} 
				// Runs only when the default is collapsed; with an expanded default, a group just
				// switched to collapsed stays collapsed.
				if ((inf.Collapsed == allCollapsed) && inf.Collapsed) { 
					foreach (object o in m_ExpandedGroups) { 
						IComparable comparable = o as IComparable; 
						if (comparable != null && comparable.CompareTo(inf.GroupIdentifier) == 0) { 
							inf.Collapsed = false; 
							break; 
						} 
					} 
				} 
			} 
		} 
		#endregion
		#endregion
	}
}
