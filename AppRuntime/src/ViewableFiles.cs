using System;
using System.IO;
using System.Linq;

namespace App.Runtime
{
    internal static class ViewableFiles
    {
        private static readonly string[] TextExtensions = { ".log", ".txt", ".xml", ".ini", ".cfg" };

        /// <summary>Whether the file stored under the key is text (by its archive entry's extension).</summary>
        public static bool IsViewable(string key)
        {
            string name;
            return SyncPaths.ArchiveNames.TryGetValue(key, out name) && TextExtensions.Contains(Path.GetExtension(name), StringComparer.OrdinalIgnoreCase);
        }
    }
}
