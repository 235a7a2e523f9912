using System;

namespace App.Runtime
{
    /// <summary>The session's stages as the form hears them.</summary>
    internal interface ISyncSession
    {
        // a stage's files are stored
        event EventHandler SessionClosed;
        // the host has started
        event EventHandler SendingStarted;
        // the user has signed in
        event EventHandler<UserDataEventArgs> UserChanged;
        // the user has logged out
        event EventHandler ViewRequested;
        // the host is exiting
        event EventHandler LogSaved;
    }
}
