using System;
using System.Collections.Generic;
using System.IO;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headings in a text file. A null
    /// section stands for the file's default section.
    /// </summary>
    class IniFile
    {
        private const string defaultSection = "Settings";

        private readonly string path;

        internal IniFile(string iniPath)
        {
            path = Path.GetFullPath(iniPath);
        }

        /// <summary>
        /// Returns the value of key in section, or "" when the file, the section or the key is
        /// missing.
        /// </summary>
        internal string Read(string key, string section)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, key, section ?? defaultSection, out _);
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets key to value in section, adding the section or the key where it is missing, and
        /// writes the whole file back.
        /// </summary>
        internal void Write(string key, string value, string section)
        {
            List<string> lines = ReadLines();
            section = section ?? defaultSection;
            int index = FindKey(lines, key, section, out int sectionEnd);
            string line = key + "=" + value;

            if (index >= 0)
            {
                lines[index] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// Returns the line index of key within section, or -1. sectionEnd is the index just past
        /// the section's last line, or -1 when the section does not exist.
        /// </summary>
        private static int FindKey(List<string> lines, string key, string section, out int sectionEnd)
        {
            bool inSection = false;
            sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = line.Substring(1, line.Length - 2).Equals(section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (!inSection)
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && line.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                if (line.Length > 0)
                {
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
