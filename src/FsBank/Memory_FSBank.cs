using System;
using System.Runtime.InteropServices;

namespace FsBank {
	/// <summary>
	/// Thin public wrappers over the native memory entry points; each returns the native result
	/// code unchanged and throws nothing of its own.
	/// </summary>
	public class Memory {
		/// <summary>Allows the memory for FSBank functions to come from the specified allocation callbacks</summary>
		/// <param name="poolmem">[in] Pointer to a user allocated memory region. If NULL then fsbank will use the supplied callbacks for it's memory needs</param>
		/// <param name="poollen">[in] Length in bytes of the user allocated memory region. Fsbank will not use more than this amount of memory</param>
		/// <param name="useralloc">[in] User supplied memory allocation callback. If NULL then malloc will be used</param>
		/// <param name="userrealloc">[in] User supplied reallocation callback. If NULL then realloc will be used</param>
		/// <param name="userfree">[in] User supplied free callback. If NULL then free will be used</param>
		/// <param name="memtypeflags">[in] Specifies which memory allocation types the callbacks will be used for</param>
		/// <retval>FSBANK_OK</retval>
		/// <retval>FSBANK_ERR_IGNORED - Fsbank has already been initialized therefore the call was ignored, this is ok if this was your intent.</retval>
		/// <remarks>
		/// <p>
		/// If the first three arguments are NULL and 0 with memtypeflags set to FSBANK_INIT_MEMTYPE_USER_LARGEBLOCKSONLY then
		/// <ul>
		/// <li>FMOD Ex will use FMODs standard method of memory allocation for low level memory and the callbacks for larger blocks of memory which is 
		/// thread safe</li>
		/// </ul>
		/// This is what I suggest most people do is use their own large block memory callbacks and work out a good size that is RT safe for the rest
		/// If they are non null then you would need to make them thread safe.
		/// </p>
		/// <p>
		/// <p>
		/// If the first two arguments are null and 0 then everything is allocated from the callbacks given
		/// <ul>
		/// <li>Fsbank will use user memory for internal memory allocations and stack based memory allocations for medium and small blocks</li>
		/// </ul>
		/// This is great for memory confined systems.
		/// </p>
		/// <p>
		/// If all arguments are null, then fsbank will default to using the standard malloc,free and realloc functions provided by the C standard
		/// library.
		/// </p>
		/// <p>
		/// If poolmem is not NULL and poollen is not zero Then
		/// The memory buffer specified will be used in it's entirety for fsbank memory e.i.
		/// <ul>
		/// <li>Every alloc will come from this memory block</li>
		/// <li>This allows for absolute precision over where memory is being used when a callback is not supplied</li>
		/// <li>useralloc will be used for allocations outside the given memory block if it's non null</li>
		/// <li>realloc will be used for block expansion if supplied otherwise it will be provided internally</li>
		/// <li>Free will be used for allocation frees if provided otherwise it will be provided internally</li>
		/// </ul>
		/// </p>
		/// </remarks>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_MemoryInit")]
		private static extern FSBANK_RESULT FSBank_MemoryInit(IntPtr poolmem, int poollen, FSBANK_MEMORY_ALLOC_CALLBACK useralloc, FSBANK_MEMORY_REALLOC_CALLBACK userrealloc, FSBANK_MEMORY_FREE_CALLBACK userfree, int memtypeflags);

		///<summary>Queries FSBank for memory usage statistics</summary>
		/// <param name="currentAllocated">[out] The current amount of memory currently allocated by FSBank</param>
		/// <param name="maximumAllocated">[out] The most allocated at any one given time by FSBank</param>
		/// <returns>FSBANK_OK</returns>
		/// <example>
		/// :FSBank_MemoryGetStats(&current,&maximum);printf("fsbank is currently using    %d bytes\n",current);
		/// :printf("fsbank has used a maximum of %d bytes\n",maximum);
		/// </example>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_MemoryGetStats")]
		private static extern FSBANK_RESULT FSBank_MemoryGetStats(out uint currentAllocated, out uint maximumAllocated);

		/// <summary>Copies the next chunk of built FSB data into the supplied buffer</summary>
		/// <param name="data">[in] Pointer to the output of FSBank_Build. The streaming code will call back into FSBank to get the next chunk of FSB data</param>
		/// <param name="length">[in] Length (in bytes) of the data to copy in one go</param>
		/// <returns>FSBANK_OK</returns>
		/// <returns>FSBANK_ERR_NOTINITIALIZED - FSBank_Init has not been called</returns>
		/// <returns>FSBANK_ERR_INVALID_BUFFER - Argument 0 is NULL</returns>
		/// <returns>FSBANK_ERR_INVALID_LENGTH - Argument 1 is 0</returns>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_FetchFSBMemory")]
		private static extern FSBANK_RESULT FSBank_FetchFSBMemory(IntPtr data, uint length);

