/*
 * The viewer count of a live Ustream channel, polled by the host every Interval ms through the
 * form's authorization.
 */
using System;
using BriviRa.StreamingSdk;

namespace UStreamAddIn
{
    internal class UStreamStreamMonitor : StreamMonitor
    {
        private readonly UStreamProps parent;

        public UStreamStreamMonitor(UStreamProps parent, string channelName)
        {
            // The channel is the authorization's: the host sets it before the start.
            this.parent = parent;
            Interval = 15000;
            SetFetchChannelMetricsHandler(FetchChannelMetrics);
        }

        public override bool SupportViewerCount
        {
            get { return true; }
        }

        private void FetchChannelMetrics()
        {
            _viewers = ((OAuthUStream)parent.StreamAuth).GetViewerCount();
            _maxViewers = Math.Max(_maxViewers, _viewers);
        }
    }
}
