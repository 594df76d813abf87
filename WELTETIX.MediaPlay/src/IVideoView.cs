using System;
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.Misc.DirectShow;

namespace WELTETIX.MediaPlay
{
    /// <summary>
    /// Capabilities of the VideoView
    /// </summary>
    [Flags]
    public enum VideoViewCapabilities
    {
        None = 0,
        /// <summary>
        /// Bit flags; a view may combine several.
        /// </summary>
        CanFullScreen = 1 << 0,  // Container for this control may go FullScreen
        CanOSD = 1 << 1, // Can host an OSD
        HasOSD = 1 << 2 // Has an OSD
    }

    public enum VideoSizeMode
    {
        FitInto,
        Fill,
        Cutout
    }

    /// <summary>
    /// </summary>
    public delegate void FinalVideoSizeChangedEventHandler(object sender);

    /// <summary>
    /// Describes an video display that is able to display a film or TV Picture
    /// </summary>
    public interface IVideoView
    {
        #region Events

        event FinalVideoSizeChangedEventHandler FinalVideoSizeChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Associated media player.
        /// </summary>
        IMediaPlayer MediaPlayer { get; set; }

        /// <summary>
        /// If a capability is set, the media player is allowed to
        /// change some UI.
        /// </summary>
        VideoViewCapabilities VideoViewCapabilities { get; }

        /// <summary>
        /// Toggles the full screen mode of the video.
        /// <see cref="VideoViewCapabilities"/>
        /// </summary>
        bool FullScreen { get; set; }

        /// <summary>
        /// If video view supports OSD overlays, it returns the video overlay object, 
        /// otherwise null
        /// </summary>
        IVideoOSD VideoOSD { get; }

        /// <summary>
        /// Aspect ratio of the video; if automatic, the aspect ratio of the
        /// source is used.
        /// </summary>
        AspectRatio VideoAspectRatio { get; set; }

        /// <summary>
        /// How the Video is placed relative to its aspect ratio inside the
        /// the client area of the object (the translation mode for the video).
        /// The default is FitInto.
        /// </summary>
        VideoSizeMode VideoSizeMode { get; set; }

        #endregion

        #region Access Methods

        /// <summary>
        /// Callers may pass in height or width, but not both; the missing
        /// value is calculated from the aspect ratio.
        /// </summary>
        /// <param name="width">If set to 0, width is recalculated from given height</param>
        /// <param name="height">If set to 0, height is recalculated from given width</param>
        /// <returns></returns>
        Size GetFinalVideoSize(int width, int height);

        #endregion
    }
}
