/*
 * One broadcast of the event list. Its tags and category belong to the broadcast's video, not to
 * the broadcast: they are read from the video at their first use.
 */
using GoogleServicesAPI.YouTube;
using Google.Apis.YouTube.v3.Data;

namespace YouTubeLive
{
    public class BroadcastObject
    {
        private readonly YouTubeClient ytClient;
        private Video video;

        public BroadcastObject(LiveBroadcast broadcast, YouTubeClient ytClient)
        {
            Broadcast = broadcast;
            this.ytClient = ytClient;
        }

        public LiveBroadcast Broadcast { get; private set; }

        /// <summary>The video's tags joined with ","; empty when it has none or cannot be read.</summary>
        public string Tags
        {
            get { return Video != null && Video.Snippet.Tags != null ? string.Join(",", Video.Snippet.Tags) : ""; }
        }

        /// <summary>The video's category id; null when it cannot be read.</summary>
        public string Category
        {
            get { return Video != null ? Video.Snippet.CategoryId : null; }
        }

        /// <summary>Read again at the next use while it cannot be read.</summary>
        private Video Video
        {
            get { return video ?? (video = ytClient.GetVideo(Broadcast.Id)); }
        }
    }
}
