/*
 * A small popup that shows one programme guide entry: its start and stop time, its title, and a
 * wrapped description drawn below a separator. The constructor must call InitializeComponent
 * first, because it reads the label width and separator position that call sets. It then measures
 * the title and the description to grow the window from its designer size. OnPaint draws the
 * description into the rectangle the constructor worked out, using the same font and format it was
 * measured with. A mouse release on the window or on any child, a key press, or a loss of
 * activation closes it.
 */
using WELTETIX.BaseControls;
using WELTETIX.EpgControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

namespace WELTETIX.RemoteTvApp {
  //**************************************************
  //
  // Epg info window
  //
  //**************************************************

  public class EpgInfoWindow: GalrozaRoundedWindow
  {
    private System.ComponentModel.IContainer components = null;
    private WELTETIX.BaseControls.GalrozaPanel mSeparator;
    private System.Windows.Forms.Label mLabelTime;
    private System.Windows.Forms.Label mLabelTitle;

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// The designer layout puts the time label on the left and the title at x 109, with the
    /// separator at y 28. The title and separator are anchored left and right, so they stretch when
    /// the constructor widens the window. The 300 by 50 client size is the base the constructor
    /// grows from.
    /// </summary>
    private void InitializeComponent()
    {
      this.mSeparator = new WELTETIX.BaseControls.GalrozaPanel();
      this.mLabelTime = new System.Windows.Forms.Label();
      this.mLabelTitle = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // mSeparator
      // 
      this.mSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.mSeparator.BackColor = System.Drawing.Color.Transparent;
      this.mSeparator.Location = new System.Drawing.Point(5, 28);
      this.mSeparator.Name = "mSeparator";
      this.mSeparator.Selectable = false;
      this.mSeparator.Size = new System.Drawing.Size(290, 2);
      this.mSeparator.TabIndex = 8;
      this.mSeparator.ThemeItemID = "HSeparator";
      // 
      // mLabelTime
      // 
      this.mLabelTime.BackColor = System.Drawing.Color.Transparent;
      this.mLabelTime.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.mLabelTime.Location = new System.Drawing.Point(13, 10);
      this.mLabelTime.Margin = new System.Windows.Forms.Padding(0);
      this.mLabelTime.Name = "mLabelTime";
      this.mLabelTime.Size = new System.Drawing.Size(85, 14);
      this.mLabelTime.TabIndex = 6;
      this.mLabelTime.Text = "10:30-11:30";
      // 
      // mLabelTitle
      // 
      this.mLabelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.mLabelTitle.AutoEllipsis = true;
      this.mLabelTitle.BackColor = System.Drawing.Color.Transparent;
      this.mLabelTitle.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.mLabelTitle.Location = new System.Drawing.Point(109, 10);
      this.mLabelTitle.Margin = new System.Windows.Forms.Padding(0);
      this.mLabelTitle.Name = "mLabelTitle";
      this.mLabelTitle.Size = new System.Drawing.Size(179, 14);
      this.mLabelTitle.TabIndex = 5;
      this.mLabelTitle.Text = "label1";
      // 
      // EpgInfoWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(300, 50);
      this.Controls.Add(this.mSeparator);
      this.Controls.Add(this.mLabelTime);
      this.Controls.Add(this.mLabelTitle);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.MinimumSize = new System.Drawing.Size(300, 50);
      this.Name = "EpgInfoWindow";
      this.Text = "EpgInfoWindow";
      this.ResumeLayout(false);
    }      

    private IEpgChannelEntry mIEpgChannelEntry;
    private string mDesc;
    /// <summary>
    /// This is computed once in the constructor and only read by OnPaint. It stays empty when there
    /// is no description.
    /// </summary>
    private RectangleF mDescRect;
    private Font mDescFont;
    private StringFormat mDescFormat;
    /// <summary>
    /// This is the pixel inset on each side of the description. The wrap width subtracts it twice.
    /// </summary>
    private int mDescMargin;

