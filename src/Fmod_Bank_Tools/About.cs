/*
 * Shows a modal information box with the program version; the About test matches its caption.
 */
using System.Windows.Forms;

namespace Fmod_Bank_Tools
{
	class About
	{
		public static void Show()
		{
			MessageBox.Show($"Fmod Bank Tools {Global.version}\r\n\r\nExtracts the sounds of FMOD Studio bank files to wav files, and builds bank files back from those wavs.", "About Fmod Bank Tools", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
