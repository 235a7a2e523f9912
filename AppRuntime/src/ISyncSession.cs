using System;

namespace App.Runtime
{
    /// <summary>The session's stages as the form hears them.</summary>
    internal interface ISyncSession
    {
        // a stage's files are stored
        event EventHandler SyncCompleted;
        // the host has started
        event EventHandler HostStarted;
        // the user has signed in
        event EventHandler<UserDataEventArgs> UserChanged;
        // the user has logged out
        event EventHandler LoggedOut;
        // the host is exiting
        event EventHandler Exiting;
    }
}
