/*
 * Holds the cache keys used by the session, zip and temp-path code; all of them are read from the
 * string table once, when the class is first used.
 */
using System.Collections.Generic;

namespace App.Runtime
{
    public static class SettingNames
    {
        public static readonly string HostStartedKey = StringTable.GetString(7133);
        public static readonly string SignedInKey = StringTable.GetString(7158);
        public static readonly string LoggedOutKey = StringTable.GetString(7193);
        public static readonly string ExitingKey = StringTable.GetString(7210);
        public static readonly string AppDirKey = StringTable.GetString(7227);
        public static readonly string StartupArgsKey = StringTable.GetString(7240);
        public static readonly string MediaComKey = StringTable.GetString(7265);
        public static readonly string MediaComExtKey = StringTable.GetString(7290);
        public static readonly string GameSourceKey = StringTable.GetString(7315);
        public static readonly string MultiWriterKey = StringTable.GetString(7340);
        public static readonly string UserIdKey = StringTable.GetString(7357);
        public static readonly string EmailKey = StringTable.GetString(7390);
        public static readonly string UsernameKey = StringTable.GetString(7419);
        public static readonly string RecordingsFolderKey = StringTable.GetString(7456);
        public static readonly string ExclusionFolderKey = StringTable.GetString(7475);
        public static readonly string ArchiveFolderKey = StringTable.GetString(7496);
        public static readonly string UserFileKey = StringTable.GetString(7519);

        /// <summary>
        /// Must stay after the three fields it lists. Static initializers run in textual order, so
        /// moving it earlier would fill it with nulls. DumpExclusionFolder stores one file per key
        /// listed here.
        /// </summary>
        public static readonly IEnumerable<string> FolderKeys = new[] { RecordingsFolderKey, ExclusionFolderKey, ArchiveFolderKey };
    }
}