    //==========================================================
    public EpgInfoWindow(IEpgChannelEntry entry)
    {
      InitializeComponent();

      this.ThemeItemID = null;

      this.CanClientAreaMove = false;
      this.CanResize = false;
      // Child controls receive their own mouse events, so the window's OnMouseUp override does not
      // fire for clicks on them. Forwarding these events lets a click anywhere close the popup.
      this.mLabelTime.MouseUp += OnMouseUp;
      this.mLabelTitle.MouseUp += OnMouseUp;
      this.mSeparator.MouseUp += OnMouseUp;

      this.mIEpgChannelEntry = entry;

      mDescFont = new Font( "Verdana", 8 );
      mDescFormat = new StringFormat( StringFormat.GenericTypographic );
      mDescMargin = 10;
      
      int labelTitleWidth = this.mLabelTitle.Width;
      string title = this.mIEpgChannelEntry.Title;
      this.mDesc = this.mIEpgChannelEntry.ExtendedDescription;
      // An empty extended description falls back to the short one. If the short one is null too,
      // no description area is added.
      if( this.mDesc == null || this.mDesc.Length == 0 )
      {
        this.mDesc = this.mIEpgChannelEntry.ShortDescription;
      }

      int calculatedWidth = this.Width;
      int calculatedHeight = this.Height;

      using( Graphics graphics = CreateGraphics() )
      {
        graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        graphics.PageUnit = GraphicsUnit.Pixel;

        if( title != null && title.Length > 0 )
        {
          // The title gets its measured width plus 10 pixels of slack, and never less than the
          // designer width. For example, if the title measures 250 px, the label needs 260, so the
          // window grows by 260 − 179 = 81 pixels.
          labelTitleWidth = Math.Max( labelTitleWidth, (int)graphics.MeasureString( title, mLabelTitle.Font ).Width + 10 );
          if( labelTitleWidth != mLabelTitle.Width )
          {
            calculatedWidth = calculatedWidth + labelTitleWidth - mLabelTitle.Width;
          }
        }

        if( mDesc != null )
        {
          // A line break goes before each '*' that is not the first character. "A*B*C" becomes
          // "A\n*B\n*C". After an insert, pos++ leaves pos on the star, so the search from pos + 1
          // moves past it. Without that step, the same star would be found again forever.
          int pos = mDesc.IndexOf( "*" );
          while( pos > -1 )
          {
            if( pos > 0 )
            {
              mDesc = mDesc.Insert( pos++, "\n" );
            }
            pos = mDesc.IndexOf( "*", pos + 1 );
          }
          
          // Descriptions longer than 100 characters widen the window to at least 500 px, so they
          // wrap into fewer lines.
          if( mDesc.Length > 100 )
          {
            calculatedWidth = Math.Max( calculatedWidth, 500 );
          }
          
          // The wrap width is the window width minus both margins, so 500 gives 480. Measuring
          // with the same typographic format as OnPaint keeps the line breaks identical.
          SizeF descSize = graphics.MeasureString( mDesc, mDescFont, calculatedWidth - 2 * mDescMargin, mDescFormat );
          // The text starts 10 px below the separator's bottom edge, which is at 30, so it starts
          // at 40.
          mDescRect = new RectangleF( mDescMargin, mSeparator.Bottom + 10, descSize.Width, descSize.Height + 1 );
          calculatedHeight += (int)mDescRect.Height;
        }
      }
      
      this.Size = new Size( calculatedWidth, calculatedHeight );
      this.mLabelTitle.Text = title;
      this.mLabelTime.Text = String.Format( "{0}-{1}", entry.StartTime.ToString( "t" ), entry.StopTime.ToString( "t" ) );
    }

    //==========================================================
    protected override void OnPaint( PaintEventArgs e )
    {
      Graphics graphics = e.Graphics;
      // A one-pixel pen covers width + 1 pixels, so shrinking by one keeps the right and bottom
      // border lines inside the client area.
      Rectangle rectangle = new Rectangle( 0, 0, this.ClientSize.Width-1, this.ClientSize.Height-1 );
      
      graphics.FillRectangle( Brushes.WhiteSmoke, this.ClientRectangle );
      graphics.DrawRectangle( Pens.Gray, rectangle );

      if( mDesc != null )
      {
        e.Graphics.DrawString( mDesc, mDescFont, Brushes.Black, mDescRect, mDescFormat );
      }
    }

    //==========================================================
    void OnMouseUp( object sender, MouseEventArgs e )
    {
      Close();
    }
    
    //**********************************************
    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      Close();
    }

    //**********************************************
    protected override void OnDeactivate( EventArgs e )
    {
      base.OnDeactivate( e );
      Close();
    }

    //**********************************************
    protected override void OnKeyDown( KeyEventArgs e )
    {
      // The base method is not called, so KeyDown subscribers are not raised before the popup
      // closes.
      Close();
    }
  }
}
