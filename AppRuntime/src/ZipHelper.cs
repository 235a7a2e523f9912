/*
 * Packs cached files into a zip stream and unpacks an archive back into a FileCache, translating
 * between cache keys and archive entry names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace App.Runtime
{
    public static class ZipHelper
    {
        /// <summary>
        /// files maps each key to a source path on disk; null or empty input throws before any
        /// archive is created.
        /// </summary>
        public static void WriteZipArchive(Stream output, IDictionary<string, string> files)
        {
            if (files == null) throw new ArgumentNullException(StringTable.GetString(7544));
            if (files.Count == 0) throw new ArgumentException(StringTable.GetString(7581));

            using (var zip = new ZipFile())
            {
                foreach (KeyValuePair<string, string> entry in files)
                {
                    // The entry's FileName is replaced with the name SyncPaths.ArchiveNames gives for the
                    // key, so entries are named after keys, not source files.
                    zip.AddFile(entry.Value, StringTable.GetString(7616)).FileName = SyncPaths.ArchiveNames[entry.Key];
                }

                zip.Save(output);
            }
        }

        public static void ExtractZipArchive(FileCache cache, string archivePath)
        {
            using (ZipFile zip = ZipFile.Read(archivePath))
            {
                foreach (ZipEntry entry in zip)
                {
                    try
                    {
                        // A name missing from SyncPaths.KeysByArchiveName only logs and skips that entry, while
                        // other failures stop extraction. File.Create overwrites any existing
                        // file.
                        string key = SyncPaths.KeysByArchiveName[entry.FileName];
                        using (Stream output = File.Create(cache.GetPath(key)))
                        {
                            entry.Extract(output);
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        Diagnostics.Log(entry.FileName + StringTable.GetString(7619));
                    }
                }
            }
        }
    }
}
