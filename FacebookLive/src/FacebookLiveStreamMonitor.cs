/*
 * Viewer monitor of a live video: the form's handler reports each polled count and the seconds
 * left, and the monitor stops the broadcast when the video is no longer live or its time is up.
 */
using System;
using BriviRa.StreamingSdk;

namespace FacebookLive
{
    internal class FacebookLiveStreamMonitor : StreamMonitor
    {
        private int oldViewers;
        private DateTime? endTime;

        /// <param name="parent">The form whose handler polls for this monitor.</param>
        public FacebookLiveStreamMonitor(FacebookLiveProps parent)
        {
        }

        /// <summary>
        /// Seconds the video may still run; the broadcast stops when they are up. int.MaxValue or
        /// 0 sets no limit.
        /// </summary>
        public int FacebookLiveTimeLimit
        {
            set { endTime = value > 0 && value < int.MaxValue ? DateTime.UtcNow.AddSeconds(value) : (DateTime?)null; }
        }

        /// <summary>Set when the video is no longer live: the broadcast stops after the poll.</summary>
        public bool StopStream { get; set; }

        /// <summary>
        /// Records the current count and the peak; each rise over the previous count adds to the
        /// total, so counts of 5, 3 and 8 give a total of 10. The seconds the site has left for the
        /// video (int.MaxValue: no limit) set the time limit anew and are shown as PropSecondsLeft.
        /// </summary>
        public void UpdateMonitor(int viewers, int secondsLeft)
        {
            _viewers = viewers;
            _maxViewers = Math.Max(_maxViewers, viewers);
            if (oldViewers < _viewers)
                _totalViewers += _viewers - oldViewers;
            oldViewers = _viewers;
            endTime = secondsLeft < int.MaxValue ? DateTime.UtcNow.AddSeconds(secondsLeft) : (DateTime?)null;
            SetProperty<string>("PropSecondsLeft", secondsLeft < int.MaxValue ? secondsLeft + " s left" : null);
        }

        public override void CheckStreamStatus(out bool stopStream)
        {
            stopStream = StopStream || endTime.HasValue && DateTime.UtcNow >= endTime.Value;
        }
    }
}
