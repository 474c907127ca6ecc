/*
 * Static helpers that report a file's size, list files recursively, read an FSB header's version
 * tag and codec, and show FMOD errors in a dialog. fmodSoundFormat opens the file, reads four
 * bytes as the version into the caller's ref argument, jumps to offset 24 and maps a little-endian
 * 32-bit code to a codec name. Its failures become a message box and an empty or partial result
 * rather than an exception.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Fmod_Bank_Tools
{
    class Info
    {
        public static int Fileinfo(string file)
        {
            FileInfo info = new FileInfo(file);
            // A length above 2,147,483,647 bytes makes Convert.ToInt32 throw OverflowException,
            // and a missing file throws from Length.
            return Convert.ToInt32(info.Length);
        }

        /// <summary>
        /// searchPattern is a pattern such as "*.fsb"; matching files in every subfolder are
        /// returned, and a missing folder throws.
        /// </summary>
        public static string[] Directoryinfo(string folder, string searchPattern)
        {
            return Directory.GetFiles(folder, searchPattern, SearchOption.AllDirectories);
        }

        public static string fmodSoundFormat(string fsb, ref string fsbVersion)
        {

            PackageIO.Reader reader = null;

            string format = String.Empty;
            try
            {
                // FileShare.ReadWrite lets a bank still held open for writing by another process
                // be read.
                reader = new PackageIO.Reader(new FileStream(fsb, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), PackageIO.Endian.Little, 0L);

                // Assigned before the codec read, so the caller keeps the tag even if that later
                // read fails; if opening fails, the variable keeps its old value.
                fsbVersion = reader.ReadString(4);

                reader.Position = 24L; // Goto offset:0x18

                // Codes 0 to 16 map to names, so 15 gives "VORBIS"; any other value, such as 17,
                // hits default and leaves format empty.
                switch (reader.ReadInt32())
                {
                    default:
                        break;
                    case 0:
                        format = "None";
                        break;
                    case 1:
                        format = "PCM8";
                        break;
                    case 2:
                        format = "PCM16";
                        break;
                    case 3:
                        format = "PCM24";
                        break;
                    case 4:
                        format = "PCM32";
                        break;
                    case 5:
                        format = "PCMFLOAT";
                        break;
                    case 6:
                        format = "GCADPCM";
                        break;
                    case 7:
                        format = "IMAADPCM";
                        break;
                    case 8:
                        format = "VAG";
                        break;
                    case 9:
                        format = "HEVAG";
                        break;
                    case 10:
                        format = "XMA";
                        break;
                    case 11:
                        format = "MPEG";
                        break;
                    case 12:
                        format = "CELT";
                        break;
                    case 13:
                        format = "AT9";
                        break;
                    case 14:
                        format = "XWMA";
                        break;
                    case 15:
                        format = "VORBIS";
                        break;
                    case 16:
                        format = "FADPCM";
                        break;
                }
            }
            catch (Exception e)
            {
                // Execution continues after the dialog, so the method still returns whatever
                // format held, usually the empty string.
                MessageBox.Show("Error occurred, report it to Marlow : " + e, "Hmm, something stuffed up :(", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // reader stays null when the FileStream constructor throws, so this check keeps
                // finally from failing too.
                if (reader != null)
                    reader.Close();
            }
            return format;
        }

        /// <summary>
        /// Only shows the FMOD result name; it neither throws nor stops the caller.
        /// </summary>
        public static void Fmod_Error(FMOD.RESULT result)
        {
            MessageBox.Show("Error occurred, report it to Marlow : Fmod Error - " + result.ToString(), "Hmm, something stuffed up :(", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
