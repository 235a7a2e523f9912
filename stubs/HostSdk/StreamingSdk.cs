/*
 * STAND-IN for the host's streaming SDK (see README): the stream-auth base every add-in's sign-in
 * class derives from, the properties-form base the add-ins name, and the viewer-count monitor.
 * The host's encoder and RTMP output are not rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using BriviRa.Quamelix.AddinFramework;

namespace BriviRa.StreamingSdk
{
    public class ChannelPropsForm1 : ChannelProps
    {
    }

    public class SocialChannelProps1 : SocialChannel1
    {
    }

    public class PingThread
    {
        public class GetBestLocationArgs
        {
            public Action<GetBestLocationArgs> Callback;
            public StartStreamArgs Args;
        }
    }

    public class StreamAuth : OAuthBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string StreamChannel { get; set; }
        public virtual string ShareLink { get; set; }
        public Channel Channel { get; set; }

        /// <summary>The site's API host, for the host's port check; none by default.</summary>
        public virtual string ApiDomain
        {
            get { return null; }
        }

        public string UrlEncode(string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        /// <summary>True when GetRtmp(out, out) gives both an URL and a stream name.</summary>
        public virtual bool CheckRtmp()
        {
            string rtmpUrl, streamName;
            return GetRtmp(out rtmpUrl, out streamName);
        }

        /// <summary>
        /// The stream channel alone, when one is set; an empty list for a sign-in class that lists
        /// the site's channels itself (and adds them to this one).
        /// </summary>
        public virtual Dictionary<string, string> GetChannels()
        {
            var channels = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(StreamChannel) && GetType().GetMethod("GetChannels").DeclaringType == typeof(StreamAuth))
                channels[StreamChannel] = StreamChannel;
            return channels;
        }

        public virtual Dictionary<string, string> GetRtmpTargets()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>"Stream key only": the channel's own URL and stream name.</summary>
        public virtual bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = Channel != null ? Channel.RtmpUrl : null;
            streamName = Channel != null ? Channel.StreamName : null;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        public virtual bool GetRtmp(StartStreamArgs args)
        {
            if (args.Channel != null)
                Channel = args.Channel;

            string rtmpUrl, streamName;
            if (!GetRtmp(out rtmpUrl, out streamName))
            {
                if (args.Exception == null)
                    args.Exception = new ShowMessageException("No RTMP URL or stream name for this channel.");
                return false;
            }

            args.RtmpUrl = !string.IsNullOrEmpty(Channel.PreferredRtmpUrl) ? Channel.PreferredRtmpUrl : rtmpUrl;
            args.StreamName = streamName;
            if (args.ShareLink == null)
                args.ShareLink = ShareLink;
            Channel.RtmpUrl = rtmpUrl;
            Channel.StreamName = streamName;
            return true;
        }

        public virtual bool IsAutoSelectLocation(StartStreamArgs args)
        {
            return !args.xsplitbwtest;
        }

        public virtual void OnBeforeGetBestLocationAsync(StartStreamArgs args)
        {
        }

        /// <summary>Called after each round of the location test, with the results so far.</summary>
        public virtual void OnGetBestLocationElapsed(StartStreamArgs args)
        {
        }

        /// <summary>
        /// Times a TCP connect to each ingest on this machine (no other address is contacted; those
        /// keep their listed order) and picks the fastest. Each ingest is a round: its time goes
        /// into PingTable and PingData, then OnGetBestLocationElapsed hears of it.
        /// </summary>
        public virtual void OnGetBestLocation(PingThread.GetBestLocationArgs args)
        {
            var best = long.MaxValue;
            var order = 0;
            var ingests = args.Args.Ingests.Where(i => !string.IsNullOrEmpty(i.Value)).ToList();
            var table = new List<string[]>();
            var elapsed = Stopwatch.StartNew();
            args.Args.PingData = new DisplayStore();
            args.Args.AutoIngestTime = ingests.Count * 2000;
            foreach (var ingest in ingests)
            {
                Uri uri;
                if (!Uri.TryCreate(ingest.Value, UriKind.Absolute, out uri))
                    continue;
                var time = 10000L + order++;
                if (uri.IsLoopback || uri.Host == "localhost")
                {
                    var watch = Stopwatch.StartNew();
                    try
                    {
                        using (var client = new TcpClient())
                            if (client.ConnectAsync(uri.Host, uri.Port > 0 ? uri.Port : 1935).Wait(2000))
                                time = watch.ElapsedMilliseconds;
                    }
                    catch (AggregateException)
                    {
                    }
                }
                if (time < best)
                {
                    best = time;
                    args.Args.AutoIngestName = ingest.Key;
                    args.Args.AutoIngestUrl = ingest.Value;
                }
                args.Args.PingData.Add(table.Count, time);
                table.Add(new[] { ingest.Key, time + " ms" });
                args.Args.PingTable = table.ToArray();
                args.Args.AutoIngestElapsedTime = (int)elapsed.ElapsedMilliseconds;
                OnGetBestLocationElapsed(args.Args);
            }
            args.Callback(args);
        }

        public virtual void OnAfterGetBestLocationAsync(ref StartStreamArgs args)
        {
        }

        public virtual void OnBeforeStreamStop(StartStreamArgs args)
        {
        }

        public virtual void OnAfterStreamStop(StartStreamArgs args)
        {
        }

        /// <summary>The host's ad command while live: an ad break of length seconds.</summary>
        public virtual bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
        {
            return ShowAds(channel, length, streamStat);
        }

        public virtual bool ShowAds(Channel channel, ushort length, IStreamStat streamStat)
        {
            return false;
        }

        public virtual bool ShowAds(Channel channel, ushort length)
        {
            return false;
        }

        /// <summary>An ad break for a trigger (a hotkey, a scene); length: the one asked for.</summary>
        public virtual bool ShowAds(Channel channel, string triggerName, out ushort length)
        {
            length = 0;
            return false;
        }
    }

    /// <summary>
    /// Polls the add-in's handler every Interval ms (first at once) on a worker thread while a
    /// broadcast runs; the host reads the viewer counts after each poll.
    /// </summary>
    public class StreamMonitor : IStreamStat
    {
        private Action _fetchChannelMetrics;
        private Timer _timer;
        private Action<bool> _polled;

        protected int _viewers, _maxViewers, _totalViewers;
        private readonly ServiceProperties _properties = new ServiceProperties();

        public int Interval { get; set; } = 15000;
        public int Viewers { get { return _viewers; } }
        public int MaxViewers { get { return _maxViewers; } }
        public int TotalViewers { get { return _totalViewers; } }
        public virtual bool SupportViewerCount { get { return true; } }
        /// <summary>Set by the add-in while an ad runs.</summary>
        public bool IsAdsRunning { get; set; }

        /// <summary>What the host shows beside the viewers (e.g. PropAdsStatus, PropAdsStatusCountdown, PropAdsStatusStartTime).</summary>
        public ServiceProperties Properties
        {
            get { return _properties; }
        }

        /// <summary>Stores a string, int or DateTime into Properties.</summary>
        public void SetProperty<T>(string name, T value)
        {
            object boxed = value;
            if (boxed is int)
                _properties.SetIntegerProperty(name, (int)boxed);
            else if (boxed is DateTime)
                _properties.SetDateTimeProperty(name, (DateTime)boxed);
            else
                _properties.SetStringProperty(name, boxed == null ? null : boxed.ToString());
        }

        public void SetFetchChannelMetricsHandler(Action handler)
        {
            _fetchChannelMetrics = handler;
        }

        public virtual void CheckStreamStatus(out bool stopStream)
        {
            stopStream = false;
        }

        /// <summary>Starts polling; polled gets true when the monitor asks to stop the broadcast.</summary>
        public void Start(Action<bool> polled)
        {
            _polled = polled;
            _timer = new Timer(Poll, null, 0, Timeout.Infinite);
        }

        public void Stop()
        {
            var timer = Interlocked.Exchange(ref _timer, null);
            if (timer != null)
                timer.Dispose();
        }

        private void Poll(object state)
        {
            var stopStream = false;
            try
            {
                if (_fetchChannelMetrics != null)
                    _fetchChannelMetrics();
                CheckStreamStatus(out stopStream);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            var timer = _timer;
            if (timer == null)
                return;
            _polled(stopStream);
            try
            {
                timer.Change(Interval, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}

namespace BriviRa.StreamingSdk.FacebookLiveIngestor
{
    /// <summary>Placeholder: the host's ingest helpers of this namespace are not part of this stand-in.</summary>
    public static class FacebookLiveIngestorPlaceholder
    {
    }
}

namespace BriviRa.Quamelix.StreamingSdk
{
    /// <summary>Placeholder: imported by the add-ins, nothing of it used.</summary>
    public static class StreamingSdkPlaceholder
    {
    }
}

namespace BriviRa.Quamelix.StreamingSdk.Classes
{
    /// <summary>Placeholder: imported by the add-ins, nothing of it used.</summary>
    public static class StreamingSdkClassesPlaceholder
    {
    }
}

namespace BriviRa.StreamingSdk.Api
{
    /// <summary>The namespace is imported by the add-ins; nothing in it is used.</summary>
    public static class StreamingApiPlaceholder
    {
    }
}
