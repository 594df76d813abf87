using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Windows.Forms;
using WELTETIX.Misc.Drawing;


namespace WELTETIX.BaseControls.TableView
{
   /// <summary>
   /// Defines a basic Cell visual which can paint simple cells.
   /// It can set background style, margins, font, custom colors and text and image placement.
   /// It is straightforward enough so it may be used as a reference for developing you own visual.
   /// </summary>
   /// <remarks>
   /// This visual can be used in Cells (see <see cref="ICell"/>) or Columns (<see cref="IColumnVisual"/>).
   /// </remarks>
   public class VisualBase : IVisual, ICloneable
   {
      #region Constructors
      /// <summary>
      /// The format starts from GenericDefault and is adjusted to one left-aligned, vertically
      /// centred line that ends in an ellipsis when it does not fit.
      /// </summary>
      public VisualBase()
      {
         m_StringFormat.Alignment = StringAlignment.Near;
         m_StringFormat.LineAlignment =StringAlignment.Center;
         m_StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
         m_StringFormat.Trimming = StringTrimming.EllipsisCharacter;
      }


      /// <summary>
      /// Copy constructor used by Clone. Font and StringFormat are cloned so the copy can be
      /// changed without touching the source; colours are value types.
      /// </summary>
      public VisualBase(VisualBase Source)
      {
         m_Font = null;
         if (Source.m_Font != null)
            m_Font = (Font)Source.m_Font.Clone();

         m_StringFormat = null;
         if (Source.m_StringFormat != null)
            m_StringFormat = (StringFormat)Source.m_StringFormat.Clone();

         // Margins are cloned as well; the remaining settings are value types.
         m_Margins = Source.m_Margins == null ? null : (Margins)Source.m_Margins.Clone();
         m_InactiveSelectionBackColor = Source.m_InactiveSelectionBackColor;
         m_InactiveSelectionForeColor = Source.m_InactiveSelectionForeColor;
         m_ImageAlignment = Source.m_ImageAlignment;
         m_Style = Source.m_Style;
         m_ImageDrawMode = Source.m_ImageDrawMode;
         m_AlignTextToImage = Source.m_AlignTextToImage;
         m_TextAntialias = Source.m_TextAntialias;
         m_TextImageDistance = Source.m_TextImageDistance;
         m_BackColor = Source.m_BackColor;
         m_AlternateBackColor = Source.m_AlternateBackColor;
         m_ForeColor = Source.m_ForeColor;
         m_SelectionBackColor = Source.m_SelectionBackColor;
         m_SelectionForeColor = Source.m_SelectionForeColor;
         m_FocusBackColor = Source.m_FocusBackColor;
         m_FocusForeColor = Source.m_FocusForeColor;
      }
      #endregion