		/// <summary>
		/// The callback delegates are passed straight to native code, so the caller must keep them
		/// referenced for as long as the library may call them, or the garbage collector can free
		/// them.
		/// </summary>
		public static FSBANK_RESULT Initialize(IntPtr poolmem, int poollen, FSBANK_MEMORY_ALLOC_CALLBACK useralloc, FSBANK_MEMORY_REALLOC_CALLBACK userrealloc, FSBANK_MEMORY_FREE_CALLBACK userfree, int memtypeflags) {
			return FSBank_MemoryInit(poolmem, poollen, useralloc, userrealloc, userfree, memtypeflags);
		}
		/// <summary>
		/// Both out values are filled by the native call; read them only when the result is
		/// FSBANK_OK.
		/// </summary>
		public static FSBANK_RESULT GetStats (out uint currentAllocated, out uint maximumAllocated) {
			return FSBank_MemoryGetStats(out currentAllocated, out maximumAllocated);
		}
		/// <summary>
		/// The buffer at data must hold at least length bytes, because native code writes into it
		/// directly.
		/// </summary>
		public static FSBANK_RESULT FetchFSBMemory (IntPtr data, uint length) {
			return FSBank_FetchFSBMemory(data, length);
		}
	}
	/// <summary>
	/// Static wrappers over the native build entry points; a library call is expected to start with
	/// Init and end with Release.
	/// </summary>
	public class FSBank {
		/// <summary>
		/// StdCall with ANSI marshalling: the cache directory is converted to a narrow string, so
		/// characters outside the system code page do not survive.
		/// </summary>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_Init", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern FSBANK_RESULT FSBank_Init(FSBANK_FSBVERSION version, FSBANK_INITFLAGS flags, uint numSimultaneousJobs, [MarshalAs(UnmanagedType.LPStr)] string cacheDirectory);

		[DllImport(VERSION.dll, EntryPoint = "FSBank_Release")]
		private static extern FSBANK_RESULT FSBank_Release();

		/// <summary>
		/// The sub-sound array is marshalled as a native array; numSubSounds should not exceed its
		/// length, since native code reads that many entries.
		/// </summary>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_Build", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern FSBANK_RESULT FSBank_Build(FSBANK_SUBSOUND[] subSounds, uint numSubSounds, FSBANK_FORMAT encodeFormat, FSBANK_BUILDFLAGS buildFlags, uint quality, [MarshalAs(UnmanagedType.LPStr)] string encryptKey, [MarshalAs(UnmanagedType.LPStr)] string outputFileName);

		[DllImport(VERSION.dll, EntryPoint = "FSBank_BuildCancel")]
		private static extern FSBANK_RESULT FSBank_BuildCancel();

		/// <summary>
		/// FetchNextProgressItem and ReleaseProgressItem use the same struct, so each fetched item
		/// can be handed back to ReleaseProgressItem.
		/// </summary>
		[DllImport(VERSION.dll, EntryPoint = "FSBank_FetchNextProgressItem")]
		private static extern FSBANK_RESULT FSBank_FetchNextProgressItem(out FSBANK_PROGRESSITEM progressItem);

		[DllImport(VERSION.dll, EntryPoint = "FSBank_ReleaseProgressItem")]
		private static extern FSBANK_RESULT FSBank_ReleaseProgressItem(ref FSBANK_PROGRESSITEM progressItem);

		/// <summary>
		/// Returns the native result without checking it, so the caller must test for FSBANK_OK
		/// before calling Build.
		/// </summary>
		public static FSBANK_RESULT Init (FSBANK_FSBVERSION version, FSBANK_INITFLAGS flags, uint numSimultaneousJobs, string cacheDirectory) {
			return FSBank_Init(version, flags, numSimultaneousJobs, cacheDirectory);
		}
		public static FSBANK_RESULT Release ()
		{
			return FSBank_Release();
		}
		/// <summary>
		/// encryptKey and outputFileName are both sent as ANSI strings, just like the cache
		/// directory in Init.
		/// </summary>
		public static FSBANK_RESULT Build (FSBANK_SUBSOUND[] subSounds, uint numSubSounds, FSBANK_FORMAT encodeFormat, FSBANK_BUILDFLAGS buildFlags, uint quality, string encryptKey, string outputFileName) {
			return FSBank_Build(subSounds, numSubSounds, encodeFormat, buildFlags, quality, encryptKey, outputFileName);
		}
		/// <summary>
		/// Takes no arguments, so it is meant to be called from a thread other than the one blocked
		/// in Build.
		/// </summary>
		public static FSBANK_RESULT BuildCancel ()
		{
			return FSBank_BuildCancel();
		}
		public static FSBANK_RESULT FetchNextProgressItem(out FSBANK_PROGRESSITEM progressItem)
		{
			return FSBank_FetchNextProgressItem(out progressItem);
		}
		/// <summary>
		/// The parameter is passed by ref, so native code gets the item that the caller fetched.
		/// </summary>
		public static FSBANK_RESULT ReleaseProgressItem(ref FSBANK_PROGRESSITEM progressItem)
		{
			return FSBank_ReleaseProgressItem(ref progressItem);
		}
	}
}
