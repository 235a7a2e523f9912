/*
 * Carries the host's application folder and startup arguments from SessionEventRouter to
 * SyncSession, which keeps both for later dumps.
 */
using System;

namespace App.Runtime
{
    // fired when host starts
    internal sealed class LaunchEventArgs : EventArgs
    {
        private string path;
        private string startupArguments;

        /// <summary>
        /// Values are passed through as read from the session event's data.
        /// </summary>
        public LaunchEventArgs(string path, string startupArguments)
        {
            Path = path;
            StartupArguments = startupArguments;
        }

        public string Path { get { return this.path; } private set { this.path = value; } }
        public string StartupArguments { get { return this.startupArguments; } private set { this.startupArguments = value; } }
    }
}