      #region Properties
      /// <summary>
      /// Get or sets the Font used to draw the text.
      /// </summary>
      public Font Font
      {
         get
         {
            return m_Font;
         }
         set
         {
            m_Font = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the background color for the cell when it is not focused or selected.
      /// </summary>
      public Color BackColor
      {
         get
         {
            return m_BackColor;
         }
         set
         {
            m_BackColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the background color for the cell when it is not focused or selected and its row number is even.
      /// </summary>
      public Color AlternateBackColor
      {
         get
         {
            return m_AlternateBackColor;
         }
         set
         {
            m_AlternateBackColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the text color for the cell when it is not focused or selected.
      /// </summary>
      public Color ForeColor
      {
         get
         {
            return m_ForeColor ;
         }
         set
         {
            m_ForeColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the background color for the cell when it belongs to a selected range.
      /// </summary>
      public Color SelectionBackColor
      {
         get
         {
            return m_SelectionBackColor;
         }
         set
         {
            m_SelectionBackColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the text color for the cell when it belongs to a selected range.
      /// </summary>
      public Color SelectionForeColor
      {
         get
         {
            return m_SelectionForeColor;
         }
         set
         {
            m_SelectionForeColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the background color for the cell when it belongs to a selected range but the control is not focused.
      /// </summary>
      public Color InactiveSelectionBackColor
      {
         get
         {
            return m_InactiveSelectionBackColor;
         }
         set
         {
            m_InactiveSelectionBackColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the text color for the cell when it belongs to a selected range but the control is not focused.
      /// </summary>
      public Color InactiveSelectionForeColor
      {
         get
         {
            return m_InactiveSelectionForeColor;
         }
         set
         {
            m_InactiveSelectionForeColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the background color for the cell when it is focused.
      /// </summary>
      public Color FocusBackColor
      {
         get
         {
            return m_FocusBackColor;
         }
         set
         {
            m_FocusBackColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the back color for the cell when it is focused.
      /// </summary>
      public Color FocusForeColor
      {
         get
         {
            return m_FocusForeColor;
         }
         set
         {
            m_FocusForeColor = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the text alignment. 
      /// </summary>
      public ContentAlignment TextAlignment
      {
         get
         {
            // The alignment is read back from the current StringFormat, so replacing
            // TextStringFormat also changes what this returns.
            return ObjectAlign.StringFormatToContentAlignment(m_StringFormat);
         }
         set
         {
            // Writes into the existing StringFormat object, so a format shared through
            // TextStringFormat is changed for everyone holding it.
            ObjectAlign.ContentAlignmentToStringFormat(value, m_StringFormat);
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the text antialias setting
      /// </summary>
      public TextRenderingHint TextAntialias
      {
         get
         {
            return m_TextAntialias;
         }
         set
         {
            m_TextAntialias = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or set the complete System.Drawing.StringFormat for the text.
      /// This property has priority over TextAlignment. So if you set the TextStringFormat
      /// the text alignment may be superseded by the GDI+ API.
      /// </summary>
      public StringFormat TextStringFormat
      {
         get
         {
            return m_StringFormat;
         }
         set
         {
            // The object is stored by reference, not copied; later changes made to it by the
            // caller take effect without raising Change.
            m_StringFormat = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the alignment of the image in the cell
      /// </summary>
      /// <remarks>
      /// For example if this property is set to ContentAlignment.MiddleCenter the image will be centered
      /// in the cell.
      /// </remarks>
      public ContentAlignment ImageAlignment
      {
         get
         {
            return m_ImageAlignment;
         }
         set
         {
            m_ImageAlignment = value;
            OnChange();
         }
      }

      /// <summary>
      /// The image drawing mode
      /// </summary>
      public ImageDrawMode ImageDrawMode
      {
         get
         {
            return m_ImageDrawMode;
         }
         set
         {
            m_ImageDrawMode = value;
            OnChange();
         }
      }

      /// <summary>
      /// Gets or sets the background style for the cell
      /// </summary>
      public CellVisualStyle Style
      {
         get{return m_Style;}
         set
         {
            m_Style  = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the margin defined between the limits of the cell and the space where the text
      /// and the image will be drawed.
      /// </summary>
      public Margins Margins
      {
         get{return m_Margins;}
         set
         {
            m_Margins = value;
            OnChange();
         }
      }

      /// <summary>
      /// Get or sets the distance that will be used between the text and the image when you have
      /// AlignTextToImage = true.
      /// </summary>
      public int TextImageDistance
      {
         get{return m_TextImageDistance;}
         set
         {
            m_TextImageDistance = value;
            OnChange();
         }
      }

      /// <summary>
      /// If this property is set to true the text will be aligned to the image.
      /// For example if the Image alignment is set to ImageAlignment = ContentAlignment.MiddleCenter
      /// and the text alignment to TextAlignment = StringAlignment.Near.
      /// The text will be placed at the left of the image.
      /// </summary>
      public bool AlignTextToImage
      {
         get{return m_AlignTextToImage;}
         set
         {
            m_AlignTextToImage = value;
            OnChange();
         }
      }

      public event EventHandler Change;
      #endregion

      #region Members
      private Font m_Font;
      private Color m_BackColor = SystemColors.Window;
      private Color m_AlternateBackColor = SystemColors.Window;
      private Color m_ForeColor = SystemColors.WindowText;
      private Color m_SelectionBackColor = SystemColors.Highlight;
      private Color m_SelectionForeColor = SystemColors.HighlightText;
      private Color m_InactiveSelectionBackColor = SystemColors.GrayText;
      private Color m_InactiveSelectionForeColor = SystemColors.WindowText;
      private Color m_FocusBackColor = SystemColors.Highlight;
      private Color m_FocusForeColor = SystemColors.HighlightText;
      private StringFormat m_StringFormat = new StringFormat(StringFormat.GenericDefault);
      private ContentAlignment m_ImageAlignment = ContentAlignment.MiddleCenter;
      private CellVisualStyle m_Style;
      private ImageDrawMode m_ImageDrawMode;
      /// <summary>
      /// Default margins, in the left, right, top, bottom order of Margins: 2 px at the sides and 1
      /// px at the top and bottom.
      /// </summary>
      private Margins m_Margins = new Margins(2, 2, 1, 1);
      private bool m_AlignTextToImage = true;
      private TextRenderingHint m_TextAntialias;
      private int m_TextImageDistance = 2;
      #endregion

      #region Drawing
      public virtual void DrawCell(ICell Cell, Position CellPosition, DrawCellStatus CellStatus, PaintEventArgs e,
            Rectangle ClientRectangle)
      {
         // Never used just a cast to test if this is a GalrozaTableView
         GalrozaTableView dataview = Cell.DataView as GalrozaTableView;
         // Nothing is painted when the cell's DataView is not a GalrozaTableView.
         if (dataview == null) return;

         DrawBackground(Cell, CellPosition, e, ClientRectangle, CellStatus);

         Rectangle innerRectangle = ClientRectangle;
         // The content area is kept at least 1 px wide and high. For example, a 3 px wide cell
         // with 2+2 margins gives width 1, not -1.
         innerRectangle.Width = Math.Max(innerRectangle.Width - Margins.Left - Margins.Right, 1);
         innerRectangle.Height = Math.Max(innerRectangle.Height - Margins.Top - Margins.Bottom, 1);
         // The offset comes after the resize, so the inner rectangle stays inside the cell
         // starting at the top-left margin.
         innerRectangle.Offset(Margins.Left, Margins.Top);

         DrawImageAndText(Cell, CellPosition, e, innerRectangle, CellStatus);
      }

      /// <summary>
      /// Calculates the required size of contents inside the cell based on defined
      /// margins, cell image, cell text and text and image alignment inside the cell.
      /// </summary>
      /// <param name="Graphics">Passed from the DataGrid control that is calling it.</param>
      /// <param name="Cell">A reference to a ICell object used for a specific Column.</param>
      /// <param name="CellPos">The position of the cell in the DataGrid or ColumnHeader.</param>
      /// <returns>Structure that represents a preferred rectangle size.</returns>
      public virtual SizeF GetRequiredSize(Graphics Graphics, ICell Cell, Position CellPos)
      {
         SizeF textSize = new SizeF(0, 0);
         string text = Cell.GetDisplayText(CellPos);
         Font font = GetCellFont();
         if (text != null && text.Length > 0)
         {
            // Use StringFormatFlags.NoWrap to avoid wrapping and consider one line
            textSize = Graphics.MeasureString(text, font, 1024, TextStringFormat);
         }
         Image image = Cell.GetDisplayImage(CellPos);
         if (image != null)
         {
            // Image and text sizes add up only when they sit on the same side; otherwise the
            // larger of the two wins. For example, a 16 px image with distance 2 and 40 px of
            // left-aligned text needs 58 px.
            if (image != null && AlignTextToImage && ImageDrawMode == ImageDrawMode.Normal)
            {
               int widthDistance = image.Width + TextImageDistance;
               int heightDistance = image.Height + TextImageDistance;

               if (ObjectAlign.IsLeft(ImageAlignment) && ObjectAlign.IsLeft(TextStringFormat))
                  textSize.Width += widthDistance;
               else if (ObjectAlign.IsRight(ImageAlignment) && ObjectAlign.IsRight(TextStringFormat))
                  textSize.Width += widthDistance;
               else if (image.Width > textSize.Width)
                  textSize.Width = image.Width;

               if (ObjectAlign.IsTop(ImageAlignment) && ObjectAlign.IsTop(TextStringFormat))
                  textSize.Height += heightDistance;
               else if (ObjectAlign.IsBottom(ImageAlignment) && ObjectAlign.IsBottom(TextStringFormat))
                  textSize.Height += heightDistance;
               else if (image.Height > textSize.Height)
                  textSize.Height = image.Height;
            }
            else
            {
               if (image.Height > textSize.Height)
                  textSize.Height = image.Height;

               if (image.Width > textSize.Width)
                  textSize.Width = image.Width;
            }
         }

         // The extra 1 px of width adds some slack over the measured text so it is not clipped or
         // ellipsised.
         textSize.Width += Margins.Left + Margins.Right + 1;
         textSize.Height += Margins.Top + Margins.Bottom;
         return textSize;
      }

      public virtual Rectangle GetEditRect(ICell Cell, Position CellPos, Rectangle ClientRectangle)
      {
         Rectangle returnRectangle = ClientRectangle;

         // Uses the same inner-rectangle calculation as DrawCell, so the editor covers the area
         // where the text is painted.
         returnRectangle.Width = Math.Max(returnRectangle.Width - Margins.Left - Margins.Right, 1);
         returnRectangle.Height = Math.Max(returnRectangle.Height - Margins.Top - Margins.Bottom, 1);
         returnRectangle.Offset(Margins.Left, Margins.Top);

         if (returnRectangle.Width > 0 && returnRectangle.Height > 0)
         {
            Image image = Cell.GetDisplayImage(CellPos);
            if (image != null && AlignTextToImage && ImageDrawMode == ImageDrawMode.Normal)
            {
               int widthDistance = image.Width + TextImageDistance;
               int heightDistance = image.Height + TextImageDistance;
               // The image reserve is removed only on the side where image and text share an
               // alignment, the same as in PaintImageAndText. For example, a 16 px left image with
               // distance 2 moves the editor 18 px right.
               if (ObjectAlign.IsLeft(ImageAlignment) && ObjectAlign.IsLeft(m_StringFormat))
               {
                  returnRectangle.X += widthDistance;
                  returnRectangle.Width -= widthDistance;
               }
               if (ObjectAlign.IsRight(ImageAlignment) && ObjectAlign.IsRight(m_StringFormat))
               {
                  returnRectangle.Width -= widthDistance;
               }
               if (ObjectAlign.IsTop(ImageAlignment) && ObjectAlign.IsTop(m_StringFormat))
               {
                  returnRectangle.Y += heightDistance;
                  returnRectangle.Height -= heightDistance;
               }
               if (ObjectAlign.IsBottom(ImageAlignment) && ObjectAlign.IsBottom(m_StringFormat))
               {
                  returnRectangle.Height -= heightDistance;
               }
            }
         }
         return returnRectangle;
      }

      protected virtual void DrawBackground(ICell Cell, Position CellPosition, PaintEventArgs E, Rectangle ClientRectangle, DrawCellStatus CellStatus)
      {
         Color backColor = BackColor;

         // The Inactive flag is cleared first so the remaining status can be compared exactly with
         // Focus or Selected.
         if ( (CellStatus & DrawCellStatus.Inactive) == DrawCellStatus.Inactive )
         {
            CellStatus &= ~DrawCellStatus.Inactive;
            if (CellStatus == DrawCellStatus.Focus || CellStatus == DrawCellStatus.Selected)
               backColor = InactiveSelectionBackColor;
            else
            {
               // Alternate background color
               if (CellPosition.Row % 2 == 1)
                  backColor = AlternateBackColor;
            }
         }
         else
         {
            if (CellStatus == DrawCellStatus.Focus)
               backColor = FocusBackColor;
            else if (CellStatus == DrawCellStatus.Selected)
               backColor = SelectionBackColor;
            else
            {
               // Alternate background color
               if (CellPosition.Row % 2 == 1)
                  backColor = AlternateBackColor;
            }
         }

         using (SolidBrush backBrush = new SolidBrush(backColor))
         {
            E.Graphics.FillRectangle(backBrush, ClientRectangle);
         }
      }

      /// <summary>
      /// Draws the image and text in the specified rectangle using the info specified in the settings params (Text, Image, Font, Colors, etc).
      /// </summary>
      protected virtual void DrawImageAndText(ICell Cell, Position CellPosition, PaintEventArgs E, Rectangle ClientRectangle,
         DrawCellStatus CellStatus)
      {
         Color color = ForeColor;
         // Inactive takes priority, so every inactive cell's text uses InactiveSelectionForeColor,
         // selected or not.
         if ((CellStatus & DrawCellStatus.Inactive) == DrawCellStatus.Inactive)
         {
            color = InactiveSelectionForeColor;
         }
         else if (CellStatus == DrawCellStatus.Focus)
         {
            color = FocusForeColor;
         }
         else if (CellStatus == DrawCellStatus.Selected)
         {
            color = SelectionForeColor;
         }

         // Now we need the Font to draw
         Font font = GetCellFont();
         // The mode is passed as set in ImageDrawMode.
         PaintImageAndText(E.Graphics, ClientRectangle, Cell.GetDisplayImage(CellPosition),
            ImageAlignment, ImageDrawMode, Cell.GetDisplayText(CellPosition), TextStringFormat, color, font,
            AlignTextToImage);
      }

      protected virtual void PaintImageAndText(Graphics g, Rectangle DisplayRectangle, Image Image,
         ContentAlignment ImageAlignment, ImageDrawMode ImageMode, string Text, StringFormat AStringFormat, Color TextColor, Font TextFont,
         bool AlignTextToImage)
      {
         RectangleF innerRectangle = (RectangleF)DisplayRectangle;

         // If we have an image draw it
         if (Image != null)
         {
            if (ImageMode == ImageDrawMode.Stretch)
            {
               g.DrawImage(Image, innerRectangle);
            }
            else
            {
               // Normal mode draws the image at its own size, placed by alignment inside the
               // rectangle, and can overflow a small cell.
               Point drawPoint = ObjectAlign.Align(ImageAlignment, Image.Size, DisplayRectangle);
               g.DrawImage(Image, new Rectangle(drawPoint, Image.Size));
            }
         }

         // Now the text
         if (Text != null && Text.Length > 0)
         {
            // If we have an image we need to remove space for it
            bool haveSpaceForText = true;
            if (innerRectangle.Width <= 0 || innerRectangle.Height <= 0)
               haveSpaceForText = false;

            if (haveSpaceForText)
            {
               RectangleF textRectangle = innerRectangle;
               if (Image != null)
               {
                  // Space for the image is subtracted on each side where image and text alignment
                  // match; the text rectangle can end up with zero or negative size.
                  if (AlignTextToImage && ImageMode == ImageDrawMode.Normal)
                  {
                     int widthDistance = Image.Width + TextImageDistance;
                     int heightDistance = Image.Height + TextImageDistance;
                     if (ObjectAlign.IsLeft(ImageAlignment) && ObjectAlign.IsLeft(AStringFormat))
                     {
                        textRectangle.X += widthDistance;
                        textRectangle.Width -= widthDistance;
                     }
                     if (ObjectAlign.IsRight(ImageAlignment) && ObjectAlign.IsRight(AStringFormat))
                     {
                        textRectangle.Width -= widthDistance;
                     }
                     if (ObjectAlign.IsTop(ImageAlignment) && ObjectAlign.IsTop(AStringFormat))
                     {
                        textRectangle.Y += heightDistance;
                        textRectangle.Height -= heightDistance;
                     }
                     if (ObjectAlign.IsBottom(ImageAlignment) && ObjectAlign.IsBottom(AStringFormat))
                     {
                        textRectangle.Height -= heightDistance;
                     }
                  }
               }
               using (SolidBrush foreBrush = new SolidBrush(TextColor))
               {
                  // The hint is set on the shared Graphics and is not restored, so later drawing
                  // on the same Graphics uses it too.
                  g.TextRenderingHint = m_TextAntialias;
                  g.DrawString(Text, TextFont, foreBrush, textRectangle, AStringFormat);
               }
            }
         }
      }
      #endregion

      #region Utilities
      public virtual Font GetCellFont()
      {
         if (Font == null)
            return Control.DefaultFont;
         else
            return Font;
      }
      #endregion

      protected virtual void OnChange()
      {
         if (Change != null)
            Change(this, EventArgs.Empty);
      }

      public object Clone()
      {
         return new VisualBase(this);
      }
   }
}
