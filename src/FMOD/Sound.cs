using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FMOD {
	/// <summary>
	/// Wraps a native sound handle: a sound made by System.createSound, or one of its subsounds.
	/// </summary>
	public class Sound {
		private IntPtr handle;

		public Sound(IntPtr raw) {
			handle = raw;
		}
		#region API Functions
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetNumSubSounds")]
		private static extern RESULT FMOD_Sound_GetNumSubSounds(IntPtr sound, out int numsubsounds);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetSubSound")]
		private static extern RESULT FMOD_Sound_GetSubSound(IntPtr sound, int index, out IntPtr subsound);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_SeekData")]
		private static extern RESULT FMOD_Sound_SeekData(IntPtr sound, uint pcm);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetDefaults")]
		private static extern RESULT FMOD_Sound_GetDefaults(IntPtr sound, out float frequency, out int priority);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetFormat")]
		private static extern RESULT FMOD_Sound_GetFormat(IntPtr sound, out SOUND_TYPE type, out SOUND_FORMAT format, out int channels, out int bits);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetLength")]
		private static extern RESULT FMOD_Sound_GetLength(IntPtr sound, out uint length, TIMEUNIT lengthtype);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_GetName")]
		private static extern RESULT FMOD_Sound_GetName(IntPtr sound, StringBuilder name, int namelen);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_ReadData")]
		private static extern RESULT FMOD_Sound_ReadData(IntPtr sound, IntPtr buffer, uint length, out uint read);
		[DllImport(VERSION.dll, EntryPoint = "FMOD_Sound_Release")]
		private static extern RESULT FMOD_Sound_Release(IntPtr sound);
		#endregion API Functions
		#region Wrapper
		public RESULT getNumSubSounds(out int numsubsounds) {
			return FMOD_Sound_GetNumSubSounds(handle, out numsubsounds);
		}
		/// <summary>
		/// subsound stays null when the native call fails.
		/// </summary>
		public RESULT getSubSound(int index, out Sound subsound) {
			subsound = null;
			IntPtr subsoundraw;
			RESULT result = FMOD_Sound_GetSubSound(handle, index, out subsoundraw);
			if (result != RESULT.OK) {
				return result;
			}
			subsound = new Sound(subsoundraw);
			return result;
		}
		/// <summary>
		/// pcm is a position in sample frames.
		/// </summary>
		public RESULT seekData(uint pcm) {
			return FMOD_Sound_SeekData(handle, pcm);
		}
		public RESULT getDefaults(out float frequency, out int priority) {
			return FMOD_Sound_GetDefaults(handle, out frequency, out priority);
		}
		public RESULT getFormat(out SOUND_TYPE type, out SOUND_FORMAT format, out int channels, out int bits) {
			return FMOD_Sound_GetFormat(handle, out type, out format, out channels, out bits);
		}
		public RESULT getLength(out uint length, TIMEUNIT lengthtype) {
			return FMOD_Sound_GetLength(handle, out length, lengthtype);
		}
		/// <summary>
		/// The name is cut to namelen - 1 characters; name needs at least that capacity.
		/// </summary>
		public RESULT getName(StringBuilder name, int namelen) {
			return FMOD_Sound_GetName(handle, name, namelen);
		}
		/// <summary>
		/// Reads PCM bytes from the current position into buffer, which holds at least length bytes.
		/// </summary>
		public RESULT readData(IntPtr buffer, uint length, out uint read) {
			return FMOD_Sound_ReadData(handle, buffer, length, out read);
		}
		public RESULT release() {
			return FMOD_Sound_Release(handle);
		}
		#endregion
	}
}
