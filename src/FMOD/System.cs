/*
 * Forwards init, sound creation, close and release on a native system handle to the native library
 * and hands back each result code unchanged. createSound is the only method that builds a managed
 * object: it wraps the returned handle in a Sound only when the result is RESULT.OK.
 */
using System;
using System.Runtime.InteropServices;

namespace FMOD {
	/// <summary>
	/// Wraps a native system handle made by Factory.System_Create; sounds are created through it.
	/// </summary>
	public class System {
		/// <summary>
		/// Set once by the constructor and passed as the first argument of every native call;
		/// nothing here clears it after close or release.
		/// </summary>
		private IntPtr handle;

		public System(IntPtr raw) {
			handle = raw;
		}
		#region API Functions
		[DllImport(VERSION.dll, EntryPoint = "FMOD_System_Init")]
		private static extern RESULT FMOD_System_Init(IntPtr system, int maxchannels, INITFLAGS flags, IntPtr extradriverdata);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_System_CreateSound")]
		private static extern RESULT FMOD_System_CreateSound(IntPtr system, string name, MODE mode, IntPtr exinfo, out IntPtr sound);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_System_Close")]
		private static extern RESULT FMOD_System_Close(IntPtr system);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_System_Release")]
		private static extern RESULT FMOD_System_Release(IntPtr system);
		#endregion API Functions
		#region Wrapper
		public RESULT init(int maxchannels, INITFLAGS flags, IntPtr extradriverdata) {
			return FMOD_System_Init(handle, maxchannels, flags, extradriverdata);
		}
		/// <summary>
		/// As Factory.System_Create, sound stays null when the native call fails.
		/// </summary>
		public RESULT createSound(string name, MODE mode, out Sound sound) {
			// Assigned before the call so the out parameter is set on every path, and a failed
			// call leaves it null instead of wrapping whatever handle came back.
			sound = null;
			IntPtr soundraw;
			// IntPtr.Zero passes no extra create info, so the native call works from the name and
			// mode alone.
			RESULT result = FMOD_System_CreateSound(handle, name, mode, IntPtr.Zero, out soundraw);
			if (result != RESULT.OK) {
				return result;
			}
			sound = new Sound(soundraw);
			return result;
		}
		public RESULT close() {
			return FMOD_System_Close(handle);
		}
		public RESULT release() {
			return FMOD_System_Release(handle);
		}
		#endregion
	}
}
