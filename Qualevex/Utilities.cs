using System.Collections.Generic;
using System.IO;

namespace Qualevex.Utilities
{
    /// <summary>
    /// A cfg file of NAME=value lines.
    /// </summary>
    public class ConfigFile
    {
        Dictionary<string, string> _entries = new Dictionary<string, string>();

        public ConfigFile(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) _entries[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>
        /// False, and val left as it was, when the cfg has no entry of that name.
        /// </summary>
        public bool GetConfigVal(string name, ref string val)
        {
            string found;
            if (_entries.TryGetValue(name, out found) == false) return false;
            val = found;
            return true;
        }
    }
}
