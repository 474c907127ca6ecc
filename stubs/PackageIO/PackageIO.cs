// Stand-in for the PackageIO binary reader/writer library, which no package registry serves:
// only the members Fmod Bank Tools calls, written from those calls. Every value is little-endian.
using System.IO;
using System.Text;

namespace PackageIO
{
    public enum Endian
    {
        Little
    }

    public class Reader : BinaryReader
    {
        public Reader(Stream stream, Endian endian) : this(stream, endian, 0L)
        {
        }

        /// <summary>Starts reading at position.</summary>
        public Reader(Stream stream, Endian endian, long position) : base(stream, Encoding.ASCII)
        {
            stream.Position = position;
        }

        public long Position
        {
            get { return BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public string ReadString(int length)
        {
            return Encoding.ASCII.GetString(ReadBytes(length));
        }

        /// <summary>
        /// Gives the offset of the first match at or after start, and 0 when there is none. The
        /// position is left where it was.
        /// </summary>
        public int SearchString(string text, int start)
        {
            long position = Position;
            Position = start;
            byte[] data = ReadBytes((int)(BaseStream.Length - start));
            Position = position;
            byte[] pattern = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int n = 0;
                while (n < pattern.Length && data[i + n] == pattern[n])
                {
                    n++;
                }
                if (n == pattern.Length)
                {
                    return start + i;
                }
            }
            return 0;
        }
    }

    public class Writer : BinaryWriter
    {
        public Writer(Stream stream, Endian endian) : base(stream, Encoding.ASCII)
        {
        }

        /// <summary>Writes the text's first length characters, padded with zeros.</summary>
        public void WriteString(string text, int length)
        {
            byte[] bytes = new byte[length];
            Encoding.ASCII.GetBytes(text, 0, System.Math.Min(text.Length, length), bytes, 0);
            Write(bytes);
        }

        public void WriteInt16(short value) { Write(value); }
        public void WriteUInt16(ushort value) { Write(value); }
        public void WriteInt32(int value) { Write(value); }
        public void WriteUInt32(uint value) { Write(value); }
    }
}
