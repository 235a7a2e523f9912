/*
 * Where the host keeps the files the session collects, and the names they get in the archive. The
 * folders and the host's file names come from settings (environment, then App.config). The key
 * maps are built on first use, since their keys are SettingNames values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace App.Runtime
{
    internal static class SyncPaths
    {
        private static IDictionary<string, string> hostFileNames;
        private static IDictionary<string, string> archiveNames;
        private static IDictionary<string, string> keysByArchiveName;

        /// <summary>The folder of the startup log.</summary>
        internal static string LogFolder
        {
            get { return Setting("APPRUNTIME_LOGDIR", Path.GetTempPath()); }
        }

        /// <summary>The host's shared-data folder.</summary>
        internal static string DataFolder
        {
            get { return Setting("APPRUNTIME_DATADIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BroadcastHost")); }
        }

        /// <summary>The patterns of the app-folder listing.</summary>
        internal static IEnumerable<string> AppFolderPatterns
        {
            get { return new[] { "*" }; }
        }

        /// <summary>Key to the host's file name, for the keys set in APPRUNTIME_FILES (SettingNames field=file name;...).</summary>
        internal static IDictionary<string, string> HostFileNames
        {
            get
            {
                if (hostFileNames == null)
                {
                    var keys = Keys();
                    hostFileNames = Setting("APPRUNTIME_FILES", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(pair => pair.Split(new[] { '=' }, 2))
                        .Where(pair => pair.Length == 2 && keys.ContainsKey(pair[0].Trim()))
                        .ToDictionary(pair => keys[pair[0].Trim()], pair => pair[1].Trim());
                }
                return hostFileNames;
            }
        }

        /// <summary>Key to archive entry name: the SettingNames field's name with the host file's extension (else .txt).</summary>
        internal static IDictionary<string, string> ArchiveNames
        {
            get
            {
                if (archiveNames == null)
                {
                    var names = new Dictionary<string, string>();
                    foreach (var key in Keys())
                    {
                        string file;
                        names[key.Value] = key.Key + (HostFileNames.TryGetValue(key.Value, out file) && Path.HasExtension(file) ? Path.GetExtension(file) : ".txt");
                    }
                    archiveNames = names;
                }
                return archiveNames;
            }
        }

        internal static IDictionary<string, string> KeysByArchiveName
        {
            get { return keysByArchiveName ?? (keysByArchiveName = ArchiveNames.ToDictionary(entry => entry.Value, entry => entry.Key)); }
        }

        /// <summary>The per-user file in DataFolder.</summary>
        internal static string UserFileName(string userId)
        {
            return userId + ".xml";
        }

        /// <summary>The user's folder.</summary>
        internal static string UserFolder(string email)
        {
            return Path.Combine(DataFolder, email);
        }

        internal static string Setting(string name, string defaultValue)
        {
            return Environment.GetEnvironmentVariable(name) ?? ConfigurationManager.AppSettings[name] ?? defaultValue;
        }

        /// <summary>SettingNames' field names and their keys.</summary>
        private static IDictionary<string, string> Keys()
        {
            return typeof(SettingNames).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.FieldType == typeof(string))
                .ToDictionary(field => field.Name, field => (string)field.GetValue(null));
        }
    }
}
