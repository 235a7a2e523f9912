/*
 * Moves a broadcast toward live and then tracks its audience; ManageStatus is meant to be called
 * repeatedly after Init. Until the status reads live, each call reads the lifecycle status and,
 * unless transitions are manual or isDefault is set, asks for at most one step forward. Once live,
 * each call instead fetches the concurrent viewer count. SetViewerCount folds that count into the
 * current, peak and running-total figures.
 */
namespace YouTubeLive
{
    using System;
    using GoogleServicesAPI.YouTube;
    using BriviRa.Quamelix.AddinFramework;
    using Google.Apis.YouTube.v3;
    public class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor
    {
        private YouTubeClient ytClient;
        private string broadcastId;
        private bool? enableMonitorStream;
        /// <summary>
        /// Holds the previous count so that only rises add to the total; it starts at 0, so the
        /// first count is added in full.
        /// </summary>
        private int oldViewers;
        private bool isDefault;
        private bool isManualTransition;
        /// <summary>
        /// Once set, status checks and transitions stop and every call polls viewers, until Init
        /// starts the next broadcast.
        /// </summary>
        private bool isLive = false;
        public bool Initialized = false;

        public StreamMonitor()
        {

        }

        public StreamMonitor(int interval)
        {
            this.Interval = interval;
        }

        public void Init(YouTubeClient ytClient, string broadcastId, bool enableMonitorStream, bool isDefault, bool isManualTransition)
        {
            this.ytClient = ytClient;
            this.broadcastId = broadcastId;
            this.enableMonitorStream = enableMonitorStream;
            this.isDefault = isDefault;
            this.isManualTransition = isManualTransition;
            isLive = false;
            oldViewers = 0;
            Initialized = true;
        }

        public void ManageStatus()
        {
            if (!isLive && this.Initialized)
            {
                Utils.WriteToDebugView("YouTubeLive Broadcast Id: " + broadcastId);
                string lifeCycleStatus = null;
                try
                {
                    var bc = ytClient.ListLiveBroadcasts(broadcastId);

                    if (bc != null)
                    {
                        // An empty item list leaves lifeCycleStatus null, which matches no case
                        // below, so nothing changes on this call.
                        var bcItem = bc.Items.Count > 0 ? bc.Items[0] : null;
                        lifeCycleStatus = bcItem?.Status?.LifeCycleStatus;
                    }
                    else
                    {
                        // A null result counts as a failed request, and the client's last
                        // exception is logged.
                        Utils.LogException(ytClient.LastException, "Possible error listing LiveBroadcasts for " + broadcastId);
                        Utils.WriteToDebugView("Possible error LiveBroadcasts for " + broadcastId);
                    }
                    
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "Error getting LifeCycleStatus for " + broadcastId);
                    Utils.WriteToDebugView("Error getting LifeCycleStatus for " + broadcastId);
                }

                Utils.WriteToDebugView("YouTubeLive LifeCycleStatus: " + lifeCycleStatus);

                // Only this reading sets isLive; the transitions below do not, so a later call
                // must see live before polling begins.
                if (lifeCycleStatus == "live")
                {
                    isLive = true;
                    return;
                }

                if (isManualTransition)
                {
                    return;
                }

                // Value is safe to read here because this branch requires Initialized, and Init
                // always assigns the field. With monitoring on, one call moves ready to testing
                // and a later call moves testing to live.
                if (enableMonitorStream.Value)
                {
                    string lifeCycleStatusTrans = null;
                    try
                    {
                        if (!isDefault && lifeCycleStatus == "ready")
                        {
                            ytClient.TransitionLiveBroadcast(this.broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Testing);
                            // This is set after the request, so if the request throws, the error
                            // message shows it as null.
                            lifeCycleStatusTrans = "testing";
                        }
                        else if (!isDefault && lifeCycleStatus == "testing")
                        {
                            ytClient.TransitionLiveBroadcast(this.broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Live);
                            lifeCycleStatusTrans = "live";
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex, $"Error transitioning from {lifeCycleStatus} to {lifeCycleStatusTrans} for {broadcastId}");
                        Utils.WriteToDebugView($"Error transitioning from {lifeCycleStatus} to {lifeCycleStatusTrans} for {broadcastId}");
                    }
                }
                else
                {
                    // With monitoring off, ready goes straight to live and testing gets no
                    // transition.
                    if (!isDefault && lifeCycleStatus == "ready")
                    {
                        try
                        {
                            ytClient.TransitionLiveBroadcast(this.broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Live);
                        }
                        catch (Exception ex)
                        {
                            Utils.LogException(ex, "Error transitioning from " + lifeCycleStatus + " to live for " + broadcastId);
                            Utils.WriteToDebugView("Error transitioning from " + lifeCycleStatus + " to live for " + broadcastId);
                        }
                    }
                }
            }
            else if (this.Initialized)
            {
                // A null count becomes 0 and is recorded as the current count.
                SetViewerCount((int?)this.ytClient.GetConcurrentViewers(this.broadcastId) ?? 0);
            }
        }

        private void SetViewerCount(int viewers)
        {
            // Negative counts are ignored and leave every figure unchanged.
            if (viewers < 0)
                return;

            _viewers = viewers;

            if (_viewers > _maxViewers)
            {
                _maxViewers = _viewers;
            }

            // For example, counts of 5, 3 and 8 add 5, then 0, then 5, giving a total of 10 and a
            // peak of 8.
            if (oldViewers < _viewers)
            {
                _totalViewers += (_viewers - oldViewers);
            }

            oldViewers = _viewers;
        }
    }
}
