using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fmod_Bank_Tools.Tests
{
	/// <summary>
	/// Starts the program's main window as Program.Main does, on the one UI thread that the
	/// windows of all tests share in turn, and answers the message boxes and dialogs it shows,
	/// keeping their captions. NewFolders gives new bank, wav, build and fsb folders and no
	/// Config.ini beside the exe.
	/// </summary>
	sealed class Window : IDisposable
	{
		public static readonly string AppDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
		private static readonly BlockingCollection<Window> starts = new BlockingCollection<Window>();
		public readonly List<string> Messages = new List<string>();
		public MainForm Form;
		private readonly ManualResetEventSlim shown = new ManualResetEventSlim();
		private readonly ManualResetEventSlim closed = new ManualResetEventSlim();
		private Exception failure;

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

		static Window()
		{
			Thread thread = new Thread(() =>
			{
				foreach (Window window in starts.GetConsumingEnumerable())
				{
					try
					{
						window.Form = new MainForm();
						window.Form.Shown += (sender, e) => window.shown.Set();
						Application.Run(window.Form);
						// Mono leaves a second quit message behind when the main window closes,
						// which would end the next window's message loop at once.
						Application.DoEvents();
					}
					catch (Exception e)
					{
						window.failure = e;
						window.shown.Set();
					}
					window.closed.Set();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public Window()
		{
			starts.Add(this);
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
			// Mono runs a BeginInvoke in the caller's SynchronizationContext; with none, the click
			// runs in the window's own, where its BackgroundWorkers report back.
			SynchronizationContext.SetSynchronizationContext(null);
			Form.BeginInvoke(click);
			// Returns once the click has run, or has opened a modal box whose loop runs this.
			Invoke(() => 0);
			DateTime end = DateTime.Now.AddSeconds(60);
			for (; DateTime.Now < end; Thread.Sleep(100))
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

		/// <summary>Waits for the window's message loop to end.</summary>
		public bool Ended()
		{
			return closed.Wait(TimeSpan.FromSeconds(30));
		}

		public void Dispose()
		{
			if (!closed.IsSet)
				Invoke(() => { Form.Close(); return 0; });
			closed.Wait(TimeSpan.FromSeconds(30));
		}
	}
}
