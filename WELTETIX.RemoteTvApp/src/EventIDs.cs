/*
 * Groups the string identifiers the app uses to name its commands: common window commands, video
 * display commands and media player commands. Each constant is a compile-time string, so its value
 * is copied into any code that uses it.
 */
namespace WELTETIX.RemoteTvApp
{
  public class EventIDs
  {
    public const string CommonAlwaysOnTop = "CommonAlwaysOnTop";
    /// <summary>
    /// The value differs from the field name, so code that matches event strings must use this
    /// value, not the name.
    /// </summary>
    public const string CommonSettings = "CommonShowSettings";
    public const string CommonAbout = "CommonAbout";
    public const string CommonHelp = "CommonHelp";

    public const string VideoSetSize = "VideoSetSize";
    public const string VideoSetAspectRatioMode = "VideoSetAspectRatioMode";
    public const string VideoToggleFullscreen = "VideoToggleFullscreen";
    public const string VideoToggleFormMode = "VideoToggleFormMode";
    public const string VideoToggleAspectRatio = "VideoToggleAspectRatio";

    public const string MediaPlayerVolumeUp = "MediaPlayerVolumeUp";
    public const string MediaPlayerVolumeDown = "MediaPlayerVolumeDown";
    public const string MediaPlayerChannelUp = "MediaPlayerChannelUp";
    public const string MediaPlayerChannelDown = "MediaPlayerChannelDown";
    public const string MediaPlayerTogglePause = "MediaPlayerTogglePause";
    public const string MediaPlayerStop = "MediaPlayerStop";
    public const string MediaPlayerJumpForward = "MediaPlayerJumpForward";
    public const string MediaPlayerJumpBack = "MediaPlayerJumpBack";
    public const string MediaPlayerReload = "MediaPlayerReload";
  }
}
