using System;
using System.ComponentModel;
using WELTETIX.Misc.DirectShow;

namespace WELTETIX.MediaPlay
{
    /// <summary>
    /// Transport control capabilities; the gaps between bits group play, jump and speed flags.
    /// </summary>
    [Flags]
    public enum TCCapabilities
    {
        None = 0,
        CanPlay = 1 << 0,
        CanPause = 1 << 1,
        CanSeek = 1 << 2,
        CanTimeShift = 1 << 3,
        CanJumpStart = 1 << 8,
        CanJumpEnd = 1 << 9,
        CanJumpStepFw = 1 << 10,
        CanJumpStepBw = 1 << 11,
        CanPlaySpeedFw = 1 << 16,
        CanPlaySpeedBw = 1 << 17,
        // Names the players and the play control panel use; Stop is the live set of a remote
        // player (play control and time-shift), Position what time-shift adds (buffer times).
        TCGetStartTime = 1 << 4,
        TCGetEndTime = 1 << 5,
        TCPlayControl = CanPlay | CanPause,
        TCUseTimeshift = CanTimeShift,
        TCSeek = CanSeek,
        Stop = TCPlayControl | TCUseTimeshift,
        Position = TCGetStartTime | TCGetEndTime
    }

    public enum PlayState
    {
        Unknown = 0,
        Stop = 1,
        Run = 2,
        Pause = 3,
        Playing = Run
    }

    public delegate void MediaPlayerSourceChangedEventHandler(object sender, object source);
    public delegate void MediaPlayerTCCapabilitiesChangedEventHandler(object sender, TCCapabilities caps);
    public delegate void MediaPlayerPlayStateChangedEventHandler(object sender, PlayState playState);
	/// <summary>
	/// Also reports the capabilities that still work while the player is busy.
	/// </summary>
	public delegate void MediaPlayerBusyStateChangedEventHandler(object sender, BusyState busyState, TCCapabilities caps);
	public delegate void MediaPlayerTimeShiftChangedEventHandler(object sender, bool timeShift);

    /// <summary>
    /// Describes the Media Player
    /// </summary>
    public interface IMediaPlayer : IDisposable, INotifyPropertyChanged
	{
        #region Events

		event MediaPlayerSourceChangedEventHandler SourceChanged;
        event MediaPlayerTCCapabilitiesChangedEventHandler TCCapabilitiesChanged;
        event MediaPlayerPlayStateChangedEventHandler PlayStateChanged;
		event MediaPlayerBusyStateChangedEventHandler BusyStateChanged;
		event MediaPlayerTimeShiftChangedEventHandler TimeShiftChanged;

		#endregion

        #region Properties

        IVideoView VideoView { get; set; }
        object Source { get; set; }
		string SourceDisplayText { get; }
		SourceInformation SourceInformation { get; }

        TCCapabilities TCCapabilities { get; }
        /// <summary>
        /// Capabilities that remain available while BusyState is not Ready.
        /// </summary>
        TCCapabilities BusyTCCapabilities { get; }

		void Run();
		void Pause();
		void Stop();

        // Note: For watching state change, we get notifications through events
        PlayState PlayState { get; }
        BusyState BusyState { get; }

		bool Timeshift { get; set; }

		/// <summary>
		/// Retrieves current position in milliseconds
		/// 
		/// min is always 0, max is always duration in milliseconds
		/// </summary>
		/// <param name="min"></param>
		/// <param name="cur"></param>
		/// <param name="max"></param>
		void GetPositions(out Int32 min, out Int32 cur, out Int32 max);

		/// <summary>
		/// Sets the position
		/// </summary>
		/// <param name="offset">Offset in milliseconds</param>
		/// <param name="origin">0 or 1 - if 0, offset is starting from 0 (min) if 1 it is offset from current position</param>
		void SetPosition(Int32 offset, Int32 origin);

		double Volume { get; set; }
		bool Mute { get; set; }

        #region Settings
		// --- Settings functions

        /// <summary>
        /// Get a user defined parameter of the player
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        object GetParam(string name);

        /// <summary>
        /// Set a user defined parameter of the player
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        void SetParam(string name, object value);

        #endregion

        IVideoView CreateVideoView();
        #endregion
    }
    
    /// <summary>
	/// Interface for MediaPlayers that take part in building the graph
	/// </summary>
	public interface IGraphObjectProvider
    {
        /// <summary>
        /// Returns the graph object that takes part in building the graph
        /// of the given wizard, or null.
        /// </summary>
	    IGraphObject GetGraphObject(GraphWizard wizard);
	}

}
