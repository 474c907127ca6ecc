using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FMOD {
	/// <summary>
	/// Creates the top-level engine object that wraps the native handle.
	/// </summary>
	public class Factory {
		#region API Functions
		#region Factory
		/// <summary>Create an FMOD System object used to create all subsequenct objects, and is also the primary access point to all FMOD functionality.</summary>
		/// <param name="system">[out] Address of system pointer that receives the newly created and initialized system object pointer.</param>
		/// <remarks>
		/// Before FMOD::System::init is called the system object only allows basic system level functions to be called such as
		/// the FMOD::System type functions, FMOD::System::setOutput, FMOD::System::setPluginPath
		/// all File and Memory type functions and debugging calls like FMOD::Debug_SetLevel.
		/// </remarks>
		[DllImport(VERSION.dll, EntryPoint = "FMOD_System_Create")]
		private static extern RESULT FMOD_System_Create(out IntPtr system);
		#endregion
		#endregion API Functions
		#region Wrapper
		/// <summary>
		/// When creation fails, system stays null and the native error is returned, so check the
		/// result before using the object.
		/// </summary>
		public static RESULT System_Create(out System system) {
			system = null;
			RESULT result = RESULT.OK;
			IntPtr systemraw;
			// Starts as OK but is always replaced by the native result here.
			result = FMOD_System_Create(out systemraw);
			if (result != RESULT.OK) {
				return result;
			}
			// The wrapper is built only after the native call succeeds, so it never holds a handle
			// from a failed creation.
			system = new System(systemraw);
			return result;
		}
		#endregion
	}
}
