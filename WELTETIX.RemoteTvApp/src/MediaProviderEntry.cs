/*
 * Basic IMediaProviderEntry that holds its services, provider, display name and image, and
 * installs a view through the external services when selected. Selecting shows a Label and
 * deselecting installs null; the other hooks do nothing and MediaPlayer is null, all virtual for
 * derived entries.
 */
using System.Windows.Forms;

using WELTETIX.MediaPlay;
using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
	public class MediaProviderEntry : IMediaProviderEntry
	{
		private readonly IExternalServices mServices;
		private readonly IMediaProvider mProvider;
		private string mDisplayName;
		private System.Drawing.Image mImage;
		private Control mCurrentView;

		public MediaProviderEntry(IExternalServices services, IMediaProvider provider, string displayName, System.Drawing.Image image)
		{
			mProvider = provider;
			mServices = services;
			mDisplayName = displayName;
			mImage = image;
		}

		#region IMediaProviderEntry Members

		public IExternalServices ExternalServices
		{
			get { return mServices; }
		}

		public IMediaProvider MediaProvider
		{
			get { return mProvider; }
		}

		public string DisplayName
		{
			get { return mDisplayName; }
			set { mDisplayName = value; }
		}

		public System.Drawing.Image Image
		{
			get { return mImage; }
			set { mImage = value; }
		}

		public virtual Control CurrentView
		{
			get { return mCurrentView; }
			set
			{
				// Only a changed view is forwarded, so InstallMediaProviderView also receives null
				// when the view is cleared.
				if (mCurrentView != value)
				{
					mCurrentView = value;
					ExternalServices.InstallMediaProviderView(mCurrentView);
				}
			}
		}

		public virtual IMediaPlayer MediaPlayer
		{
			get { return null; }
		}

		public virtual void HandleDoubleClick()
		{
		}

		public virtual void WillSelect()
		{
		}

		public virtual void WasSelected()
		{
			Label lable = new Label();
			// The leading newline moves the text one line down inside the label.
			lable.Text = "\nDemnächst auf dieser Baustelle";
			CurrentView = lable;
		}

		public virtual void WillDeselect()
		{
			CurrentView = null;
		}

		public virtual void WasDeselected()
		{
		}
		#endregion
	}
}
