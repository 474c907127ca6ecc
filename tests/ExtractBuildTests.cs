/*
 * Drives the main window's Extract and Build menu items against a copied test bank in new folders,
 * then checks the files they leave. Extract gives one wav per sound plus a list of their names,
 * and nothing for a bank with no sounds. Build gives a bank equal to the source. Global format and
 * quality are set before the window opens, and the console text must show them.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Fmod_Bank_Tools.Tests
{
	public class ExtractBuildTests
	{
		/// <summary>
		/// Extract writes into a wav subfolder named after the bank, here test.
		/// </summary>
		private static readonly string Wav = Path.Combine(Window.AppDir, "wav", "test");

		private static string Data(string file)
		{
			return Path.Combine(Window.AppDir, "data", file);
		}

		private static void Extract(Window window)
		{
			// Window.Click returns only once the item is enabled again and every message box has
			// been closed.
			window.Click(window.MenuItem("fileToolStripMenuItem", "extractToolStripMenuItem"));
		}

		[Fact]
		public void ExtractWritesEachSoundAsWavAndListsThem()
		{
			Window.NewFolders();
			File.Copy(Data("test.bank"), Path.Combine(Window.AppDir, "bank", "test.bank"));
			using (Window window = new Window())
			{
				Extract(window);
				Assert.Equal(new[] { "All Done" }, window.Messages);
			}
			Assert.Equal(new[] { "beep.wav", "hum.wav" }, File.ReadAllLines(Path.Combine(Wav, "test.txt")));
			Assert.Equal(File.ReadAllBytes(Data("beep.wav")), File.ReadAllBytes(Path.Combine(Wav, "beep.wav")));
			Assert.Equal(File.ReadAllBytes(Data("hum.wav")), File.ReadAllBytes(Path.Combine(Wav, "hum.wav")));
		}

		[Fact]
		public void ExtractLeavesNothingForABankWithoutSounds()
		{
			Window.NewFolders();
			File.Copy(Data("test.bank"), Path.Combine(Window.AppDir, "bank", "test.bank"));
			// These bytes hold no SNDH, so this bank yields no fsb and no wav folder.
			File.WriteAllBytes(Path.Combine(Window.AppDir, "bank", "strings.bank"), Encoding.ASCII.GetBytes("RIFF\x04\0\0\0FEV "));
			using (Window window = new Window())
			{
				Extract(window);
				Assert.DoesNotContain("Hmm, something stuffed up :(", window.Messages);
			}
			// The test bank still lists both of its wavs even with the soundless bank beside it.
			Assert.Equal(2, File.ReadAllLines(Path.Combine(Wav, "test.txt")).Length);
			Assert.False(File.Exists(Path.Combine(Window.AppDir, "fsb", "strings.fsb")));
			Assert.False(Directory.Exists(Path.Combine(Window.AppDir, "wav", "strings")));
		}

		[Fact]
		public void BuildWritesTheBankBackFromTheWavs()
		{
			Window.NewFolders();
			File.Copy(Data("test.bank"), Path.Combine(Window.AppDir, "bank", "test.bank"));
			// Set before the window opens; the console checks below expect these two values.
			Global.format = "Vorbis";
			Global.quality = 60;
			using (Window window = new Window())
			{
				Extract(window);
				File.Delete(Path.Combine(Window.AppDir, "fsb", "test.fsb"));
				// The source bank is open elsewhere for reading only.
				using (File.OpenRead(Path.Combine(Window.AppDir, "bank", "test.bank")))
				{
					window.Click(window.MenuItem("fileToolStripMenuItem", "buildToolStripMenuItem"));
				}
				// The messages pile up across both clicks: one All Done from Extract, one from
				// Build.
				Assert.Equal(new[] { "All Done", "All Done" }, window.Messages);
				string console = window.Text("console_textBox");
				Assert.Contains("Format: Vorbis", console);
				Assert.Contains("Quality: 60", console);
			}
			// The stand-in encoder stores the wavs as PCM16 in the layout of the test bank's FSB.
			Assert.Equal(File.ReadAllBytes(Data("test.bank")), File.ReadAllBytes(Path.Combine(Window.AppDir, "build", "test.bank")));
		}
	}
}
