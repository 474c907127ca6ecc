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
	/// <summary>Result codes of every FSBank call.</summary>
	public enum FSBANK_RESULT : int {
		FSBANK_OK = 0,
		FSBANK_ERR_CANCELLED = 1,
		FSBANK_ERR_FILE_NOTFOUND = 2,
		FSBANK_ERR_IGNORED = 3,
		FSBANK_ERR_INVALID_BUFFER = 4,
		FSBANK_ERR_INVALID_FORMAT = 5,
		FSBANK_ERR_INVALID_LENGTH = 6,
		FSBANK_ERR_NOTINITIALIZED = 7,
	}
	public enum FSBANK_FSBVERSION : int {
		FSBANK_FSBVERSION_FSB5 = 0,
	}
	[Flags]
	public enum FSBANK_INITFLAGS : uint {
		FSBANK_INIT_NORMAL = 0x00000000,
		/// <summary>A sound whose file cannot be read is left out, and the rest are built.</summary>
		FSBANK_INIT_IGNOREERRORS = 0x00000001,
	}
	[Flags]
	public enum FSBANK_BUILDFLAGS : uint {
		FSBANK_BUILD_DEFAULT = 0x00000000,
	}
	/// <summary>The encoder's formats, one for each that the options window offers.</summary>
	public enum FSBANK_FORMAT : int {
		FSBANK_FORMAT_PCM = 0,
		FSBANK_FORMAT_VORBIS,
		FSBANK_FORMAT_FADPCM,
	}
	/// <summary>
	/// One sound of a build: fileNames is a native array of numFileNames zero-terminated paths.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FSBANK_SUBSOUND {
		public IntPtr fileNames;
		public uint numFileNames;
		public FSBANK_BUILDFLAGS overrideFlags;
		public uint overrideQuality;
		public float desiredSampleRate;
		public float percentOptimizedRate;
	}
	public enum FSBANK_STATE : int {
		FSBANK_STATE_DECODING,
		FSBANK_STATE_ANALYSING,
		FSBANK_STATE_PREPROCESSING,
		FSBANK_STATE_ENCODING,
		FSBANK_STATE_WRITING,
		FSBANK_STATE_FINISHED,
		FSBANK_STATE_FAILED,
		FSBANK_STATE_WARNING,
	}
	/// <summary>
	/// The progress of one sound. stateData points at an FSBANK_STATEDATA_FAILED or
	/// FSBANK_STATEDATA_WARNING for those states, and is zero for the others.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FSBANK_PROGRESSITEM {
		public int subSoundIndex;
		public int threadIndex;
		public FSBANK_STATE state;
		public IntPtr stateData;
	}
	public delegate IntPtr FSBANK_MEMORY_ALLOC_CALLBACK(uint size, uint type, FMOD.StringWrapper sourceStr);
	public delegate IntPtr FSBANK_MEMORY_REALLOC_CALLBACK(IntPtr ptr, uint size, uint type, FMOD.StringWrapper sourceStr);
	public delegate void FSBANK_MEMORY_FREE_CALLBACK(IntPtr ptr, uint type, FMOD.StringWrapper sourceStr);
}
