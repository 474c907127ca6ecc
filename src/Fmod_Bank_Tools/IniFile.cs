using System;
using System.Collections.Generic;
using System.IO;

namespace Fmod_Bank_Tools
{
	/// <summary>
	/// Reads and writes the keys of an ini file as the Windows profile functions do: the blanks
	/// around a value are trimmed, and a missing key or file reads as "".
	/// </summary>
	class IniFile
	{
		private string path;

		public IniFile(string path)
		{
			this.path = path;
		}

		public string Read(string key, string section)
		{
			List<string> lines = ReadLines();
			int index = FindKey(lines, key, section);

			return index < 0 ? string.Empty : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// Replaces the key's line, or adds it at the end of its section, adding the section when
		/// there is none.
		/// </summary>
		public void Write(string key, string value, string section)
		{
			List<string> lines = ReadLines();
			int index = FindKey(lines, key, section);

			if (index >= 0)
			{
				lines[index] = $"{key}={value}";
			}
			else
			{
				int start = lines.FindIndex(line => IsSection(line, section));
				if (start < 0)
				{
					lines.Add($"[{section}]");
					start = lines.Count - 1;
				}

				int end = start + 1;
				while (end < lines.Count && !lines[end].Trim().StartsWith("["))
				{
					end++;
				}
				lines.Insert(end, $"{key}={value}");
			}

			File.WriteAllLines(path, lines);
		}

		private List<string> ReadLines()
		{
			return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
		}

		private static bool IsSection(string line, string section)
		{
			return string.Equals(line.Trim(), $"[{section}]", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Gives the index of the key's line within the section, or -1.</summary>
		private static int FindKey(List<string> lines, string key, string section)
		{
			bool inSection = false;

			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				int equals = line.IndexOf('=');

				if (line.StartsWith("["))
				{
					inSection = IsSection(line, section);
				}
				else if (inSection && equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			return -1;
		}
	}
}
