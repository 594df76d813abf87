/*
 * A fixed-size dialog that shows one programme. The constructor fills the labels from the channel
 * and the entry once, after InitializeComponent has created them, and nothing updates them later.
 * The OK button carries DialogResult.OK, which closes the form when it is shown with ShowDialog.
 */
namespace WELTETIX.RemoteTvApp
{
  using WELTETIX.BaseControls;
  using WELTETIX.EpgControls;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// EPG Entry Details Form
  /// Displays a programme: its channel, time, title, descriptions and recording state.
  /// </summary>
  public class EpgEntryDetailsForm : GalrozaApplicationForm
  {
    #region Private attributes

    private System.ComponentModel.IContainer components = null;
    private Label mLabelChannel;
    private Label mLabelTime;
    private Label mLabelRecording;
    private Label mLabelTitle;
    private Label mLabelDescription;
    private Label label3;
    private Label label2;
    private Label label1;
    private GalrozaButton galrozaButton1;

    #endregion

    #region Contruction & Destruction

    /// <summary>
    /// The provider may be null; channel and entry are shown as they are.
    /// </summary>
    public EpgEntryDetailsForm(IEpgDataProvider provider, IEpgChannel channel, IEpgChannelEntry entry) : base()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // A null channel leaves the designer's text "Unknown"; entry must not be null, since it is
      // read without a check.
      if (channel != null)
        mLabelChannel.Text = channel.Name;

      // Date and times use the current culture's short patterns; for example, a start of 20:15 and
      // a stop of 21:45 give the short date followed by "20:15-21:45" in a 24-hour culture.
      mLabelTime.Text = String.Format("{0} {1}-{2}", entry.StartTime.ToString("d"), entry.StartTime.ToString("t"), entry.StopTime.ToString("t"));
      mLabelRecording.Text = entry.RecordingState.ToString();
      mLabelTitle.Text = entry.Title;

      // The short description heads the extended one, whose '*' marks a line break.
      string extended = entry.ExtendedDescription != null ? entry.ExtendedDescription.Replace("*", "\n") : null;
      // Example: short "News" and extended "Part 1*Part 2" give "News", a blank line, "Part 1" and
      // "Part 2". A null short description leaves leading line breaks, which Trim removes.
      mLabelDescription.Text = String.Format("{0}\n\n{1}", entry.ShortDescription, extended).Trim();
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
      this.mLabelChannel = new Label();
      this.mLabelTime = new Label();
      this.mLabelRecording = new Label();
      this.mLabelTitle = new Label();
      this.mLabelDescription = new Label();
      this.label3 = new Label();
      this.label2 = new Label();
      this.label1 = new Label();
      this.galrozaButton1 = new GalrozaButton();
      this.SuspendLayout();
      // 
      // mLabelChannel
      // 
      this.mLabelChannel.AutoSize = true;
      this.mLabelChannel.BackColor = Color.Transparent;
      this.mLabelChannel.Location = new Point(131, 40);
      this.mLabelChannel.Name = "mLabelChannel";
      this.mLabelChannel.Size = new Size(53, 13);
      this.mLabelChannel.TabIndex = 11;
      this.mLabelChannel.Text = "Unknown";
      this.mLabelChannel.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // mLabelTime
      // 
      this.mLabelTime.AutoSize = true;
      this.mLabelTime.BackColor = Color.Transparent;
      this.mLabelTime.Location = new Point(131, 60);
      this.mLabelTime.Name = "mLabelTime";
      this.mLabelTime.Size = new Size(53, 13);
      this.mLabelTime.TabIndex = 12;
      this.mLabelTime.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // mLabelRecording
      // 
      this.mLabelRecording.AutoSize = true;
      this.mLabelRecording.BackColor = Color.Transparent;
      this.mLabelRecording.Location = new Point(131, 80);
      this.mLabelRecording.Name = "mLabelRecording";
      this.mLabelRecording.Size = new Size(53, 13);
      this.mLabelRecording.TabIndex = 13;
      this.mLabelRecording.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // mLabelTitle
      // 
      this.mLabelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.mLabelTitle.AutoEllipsis = true;
      this.mLabelTitle.BackColor = Color.Transparent;
      this.mLabelTitle.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.mLabelTitle.Location = new Point(11, 105);
      this.mLabelTitle.Name = "mLabelTitle";
      this.mLabelTitle.Size = new Size(378, 16);
      this.mLabelTitle.TabIndex = 14;
      // 
      // mLabelDescription
      // 
      this.mLabelDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.mLabelDescription.AutoEllipsis = true;
      this.mLabelDescription.BackColor = Color.Transparent;
      this.mLabelDescription.Location = new Point(11, 125);
      this.mLabelDescription.Name = "mLabelDescription";
      this.mLabelDescription.Size = new Size(378, 85);
      this.mLabelDescription.TabIndex = 15;
      // 
      // label3
      // 
      this.label3.BackColor = Color.Transparent;
      this.label3.Location = new Point(11, 80);
      this.label3.Name = "label3";
      this.label3.Size = new Size(100, 13);
      this.label3.TabIndex = 10;
      this.label3.Text = "Recording :";
      this.label3.TextAlign = ContentAlignment.MiddleRight;
      // 
      // label2
      // 
      this.label2.BackColor = Color.Transparent;
      this.label2.Location = new Point(11, 60);
      this.label2.Name = "label2";
      this.label2.Size = new Size(100, 13);
      this.label2.TabIndex = 9;
      this.label2.Text = "Time :";
      this.label2.TextAlign = ContentAlignment.MiddleRight;
      // 
      // label1
      // 
      this.label1.BackColor = Color.Transparent;
      this.label1.Location = new Point(11, 40);
      this.label1.Name = "label1";
      this.label1.Size = new Size(100, 13);
      this.label1.TabIndex = 8;
      this.label1.Text = "Channel :";
      this.label1.TextAlign = ContentAlignment.MiddleRight;
      // 
      // galrozaButton1
      // 
      this.galrozaButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.galrozaButton1.BackColor = Color.Transparent;
      this.galrozaButton1.DialogResult = DialogResult.OK;
      this.galrozaButton1.FlatStyle = FlatStyle.Flat;
      this.galrozaButton1.Location = new Point(289, 218);
      this.galrozaButton1.Name = "galrozaButton1";
      this.galrozaButton1.Size = new Size(100, 30);
      this.galrozaButton1.TabIndex = 7;
      this.galrozaButton1.Text = "OK";
      this.galrozaButton1.UseVisualStyleBackColor = false;
      // 
      // EpgEntryDetailsForm
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CanResize = false;
      this.ClientSize = new Size(400, 260);
      this.ControlBox = false;
      this.Controls.Add(this.mLabelChannel);
      this.Controls.Add(this.mLabelTime);
      this.Controls.Add(this.mLabelRecording);
      this.Controls.Add(this.mLabelTitle);
      this.Controls.Add(this.mLabelDescription);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.galrozaButton1);
      this.Name = "EpgEntryDetailsForm";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Programme";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
