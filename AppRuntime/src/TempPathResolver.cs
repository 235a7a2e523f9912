/*
 * Puts each cached file under a new random name in the user's temp folder, keeping the base name
 * and extension taken from SyncPaths.ArchiveNames.
 */
using System.IO;

namespace App.Runtime
{
    public sealed class TempPathResolver : FileCache
    {
        public TempPathResolver() { }

        protected override string GeneratePath(string key)
        {
            string fileName = SyncPaths.ArchiveNames[key];

            // GetRandomFileName makes repeated calls for one key return different paths.
            string tempName = Path.GetFileNameWithoutExtension(fileName) + StringTable.GetString(6360) + Path.GetRandomFileName() + Path.GetExtension(fileName);
            return Path.Combine(Path.GetTempPath(), tempName);
        }
    }
}
