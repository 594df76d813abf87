/*
 * A header cell for grouped views that shows each group's DisplayName from a GroupInfoList. When
 * CanCollapse is on, it also shows a triangle marker that toggles the group. A click inside the
 * marker rectangle, or any double-click, reaches OnToggleExpand, which asks the owning
 * GalrozaGroupCellView to expand or collapse. Drawing places the marker at MarkerOffset, centred
 * vertically, and moves the text rectangle to its right. Marker images come from MarkerCollapsed
 * and MarkerExpanded when assigned, and otherwise from bitmaps drawn on demand in MarkerColor.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls;
using WELTETIX.Misc.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.GCellView {
	public class GHeaderCell : GCellBase, IGHeaderCell {
		/// <summary>
		/// Clones share this list reference rather than a copy.
		/// </summary>
		private GroupInfoList m_GroupInfoList;
		private bool m_CanCollapse;

		//ShowMarker 
		private bool m_ShowMarker = true;
		private System.Drawing.Color m_MarkerColor;
		private int m_MarkerOffset = 5;
		private System.Drawing.Image m_MarkerCollapsed;
		private System.Drawing.Image m_MarkerExpanded;
		/// <summary>
		/// Generated fallback markers, created lazily by GetMarker; they are not copied by the copy
		/// constructor, so each clone draws its own.
		/// </summary>
		private System.Drawing.Image m_InternalMarkerCollapsed;
		private System.Drawing.Image m_InternalMarkerExpanded;

		public GHeaderCell() {
			this.Size = new System.Drawing.Size(100, 20);
			this.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_MarkerColor = SystemColors.Control;
		}
		public GHeaderCell(GHeaderCell ACell)
			: base(ACell) {
			this.m_GroupInfoList = ACell.m_GroupInfoList;
			this.m_CanCollapse = ACell.m_CanCollapse;
			this.m_ShowMarker = ACell.m_ShowMarker;
			this.m_MarkerColor = ACell.m_MarkerColor;
			this.m_MarkerOffset = ACell.m_MarkerOffset;
			this.m_MarkerCollapsed = ACell.m_MarkerCollapsed;
			this.m_MarkerExpanded = ACell.m_MarkerExpanded;
		}
		public override object Clone() {
			return new GHeaderCell(this);
		}

		public System.Drawing.Color MarkerColor {
			get { return this.m_MarkerColor; }
			set {
				if (this.m_MarkerColor != value) {
					this.m_MarkerColor = value;
					this.OnVisualChanged();
				}
			}
		}
		public int MarkerOffset {
			get { return this.m_MarkerOffset; }
			set {
				if (this.m_MarkerOffset != value) {
					this.m_MarkerOffset = value;
					this.OnVisualChanged();
				}
			}
		}
		public Image MarkerCollapsed {
			get { return this.m_MarkerCollapsed; }
			set {
				this.m_MarkerCollapsed = value;
				this.OnVisualChanged();
			}
		}
		public Image MarkerExpanded {
			get { return this.m_MarkerExpanded; }
			set {
				this.m_MarkerExpanded = value;
				this.OnVisualChanged();
			}
		}
		public bool ShowExpandMarker {
			get { return this.m_ShowMarker; }
			set {
				if (this.m_ShowMarker != value) {
					this.m_ShowMarker = value;
					this.OnVisualChanged();
				}
			}
		}

		//Mouse Events
		public override void OnClick(IndexMouseEventArgs e) {
			base.OnClick(e);
			GroupInfo Info = this.m_GroupInfoList[e.Index];
			if (Info != null && this.CanCollapse) {
				// GetMarkerRect is not offset by the cell position, so this hit test treats the
				// mouse coordinates as relative to the cell.
				if (this.GetMarkerRect(Info.Collapsed).Contains(e.MouseEventArgs.X, e.MouseEventArgs.Y))
					this.OnToggleExpand(e.Index, (Control.ModifierKeys != Keys.None));
			}
		}
		/// <summary>
		/// Toggles from anywhere in the cell; OnToggleExpand still checks CanCollapse.
		/// </summary>
		public override void OnDoubleClick(IndexMouseEventArgs e) {
			base.OnDoubleClick(e);
			this.OnToggleExpand(e.Index, (Control.ModifierKeys != Keys.None));
		}

		//Behaviour
		public GroupInfoList GroupInfoList {
			get { return this.m_GroupInfoList; }
			set { this.m_GroupInfoList = value; }
		}
		public bool CanCollapse {
			get { return this.m_CanCollapse; }
			set { this.m_CanCollapse = value; }
		}
		/// <summary>
		/// The collapsed state is read for the clicked Index even when a modifier key makes PIndex
		/// -1. Example: group 3 is collapsed and Ctrl is held, so ExpandGroup(-1) is called. Views
		/// of any other type are left alone.
		/// </summary>
		protected virtual void OnToggleExpand(int Index, bool bAll) {
			if (this.CanCollapse) {
				GalrozaGroupCellView Grid = this.GCellView as GalrozaGroupCellView;
				if (Grid != null) {
					int PIndex = Index;
					if (bAll)
						PIndex = -1;
					if (Grid.IsGroupCollapsed(Index))
						Grid.ExpandGroup(PIndex);
					else
						Grid.CollapseGroup(PIndex);
				}
			}
		}


		//Drawing and Measure
		protected override string GetDisplayText(int Index) {
			GroupInfo GroupInfo = this.m_GroupInfoList[Index];
			if (GroupInfo != null)
				return GroupInfo.DisplayName;
			return null;
		}

		/// <summary>
		/// The text starts 5 pixels right of the marker. Example: Rect X 0 and width 100 with the
		/// marker at 5..13 give text X 18 and width 100 - 18 = 82.
		/// </summary>
		protected override void OnDrawForeground(PaintEventArgs E, int Index, DrawState DrawState, Rectangle Rect) {
			GroupInfo GroupInfo = this.m_GroupInfoList[Index];
			if (GroupInfo != null && this.CanCollapse && this.ShowExpandMarker) {
				Rectangle ExpandMarkerRect = this.OnDrawExpandMarker(E.Graphics, Rect, GroupInfo.Collapsed);
				Rect.Width = Rect.Right - (ExpandMarkerRect.Right + 5);
				Rect.X = ExpandMarkerRect.Right + 5;
			}
			base.OnDrawForeground(E, Index, DrawState, Rect);
		}

		//ExpandMarker 
		protected virtual Rectangle OnDrawExpandMarker(Graphics G, Rectangle Rect, bool bCollapsed) {
			System.Drawing.Image Img = this.GetMarker(bCollapsed);
			if (Img != null) {
				Rectangle MarkerRect = this.GetMarkerRect(bCollapsed);
				MarkerRect.Offset(Rect.X, Rect.Y);
				G.DrawImage(Img, MarkerRect);
				return MarkerRect;
			}
			return Rectangle.Empty;
		}
		/// <summary>
		/// Example: cell height 20 and image height 8 give Y = (20 - 8) / 2 = 6, with X at
		/// MarkerOffset (5 by default).
		/// </summary>
		protected virtual Rectangle GetMarkerRect(bool bCollapsed) {
			Rectangle Rect = Rectangle.Empty;
			System.Drawing.Image Img = this.GetMarker(bCollapsed);
			if (Img != null)
				Rect = new Rectangle(this.m_MarkerOffset, (Size.Height - Img.Height) / 2, Img.Width, Img.Height);
			return Rect;
		}
		/// <summary>
		/// A generated marker is 8 pixels square, or the cell height if that is smaller, and
		/// needing either kind regenerates both.
		/// </summary>
		private System.Drawing.Image GetMarker(bool bCollapsed) {
			System.Drawing.Image Img = null;
			if (bCollapsed) {
				if (this.m_MarkerCollapsed == null) {
					if (this.m_InternalMarkerCollapsed == null) {
						int Length = Math.Min(8, this.Size.Height);
						this.CreateMarkerImages(Length, Length, this.MarkerColor);
					}
					Img = this.m_InternalMarkerCollapsed;
				} else
					Img = this.m_MarkerCollapsed;
			} else {
				if (this.m_MarkerExpanded == null) {
					if (this.m_InternalMarkerExpanded == null) {
						int Length = Math.Min(8, this.Size.Height);
						this.CreateMarkerImages(Length, Length, this.MarkerColor);
					}
					Img = this.m_InternalMarkerExpanded;
				} else
					Img = this.m_MarkerExpanded;
			}
			return Img;
		}
		/// <summary>
		/// Disposes the old internal bitmaps first. Width and height are decremented so points land
		/// on the last pixel: for 8x8, the collapsed triangle is (0,0),(7,3),(0,7) and points
		/// right, and the expanded one is (0,0),(7,0),(3,7) and points down. Edges use darkened and
		/// lightened shades of BaseColor. An exception, such as a zero-size Bitmap when the cell
		/// height is 0, is swallowed and can leave the markers null, so no marker is drawn.
		/// </summary>
		protected virtual void CreateMarkerImages(int width, int height, Color BaseColor) {
			if (this.m_InternalMarkerCollapsed != null) {
				this.m_InternalMarkerCollapsed.Dispose();
				this.m_InternalMarkerCollapsed = null;
			}
			if (this.m_InternalMarkerExpanded != null) {
				this.m_InternalMarkerExpanded.Dispose();
				this.m_InternalMarkerExpanded = null;
			}

			try {
				this.m_InternalMarkerCollapsed = new System.Drawing.Bitmap(width, height);
				this.m_InternalMarkerExpanded = new System.Drawing.Bitmap(width, height);
				width--;
				height--;

				Graphics G = Graphics.FromImage(this.m_InternalMarkerCollapsed);
				G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				Pen PenShadow = new Pen(ControlPaint.Dark(BaseColor));
				Pen PenHighlight = new Pen(ControlPaint.Light(BaseColor));
				Brush BrushFill = new SolidBrush(BaseColor);
				System.Drawing.Point[] Points = {
													new Point(0,0),
													new Point(width,height/2),
													new Point(0,height)
												};
				System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath(Points, new byte[] { (byte)System.Drawing.Drawing2D.PathPointType.Start, (byte)System.Drawing.Drawing2D.PathPointType.Line, (byte)System.Drawing.Drawing2D.PathPointType.Line });
				G.FillPath(BrushFill, Path);
				G.DrawLine(PenShadow, Points[0], Points[1]);
				G.DrawLine(PenHighlight, Points[1], Points[2]);
				G.DrawLine(PenShadow, Points[2], Points[0]);
				Path.Dispose();
				G.Dispose();

				G = Graphics.FromImage(this.m_InternalMarkerExpanded);
				G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				Points = new Point[] {
										 new Point(0,0),
										 new Point(width,0),
										 new Point(width/2,height)
									 };
				Path = new System.Drawing.Drawing2D.GraphicsPath(Points, new byte[] { (byte)System.Drawing.Drawing2D.PathPointType.Start, (byte)System.Drawing.Drawing2D.PathPointType.Line, (byte)System.Drawing.Drawing2D.PathPointType.Line });
				G.FillPath(BrushFill, Path);
				G.DrawLine(PenShadow, Points[0], Points[1]);
				G.DrawLine(PenHighlight, Points[1], Points[2]);
				G.DrawLine(PenShadow, Points[2], Points[0]);
				Path.Dispose();
				G.Dispose();
				BrushFill.Dispose();
			} catch {
			}
		}
	}
}
