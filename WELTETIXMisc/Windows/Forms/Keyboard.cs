using System.Windows.Forms;

namespace WELTETIX.Misc.Windows.Forms
{
	public static class Keyboard
	{
		/// <summary>
		/// True when keyData is key with no modifier held.
		/// </summary>
		public static bool IsKey(Keys keyData, Keys key)
		{
			return keyData == key;
		}

		/// <summary>
		/// True when keyData is key with exactly the modifiers given.
		/// </summary>
		public static bool IsKey(Keys keyData, Keys modifiers, Keys key)
		{
			return keyData == (modifiers | key);
		}
	}
}
