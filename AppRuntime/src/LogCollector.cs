/*
 * Collects the host's files into a cache through a SyncSession. It is open while the session is.
 * OfflineCollectionDone is set once the session's first stage (the startup logs) is stored and the
 * cache waits for no file. Connected and Disconnected follow the host starting and exiting.
 */
using System;
using System.Threading;

namespace App.Runtime
{
    internal sealed class LogCollector : SignalGate, IDisposable
    {
        private readonly FileCache cache;
        private readonly SyncSession session;
        private readonly ManualResetEvent offlineCollectionDone = new ManualResetEvent(false);
        private int offlinePending;

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        // for a file the cache does not report itself; the session reports none such
        public event EventHandler<FileOperationEventArgs> FileCollected;

        public LogCollector(FileCache cache)
        {
            this.cache = cache;

            session = new SyncSession(cache);
            session.Opened += delegate { IsOpen = true; };
            session.Closed += delegate { IsOpen = false; };
            session.HostStarted += delegate { Diagnostics.Raise(Connected, this, EventArgs.Empty); };
            session.Exiting += delegate { Diagnostics.Raise(Disconnected, this, EventArgs.Empty); };
            session.SyncCompleted += OnSyncCompleted;
        }

        public ISyncSession Session
        {
            get { return session; }
        }

        public WaitHandle OfflineCollectionDone
        {
            get { return offlineCollectionDone; }
        }

        public FileCache GetFileCache()
        {
            return cache;
        }

        protected override void RequestOpen()
        {
            offlineCollectionDone.Reset();
            offlinePending = 1;
            session.EnsureOpen();
        }

        protected override void RequestClose()
        {
            session.EnsureClosed();
        }

        private void OnSyncCompleted(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref offlinePending, 0) == 1)
            {
                ThreadPool.RegisterWaitForSingleObject(cache.WatchersEmpty, delegate { offlineCollectionDone.Set(); }, null, Timeout.Infinite, true);
            }
        }

        public void Dispose()
        {
            session.EnsureClosed();
            session.Dispose();
        }
    }
}
