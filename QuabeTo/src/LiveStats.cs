/*
 * Viewer monitor of a live channel: the form's handler reports each polled count.
 */
using BriviRa.StreamingSdk;

namespace QuabeTo
{
    public class LiveStats : StreamMonitor
    {
        private int oldViewers;

        /// <summary>
        /// Records the current count and the peak; each rise over the previous count adds to the
        /// total, so counts of 5, 3 and 8 give a total of 10 and a peak of 8.
        /// </summary>
        public void SetViewerCount(int viewers)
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
