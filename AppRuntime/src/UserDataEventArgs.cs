/*
 * Carries a signed-in user's email, username, id and endpoint hash to UserChanged handlers; the
 * values are set once in the constructor and are read-only afterwards.
 */
using System;

namespace App.Runtime
{
    // fired when user logged in
    internal sealed class UserDataEventArgs : EventArgs
    {
        private string email;
        private string username;
        private string userId;
        private string endpointHash;

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public UserDataEventArgs() { }

        /// <summary>
        /// endpointHash may be null when SyncSession could not compute it; the other three values
        /// come from the sign-in event unchanged.
        /// </summary>
        public UserDataEventArgs(string email, string username, string userId, string endpointHash)
        {
            Email = email;
            Username = username;
            UserId = userId;
            EndpointHash = endpointHash;
        }

        public string Email { get { return this.email; } private set { this.email = value; } }
        public string Username { get { return this.username; } private set { this.username = value; } }
        public string UserId { get { return this.userId; } private set { this.userId = value; } }
        public string EndpointHash { get { return this.endpointHash; } private set { this.endpointHash = value; } }
    }
}
