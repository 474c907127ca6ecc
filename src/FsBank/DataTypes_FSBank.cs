using System;
using System.Runtime.InteropServices;

namespace FsBank {
	/// <summary>
	/// <p>Structure representing the flags passed to the FSBANK_CB_FAILED callback.</p>
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FSBANK_STATEDATA_FAILED {
		/// <summary>A unique non-zero code mapping to a string error i.e. (FSBANK_ERR_FILE_NOTFOUND).</summary>
		public FSBANK_RESULT errorCode;
		/// <summary><p>Private string, can only be accessed externally with _this.errorString.</p></summary>
		private IntPtr errorString_Internal;
		/// <summary>String get function, extracts an internal pointer as an ANSI string.</summary>
		public string errorString {
			// Marshal.PtrToStringAnsi returns null when the pointer is zero, so callers should be
			// ready for a null message.
			get {
				return Marshal.PtrToStringAnsi(this.errorString_Internal);
			}
		}
	}
	/// <summary>
	/// <p>Structure representing the flags passed to the FSBANK_CB_WARNING callback.</p>
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FSBANK_STATEDATA_WARNING {
		/// <summary>A unique non-zero code mapping to a string warning.</summary>
		public FSBANK_RESULT warnCode;
		/// <summary><p>Private string, can only be accessed externally with _this.warningString.</p></summary>
		private IntPtr warningString_Internal;
		/// <summary>String get function, extracts an internal pointer as an ANSI string.</summary>
		public string warningString {
			get {
				// The pointer is read each time the property is accessed, so it should only be
				// read while the native side still owns a live string.
				return Marshal.PtrToStringAnsi(this.warningString_Internal);
			}
		}
	}
}
