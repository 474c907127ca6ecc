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
}
