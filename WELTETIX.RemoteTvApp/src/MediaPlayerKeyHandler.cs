/*
 * Maps key presses to named commands sent through EventPool, using one process-wide instance that
 * registers itself as an application message filter when created. HandleMessage looks up each
 * WM_KEYDOWN by its key plus the current modifier keys and, on a match, sends the command and
 * remembers the key; PreFilterMessage then swallows the matching WM_KEYUP once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WELTETIX.Misc.Util;
using WELTETIX.Misc.Windows;

namespace WELTETIX.RemoteTvApp
{
	public class MediaPlayerKeyHandler : IMessageFilter
	{
		private static MediaPlayerKeyHandler sGlobal = null;

		public static MediaPlayerKeyHandler GlobalInstance
		{
			get
			{
				if (sGlobal == null)
				{
					// Double-checked locking on the type keeps two threads from each creating an
					// instance and registering a second filter.
					lock (typeof(MediaPlayerKeyHandler))
					{
						if (sGlobal == null)
						{
							sGlobal = new MediaPlayerKeyHandler();
						}
					}
				}
				return sGlobal;
			}
		}

		private Dictionary<Keys, NamedObject> mCmds;
		/// <summary>
		/// Virtual key of the last handled key-down, or 0 once its key-up has been swallowed.
		/// </summary>
		private int mHandledKey;

		private MediaPlayerKeyHandler()
		{
			mCmds = new Dictionary<Keys, NamedObject>();
			mCmds.Add(Keys.Add, new NamedObject("MediaPlayerVolumeUp", null));
			mCmds.Add(Keys.Oemplus, new NamedObject("MediaPlayerVolumeUp", null));
			mCmds.Add(Keys.Control | Keys.Up, new NamedObject("MediaPlayerVolumeUp", null));

			mCmds.Add(Keys.Subtract, new NamedObject("MediaPlayerVolumeDown", null));
			mCmds.Add(Keys.OemMinus, new NamedObject("MediaPlayerVolumeDown", null));
			mCmds.Add(Keys.Control | Keys.Down, new NamedObject("MediaPlayerVolumeDown", null));

			mCmds.Add(Keys.Prior, new NamedObject("MediaPlayerChannelUp", null));
			mCmds.Add(Keys.Next, new NamedObject("MediaPlayerChannelDown", null));

			mCmds.Add(Keys.Space, new NamedObject("MediaPlayerTogglePause", null));
			mCmds.Add(Keys.MediaPlayPause, new NamedObject("MediaPlayerTogglePause", null));

			mCmds.Add(Keys.S, new NamedObject("MediaPlayerStop", null));
			mCmds.Add(Keys.Escape, new NamedObject("MediaPlayerStop", null));
			mCmds.Add(Keys.MediaStop, new NamedObject("MediaPlayerStop", null));

			mCmds.Add(Keys.Control | Keys.Right, new NamedObject("MediaPlayerJumpForward", null));
			mCmds.Add(Keys.MediaNextTrack, new NamedObject("MediaPlayerJumpForward", null));

			mCmds.Add(Keys.Control | Keys.Left, new NamedObject("MediaPlayerJumpBack", null));
			mCmds.Add(Keys.MediaPreviousTrack, new NamedObject("MediaPlayerJumpBack", null));

			// The value travels with the command, e.g. Ctrl+2 sends VideoSetSize with 2.0.
			mCmds.Add(Keys.Control | Keys.D0, new NamedObject("VideoSetSize", 0.5));
			mCmds.Add(Keys.Control | Keys.D1, new NamedObject("VideoSetSize", 1.0));
			mCmds.Add(Keys.Control | Keys.D2, new NamedObject("VideoSetSize", 2.0));

			mCmds.Add(Keys.Control | Keys.F, new NamedObject("VideoToggleFullscreen", null));
			mCmds.Add(Keys.Control | Keys.M, new NamedObject("VideoToggleFormMode", null));
			mCmds.Add(Keys.Control | Keys.R, new NamedObject("VideoToggleAspectRatio", null));

			Application.AddMessageFilter(this);
		}

		#region public methods

		public bool HandleMessage(Message msg)
		{
			if (msg.Msg == Messages.WM_KEYDOWN)
			{
				Keys keys = Control.ModifierKeys;

				// Modifiers are ORed into the key, so a press must match exactly: Ctrl+Up finds
				// MediaPlayerVolumeUp, while Shift+Add or Ctrl+S find nothing.
				Keys keys2 = ((Keys)(int)msg.WParam | keys);
				NamedObject namedObject = null;

				if (mCmds.TryGetValue(keys2, out namedObject))
				{
					EventPool.SendCmd(this, namedObject.Name, namedObject.Value);
					msg.Result = new IntPtr(-1);
					mHandledKey = (int)msg.WParam;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The key-up of a key taken here goes to no control, in whichever window has the focus:
		/// Mono's buttons click on a Space key-up even when they never saw its key-down.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			// Only the key-up of that same key is filtered, and only once, since mHandledKey is
			// reset so a later key-up passes through.
			if (m.Msg == Messages.WM_KEYUP && (int)m.WParam == mHandledKey)
			{
				mHandledKey = 0;
				return true;
			}
			return false;
		}
		#endregion
	}
}
