/*
 * The Twitch channel's monitor: the host polls it while live; frmTwitchProps hands it the viewer
 * count, and OAuthTwitch.ShowAds the ad status (PropAdsStatus).
 */
using System;

namespace Twitch
{
	public class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor
	{
		/// <summary>
		/// The current count and the peak; each rise over the previous count adds to the total
		/// (5, 3, 8 give a total of 10).
		/// </summary>
		public void SetViewerCount(int count)
		{
			_totalViewers += Math.Max(0, count - _viewers);
			_maxViewers = Math.Max(_maxViewers, count);
			_viewers = count;
		}

		/// <summary>A text the host shows beside the viewers, e.g. PropAdsStatus.</summary>
		public void SetProperty(string key, string value)
		{
			Properties.SetStringProperty(key, value);
		}
	}
}
