using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Fmod_Bank_Tools
{
	/// <summary>
	/// Lists every fsb in the fsb folder beside the exe, with its version, format and size.
	/// </summary>
	class FSBList : Form
	{
		public FSBList()
		{
			ListView list = new ListView
			{
				Dock = DockStyle.Fill,
				View = View.Details,
				FullRowSelect = true
			};
			list.Columns.Add("FSB", 220);
			list.Columns.Add("Version", 70);
			list.Columns.Add("Format", 90);
			list.Columns.Add("Size", 100);

			foreach (string fsb in Info.Directoryinfo($"{Global.currentPath}\\fsb", "*.fsb"))
			{
				string fsbVersion = string.Empty;
				string format = Info.fmodSoundFormat(fsb, ref fsbVersion);
				list.Items.Add(new ListViewItem(new string[] { Path.GetFileName(fsb), fsbVersion, format, $"{Info.Fileinfo(fsb)} bytes" }));
			}

			Controls.Add(list);
			ClientSize = new Size(500, 300);
			Text = "Fmod FSB List";
		}
	}
}
