namespace FsBank {
	/// <summary>
	/// <description>Constant values defined for FSBank.VERSION</description>
	/// </summary>
	public class VERSION {
		/// <summary>FSBank header version number.</summary>
		public const int number = 0x00005000;
		/// <summary>dll names for different platforms</summary>
		public const string dll = ".\\Fmod\\fsbank";
	}
}
