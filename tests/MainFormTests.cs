/*
 * Opens the main window through the Window helper and checks its folder settings, menus and
 * dialogs. The first start writes default folders into Config.ini beside the exe, and the next
 * start reads them back trimmed. A folder chosen through the browse dialog is kept for the next
 * start. About, FSB Info and Options show the expected box, list or Global change, and Exit ends
 * the message loop.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Fmod_Bank_Tools.Tests
{
	public class MainFormTests
	{
		private static string Data(string file)
		{
			return Path.Combine(Window.AppDir, "data", file);
		}

		[Fact]
		public void StartWritesDefaultFoldersThatTheNextStartReads()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				Assert.Equal($"{Window.AppDir}\\bank", window.Text("bank_textBox"));
			}
			string config = File.ReadAllText(Path.Combine(Window.AppDir, "Config.ini"));
			// The default is stored with a space after the equals sign, which IniFile.Read trims
			// away on the next start.
			Assert.Contains($"BuildDir= {Window.AppDir}\\build", config);

			// The blanks around values such as " /banks " must be trimmed on read, just as
			// IniFile.Read does.
			File.WriteAllText(Path.Combine(Window.AppDir, "Config.ini"), "[General]\nBankSrcDir= /banks \nWavDir=/wavs\nBuildDir=/built\n");
			using (Window window = new Window())
			{
				Assert.Equal("/banks", window.Text("bank_textBox"));
				Assert.Equal("/wavs", window.Text("wav_textBox"));
				Assert.Equal("/built", window.Text("build_textBox"));
			}
		}

		[Fact]
		public void ChosenFolderIsSavedForTheNextStart()
		{
			Window.NewFolders();
			string chosen = Path.Combine(Window.AppDir, "data");
			using (Window window = new Window())
			{
				// Window.Click answers the browse dialog with OK, so the path placed in the box
				// beforehand is the one that must be saved.
				window.Invoke(() => window.Form.Controls.Find("wav_textBox", true)[0].Text = chosen);
				window.Click("wavFolder_button");
				Assert.Equal(new[] { "Browse For Folder" }, window.Messages);
			}
			using (Window window = new Window())
			{
				Assert.Equal(chosen, window.Text("wav_textBox"));
			}
		}

		[Fact]
		public void AboutShowsAMessage()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				// About is a top-level menu item rather than an entry under File, so it is taken
				// from MainMenuStrip directly.
				window.Click(window.Invoke(() => window.Form.MainMenuStrip.Items["aboutToolStripMenuItem"]));
				Assert.Equal(new[] { "About Fmod Bank Tools" }, window.Messages);
			}
		}

		[Fact]
		public void ExitEndsTheProgram()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				ToolStripItem exit = window.MenuItem("fileToolStripMenuItem", "exitToolStripMenuItem");
				// BeginInvoke is used instead of Window.Click, because Click would go on invoking
				// on a window whose loop has ended.
				window.Form.BeginInvoke((MethodInvoker)exit.PerformClick);
				Assert.True(window.Ended());
			}
		}

		[Fact]
		public void FsbInfoListsEachFsbWithItsVersionAndFormat()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				ToolStripItem info = window.MenuItem("fileToolStripMenuItem", "fSBInfoToolStripMenuItem");
				window.Click(info);
				// With the fsb folder still empty, only a message box appears and no list opens.
				Assert.Equal(new[] { "No FSB Files" }, window.Messages);

				File.Copy(Data("test.fsb"), Path.Combine(Window.AppDir, "fsb", "test.fsb"));
				// The fsb is open elsewhere for reading only.
				using (File.OpenRead(Path.Combine(Window.AppDir, "fsb", "test.fsb")))
				{
					// The file is held open for reading, so the info code must open it with shared
					// read access.
					window.Click(info);
				}
				FSBList list = window.OtherForms().OfType<FSBList>().Single();
				string[] row = window.Invoke(() => ((ListView)list.Controls[0]).Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text).ToArray());
				// 165 bytes is the size of test.fsb, shown as Info.Fileinfo followed by " bytes".
				Assert.Equal(new[] { "test.fsb", "FSB5", "PCM16", "165 bytes" }, row);
				Assert.Equal("Fmod FSB List", window.Invoke(() => list.Text));
			}
		}

		[Fact]
		public void OptionsSetTheFormatAndQualityForBuild()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				window.Click(window.MenuItem("optionsToolStripMenuItem", "fmodBankProfileToolStripMenuItem"));
				Fmod_Bank_Options options = window.OtherForms().OfType<Fmod_Bank_Options>().Single();
				window.Invoke(() =>
				{
					((ComboBox)options.Controls.Find("format_comboBox", true)[0]).SelectedItem = "FADPCM";
					((NumericUpDown)options.Controls.Find("quality_numericUpDown", true)[0]).Value = 40;
					// The value 0 is returned only because Window.Invoke takes a Func.
					return 0;
				});
				// The handlers write Global the moment a control changes, so nothing needs to
				// close the dialog before these checks.
				Assert.Equal("FADPCM", Global.format);
				Assert.Equal(40, Global.quality);
			}
		}
	}
}
