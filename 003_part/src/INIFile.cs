/*
 * Reads and writes INI files by loading every line on each call, editing the list in memory and
 * writing it all back, so nothing is cached between calls. Section names match case-insensitively
 * after trimming. Keys match in lowercase. Lines starting with ";" and lines without "=" are never
 * treated as keys.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TorroNia
{
    /// <summary>
    /// Lectura y escritura de archivos INI ([seccion] clave=valor).
    /// </summary>
    public class INIFile
    {
        /// <summary>
        /// Public and reread on every call, so changing it redirects later reads and writes.
        /// </summary>
        public string path;

        public INIFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Escribe el valor de la clave en la seccion; crea la seccion o la clave si no existen.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int sectionLine = FindSection(lines, Section);
            if (sectionLine < 0)
            {
                // A missing section is appended at the end of the file, together with its first
                // key.
                lines.Add("[" + Section + "]");
                lines.Add(Key + "=" + Value);
            }
            else
            {
                int i = sectionLine + 1;
                // A section ends at the next line whose trimmed text starts with "[".
                for (; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
                {
                    if (KeyOf(lines[i]) == Key.ToLowerInvariant())
                    {
                        // The whole line is replaced, so the key takes the caller's casing and any
                        // inline text after the value is lost.
                        lines[i] = Key + "=" + Value;
                        File.WriteAllLines(path, lines);
                        return;
                    }
                }
                lines.Insert(i, Key + "=" + Value);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Lee el valor de la clave en la seccion; "" si no existe.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            // A missing file, section or key all return "", so callers cannot tell them apart from
            // an empty value.
            if (!File.Exists(path)) return "";
            string[] lines = File.ReadAllLines(path);
            int sectionLine = FindSection(new List<string>(lines), Section);
            if (sectionLine < 0) return "";
            for (int i = sectionLine + 1; i < lines.Length && !lines[i].TrimStart().StartsWith("["); i++)
            {
                if (KeyOf(lines[i]) == Key.ToLowerInvariant())
                    return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            }
            return "";
        }

        private static int FindSection(List<string> lines, string Section)
        {
            // FindIndex returns the first match, so a repeated section after it is never read or
            // written.
            return lines.FindIndex(l => l.Trim().Equals("[" + Section + "]", StringComparison.OrdinalIgnoreCase));
        }

        private static string KeyOf(string line)
        {
            int eq = line.IndexOf('=');
            // Returns null for comment lines and lines without "=", and null never equals a
            // lowercased key.
            return eq < 0 || line.TrimStart().StartsWith(";") ? null : line.Substring(0, eq).Trim().ToLowerInvariant();
        }
    }
}
