namespace WELTETIX.RemoteTvApp
{
	using System;
	using System.Threading;
	using System.Windows.Forms;
	using WELTETIX.QUASL;
	using WELTETIX.Misc.DirectShow;
	using WELTETIX.MediaPlay;
	using WELTETIX.RemoteTv;

	/// <summary>
	/// Source object that loads the URL into the streaming client and waits for the client to
	/// report initialization.
	/// </summary>
	public class GraphSourceRemoteTv : GraphObjectBase, IGraphSourceObject, IPspClientFilterCallback
	{
		private string mUrl;
		private GalrozaStreamingClient mStreamingClient = new GalrozaStreamingClient();
		private int mResult;

		public GraphSourceRemoteTv(string url)
		{
			mUrl = url;
			Name = "StreamingClient";
		}

		#region IGraphSourceObject members
		public object Source
		{
			get { return mUrl; }
		}

		protected override bool ResolveFilterCore(GraphWizard graphWizard)
		{
			((IPspClientFilter)mStreamingClient).Register(this);

			// Load the source into the streaming client
			IFileSourceFilter sourceFilter = mStreamingClient as IFileSourceFilter;
			// Load only starts the connection. Completion arrives through Notify.
			sourceFilter.Load(mUrl, null);

			// Wait until device wake-up is ready

			// Don't hang for ever
			DateTime timeoutDate = DateTime.Now.AddSeconds(60);
			// Loop until callback notify with result of initialization
			this.Result = 42;
			// 42 is just a positive "pending" marker. Done sets 0 and ends the loop. An Error code
			// such as E_ACCESSDENIED is negative as an int, so it also ends the loop and is thrown
			// after it. DoEvents keeps the UI responsive during the wait.
			while (this.Result > 0)
			{
				Application.DoEvents();
				Thread.Sleep(10);
				if (DateTime.Now > timeoutDate)
				{
					// On timeout this object stays registered with the client filter.
					throw new TimeoutException("GraphSourceRemoteTv: timeout");
				}
			}

			((IPspClientFilter)mStreamingClient).UnRegister(this);

			DsError.ThrowExceptionForHR(this.Result);

			// The filter is only created after initialization has finished.
			Filter = new Filter((IBaseFilter)(object)mStreamingClient, Name);
			return true;
		}

		public IPspClientFilter IPspClientFilter
		{
			get { return mStreamingClient as IPspClientFilter; }
		}
		#endregion

		#region IPspClientFilterCallback Members
		public void Notify(int type, int param)
		{
			PTrace.D1("{0} {1:x}", (GalrozaStreamingClient.NotifyType)type, param);
			switch ((GalrozaStreamingClient.NotifyType)type)
			{
				case GalrozaStreamingClient.NotifyType.Done:
					this.Result = 0;
					break;
				case GalrozaStreamingClient.NotifyType.Error:
					this.Result = param;
					break;
			}
		}
		#endregion

		private int Result
		{
			// Locking is needed because Notify may write the value from another thread while the
			// wait loop reads it.
			get { lock (this) { return mResult; } }
			set { lock (this) { mResult = value; } }
		}
	}
}
