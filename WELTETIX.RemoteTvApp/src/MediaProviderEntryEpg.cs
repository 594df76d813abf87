/*
 * Shows a provider's program guide as this entry's view and turns clicks in it into playback or a
 * details dialog. The guide control is built on first selection and gets the data provider held
 * here. Its cell events go to the handlers below, which call the external services or open a
 * dialog.
 */
namespace WELTETIX.RemoteTvApp
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using WELTETIX.Misc.App;
	using WELTETIX.Misc.Drawing;
	using WELTETIX.MediaPlay;
	using WELTETIX.EpgControls;
	using WELTETIX.RemoteTv;
	using WELTETIX.Misc.DirectShow;

	public class MediaProviderEntryEpg : MediaProviderEntry
	{
		private EpgControl mEpgControl = null;
		private IEpgDataProvider mEpgDataProvider = null;

		public MediaProviderEntryEpg(IExternalServices services, IMediaProvider provider, string displayName, Image image)
			: base(services, provider, displayName, image)
		{
			// The as-cast yields null when the provider doesn't implement IEpgMediaProvider, and
			// the control then gets a null data provider until the setter assigns one.
			this.mEpgDataProvider = provider as IEpgMediaProvider;
		}

		public virtual IEpgDataProvider EpgDataProvider
		{
			get { return this.mEpgDataProvider; }
			// An already built control is kept in step here; before the first selection only the
			// field changes, and WasSelected hands the value over.
			set
			{
				this.mEpgDataProvider = value;
				if (this.mEpgControl != null)
				{
					this.mEpgControl.EpgDataProvider = this.mEpgDataProvider;
				}
			}
		}

		public override void WasSelected()
		{
			// The control and its three handlers are set up only once, so repeated selections
			// don't add duplicate subscriptions; every selection still shows it and recenters the
			// grid on the current time.
			if (this.mEpgControl == null)
			{
				this.mEpgControl = new EpgControl();
				this.mEpgControl.EpgDataProvider = this.EpgDataProvider;
				this.mEpgControl.EpgChannelCellClicked += new EpgChannelCellClickedHandler(OnEpgChannelCellClicked);
				this.mEpgControl.EpgChannelCellDoubleClicked += new EpgChannelCellClickedHandler(OnEpgChannelCellDoubleClicked);
				this.mEpgControl.EpgEntryCellDoubleClicked += new EpgEntryCellClickedHandler(OnEpgEntryCellDoubleClicked);
			}
			this.CurrentView = this.mEpgControl;
            this.mEpgControl.MakeTimeVisibleInCenter(DateTime.Now, false);
		}

		public override void HandleDoubleClick()
		{
		}

		protected virtual void OnEpgChannelCellClicked(object sender, EpgChannelCellClickedEventArgs e)
		{
			// A single click plays the channel in the small view and a double click plays it in a
			// window, both combined with KeepCurrent.
			ExternalServices.PlaySource(e.EpgChannel, MediaProvider.RemoteDevice.PlayerType, VideoViewMode.KeepCurrent | VideoViewMode.Small);
		}

		protected virtual void OnEpgChannelCellDoubleClicked(object sender, EpgChannelCellClickedEventArgs e)
		{
			ExternalServices.PlaySource(e.EpgChannel, MediaProvider.RemoteDevice.PlayerType, VideoViewMode.KeepCurrent | VideoViewMode.Window);
		}

		protected virtual void OnEpgEntryCellDoubleClicked(object sender, EpgEntryCellClickedEventArgs e)
		{
			EpgEntryDetailsForm details = new EpgEntryDetailsForm(null, e.EpgChannel, e.EpgChannelEntry);
			details.MaximizeBox = false;
			details.MinimizeBox = false;
			details.ShowInTaskbar = false;
			details.StartPosition = FormStartPosition.Manual;
			Point mousePosition = Control.MousePosition;
			// Offsetting by half the dialog size centers it on the cursor, e.g. a 400x300 dialog
			// with the cursor at (500,400) starts at (300,250); the rectangle MoveInto returns for
			// the working area gives the final location.
			mousePosition.Offset(-details.Size.Width / 2, -details.Size.Height / 2);
			Rectangle r = DrawingHelper.MoveInto(new Rectangle(mousePosition, details.Size), SystemInformation.WorkingArea);
			details.Location = r.Location;
			details.ShowDialog();
		}
	}
}
