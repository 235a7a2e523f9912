/*
 * Viewer monitor of a live channel: each tick reads the chosen channel's viewer count and live
 * state. A channel that is not live has no viewers; a failed read keeps the last figures.
 */
using System;
using System.Net;
using System.Web;

using BriviRa.StreamingSdk;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace TalkTV
{
    public class TalkTVMonitor : StreamMonitor
    {
        private readonly TalkTVProps parent;
        private int oldViewers;

        /// <summary>
        /// Reads the channel the host started (the form's StreamAuth.Channel), whose id the stats
        /// are kept under; the user and channel names are not needed for that.
        /// </summary>
        public TalkTVMonitor(TalkTVProps parent, string username, string channelName)
        {
            this.parent = parent;
            SetFetchChannelMetricsHandler(FetchChannelMetrics);
        }

        private void FetchChannelMetrics()
        {
            try
            {
                RStats stats = Api.GetStats(parent.StreamAuth.Channel.StreamChannel);
                if (stats.success)
                    SetViewerCount(stats.live ? stats.viewers : 0);
            }
            catch (Exception ex) when (ex is WebException || ex is HttpParseException)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Records the current count and the peak; each rise over the previous count adds to the
        /// total, so counts of 5, 3 and 8 give a total of 10 and a peak of 8.
        /// </summary>
        private void SetViewerCount(int viewers)
        {
            _viewers = viewers;
            if (_viewers > _maxViewers)
                _maxViewers = _viewers;
            if (oldViewers < _viewers)
                _totalViewers += _viewers - oldViewers;
            oldViewers = _viewers;
        }
    }
}
