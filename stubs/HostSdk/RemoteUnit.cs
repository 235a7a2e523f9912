/*
 * STAND-IN for the event types of the host's remote unit (see README): a batch of the host's
 * session events as a program listening to the host receives it.
 */
using System;
using System.Collections.Generic;

namespace XSplitRemoteUnit
{
    /// <summary>One host event: its name and its named values.</summary>
    public class SessionEvent
    {
        public string Name { get; set; }

        public Dictionary<string, string> Data { get; set; }
    }

    public class SessionData
    {
        public List<SessionEvent> Events { get; set; }
    }

    public class SessionDataEventArgs : EventArgs
    {
        public SessionDataEventArgs(SessionData data)
        {
            Data = data;
        }

        public SessionData Data { get; private set; }
    }
}
