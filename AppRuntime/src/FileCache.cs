/*
 * Maps string keys to temporary file paths, picking a random path under the system temp folder the
 * first time a key is asked for, and raises Stored whenever content lands at a path. Files can be
 * written from text, copied in from other files, or waited for through one-shot watchers that
 * record the path and raise Stored when the file is created or changed. filesLock guards the key
 * map and watchersLock guards the watcher map. WatchersEmpty is set whenever no watchers remain,
 * Dispose blocks on it, and the temp files are deleted on Dispose only when Enabled is true.
 */
namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    
    public class FileCache : IDisposable
    {
        private readonly object enabledLock = new object();
        private readonly object filesLock = new object();
        private readonly object watchersLock = new object();

        /// <summary>
        /// Set at the start of Dispose; a watcher that fires after that deletes the file it saw
        /// instead of recording it.
        /// </summary>
        private bool disposing;

        /// <summary>
        /// False by default, so Dispose leaves the temporary files on disk unless this is switched
        /// on.
        /// </summary>
        private bool enabled;

        private IDictionary<string, string> files;

        /// <summary>
        /// Starts set; Watch resets it, and ReleaseWatcher sets it again when the last watcher is
        /// removed.
        /// </summary>
        private EventWaitHandle watchersEmpty;

        private readonly IDictionary<string, FileSystemWatcher> watchers;
        public FileCache()
        {
            this.WatchersEmpty = new ManualResetEvent(true);
            this.watchers = new Dictionary<string, FileSystemWatcher>();
            this.Enabled = false;
        }
        public FileCache(IDictionary<string, string> files) : this()
        {
            // Copies each source file into a fresh temp path, so this cache owns separate copies;
            // a missing source throws FileNotFoundException.
            this.ImportFiles(new Dictionary<string, string>(files));
        }
        /// <summary>
        /// Copies the other cache's files to new paths rather than sharing them, unlike
        /// ImportFiles(FileCache).
        /// </summary>
        public FileCache(FileCache other) : this(other.Snapshot())
        {
        }
        public event EventHandler<FileOperationEventArgs> Stored;
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                lock (this.enabledLock)
                {
                    this.enabled = value;
                }
            }
        }
        private IDictionary<string, string> Files
        {
            get
            {
                if (this.files == null)
                {
                    this.files = new Dictionary<string, string>();
                }
                return this.files;
            }
        }
        public EventWaitHandle WatchersEmpty
        {
            get
            {
                return this.watchersEmpty;
            }
            private set
            {
                this.watchersEmpty = value;
            }
        }
        /// <summary>
        /// Reading an unknown key creates an entry, just as GetPath does.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return this.GetPath(key);
            }
        }
        /// <summary>
        /// Ignores the key and only picks a name; no file is created here.
        /// </summary>
        protected virtual string GeneratePath(string key)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }
        /// <summary>
        /// Returns the same path for a key on every call until Remove drops it.
        /// </summary>
        public string GetPath(string key)
        {
            lock (this.filesLock)
            {
                if (this.Files.ContainsKey(key))
                {
                    return this.Files[key];
                }
                string result = this.GeneratePath(key);
                this.AddEntry(key, result);
                return result;
            }
        }
        public string StoreText(string text, string key)
        {
            string path = this.GetPath(key);
            File.WriteAllText(path, text);
            this.OnStored(new FileOperationEventArgs(key, path));
            return path;
        }
        public string StoreFile(string sourcePath, string key)
        {
            if (!File.Exists(sourcePath))
            {
                throw new FileNotFoundException();
            }
            string destFileName = this.GetPath(key);
            File.Copy(sourcePath, destFileName, true);
            this.OnStored(new FileOperationEventArgs(key, destFileName));
            return destFileName;
        }
        public IDictionary<string, string> Snapshot()
        {
            IDictionary<string, string> result;
            lock (this.filesLock)
            {
                result = new Dictionary<string, string>(this.Files);
            }
            return result;
        }
        /// <summary>
        /// Each entry maps a key to a source file path. A key already present keeps its path, and
        /// the file there is overwritten. filesLock is reentrant, so the nested GetPath call inside
        /// StoreFile does not block.
        /// </summary>
        public void ImportFiles(IDictionary<string, string> files)
        {
            lock (this.filesLock)
            {
                foreach (KeyValuePair<string, string> current in files)
                {
                    this.StoreFile(current.Value, current.Key);
                }
            }
        }
        /// <summary>
        /// Shares the other cache's paths instead of copying the files, so removing a key in either
        /// cache deletes the file both point to. A key already present here makes Dictionary.Add
        /// throw ArgumentException, and the keys added before it stay.
        /// </summary>
        public void ImportFiles(FileCache other)
        {
            IDictionary<string, string> dictionary = other.Snapshot();
            lock (this.filesLock)
            {
                foreach (KeyValuePair<string, string> current in dictionary)
                {
                    this.AddEntry(current.Key, current.Value);
                }
            }
        }
        /// <summary>
        /// The file is opened first so that deletion waits until no other handle blocks it. The
        /// open allows FileShare.Delete, so File.Delete succeeds while the handle is held. The key
        /// leaves the map in the finally block even if opening or deleting throws.
        /// </summary>
        public void Remove(string key)
        {
            lock (this.filesLock)
            {
                string path;
                if (this.Files.TryGetValue(key, out path))
                {
                    try
                    {
                        using (this.OpenWithRetry(path))
                        {
                            File.Delete(path);
                            Diagnostics.Log(StringTable.GetString(3358) + path);
                        }
                    }
                    finally
                    {
                        this.Files.Remove(key);
                    }
                }
            }
        }
        public void Clear()
        {
            lock (this.filesLock)
            {
                // Iterates over a copy of the keys because Remove changes the map. A failure on
                // one key is passed to Diagnostics.LogException, and the remaining keys are still removed.
                foreach (string current in new List<string>(this.Files.Keys))
                {
                    try
                    {
                        this.Remove(current);
                    }
                    catch (System.Exception e)
                    {
                        Diagnostics.LogException(e);
                    }
                }
            }
        }
        /// <summary>
        /// Watching a key that is already watched replaces its watcher. The watcher is released
        /// after the first event it reports, so each call covers one change.
        /// </summary>
        public string Watch(string key)
        {
            this.StopWatching(key);
            string path = this.GetPath(key);
            FileSystemWatcher watcher = Diagnostics.WatchOnce(Path.GetDirectoryName(path), Path.GetFileName(path), delegate(object sender, FileSystemEventArgs e)
            {
                this.OnWatcherChanged(sender, e, key);
            });
            lock (this.watchersLock)
            {
                this.watchers.Add(key, watcher);
                this.WatchersEmpty.Reset();
            }
            return path;
        }
        /// <summary>
        /// Removes the watcher through ReleaseWatcher, then disposes it when the using block ends.
        /// </summary>
        public void StopWatching(string key)
        {
            lock (this.watchersLock)
            {
                FileSystemWatcher fileSystemWatcher;
                if (this.watchers.TryGetValue(key, out fileSystemWatcher))
                {
                    using (fileSystemWatcher)
                    {
                        this.ReleaseWatcher(key, fileSystemWatcher);
                    }
                }
            }
        }
        /// <summary>
        /// Blocks until the watched file is created or changed. Because watchersLock is held the
        /// whole time, Watch and ReleaseWatcher on other threads wait until this returns. A key
        /// with no watcher returns at once.
        /// </summary>
        public void WaitForChange(string key)
        {
            lock (this.watchersLock)
            {
                FileSystemWatcher fileSystemWatcher;
                if (this.watchers.TryGetValue(key, out fileSystemWatcher))
                {
                    fileSystemWatcher.WaitForChanged(WatcherChangeTypes.Created | WatcherChangeTypes.Changed);
                }
            }
        }
        private void OnWatcherChanged(object sender, FileSystemEventArgs e, string key)
        {
            // Handling runs on a thread-pool thread, and the watcher is disposed when it finishes,
            // whichever branch runs.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                using ((FileSystemWatcher)sender)
                {
                    // Before Dispose, this records the path for a key not yet in the map and
                    // raises Stored. During Dispose, the file is deleted instead, so it does not
                    // outlive the cache.
                    if (!this.disposing)
                    {
                        lock (this.filesLock)
                        {
                            if (!this.Files.ContainsKey(key))
                            {
                                this.AddEntry(key, e.FullPath);
                            }
                        }
                        this.OnStored(new FileOperationEventArgs(key, e.FullPath));
                    }
                    else if (File.Exists(e.FullPath))
                    {
                        try
                        {
                            File.Delete(e.FullPath);
                        }
                        catch (IOException ex)
                        {
                            Diagnostics.LogException(ex);
                        }
                    }
                    // Removing the watcher may set WatchersEmpty, which releases a Dispose call
                    // waiting on it.
                    this.ReleaseWatcher(key, (FileSystemWatcher)sender);
                }
            });
        }
        /// <summary>
        /// Removes the key only while it still maps to this watcher, so the late callback of a
        /// replaced watcher leaves its successor watching.
        /// </summary>
        private void ReleaseWatcher(string key, FileSystemWatcher watcher)
        {
            lock (this.watchersLock)
            {
                this.watchers.Remove(new KeyValuePair<string, FileSystemWatcher>(key, watcher));
                if (this.watchers.Count == 0)
                {
                    this.WatchersEmpty.Set();
                }
            }
        }
        private void OnStored(FileOperationEventArgs args)
        {
            // Hands the Stored delegate, this instance and the arguments to Diagnostics.Raise.
            Diagnostics.Raise<FileOperationEventArgs>(this.Stored, this, args);
        }
        private void AddEntry(string key, string path)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so callers check the map
            // first or let that exception through.
            this.Files.Add(key, path);
        }
        /// <summary>
        /// Tries up to 11 times, one second apart: attempts counts from 1, and the eleventh failure
        /// (11 &gt; 10) rethrows. A missing file or directory rethrows on the first attempt.
        /// </summary>
        private FileStream OpenWithRetry(string path)
        {
            int attempts = 0;
            FileStream result;
            while (true)
            {
                attempts++;
                try
                {
                    result = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete, 100);
                }
                catch (IOException ex)
                {
                    if (ex is DirectoryNotFoundException || ex is FileNotFoundException || attempts > 10)
                    {
                        throw;
                    }
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            return result;
        }
        /// <summary>
        /// Marks disposing before clearing, so a watcher that fires meanwhile deletes its file.
        /// Enabled is read under enabledLock so it cannot change during the check. The method then
        /// blocks until every watcher has fired or been stopped.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposing = true;
                lock (this.enabledLock)
                {
                    if (this.Enabled)
                    {
                        this.Clear();
                    }
                }
                this.WatchersEmpty.WaitOne();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
