/*
 * Turns FMOD .bank files into wav files and back again. Extract goes through each bank in the bank
 * folder and has BankExtract pull its fsb into the fsb folder beside the program. It then decodes
 * every subsound of that fsb to PCM through the FMOD API, writes each one as a wav and adds its
 * name to a list file for that bank. Build takes each list file and runs the fsbankcl encoder on
 * it to make a new fsb. It then writes the original bank's bytes up to the fsb, patches two size
 * fields and appends the new fsb. Both jobs run on a BackgroundWorker: the click handler disables
 * the menu items and folder buttons, and the completed handler enables them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Diagnostics;
using PackageIO;
using FMOD;
using System.Reflection;
using System.Threading.Tasks;

namespace Fmod_Bank_Tools
{
	public class MainForm : Form
	{
		#region Variables		

		/// <summary>
		/// A new worker is created on each Extract click and disposed in its completed handler;
		/// Create_bgw follows the same pattern for Build.
		/// </summary>
		private BackgroundWorker Extract_bgw;
		private BackgroundWorker Create_bgw;
		/// <summary>
		/// Holds the bank, wav and build folder paths in the General section of Config.ini beside
		/// the program.
		/// </summary>
		private IniFile IniConfig;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button wavFolder_button;
		private System.Windows.Forms.Button bankFolder_button;
		private System.Windows.Forms.TextBox wav_textBox;
		private System.Windows.Forms.Label wav_label;
		private System.Windows.Forms.TextBox bank_textBox;
		private System.Windows.Forms.Label bankFolder_label;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private System.Windows.Forms.ToolStripStatusLabel progress_status;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
		private System.Windows.Forms.FolderBrowserDialog bank_fbd;
		private System.Windows.Forms.FolderBrowserDialog wav_fbd;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fmodBankProfileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem extractToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem buildToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fSBInfoToolStripMenuItem;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TextBox build_textBox;
		private System.Windows.Forms.Button buildFolder_button;
		private System.Windows.Forms.Label build_label;
		private System.Windows.Forms.TextBox console_textBox;
		private System.Windows.Forms.FolderBrowserDialog build_fbd;

		#endregion

		#region MainForm

		public MainForm()
		{			
			InitializeComponent();

			// currentPath must be set before IniConfig is built, because the ini path and the
			// default folders are derived from it.
			Global.version = Assembly.GetEntryAssembly().GetName().Version.ToString();
			Global.currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);			

			this.Text = $"Fmod Bank Tools - {Global.version}";

			IniConfig = new IniFile($"{Global.currentPath}\\Config.ini");			

			// An empty value read back falls to the default, a subfolder beside the program, which
			// is then written to the ini so later starts find it.
			string BankFolder = IniConfig.Read("BankSrcDir", "General");
			if (BankFolder != string.Empty)
			{
				bank_textBox.Text = BankFolder;
			}
			else
			{
				// set the default values
				bank_textBox.Text = $"{Global.currentPath}\\bank";
				IniConfig.Write("BankSrcDir", $" {bank_textBox.Text}", "General");
			}

			string WavFolder = IniConfig.Read("WavDir", "General");
			if (WavFolder != string.Empty)
			{
				wav_textBox.Text = WavFolder;
			}
			else
			{
				// set the default values
				wav_textBox.Text = $"{Global.currentPath}\\wav";
				IniConfig.Write("WavDir", $" {wav_textBox.Text}", "General");
			}

			string BuildFolder = IniConfig.Read("BuildDir", "General");
			if (BuildFolder != string.Empty)
			{
				build_textBox.Text = BuildFolder;
			}
			else
			{
				// set the default values
				build_textBox.Text = $"{Global.currentPath}\\build";
				IniConfig.Write("BuildDir", $" {build_textBox.Text}", "General");
			}
		}

		#endregion

		#region Extract

		/// <summary>
		/// The worker starts before the controls are disabled, and the controls stay disabled until
		/// Extract_bgw_RunWorkerCompleted runs on either success or cancel.
		/// </summary>
		private void extractToolStripMenuItem_Click(object sender, EventArgs e)
		{						
			Extract_bgw = new BackgroundWorker();
			Extract_bgw.DoWork += new DoWorkEventHandler(Extract_bgw_DoWork);
			Extract_bgw.ProgressChanged += new ProgressChangedEventHandler(Extract_bgw_ProgressChanged);
			Extract_bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Extract_bgw_RunWorkerCompleted);
			Extract_bgw.WorkerReportsProgress = true;
			Extract_bgw.WorkerSupportsCancellation = true;
			Extract_bgw.RunWorkerAsync();

			toolStripProgressBar.MarqueeAnimationSpeed = 30;
						
			extractToolStripMenuItem.Enabled = false;	
			buildToolStripMenuItem.Enabled= false;
			fSBInfoToolStripMenuItem.Enabled = false;	

			bankFolder_button.Enabled= false;
			wavFolder_button.Enabled = false;
		}

		/// <summary>
		/// The FMOD handles, the read buffer and the list writer are declared outside the try so
		/// the catch can release whatever the failing bank still holds.
		/// </summary>
		private void Extract_bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			FMOD.System system = null;
			FMOD.Sound sound = null;

			FMOD.Sound subsound = null;
			FMOD.RESULT result = FMOD.RESULT.OK;
			FMOD.SOUND_FORMAT format = FMOD.SOUND_FORMAT.NONE;
			FMOD.SOUND_TYPE type = FMOD.SOUND_TYPE.UNKNOWN;
			StringBuilder NameBuilder = new StringBuilder(64);
			UInt32 length = 0;
			uint readLength = 0;
			IntPtr extraDriverData = IntPtr.Zero;
			IntPtr readBuffer = IntPtr.Zero;
			int bits = 0;
			int subsoundCount = 0;
			int channels = 0;
			int priority = 0;
			float frequency = 0;			
			StreamWriter wavtxt = null;
			Boolean ExtractResult = true;

			try
			{
				// Each matching file is one bank to extract; when none are found the job is
				// cancelled at once, and the completed handler restores the controls.
				string[] banks = Info.Directoryinfo(bank_textBox.Text, "*.bank");

				if (banks.Length == 0)
				{
					MessageBox.Show("No bank files to extract", "No Bank Files Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					toolStripStatusLabel.Text = string.Empty;
					e.Cancel = true;
					return;
				}
				
				for (int j = 0; j < banks.Length; j++)
				{					
					string filename = Path.GetFileNameWithoutExtension(banks[j]);

					// DoWork runs off the UI thread, so control updates are posted to the form
					// with BeginInvoke, which returns without waiting for them.
					BeginInvoke((MethodInvoker)(delegate ()
					{
						toolStripProgressBar.Value = 0;
						progress_status.Text = string.Empty;
						toolStripStatusLabel.ForeColor = Color.Black;
						toolStripStatusLabel.Text = $"Initializing Fmod Bank file - {filename}.bank, please wait.";
					
						console_textBox.Clear();
						console_textBox.Text = $"{toolStripStatusLabel.Text} \r\n";

						toolStripProgressBar.Style = ProgressBarStyle.Marquee;
					}));

					// Read the bank to get the fsb sound data.
					string fsb_src_path = $"{Global.currentPath}\\fsb\\{filename}.fsb";
					
					string extractfolder = $"{wav_textBox.Text}\\{filename}";
					Directory.CreateDirectory(extractfolder);
					// The root ends in exactly one separator, so the StartsWith check below cannot
					// match a sibling folder with the same prefix. For example, root "C:\wav\sfx\"
					// rejects "C:\wav\sfx2\a.wav", and a name such as "..\a" that resolves above
					// the folder is rejected too.
					string extractroot = Path.GetFullPath(extractfolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
					string wavtxtpath = $"{extractfolder}\\{filename}.txt";					
					// The list file is created before extraction, which is why the failure branch
					// has to close and delete it.
					wavtxt = new StreamWriter(wavtxtpath);										

					// A false return takes the cleanup branch, and no FMOD system is created for
					// this bank.
					ExtractResult = BankExtract.ExtractFSB(banks[j], fsb_src_path);					

					if (ExtractResult == false)
					{						
						// delete fsb_temp file
						if (File.Exists(fsb_src_path))
						{
							File.Delete(fsb_src_path);
						}

						// delete the empty text file
						if (File.Exists(wavtxtpath))
						{
							// The writer still holds the file open, so it is closed before the
							// delete.
							wavtxt.Close();
							File.Delete(wavtxtpath);	
							
							// delete empty wav folder
							Directory.Delete(Path.GetDirectoryName(wavtxtpath));
						}
					}
					else
					{
						// Read fsb to get the wav data and export 
						result = Factory.System_Create(out system);							
						// One channel is enough because Extract only decodes sounds and
						// never plays them.
						result = system.init(1, INITFLAGS.NORMAL, extraDriverData);
						// CREATESTREAM opens the fsb as a stream; each subsound is then read from
						// it one at a time.
						result = system.createSound(fsb_src_path, MODE.CREATESTREAM, out sound);
						result = sound.getNumSubSounds(out subsoundCount);

						for (int i = 0; i < subsoundCount; i++)
						{
							string wavname = string.Empty;

							result = sound.getSubSound(i, out subsound);
							// Reads start from the first byte of the subsound, so the buffer
							// receives it from its beginning.
							result = subsound.seekData(0);
							result = subsound.getDefaults(out frequency, out priority);
							result = subsound.getFormat(out type, out format, out channels, out bits);
							// The length is in decoded PCM bytes, which makes it both the buffer
							// size and the wav data size.
							result = subsound.getLength(out length, TIMEUNIT.PCMBYTES);

							NameBuilder.Clear();
							// The name buffer holds 64 characters, and the name becomes the wav
							// file name and its line in the list.
							result = subsound.getName(NameBuilder, 64);
							wavname = NameBuilder.ToString();

							string wavpath = Path.GetFullPath(Path.Combine(extractfolder, $"{wavname}.wav"));
							if (!wavpath.StartsWith(extractroot, StringComparison.OrdinalIgnoreCase))
							{
								throw new InvalidDataException($"Sound name '{wavname}' does not resolve to a file inside {extractfolder}");
							}

							// Convert.ToInt32 throws for a length above int.MaxValue, which sends
							// the bank into the catch below.
							readBuffer = Marshal.AllocHGlobal(Convert.ToInt32(length));
							result = subsound.readData(readBuffer, length, out readLength);
							byte[] WavBuffer = new byte[length];
							Marshal.Copy(readBuffer, WavBuffer, 0, Convert.ToInt32(length));

							// Write the wav
							WriteWavHeader(wavpath, Convert.ToUInt32(frequency), Convert.ToInt16(bits), Convert.ToInt16(channels), length, WavBuffer);

							// The pointer is reset after each free, so the catch frees only a
							// buffer left from a failed read.
							Marshal.FreeHGlobal(readBuffer);
							readBuffer = IntPtr.Zero;

							// write the name of the wav to the wav txt file to use when building the fsb files.
							wavtxt.WriteLine($"{wavname}.wav");

							// Integer percent of subsounds done; the 3rd of 8 gives 300 / 8 = 37.
							int percent = (100 * (i + 1)) / subsoundCount;
							Extract_bgw.ReportProgress(percent, $"Extracting - {wavname}.wav");
						}
					}					
					
					// Close all handles etc.
					// Each is emptied once released, so a later bank without an fsb, or the
					// catch below, does not release it again.
					if (sound != null)
					{
						sound.release();
						sound = null;
					}

					if (subsound != null)
					{
						subsound.release();
						subsound = null;
					}

					if (system != null)
					{
						system.close();
						system.release();
						system = null;
					}

					wavtxt.Close();
					wavtxt.Dispose();
				}

				// There was a bank with no fsb or being false to extract, set the result to be cancelled to reset the controls
				if (ExtractResult == false)
				{
					e.Cancel = true;
				}

				// Every FMOD call overwrites result, so only the last call's outcome is checked
				// here.
				if (result != RESULT.OK)
				{
					e.Cancel = true;					
					Info.Fmod_Error(result);					
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred, report it to Draneza : " + ex, "Hmm, something stuffed up :(", MessageBoxButtons.OK, MessageBoxIcon.Error);									
				// Cancelling makes the completed handler reset the progress bar instead of
				// reporting success.
				e.Cancel = true;

				// Release what the failed bank still holds; the list keeps the wavs written.
				if (wavtxt != null)
				{
					wavtxt.Close();
				}

				if (readBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(readBuffer);
				}

				if (sound != null)
				{
					sound.release();
				}

				if (system != null)
				{
					system.release();
				}
			}	
		}

		/// <summary>
		/// Runs on the UI thread. The first report switches the bar from marquee to blocks, and
		/// each report appends its message line to the console box.
		/// </summary>
		private void Extract_bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{			
			toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			toolStripProgressBar.MarqueeAnimationSpeed = 100;
			toolStripProgressBar.Value = e.ProgressPercentage;			
			progress_status.Text = string.Format("{0} %", e.ProgressPercentage);			
			console_textBox.Text += $" \r\n {e.UserState.ToString()}";
		}

		/// <summary>
		/// A cancelled run only resets the bar and keeps whatever status text was last set; both
		/// outcomes enable the controls again and dispose the worker.
		/// </summary>
		private void Extract_bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{			
			if (e.Cancelled == false)
			{
				toolStripProgressBar.Value = 0;
				progress_status.Text = string.Empty;
				toolStripStatusLabel.ForeColor = Color.DarkGreen;
				toolStripStatusLabel.Text = "Extracting Bank files has finished";
				MessageBox.Show("Extracting Bank files has finished", "All Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{	
				toolStripProgressBar.Style = ProgressBarStyle.Blocks;
				toolStripProgressBar.MarqueeAnimationSpeed = 100;
				toolStripProgressBar.Value = 0;
			}

			// enable controls
			extractToolStripMenuItem.Enabled = true;
			buildToolStripMenuItem.Enabled= true;
			fSBInfoToolStripMenuItem.Enabled= true;

			bankFolder_button.Enabled= true;
			wavFolder_button.Enabled= true;

			if (Extract_bgw != null)
			{
				Extract_bgw.Dispose();
			}
		}

		#endregion

		#region Build

		/// <summary>
		/// This handler runs on the UI thread, so it sets the status and console text directly,
		/// unlike Extract, which posts them from the worker.
		/// </summary>
		private void buildToolStripMenuItem_Click(object sender, EventArgs e)
		{	
			Create_bgw = new BackgroundWorker();
			Create_bgw.DoWork += new DoWorkEventHandler(Create_bgw_DoWork);
			Create_bgw.ProgressChanged += new ProgressChangedEventHandler(Create_bgw_ProgressChanged);
			Create_bgw.WorkerReportsProgress = true;
			Create_bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Create_bgw_RunWorkerCompleted);
			Create_bgw.WorkerSupportsCancellation = true;			
			Create_bgw.RunWorkerAsync();
			
			toolStripStatusLabel.ForeColor = Color.Black;
			toolStripStatusLabel.Text = "Building Fmod Bank files please wait.";

			console_textBox.Clear();
			console_textBox.Text = "Building Fmod Bank files please wait.";

			toolStripProgressBar.Style = ProgressBarStyle.Marquee;
			toolStripProgressBar.MarqueeAnimationSpeed = 30;

			// disable controls
			extractToolStripMenuItem.Enabled = false;
			buildToolStripMenuItem.Enabled = false;
			fSBInfoToolStripMenuItem.Enabled = false;

			bankFolder_button.Enabled = false;
			wavFolder_button.Enabled = false;
		}

		private void Create_bgw_DoWork(object sender, DoWorkEventArgs e)
		{			
			// Each list file names one bank: the source bank in the bank folder and the rebuilt
			// bank in the build folder share its file name.
			string[] wavtxts = Info.Directoryinfo(wav_textBox.Text, "*.txt");
			string banksrc_path = bank_textBox.Text;
			string bankdest_path = build_textBox.Text;

			int count = wavtxts.Length;

			if (count == 0)
			{
				MessageBox.Show("No bank files to create", "No TXT Files Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);									
				e.Cancel = true;
				return;
			}			

			for (int u = 0; u < count; u++)
			{
				Process process = null;
				Reader reader = null;
				BinaryReader BR = null;
				BinaryWriter BW = null;
								
				string AppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				
				string encoderpath = $"{AppDir}\\FMOD\\fsbankcl.exe";				
				string filename = Path.GetFileNameWithoutExtension(wavtxts[u]);							
				string fsb_tmp_path = $"{AppDir}\\fsb\\{filename}.fsb";
								
				try
				{
					// A missing source bank throws here, and the catch stops the whole build.
					reader = new Reader(new FileStream(banksrc_path + "\\" + filename + ".bank", FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Endian.Little);
									
					process = new Process
					{
						StartInfo = new ProcessStartInfo
						{
							FileName = encoderpath,
							Arguments = string.Format($"-format {Global.format} -ignore_errors -quality {Global.quality} -verbosity 5 -o \"{{0}}\" \"{{1}}\"", fsb_tmp_path, wavtxts[u]),
							UseShellExecute = false,
							CreateNoWindow = true,
							RedirectStandardOutput = true,
							RedirectStandardInput = true,
							RedirectStandardError = true
						},
						EnableRaisingEvents = true
					};

					// The fsb left by extraction is removed first, so the check below only
					// finds an fsb that this encoder run wrote.
					if (File.Exists(fsb_tmp_path))
					{
						File.Delete(fsb_tmp_path);
					}

					process.Start();

					string str = string.Empty;
					// Stderr is read while stdout is, so an encoder that fills it cannot block;
					// its lines still follow stdout's in the console.
					Task<string> errors = process.StandardError.ReadToEndAsync();

					while ((str = process.StandardOutput.ReadLine()) != null)
					{
						// Percent is always 0; Create_bgw_ProgressChanged only appends the text.
						Create_bgw.ReportProgress(0, str);
					}
									
					StringReader errorReader = new StringReader(errors.Result);
					while ((str = errorReader.ReadLine()) != null)
					{
						Create_bgw.ReportProgress(0, str);
					}

					process.WaitForExit();
					
					// After WaitForExit returns, HasExited is true, so this branch always runs.
					if (process.HasExited)
					{
						if (File.Exists(fsb_tmp_path) == false)
						{
							MessageBox.Show("There was a problem creating the fsb file", "Can't find fsb file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							e.Cancel = true;
							// break leaves the loop after the finally closes this bank's handles,
							// so later lists are not built.
							break;
						}

						BR = new BinaryReader(new FileStream(fsb_tmp_path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
												
						// A result of 0 is taken as no SNDH chunk, and the bank is skipped at the
						// else.
						int soundhead = reader.SearchString("SNDH", 0);
						
						if (soundhead != 0)
						{
							reader.Position = soundhead + 12;
							// The value 12 bytes past the SNDH tag is used as the number of bytes
							// from the start of the bank that come before the fsb, and exactly
							// that many are copied.
							int sndhsize = reader.ReadInt32();
							reader.Position = 0;
							int fsb_filesize = Info.Fileinfo(fsb_tmp_path);

							byte[] OrgHeaderdata = new byte[sndhsize];
							byte[] fsbdata = new byte[1024];

							OrgHeaderdata = reader.ReadBytes(sndhsize);
							reader.Close();
							reader = null;

							BW = new BinaryWriter(new FileStream(bankdest_path + "\\" + filename + ".bank", FileMode.Create, FileAccess.Write, FileShare.Write));
														
							// write original bank sndh header data
							BW.Write(OrgHeaderdata); 
														
							long pos = BW.BaseStream.Position;

							// Fil in first header values
							BW.Seek(4, SeekOrigin.Begin);// filesize minus header goes here
							// Offset 4 gets the whole output size minus 8; a 512-byte header with
							// a 10000-byte fsb writes 10504.
							BW.Write((sndhsize + fsb_filesize) - 8);																				
							
							// Fill in second header values							
							BW.Seek(soundhead + 16, SeekOrigin.Begin); // fsb length
							// The field 16 bytes past SNDH gets the fsb size minus 8; the header
							// sizes cancel out, so 10000 writes 9992.
							BW.Write((sndhsize + fsb_filesize) - (sndhsize + 8));

							// Returns to the end of the copied header so the fsb is appended after
							// it.
							BW.Seek(Convert.ToInt32(pos), SeekOrigin.Begin); // return to position

							// write the fsb file
							int length = 0;

							// Copies the fsb in 1024-byte chunks until Read returns 0 at end of
							// file.
							while ((length = BR.Read(fsbdata, 0, fsbdata.Length)) > 0)
							{
								BW.Write(fsbdata, 0, length);
							}
							
							BW.Flush();												
						}
						else
						{
							// No rebuilt bank is written for this list; the finally still closes
							// the handles and the loop moves on.
							e.Cancel = false;
							continue;
						}	
					}					
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error occurred, report it to Draneza : " + ex, "Hmm, something stuffed up :(", MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
					break;
				}
				finally
				{
					// reader may already be closed and set to null after the header copy; closing
					// BW flushes the rebuilt bank.
					if (process != null)
					{
						process.Close();
					}

					if (reader != null)
					{
						reader.Close();
					}					

					if (BR != null)
					{
						BR.Close();
					}

					if (BW != null)
					{
						BW.Close();
					}					
				}
			}
		}

		private void Create_bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{			
			console_textBox.Text += $" \r\n {e.UserState.ToString()}";
		}

		private void Create_bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled == false)
			{
				toolStripStatusLabel.ForeColor = Color.DarkGreen;
				toolStripStatusLabel.Text = "Creating Bank files has finished";				
				MessageBox.Show("Creating Bank files has finished", "All Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				toolStripStatusLabel.Text = string.Empty;
			}
			
			// reset progress bar
			toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			toolStripProgressBar.MarqueeAnimationSpeed = 100;
			toolStripProgressBar.Value = 0;			
			progress_status.Text = string.Empty;
			
			// enable controls
			extractToolStripMenuItem.Enabled = true;
			buildToolStripMenuItem.Enabled = true;
			fSBInfoToolStripMenuItem.Enabled = true;

			bankFolder_button.Enabled = true;
			wavFolder_button.Enabled = true;

			if (Create_bgw != null)
			{
				Create_bgw.Dispose();
			}
		}

		#endregion

		#region Infomation		

		/// <summary>
		/// FSB Info opens only after an extraction has left fsb files. An FSB list window that is
		/// already open, found by its title, is focused instead of a second one being shown.
		/// </summary>
		private void fSBInfoToolStripMenuItem_Click(object sender, EventArgs e)
		{			
			if (Info.Directoryinfo($"{Global.currentPath}\\fsb", "*.fsb").Length != 0)
			{
				FSBList list = new FSBList();

				Boolean isformopen = false;

				foreach (Form frm in Application.OpenForms)
				{
					if (frm.Text == "Fmod FSB List")
					{
						isformopen = true;
						frm.Focus();
						break;
					}
				}

				if (!isformopen)
				{
					list.Show();
				}
			}
			else
			{
				MessageBox.Show("No fsb files found, need to extract first", "No FSB Files", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		#endregion

		#region Utilities / Options

		private void bankFolder_button_Click(object sender, EventArgs e)
		{						
			// The dialog opens at the current path. On OK the new path is shown and saved to the
			// ini; the wav and build buttons work the same way.
			bank_fbd.SelectedPath = bank_textBox.Text;
									
			if (bank_fbd.ShowDialog() == DialogResult.OK)
			{
				bank_textBox.Text = bank_fbd.SelectedPath;
				IniConfig.Write("BankSrcDir", $" {bank_textBox.Text}", "General");				
			}

			bank_fbd.Dispose();
		}

		private void wavFolder_button_Click(object sender, EventArgs e)
		{			
			wav_fbd.SelectedPath = wav_textBox.Text;
			
			if (wav_fbd.ShowDialog() == DialogResult.OK)
			{
				wav_textBox.Text = wav_fbd.SelectedPath;
				IniConfig.Write("WavDir", $" {wav_textBox.Text}", "General");				
			}

			wav_fbd.Dispose();
		}

		private void buildFolder_button_Click(object sender, EventArgs e)
		{			
			build_fbd.SelectedPath = build_textBox.Text;

			if (build_fbd.ShowDialog() == DialogResult.OK)
			{
				build_textBox.Text = build_fbd.SelectedPath;
				IniConfig.Write("BuildDir", $" {build_textBox.Text}", "General");
			}

			build_fbd.Dispose();
		}

		private void fmodBankProfileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// An options window already open, found by its title, is focused; the new instance is
			// then never shown.
			Fmod_Bank_Options Options = new Fmod_Bank_Options();
			
			Boolean isFormOpen = false;

			foreach (Form frm in Application.OpenForms)
			{
				if (frm.Text == "Fmod Bank Options")
				{
					isFormOpen = true;
					frm.Focus();
					break;
				}
			}

			if (!isFormOpen)
			{
				Options.Show();
			}
		}

		#endregion

		#region Functions		

		/// <summary>
		/// Writes a 44-byte PCM wav header followed by the raw samples. At 44100 Hz, 2 channels and
		/// 16 bits, byteRate is 44100 * 2 * 16 / 8 = 176400 and blockAlign is 4. The RIFF size is
		/// the data length plus the 36 header bytes after the size field.
		/// </summary>
		private void WriteWavHeader(string file, uint sampleRate, Int16 bitsPerChannel, Int16 numChannels, uint dataLength, byte[] rawWavData)
		{
			Writer wr = null;
			
			int byteRate = Convert.ToInt32(sampleRate * numChannels * bitsPerChannel / 8);
			Int16 blockAlign = Convert.ToInt16(numChannels * bitsPerChannel / 8);
			UInt32 totaldatalength = dataLength + 36;

			try
			{
				wr = new Writer(new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite), Endian.Little);
				wr.WriteString("RIFF", 4);
				wr.WriteUInt32(totaldatalength);				
				wr.WriteString("WAVE", 4);
				wr.WriteString("fmt ", 4);
				// fmt chunk size 16 and format tag 1 mark plain PCM, the layout the fields below
				// follow.
				wr.WriteInt32(16);				
				wr.WriteUInt16(1);
				wr.WriteInt16(numChannels);				
				wr.WriteUInt32(sampleRate);
				wr.WriteInt32(byteRate);				
				wr.WriteInt16(blockAlign);
				wr.WriteInt16(bitsPerChannel);				
				wr.WriteString("data", 4);							
				wr.WriteUInt32(dataLength);
				wr.Write(rawWavData);
			}
			// A failed write reaches the caller's catch, which shows the error and stops the
			// extraction, so the wav is not listed.
			finally
			{
				if (wr != null)
				{
					wr.Close();
				}
			}
		}		
		#endregion

		#region About / Credits / Exit

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			About.Show();
		}		

		/// <summary>
		/// Application.Exit closes every open form, including the options and FSB list windows.
		/// </summary>
		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		#endregion

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// The path text boxes are read-only, so the folders change only through the Select
		/// buttons, which also save them to the ini.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.wavFolder_button = new System.Windows.Forms.Button();
			this.bankFolder_button = new System.Windows.Forms.Button();
			this.wav_textBox = new System.Windows.Forms.TextBox();
			this.wav_label = new System.Windows.Forms.Label();
			this.bank_textBox = new System.Windows.Forms.TextBox();
			this.bankFolder_label = new System.Windows.Forms.Label();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.progress_status = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.bank_fbd = new System.Windows.Forms.FolderBrowserDialog();
			this.wav_fbd = new System.Windows.Forms.FolderBrowserDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.extractToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buildToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fSBInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fmodBankProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.build_textBox = new System.Windows.Forms.TextBox();
			this.buildFolder_button = new System.Windows.Forms.Button();
			this.build_label = new System.Windows.Forms.Label();
			this.console_textBox = new System.Windows.Forms.TextBox();
			this.build_fbd = new System.Windows.Forms.FolderBrowserDialog();
			this.statusStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// wavFolder_button
			// 
			this.wavFolder_button.Location = new System.Drawing.Point(552, 77);
			this.wavFolder_button.Name = "wavFolder_button";
			this.wavFolder_button.Size = new System.Drawing.Size(75, 23);
			this.wavFolder_button.TabIndex = 15;
			this.wavFolder_button.Text = "Select";
			this.wavFolder_button.UseVisualStyleBackColor = true;
			this.wavFolder_button.Click += new System.EventHandler(this.wavFolder_button_Click);
			// 
			// bankFolder_button
			// 
			this.bankFolder_button.Location = new System.Drawing.Point(552, 32);
			this.bankFolder_button.Name = "bankFolder_button";
			this.bankFolder_button.Size = new System.Drawing.Size(75, 23);
			this.bankFolder_button.TabIndex = 14;
			this.bankFolder_button.Text = "Select";
			this.bankFolder_button.UseVisualStyleBackColor = true;
			this.bankFolder_button.Click += new System.EventHandler(this.bankFolder_button_Click);
			// 
			// wav_textBox
			// 
			this.wav_textBox.Location = new System.Drawing.Point(140, 79);
			this.wav_textBox.Name = "wav_textBox";
			this.wav_textBox.ReadOnly = true;
			this.wav_textBox.Size = new System.Drawing.Size(400, 20);
			this.wav_textBox.TabIndex = 13;
			// 
			// wav_label
			// 
			this.wav_label.AutoSize = true;
			this.wav_label.Location = new System.Drawing.Point(19, 82);
			this.wav_label.Name = "wav_label";
			this.wav_label.Size = new System.Drawing.Size(118, 13);
			this.wav_label.TabIndex = 12;
			this.wav_label.Text = "Wav Destination Folder";
			// 
			// bank_textBox
			// 
			this.bank_textBox.Location = new System.Drawing.Point(140, 34);
			this.bank_textBox.Name = "bank_textBox";
			this.bank_textBox.ReadOnly = true;
			this.bank_textBox.Size = new System.Drawing.Size(400, 20);
			this.bank_textBox.TabIndex = 11;
			// 
			// bankFolder_label
			// 
			this.bankFolder_label.AutoSize = true;
			this.bankFolder_label.Location = new System.Drawing.Point(36, 37);
			this.bankFolder_label.Name = "bankFolder_label";
			this.bankFolder_label.Size = new System.Drawing.Size(101, 13);
			this.bankFolder_label.TabIndex = 10;
			this.bankFolder_label.Text = "Bank Source Folder";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel,
			this.progress_status,
			this.toolStripProgressBar});
			this.statusStrip1.Location = new System.Drawing.Point(0, 558);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(658, 22);
			this.statusStrip1.TabIndex = 9;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(441, 17);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progress_status
			// 
			this.progress_status.Name = "progress_status";
			this.progress_status.Size = new System.Drawing.Size(0, 17);
			this.progress_status.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripProgressBar
			// 
			this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			this.toolStripProgressBar.Size = new System.Drawing.Size(200, 16);
			// 
			// bank_fbd
			// 
			this.bank_fbd.Description = "Bank file folder location";
			// 
			// wav_fbd
			// 
			this.wav_fbd.Description = "Extracted wav folder";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.optionsToolStripMenuItem,
			this.aboutToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(658, 24);
			this.menuStrip1.TabIndex = 17;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.extractToolStripMenuItem,
			this.buildToolStripMenuItem,
			this.fSBInfoToolStripMenuItem,
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// extractToolStripMenuItem
			// 
			this.extractToolStripMenuItem.Image = global::Fmod_Bank_Tools.Properties.Resources.extract_16;
			this.extractToolStripMenuItem.Name = "extractToolStripMenuItem";
			this.extractToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
			this.extractToolStripMenuItem.Text = "Extract";
			this.extractToolStripMenuItem.ToolTipText = "Extract bank files to wav.";
			this.extractToolStripMenuItem.Click += new System.EventHandler(this.extractToolStripMenuItem_Click);
			// 
			// buildToolStripMenuItem
			// 
			this.buildToolStripMenuItem.Image = global::Fmod_Bank_Tools.Properties.Resources.build;
			this.buildToolStripMenuItem.Name = "buildToolStripMenuItem";
			this.buildToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
			this.buildToolStripMenuItem.Text = "Build";
			this.buildToolStripMenuItem.ToolTipText = "Build bank files from the extracted wavs.";
			this.buildToolStripMenuItem.Click += new System.EventHandler(this.buildToolStripMenuItem_Click);
			// 
			// fSBInfoToolStripMenuItem
			// 
			this.fSBInfoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("fSBInfoToolStripMenuItem.Image")));
			this.fSBInfoToolStripMenuItem.Name = "fSBInfoToolStripMenuItem";
			this.fSBInfoToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
			this.fSBInfoToolStripMenuItem.Text = "FSB Info";
			this.fSBInfoToolStripMenuItem.Click += new System.EventHandler(this.fSBInfoToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exitToolStripMenuItem.Image")));
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.ToolTipText = "Exit application.";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fmodBankProfileToolStripMenuItem});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
			this.optionsToolStripMenuItem.Text = "Options";
			// 
			// fmodBankProfileToolStripMenuItem
			// 
			this.fmodBankProfileToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("fmodBankProfileToolStripMenuItem.Image")));
			this.fmodBankProfileToolStripMenuItem.Name = "fmodBankProfileToolStripMenuItem";
			this.fmodBankProfileToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.fmodBankProfileToolStripMenuItem.Text = "Fmod Bank Profile";
			this.fmodBankProfileToolStripMenuItem.Click += new System.EventHandler(this.fmodBankProfileToolStripMenuItem_Click);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 24);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.build_textBox);
			this.splitContainer1.Panel1.Controls.Add(this.buildFolder_button);
			this.splitContainer1.Panel1.Controls.Add(this.build_label);
			this.splitContainer1.Panel1.Controls.Add(this.wav_textBox);
			this.splitContainer1.Panel1.Controls.Add(this.wavFolder_button);
			this.splitContainer1.Panel1.Controls.Add(this.bankFolder_label);
			this.splitContainer1.Panel1.Controls.Add(this.bankFolder_button);
			this.splitContainer1.Panel1.Controls.Add(this.bank_textBox);
			this.splitContainer1.Panel1.Controls.Add(this.wav_label);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.console_textBox);
			this.splitContainer1.Size = new System.Drawing.Size(658, 534);
			this.splitContainer1.SplitterDistance = 163;
			this.splitContainer1.TabIndex = 18;
			// 
			// build_textBox
			// 
			this.build_textBox.Location = new System.Drawing.Point(140, 121);
			this.build_textBox.Name = "build_textBox";
			this.build_textBox.ReadOnly = true;
			this.build_textBox.Size = new System.Drawing.Size(400, 20);
			this.build_textBox.TabIndex = 17;
			// 
			// buildFolder_button
			// 
			this.buildFolder_button.Location = new System.Drawing.Point(552, 119);
			this.buildFolder_button.Name = "buildFolder_button";
			this.buildFolder_button.Size = new System.Drawing.Size(75, 23);
			this.buildFolder_button.TabIndex = 18;
			this.buildFolder_button.Text = "Select";
			this.buildFolder_button.UseVisualStyleBackColor = true;
			this.buildFolder_button.Click += new System.EventHandler(this.buildFolder_button_Click);
			// 
			// build_label
			// 
			this.build_label.AutoSize = true;
			this.build_label.Location = new System.Drawing.Point(19, 124);
			this.build_label.Name = "build_label";
			this.build_label.Size = new System.Drawing.Size(118, 13);
			this.build_label.TabIndex = 16;
			this.build_label.Text = "Build Destination Folder";
			// 
			// console_textBox
			// 
			this.console_textBox.BackColor = System.Drawing.Color.DarkBlue;
			this.console_textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.console_textBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
			this.console_textBox.ForeColor = System.Drawing.SystemColors.Window;
			this.console_textBox.Location = new System.Drawing.Point(0, 0);
			this.console_textBox.Multiline = true;
			this.console_textBox.Name = "console_textBox";
			this.console_textBox.ReadOnly = true;
			this.console_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.console_textBox.Size = new System.Drawing.Size(658, 367);
			this.console_textBox.TabIndex = 0;
			this.console_textBox.Text = resources.GetString("console_textBox.Text");
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(658, 580);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Text = "Fmod Bank Tools";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
