/*
 * Window that shows the video of one IMediaPlayer and keeps its title in step with the player's
 * source text. Assigning MediaPlayer disposes the previous player and view, then asks the new
 * player for a video view, which the VideoView setter places in the form and binds back to the
 * player. The form owns the player, and closing disposes it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WELTETIX.Misc.App;

using WELTETIX.MediaPlay;
using WELTETIX.BaseControls;

namespace WELTETIX.RemoteTvApp
{
	public class TvForm : GalrozaApplicationForm
	{
		private IMediaPlayer mMediaPlayer;
		private IVideoView mVideoView;

		private System.ComponentModel.IContainer components;

		public TvForm()
		{
			this.Name = "TvForm";
			this.WindowPersist = true;

			InitializeComponent();
		}

		#region properties and events

		public IMediaPlayer MediaPlayer
		{
			get { return mMediaPlayer; }
			set
			{
				if (mMediaPlayer == value)
					return;

				if (mMediaPlayer != null)
				{
					mMediaPlayer.SourceChanged -= OnSourceChanged;
					mMediaPlayer.VideoView = null;
					mMediaPlayer.Dispose();
					// Cleared before VideoView = null so that setter does not touch the disposed
					// player.
					mMediaPlayer = null;

					VideoView = null;

					Text = null;
				}

				mMediaPlayer = value;

				if (mMediaPlayer != null)
				{
					mMediaPlayer.SourceChanged += OnSourceChanged;

					Text = mMediaPlayer.SourceDisplayText;

					VideoView = mMediaPlayer.CreateVideoView();
				}
			}
		}

		public IVideoView VideoView
		{
			get { return mVideoView; }
			set
			{
				if (mVideoView == value)
					return;

				if (mVideoView != null)
				{
					if (mMediaPlayer != null)
					{
						mMediaPlayer.VideoView = null;
					}
					Controls.Remove(mVideoView as Control);
				}

				mVideoView = value;

				if (mVideoView != null)
				{
					Control ctl = mVideoView as Control;
					ctl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					// Fills the current display area and stays stretched through the anchors.
					ctl.Bounds = DisplayRectangle;
					Controls.Add(ctl);
					
					if (mMediaPlayer != null)
					{
						mMediaPlayer.VideoView = mVideoView;
					}
				}
			}
		}

		#endregion

		public void AttachMediaPlayer(IMediaPlayer player, IVideoView videoView)
		{
			// Releases and disposes any current player first; player must not be null, and the
			// given view is added to the form without being assigned to the player.
			this.MediaPlayer = null;

			mMediaPlayer = player;
			mMediaPlayer.SourceChanged += OnSourceChanged;
			this.Text = mMediaPlayer.SourceDisplayText;

			mVideoView = videoView;
			if (mVideoView != null)
			{
				Control ctl = mVideoView as Control;
				ctl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ctl.Bounds = DisplayRectangle;
				Controls.Add(ctl);
			}
		}
	
		private void OnSourceChanged(object sender, object source)
		{
			// Uses the sender, so the title comes from the player that raised the event.
			Text = (sender as IMediaPlayer).SourceDisplayText;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (mMediaPlayer != null)
			{
				// Disposed before the base closing handlers run.
				mMediaPlayer.Dispose();
				mMediaPlayer = null;
			}
			base.OnClosing(e);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.SuspendLayout();
			// 
			// TvForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(300, 300);
			this.Name = "TvForm";
			this.Text = "TvForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
