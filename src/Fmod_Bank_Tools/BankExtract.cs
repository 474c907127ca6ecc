using System.IO;
using PackageIO;

namespace Fmod_Bank_Tools
{
	class BankExtract
	{
		/// <summary>
		/// Copies the FSB out of a bank to fsbPath: the int32 twelve bytes past SNDH is its offset,
		/// and it runs to the end of the bank. A bank with no SNDH, or no "FSB5" at that offset,
		/// gives false and no fsb file.
		/// </summary>
		public static bool ExtractFSB(string bankPath, string fsbPath)
		{
			using (Reader reader = new Reader(new FileStream(bankPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Endian.Little))
			{
				int soundhead = reader.SearchString("SNDH", 0);

				if (soundhead == 0)
				{
					return false;
				}

				reader.Position = soundhead + 12;
				long offset = reader.ReadUInt32();
				reader.Position = offset;

				if (reader.ReadString(4) != "FSB5")
				{
					return false;
				}

				reader.Position = offset;
				File.WriteAllBytes(fsbPath, reader.ReadBytes(checked((int)(reader.BaseStream.Length - offset))));
				return true;
			}
		}
	}
}
