/*
 * Main application window that hosts one MediaView anchored to all four edges, with a localized
 * title and persisted window placement. The view is started in OnLoad and terminated in OnClosing
 * only when no handler cancelled the close, so a cancelled close leaves it running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.Misc.App;
using WELTETIX.Translation;

using WELTETIX.BaseControls;

namespace WELTETIX.RemoteTvApp
{
	/// <summary>
	/// MainForm EpgForm.
	/// </summary>
	public class MainForm : GalrozaApplicationForm
	{
		private System.ComponentModel.IContainer components;

		private MediaView mMediaView;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mMediaView = new WELTETIX.RemoteTvApp.MediaView();
			this.SuspendLayout();
			// 
			// mMediaView
			// 
			this.mMediaView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.mMediaView.BackColor = System.Drawing.Color.Transparent;
			this.mMediaView.EpgDataProvider = null;
			this.mMediaView.Location = new System.Drawing.Point(2, 30);
			this.mMediaView.Name = "mMediaView";
			this.mMediaView.Size = new System.Drawing.Size(696, 343);
			this.mMediaView.TabIndex = 2;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(700, 400);
			this.Controls.Add(this.mMediaView);
			this.MinimumSize = new System.Drawing.Size(700, 400);
			this.Name = "EpgForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region constructor / destructor

		public MainForm()
		{
			InitializeComponent();

			Text = Translator.Global.Localize("RemoteTv.Caption");
			WindowPersist = true;
		}

		#endregion

		#region Event Handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Init runs after the base load, once the form and its designer-created controls
			// exist.
			mMediaView.Init();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			if (!e.Cancel)
			{
				mMediaView.Terminate();
			}
		}
		#endregion
	}
}
