/*
 * Calls the FSBank wrapper directly with the test wavs and checks its rules. Build before Init
 * fails with NOTINITIALIZED. A missing file fails the build and queues a FAILED progress item
 * naming the file, unless Init was given IGNOREERRORS. A build with no output file keeps the fsb
 * in memory allocated through the registered callbacks, and Release frees all of it. Each
 * successful build must equal the stored test.fsb.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FsBank;
using Xunit;

namespace Fmod_Bank_Tools.Tests
{
	public class FsBankTests
	{
		private static readonly string Output = Path.Combine(Window.AppDir, "built.fsb");
		private static readonly byte[] TestFsb = File.ReadAllBytes(Path.Combine(Window.AppDir, "data", "test.fsb"));

		/// <summary>A sound for each wav of the test data: a native array of one native path.</summary>
		private static FSBANK_SUBSOUND[] SubSounds(params string[] wavs)
		{
			return wavs.Select(wav =>
			{
				// Room for one pointer, filled with the ANSI copy of the path, which gives the
				// native array of names that numFileNames = 1 counts.
				IntPtr fileNames = Marshal.AllocHGlobal(IntPtr.Size);
				Marshal.WriteIntPtr(fileNames, Marshal.StringToHGlobalAnsi(Path.Combine(Window.AppDir, "data", wav)));
				return new FSBANK_SUBSOUND { fileNames = fileNames, numFileNames = 1 };
			}).ToArray();
		}

		private static FSBANK_RESULT Build(FSBANK_SUBSOUND[] subSounds, string output)
		{
			// Every build here uses Vorbis at quality 82 and default flags; only the sounds and
			// the output path vary.
			return FSBank.Build(subSounds, (uint)subSounds.Length, FSBANK_FORMAT.FSBANK_FORMAT_VORBIS, FSBANK_BUILDFLAGS.FSBANK_BUILD_DEFAULT, 82, null, output);
		}

		[Fact]
		public void BuildWritesAnFsbOfTheWavsAfterInit()
		{
			File.Delete(Output);
			FSBANK_SUBSOUND[] subSounds = SubSounds("beep.wav", "hum.wav");
			// Build without Init must fail and leave no output file behind.
			Assert.Equal(FSBANK_RESULT.FSBANK_ERR_NOTINITIALIZED, Build(subSounds, Output));
			Assert.False(File.Exists(Output));

			Assert.Equal(FSBANK_RESULT.FSBANK_OK, FSBank.Init(FSBANK_FSBVERSION.FSBANK_FSBVERSION_FSB5, FSBANK_INITFLAGS.FSBANK_INIT_NORMAL, 1, null));
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, Build(subSounds, Output));
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, FSBank.Release());
			Assert.Equal(TestFsb, File.ReadAllBytes(Output));
		}

		[Fact]
		public void AMissingWavFailsTheBuildUnlessErrorsAreIgnored()
		{
			File.Delete(Output);
			FSBANK_SUBSOUND[] subSounds = SubSounds("missing.wav", "beep.wav");
			FSBank.Init(FSBANK_FSBVERSION.FSBANK_FSBVERSION_FSB5, FSBANK_INITFLAGS.FSBANK_INIT_NORMAL, 1, null);
			// The first sound's file is absent, so without IGNOREERRORS the whole build fails and
			// nothing is written.
			Assert.Equal(FSBANK_RESULT.FSBANK_ERR_FILE_NOTFOUND, Build(subSounds, Output));
			Assert.False(File.Exists(Output));

			FSBANK_PROGRESSITEM item;
			// The failure is queued as a progress item whose stateData points at a
			// FSBANK_STATEDATA_FAILED record holding the code and the text.
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, FSBank.FetchNextProgressItem(out item));
			Assert.Equal(FSBANK_STATE.FSBANK_STATE_FAILED, item.state);
			FSBANK_STATEDATA_FAILED failed = (FSBANK_STATEDATA_FAILED)Marshal.PtrToStructure(item.stateData, typeof(FSBANK_STATEDATA_FAILED));
			Assert.Equal(FSBANK_RESULT.FSBANK_ERR_FILE_NOTFOUND, failed.errorCode);
			Assert.Contains("missing.wav", failed.errorString);
			// The item is released before the next fetch, which here yields an item with
			// subSoundIndex -1.
			FSBank.ReleaseProgressItem(ref item);
			FSBank.FetchNextProgressItem(out item);
			Assert.Equal(-1, item.subSoundIndex);
			FSBank.Release();

			FSBank.Init(FSBANK_FSBVERSION.FSBANK_FSBVERSION_FSB5, FSBANK_INITFLAGS.FSBANK_INIT_IGNOREERRORS, 1, null);
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, Build(subSounds, Output));
			FSBank.Release();
			// The int32 at byte 8 of an FSB5 header is the subsound count; with the missing wav
			// skipped, only beep remains, so it is 1.
			Assert.Equal(1, BitConverter.ToInt32(File.ReadAllBytes(Output), 8));
		}

		[Fact]
		public void BuildWithoutOutputFileKeepsTheFsbInMemoryFromTheCallbacks()
		{
			int blocks = 0;
			// The callbacks count live blocks, so the test can see that Release frees every one.
			FSBANK_MEMORY_ALLOC_CALLBACK alloc = (size, type, source) => { blocks++; return Marshal.AllocHGlobal((int)size); };
			FSBANK_MEMORY_FREE_CALLBACK free = (ptr, type, source) => { blocks--; Marshal.FreeHGlobal(ptr); };
			// The callbacks must be registered before Init; once Init has run, a second Initialize
			// returns FSBANK_ERR_IGNORED.
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, Memory.Initialize(IntPtr.Zero, 0, alloc, null, free, 0));
			FSBank.Init(FSBANK_FSBVERSION.FSBANK_FSBVERSION_FSB5, FSBANK_INITFLAGS.FSBANK_INIT_NORMAL, 1, null);
			Assert.Equal(FSBANK_RESULT.FSBANK_ERR_IGNORED, Memory.Initialize(IntPtr.Zero, 0, null, null, null, 0));

			// A null output path keeps the built fsb in memory, which FetchFSBMemory then copies
			// into the buffer.
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, Build(SubSounds("beep.wav", "hum.wav"), null));
			IntPtr buffer = Marshal.AllocHGlobal(TestFsb.Length);
			Assert.Equal(FSBANK_RESULT.FSBANK_OK, Memory.FetchFSBMemory(buffer, (uint)TestFsb.Length));
			byte[] fsb = new byte[TestFsb.Length];
			Marshal.Copy(buffer, fsb, 0, fsb.Length);
			Assert.Equal(TestFsb, fsb);
			uint current, maximum;
			Memory.GetStats(out current, out maximum);
			// current must cover at least the fsb, the peak must be at least current, and some
			// block must have come through the callback.
			Assert.True(current >= TestFsb.Length && maximum >= current && blocks > 0);

			FSBank.Release();
			Memory.GetStats(out current, out maximum);
			Assert.Equal(0u, current);
			// Zero blocks means every allocation made through the callback was freed by Release.
			Assert.Equal(0, blocks);
			Memory.Initialize(IntPtr.Zero, 0, null, null, null, 0);
			// KeepAlive holds both delegates until here, so the collector cannot reclaim them
			// while native code may still call them.
			GC.KeepAlive(alloc);
			GC.KeepAlive(free);
		}
	}
}
