/*
 * Checks ExtractFSB on three banks: one with no SNDH, one whose SNDH offset leads to no FSB5, and
 * a test bank whose FSB must match the stored test.fsb byte for byte.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Fmod_Bank_Tools.Tests
{
	public class BankExtractTests
	{
		[Fact]
		public void ExtractFsbCopiesTheFsbOfABankThatHasOne()
		{
			string folder = Path.Combine(Window.AppDir, "fsb");
			Directory.CreateDirectory(folder);
			string fsb = Path.Combine(folder, "extracted.fsb");
			string strings = Path.Combine(folder, "strings.bank");
			string noFsb = Path.Combine(folder, "nofsb.bank");
			// The fsb is deleted first, so the File.Exists check below shows that the two failing
			// calls wrote nothing.
			File.Delete(fsb);
			File.WriteAllBytes(strings, Encoding.ASCII.GetBytes("RIFF\x04\0\0\0FEV "));
			// SNDH whose offset, 8, points at "FEV " instead of "FSB5"
			File.WriteAllBytes(noFsb, Encoding.ASCII.GetBytes("RIFF\x1c\0\0\0FEV SNDH\x0c\0\0\0\0\0\0\0\x08\0\0\0\0\0\0\0"));

			Assert.False(BankExtract.ExtractFSB(strings, fsb));
			// SNDH sits at byte 12, so the offset is read at byte 24 and is 8, where "FEV " stands
			// instead of "FSB5".
			Assert.False(BankExtract.ExtractFSB(noFsb, fsb));
			Assert.False(File.Exists(fsb));

			Assert.True(BankExtract.ExtractFSB(Path.Combine(Window.AppDir, "data", "test.bank"), fsb));
			Assert.Equal(File.ReadAllBytes(Path.Combine(Window.AppDir, "data", "test.fsb")), File.ReadAllBytes(fsb));
		}
	}
}
