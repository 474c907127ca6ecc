using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fmod_Bank_Tools.Tests
{
	/// <summary>
	/// Starts the program's main window as Program.Main does, on a UI thread of its own, and
	/// answers the message boxes and dialogs it shows, keeping their captions. NewFolders gives new
	/// bank, wav, build and fsb folders and no Config.ini beside the exe.
	/// </summary>
	sealed class Window : IDisposable
	{
		public static readonly string AppDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
		// Mono's WinForms runs every BackgroundWorker's completion on the first UI thread of the
		// process, so that one stays for the whole run.
		private static readonly Thread firstUiThread = StartUiThread(() =>
		{
			new WindowsFormsSynchronizationContext().Dispose();
			Application.Run();
		});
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

		private static Thread StartUiThread(ThreadStart run)
		{
			Thread thread = new Thread(run);
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return thread;
		}

		public Window()
		{
			ManualResetEventSlim shown = new ManualResetEventSlim();
			Exception failure = null;
			thread = StartUiThread(() =>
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
		/// Clicks the menu item, then waits until it is enabled and no message box or dialog is
		/// open, closing each message box and answering each dialog with OK.
		/// </summary>
		public void Click(ToolStripItem item)
		{
			Click(item.PerformClick, () => item.Enabled);
		}

		public void Click(string button)
		{
			Click(((Button)Invoke(() => Form.Controls.Find(button, true)[0])).PerformClick, () => true);
		}

		private void Click(Action click, Func<bool> done)
		{
			Form.BeginInvoke(click);
			DateTime end = DateTime.Now.AddSeconds(60);
			for (Thread.Sleep(500); DateTime.Now < end; Thread.Sleep(100))
			{
				Form[] boxes = OtherForms().Where(form => form.GetType().Name == "MessageBoxForm" || form.GetType().Name == "DialogForm").ToArray();
				foreach (Form box in boxes)
				{
					Messages.Add((string)box.Invoke((Func<string>)(() => box.Text)));
					box.Invoke((MethodInvoker)(() =>
					{
						if (box.GetType().Name == "DialogForm")
							box.Controls.OfType<Button>().Single(button => button.Text == "OK").PerformClick();
						else
							box.Close();
					}));
				}
				if (boxes.Length == 0 && Invoke(done))
					return;
			}
			throw new TimeoutException("the click did not finish");
		}

		/// <summary>Waits for the window's UI thread to end.</summary>
		public bool Ended()
		{
			return thread.Join(TimeSpan.FromSeconds(30));
		}

		public void Dispose()
		{
			if (thread.IsAlive)
				Invoke(() => { Form.Close(); return 0; });
			thread.Join(TimeSpan.FromSeconds(30));
		}
	}
}
