/*
 * STAND-IN for the host program's broadcast (see README): runs an add-in's side of a stream start
 * and stop (RTMP target, best location, viewer monitor, ad command). No video is encoded or sent,
 * so pausing it only sets a flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;

namespace Host
{
    public class Broadcast
    {
        private readonly ChannelProps _form;
        private readonly Channel _channel;
        private StreamAuth _auth;

        public Broadcast(ChannelProps form, Channel channel)
        {
            _form = form;
            _channel = channel;
        }

        public StartStreamArgs Args { get; private set; }
        public StreamMonitor Monitor { get; private set; }
        public Channel Channel { get { return _channel; } }
        /// <summary>When the broadcast started (UTC).</summary>
        public DateTime Started { get; private set; }
        public bool Paused { get; private set; }
        /// <summary>Why the start failed, for the user; null when there is nothing to show.</summary>
        public string Error { get; private set; }
        /// <summary>Called on the monitor's thread after each poll.</summary>
        public event Action<Broadcast> Polled;
        /// <summary>Called on the monitor's thread when the add-in's monitor has stopped the broadcast.</summary>
        public event Action<Broadcast> StoppedByMonitor;

        /// <summary>Runs an action on a new STA worker thread, as the host runs the add-ins' stream hooks.</summary>
        public static void RunOnWorker(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Asks the add-in for the RTMP target and best location, then starts the monitor.</summary>
        public bool Start()
        {
            try
            {
                _form.FixChannelSettings(true);
                _auth = _form.StreamAuth;
                _auth.Channel = _channel;
                _auth.Username = _channel.Username;
                _auth.Password = _channel.Password;
                _auth.StreamChannel = _channel.StreamChannel;
                if (!_auth.CheckRtmp())
                {
                    Error = "Authorization required: open the channel's properties and sign in.";
                    return false;
                }

                var args = Args = new StartStreamArgs { Channel = _channel, RtmpUrl = _channel.RtmpUrl, StreamName = _channel.StreamName };
                if (!_auth.GetRtmp(args) || args.Cancel)
                    return Failed(args.Exception);
                // A step that failed inside a start the add-in went on with is no failure of the start.
                args.Exception = null;

                if (_auth.IsAutoSelectLocation(args))
                {
                    args.Ingests = new Dictionary<string, string>(_auth.GetRtmpTargets());
                    _auth.OnBeforeGetBestLocationAsync(args);
                    if (!args.Cancel)
                        _auth.OnGetBestLocation(new PingThread.GetBestLocationArgs { Args = args, Callback = a => { } });
                    _auth.OnAfterGetBestLocationAsync(ref args);
                    Args = args;
                    if (!string.IsNullOrEmpty(args.AutoIngestUrl))
                        args.RtmpUrl = args.AutoIngestUrl;
                    if (args.Cancel || args.Exception != null)
                        return Failed(args.Exception);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return Failed(ex);
            }

            Started = DateTime.UtcNow;
            var host = _form.Host as AddinHost;
            if (host != null)
                host.Broadcast = this;
            Monitor = _form.CreateStreamMonitor(_channel.Name) as StreamMonitor;
            if (Monitor != null)
                Monitor.Start(stopStream =>
                {
                    if (Polled != null)
                        Polled(this);
                    if (stopStream)
                    {
                        Stop();
                        if (StoppedByMonitor != null)
                            StoppedByMonitor(this);
                    }
                });
            return true;
        }

        /// <summary>Nothing to show for a start the user cancelled or the add-in has reported.</summary>
        private bool Failed(Exception ex)
        {
            Error = ex is HandledException || (ex == null && Args.Cancel) ? null : ex is ShowMessageException ? ex.Message : "The broadcast could not start.";
            return false;
        }

        /// <summary>The host's ad command: a 30 s ad break; the add-in reports on it through the monitor.</summary>
        public bool RunAd()
        {
            ushort length = 30;
            try
            {
                return _auth.ShowAds(_channel, ref length, Monitor);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return false;
            }
        }

        public void Stop()
        {
            _auth.OnBeforeStreamStop(Args);
            if (Monitor != null)
                Monitor.Stop();
            var host = _form.Host as AddinHost;
            if (host != null && host.Broadcast == this)
                host.Broadcast = null;
            _auth.OnAfterStreamStop(Args);
        }

        /// <summary>Pauses or resumes the stream; true when it is paused now.</summary>
        public bool TogglePause()
        {
            return Paused = !Paused;
        }
    }
}
