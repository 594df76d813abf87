/*
 * Paints column header cells with a background that depends on Style, darkened slightly when the
 * column is sorted or the mouse is pressed on it, plus an optional sort marker beside the text.
 * The marker comes from SortMarkerAsc and SortMarkerDesc when both are set; otherwise a pair of
 * triangle bitmaps built by CreateSortMarkerImages is used. DrawImageAndText stores the width it
 * reserved for the marker in m_SortMarkerWidth, and GetRequiredSize adds that width, so the
 * measured size reflects the most recent paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WELTETIX.Misc.Drawing;


namespace WELTETIX.BaseControls.TableView
{
   public class VisualHeader : VisualBase
   {
      #region Constructor
      public VisualHeader() : this(false)
      {
      }

      public VisualHeader(bool ShowSorting) 
      {
         // Both the sort marker and the darker pressed background appear only when this is true.
         m_ShowSorting = ShowSorting;
      }
      #endregion

      #region Properties
      private Color m_SortMarkerColor = Color.LightSlateGray;
      private ContentAlignment m_SortMarkerAlignment = ContentAlignment.MiddleRight;

      public Color SortMarkerColor
      {
         get{return m_SortMarkerColor;}
         set{m_SortMarkerColor = value;OnChange();}
      }

      public ContentAlignment SortMarkerAlignment
      {
         get{return m_SortMarkerAlignment;}
         set{m_SortMarkerAlignment = value;OnChange();}
      }

      public Image SortMarkerAsc
      {
         get{return m_SortMarkerAsc;}
         set{m_SortMarkerAsc = value;OnChange();}
      }

      public Image SortMarkerDesc
      {
         get{return m_SortMarkerDesc;}
         set{m_SortMarkerDesc = value;OnChange();}
      }
      #endregion

      #region Members
      bool m_ShowSorting;
      Image m_SortMarkerAsc;
      Image m_SortMarkerDesc;
      Image m_InternalSortMarkerAsc;
      Image m_InternalSortMarkerDesc;
      /// <summary>
      /// Marker width plus 4 px of padding from the most recent DrawImageAndText; zero before the
      /// first paint and whenever no marker was drawn.
      /// </summary>
      int m_SortMarkerWidth;
      #endregion

      #region Drawing
      /// <summary>
      /// Calculates the size of a header cell.
      /// </summary>
      public override SizeF GetRequiredSize(Graphics Graphics, ICell Cell, Position CellPos)
      {
         // Note: we are using our own implementation of GetRequiredSize
         //    just to consider the sort marker.
         SizeF requiredSize = base.GetRequiredSize(Graphics, Cell, CellPos);
         // Example: if an 8 px marker was drawn last time, the width grows by 12.
         requiredSize.Width += m_SortMarkerWidth;
         return requiredSize;
      }

      protected override void DrawBackground(ICell Cell, Position CellPosition, PaintEventArgs E, Rectangle ClientRectangle,
         DrawCellStatus CellStatus)
      {
         Color backColor = BackColor;
         Color alternateBackColor = AlternateBackColor;

         // Either sort flag darkens both colours with factor 0.96; a pressed header is darkened
         // again with 0.95 below, so a sorted and pressed header gets both in turn.
         if ((CellStatus & DrawCellStatus.SortingAsc) != 0 || (CellStatus & DrawCellStatus.SortingDesc) != 0)
         {
            backColor = HSL.ChangeBrightness(backColor, 0.96);
            alternateBackColor = HSL.ChangeBrightness(alternateBackColor, 0.96);
         }

         if (m_ShowSorting)
            if (Cell.DataView.MouseDownPosition == CellPosition)
            {
               backColor = HSL.ChangeBrightness(backColor, 0.95);
               alternateBackColor = HSL.ChangeBrightness(alternateBackColor, 0.95);
            }

         if (Style == CellVisualStyle.Round)
         {
            // Round style uses a vertical (90 degree) gradient from backColor to
            // alternateBackColor whose bell-shaped blend is centred at mid-height (focus 0.5).
            LinearGradientBrush backBrush = new LinearGradientBrush(ClientRectangle,
               backColor,
               alternateBackColor,
               90.0f,
               false);
            backBrush.SetSigmaBellShape(0.5f, 0.3f);
            E.Graphics.FillRectangle(backBrush, ClientRectangle);
            backBrush.Dispose();
         }
         else if (Style == CellVisualStyle.Gradient)
         {
            LinearGradientBrush backBrush = new LinearGradientBrush(ClientRectangle,  
               backColor,
               alternateBackColor,
               90.0f,
               false);
            E.Graphics.FillRectangle(backBrush, ClientRectangle);
            backBrush.Dispose();
         }
         else if (Style == CellVisualStyle.vs3dLight)
         {
            // A flat fill with a light raised edge.
            using (SolidBrush backBrush = new SolidBrush(backColor))
            {
               E.Graphics.FillRectangle(backBrush, ClientRectangle);
            }
            // vs3dLight draws a raised inner 3D border over the flat fill; every other style gets
            // only the flat fill below.
            ControlPaint.DrawBorder3D(E.Graphics, ClientRectangle, Border3DStyle.RaisedInner);
         }
         else
         {
            using (SolidBrush backBrush = new SolidBrush(backColor))
            {
               E.Graphics.FillRectangle(backBrush, ClientRectangle);
            }
         }
      }

      protected override void DrawImageAndText(ICell Cell, Position CellPosition, PaintEventArgs E, Rectangle ClientRectangle,
         DrawCellStatus CellStatus)
      {
         // Header text always uses ForeColor, whatever the focus or selection state.
         Color color = ForeColor;

         // Now we need the Font to draw
         Font font = GetCellFont();

         Image currSortImage = null;
         if (m_ShowSorting)
         {
            // Custom markers are used only when both are set; if either is missing, the built-in
            // pair is used for both directions.
            if (m_SortMarkerAsc == null || m_SortMarkerDesc == null)
            {
               // The built-in bitmaps are created once and reused, so their size comes from the
               // cell height at the first paint that needed them.
               if (m_InternalSortMarkerAsc == null || m_InternalSortMarkerDesc == null)
               {
                  // Markers are 8 px square, or as tall as the rectangle when it is shorter: a 6
                  // px high rectangle gives 6x6 images.
                  int iconHeight = Math.Min(8, ClientRectangle.Height);
                  CreateSortMarkerImages(iconHeight, iconHeight, SortMarkerColor);
               }
               // Ascending is checked first, so it wins if both sort flags are set.
               if ( (CellStatus & DrawCellStatus.SortingAsc) != 0 )
                  currSortImage = m_InternalSortMarkerAsc;
               else if ( (CellStatus & DrawCellStatus.SortingDesc) != 0 )
                  currSortImage = m_InternalSortMarkerDesc;
            }
            else
            {
               if ( (CellStatus & DrawCellStatus.SortingAsc) != 0 )
                  currSortImage = m_SortMarkerAsc;
               else if ( (CellStatus & DrawCellStatus.SortingDesc) != 0 )
                  currSortImage = m_SortMarkerDesc;
            }
            
            if (currSortImage != null)
            {
               // ClientRectangle is a copy of the struct, so these changes affect only this paint.
               // Example with an 8 px marker in a 100 px rectangle: 2 px of padding, then 8 + 2
               // for the marker, leaves 88 px for the text, and left alignment moves X by 12.
               ClientRectangle.Width -= 2;
               // If alignment LEFT move to right a little...
               if (ObjectAlign.IsLeft(SortMarkerAlignment))
                  ClientRectangle.X += 2;
               
               Point drawPoint = ObjectAlign.Align(SortMarkerAlignment, currSortImage.Size, ClientRectangle);
               E.Graphics.DrawImage(currSortImage, new Rectangle(drawPoint, currSortImage.Size));

               ClientRectangle.Width -= currSortImage.Size.Width + 2; 
               // If alignment LEFT move to right a little...
               if (ObjectAlign.IsLeft(SortMarkerAlignment))
                  ClientRectangle.X += currSortImage.Size.Width + 2; 
               
               // Matches the space taken above: 8 px marker + 4 = 12.
               m_SortMarkerWidth = currSortImage.Size.Width + 4;
            }
            else
               m_SortMarkerWidth = 0;
         }

         // Passes false for AlignTextToImage, so here the text is never shifted next to the cell
         // image, whatever that property says.
         PaintImageAndText(E.Graphics, ClientRectangle, Cell.GetDisplayImage(CellPosition),
            ImageAlignment, ImageDrawMode, Cell.GetDisplayText(CellPosition), 
            TextStringFormat, color, font, false);
      }

      /// <summary>
      /// Replaces both built-in markers: any previous bitmaps are disposed, then an upward triangle
      /// (ascending) and a downward triangle (descending) are drawn, with lighter and darker edges
      /// for a bevelled look.
      /// </summary>
      protected virtual void CreateSortMarkerImages(int width, int height, Color BaseColor)
      {
         if (m_InternalSortMarkerAsc != null)
         {
            m_InternalSortMarkerAsc.Dispose();
            m_InternalSortMarkerAsc = null;
         }

         if (m_InternalSortMarkerDesc != null)
         {
            m_InternalSortMarkerDesc.Dispose();
            m_InternalSortMarkerDesc = null;
         }

         try
         {
            m_InternalSortMarkerAsc = new Bitmap(width, height);
            m_InternalSortMarkerDesc = new Bitmap(width, height);

            // Decremented so the corners fall on the last pixel row and column: an 8x8 bitmap uses
            // coordinates 0 to 7, with the apex at x = 3.
            width--;
            height--;
            
            Graphics g;
            GraphicsPath path;
            
            // Edges use BaseColor darkened to 0.8 and brightened to 1.2.
            Pen borderDark = new Pen(HSL.ChangeBrightness(BaseColor, 0.8));
            Pen borderLigth = new Pen(HSL.ChangeBrightness(BaseColor, 1.2));
            Brush mid = new SolidBrush(BaseColor);

            g = Graphics.FromImage(m_InternalSortMarkerAsc);
            g.SmoothingMode = SmoothingMode.HighQuality;
            Point[] points = new Point[]
               {
                  new Point(width, height),
                  new Point(0, height),
                  new Point(width / 2, 0),
               };
            // The path has a start point and two line segments; FillPath closes it into a
            // triangle.
            path = new GraphicsPath(points, new byte[]
               {
                  (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line
               } );
            g.FillPath(mid, path);
            // On the ascending triangle the base and right edge are light and the left edge is
            // dark.
            g.DrawLine(borderLigth, points[0], points[1]);
            g.DrawLine(borderDark, points[1], points[2]);
            g.DrawLine(borderLigth, points[2], points[0]);
            path.Dispose();
            g.Dispose();

            g = Graphics.FromImage(m_InternalSortMarkerDesc);
            g.SmoothingMode = SmoothingMode.HighQuality;
            points = new Point[]
               {
                  new Point(0, 0),
                  new Point(width, 0),
                  new Point(width / 2, height),
               };
            path = new GraphicsPath(points, new byte[]
                  { 
                     (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line
                  } );
            g.FillPath(mid, path);
            // On the descending triangle the top and left edges are dark and the right edge is
            // light.
            g.DrawLine(borderDark, points[0], points[1]);
            g.DrawLine(borderLigth, points[1], points[2]);
            g.DrawLine(borderDark, points[2], points[0]);
            path.Dispose();
            g.Dispose();

            mid.Dispose();
         }
         catch
         {
         }
      }
      #endregion
   }
}
