/*
 * Receives the host's session events. One listener thread serves every open router: it waits on a
 * local named pipe for the host, reads one JSON batch a line ({"Events":[{"Name":...,"Data":{...}}]})
 * and raises SessionDataReceived with it on each router that is open. Closing takes the router off
 * the listener and reports Closed from a pool thread, so it never blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Web.Script.Serialization;
using XSplitRemoteUnit;

namespace App.Runtime
{
    internal abstract class EventRouterBase : SignalGate
    {
        internal const string PipeName = "BroadcastHost.SessionEvents";

        private static readonly List<EventRouterBase> routers = new List<EventRouterBase>();
        private static Thread listener;

        protected event EventHandler<SessionDataEventArgs> SessionDataReceived;

        protected override void RequestOpen()
        {
            lock (routers)
            {
                routers.Add(this);
                if (listener == null)
                {
                    listener = new Thread(Listen) { IsBackground = true };
                    listener.Start();
                }
            }
            IsOpen = true;
        }

        protected override void RequestClose()
        {
            lock (routers)
            {
                routers.Remove(this);
            }
            ThreadPool.QueueUserWorkItem(delegate { IsOpen = false; });
        }

        private static void Listen()
        {
            var serializer = new JavaScriptSerializer();
            while (true)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(PipeName, PipeDirection.In))
                    {
                        pipe.WaitForConnection();
                        var reader = new StreamReader(pipe);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            var args = new SessionDataEventArgs(serializer.Deserialize<SessionData>(line));
                            List<EventRouterBase> open;
                            lock (routers)
                            {
                                open = new List<EventRouterBase>(routers);
                            }
                            foreach (var router in open)
                            {
                                Diagnostics.Raise(router.SessionDataReceived, router, args);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Diagnostics.LogException(e);
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
