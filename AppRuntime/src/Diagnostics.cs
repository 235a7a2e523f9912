/*
 * Raises events, writes the program's log (trace output), watches for a file, computes the
 * endpoint hash and file digests, and starts the external report tool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace App.Runtime
{
    internal static class Diagnostics
    {
        /// <summary>Raises the event when it has handlers; args may be null.</summary>
        internal static void Raise(EventHandler handler, object sender, EventArgs args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        internal static void Raise<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>Logs a line.</summary>
        internal static void Log(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + message);
        }

        /// <summary>Logs an exception.</summary>
        internal static void LogException(Exception e)
        {
            Log(e.ToString());
        }

        /// <summary>Logs the path a watch waits for.</summary>
        internal static void LogWatching(string path)
        {
            Log("Watching " + path);
        }

        /// <summary>
        /// Watches dir for a file matching filter being created or changed. The handler gets the
        /// first event only, once the file can be opened for reading; the watcher then raises no
        /// more.
        /// </summary>
        internal static FileSystemWatcher WatchOnce(string dir, string filter, FileSystemEventHandler handler)
        {
            var watcher = new FileSystemWatcher(dir, filter);
            int fired = 0;
            FileSystemEventHandler once = delegate(object sender, FileSystemEventArgs e)
            {
                if (Interlocked.Exchange(ref fired, 1) == 0)
                {
                    watcher.EnableRaisingEvents = false;
                    WaitUntilReadable(e.FullPath);
                    handler(sender, e);
                }
            };
            watcher.Created += once;
            watcher.Changed += once;
            watcher.EnableRaisingEvents = true;
            return watcher;
        }

        private static void WaitUntilReadable(string path)
        {
            while (true)
            {
                try
                {
                    using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        return;
                    }
                }
                catch (FileNotFoundException)
                {
                    return;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The user's part of the endpoint hash: the user id and the digest of the stored
        /// shared-data copy. A missing copy throws.
        /// </summary>
        internal static string UserHashPart(string userId, string sharedDataCopyPath)
        {
            return userId + FileDigest(sharedDataCopyPath);
        }

        /// <summary>The endpoint hash: the digest of the user's part and the email.</summary>
        internal static string EndpointHash(string userPart, string email)
        {
            return StreamDigest(new MemoryStream(Encoding.UTF8.GetBytes(userPart + email)));
        }

        internal static string JoinLines(IEnumerable<string> lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Starts a program hidden and does not wait for it; a failure is logged and answers false.
        /// </summary>
        internal static bool StartHidden(string program, string args)
        {
            try
            {
                var info = new ProcessStartInfo(program, args) { UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                using (Process.Start(info))
                {
                }
            }
            catch (Exception e)
            {
                LogException(e);
                return false;
            }
            return true;
        }

        /// <summary>The hex MD5 digest of a file.</summary>
        internal static string FileDigest(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return StreamDigest(stream);
            }
        }

        internal static string StreamDigest(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
