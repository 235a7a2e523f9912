/*
 * Copies diagnostic files into a FileCache at fixed points in the host's life. Opening the gate
 * starts a background thread that stores two startup logs, raises SyncCompleted and then starts a
 * SessionEventRouter. Each router event then runs one Process handler. The handler raises its
 * start event, stores one file, raises StageCompleted, stores the rest and ends with
 * SyncCompleted. Every handler takes the same lock, so stages never interleave. The handlers share
 * appDir, startupArguments, exclusionFolder and UserData, which earlier events set. Closing
 * finishes only after the router reports Closed and the cache's watchers are empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace App.Runtime
{
    internal sealed class SyncSession : SignalGate, ISyncEvents, ISyncSession, IDisposable
    {
        // fired when done dumping logs
        public event EventHandler SyncCompleted;
        /// <summary>
        /// Raised after the first file of a handler's set is stored, before the remaining ones.
        /// </summary>
        public event EventHandler StageCompleted;
        // fired when xsplit has started
        public event EventHandler HostStarted;
        // fired when user has logged in
        public event EventHandler<UserDataEventArgs> UserChanged;
        // fired when user has logged out
        public event EventHandler LoggedOut;
        // fired when xsplit is exiting
        public event EventHandler Exiting;
        // app dir
        private string appDir;
        // exclusion folder
        private string exclusionFolder;
        // startup arguments that xsplit was started with
        private string startupArguments;
        /// <summary>
        /// Held by every Process handler, so one stage's dumps finish before the next handler reads
        /// or changes the shared fields.
        /// </summary>
        private readonly object syncRoot = new object();
        // logged in user data
        private UserDataEventArgs userData;
        /// <summary>
        /// Null until the first sign-in. A dump that reads it before then throws
        /// NullReferenceException, and the dump's own catch block logs that exception.
        /// </summary>
        private UserDataEventArgs UserData { get { return userData; } set { userData = value; } }
        private readonly FileCache cache;
        // for receiving XSplit session events
        private readonly SessionEventRouter router;

        /// <summary>
        /// The router's HostStarted, SignedIn, LoggedOut and Exiting events run the handlers of like
        /// name, and Closed ends the session.
        /// </summary>
        public SyncSession(FileCache cache)
        {
            router = new SessionEventRouter();
            router.HostStarted += ProcessHostStarted;
            router.SignedIn += ProcessSignedIn;
            router.LoggedOut += ProcessLoggedOut;
            router.Exiting += ProcessExiting;

            router.Closed += OnNamedPipeServerShutdown;

            this.cache = cache;
        }

        /// <summary>
        /// Process runs on a background thread, so opening returns at once and that thread does not
        /// keep the process alive at exit.
        /// </summary>
        protected override void RequestOpen()
        {
            Thread t = new Thread(Process)
            {
                IsBackground = true
            };

            t.Start();
        }

        protected override void RequestClose() { router.EnsureClosed(); }

        private void Process()
        {
            IsOpen = true;

            // The startup logs are stored before the router is opened, so no session event can be
            // handled until they are in the cache.
            DumpStartupLog();
            DumpGDPLog();
            Diagnostics.Raise(SyncCompleted, this, EventArgs.Empty);

            router.EnsureOpen();
        }

        private void OnNamedPipeServerShutdown(object sender, EventArgs e)
        {
            // Blocks until the cache's WatchersEmpty handle is signalled, so IsOpen stays true
            // while watches such as the one made in DumpGDPLog are still registered.
            cache.WatchersEmpty.WaitOne();

            IsOpen = false;
        }

        private void ProcessHostStarted(object sender, LaunchEventArgs e)
        {
            lock (syncRoot)
            {
                // Kept for later stages: ProcessExiting reads appDir again through
                // DumpMediaComExtFile.
                appDir = e.Path;
                startupArguments = e.StartupArguments;

                Diagnostics.Raise(HostStarted, this, EventArgs.Empty);

                DumpMediaComFile();

                Diagnostics.Raise(StageCompleted, this, EventArgs.Empty);

                DumpAppDirFileList();
                DumpMediaComExtFile();
                DumpSharedDataFile();
                DumpStartupArguments();

                Diagnostics.Raise(SyncCompleted, this, EventArgs.Empty);
            }
        }

        private void ProcessSignedIn(object sender, SignInEventArgs e)
        {
            lock (syncRoot)
            {
                try
                {
                    // Stored before the hash is computed, so DumpExclusionFolder sees the new
                    // folder even if the rest of this block fails.
                    exclusionFolder = e.ExclusionPath;

                    string endpointHash = null;
                    try
                    {
                        // A failure here only logs and leaves the hash null, and sign-in handling
                        // goes on. The second input is the cache path for EmailKey.
                        endpointHash = Diagnostics.EndpointHash(Diagnostics.UserHashPart(e.Id, cache.GetPath(SettingNames.EmailKey)), e.Email);
                    }
                    catch (Exception)
                    {
                        Diagnostics.Log(StringTable.GetString(6376));
                    }
                    UserData = new UserDataEventArgs(e.Email, e.Username, e.Id, endpointHash);
                }
                finally
                {
                    // Placed in finally so UserChanged is raised even if building the user data
                    // throws; in that case handlers get the previous UserData, or null before any
                    // sign-in.
                    Diagnostics.Raise(UserChanged, this, UserData);
                }

                // Uses the UserData just set, so the per-user file for the new id is stored.
                DumpUserData();
                Diagnostics.Raise(StageCompleted, this, EventArgs.Empty);

                DumpExclusionFolder();
                DumpUserMyRecordingsFolder();

                Diagnostics.Raise(SyncCompleted, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the recordings-folder file and the per-user file of the last signed-in user, plus
        /// the shared data file. It raises this class's LoggedOut event first.
        /// </summary>
        private void ProcessLoggedOut(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                Diagnostics.Raise(LoggedOut, this, EventArgs.Empty);

                DumpUserMyRecordingsFolder();
                Diagnostics.Raise(StageCompleted, this, EventArgs.Empty);

                DumpUserData();
                DumpSharedDataFile();

                Diagnostics.Raise(SyncCompleted, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Last stage: stores the media extension file again from the saved appDir and starts
        /// another watch on the GDP log. After that the router is closed from inside the handler.
        /// </summary>
        private void ProcessExiting(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                Diagnostics.Raise(Exiting, this, EventArgs.Empty);

                DumpMediaComExtFile();
                Diagnostics.Raise(StageCompleted, this, EventArgs.Empty);

                DumpGDPLog();

                Diagnostics.Raise(SyncCompleted, this, EventArgs.Empty);

                // we don't receive any more events from here
                router.EnsureClosed();
            }
        }

        /// <summary>
        /// A missing file is skipped silently. Any exception is logged with the key and not
        /// rethrown, as in every Dump method here.
        /// </summary>
        private void DumpStartupLog()
        {
            var key = SettingNames.GameSourceKey;

            try
            {
                var path = System.IO.Path.Combine(SyncPaths.LogFolder, SyncPaths.HostFileNames[key]);

                if (System.IO.File.Exists(path))
                {
                    cache.StoreFile(path, key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpGDPLog()
        {
            // The watch is registered on the calling thread before the worker is queued. Run goes
            // to the thread pool, so the handler and its lock do not wait for it.
            var worker = new SyncWorker();
            worker.owner = this;
            worker.key = SettingNames.MultiWriterKey;
            worker.path = cache.Watch(worker.key);

            ThreadPool.QueueUserWorkItem(worker.Run);
            Diagnostics.LogWatching(worker.path);
        }

        private void DumpStartupArguments()
        {
            var key = SettingNames.UserIdKey;

            try
            {
                cache.StoreText(startupArguments, key);
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpMediaComFile()
        {
            var key = SettingNames.MediaComKey;

            try
            {
                // Path.Combine throws ArgumentNullException while appDir is null, that is, before
                // any host-start event has supplied it; the catch logs that exception.
                var path = System.IO.Path.Combine(appDir, SyncPaths.HostFileNames[key]);

                if (System.IO.File.Exists(path))
                {
                    cache.StoreFile(path, key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpAppDirFileList()
        {
            string key = SettingNames.UsernameKey;

            try
            {
                // Results for each pattern in SyncPaths.AppFolderPatterns are appended in order and searched
                // recursively. A file that matches several patterns appears once per match.
                var files = new List<string>();
                foreach (var pattern in SyncPaths.AppFolderPatterns)
                {
                    files.AddRange(System.IO.Directory.GetFiles(appDir, pattern, System.IO.SearchOption.AllDirectories));
                }

                // Stored as text under UsernameKey. If any search throws, nothing is stored on
                // this run.
                cache.StoreText(Diagnostics.JoinLines(files), key);
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpMediaComExtFile()
        {
            var key = SettingNames.MediaComExtKey;

            try
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(appDir, SyncPaths.HostFileNames[key])))
                {
                    cache.StoreFile(System.IO.Path.Combine(appDir, SyncPaths.HostFileNames[key]), key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpSharedDataFile()
        {
            var key = SettingNames.EmailKey;

            try
            {
                var path = System.IO.Path.Combine(SyncPaths.DataFolder, SyncPaths.HostFileNames[key]);

                if (System.IO.File.Exists(path))
                {
                    cache.StoreFile(path, key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpUserData()
        {
            var key = SettingNames.UserFileKey;

            try
            {
                // Thrown on purpose, so a missing id is logged the same way as an I/O failure.
                if (string.IsNullOrEmpty(UserData.UserId)) throw new InvalidOperationException(StringTable.GetString(6431));

                var path = System.IO.Path.Combine(SyncPaths.DataFolder, SyncPaths.UserFileName(UserData.UserId));

                if (System.IO.File.Exists(path))
                {
                    cache.StoreFile(path, key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpExclusionFolder()
        {
            try
            {
                // A missing folder is logged once through the outer catch rather than once per
                // key.
                if (string.IsNullOrEmpty(exclusionFolder))
                {
                    throw new InvalidOperationException(StringTable.GetString(6476));
                }

                foreach (string key in SettingNames.FolderKeys)
                {
                    // A per-key try lets the remaining FolderKeys still be stored when one of them
                    // fails.
                    try
                    {
                        string path = System.IO.Path.Combine(exclusionFolder, SyncPaths.HostFileNames[key]);
                        if (System.IO.File.Exists(path))
                        {
                            cache.StoreFile(path, key);
                        }
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                        Diagnostics.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(6535));
                Diagnostics.LogException(ex);
            }
        }

        private void DumpUserMyRecordingsFolder()
        {
            var key = SettingNames.StartupArgsKey;

            try
            {
                // The email is checked because it is passed to SyncPaths.UserFolder to get the folder.
                if (string.IsNullOrEmpty(UserData.Email)) throw new InvalidOperationException(StringTable.GetString(6610));

                var path = System.IO.Path.Combine(SyncPaths.UserFolder(UserData.Email), SyncPaths.HostFileNames[key]);

                if (System.IO.File.Exists(path))
                {
                    cache.StoreFile(path, key);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(StringTable.GetString(3140) + key + StringTable.GetString(3183));
                Diagnostics.LogException(ex);
            }
        }

        protected void Release(bool disposing) { }

        public void Dispose()
        {
            Release(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Carries the key and the value returned by cache.Watch into a thread-pool callback, along
        /// with the owning session so the callback can reach its cache.
        /// </summary>
        private sealed class SyncWorker
        {
            public string path;
            public string key;
            public SyncSession owner;

            internal void Run(object state)
            {
                try
                {
                    // A tool that does not start writes no file, so its watch is removed too;
                    // else closing would wait on WatchersEmpty for ever.
                    if (!Diagnostics.StartHidden(StringTable.GetString(10015), StringTable.GetString(10038) + this.path + StringTable.GetString(10057)))
                    {
                        this.owner.cache.StopWatching(this.key);
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.Log(StringTable.GetString(3140) + this.key + StringTable.GetString(3183));
                    Diagnostics.LogException(ex);

                    // Removes the watch registered in DumpGDPLog so it does not stay in the cache
                    // after Run fails, then rethrows.
                    this.owner.cache.StopWatching(this.key);

                    throw;
                }
            }
        }
    }
}
