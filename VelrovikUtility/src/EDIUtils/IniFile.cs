using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EDIUtils
{
    /// <summary>
    /// Reads and writes keys of an INI file: "[Section]" lines, each followed by its "Key=Value"
    /// lines. Section and key names are matched ignoring case. A relative path is taken from the
    /// working folder.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string iniPath)
        {
            path = Path.GetFullPath(iniPath);
        }

        /// <summary>
        /// The value of the key, or "" when the file, the section or the key is missing.
        /// </summary>
        public string Read(string key, string section)
        {
            if (!File.Exists(path)) return "";

            List<string> lines = File.ReadAllLines(path).ToList();
            int sectionLine, keyLine;
            find(lines, key, section, out sectionLine, out keyLine);
            if (keyLine < 0) return "";

            string line = lines[keyLine];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the value of the key, or adds the key, the section and the file as needed.
        /// </summary>
        public void Write(string key, string value, string section)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            int sectionLine, keyLine;
            int end = find(lines, key, section, out sectionLine, out keyLine);
            string entry = key + "=" + value;

            if (keyLine >= 0)
                lines[keyLine] = entry;
            else if (sectionLine >= 0)
                lines.Insert(end, entry);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Finds the section's header line and the key's line (-1 when missing). Returns the index
        /// after the section's last non-empty line, where a new key goes.
        /// </summary>
        private static int find(List<string> lines, string key, string section, out int sectionLine, out int keyLine)
        {
            sectionLine = -1;
            keyLine = -1;
            int end = lines.Count;
            bool inSection = false;

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (inSection) break;
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionLine = i;
                        end = i + 1;
                    }
                }
                else if (inSection && line.Length > 0)
                {
                    end = i + 1;
                    int eq = line.IndexOf('=');
                    if (eq > 0 && keyLine < 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        keyLine = i;
                }
            }
            return end;
        }
    }
}
