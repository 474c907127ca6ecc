using System.IO;
using Xunit;

namespace Fmod_Bank_Tools.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartWritesDefaultFoldersThatTheNextStartReads()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				Assert.Equal($"{Window.AppDir}\\bank", window.Text("bank_textBox"));
			}
			string config = File.ReadAllText(Path.Combine(Window.AppDir, "Config.ini"));
			Assert.Contains($"BuildDir= {Window.AppDir}\\build", config);

			File.WriteAllText(Path.Combine(Window.AppDir, "Config.ini"), "[General]\nBankSrcDir= /banks \nWavDir=/wavs\nBuildDir=/built\n");
			using (Window window = new Window())
			{
				Assert.Equal("/banks", window.Text("bank_textBox"));
				Assert.Equal("/wavs", window.Text("wav_textBox"));
				Assert.Equal("/built", window.Text("build_textBox"));
			}
		}

		[Fact]
		public void AboutShowsAMessage()
		{
			Window.NewFolders();
			using (Window window = new Window())
			{
				window.Click(window.Invoke(() => window.Form.MainMenuStrip.Items["aboutToolStripMenuItem"]));
				Assert.Equal(new[] { "About Fmod Bank Tools" }, window.Messages);
			}
		}
	}
}
