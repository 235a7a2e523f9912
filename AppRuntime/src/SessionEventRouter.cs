/*
 * Turns batches of session events from its base class into typed events. Each incoming event is
 * matched by name against string-table entries. Host-start and sign-in events also read named
 * values from the event data and are passed on as LaunchEventArgs or SignInEventArgs. The two
 * other names are raised with empty arguments, and unknown names are ignored.
 */
using System;
using System.Diagnostics;
using XSplitRemoteUnit;

namespace App.Runtime
{
    internal sealed class SessionEventRouter : EventRouterBase
    {
        private static class EventNames
        {
            public const string HostStartedName = "host-started";
            public const string SignedInName = "signed-in";
            public const string LoggedOutName = "logged-out";
            public const string ExitingName = "exiting";
            public const string AppDirName = "appdir";
            public const string StartupArgsName = "startup-args";
            public const string MediaComName = "vhmediacom.dll";
            public const string MediaComExtName = "vhmediacomext.dll";
            public const string GameSourceName = "xsplitgamesource32.dll";
            public const string MultiWriterName = "vhmultiwriterext2.exe";
            public const string UserIdName = "userid";
            public const string EmailName = "email";
            public const string UsernameName = "username";
            public const string RecordingsFolderName = "myrecordingsfolder";
            public const string ExclusionFolderName = "exclusionfolder";
        }

        // fired when host has started
        public event EventHandler<LaunchEventArgs> HostStarted;
        // fired when user has logged in
        public event EventHandler<SignInEventArgs> SignedIn;
        // fired when user has logged out
        public event EventHandler LoggedOut;
        // fired when xsplit is exiting
        public event EventHandler Exiting;

        /// <summary>
        /// Held for a whole batch, so the events of one batch are raised in order before another
        /// batch is processed.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Routing starts at construction; SyncSession attaches its handlers right after it creates
        /// the router.
        /// </summary>
        public SessionEventRouter() { SessionDataReceived += ProcessSessionData; }

        private void ProcessSessionData(object sender, SessionDataEventArgs e)
        {
            lock (syncRoot)
            {
                // Events are handled in the order the batch lists them, and one batch may hold
                // several kinds.
                foreach (SessionEvent sessionEvent in e.Data.Events)
                {
                    string name = sessionEvent.Name;

                    // Names are compared with ordinal string equality, so case and any spaces must
                    // match exactly.
                    if (name == StringTable.GetString(6653))
                    {
                        string appDir;
                        // A missing value is only written to debug output. The event is still
                        // raised with whatever the lookup left in appDir.
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(6733), out appDir))
                        {
                            Debug.WriteLine(StringTable.GetString(6746));
                        }
                        string startupArgs;
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(6807), out startupArgs))
                        {
                            Debug.WriteLine(StringTable.GetString(6832));
                        }

                        Diagnostics.Raise(HostStarted, this, new LaunchEventArgs(appDir, startupArgs));
                    }
                    else if (name == StringTable.GetString(6678))
                    {
                        string userId;
                        // Same rule as above: each of the four values is optional. SyncSession's
                        // user and exclusion dumps check the values they need with IsNullOrEmpty.
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(6895), out userId))
                        {
                            Debug.WriteLine(StringTable.GetString(6908));
                        }
                        string email;
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(856), out email))
                        {
                            Debug.WriteLine(StringTable.GetString(6951));
                        }
                        string username;
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(2282), out username))
                        {
                            Debug.WriteLine(StringTable.GetString(7000));
                        }
                        string exclusionFolder;
                        if (!sessionEvent.Data.TryGetValue(StringTable.GetString(7045), out exclusionFolder))
                        {
                            Debug.WriteLine(StringTable.GetString(7076));
                        }

                        Diagnostics.Raise(SignedIn, this, new SignInEventArgs(userId, email, username, exclusionFolder));
                    }
                    else if (name == StringTable.GetString(6697))
                    {
                        // Raised with no data; SyncSession answers it with ProcessLoggedOut.
                        Diagnostics.Raise(LoggedOut, this, EventArgs.Empty);
                    }
                    else if (name == StringTable.GetString(6718))
                    {
                        // SyncSession answers this one with ProcessExiting, which closes the
                        // router.
                        Diagnostics.Raise(Exiting, this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
