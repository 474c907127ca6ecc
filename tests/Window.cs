using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Fmod_Bank_Tools;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fmod_Bank_Tools.Tests
{
	/// <summary>
	/// Starts the program's main window on a UI thread of its own, as Program.Main does, with new
	/// bank, wav, build and fsb folders and no Config.ini beside the exe. It answers the message
	/// boxes the window shows, keeping their captions.
	/// </summary>
	sealed class Window : IDisposable
	{
		public static readonly string AppDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
		public readonly List<string> Messages = new List<string>();
		public MainForm Form;
		private readonly Thread thread;

		public static void NewFolders()
		{
			File.Delete(Path.Combine(AppDir, "Config.ini"));
			foreach (string folder in new[] { "bank", "wav", "build", "fsb" })
			{
				string path = Path.Combine(AppDir, folder);
				if (Directory.Exists(path))
					Directory.Delete(path, true);
				Directory.CreateDirectory(path);
			}
		}

		public Window()
		{
			ManualResetEventSlim shown = new ManualResetEventSlim();
			Exception failure = null;
			thread = new Thread(() =>
			{
				try
				{
					Form = new MainForm();
					Form.Shown += (sender, e) => shown.Set();
					Application.Run(Form);
				}
				catch (Exception e)
				{
					failure = e;
					shown.Set();
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			if (!shown.Wait(TimeSpan.FromSeconds(60)))
				throw new TimeoutException("the main window did not open");
			if (failure != null)
				throw failure;
		}

		public T Invoke<T>(Func<T> call)
		{
			return (T)Form.Invoke(call);
		}

		public string Text(string textBox)
		{
			return Invoke(() => Form.Controls.Find(textBox, true)[0].Text);
		}

		public ToolStripItem MenuItem(string menu, string item)
		{
			return Invoke(() => ((ToolStripMenuItem)Form.MainMenuStrip.Items[menu]).DropDownItems[item]);
		}

		/// <summary>The open windows other than the main one.</summary>
		public Form[] OtherForms()
		{
			return Invoke(() => Application.OpenForms.Cast<Form>().Where(form => form != Form).ToArray());
		}

		/// <summary>
		/// Clicks the menu item, then waits until it is enabled and no message box is open,
		/// answering each one.
		/// </summary>
		public void Click(ToolStripItem item)
		{
			Form.BeginInvoke((Action)item.PerformClick);
			DateTime end = DateTime.Now.AddSeconds(60);
			for (Thread.Sleep(500); DateTime.Now < end; Thread.Sleep(100))
			{
				Form[] boxes = OtherForms().Where(form => form.GetType().Name == "MessageBoxForm").ToArray();
				foreach (Form box in boxes)
				{
					Messages.Add(Invoke(() => box.Text));
					Invoke(() => { box.Close(); return 0; });
				}
				if (boxes.Length == 0 && Invoke(() => item.Enabled))
					return;
			}
			throw new TimeoutException($"{item.Text} did not finish");
		}

		public void Dispose()
		{
			if (thread.IsAlive)
				Invoke(() => { Form.Close(); return 0; });
			thread.Join();
		}
	}
}
