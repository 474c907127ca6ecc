using System;
using System.Runtime.InteropServices;

namespace FMOD {
	/// <summary>
	/// <description>Constants for FMOD.VERSION</description>
	/// </summary>
	public class VERSION {
		public const int number = 0x00010815;
		public const string dll = ".\\Fmod\\fmod";
	}
	/// <summary>
	/// <description>Constants for FMOD.CONSTANTS</description>
	/// </summary>
	public class CONSTANTS {
		/// <summary>
		/// 32 per sub bank max
		/// </summary>
		public const int MAX_CHANNEL_WIDTH = 32;
		/// <summary>
		/// Maximum number of listeners supported
		/// </summary>
		public const int MAX_LISTENERS = 8;
	}
	/// <summary>
	/// Holds a pointer to a zero-terminated UTF-8 string owned by native code; it converts to a
	/// managed string only when cast.
	/// </summary>
	public struct StringWrapper {
		private IntPtr nativeUtf8Ptr;
		public static implicit operator string (StringWrapper fstring) {
			// A zero pointer gives an empty string rather than null, so callers never need a null
			// check.
			if (fstring.nativeUtf8Ptr == IntPtr.Zero) {
				return "";
			}

			// Get the length.
			int length = 0;
			// Counts bytes up to the terminating zero; this is a byte count, not a character
			// count, because UTF-8 characters can span several bytes.
			while (Marshal.ReadByte(fstring.nativeUtf8Ptr, length) != 0) { length++; }

			// Create an array to receive the bytes.
			if (length > 0) {
				byte[] buffer = new byte[length];
				Marshal.Copy(fstring.nativeUtf8Ptr, buffer, 0, length);
				// Decoding runs over the copied buffer, so the result does not depend on the
				// native memory staying alive afterwards.
				return (global::System.Text.Encoding.UTF8.GetString(buffer, 0, length));
			} else {
				return "";
			}
		}
	}
	/// <summary>
	/// <description>Result codes of every FMOD call</description>
	/// </summary>
	public enum RESULT : int {
		OK = 0,
		ERR_FILE_BAD = 13,
		ERR_FILE_EOF = 16,
		ERR_FILE_NOTFOUND = 18,
		ERR_FORMAT = 19,
		ERR_INVALID_HANDLE = 30,
		ERR_INVALID_PARAM = 31,
		ERR_MEMORY = 38,
	}
	[Flags]
	public enum INITFLAGS : uint {
		NORMAL = 0x00000000,
	}
	[Flags]
	public enum MODE : uint {
		/// <summary>Decompress at runtime, streaming from the source provided.</summary>
		CREATESTREAM = 0x00000080,
	}
	[Flags]
	public enum TIMEUNIT : uint {
		/// <summary>Bytes, related to PCM samples * channels * datawidth (ie 16bit = 2 bytes).</summary>
		PCMBYTES = 0x00000004,
	}
	public enum SOUND_FORMAT : int {
		NONE,
		PCM8,
		PCM16,
		PCM24,
		PCM32,
		PCMFLOAT,
	}
	public enum SOUND_TYPE : int {
		UNKNOWN = 0,
		FSB = 5,
	}
}
