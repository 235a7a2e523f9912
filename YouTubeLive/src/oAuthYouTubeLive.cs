/*
 * Connects the host's stream-start sequence to YouTube Live through a YouTubeClient. Stored OAuth
 * tokens are loaded into that client, and GetRtmp checks the credentials and adjusts encoder
 * settings. OnBeforeGetBestLocationAsync then picks or creates a broadcast and an ingest stream,
 * fits resolution, frame rate and bitrate to them, binds the two, and writes the ingestion address
 * and stream name into the stream arguments. Those arguments are cloned into _streamArgs and
 * handed back by OnAfterGetBestLocationAsync. After streaming stops, OnAfterStreamStop may
 * complete the broadcast and delete its stream. Tokens, broadcast and stream ids and the
 * default-broadcast flag live on the instance, so these calls must run in that order on the same
 * object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GoogleServicesAPI;
using GoogleServicesAPI.YouTube;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using XSplit.ControlLibrary;
using LiveStreamCdnFormat = GoogleServicesAPI.YouTube.YouTubeClient.LiveStreamCdnFormat;
using LiveStreamCdnResolution = GoogleServicesAPI.YouTube.YouTubeClient.LiveStreamCdnResolution;
using LiveStreamCdnFrameRate = GoogleServicesAPI.YouTube.YouTubeClient.LiveStreamCdnFrameRate;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace YouTubeLive
{
	/// <summary>
	/// Stream authentication for one YouTube account, driven by the host through the StreamAuth
	/// overrides and by frmYouTubeLive, which owns this instance and supplies host access,
	/// localized text and the port 443 check.
	/// </summary>
	public class oAuthYouTubeLive : StreamAuth
	{
		private const string GrowlSeparator = "\r\n";
		private Guid _serviceId = new Guid("6CAFFE7A-3C74-4eab-960E-48E944BF5CA8");

		/// <summary>
		/// Token fields hold the strings saved by CreateNewAccount and read back by LoadToken.
		/// mBroadcastId and mStreamId are set only once a broadcast and stream are bound, and
		/// OnAfterStreamStop relies on them.
		/// </summary>
		private string accessToken = "", refreshToken = "", expires_in = "", token_issued = "", mTitle = "", mChannelCategory = "", mPrivacy = "", mBroadcastId = "", mStreamId = "";

		public YouTubeClient YTClient = null;
		public List<LiveBroadcast> validBroadcasts = null;
		private static string _mAppName, _mDevKey, _mClientId, _mClientSecret, _mApiKey;
		private frmYouTubeLive mParent = null;
		/// <summary>
		/// mIsDefaultBroadcast decides later whether binding, bitrate changes and the end-of-stream
		/// prompt are skipped. isManualTransition is taken from the popup and passed on to the
		/// monitor.
		/// </summary>
		private bool mIsDefaultBroadcast = false, isManualTransition = false;
		internal string _apiDomain = null;
		/// <summary>
		/// Holds the stream arguments between OnBeforeGetBestLocationAsync and
		/// OnAfterGetBestLocationAsync, either the original object or the clone made after a
		/// successful bind.
		/// </summary>
		private StartStreamArgs _streamArgs = null;
		/// <summary>
		/// Non-null only while the end-broadcast dialog is open, so a second stop event during that
		/// time does not open another prompt.
		/// </summary>
		private EndBroadcastPrompt endPrompt = null;

		/// <summary>
		/// Non-null only while the broadcast selection dialog exists. The final API error alert
		/// checks this field and is shown only when it is null.
		/// </summary>
		private StreamPopup popup = null;

		internal static string mAppName
		{
			get
			{
				// The value is read from config once and cached in the static field. A null or
				// empty result is read again on the next access. The other credential properties
				// below follow the same pattern.
				if (string.IsNullOrEmpty(_mAppName)) _mAppName = StaticClass.CheckConfig<string>("YTAPPNAME", "ytappname", "XSplit Broadcaster");
				return _mAppName;
			}
		}

		internal static string mDevKey
		{
			get
			{
				if (string.IsNullOrEmpty(_mDevKey)) _mDevKey = StaticClass.CheckConfig<string>("YTDEVKEY", "ytdevkey", "YOUR_DEVELOPER_KEY");
				return _mDevKey;
			}
		}

		internal static string mClientId
		{
			get
			{
				if (string.IsNullOrEmpty(_mClientId)) _mClientId = StaticClass.CheckConfig<string>("YTCLIENTID", "ytclientid", "YOUR_CLIENT_ID");
				return _mClientId;
			}
		}

		internal static string mClientSecret
		{
			get
			{
				if (string.IsNullOrEmpty(_mClientSecret)) _mClientSecret = StaticClass.CheckConfig<string>("YTCLIENTSECRET", "ytclientsecret", "YOUR_CLIENT_SECRET");
				return _mClientSecret;
			}
		}

		internal static string mApiKey
		{
			get
			{
				if (string.IsNullOrEmpty(_mApiKey)) _mApiKey = StaticClass.CheckConfig<string>("YTAPIKEY", "ytapikey", "YOUR_API_KEY");
				return _mApiKey;
			}
		}

		public override string ApiDomain
		{
			get
			{
				// Takes the host part of the client's authorization URI and keeps it for later
				// calls. The value stays null until a client exists.
				if (string.IsNullOrEmpty(_apiDomain) && YTClient != null)
				{
					Uri uri = new Uri(YTClient.GetAuthorizationUri());
					_apiDomain = uri.Host;
				}
				return _apiDomain;
			}
		}

		public oAuthYouTubeLive(frmYouTubeLive parent)
		{
			// A client without tokens is created first, so YTClient is never null after
			// construction.
			ResetYouTubeClient();
			mParent = parent;
			// The handlers are static events, so this instance stays reachable until Dispose
			// removes them. The finalizer therefore cannot run before Dispose.
			OAuthBase.VerifyCertErrorHandler2 += VerifyCertError;
			OAuthBase.ShowCertErrorHandler2 += ShowCertError;
		}
        // #3590
        private bool ytClientAuthorized = false;
		~oAuthYouTubeLive()
		{
			mParent = null;
		}

		public void Dispose()
		{
			OAuthBase.ShowCertErrorHandler2 -= ShowCertError;
			OAuthBase.VerifyCertErrorHandler2 -= VerifyCertError;
			mParent = null;
		}

		private void ShowCertError(string message, string title, string icon)
		{
		}

		/// <summary>
		/// Only an exact, case-sensitive match on the OAuth token endpoint URL sets
		/// usesFailoverAuth to true and returns false. Every other URL returns true with the flag
		/// false.
		/// </summary>
		private bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
		{
			usesFailoverAuth = url.Equals(StaticClass.CheckConfig<string>("YTTOKENURL", "yttokenurl", "https://accounts.google.com/o/oauth2/token"));
			return !usesFailoverAuth;
		}

		public string AccessToken
		{
			get { return accessToken; }
			set { accessToken = value; }
		}

		public string RefreshToken
		{
			get { return refreshToken; }
			set { refreshToken = value; }
		}

		public string TokenExpiry
		{
			get { return expires_in; }
			set { expires_in = value; }
		}

		public string TokenIssued
		{
			get { return token_issued; }
			set { token_issued = value; }
		}
		public string VideoId
		{
			get { return mBroadcastId; }
			set { mBroadcastId = value; }
		}

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public string ChannelCategory
		{
			get { return mChannelCategory; }
			set { mChannelCategory = value; }
		}

		public string Privacy
		{
			get { return mPrivacy; }
			set { mPrivacy = value; }
		}

		/// <summary>
		/// Builds a client with no access token, refresh token or dates. RevokeToken and a failed
		/// channel load in LoadToken use it to return to a signed-out state.
		/// </summary>
		public void ResetYouTubeClient()
		{
			YTClient = new YouTubeClient(mAppName, mClientId, mClientSecret, null, null, null, null,
										 "google", null, new Uri(OAuthBase.GetServiceAPIAuthUri()), mApiKey);
		}

/// <summary>
/// Multiplies the maximum video bitrate to get the encoder buffer size. For example, 2 and 3000
/// give "6000k".
/// </summary>
internal Decimal MaxBitrateToBufferSizeMultiplier { get; set; }
		
/// <summary>
/// When set, an audio rate above 1000 is treated as bits per second and divided by 1000. For
/// example, 128000 becomes 128.
/// </summary>
public bool UseKbitAudioRate { get; set; }
		
		public YouTubeClient.YouTubeVideoPrivacy GetPrivacy (string privacy)
		{
			// "0" maps to Public, "1" to Unlisted and any other string to Private. A null string
			// throws here because Equals is called on it.
			if (privacy.Equals("0")) return YouTubeClient.YouTubeVideoPrivacy.Public;
			else if (privacy.Equals("1")) return YouTubeClient.YouTubeVideoPrivacy.Unlisted;
			else return YouTubeClient.YouTubeVideoPrivacy.Private;
		}

		public void RevokeToken()
		{
			// Fields become null rather than empty, so a later CreateNewAccount stores null
			// properties until new tokens are set.
			AccessToken = null;
			RefreshToken = null;
			TokenIssued = null;
			TokenExpiry = null;
			ResetYouTubeClient();
		}

		public override bool CheckRtmp()
		{
			return true;
		}

		/// <summary>
		/// The property keys written here are the same ones LoadToken reads back.
		/// </summary>
		internal ServiceProperties CreateNewAccount(string username)
		{
			ServiceProperties profile = new ServiceProperties();
			profile.SetStringProperty("access_token", accessToken);
			profile.SetStringProperty("refresh_token", refreshToken);
			profile.SetStringProperty("expires_in", expires_in);
			profile.SetStringProperty("token_issued", token_issued);
			profile.SetStringProperty("username", username);

			return profile;
		}

		internal void LoadToken(ServiceProperties profile)
		{
			// Nothing is loaded when the port 443 check fails, so the existing client is kept.
			if (profile == null || !mParent.CheckPort443Int(true)) return;

			accessToken = profile.GetStringProperty("access_token");
			refreshToken = profile.GetStringProperty("refresh_token");
			expires_in = profile.GetStringProperty("expires_in");
			token_issued = profile.GetStringProperty("token_issued");

			DateTime expDate;
			// A date that fails to parse is left as DateTime.MinValue. AssumeUniversal reads a
			// string without an offset as UTC.
			DateTime.TryParse(expires_in, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out expDate);
			DateTime issDate;
			DateTime.TryParse(token_issued, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out issDate);
			YTClient = new YouTubeClient(mAppName, mClientId, mClientSecret, accessToken, refreshToken, issDate, expDate,
										 "google", OAuthBase.GenerateServiceAPIHash("google", refreshToken),
										  new Uri(OAuthBase.GetServiceAPIAuthUri()));
			// #3579
			if (! YTClientLoadChannelDetails()) ResetYouTubeClient();
		}
		/// <summary>
		/// #3579
		/// </summary>
		/// <returns>Load succesful?</returns>
		internal bool YTClientLoadChannelDetails()
		{
			bool loaded = false;
			try
			{
				// Exceptions are logged and reported as false, so callers see only success or
				// failure.
				loaded = YTClient.LoadChannelDetails();
			}
			catch (Exception loadChannelDetailsException)
			{
				Utils.LogException(loadChannelDetailsException, "", "LoadChannelDetails failed", "retry later");
			}
			return loaded;
		}

		internal string getUsername()
		{
			// The parameterless overload never falls back to the channel id.
			return getUsername(false);
		}

        /// <summary>
        /// Gets the username
        /// If GetDefaultGoogleProfile fails, the username will be taken from the channel ID (with the leading "UC" removed) if it has the value, or else it will be null
        /// #3579 - failoverChannelId default changed to false
        /// </summary>
        /// <param name="failoverChannelId">if true, tries getting username from channel id if profile fails</param>
        /// <returns></returns>
        internal string getUsername(bool failoverChannelId)
        {
            string username = null;
            try
            {
                // Uses the profile's display name first and the first e-mail address when the name
                // is empty.
                Google.Apis.Plus.v1.Data.Person userinfo = YTClient.GetDefaultGoogleProfile();
                if (userinfo != null)
                {
                    username = userinfo.DisplayName;
                    if (string.IsNullOrEmpty(username) && userinfo.Emails != null && userinfo.Emails.Count > 0)
                    {
                        username = userinfo.Emails[0].Value;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteToDebugView(string.Format("GetDefaultGoogleProfile failed:\r\n{0}", e));
                Utils.LogException(e, "GetDefaultGoogleProfile failed");
            }
            // #3579
            if (string.IsNullOrEmpty(username) && failoverChannelId && ! string.IsNullOrEmpty(YTClient.ChannelId))
                username = Regex.Replace(YTClient.ChannelId, "^UC", "");
            return username;
        }
public override Dictionary<string, string> GetChannels()
{
    // Only one fixed channel entry is offered.
    return new Dictionary<string, string> { { "Default", "default" } };
}
		
public override bool GetRtmp(out string rtmpUrl, out string streamName)
{
    streamName = Channel.StreamName;
    rtmpUrl = Channel.RtmpUrl;
    // True only when both the URL and the stream name are non-empty.
    return (!string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName));
}
		
		public override bool GetRtmp(StartStreamArgs streamArgs)
		{
			// The port check runs first. If it fails, the method returns false before base.GetRtmp
			// is called.
			if (!mParent.CheckPort443Int(true)) return false;

			base.GetRtmp(streamArgs);
			bool doAuth = true, obtainRtmp = false;

			// With no access token in memory, the saved channel settings are copied into this
			// instance. Stored credentials are loaded only when the client is not yet authorized,
			// and authorization is checked again afterward.
			if (string.IsNullOrEmpty(accessToken))
			{
				Title = Channel.StreamChannel;
				Username = Channel.Username;
				ChannelCategory = Channel.GetRtmpConfig("channel_category");
				Privacy = Channel.GetRtmpConfig("privacy");
				VideoId = Channel.GetRtmpConfig("videoId");
                // #3590
                doAuth = YTClientAuthorized;

                //#3183 #3185
                if (!doAuth)
                    mParent.LoadTokenCredentials();
                //#3590
                doAuth = YTClientAuthorized;
			}
            if (doAuth)
			{
				// Without a title, username and category, authentication is treated as failed.
				if (string.IsNullOrEmpty(Title) || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(ChannelCategory))
				{
					doAuth = false;
				}
			}

            if (doAuth)
            {
                // Missing ingest details or a missing broadcast id mark the case where this method
                // cannot supply them. OnBeforeGetBestLocationAsync fills in the real values later.
                if (string.IsNullOrEmpty(Channel.RtmpUrl) || string.IsNullOrEmpty(Channel.StreamName) || string.IsNullOrEmpty(VideoId))
                {
                    obtainRtmp = true;
                }
            }
			// #3172
			if (obtainRtmp)
			{
				// In this case the broadcast id and share link are set to "0", the channel's
				// current URL and stream name, which may be empty, are passed through, and the
				// call still counts as authenticated.
				doAuth = false;
				obtainRtmp = false;
				mBroadcastId = "0";
				streamArgs.RtmpUrl = Channel.RtmpUrl;
				streamArgs.StreamName = Channel.StreamName;
				streamArgs.ShareLink = "0";
				doAuth = true;
			}

			if (!doAuth)
			{
				// The stored password is cleared, so the next start has to sign in again.
				streamArgs.Exception = new ShowMessageException(mParent.GetLocalizedText("msgAuthExpiredOrInvalid"));
				streamArgs.Channel.Password = null;
			}
			else
			{
				// Builds the user agent from the product name and the first two parts of the core
				// file version. For example, "3.4.1805.1" gives "/3.4". The version must have at
				// least two dot-separated parts.
				string[] versionInfo = Utils.CoreAssemblyFileVersion.Split('.');
				streamArgs.FlashUserAgent = string.Concat(Application.ProductName, '/', versionInfo[0], '.', versionInfo[1]);

				Channel channelDefaults = mParent.ChannelDefaultsInt;
				Channel.CBR = channelDefaults.CBR;
				Channel.KeyInt = channelDefaults.KeyInt;
				decimal max;
				decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), out max);
				// Parses the bitrate with the "k" removed. A value that fails to parse gives 0 and
				// a buffer of "0k".
				Channel.BufferSize = (MaxBitrateToBufferSizeMultiplier * max).ToString("0k");
				// x264 gets the named profile "main", while the hardware encoders matching h264nv,
				// h264qs or h264vce get the numeric profile 77, so each encoder receives the form
				// the code passes to it.
				if (Regex.IsMatch(Channel.VCodec, "x264", RegexOptions.IgnoreCase))
					Channel.CodecCommands = Channel.CodecCommands.Replace("ex:profile:77", "ex:profile:main");
				else if (Regex.IsMatch(Channel.VCodec, "h264(nv|qs|vce)", RegexOptions.IgnoreCase))
					Channel.CodecCommands = Channel.CodecCommands.Replace("ex:profile:main", "ex:profile:77");
				// For any codec without "aver" in its name, ex:name parameters and their leading
				// "&" are removed. For example, "a=1&ex:name:x&b=2" becomes "a=1&b=2".
				if (!Regex.IsMatch(Channel.VCodec, "aver", RegexOptions.IgnoreCase))
					Channel.CodecCommands = Regex.Replace(Channel.CodecCommands, @"(&?ex:name:[^&]+)", "");

				// During a bandwidth test the audio codec is left as it is. Otherwise it is reset
				// to the channel defaults.
				if (!streamArgs.xsplitbwtest)
				{
					Channel.ACodec = channelDefaults.ACodec;
				}
			}

			return doAuth;
		}

public override Dictionary<string, string> GetRtmpTargets()
{
    return base.GetRtmpTargets();
}

/// <summary>
/// Location auto-selection is on for real streams and off for bandwidth tests.
/// </summary>
public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
{
    // #3217 #3218
    return !streamArgs.xsplitbwtest;
}

/// <summary>
/// Saves the arguments first, so OnAfterGetBestLocationAsync has something to restore even after an
/// early return. Bandwidth tests, copy-to-clipboard starts and a failed port 443 check skip all
/// broadcast work.
/// </summary>
public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
{
    // #3186 #3260
    _streamArgs = streamArgs;

    // #3161 - Get current config
    if (streamArgs.xsplitbwtest || streamArgs.CopyToClipboard || (mParent.PreviousCheck443Result.HasValue && !mParent.PreviousCheck443Result.Value) || ! mParent.CheckPort443Int(false))
        return;

    LiveBroadcast liveBroadcast = null;
    LiveStream liveStream = null;
    string streamTitle = "";
    // The ad-hoc path skips the selection popup. It is used when the channel is marked ad-hoc or
    // the pre-stream dialog is suppressed.
    bool isAdhoc = Convert.ToBoolean(Channel.GetRtmpConfig("isAdhoc")) || streamArgs.SuppressPrestreamDialog;
    bool isStreaming = Convert.ToBoolean(mParent.Host.GetProperty("isstreaming"));
    bool usebackupserver = Convert.ToBoolean(Channel.GetRtmpConfig("useBackupServer"));
    bool bindStream = true;
    mStreamId = "";
    popup = null;

    Channel channel = streamArgs.Channel;

    string resolution = mParent.Host.GetProperty("resolution");
    // For resetting to mixer resolution
    string curRes = resolution;

    // The host reports resolution as "width,height". curRes keeps the original string so later
    // steps can tell whether it changed or restore it.
    string[] curResParts = resolution.Split(',');
    int mixerWidth = Convert.ToInt32(curResParts[0]);
    int mixerHeight = Convert.ToInt32(curResParts[1]);
    decimal mixerFps = Convert.ToDecimal(mParent.Host.GetProperty("framerate"));
    List<decimal> supFps = frmYouTubeLive.SupportedFps;
    // #3195
    decimal closestFps = supFps.Aggregate((n1, n2) => (Math.Abs(n1 - mixerFps) < Math.Abs(n2 - mixerFps)) ? n1 : n2);
    bool useHfr = closestFps >= 60m;	// #2749
    decimal absAudioRate;
    // Parses the audio rate and rounds it up to the next multiple of 10. For example, "128k" gives
    // 130, and this amount is taken off each bitrate limit.
    decimal.TryParse(channel.ABitRate.Replace("k", ""), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out absAudioRate);
    if (absAudioRate > 1000 && UseKbitAudioRate) absAudioRate = absAudioRate / 1000m;
    decimal kbitAudioRateRounded = Math.Ceiling(absAudioRate / 10m) * 10m;
    decimal max;
    decimal.TryParse(channel.MaxBitrate.Replace("k", ""), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out max);
    decimal newMaxBitrate = max;
    int[] resInfo;
    // This first call is made mainly for resInfo, the table row that fits the mixer area at the
    // chosen frame rate. Its width and height become the target when no custom output resolution
    // is set.
    newMaxBitrate = GetNewMaxBitrate(mixerWidth, mixerHeight, max, kbitAudioRateRounded, false, false, closestFps, out resInfo);
    if (channel.DontUseDefaultMixerResolution)
    {
        mixerWidth = channel.VideoWidth;
        mixerHeight = channel.VideoHeight;
        resolution = string.Concat(mixerWidth.ToString(), ",", mixerHeight.ToString());
    }
    else
        if (mixerWidth != resInfo[1] || mixerHeight != resInfo[2])
        {
            mixerWidth = resInfo[1];
            mixerHeight = resInfo[2];
            resolution = mixerWidth.ToString() + "," + mixerHeight.ToString();
        }

    // Casting the numeric height gives the enum value for that height. Only heights of 720 and
    // above are switched to high-frame-rate formats at 60 fps or more.
    LiveStreamCdnFormat cdnFormat = (LiveStreamCdnFormat)mixerHeight;
    LiveStreamCdnResolution cdnResolution = (LiveStreamCdnResolution)mixerHeight;
    if (useHfr)
    {
        switch (mixerHeight)
        {
            case 720: cdnFormat = LiveStreamCdnFormat.Format_720p_hfr; break;	// #2631 #2749
            case 1080: cdnFormat = LiveStreamCdnFormat.Format_1080p_hfr; break;
            case 1440: cdnFormat = LiveStreamCdnFormat.Format_1440p_hfr; break;
            case 2160: cdnFormat = LiveStreamCdnFormat.Format_2160p_hfr; break;
        }
    }
    LiveStreamCdnFrameRate cdnFramerate = useHfr ? LiveStreamCdnFrameRate.Fps_60 : LiveStreamCdnFrameRate.Fps_30;
    StringBuilder sbNotes = new StringBuilder();
    bool isAver = channel.VCodec.Contains("aver");

    //#3183 #3185
    if (! YTClientAuthorized)
        mParent.LoadTokenCredentials();
    
    // Reset for each start. It stays false unless a broadcast's snippet says it is the default
    // one.
    mIsDefaultBroadcast = false;
    bool requestIssueExists = false;
    Stopwatch stopWatch = null;
    // Times API calls only when logging is enabled in config. Otherwise watchApiCall receives null
    // and only runs the action.
    if (LogApiTimes) stopWatch = new Stopwatch();

    // #3268
    YouTubeClient.YouTubeVideoPrivacy privacyFlag = GetPrivacy (channel.GetRtmpConfig ("privacy"));

    if (isAdhoc)
    {
        // Get the default broadcast
        // #3382
        if (frmYouTubeLive.YoutubeListDefaultStream)
        {
            // When the default broadcast is found, privacy comes from that broadcast. Any failure
            // marks a request problem, which later stops a new broadcast from being inserted.
            try
            {
                // #3268
                watchApiCall(stopWatch, "GetDefaultLiveBroadcast", delegate()
                {
                    liveBroadcast = YTClient.GetDefaultLiveBroadcast();
                    if (liveBroadcast != null) privacyFlag = (YouTubeClient.YouTubeVideoPrivacy)Enum.Parse(typeof(YouTubeClient.YouTubeVideoPrivacy), liveBroadcast.Status.PrivacyStatus, true);
                });
            }
            catch (Exception lbException) { requestIssueExists = true; Utils.LogException(lbException, "", "", "retry later"); }
        }
        // With no usable default broadcast, the user is asked whether to go on. Answering No
        // cancels the stream start.
        if (liveBroadcast == null || liveBroadcast.ContentDetails == null)
        {
            DialogResult res = frmMessageBox.Show(mParent.Visible ? mParent : (IWin32Window)mParent.Host.CallFunction2("getmainform"),
                                                  mParent.GetLocalizedText("msgStreamNowIsMissingUseAdhoc"), mParent.Text,
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.No)
            {
                streamArgs.Cancel = true;
                return;
            }
        }

        if (liveBroadcast != null)
        {
            // You can only bind to a default broadcast, if that broadcast is also marked as 'default'.
            LiveBroadcastSnippet snippet = liveBroadcast.Snippet;
            mIsDefaultBroadcast = (snippet != null && snippet.IsDefaultBroadcast.HasValue) ? (bool)snippet.IsDefaultBroadcast : false;

            // List the stream that's bound to the default broadcast.
            try
            {
                // #3268
                watchApiCall(stopWatch, "ListLiveStreams", delegate() { liveStream = YTClient.ListLiveStreams(liveBroadcast.ContentDetails.BoundStreamId).Items[0]; });
            }
            catch (Exception lsException)
            {
                Utils.WriteToDebugView(string.Format("ListLiveStreams failed:\r\n{0}", lsException));
                Utils.LogException(lsException, "ListLiveStreams failed");
            }
        }
        else if (! requestIssueExists)
        {
            // A new broadcast is scheduled from now until three hours from now, using the
            // channel's saved description, privacy, category and tags.
            DateTime now = DateTime.Now;
            try
            {
                // #3268
                watchApiCall(stopWatch, "InsertLiveBroadcast", delegate()
                {
                    liveBroadcast = YTClient.InsertLiveBroadcast(Title, channel.GetRtmpConfig("description"), now, now.AddHours(3), GetPrivacy(channel.GetRtmpConfig("privacy")),
                                                                 channel.GetRtmpConfig("channel_category"), channel.GetRtmpConfig("tags"));
                });
                if (liveBroadcast != null)
                {
                    // The stream title joins the target height and the broadcast id, so the
                    // optional list lookup can find a stream made for this broadcast by exact
                    // title.
                    streamTitle = "XSplitBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;

                    // Only when enabled in config, up to 50 streams are searched for that title
                    // before a new one is created.
                    if (ListLivestreamsAfterInsertingBroadcast)
                        // #3268
                        watchApiCall(stopWatch, "ListLiveStreams loop 1", delegate()
                        {
                            foreach (LiveStream ls in YTClient.ListLiveStreams(true, 50U).Items)
                            {
                                if (ls.Snippet.Title.Equals(streamTitle))
                                {
                                    liveStream = ls;
                                    break;
                                }
                            }
                        });

                    if (liveStream == null)
                    {
                        // #3268
                        watchApiCall(stopWatch, "InsertLiveStream", delegate()
                        {
                            // SetFpsInApiCall chooses between separate resolution and frame-rate
                            // values and a single combined format value.
                            liveStream = frmYouTubeLive.SetFpsInApiCall ? YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnResolution, cdnFramerate)
                            : YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnFormat);
                        });
                    }
                }
            }
            catch (Exception ibException) { requestIssueExists = true; Utils.LogException(ibException, "", "", "retry later"); }
        }
    }
    else
    {
        // The popup is made and shown modally over the main window, on that window's thread. A
        // minimized main window is restored first, and the popup matches its always-on-top state.
        Form form = (Form)mParent.Host.CallFunction2("getmainform");
        Func<DialogResult> showDialog = delegate()
        {
            popup = new StreamPopup(this, Channel, mParent);
            if (form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal;
            if (Win32.IsWindowTopMost(form.Handle)) popup.TopMost = true;
            return popup.ShowDialog(form);
        };
        DialogResult dr = form.InvokeRequired ? (DialogResult)form.Invoke(showDialog) : showDialog();
        if (dr == DialogResult.OK)
        {
            usebackupserver = popup.UseBackupServer;
            isManualTransition = popup.ManualTransition;

            if (popup.SelectedBroadcast != null) liveBroadcast = popup.SelectedBroadcast.Broadcast;
            // When no broadcast was selected, a new one is created from the popup fields, and the
            // channel is marked ad-hoc for later starts.
            if (liveBroadcast == null)
			{
                isAdhoc = true;
				channel.SetRtmpConfig("isAdhoc", isAdhoc.ToString());
				channel.StreamChannel = mTitle = popup.Title;
                DateTime now = DateTime.Now;
                try
                {
                    // #3268
                    watchApiCall(stopWatch, "InsertLiveBroadcast", delegate()
                    {
                        // The scheduled end is now plus the popup's duration. For example, 1 hour
                        // 30 minutes from 20:00 gives 21:30.
                        liveBroadcast = YTClient.InsertLiveBroadcast(Title, popup.Description, now, now.AddHours(popup.DurationHour).AddMinutes(popup.DurationMin),
                                                                     GetPrivacy(popup.Privacy),
                                                                     popup.Category, (popup.Tags), isManualTransition, null, popup.EnableDvr,
                                                                     popup.RecordFromStart, null, popup.AllowEmbed, null, popup.EnableLowLatency);
                    });
                    if (liveBroadcast != null)
                    {
                        streamTitle = "XSplitBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;

                        if (ListLivestreamsAfterInsertingBroadcast)
                            // #3268
                            watchApiCall(stopWatch, "ListLiveStreams loop 2", delegate()
                            {
                                foreach (LiveStream ls in YTClient.ListLiveStreams(true, 50U).Items)
                                {
                                    if (ls.Snippet.Title.Equals(streamTitle))
                                    {
                                        liveStream = ls;
                                        break;
                                    }
                                }
                            });

                        if (liveStream == null)
                            // #3268
                            watchApiCall(stopWatch, "none matched; calling InsertLiveStream", delegate()
                            {
                                liveStream = frmYouTubeLive.SetFpsInApiCall ? YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnResolution, cdnFramerate)
                                : YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnFormat);
                            });
                    }
                }
                catch (Exception ibException) { requestIssueExists = true; Utils.LogException(ibException, "", "", "retry later"); }
            }
            else
            {
                LiveBroadcastSnippet snippet = liveBroadcast.Snippet;
                // Uses the selected broadcast's title for both the channel and the display name
                // that follows.
                channel.StreamChannel = mTitle = snippet != null ? snippet.Title : null;
                try
                {
                    if (liveBroadcast.ContentDetails != null)
                        // #3268
                        watchApiCall(stopWatch, "ListLiveStreams", delegate()
                        {
                            liveStream = YTClient.ListLiveStreams(liveBroadcast.ContentDetails.BoundStreamId).Items[0];
                        });
                }
                catch (Exception liException)
                {
                    Utils.WriteToDebugView(string.Format("ListLiveStreams failed:\r\n{0}", liException));
                    Utils.LogException(liException, "ListLiveStreams failed");
                }

                mIsDefaultBroadcast = (snippet != null && snippet.IsDefaultBroadcast.HasValue) ? (bool)snippet.IsDefaultBroadcast : false;
                // A non-default broadcast without a bound stream gets a new stream. Otherwise the
                // existing binding is reused.
                if (!mIsDefaultBroadcast && liveStream == null)
                {
                    try
                    {
                        streamTitle = "XSplitBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;
                        // #3268
                        watchApiCall(stopWatch, "InsertLiveStream", delegate()
                        {
                            liveStream = frmYouTubeLive.SetFpsInApiCall ? YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnResolution, cdnFramerate)
                            : YTClient.InsertLiveStream(streamTitle, "Autogenerated by XSplit Broadcaster", cdnFormat);
                        });
                    }
                    catch (Exception liException)
                    {
                        Utils.WriteToDebugView(string.Format("InsertLiveStream failed:\r\n{0}", liException));
                        Utils.LogException(liException, "InsertLiveStream failed");
                    }
                }
                else
                {
                    try
                    {
                        // #3476
                        if (! mIsDefaultBroadcast)
                        {
                            // The dimensions are taken from the bound stream's format, so the
                            // output matches what the stream expects. For example, "720p_hfr"
                            // gives 1280x720 with the 720p high-frame-rate format, and an unknown
                            // format keeps the current dimensions.
                            string format = liveStream.Cdn.Format;
                            if (format != null)
                            {
                                int cdnIndex;
                                if (new Dictionary<string, int> {
                                    { "240p", 0 }, { "360p", 1 }, { "480p", 2 }, { "720p", 3 },
                                    { "720p_hfr", 4 }, { "1080p", 5 }, { "1080p_hfr", 6 }, { "1440p", 7 },
                                    { "1440p_hfr", 8 }, { "2160p", 9 }, { "2160p_hfr", 10 }
                                }.TryGetValue(format, out cdnIndex))
                                {
                                    switch (cdnIndex)
                                    {
                                        case 0: mixerWidth = 426; mixerHeight = 240;	cdnFormat = LiveStreamCdnFormat.Format_240p; cdnResolution = LiveStreamCdnResolution.Resolution_240p; break;
                                        case 1: mixerWidth = 640; mixerHeight = 360;	cdnFormat = LiveStreamCdnFormat.Format_360p; cdnResolution = LiveStreamCdnResolution.Resolution_360p; break;
                                        case 2: mixerWidth = 854; mixerHeight = 480;	cdnFormat = LiveStreamCdnFormat.Format_480p; cdnResolution = LiveStreamCdnResolution.Resolution_480p; break;
                                        case 3: mixerWidth = 1280; mixerHeight = 720;	cdnFormat = LiveStreamCdnFormat.Format_720p; cdnResolution = LiveStreamCdnResolution.Resolution_720p; break;
                                        case 4: mixerWidth = 1280; mixerHeight = 720;	cdnFormat = LiveStreamCdnFormat.Format_720p_hfr; cdnResolution = LiveStreamCdnResolution.Resolution_720p; break;
                                        case 5: mixerWidth = 1920; mixerHeight = 1080;	cdnFormat = LiveStreamCdnFormat.Format_1080p; cdnResolution = LiveStreamCdnResolution.Resolution_1080p; break;
                                        case 6: mixerWidth = 1920; mixerHeight = 1080;	cdnFormat = LiveStreamCdnFormat.Format_1080p_hfr; cdnResolution = LiveStreamCdnResolution.Resolution_1080p; break;
                                        case 7: mixerWidth = 2560; mixerHeight = 1440;	cdnFormat = LiveStreamCdnFormat.Format_1440p; cdnResolution = LiveStreamCdnResolution.Resolution_1440p; break;
                                        case 8: mixerWidth = 2560; mixerHeight = 1440;	cdnFormat = LiveStreamCdnFormat.Format_1440p_hfr; cdnResolution = LiveStreamCdnResolution.Resolution_1440p; break;
                                        case 9: mixerWidth = 3840; mixerHeight = 2160;	cdnFormat = LiveStreamCdnFormat.Format_2160p; cdnResolution = LiveStreamCdnResolution.Resolution_2160p; break;
                                        case 10: mixerWidth = 3840; mixerHeight = 2160;	cdnFormat = LiveStreamCdnFormat.Format_2160p_hfr; cdnResolution = LiveStreamCdnResolution.Resolution_2160p; break;
                                        default: break;
                                    }
                                }
                            }
                            resolution = mixerWidth.ToString() + "," + mixerHeight.ToString();
                        }
                        // Set on this path whether or not the format lookup ran, so the later bind
                        // call is skipped and the existing binding is used directly.
                        bindStream = false;
                    }
                    catch (Exception reException)
                    {
                        Utils.WriteToDebugView(string.Format("liveStream.Cdn.Format failed:\r\n{0}", reException));
                        Utils.LogException(reException, "liveStream.Cdn.Format failed");
                    }

                    try
                    {
                        // For the default broadcast, its metadata is overwritten with the popup's
                        // title, description, options, comma-split tags and category. The popup's
                        // privacy string is parsed as an integer and cast straight to the privacy
                        // enum.
                        if (mIsDefaultBroadcast)
                        {
                            mTitle = popup.Title;
                            // #3268
                            watchApiCall(stopWatch, "UpdateLiveBroadcast", delegate()
                            {
                                YTClient.UpdateLiveBroadcast(liveBroadcast, new LiveBroadcastProperties
                                {
                                    Title = popup.Title,
                                    Description = popup.Description,
                                    EnableDvr = popup.EnableDvr,
                                    EnableEmbed = popup.AllowEmbed,
                                    EnableLowLatency = popup.EnableLowLatency,
                                    Tags = (popup.Tags ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                                    Category = popup.Category,
                                    PrivacyStatus = (YouTubeClient.YouTubeVideoPrivacy)int.Parse(popup.Privacy)
                                });
                            });
                        }
                    }
                    catch (Exception buException)
                    {
                        Utils.WriteToDebugView(string.Format("UpdateLiveBroadcast failed:\r\n{0}", buException));
                        Utils.LogException(buException, "UpdateLiveBroadcast failed");
                    }
                }
            }
        }
        else
        {
            // When the dialog was not confirmed and the stage resolution changed while it was
            // open, the original resolution is restored. This is not done while streaming or for
            // aver codecs.
            if (!mParent.Host.GetProperty("resolution").Equals(curRes) && !isStreaming)
            {
                if (! isAver)	// #3471 #3478
                {
                    mParent.Host.CallFunction2("setresolution", resolution = curRes);
                    sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted"), mixerHeight));
                }
            }
        }

        // #3268
        privacyFlag = GetPrivacy (popup.Privacy);

        // The localizer reference is cleared before disposing. Cancel stops the start here, while
        // other results without a broadcast go on to the error alert.
        popup.LocalizerFunction = null;
        if (!popup.IsDisposed) popup.Dispose();
        popup = null;
        if (dr == DialogResult.Cancel)
        {
            streamArgs.Cancel = true;
            return;
        }
    }

    // #3482
    bool showAlert = false;
    // Settings are adjusted and bound only when both a broadcast and a stream were obtained. Any
    // other outcome shows the error alert.
    if (liveBroadcast != null && liveStream != null)
    {
        // Runs when the target resolution differs from the mixer's, or when a custom output size
        // differs from the target.
        if (! curRes.Equals(resolution) || (channel.DontUseDefaultMixerResolution && (channel.VideoWidth != mixerWidth || channel.VideoHeight != mixerHeight)))
        {
            if (! isAver)	// #2483 #3461
            {
                bool targetLarger = false, scaleProportionately = false;
                int curWidth = Convert.ToInt32(curResParts[0]), curHeight = Convert.ToInt32(curResParts[1]);
                // targetLarger covers a target larger in area than the mixer. scaleProportionately covers
                // an aspect ratio, rounded to two places, that differs from the mixer's. For
                // example, a 1280x1024 mixer (1.25) with a 1280x720 target (1.78) only scales the
                // output.
                if (mixerWidth * mixerHeight > curWidth * curHeight)
                    targetLarger = true;
                if (!targetLarger)
                {
                    decimal targetAspect = Math.Round((decimal)mixerWidth / mixerHeight, 2);
                    decimal curAspect = Math.Round((decimal)curWidth / curHeight, 2);
                    if (targetAspect != curAspect)
                        scaleProportionately = true;
                }
                bool hadCustomSize = channel.DontUseDefaultMixerResolution;
                // The output is always set to the target size. The stage itself is resized only
                // when not streaming, the target is not larger, the aspect ratio matches, the
                // resolution changed and no custom output size was set before.
                channel.DontUseDefaultMixerResolution = true;
                channel.VideoWidth = mixerWidth;
                channel.VideoHeight = mixerHeight;
                if (!isStreaming && !targetLarger && !scaleProportionately && !curRes.Equals(resolution) && !hadCustomSize)
                {
                    mParent.Host.CallFunction2("setresolution", resolution);
                    if (isAdhoc) sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted"), mixerHeight));
                    else sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted1"), mixerHeight));
                }
                else
                {
                    // A config flag adds a suffix to the message key, selecting alternate text for
                    // a restructured main menu.
                    string restructureMainMenu = StaticClass.RestructureMainMenuForXbc5003 ? "Xbc5003" : "";
                    if (isAdhoc || mIsDefaultBroadcast) sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStreamResolutionAdjusted" + restructureMainMenu), mixerHeight));
                    else sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStreamResolutionAdjusted1" + restructureMainMenu), mixerHeight));
                }
            }
        }
        // An unsupported mixer rate is changed to the nearest supported rate unless streaming is
        // already under way. Frame time is 10,000,000 divided by the rate. For example, 30 gives
        // 333333 and 60 gives 166667.
        if (!supFps.Contains(mixerFps))
        {
            if (isStreaming) sbNotes.Append(GrowlSeparator + mParent.GetLocalizedText("msgStageFramerateNotAdjusted"));
            else
            {
                mParent.Host.CallFunction2("setframerate", closestFps);
                channel.Framerate = closestFps.ToString();
                channel.Frametime = ((int)Math.Round(10000000m / closestFps)).ToString();
                sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgStageFramerateAdjusted"), closestFps));
            }
        }

        // #3468
        newMaxBitrate = GetNewMaxBitrate(mixerWidth, mixerHeight, max, kbitAudioRateRounded, false, false, closestFps, out resInfo);
        if (max != newMaxBitrate && (!isAdhoc && !mIsDefaultBroadcast))
        {
            channel.MaxBitrate = newMaxBitrate.ToString("0k");
            channel.BufferSize = (newMaxBitrate * MaxBitrateToBufferSizeMultiplier).ToString("0k");
            sbNotes.Append(GrowlSeparator + string.Format(mParent.GetLocalizedText("msgVideoBitrateAdjusted"), newMaxBitrate.ToString("0 kbps")));
        }

        // Every note starts with the separator, so removing the first one joins the notes into a
        // single notice.
        if (sbNotes.Length > 0)
        {
            sbNotes.Remove(0, GrowlSeparator.Length);
            mParent.Host.CallFunction2("showgrowlnotice", sbNotes.ToString(), mParent.GetLocalizedText("msgAdjustmentTitle"), "info");
        }

        channel.DisplayName = string.Format("{0} - {1} - {2}", "YouTube Live", Channel.Username, mTitle);

        Google.Apis.YouTube.v3.Data.LiveBroadcast bindLiveBroadcast = null;
        // Bind runs only when this method did not reuse an existing binding. A failed bind marks
        // the error for the alert.
        if (bindStream)
        {
            try
            {
                //#3268
                watchApiCall(stopWatch, "BindLiveBroadcast", delegate() { bindLiveBroadcast = YTClient.BindLiveBroadcast(liveBroadcast.Id, liveStream.Id); });
            }
            catch (Exception bbException) { requestIssueExists = true; showAlert = true; Utils.LogException(bbException, "", "", "retry later"); }
        }

        if (bindLiveBroadcast != null || ! bindStream)
        {
            mBroadcastId = liveBroadcast.Id;
            mStreamId = liveStream.Id;
            // Ingest details are written to both the stream arguments and the channel. The backup
            // ingestion address is used when the backup-server option is on.
            streamArgs.RtmpUrl = channel.RtmpUrl = channel.PreferredRtmpUrl = usebackupserver ? liveStream.Cdn.IngestionInfo.BackupIngestionAddress : liveStream.Cdn.IngestionInfo.IngestionAddress;
            streamArgs.StreamName = channel.StreamName = liveStream.Cdn.IngestionInfo.StreamName;
            // The channel live page is used as the share link only for a public default broadcast
            // with a known channel id. Otherwise the link is the watch page for the broadcast id.
            streamArgs.ShareLink = channel.Link = mIsDefaultBroadcast && !string.IsNullOrEmpty(YTClient.ChannelId) && privacyFlag == YouTubeClient.YouTubeVideoPrivacy.Public
                                                 ? string.Format("https://www.youtube.com/channel/{0}/live", YTClient.ChannelId)
                                                 : string.Format("https://www.youtube.com/watch?v={0}", mBroadcastId);

            streamArgs.IngestsClear();
            // Exactly one ingest target is registered, with the stream's primary address, even
            // when the backup address was chosen above.
            streamArgs.IngestsAdd(liveStream.Snippet.Title, liveStream.Cdn.IngestionInfo.IngestionAddress);

            // Passes the monitor-stream setting, treated as false when missing, to the monitor
            // together with the default and manual-transition flags.
            mParent.YTMonitor.Init(YTClient, liveBroadcast.Id, liveBroadcast.ContentDetails.MonitorStream.EnableMonitorStream.GetValueOrDefault(false), mIsDefaultBroadcast, isManualTransition);

            // #3186
            _streamArgs = streamArgs.Clone();

            // The main menu stays disabled until OnAfterGetBestLocationAsync enables it again.
            if (mParent != null) mParent.Host.CallFunction2("disable-mainmenu");
        }
    }
    else { showAlert = true; }

    // The alert shows the client's last exception. Because popup is null on every path that
    // reaches here, this check always passes at this point.
    if (showAlert)
    {
        //#3247
        if (popup == null)
            mParent.ShowApiError (mParent.Visible ? mParent : (IWin32Window)mParent.Host.CallFunction2 ("getmainform"), LastYtException,
                                  "There was a problem communicating with the YouTube Live servers. This may be a network issue or you may not have access to YouTube Live.", mParent.Text,
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
}

internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate, decimal kbitAudioRateRounded, bool getSuggested, decimal closestFps)
{
	int[] matchedRow;
	// Returns only the bitrate. getMinimum is false and the matched table row is discarded.
	return GetNewMaxBitrate(width, height, maxBitrate, kbitAudioRateRounded, getSuggested, false, closestFps, out matchedRow);
}
internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate, decimal kbitAudioRateRounded, bool getSuggested, bool getMinimum, decimal closestFps, out int[] matchedRow)
{
	decimal newMaxBitrate = maxBitrate;

	// The table rows are copied, so the 60 fps scaling below never changes frmYouTubeLive.ResList.
	int[][] resList = frmYouTubeLive.ResList.Select(a => a.ToArray()).ToArray();

	if (frmYouTubeLive.Allow60FpsForYouTubeLive)
		for (int ri = 0; ri < resList.Length; ri++)
		{
			// Rows for rates of 30 fps or less are skipped. The other rows have their suggested,
			// maximum and minimum bitrates multiplied by (1 + FpsFactor). For example, 4000 with a
			// factor of 0.5 gives 6000.
			if (frmYouTubeLive.ResListByFps[resList[ri][0]] <= 30) continue;	// #3356
			resList[ri][3] = (int)(resList[ri][3] / 30m * 30m * frmYouTubeLive.FpsFactor + resList[ri][3]);
			resList[ri][4] = (int)(resList[ri][4] / 30m * 30m * frmYouTubeLive.FpsFactor + resList[ri][4]);
			resList[ri][5] = (int)(resList[ri][5] / 30m * 30m * frmYouTubeLive.FpsFactor + resList[ri][5]);
		}

	// Starts as all zeros, sized like a table row.
	matchedRow = new int[frmYouTubeLive.ResList[0].Count];
	int area = width * height;
	// Scans from the last row to the first and takes the first row whose area fits within width
	// times height, falling back to row 0. With rows in ascending area, this gives the largest row
	// that fits.
	for (int n = resList.Length - 1; n >= 0; n--)
	{
		int[] row = resList[n];
		int rowArea = row[2] * row[1];

		if (area >= rowArea || n == 0)
		{
//#2618
if (Math.Max(closestFps, frmYouTubeLive.ResListByFps.Values.Min()) < frmYouTubeLive.ResListByFps[row[0]])	// #3439
	continue;
			if (getSuggested) newMaxBitrate = row[3] - kbitAudioRateRounded;
			// #3468
			else if (getMinimum) newMaxBitrate = row[5] - kbitAudioRateRounded;
			else
			{
				// The bitrate is clamped to the row's limits minus audio. For example, with limits
				// 4000 and 1500 and audio 130, 5000 becomes 3870, 1000 becomes 1370 and 3000 is
				// kept.
				if (maxBitrate > row[4] - kbitAudioRateRounded) newMaxBitrate = row[4] - kbitAudioRateRounded;
				else if (maxBitrate < row[5] - kbitAudioRateRounded) newMaxBitrate = row[5] - kbitAudioRateRounded;
			}
			matchedRow = row;
			break;
		}
	}

	return newMaxBitrate;
}

public override void OnGetBestLocation(PingThread.GetBestLocationArgs gbla)
{
    // No ping is done. The callback is called at once with the same arguments.
    gbla.Callback(gbla);
}

public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
{
//#3217 #3218
if (streamArgs.xsplitbwtest) return;
// #3186
streamArgs = _streamArgs;
// Bandwidth tests keep their own arguments. Real starts get back the arguments saved before the
// bind, or the clone made after it, and the main menu is enabled again.
if (mParent != null) mParent.Host.CallFunction2("enable-mainmenu");
}
/// <summary>
/// Default broadcasts are never ended here. Without a bound broadcast id, nothing is done.
/// </summary>
public override void OnAfterStreamStop(StartStreamArgs streamArgs)
{
    // #3250
    if (mIsDefaultBroadcast) return;

    //#3297 #3172 - Exception caught in YouTubeClient.TransitionLiveBroadcast
    if (string.IsNullOrEmpty(mBroadcastId)) return;
    // #3297 - Once again in ->
    // Try to find out what the current status is
    LiveBroadcastListResponse broadcastList = null;
    // A failed lookup or an empty result leaves the broadcast as it is.
    try { broadcastList = YTClient.ListLiveBroadcasts(mBroadcastId); }
    catch (Exception lbException) { Utils.LogException(lbException, "", "", "retry later"); }
    if (broadcastList == null || broadcastList.Items == null || broadcastList.Items.Count == 0) return;
    LiveBroadcast broadcast = broadcastList.Items[0];
    if (broadcast == null) return;
    // Only broadcasts whose lifecycle text contains one of these states, such as ready,
    // liveStarting or testing, may be completed. Any other state is left alone.
    if (!Regex.IsMatch(broadcast.Status.LifeCycleStatus, "ready|live(Starting)?|created|test(Start)?ing", RegexOptions.IgnoreCase)) return;


    //#3304
    bool completeBroadcast = false;
    // A start without the pre-stream dialog also ends without a prompt. Otherwise the user is
    // asked, and only Yes completes the broadcast.
    if (streamArgs.SuppressPrestreamDialog)
    {
		completeBroadcast = true;
    }
    else
    {
        Utils.WriteToDebugView("YouTubeLive - Prompt for YouTubeLive complete broadcast");
        if (endPrompt == null)
        {
            Form mainform = (Form)mParent.Host.CallFunction2("getmainform");
			DialogResult dr;
            // The using block disposes the prompt once it closes. Clearing the field afterward
            // allows a prompt on the next stop.
            using (endPrompt = new EndBroadcastPrompt())
            {
                if (Win32.IsWindowTopMost(mainform.Handle)) endPrompt.TopMost = true;
				dr = endPrompt.ShowDialog(mainform);
            }
			completeBroadcast = dr == DialogResult.Yes;
            endPrompt = null;
        }
    }
    if (completeBroadcast)
    {
        try
        {
            // Completes the broadcast first and then deletes the ingest stream, but only when a
            // stream id was recorded during binding.
            YTClient.TransitionLiveBroadcast(mBroadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Complete);
            if (mStreamId.Length > 0) YTClient.DeleteLiveStream(mStreamId);
        }
        catch (Exception tlbException) { Utils.LogException(tlbException, "", "", "retry later"); }
    }
}

internal static string GenerateServiceAPIHash(string code)
{
    return OAuthBase.GenerateServiceAPIHash("google", code);
}

/// <summary>
/// Returns the client's last exception, or null when there is no client.
/// </summary>
internal Exception LastYtException { get { if (YTClient != null) return YTClient.LastException; else return null; } }

public bool YTClientAuthorized { get {
        try
        {
            // Caches the last answer. If the check throws, the previous value is returned.
            ytClientAuthorized = YTClient != null && YTClient.Authorized;
        }
        catch (Exception authException) { Utils.LogException(authException, "", "", "retry later"); }
        return ytClientAuthorized;
} }

public IDictionary<string, string> YTCategories { get {
    // Reloads the categories on each access. On failure the last loaded set is kept, or an empty
    // dictionary is created once.
    try { categories = YTClient.Categories; } catch (Exception catException) { Utils.LogException(catException, "", "", "retry later"); }
    return categories ?? (categories = new Dictionary<string, string>());
} }

		private IDictionary<string, string> categories = null;

/// <summary>
/// Read from config once, on first access, then cached in the nullable field below.
/// </summary>
internal static bool LogApiTimes { get { return (logApiTimes != null) ? logApiTimes.Value : (logApiTimes = StaticClass.CheckConfig<bool>("YTLLOGAPICALLTIMES", "ytllogapicalltimes", false)).Value; } }

		static bool? logApiTimes = null;
        
/// <summary>
/// Read from config once, like LogApiTimes. It decides whether a matching stream is searched for
/// before a new one is created.
/// </summary>
internal static bool ListLivestreamsAfterInsertingBroadcast { get { return (listLivestreamsAfterInsertingBroadcast != null) ? listLivestreamsAfterInsertingBroadcast.Value : (listLivestreamsAfterInsertingBroadcast = StaticClass.CheckConfig<bool>("YTLLISTLIVESTREAMSAFTERINSERTINGBROADCAST", "ytllistlivestreamsafterinsertingbroadcast", false)).Value; } }

		static bool? listLivestreamsAfterInsertingBroadcast = null;

/// <summary>
/// Runs the action and writes the elapsed milliseconds to the debug view under the label when a
/// stopwatch is given. An exception from the action reaches the caller without being timed or
/// logged.
/// </summary>
internal static Action<Stopwatch, string, Action> watchApiCall = (stopWatch, label, action) => {
						if (stopWatch != null) stopWatch.Restart();

						action();

						if (stopWatch != null)
						{
							stopWatch.Stop();
							Utils.WriteToDebugView(string.Format("elapsed = {0}", stopWatch.ElapsedMilliseconds), string.Concat("YTL API: ", label));
						}
				};
	}
}
