using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Holds the properties every Galroza control shares (ControlID, opacities) and the helpers
	/// they use: the control state and the built-in default bitmaps.
	/// </summary>
	public class ControlsHelper
	{
		private Control m_Control;
		private string m_ControlID = "";
		private double m_Opacity = 1.0;
		private double m_OpacityForeground = 1.0;

		/// <summary>
		/// Loaded default bitmaps by file name; every caller shares the same instance.
		/// </summary>
		private static Hashtable s_Bitmaps = new Hashtable();

		public ControlsHelper(Control control)
		{
			m_Control = control;
		}

		public string ControlID
		{
			get { return m_ControlID; }
			set { m_ControlID = value; }
		}

		public double Opacity
		{
			get { return m_Opacity; }
			set
			{
				m_Opacity = value;
				m_Control.Invalidate();
			}
		}

		public double OpacityForeground
		{
			get { return m_OpacityForeground; }
			set
			{
				m_OpacityForeground = value;
				m_Control.Invalidate();
			}
		}

		/// <summary>
		/// Disabled for a disabled control, Focused for a focused one, else Normal.
		/// </summary>
		public static ControlState GetState(Control control)
		{
			ControlState state = ControlState.Normal;
			if (!control.Enabled)
				state |= ControlState.Disabled;
			if (control.Focused)
				state |= ControlState.Focused;
			return state;
		}

		/// <summary>
		/// Loads one of the default bitmaps embedded in this assembly, by file name; null for a
		/// name it does not hold.
		/// </summary>
		public static Image LoadBitmap(string fileName)
		{
			lock (s_Bitmaps)
			{
				Image image = s_Bitmaps[fileName] as Image;
				if (image == null)
				{
					Stream stream = typeof(ControlsHelper).Assembly.GetManifestResourceStream(fileName);
					if (stream == null)
						return null;

					image = new Bitmap(stream);
					s_Bitmaps[fileName] = image;
				}
				return image;
			}
		}
	}
}
