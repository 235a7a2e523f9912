/*
 * Carries a sign-in's id, email, username and exclusion folder from SessionEventRouter to
 * SyncSession; the values are set once and are read-only.
 */
using System;

namespace App.Runtime
{
    // fired when user logged in
    internal sealed class SignInEventArgs : EventArgs
    {
        private string id;
        private string email;
        private string username;
        private string exclusionPath;

        /// <summary>
        /// SyncSession passes Id and Email to the endpoint-hash computation and uses ExclusionPath
        /// as the folder for the FolderKeys dumps.
        /// </summary>
        public SignInEventArgs(string id, string email, string username, string exclusionPath)
        {
            Id = id;
            Email = email;
            Username = username;
            ExclusionPath = exclusionPath;
        }

        public string Id { get { return this.id; } private set { this.id = value; } }
        public string Email { get { return this.email; } private set { this.email = value; } }
        public string Username { get { return this.username; } private set { this.username = value; } }
        public string ExclusionPath { get { return this.exclusionPath; } private set { this.exclusionPath = value; } }
    }
}
