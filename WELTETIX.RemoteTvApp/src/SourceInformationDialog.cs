/*
 * Shows frame size, video bitrate and aspect ratio for a source in a fixed-size dialog closed by
 * an OK button that returns DialogResult.OK. The constructor first builds the controls through
 * InitializeComponent, then looks up each key in the given SourceInformation and overwrites that
 * value label's "Unknown" placeholder, so null info or a missing key leaves "Unknown" showing.
 */
namespace WELTETIX.RemoteTvApp
{
  using WELTETIX.BaseControls;
  using WELTETIX.MediaPlay;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Source Information Dialog
  /// Displays information about the currently played content.
  /// </summary>
  public class SourceInformationDialog : GalrozaApplicationForm
  {
    #region Private attributes

    private System.ComponentModel.IContainer components = null;
    private Label mLabelAspectRatio;
    private Label mLabelVideoBitrate;
    private Label mLabelSize;
    private Label label3;
    private Label label2;
    private Label label1;
    private GalrozaButton galrozaButton1;

    #endregion

    #region Contruction & Destruction

    public SourceInformationDialog(SourceInformation info):base()
    {      
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      if (info == null)
        return;

      object value;
      Size size;
      AspectRatio ar;

      if (info.TryGetValue("Size", out value))
      {
        // Each cast assumes the type stored under its key (Size, int, AspectRatio); any other type
        // throws InvalidCastException from the constructor.
        size = (Size)value;
        // For example, a 720 by 576 size displays as "720 x 576".
        mLabelSize.Text = String.Format("{0} x {1}", size.Width, size.Height);       
      }

      if (info.TryGetValue("VideoBitrate", out value))
      {
        // The bitrate is shown as a bare integer with no unit.
        mLabelVideoBitrate.Text = ((int)value).ToString();
      }

      if (info.TryGetValue("PreferredAspectRatio", out value))
      {
        ar = (AspectRatio)value;
        mLabelAspectRatio.Text = ar.ToString();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.mLabelAspectRatio = new Label();
      this.mLabelVideoBitrate = new Label();
      this.mLabelSize = new Label();
      this.label3 = new Label();
      this.label2 = new Label();
      this.label1 = new Label();
      this.galrozaButton1 = new GalrozaButton();
      this.SuspendLayout();
      // 
      // mLabelAspectRatio
      // 
      this.mLabelAspectRatio.AutoSize = true;
      this.mLabelAspectRatio.BackColor = Color.Transparent;
      this.mLabelAspectRatio.Location = new Point(131, 80);
      this.mLabelAspectRatio.Name = "mLabelAspectRatio";
      this.mLabelAspectRatio.Size = new Size(53, 13);
      this.mLabelAspectRatio.TabIndex = 13;
      this.mLabelAspectRatio.Text = "Unknown";
      this.mLabelAspectRatio.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // mLabelVideoBitrate
      // 
      this.mLabelVideoBitrate.AutoSize = true;
      this.mLabelVideoBitrate.BackColor = Color.Transparent;
      this.mLabelVideoBitrate.Location = new Point(131, 60);
      this.mLabelVideoBitrate.Name = "mLabelVideoBitrate";
      this.mLabelVideoBitrate.Size = new Size(53, 13);
      this.mLabelVideoBitrate.TabIndex = 12;
      this.mLabelVideoBitrate.Text = "Unknown";
      this.mLabelVideoBitrate.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // mLabelSize
      // 
      this.mLabelSize.AutoSize = true;
      this.mLabelSize.BackColor = Color.Transparent;
      this.mLabelSize.Location = new Point(131, 40);
      this.mLabelSize.Name = "mLabelSize";
      this.mLabelSize.Size = new Size(53, 13);
      this.mLabelSize.TabIndex = 11;
      this.mLabelSize.Text = "Unknown";
      this.mLabelSize.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // label3
      // 
      this.label3.BackColor = Color.Transparent;
      this.label3.Location = new Point(11, 80);
      this.label3.Name = "label3";
      this.label3.Size = new Size(100, 13);
      this.label3.TabIndex = 10;
      this.label3.Text = "AspectRatio :";
      this.label3.TextAlign = ContentAlignment.MiddleRight;
      // 
      // label2
      // 
      this.label2.BackColor = Color.Transparent;
      this.label2.Location = new Point(11, 60);
      this.label2.Name = "label2";
      this.label2.Size = new Size(100, 13);
      this.label2.TabIndex = 9;
      this.label2.Text = "Video Bitrate :";
      this.label2.TextAlign = ContentAlignment.MiddleRight;
      // 
      // label1
      // 
      this.label1.BackColor = Color.Transparent;
      this.label1.Location = new Point(11, 40);
      this.label1.Name = "label1";
      this.label1.Size = new Size(100, 13);
      this.label1.TabIndex = 8;
      this.label1.Text = "Size :";
      this.label1.TextAlign = ContentAlignment.MiddleRight;
      // 
      // galrozaButton1
      // 
      this.galrozaButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.galrozaButton1.BackColor = Color.Transparent;
      this.galrozaButton1.DialogResult = DialogResult.OK;
      this.galrozaButton1.FlatStyle = FlatStyle.Flat;
      this.galrozaButton1.Location = new Point(237, 127);
      this.galrozaButton1.Name = "galrozaButton1";
      this.galrozaButton1.Size = new Size(100, 30);
      this.galrozaButton1.TabIndex = 7;
      this.galrozaButton1.Text = "OK";
      this.galrozaButton1.UseVisualStyleBackColor = false;
      // 
      // SourceInformationDialog
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CanResize = false;
      this.ClientSize = new Size(349, 169);
      this.ControlBox = false;
      this.Controls.Add(this.mLabelAspectRatio);
      this.Controls.Add(this.mLabelVideoBitrate);
      this.Controls.Add(this.mLabelSize);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.galrozaButton1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SourceInformationDialog";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Source Information";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
