using System.Windows.Forms;
using WELTETIX.Misc.App;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Shows the themed message box. With a "don't ask again" key, an answer the user chose to
	/// keep (stored in the "DontAskAgain" settings section) is returned without asking.
	/// </summary>
	public class GalrozaMessageBox
	{
		private static string s_ThemeItemID = "Default";

		private GalrozaMessageBox()
		{
		}

		/// <summary>
		/// The form theme item of the message boxes.
		/// </summary>
		public static string ThemeItemID
		{
			get { return s_ThemeItemID; }
			set { s_ThemeItemID = value; }
		}

		public static DialogResult Show(string text, string caption)
		{
			return Show(null, null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			return Show(null, owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
		}

		/// <param name="dontAskAgain">Key of the answer in the "DontAskAgain" settings section;
		/// null shows no "don't show again" check box.</param>
		public static DialogResult Show(string dontAskAgain, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
		{
			if (dontAskAgain != null)
			{
				int nKept = UserSettings.Global.GetValue("DontAskAgain", dontAskAgain, -1);
				if (nKept >= 0)
					return (DialogResult)nKept;
			}

			using (GalrozaMessageBoxImpl box = new GalrozaMessageBoxImpl(dontAskAgain, owner, text, caption, buttons, icon, defaultButton, options))
			{
				return (owner != null) ? box.ShowDialog(owner) : box.ShowDialog();
			}
		}
	}
}
