/*
 * Tests of FileCache. StoreFile copies a file into the cache and returns the copy's path. Watch
 * hands out a path for a key and raises Stored once a file appears there. WatchersEmpty is
 * signalled when no watch is pending. Stored can fire on other threads, so handlers guard shared
 * lists, and the second test holds GeneratePath to race a pick against a watched file appearing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using App.Runtime;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The log reporter's file cache: the one part that runs here, since everything else reads the
    /// string table, which stays encoded (see README).
    /// </summary>
    public class AppRuntimeTests
    {
        [Fact]
        public void FileCacheStoresAFileAndAWatchedFileOnceWhenItAppears()
        {
            var source = Path.GetTempFileName();
            File.WriteAllText(source, "startup log");
            var stored = new List<FileOperationEventArgs>();
            var cache = new FileCache();
            cache.Stored += (s, e) => { lock (stored) stored.Add(e); };

            var copy = cache.StoreFile(source, "startup");
            var report = cache.Watch("report");
            // Watching the same key again returns the same path. Only one "report" event is
            // expected, so it is stored once.
            Assert.Equal(report, cache.Watch("report"));
            File.WriteAllText(report, "tool report");

            Assert.True(cache.WatchersEmpty.WaitOne(10000));
            // The pause gives any duplicate Stored event time to arrive before the event list is
            // compared.
            Thread.Sleep(1500);
            Assert.Equal("startup log", File.ReadAllText(copy));
            Assert.Equal(new[] { "startup", "report" }, stored.Select(e => e.Identifier));
            Assert.Equal(new[] { copy, report }, stored.Select(e => e.Path));
            foreach (var file in new[] { source, copy, report })
                File.Delete(file);
        }

        /// <summary>Holds GetPath while it picks a path, once Go is reset.</summary>
        private class SlowPicker : FileCache
        {
            /// <summary>
            /// Go starts set, so ordinary picks pass straight through. Picking reports that
            /// GeneratePath was entered.
            /// </summary>
            public readonly ManualResetEvent Picking = new ManualResetEvent(false), Go = new ManualResetEvent(true);

            protected override string GeneratePath(string key)
            {
                Picking.Set();
                Go.WaitOne();
                return base.GeneratePath(key);
            }
        }

        [Fact]
        public void AWatchedFileAppearingWhileAPathIsPickedForItsKeyBreaksNeither()
        {
            var cache = new SlowPicker();
            var stored = new ManualResetEvent(false);
            cache.Stored += (s, e) => stored.Set();
            var report = cache.Watch("report");
            // After Clear, the next GetPath for the key must pick a path through GeneratePath.
            // Without that, the picker thread would never signal Picking and the test would hang.
            cache.Clear();
            // Go is reset so the next pick is held. Picking is reset because the earlier Watch may
            // already have set it.
            cache.Go.Reset();
            cache.Picking.Reset();
            Exception error = null;
            var picker = new Thread(() => { try { cache.GetPath("report"); } catch (Exception e) { error = e; } });
            picker.Start();

            cache.Picking.WaitOne();
            File.WriteAllText(report, "tool report");
            // The bounded wait lets the store happen while the pick is still held, without hanging
            // if it only comes after Go is set.
            stored.WaitOne(3000);
            cache.Go.Set();
            picker.Join();

            Assert.Null(error);
            // The watched file must still be stored, and the picker must finish without throwing.
            Assert.True(stored.WaitOne(10000));
            Assert.True(cache.WatchersEmpty.WaitOne(10000));
            File.Delete(report);
        }
    }
}
