/*
 * Connects the host's OAuth base class to the streaming platform's REST API: it gets and stores an
 * access token (by password grant or by authorization code), reads the signed-in channel to fill
 * in the stream key, link and display name, and adjusts the channel's encoder and audio settings
 * before a stream starts. GetRtmp(StartStreamArgs) runs at stream start, and the best-location
 * hooks drive an ingest popup on the UI thread while servers are pinged. Nearly all state is
 * shared through fields: token, tokenResult, channelResult, authedUsername and _isAuthorized, plus
 * the Authorization entry in customHeader. Token state must be loaded through LoadToken or
 * GetToken before authenticated calls, because every request sends customHeader as it stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Web;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Net;
using System.Text.RegularExpressions;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Classes;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Globalization;
using Twitch;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace BriviRa.Quamelix.AddIn
{
	/// <summary>
	/// Implements IDisposable only to remove the two certificate-error handlers that the
	/// constructor adds; the finalizer just drops the parent references.
	/// </summary>
	public class OAuthTwitch : OAuth, IDisposable
    {
		public const string HomeUrl = "http://www.twitch.tv/";
		public static string ApiUrl { get { return new Uri(new Uri(request_url), "..").AbsoluteUri; } }
		internal static string _ApiDomain { get { return new Uri(request_url).Host; } }
		internal const string _HomeDomain = "www.twitch.tv";
		/// <summary>
		/// Also marks automatic ingest selection: IsAutoSelectLocation treats a URL that is empty
		/// or equal to this one (ignoring case) as "automatic".
		/// </summary>
		public const string DefaultRtmpUrl = "rtmp://live-3c.justin.tv/app";
        /// <summary>
        /// Key of a per-channel RTMP config value; when it is "1", the post-ingest popup waits for
        /// the user to confirm a server instead of closing on its own.
        /// </summary>
        public const string ConfirmAutoIngestOnBroadcast = "ConfirmAutoIngestOnBroadcast";
		private static readonly string client_id = StaticClass.CheckConfig("TWITCHCLIENTID", "twitchclientid", "YOUR_CLIENT_ID");
		internal const string url_gamesearch = "search/games?q={0}&type=suggest";

		internal ChannelProps _parent;
		/// <summary>
		/// Set from the stream's bandwidth-test flag in GetRtmp and cleared in
		/// OnBeforeGetBestLocationAsync; while it is set, GetRtmpTargets() lists the ingests
		/// without pruning.
		/// </summary>
		private bool _isBwTestingFlagForRtmpTargets;
		internal Channel ChannelDefaults;
		private string _oAuthToken;
		private string _oAuthTokenSecret;
		/// <summary>
		/// One of the four conditions checked by isUserAuthorized; the Username and Password
		/// setters clear it whenever their value changes.
		/// </summary>
		private bool _isAuthorized;
		private frmTwitchProps jtvform;
		private AutoSetup autosetup;
		private ITwitchChannelProps twitchChannelProps;
		/// <summary>
		/// True only while GetRtmp handles a bandwidth test; it hides ShareLink and skips the link,
		/// display-name and audio updates and the game prompt. Every exit from
		/// GetRtmp(StartStreamArgs) resets it.
		/// </summary>
		private bool _isBwTesting;
		/// <summary>
		/// Popup page path, resolved once by DoResourceFileCheck and reused by both popup URL
		/// methods.
		/// </summary>
		private string popupUrl;
		private string gameName;
		private string status;
		private string logo;
		/// <summary>
		/// Last ingest list read from the server; GetIngests reuses it when not told to refresh,
		/// and pruning edits this same list in place.
		/// </summary>
		private List<OAuthTwitchIngest> ingests;
		/// <summary>
		/// The credentials the current token belongs to; SaveToken persists them, and
		/// isUserAuthorized compares against authedUsername.
		/// </summary>
		private string authedUsername;
		private string authedPassword;
		internal bool isAnnouncing;
		/// <summary>
		/// When set, RequestToken2 accepts only a token whose channel name equals this value,
		/// ignoring case.
		/// </summary>
		internal string authTokenRequiredUsername;

		private string client_secret = StaticClass.CheckConfig("TWITCHCLIENTSECRET", "twitchclientsecret", "YOUR_CLIENT_SECRET");
		private string token = "";
		private string url_authorize = "oauth2/authorize";
		private string url_channel_commercial = "channels/{0}/commercial";
		private string url_user = "user";
		private string redirect_url = "http://www.vendor.example";
		/// <summary>
		/// Plus-separated scopes, sent as they are in token and authorize requests;
		/// CheckIfTokenValid splits them and requires the token to hold every one.
		/// </summary>
		private string scope = "user_read+channel_read+channel_editor+channel_commercial+chat_login";
		/// <summary>
		/// Sent with every API request. Whenever a token becomes current, the code adds or replaces
		/// an "Authorization: OAuth &lt;token&gt;" entry here.
		/// </summary>
		private Dictionary<string, string> customHeader = new Dictionary<string, string>() { { "Client-ID", client_id } };
		/// <summary>
		/// When false and a username is known, GetChannels looks the channel up by name only,
		/// instead of signing in.
		/// </summary>
		internal bool isUsingAuthToken = true;

		/// <summary>
		/// Every endpoint path below is relative to this base and gets appended to it.
		/// </summary>
		internal static string request_url = StaticClass.CheckConfig("TWITCHAPIURL", "twitchapiurl", "https://api.twitch.tv/kraken/");
		internal static string url_token = "oauth2/token";
		internal static string url_channel_noauth = "channels/{0}";
		internal static string url_channel = "channel";
		internal static string url_ingest = "ingests";
		internal static string url_stream = "streams/{0}";

		/// <summary>
		/// The parent may be a frmTwitchProps, an AutoSetup or neither; the AutoSetup cast is tried
		/// only when the first cast fails, so at most one of jtvform and autosetup is non-null.
		/// </summary>
		public OAuthTwitch(ChannelProps parent)
		{
			_parent = parent;
			jtvform = parent as frmTwitchProps;
			if (jtvform == null)
				autosetup = parent as AutoSetup;
			twitchChannelProps = parent as ITwitchChannelProps;
			RequestTimeout = 10000;

			// Both handlers stay attached until Dispose removes them.
			VerifyCertErrorHandler2 += VerifyCertError;
			ShowCertErrorHandler2 += ShowCertError;
		}

		~OAuthTwitch()
		{
			_parent = null;
			autosetup = null;
		}
		public void Dispose()
		{
			ShowCertErrorHandler2 -= ShowCertError;
			VerifyCertErrorHandler2 -= VerifyCertError;

			_parent = null;
			autosetup = null;
		}

		/// <summary>
		/// Certificate error messages passed here are dropped without being shown.
		/// </summary>
		private void ShowCertError(string message, string title, string icon)
		{
		}

		/// <summary>
		/// Treats only the token endpoint specially. For request_url + url_token it sets
		/// usesFailoverAuth to true and returns false; for any other URL it returns true with
		/// failover false.
		/// </summary>
		private bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
		{
			bool ret = url.Equals(request_url + url_token);
			usesFailoverAuth = ret;
			return !ret;
		}

		/// <summary>
		/// The change check compares the untrimmed value, so setting " bob" over "bob" still counts
		/// as a change. Any change drops authorization and the stored credentials, so the next
		/// authenticated call fetches a token again.
		/// </summary>
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				if (username != value)
				{
					_isAuthorized = false;
					authedUsername = authedPassword = null;
				}
				username = value == null ? null : value.Trim();
			}
		}
		
		/// <summary>
		/// Same reset rule as Username: a changed password drops authorization before the trimmed
		/// value is stored.
		/// </summary>
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (password != value)
				{
					_isAuthorized = false;
					authedUsername = authedPassword = null;
				}
				password = value == null ? null : value.Trim();
			}
		}

		public override string ApiDomain
		{
			get
			{
				return _ApiDomain;
			}
		}

		public override string HomeDomain
		{
			get
			{
				return _HomeDomain;
			}
		}
		
		/// <summary>
		/// Returns null when there is no username or a bandwidth test is running. The channel is
		/// looked up only once per distinct username, tracked in _shareLinkUserName. If that lookup
		/// fails, null is stored and no retry happens until the username changes.
		/// </summary>
		public override string ShareLink
		{
			get
			{
				if (string.IsNullOrEmpty(Username) || _isBwTesting)
					return null;
				string _shareLink;
				if (!string.Equals(_shareLinkUserName, Username))
				{
					_shareLinkUserName = Username;
					var channelResult = GetChannel(Username);
					_shareLink = channelResult == null ? null : channelResult.url;
					base.ShareLink = _shareLink;
				}
				return base.ShareLink;
			}
			set
			{
				base.ShareLink = value;
			}
		}

        /// <summary>
        /// True only when the live token belongs to the current Username, compared exactly, letter
        /// case included.
        /// </summary>
        internal bool IsAuthorized
        {
            get
            {
                return isUserAuthorized(Username);
            }
        }

        /// <summary>
        /// Any exception from GetRtmp, including the ShowMessageException raised for bad
        /// credentials or rate limits, becomes false here.
        /// </summary>
        public override bool CheckRtmp()
        {
			try
			{
				string RtmpUrl, StreamName;
				return GetRtmp(out RtmpUrl, out StreamName);
			}
			catch
			{
				return false;
			}
        }

		/// <summary>
		/// Same path and name as the executing assembly, with the extension changed to
		/// ".config.xml"; LoadIngestLocation caches downloaded locations there.
		/// </summary>
		private readonly string _configXmlFile = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".config.xml");
		private string _shareLinkUserName;

		/// <summary>
		/// Runs at stream start. After base.GetRtmp succeeds, it settles the RTMP URL (saved server
		/// or automatic), adds the bandwidth-test suffix to the key, sets the share link, fills in
		/// encoder defaults and may ask for the game. Any failure clears the channel password.
		/// </summary>
		public override bool GetRtmp(StartStreamArgs streamArgs)
        {
			// Both flags come from the test flag; _isBwTesting is reset on every return path
			// below, while the RTMP-targets flag stays set until OnBeforeGetBestLocationAsync.
			_isBwTesting = _isBwTestingFlagForRtmpTargets = streamArgs.xsplitbwtest;

			streamArgs.RtmpUrl = DefaultRtmpUrl;

			if (base.GetRtmp(streamArgs))
			{
				try
				{
					bool isAuto = false;
					// When the pre-stream dialog is allowed, the last ingest the host saved for
					// this user is checked; isAuto ends true if it names the automatic option or a
					// server that is still in the current list.
					if (streamArgs.SuppressPrestreamDialog == false)
					{
						// check if ingest is out of the prev. used list - fallback to auto on failue
						var ingestDataKey = string.Format("{0}-{1}-{2}",
							jtvform != null ? jtvform.ServiceId : autosetup != null ? autosetup.ServiceId : _parent.ServiceId, 
							"ingest",
							streamArgs.Channel.Username);
						// The host data key is "<ServiceId>-ingest-<username>", with ServiceId
						// taken from the form, the auto-setup or the parent, in that order. For
						// example, ServiceId "S" and user "bob" give "S-ingest-bob". Only the
						// first saved entry's "Ingest Location" is read.
						var loaded = ServicePropertiesList.Deserialize(_parent.Host.LoadShareServiceData(ingestDataKey));
						var lastIngest = "";
						if (loaded.Count > 0)
							lastIngest = loaded[0].GetStringProperty("Ingest Location");
						if (string.IsNullOrEmpty(lastIngest) == false)
						{
							// Case-insensitive match of "default" or the localized
							// automatic-ingest name anywhere in the saved value.
							isAuto = Regex.IsMatch(lastIngest, "default|" + _parent.GetLocalizedText("AutoIngestName"),
								RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

							if (isAuto == false)
							{
								try
								{
									// Fetched without pruning so that a saved server outside the
									// user's region can still match; lookup errors are swallowed
									// and leave isAuto false.
									var ingestList = GetIngests(true, false);    // populate ingest names					
									if (ingestList != null)
									{
										foreach (var i in ingestList)
										{
											// Accepts either the bare server name or the name
											// followed by the id in parentheses, such as "Server
											// A" or "Server A (7)", ignoring case.
											if (lastIngest.Equals(i.name, StringComparison.OrdinalIgnoreCase) ||
												lastIngest.Equals(i.name + " (" + i._id + ")", StringComparison.OrdinalIgnoreCase))
											{
												isAuto = true;
												break;
											}
										}
									}
								}
								catch
								{ }
							}                        
						}                    
					}					
					// Whenever no match was found (always the case when the dialog is suppressed
					// or nothing was saved), both the stream URL and the preferred URL go back to
					// DefaultRtmpUrl, which means automatic selection. A match keeps whatever URL
					// base.GetRtmp chose.
					if (!isAuto)
					{ 						
						streamArgs.Channel.PreferredRtmpUrl = streamArgs.RtmpUrl = DefaultRtmpUrl;
					}
				}
				catch
				{
					streamArgs.RtmpUrl = DefaultRtmpUrl;
				}
				// The channel mirrors the final URL, so later IsAutoSelectLocation checks see the
				// same value.
				streamArgs.Channel.RtmpUrl = streamArgs.RtmpUrl;

                if (!string.IsNullOrEmpty(streamArgs.StreamName))
				{
					// A bandwidth test appends "?bandwidthtest=true" to the key it hands the host; the
					// channel keeps the bare key. The share link is HomeUrl plus the username, such as
					// HomeUrl + "bob".
					streamArgs.StreamName = streamArgs.StreamName + (streamArgs.xsplitbwtest ? "?bandwidthtest=true" : "");
					streamArgs.Channel.Link = streamArgs.ShareLink = HomeUrl + streamArgs.Channel.Username;
				}
				
				// An empty key fails the start with a localized message and clears the channel
				// password, as the base-failure branch does.
				if (string.IsNullOrEmpty(streamArgs.StreamName))
				{
					streamArgs.Exception = new ShowMessageException(_parent.GetLocalizedText("msgStreamKeyOrPasswordEmpty"));
					_isBwTesting = false;
					streamArgs.Channel.Password = null;
					return false;
				}

				// The preset default applies even during bandwidth tests; everything in the block
				// below is skipped for them.
				SetDefaultX264Preset(streamArgs.Channel);
				
				if (!_isBwTesting)
				{
					SetAacDefaults(streamArgs);

					// set rtmp delay to Channel level         
					Channel ch = streamArgs.Channel;
					// An unparsable or missing rtmp_delay leaves 0. Above 10000, the connect and
					// disconnect delays are copied from the form's defaults (only when the parent
					// is a frmTwitchProps); otherwise both are cleared. For example, "15000"
					// copies and "5000" clears.
					int rtmpdelay = 0;
					int.TryParse(ch.GetRtmpConfig("rtmp_delay"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out rtmpdelay);
					if (rtmpdelay > 10000)
					{
						var twitchForm = _parent as frmTwitchProps;
						if (twitchForm != null)
						{
							ch.SetRtmpConfig("rtmp_delayconn", twitchForm.ChannelDefaultsInt.GetRtmpConfig("rtmp_delayconn"));
							ch.SetRtmpConfig("rtmp_delaydisconn", twitchForm.ChannelDefaultsInt.GetRtmpConfig("rtmp_delaydisconn"));
						}
					}
					else
					{
						ch.SetRtmpConfig("rtmp_delayconn", null);
						ch.SetRtmpConfig("rtmp_delaydisconn", null);
					}

					// The game prompt runs here only when a specific server is used; for automatic
					// selection, OnAfterGetBestLocationAsync asks after the ping test instead.
					if (!IsAutoSelectLocation(streamArgs) && frmTwitchProps.AskForGameName)
						AskToSetGameName();
				}

				_isBwTesting = false;
				return true;
			}
			else
			{
				_isBwTesting = false;
				streamArgs.Channel.Password = null;
				return false;
			}
		}

		/// <summary>
		/// The defaults are those the properties form handed over as ChannelDefaults; without
		/// them (another parent, such as the setup wizard) the channel's own values stand. The
		/// licensed branch also reads tables from jtvform.
		/// </summary>
		private void SetAacDefaults(StartStreamArgs streamArgs)
		{
			Channel defChannel = ChannelDefaults ?? streamArgs.Channel;

			var channel = streamArgs.Channel;

			// The codec is replaced by the default unless its name contains "aac", ignoring case;
			// CBR and keyframe interval are filled only when empty.
			if (string.IsNullOrEmpty(channel.ACodec) || !Regex.IsMatch(channel.ACodec, "aac", RegexOptions.IgnoreCase))
			{ 				
				channel.ACodec = defChannel.ACodec;
			}

			if (string.IsNullOrEmpty(channel.CBR))
				channel.CBR = defChannel.CBR;

			if (string.IsNullOrEmpty(channel.KeyInt))
				channel.KeyInt = defChannel.KeyInt;

			// Unlicensed users always get the fixed values below; licensed users keep their values
			// if the form's tables allow them.
			bool hasLicense = _parent.Host.HasLicense();
			// mono only
			if (!hasLicense)
			{
				channel.AudioFormat = "18";
				channel.ABitRate = "96000";
				channel.AudioFormat2 = "44100/1";
			}
			else
			{
				var afExInt = jtvform.AudioFormatsExInt;
				// A format is kept only if some key starts with "<format>|" and contains the codec
				// name; otherwise the default format is used.
				if (!afExInt.Any(kvp => kvp.Key.StartsWith(channel.AudioFormat + "|") && kvp.Key.Contains(channel.ACodec)))
					channel.AudioFormat = defChannel.AudioFormat;

				int afInt, bitrate;
				// Unparsable format or bitrate strings become 0, and 0 then fails the lookup below
				// unless the table lists it.
				int.TryParse(channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out afInt);
				int.TryParse(channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out bitrate);
				// The bitrate falls back to the default when its format has no entry in
				// AudioBitrates or when the entry's list lacks this exact bitrate.
				if (!jtvform.AudioBitrates.ContainsKey(afInt) || // code didnt select a dropdown item
					!jtvform.AudioBitrates[afInt].Contains(bitrate))
					channel.ABitRate = defChannel.ABitRate;

				var afChannels = Regex.Match(channel.AudioFormat2, @"\d+/([12])").Groups[1].Value;
				// The sample part is always forced to 44100; the suffix is "2" only when the
				// format is "17" and "1" for every other format.
				channel.AudioFormat2 = "44100/" + (channel.AudioFormat == "17" ? "2" : "1");
			}
		}

		/// <summary>
		/// Acts only when ChannelDefaults is set. An empty preset, or one matching either name in
		/// the pattern, with no explicit x264 presets, becomes an empty preset plus a single
		/// "veryfast" x264 preset.
		/// </summary>
		private void SetDefaultX264Preset(Channel channel)
		{
			if (ChannelDefaults != null)
				if ((string.IsNullOrEmpty(channel.Preset) || Regex.IsMatch(channel.Preset, "QuameLix Default|veryfast", RegexOptions.IgnoreCase)) &&
					(channel.X264Presets == null || channel.X264Presets.Length == 0))
				{
					channel.Preset = string.Empty;
					channel.X264Presets = new string[] { "veryfast" };
				}
		}

		/// <summary>
		/// Fills rtmpUrl and streamName from the authenticated channel and returns true when a key
		/// was found. Web failures become ShowMessageException, except socket-level failures, which
		/// are rethrown unchanged.
		/// </summary>
		public override bool GetRtmp(out string rtmpUrl, out string streamName)
		{
			if (_parent == null || _parent.Channel == null)
				streamName = null;
			else
				streamName = _parent.Channel.StreamName;

            // With no authorization, no stored key and no username, the base handles the request
            // as stream-key-only.
            bool purelyStreamKeyBased = !IsAuthorized && string.IsNullOrEmpty(streamName) && string.IsNullOrEmpty(username);
            if (purelyStreamKeyBased)
			{
				return base.GetRtmp(out rtmpUrl, out streamName);     // fields already populated
            }
			// The URL is always the automatic-selection default; only the stream key comes from
			// the API.
			rtmpUrl = DefaultRtmpUrl;
			try
			{
				// May sign in (GetToken) as a side effect and update Username, status and logo.
				var channelResult = GetChannel(username, password);
				if (_parent != null && channelResult != null)
				{
					// The newer API addresses channels by id, so the id is saved under
					// "authchannelid" for GetStream and ShowAds to read back.
					if (IsApiV5OrLater)
					{
						_parent.SetProfileData(ProfileId, "authchannelid", channelResult._id);
					}
                    
                    var myChannel = _parent.Channel;
					if (myChannel != null)
					{
						myChannel.StreamName = streamName = channelResult.stream_key;
						myChannel.Username = username;
						if (!_isBwTesting)
						{
							myChannel.StreamChannel = channelResult.display_name;
							// Empty URLs become "". Otherwise one host name is rewritten to the
							// other, ignoring case, so the stored link uses the current domain.
							myChannel.Link = 
                                string.IsNullOrEmpty(channelResult.url) ? "" : 
                                    Regex.Replace(channelResult.url, "justin\\.tv", "twitch.tv", RegexOptions.IgnoreCase);
                        }
                    }
                }
            }
			catch (WebException xcpt)
			{
				// Socket errors keep their original type so callers can tell network failures from
				// API rejections.
				var sockXcpt = xcpt.InnerException as SocketException;
				if (sockXcpt != null)
					throw;
				var response = xcpt.Response;
				try
				{
					if (response != null)
					{
						using (var dataStream = response.GetResponseStream())
						{
							using (var reader = new StreamReader(dataStream))
							{
								var responseResult = reader.ReadToEnd();
								// A body mentioning a rate limit gets its own message; every other
								// web error falls through to the generic credentials-or-server
								// message below.
								if (!string.IsNullOrEmpty(responseResult) && Regex.IsMatch(responseResult, "rate\\slimit\\sexceeded"))
								{
									throw new ShowMessageException(_parent == null ? "API request limit exceeded. Please try again later." : 
                                        _parent.GetLocalizedText("msgApiLimitExceeded"), xcpt);
                                }
							}
						}
					}
				}
				finally
				{
					// The response is disposed even when the rate-limit exception above is thrown.
					if (response != null)
						response.Dispose();
				}
				throw new ShowMessageException(_parent == null ? 
                    "Password or stream key is not valid or server may be down. Please try to re-enter your credentials." : 
                        _parent.GetLocalizedText("msgIncorrectCredentialsOrServerDown"), xcpt);
            }
			// Success means a non-empty key; a channel returned without a stream_key yields false.
			return !string.IsNullOrEmpty(streamName);
        }
		
		/// <summary>
		/// Adds at most one entry, display name mapped to channel URL, to the base list.
		/// </summary>
		public override Dictionary<string, string> GetChannels()
        {
			var list = base.GetChannels();
            if (IsAuthorized || !string.IsNullOrEmpty(Username))
			{
				OAuthTwitchChannel oAuthChannel = null;
				// Without token use, a failed lookup is replaced by an entry built from the
				// username and HomeUrl, so the list still shows the user.
				if (!isUsingAuthToken && !string.IsNullOrEmpty(Username))
				{
					oAuthChannel = GetChannel(Username);
					if (oAuthChannel == null)
						oAuthChannel = new OAuthTwitchChannel { name = Username, display_name = Username, url = HomeUrl + Username };
				}
				else
				{
					// Uses whatever token is stored. When sign-in reports an error, the returned
					// entry may hold the error message as its name and the status code as its URL.
					oAuthChannel = GetChannel(null, null);
				}
				if (oAuthChannel != null)
					list.Add(oAuthChannel.display_name, oAuthChannel.url);
			}
            return list;
        }
		/// <summary>
		/// Set once downloaded locations have been written to the local config; after that,
		/// LoadIngestLocation reads only the local file.
		/// </summary>
		private bool locationsLoaded = false;
        /// <summary>
        /// Pruning is on unless the last GetRtmp was a bandwidth test.
        /// </summary>
        public override Dictionary<string, string> GetRtmpTargets()
        {
			return GetRtmpTargets(!_isBwTestingFlagForRtmpTargets);
        }
		/// <summary>
		/// Returns display name mapped to RTMP base URL. The first entry is always the localized
		/// automatic option with an empty URL, followed by servers sorted by name.
		/// </summary>
		public Dictionary<string, string> GetRtmpTargets(bool prune)
		{
			var list = new Dictionary<string, string>(); 
			// The empty value stands for automatic selection in the target list.
			list.Add(_parent.GetLocalizedText("AutoIngestName"), "");

			var servers = new SortedDictionary<string, string>();
			try
			{
				// Always re-fetched from the server. Any failure (network, parse, or a template
				// without "{stream_key}" making Substring throw) keeps only the servers gathered
				// before it.
				var ingestList = GetIngests(true, prune);
				foreach (OAuthTwitchIngest ingest in ingestList)
				{
					var key = ingest.name;
					if (!servers.ContainsKey(key))
						servers.Add(key, ingest.url_template.Substring(0, ingest.url_template.IndexOf("{stream_key}")));
				}
			}
			catch { }
			
			foreach (var server in servers)
			{
				list.Add(server.Key, server.Value);
			}
			return list;
		}

		/// <summary>
		/// Returns the ingest-location XML: downloaded once per instance and merged into the local
		/// config file, read from that file after that or when the download fails, and an empty
		/// document if both fail.
		/// </summary>
		internal XmlDocument LoadIngestLocation()
		{
			XmlDocument xDoc = new XmlDocument();
			// locations were already loaded, just return
			if (locationsLoaded)
			{
				// A missing or unreadable local file yields an empty document rather than an
				// exception.
				try
				{
					xDoc.Load(_configXmlFile);
				}
				catch { }
				return xDoc;
			}

			// The download URL comes from the "url" attribute of config/locations in the local
			// config, with "" as the default.
			string locationUrl = GetConfig("config/locations", "url", "");
			try
			{				
				// An empty reply skips both the merge and the local fallback, so an empty document
				// is returned.
				string result = WebRequest(OAuthBase.Method.GET, locationUrl, null);
				if (!string.IsNullOrEmpty(result))
				{
					xDoc.LoadXml(result);
					try
					{
						var localDoc = GetXmlConfig();
						// Only the inner XML of config/locations is replaced; the rest of the
						// local config stays as it is.
						localDoc.SelectSingleNode("config/locations").InnerXml = xDoc.SelectSingleNode("config/locations").InnerXml;

						// A URL inside the downloaded locations becomes the source for the next
						// download.
						locationUrl = Utils.GetXmlValueDef(xDoc.SelectSingleNode("config/locations"), "url", "");
						if (!string.IsNullOrEmpty(locationUrl))
							Utils.SetAttribute(localDoc, localDoc.SelectSingleNode("config/locations"), "url", locationUrl);

						// If anything in this merge fails, locationsLoaded stays false and the
						// next call downloads again; the downloaded document is still returned.
						localDoc.Save(_configXmlFile);
						locationsLoaded = true;
					}
					catch
					{
						// it is acceptable to fail here
					}
				}
			}
			catch
			{
				// download failed, fetch from local file, if it exists
				try
				{
					// Fallback when the download itself throws; a second failure leaves the empty
					// document.
					xDoc.Load(_configXmlFile);
				}
				catch
				{
				}
			}
			return xDoc;
		}

		/// <summary>
		/// Key for all per-user profile data: ServiceId followed by the username, or null without a
		/// parent or username.
		/// </summary>
		public string ProfileId
		{
			get
			{
				return _parent == null || string.IsNullOrEmpty(username) ? null : _parent.ServiceId + username;
			}
		}

		/// <summary>
		/// Second profile key: a fixed prefix followed by the username. SaveToken mirrors the token
		/// and user name there.
		/// </summary>
		public string ProfileIdXGC
		{
			get
			{
				return _parent == null || string.IsNullOrEmpty(username) ? null : "069cab9f-ef24-42ff-a4e3-532e9472fd20" + username;
			}
		}

		/// <summary>
		/// Restores token state from the profile for the current ProfileId. Everything is cleared
		/// first, so a missing or unreadable entry leaves the object unauthorized.
		/// </summary>
		internal void LoadToken()
		{
			if (_parent == null)
				return;

			// Resetting before reading keeps a failed load from mixing an old token with new
			// credentials.
			tokenResult = null;
			token = null;
			_isAuthorized = false;
			authedUsername = null;

			// An empty stored token returns before customHeader is touched, so any earlier
			// Authorization entry stays.
			string jsonToken = _parent.GetProfileData<string>(ProfileId, "token");
			if (string.IsNullOrEmpty(jsonToken))
				return;
			try
			{
				tokenResult = Utils.FromJson<OAuthResultNewToken>(jsonToken);
				authedUsername = _parent.GetProfileData<string>(ProfileId, "authuser");
				authedPassword = _parent.GetProfileData<string>(ProfileId, "authpw");

				// The first assignment stores the token; the second overrides the flag. Because
				// authedUsername is compared with itself, the net rule is a non-empty access token
				// plus a non-empty stored user.
				_isAuthorized = !string.IsNullOrEmpty(token = tokenResult.access_token);
				_isAuthorized = isUserAuthorized(authedUsername);
				if (!_isAuthorized)
				{
					token = authedPassword = authedUsername = null;
					tokenResult = null;
				}
				else
				{
					// On success the current username is replaced by the stored one when empty or
					// when it differs ignoring case, so ProfileId keeps pointing at the same data.
					if (string.IsNullOrEmpty(username) || !username.Equals(authedUsername, StringComparison.InvariantCultureIgnoreCase))
						username = authedUsername;
				}

				// Every later request carries the loaded token.
				if (customHeader.ContainsKey("Authorization")) customHeader["Authorization"] = "OAuth "+token;
				else customHeader.Add("Authorization", "OAuth " + token);

			}
			catch { }
		}
		/// <summary>
		/// Writes token JSON, user and password under ProfileId, and token and user (not the
		/// password) under ProfileIdXGC. Each profile is reloaded after the other one is written.
		/// </summary>
		public void SaveToken()
		{
			if (_parent == null)
				return;

			// serialize
			string jsonToken = Utils.ToJson(tokenResult);

			_parent.SetProfileData(ProfileId, "token", jsonToken);
			_parent.SetProfileData(ProfileId, "authuser", authedUsername);
			_parent.SetProfileData(ProfileId, "authpw", authedPassword);
			_parent.ReloadProperties(ProfileIdXGC);

			_parent.SetProfileData(ProfileIdXGC, "token", jsonToken);
			_parent.SetProfileData(ProfileIdXGC, "authuser", authedUsername);

			_parent.ReloadProperties(ProfileId);
		}

		/// <summary>
		/// True when both the stream URL and the channel's preferred URL are empty or equal to
		/// DefaultRtmpUrl, ignoring case.
		/// </summary>
		public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
		{
			return (string.IsNullOrEmpty(streamArgs.RtmpUrl) || string.Equals(streamArgs.RtmpUrl, DefaultRtmpUrl, 
                StringComparison.InvariantCultureIgnoreCase)) &&
				(string.IsNullOrEmpty(streamArgs.Channel.PreferredRtmpUrl) || string.Equals(streamArgs.Channel.PreferredRtmpUrl,
				DefaultRtmpUrl, StringComparison.InvariantCultureIgnoreCase)); 
		}

		public void GetPreIngestPopupUrl(StartStreamArgs streamArgs)
        {
			string url;
			// The pre-test popup appears only for automatic selection.
			if (!IsAutoSelectLocation(streamArgs))
				url = null;
			else if (!string.IsNullOrEmpty(popupUrl))
				url = popupUrl;
			else
				url = popupUrl = Utils.DoResourceFileCheck(null, null, "streaming-popup.html");
            streamArgs.IngestPopupUrl = url;
        }
		public void GetPostIngestPopupUrl(StartStreamArgs streamArgs)
        {
			string url;
			// The post-test popup appears only once the test produced a URL.
			if (string.IsNullOrEmpty(streamArgs.AutoIngestUrl))
				url = null;
			else if (!string.IsNullOrEmpty(popupUrl))
				url = popupUrl;
			else
				url = popupUrl = Utils.DoResourceFileCheck(null, null, "streaming-popup.html");
            streamArgs.IngestPopupUrl = url;
        }

        /// <summary>
        /// Prepares the ping test: clears the bandwidth flag, logs, and removes the automatic
        /// entries from the candidates. Outside bandwidth tests it also disables the main menu and
        /// opens the popup when more than one server remains.
        /// </summary>
        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
		{
			// Clearing it here means later GetRtmpTargets() calls prune again.
			if (_isBwTestingFlagForRtmpTargets) _isBwTestingFlagForRtmpTargets = false;

            if (_parent != null)
			{
				// A null line is written first, before the test header.
				_parent.WriteLogLine(null);
				_parent.WriteLogLine(string.Format("Ingest Test - {0}", frmTwitchProps.ServiceName));
				_parent.WriteLogLine(_parent.GetLocalizedText("BwTester_Autosel"));
            }

			// remove autoselect location if other ingest locations available.
			if (streamArgs.Ingests != null && streamArgs.Ingests.Count > 1)
                streamArgs.IngestsRemove("Automatic");			
            
            // Bandwidth tests stop here, so the menu is neither disabled here nor enabled again in
            // OnAfterGetBestLocationAsync.
            if (streamArgs.xsplitbwtest)
				return;

			// The localized automatic entry must not be pinged like a server.
			streamArgs.IngestsRemove(_parent.GetLocalizedText("AutoIngestName"));

			if (_parent != null)
               _parent.Host.CallFunction2("disable-mainmenu") ;			

			if (streamArgs.Ingests != null && streamArgs.Ingests.Count > 1)
			{
				// With the dialog suppressed, the confirm flag is cleared, so ShowPostIngestPopup
				// never waits for the user.
				if (streamArgs.SuppressPrestreamDialog)
					streamArgs.Channel.SetRtmpConfig(ConfirmAutoIngestOnBroadcast, null);
				ShowPreIngestPopup(streamArgs);
			}
		}

		/// <summary>
		/// Ends the ping test: logs the chosen server and the ping rows, and settles the URL from
		/// the popup or the only candidate. It cancels the start when no usable server exists, may
		/// ask for the game, and turns the main menu back on.
		/// </summary>
		public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
        {
            if (_parent != null)
				_parent.WriteLogLine(string.Format(_parent.GetLocalizedText("rtbAutoIngestResult"),
					string.IsNullOrEmpty(streamArgs.AutoIngestName) ? _parent.GetLocalizedText("AutoIngestName") : streamArgs.AutoIngestName));

            // Bandwidth tests return after the log line and skip the ping log, the popup and the
            // menu.
            if (streamArgs.xsplitbwtest)
				return;

			LogAutoIngestResult(streamArgs.PingTable, streamArgs.PingData);

			bool cancelPopup = false;
            var result = DialogResult.None;
			

            // With several candidates, the popup decides. The caller's args are then replaced by
            // _streamArgs: the instance captured when the popup opened, or the clone from
            // OnPopupConfirm, with Cancel set from the dialog result.
            if (streamArgs.Ingests != null && streamArgs.Ingests.Count > 1)
            {
                result = ShowPostIngestPopup(streamArgs);            
				// Logs the choice only when the user actually confirmed it.
				if (result == DialogResult.OK && streamArgs.Channel.GetRtmpConfig(ConfirmAutoIngestOnBroadcast) == "1")
                {
					if (_parent != null)
						_parent.WriteLogLine(string.Format("User-selected ingest server: {0} - {1}", streamArgs.AutoIngestName, streamArgs.AutoIngestUrl));
				}

                // if user dialog, need to repopulate streamArgs
                streamArgs = _streamArgs;
            }
			else if (streamArgs.Ingests == null || streamArgs.Ingests.Count == 0)
			{
				// No candidates at all cancels the start with a fixed message.
				cancelPopup = true;
			}
			else if (streamArgs.Ingests.Count == 1)
            {
                // just one ingest
                foreach(var item in streamArgs.Ingests){
					// A single candidate with an empty URL (the automatic entry) also cancels;
					// otherwise its URL is used.
					if (string.IsNullOrEmpty(item.Value))
						cancelPopup = true;
					else
						streamArgs.AutoIngestUrl = item.Value;
                }
            }

			if (cancelPopup)
			{
				streamArgs.Cancel = true;
				streamArgs.Exception = new ShowMessageException("Unable to get proper ingest list");
			}
			else if (!streamArgs.Cancel && frmTwitchProps.AskForGameName)
			{
				AskToSetGameName();
			}

			// Runs on every non-bandwidth path, including cancellation, matching the disable in
			// OnBeforeGetBestLocationAsync.
			if (_parent != null)
                _parent.Host.CallFunction2("enable-mainmenu");
        }

		// if popup is open when this is called, show latest result. if it isnt open, exit.
		public override void OnGetBestLocationElapsed(StartStreamArgs streamArgs)
		{ 
			// Each guard returns quietly, so late timer ticks after the popup closes do nothing.
			if (streamArgs.xsplitbwtest) return;			// not during bw tests
			if (popup == null || popup.IsDisposed) return;			// and if popup closed by now, exit 
			if (_popupResult != DialogResult.None) return;	// if popup is already closed, exit silently

			// Without the confirm flag, the popup shows the server being tested and only briefly
			// reveals the automatic choice near the end.
			if (streamArgs.Channel.GetRtmpConfig(ConfirmAutoIngestOnBroadcast) != "1")
			{
				// From 250 below the total time onward, the automatic choice is shown too; for
				// example, with AutoIngestTime 5000 it appears from elapsed 4750.
				popup.SetCurrentIngest(streamArgs);
				// auto button was enabled after success. but enabling it during the last 0.25secs wont allow the user to see it.
				if (streamArgs.AutoIngestElapsedTime >= streamArgs.AutoIngestTime - 250)
					popup.SetAutoIngest(streamArgs.AutoIngestName);
            }
            else
            {
				// With the confirm flag, the full ping table is pushed, marked final once elapsed
				// time exceeds the total.
				popup.SetIngests(streamArgs.PingTable, streamArgs.AutoIngestElapsedTime > streamArgs.AutoIngestTime , streamArgs.AutoIngestName);
			}
		}

		/// <summary>
		/// Created on the UI thread by ShowPreIngestPopup and closed and disposed by
		/// ShowPostIngestPopup.
		/// </summary>
		private StreamPopup popup;
		private static string apiVersion;
        /// <summary>
        /// Media type sent as the Accept header on every request. It is read once from config, with
        /// the v5 type as the default, and an empty config value also falls back to it.
        /// </summary>
        internal static string ApiVersion 
		{ 
			get 
			{
				if (apiVersion == null)
				{
					apiVersion = StaticClass.CheckConfig("TWITCHAPIVERSION", "twitchapiversion", "application/vnd.twitchtv.v5+json");
					if (string.IsNullOrEmpty(apiVersion))
						apiVersion = "application/vnd.twitchtv.v5+json";
				}
				// In dev-debug mode every read logs its caller: StackFrame(1) is the getter's
				// caller, and the text up to the first space (the return type) is dropped, so
				// "Void GetRtmp()" is logged as "<Type>.GetRtmp()".
				if (frmTwitchProps.DevDebug)
				{
					var method = new StackFrame(1).GetMethod();
					var methodName = new StringBuilder(method.ToString());
					var pos = methodName.ToString().IndexOf(' ');
					methodName.Remove(0, pos + 1);
					var sb = new StringBuilder();
					sb.AppendFormat("{0}.{1}", method.ReflectedType, methodName);
					Utils.WriteToDebugView(string.Format("{1} [called from {0}]", sb.ToString(), apiVersion), "devdebug");
				}
				return apiVersion; 
			} 
		}

		private static bool? isApiV5OrLater;
		/// <summary>
		/// Parsed once from ApiVersion and cached for the process.
		/// </summary>
		internal static bool IsApiV5OrLater
		{
			get
			{
				if (isApiV5OrLater == null)
				{
					// Takes the digits after the "v" of the vendor media type; "...v5+json" gives
					// 5, and no match parses as 0, which gives false.
					Regex r = new Regex(@"(?<=application/vnd\.twitchtv\.v)\d+", RegexOptions.IgnoreCase);
					int ver;
					int.TryParse(r.Match(ApiVersion).Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ver);
					isApiV5OrLater = ver >= 5;
				}
				return isApiV5OrLater.Value;
			}
		}

		/// <summary>
		/// None while the popup is open; OnPopupConfirm sets it, and ShowPostIngestPopup loops
		/// until it changes.
		/// </summary>
		private DialogResult _popupResult = DialogResult.None;
		/// <summary>
		/// Args shared between the popup callbacks and OnAfterGetBestLocationAsync, which hands
		/// them back to the caller.
		/// </summary>
		private StartStreamArgs _streamArgs;

		/// <summary>
		/// Opens the ingest popup without waiting for it. The popup is built synchronously on the
		/// UI thread, wired up, then ShowDialog is queued so this method returns while the dialog
		/// is modal.
		/// </summary>
		private void ShowPreIngestPopup(StartStreamArgs args)
        {
			// Resetting before any early return keeps a result from an earlier popup from being
			// read as this one's.
			_popupResult = DialogResult.None;
			_streamArgs = args;
			// A null URL (a fixed server) means no popup, and popup keeps its previous value.
			GetPreIngestPopupUrl(args);
            if (string.IsNullOrEmpty(args.IngestPopupUrl))
            {
                return;
            }          

			// The host's main window becomes the dialog owner.
			var iw = (System.Windows.Forms.Form)_parent.Host.CallFunction2("getmainform");

			// Send, not Post, so popup exists before Init and OnConfirm are used below. A
			// minimized main window is restored, and the popup is topmost only if the main window
			// is.
			Context.Send(delegate(object param0) { 			 
				if(iw.WindowState == System.Windows.Forms.FormWindowState.Minimized) 			   
					iw.WindowState = System.Windows.Forms.FormWindowState.Normal;  
				
				popup = new StreamPopup(args.IngestPopupUrl, _parent);
				if(Win32.IsWindowTopMost(iw.Handle))popup.TopMost = true;   
			}, null);			

			// Init and the confirm callback are set on the calling thread before the dialog is
			// queued to show.
			popup.Init(args);
			popup.OnConfirm = OnPopupConfirm;

			// Post queues the modal ShowDialog, so this method does not block on the user.
			Context.Post(delegate(object param0) {					
					popup.ShowDialog(iw);
				}, null);
		}

		/// <summary>
		/// Records the user's choice; the clone goes to ShowPostIngestPopup and through it back to
		/// OnAfterGetBestLocationAsync.
		/// </summary>
		private void OnPopupConfirm(DialogResult dialogResult, StartStreamArgs args)
		{
			_popupResult = dialogResult;
			_streamArgs = args.Clone();
		}

        /// <summary>
        /// Waits for the user only when a URL was found, the confirm flag is "1" and there were
        /// several candidates. Otherwise it just marks the automatic choice in an open popup. In
        /// both cases the popup is then closed on the UI thread about one second later.
        /// </summary>
        private DialogResult ShowPostIngestPopup(StartStreamArgs args)
        {
			// only when result ok && ConfirmAutoIngestOnBroadCast flag is set
			bool showDialog = !string.IsNullOrEmpty(args.AutoIngestUrl) && args.Channel.GetRtmpConfig(ConfirmAutoIngestOnBroadcast) == "1" && 
				args.Ingests != null && args.Ingests.Count > 1;

			// Without a dialog the result is OK, so Cancel ends false.
			DialogResult ret = DialogResult.OK;

			if (showDialog)
			{
				// Passes the final ping table, then loops until OnPopupConfirm stores a result.
				popup.SetIngests(args.PingTable, true, args.AutoIngestName);
				while (_popupResult == DialogResult.None) { }
				ret = _popupResult;
			}
			else if (popup != null && !popup.IsDisposed)
			{
				// Shown only while the popup still exists.
				popup.SetAutoIngest(args.AutoIngestName);
			}

			Context.Send( delegate(object param0) { 
					if (popup == null || popup.IsDisposed)
						return;

					// the popup must be visible for just a short while.
					Thread.Sleep(1000);
					// The popup stays visible for one second before it is hidden, closed and
					// disposed on the UI thread.
					popup.Hide();
					popup.Close();        // must now close the dialog so that program can review checkbox state
					popup.Dispose();            
				}, null);              
             // Cancel reflects only an explicit Cancel; every other dialog result lets the start
             // continue.
             _streamArgs.Cancel = ret == DialogResult.Cancel;
			args = _streamArgs;
			return ret;
		}

		/// <summary>
		/// Logs one line per ping row: the row's first column, a tab, and the ping data for the
		/// same row index. Nothing is logged without a parent, rows or data.
		/// </summary>
		private void LogAutoIngestResult(string[][] pingTable, DisplayStore pingData)
		{
			if (_parent == null)
				return;
			if (pingTable == null || pingTable.Length <= 0 || pingData == null)
				return;
			for (int loop = 0; loop < pingTable.Length; loop++)
			{
				_parent.WriteLogLine(string.Format("{0}\t{1}", pingTable[loop][0], pingData.ResultsToLogString(loop)));
			}
		}

		/// <summary>
		/// Splits on the characters '$', 'm' and 's', dropping empties, and returns the first
		/// piece; "$42ms" gives "42", and an input made only of those characters gives "".
		/// </summary>
		internal static string GetPingItem(string item)
		{
			string[] arr = item.Split(new char[] { '$', 'm', 's' }, StringSplitOptions.RemoveEmptyEntries);
			return arr.Length >= 1 ? arr[0] : "";
		}

		/// <summary>
		/// None while the game dialog is open.
		/// </summary>
		volatile DialogResult drSetGame = DialogResult.None;
		
		/// <summary>
		/// Shows the game dialog on the UI thread and blocks until it returns: at once when called
		/// there, else posted to it. On OK, the channel is updated with the cached status and the
		/// chosen game; gameName is null for any other result.
		/// </summary>
		private void AskToSetGameName()
        {
			drSetGame = DialogResult.None;
			SendOrPostCallback askGame = delegate {

				try
				{
					using (var setGameFrm = new SetGame((frmTwitchProps)_parent))
					{
						var iw = (System.Windows.Forms.Form)_parent.Host.CallFunction2("getmainform");
						if (Win32.IsWindowTopMost(iw.Handle)) setGameFrm.TopMost = true;

						// Setting drSetGame ends the loop below, so it must be assigned on every path
						// through the dialog, and after gameName.
						gameName = setGameFrm.ShowDialog(iw) == DialogResult.OK ? setGameFrm.GameName : null;
						drSetGame = setGameFrm.DialogResult;
					}
				}
				finally
				{
					// A dialog that could not be shown (it threw) ends the loop as cancelled.
					if (drSetGame == DialogResult.None) drSetGame = DialogResult.Cancel;
				}

			};
			if (_parent.InvokeRequired) Context.Post(askGame, null); else askGame(null);

			while (drSetGame == DialogResult.None) { }

            if (drSetGame == DialogResult.OK)
                SetChannelStatus(status, gameName);
        }

		/// <summary>
		/// Searches games and returns id mapped to name. Queries under three characters, or a null
		/// query, return null without a request; empty or unparsable replies also give null.
		/// </summary>
		internal IDictionary<int, string> GetGames(string search)
        {
			if (search == null || search.Length < 3)
				return null;
			Dictionary<int, string> gamesDict = null;

			// Transport errors come back through this reference instead of being thrown.
			Exception _exception = null;
            // search/games?q=beta&type=suggest
            string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
                string.Format(url_gamesearch, HttpUtility.UrlEncode(search))), "", "GET", null,
                ApiVersion, customHeader, ref _exception, UseIPv4Only);

			if (!string.IsNullOrEmpty(result))
			{
				try
				{
					var gameResult = Utils.FromJson<Games>(result);
					// Duplicate ids make ToDictionary throw; the catch logs it and the result
					// stays null.
					if (gameResult.games != null)
						gamesDict = gameResult.games.ToDictionary(g => g._id, g => g.name);
				}
				catch (Exception _xcpt)
				{
					Utils.LogException(_xcpt, "Error in parsing game list");
				}
			}

			if (_exception != null)
			{
				// Every transport failure in this file drops tokenResult; the token string and
				// header remain.
				tokenResult = null;
				Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting searching for games.",
					Environment.NewLine, _exception.Message), "An error is preventing you from searching for games.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

				if (_parent != null && _parent.Host != null)
				{
					_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting searching for games.", _exception.Message, null));
				}
			}
			return gamesDict;
        }
		
		internal string RedirectURI
        {
            get
            {
                return redirect_url;
            }
        }

		internal string Token
		{
			get
			{
				return token;
			}
			set
			{
				token = value;
			}
		}
        
        internal string ChannelStatus
        {
            get
            {
                return status;
            }
        }

        internal string ChannelLogo
        {
            get
            {
                return logo;
            }
        }
        
        /// <summary>
        /// Builds the "client_id=&lt;id&gt;" query fragment shared by the token and authorize
        /// requests.
        /// </summary>
        string client_id_param
        {
            get
            {
                return string.Format("client_id={0}", client_id);
            }
        }

		/// <summary>
		/// Ensures a token for the given user: reload the stored one, keep it if the server still
		/// accepts it, otherwise request a new one with the password given (else the stored one).
		/// channelResult is always cleared at the end, so the next GetChannel fetches fresh data.
		/// </summary>
		private void GetToken(string username, string password)
		{
			if (!string.IsNullOrEmpty(username))
				this.username = username;

			// Loads the token of that user; LoadToken also sets the Authorization header that
			// CheckIfTokenValid sends.
			LoadToken();

			// Stays true only when a new token was requested below; only then is the token applied
			// and saved.
			bool hasOldToken = true;
			// A stored token the server still accepts is kept without saving anything.
			if (!string.IsNullOrEmpty(token) && CheckIfTokenValid(username))
			{
				hasOldToken = false;
			}
			else
			{
				// The password stored with the last token stands in when none is given, and in
				// stream-key mode, where the form passes a placeholder.
				if (string.IsNullOrEmpty(password) || !isUsingAuthToken)
					password = authedPassword;
				if (string.IsNullOrEmpty(password))
				{
					hasOldToken = false;
					tokenResult = null;
				}
				else
				{
					tokenResult = RequestToken(username, password);
				}

				if (tokenResult == null)
					_isAuthorized = false;
			}
			// A token response without an access token still gets saved, with _isAuthorized false.
			if (hasOldToken && tokenResult != null)
			{
				_isAuthorized = !string.IsNullOrEmpty(token = tokenResult.access_token);
				if (_isAuthorized)
				{
					// Fields are set directly, bypassing the setters that would clear
					// authorization again.
					this.username = authedUsername = username;
					this.password = authedPassword = password;

					if (customHeader.ContainsKey("Authorization")) customHeader["Authorization"] = "OAuth " + token;
					else customHeader.Add("Authorization", "OAuth " + token);
				}
				SaveToken();
			}
			// Cleared so that the GetChannel overloads re-read the channel with the new
			// authorization.
			channelResult = null;
		}

		/// <summary>
		/// All four must hold, and the user name comparison is exact: "Bob" and "bob" do not match.
		/// </summary>
		internal bool isUserAuthorized(string username)
		{
			return _isAuthorized && !string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(authedUsername) &&
				username == authedUsername;
		}

		/// <summary>
		/// Returns the key only for a channel whose name matches username, ignoring case; error
		/// entries have no key and give null.
		/// </summary>
		internal string GetStreamKey(string username, string password)
		{
			string streamKey = null;
			var oAuthChannel = GetChannel(username, password);
			if (oAuthChannel != null && !string.IsNullOrEmpty(oAuthChannel.stream_key) && !string.IsNullOrEmpty(oAuthChannel.name) &&
				string.Equals(oAuthChannel.name, username, StringComparison.InvariantCultureIgnoreCase))
				streamKey = oAuthChannel.stream_key;
			return streamKey;
		}

		/// <summary>
		/// Public lookup by name, cached in channelResult until a different name is asked for. The
		/// newer API requires the user to be signed in; otherwise the cache is cleared and null
		/// returned.
		/// </summary>
		internal OAuthTwitchChannel GetChannel(string username)
		{
			if (string.IsNullOrEmpty(username) || (IsApiV5OrLater && !isUserAuthorized(username)))
				channelResult = null;
			else
			{
				// A cached entry is reused only when its name matches, ignoring case; error
				// entries have no name, so they are always refetched.
				if (channelResult == null || !username.Equals(channelResult.name, StringComparison.InvariantCultureIgnoreCase))
				{
					Exception _exception = null;
					string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
						string.Format(url_channel_noauth, HttpUtility.UrlEncode(username))), "", "GET", null,
						ApiVersion, customHeader, ref _exception, UseIPv4Only);

					OAuthTwitchError error = null;
					if (!string.IsNullOrEmpty(result))
					{
						try
						{
							// If the body parses as an error object, the transport exception is
							// dropped so no dialog is shown; the error is handled below instead.
							error = Utils.FromJson<OAuthTwitchError>(result);
							_exception = null;
						}
						catch
						{ 
							// it is not error - swallow error
						}
					}

					if (_exception != null)
					{
						tokenResult = null;
						Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting channel.",
							Environment.NewLine, _exception.Message), 
							"An error is preventing you from authenticating.", 
							string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

						if (_parent != null && _parent.Host != null)
						{
							_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting channel.", _exception.Message, null));
						}
					}
					// An empty body, or one that does not parse as a channel, returns null.
					if (string.IsNullOrEmpty(result))
						channelResult = null;
					else
					{
						try
						{
							channelResult = Utils.FromJson<OAuthTwitchChannel>(result);
						}
						catch
						{
							channelResult = null;
						}
					}
					if (channelResult != null)
					{
						if (!string.IsNullOrEmpty(channelResult.name) && string.Equals(channelResult.name, username, StringComparison.InvariantCultureIgnoreCase))
						{
							// Goes through the Username setter, so a name that differs only in
							// letter case also clears authorization.
							Username = channelResult.name;
							status = channelResult.status;
							logo = channelResult.logo;
						}
						else
						{
							try
							{
								// A channel whose name does not match is treated as an error
								// response.
								if (error == null)
									error = Utils.FromJson<OAuthTwitchError>(result);
								if (error != null)
								{
									_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1} | status:{2}", error.error, error.message, error.status));
									// A 401 wipes the stored token and credentials in the profile.
									if (error.status == "401")
									{
										tokenResult = null;
										authedUsername = authedPassword = "";
										SaveToken();
									}
									// The returned entry carries the message (or error code) as
									// display_name and the status as url, and is kept only when
									// both are non-empty; for example, status "404" with message
									// "Not found" gives a "Not found" entry.
									channelResult = new OAuthTwitchChannel { display_name = string.IsNullOrEmpty(error.message) ? error.error : error.message, url = error.status };
									if (string.IsNullOrEmpty(channelResult.display_name) || string.IsNullOrEmpty(channelResult.url))
										channelResult = null;
									ShowMesage(error.message);
								}
							}
							catch
							{
								channelResult = null;
							}
						}
                    }
				}				
			}
			return channelResult;
		}

		/// <summary>
		/// Shows nothing unless the parent implements ITwitchChannelProps.
		/// </summary>
		private void ShowMesage(string message)
		{
			if (twitchChannelProps != null)
				twitchChannelProps.ShowMessageBox(message, twitchChannelProps.Caption, 
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Sends a PUT with the status and game as form fields. It succeeds only for a signed-in
		/// user and a response naming the same channel, whose status is then cached.
		/// </summary>
		internal bool SetChannelStatus(string status, string game)
		{
			if (isUserAuthorized(Username))
			{
				Exception _exception = null;
				// Empty values are sent as empty fields; the body starts with '&'.
				string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
					string.Format(url_channel_noauth, HttpUtility.UrlEncode(Username))), "&channel[status]=" +
					(string.IsNullOrEmpty(status) ? "" : base.UrlEncode(status)) + "&channel[game]=" +
					(string.IsNullOrEmpty(game) ? "" : base.UrlEncode(game)), "PUT", null,
					ApiVersion, customHeader, ref _exception, UseIPv4Only);

				if (_exception != null)
				{
					tokenResult = null;
					Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure setting channel status.",
						Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

					if (_parent != null && _parent.Host != null)
					{
						_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure setting channel status.", _exception.Message, null));
					}
				}
				OAuthTwitchChannel _response = null;
				if (!string.IsNullOrEmpty(result))
				{ 
					try
					{
						_response = Utils.FromJson<OAuthTwitchChannel>(result);
						
					}
					catch { }
				}
				if (_response != null && string.Equals(_response.name, Username, StringComparison.InvariantCultureIgnoreCase))
				{
					this.status = _response.status;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Authenticated read of the signed-in channel, which includes the stream key. It signs in
		/// first if needed, reuses the cache only when it already holds a key, and turns sign-in or
		/// API errors into an error entry built the same way as in the public lookup.
		/// </summary>
		internal OAuthTwitchChannel GetChannel(string username, string password)
		{
			if (DoAuthenticatedRequest(username, password))
			{
				// A cached public lookup has no stream key, so it is always replaced here.
				if (channelResult == null || channelResult.stream_key == null)
				{
					Exception _exception = null;
					string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
						url_channel), "", "GET", null,
						ApiVersion, customHeader, ref _exception, UseIPv4Only);
					OAuthTwitchError error = null;
					if (!string.IsNullOrEmpty(result))
					{
						try
						{
							error = Utils.FromJson<OAuthTwitchError>(result);
							_exception = null;
						}
						catch { }
					}
					if (_exception != null)
					{
						tokenResult = null;
						Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting channel.",
							Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

						if (_parent != null && _parent.Host != null)
						{
							_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting channel.", _exception.Message, null));
						}
					}
					try
					{
						channelResult = string.IsNullOrEmpty(result) ? null : Utils.FromJson<OAuthTwitchChannel>(result);
					}
					catch
					{
						channelResult = null;
					}
					if (channelResult != null)
					{
						// An empty username accepts whatever channel the token belongs to.
						if (!string.IsNullOrEmpty(channelResult.name) &&
							(string.IsNullOrEmpty(username) || string.Equals(channelResult.name, username, StringComparison.InvariantCultureIgnoreCase)))
						{
							Username = channelResult.name;
							Password = "";
							// The Username and Password setters clear authorization, so it is
							// restored after them; authedPassword stays null.
							authedUsername = channelResult.name;
							_isAuthorized = true;
							status = channelResult.status;
							logo = channelResult.logo;
						}
						else
						{
							try
							{
								if (error == null)
									error = Utils.FromJson<OAuthTwitchError>(result);
								if (error != null)
								{
									_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1} | status:{2}", error.error, error.message, error.status));
									if (error.status == "401")
									{
										tokenResult = null;
										authedPassword = authedUsername = "";
										SaveToken();
									}
									channelResult = new OAuthTwitchChannel { display_name = string.IsNullOrEmpty(error.message) ? 
										error.error : error.message, url = error.status };
									if (string.IsNullOrEmpty(channelResult.display_name) || string.IsNullOrEmpty(channelResult.url))
										channelResult = null;
									ShowMesage(error.message);
								}
							}
							catch
							{
								channelResult = null;
							}
						}
					}
				}
				// Falls back to a fixed placeholder image when the channel has no logo.
				if (string.IsNullOrEmpty(logo))
					logo = "http://www-cdn.jtvnw.net/images/xarth/404_user_50x50.png";
			}
			else if (tokenResult != null && !string.IsNullOrEmpty(tokenResult.message))
			{
				// Sign-in failures that carry a message are handled like API errors, using the
				// token response as the source.
				if (tokenResult.status == "401")
				{
					tokenResult = null;
					authedPassword = authedUsername = "";
					SaveToken();
				}
				channelResult = new OAuthTwitchChannel { display_name = string.IsNullOrEmpty(tokenResult.message) ? 
					tokenResult.error : tokenResult.message, url = tokenResult.status };
				if (string.IsNullOrEmpty(channelResult.display_name) || string.IsNullOrEmpty(channelResult.url))
					channelResult = null;
				ShowMesage(tokenResult.message);
			}
			return channelResult;
		}

		/// <summary>
		/// Signs in only when the current token does not already belong to username. An empty
		/// username then adopts the token's user, so any stored sign-in counts.
		/// </summary>
		internal bool DoAuthenticatedRequest(string username, string password)
		{
			if (!isUserAuthorized(username))
			{
				GetToken(username, password);
				if (string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(authedUsername))
					username = authedUsername;
			}
			return isUserAuthorized(username);
		}
		
		/// <summary>
		/// Password grant: posts the client credentials, the user's credentials and the scopes to
		/// the token endpoint. The result is stored in tokenResult and returned; any transport
		/// error gives null and a dialog.
		/// </summary>
		private OAuthResultNewToken RequestToken(string username, string password)
		{
			Exception _exception = null;

			string requestTokenUrl = request_url + url_token;
			string requestTokenParams = client_id_param + "&client_secret=" + client_secret +
						"&username=" + HttpUtility.UrlEncode(username) +
						"&password=" + HttpUtility.UrlEncode(password) + "&scope=" + scope +
						"&grant_type=password";
			// customHeader still carries any earlier Authorization entry when this is sent.
			string result = Utils.GenerateHttpWebRequestResponse(requestTokenUrl, requestTokenParams, "POST", null,
				ApiVersion, customHeader, ref _exception, UseIPv4Only);

			if (!string.IsNullOrEmpty(result))
			{
				try
				{
					tokenResult = Utils.FromJson<OAuthResultNewToken>(result);
				}
				catch
				{
					tokenResult = null;
				}
			}

			if (_exception != null)
			{
				tokenResult = null;
				Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting auth token.",
					Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

				if (_parent != null && _parent.Host != null)
				{
					_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting auth token.", _exception.Message, null));
				}
			}
			return tokenResult;
		}

		/// <summary>
		/// Builds the browser authorize URL for the code flow; only the redirect URL is encoded,
		/// and the scope keeps its plus signs.
		/// </summary>
		internal string RequestCode2()
        {
            return string.Format("{0}{1}?response_type=code&{2}&scope={3}&redirect_uri={4}",
                request_url , url_authorize , client_id_param, scope, HttpUtility.UrlEncode(redirect_url));
        }

		private string lastRequestToken2SResult = "";
		internal string LastRequestToken2Result
		{
			get { return lastRequestToken2SResult; }
		}

		/// <summary>
		/// Trades an authorization code for a token. A direct failure is retried once through the
		/// service API proxy. The new token is then checked against the channel it opens, and the
		/// method returns true only when that channel is accepted and saved. Rejection text is kept
		/// in LastRequestToken2Result.
		/// </summary>
		internal bool RequestToken2(string code)
        {
			lastRequestToken2SResult = "";
			bool retVal = false;

			Exception _exception = null;
			string result = Utils.GenerateHttpWebRequestResponse(request_url + url_token,
				   string.Format("{0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri={3}",
						client_id_param, client_secret, code, HttpUtility.UrlEncode(redirect_url)),
				"POST", null, ApiVersion, customHeader, ref _exception, UseIPv4Only);

			// The fallback packs the same request (Accept header, custom headers and form fields)
			// into a JSON object for the proxy.
			if (_exception != null)
			{
				var dict = new Dictionary<string, string>();
				dict.Add("Accept", ApiVersion);
				foreach (string key in customHeader.Keys)
				{
					dict.Add(key, customHeader[key]);
				}
				string requestObject = OAuthBase.CreateJSONServiceAPIProxyParams(string.Format("{0}{1}", request_url, url_token),
					dict,
					"POST",
					Utils.ToDictionary(string.Format("{0}&grant_type=authorization_code&code={1}&redirect_uri={2}",
						client_id_param, code, redirect_url), '&', '='));
				string serviceUri = OAuthBase.GenerateServiceAPIUri("twitch", requestObject);

				WebHeaderCollection responseHeaders = null;
				WebResponse response = null;
				_exception = null;
				// The proxy call goes out with its own JSON content type and without the API
				// headers.
				result = Utils.GenerateHttpWebRequestResponse(serviceUri, requestObject, "POST", null, "application/json",
					null, null, ref responseHeaders, ref response, ref _exception, false);

				if (_exception != null)
				{
					Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting auth token.",
						Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

					if (_parent != null && _parent.Host != null)
					{
						_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting auth token.", _exception.Message, null));
					}
				}
            }

            if (!string.IsNullOrEmpty(result))
			{
				try
				{
					tokenResult = Utils.FromJson<OAuthResultNewToken>(result);
				}
				catch
				{
					tokenResult = null;
				}
			}

			if (tokenResult != null)
			{
				// The token and its Authorization header are applied before the channel request
				// below, which needs them.
				_isAuthorized = !string.IsNullOrEmpty(token = tokenResult.access_token);
				if (_isAuthorized)
				{
					OAuthTwitchChannel channelResult = null;

					string strChan = null;
					if (customHeader.ContainsKey("Authorization")) customHeader["Authorization"] = "OAuth " + token;
					else customHeader.Add("Authorization", "OAuth " + token);
					strChan = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
						url_channel), "", "GET", null,
					ApiVersion, customHeader, ref _exception, UseIPv4Only);
					try
					{
						channelResult = string.IsNullOrEmpty(result) ? null : Utils.FromJson<OAuthTwitchChannel>(strChan);
					}
					catch
					{
						channelResult = null;
					}


					if (channelResult != null)
					{
						// With no required user, any channel name is accepted.
						if (!string.IsNullOrEmpty(channelResult.name) &&
							(string.IsNullOrEmpty(authTokenRequiredUsername) || authTokenRequiredUsername.Equals(channelResult.name, StringComparison.InvariantCultureIgnoreCase)))
						{
							// The setters clear authorization, so the flags and credentials are
							// restored after them, then saved.
							Username = channelResult.name;
							Password = "";
							_isAuthorized = true;
							authedUsername = Username;
							authedPassword = "";
							SaveToken();
							// Clears the cached channel so the first GetChannel after sign-in
							// reads the stream key.
							this.channelResult = null;
							retVal = true;
						}
						else
						{
							// A token for the wrong channel is discarded from memory.
							_isAuthorized = false;
							token = null;
							tokenResult = null;
						}
					}
					if (!_isAuthorized)
					{
						if (_exception != null)
						{
							tokenResult = null;
							Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting channel.",
								Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

							if (_parent != null && _parent.Host != null)
							{
								_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting channel.", _exception.Message, null));
							}
						}
						else
						{
							try
							{
								var error = Utils.FromJson<OAuthTwitchError>(strChan);
								if (error != null)
								{
									// The API's own message is kept for the caller to show.
									lastRequestToken2SResult = error.message;
									_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1} | status:{2}", error.error, error.message, error.status));
								}
							}
							catch
							{
							}
						}
					}
				}
				else
				{
					// Token response without an access token: its error message is kept instead.
					try
					{
						var error = Utils.FromJson<OAuthTwitchError>(result);
						if (error != null)
						{
							lastRequestToken2SResult = error.message;
							_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1} | status:{2}", error.error, error.message, error.status));
						}
					}
					catch
					{
					}
				}
			}
			// The field is cleared on every path.
			channelResult = null;
			return retVal;
        }

        /// <summary>
        /// Validates the current header's token by reading the API root. It is valid only when the
        /// server says so, the user name matches exactly (skipped for an empty username) and every
        /// scope in scope is granted; for example, a token missing "chat_login" fails.
        /// </summary>
        private bool CheckIfTokenValid(string username)
		{
			Exception _exception = null;
			string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}", request_url), "", "GET", null,
				ApiVersion, customHeader, ref _exception, UseIPv4Only);

			OAuthTokenResult authtoken = null;

			if (!string.IsNullOrEmpty(result))
			{
				try
				{
					authtoken = Utils.FromJson<OAuthTokenResult>(result);
				}
				catch
				{
				}
			}

			if (_exception != null)
			{
				Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure validating auth token.",
					Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

				if (_parent != null && _parent.Host != null)
				{
					_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure validating auth token.", _exception.Message, null));
				}
			}

			var myScopes = scope.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
			return authtoken != null && authtoken.token != null && authtoken.token.valid &&
				(string.IsNullOrEmpty(username) || authtoken.token.user_name == username) &&
                (authtoken.token.authorization != null && authtoken.token.authorization.scopes != null) &&
					Array.TrueForAll(myScopes, item => { return authtoken.token.authorization.scopes.Contains(item); });
		}

		/// <summary>
		/// Returns the cached list unless a refresh is requested or the cache is empty. Parse
		/// failures are logged and keep the previous list; transport failures show a dialog.
		/// </summary>
		internal List<OAuthTwitchIngest> GetIngests(bool getFromServer, bool prune)
        {
            if (getFromServer || ingests == null || ingests.Count == 0)
            {
                Exception _exception = null;
                string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
                    url_ingest), "", "GET", null,
                    ApiVersion, customHeader, ref _exception, UseIPv4Only);

                if (!string.IsNullOrEmpty(result))
				{
					try
					{
						var ingestResult = Utils.FromJson<OAuthResultIngest>(result);
						ingests = ingestResult.ingests;
						// Pruning edits the fetched list in place, so the cache stays pruned until
						// the next fetch.
						if (prune)
							PruneIngestList(ingests);
					}
					catch (Exception _xcpt)
					{
                        Utils.LogException(_xcpt, "Error in getting ingest list");
					}
                }

                if (_exception != null)
                {
                    tokenResult = null;
                    Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting ingest servers.",
                        Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

                    if (_parent != null && _parent.Host != null)
                    {
                        _parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting ingest servers.", _exception.Message, null));
                    }
                }
            }
            return ingests;
        }

		/// <summary>
		/// Keeps servers near the user, based on country data stored in AppDomain data; without
		/// that data the list is left alone. The list is replaced only when something matched:
		/// country servers first, and continent servers added when there are fewer than
		/// MinIngestNumberTwitch.
		/// </summary>
		private void PruneIngestList(List<OAuthTwitchIngest> list)
		{
			List<OAuthTwitchIngest> sameCountryiList = new List<OAuthTwitchIngest>();
			List<OAuthTwitchIngest> sameContinentiList = new List<OAuthTwitchIngest>();

			var countryData = AppDomain.CurrentDomain.GetData("UserCountryData") as CountryData;
			if (countryData == null)
				return;
			string countryCode = countryData.countryCode ?? "";
            string continentCode = countryData.continentCode ?? "";
            string countryName = countryData.countryName ?? "";

			// Country and continent names are taken from the server's name; each server counts in
			// at most one group, country first.
			foreach (var server in list)
			{
                // Country match: the name ends with the code or name, or starts with the name, and
                // does not start with "us". An empty code matches every name, because EndsWith("")
                // is true.
                if ((server.name.EndsWith(countryCode, StringComparison.InvariantCultureIgnoreCase) ||
                   server.name.EndsWith(countryName, StringComparison.InvariantCultureIgnoreCase) ||
                   server.name.StartsWith(countryName, StringComparison.InvariantCultureIgnoreCase)) &&
                       !server.name.StartsWith("us", StringComparison.InvariantCultureIgnoreCase))
				{
					sameCountryiList.Add(server);
				}
				else if (server.name.StartsWith("asia", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("as", StringComparison.InvariantCultureIgnoreCase))
				{
					sameContinentiList.Add(server);
				}
				else if (server.name.StartsWith("us", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("na", StringComparison.InvariantCultureIgnoreCase))
				{
					sameContinentiList.Add(server);
				}
				else if (server.name.StartsWith("south america", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("sa", StringComparison.InvariantCultureIgnoreCase))
				{
					sameContinentiList.Add(server);
				}
				else if (server.name.StartsWith(continentCode, StringComparison.InvariantCultureIgnoreCase))
				{
					sameContinentiList.Add(server);
				}
			}
			// For example, 2 country and 4 continent matches with a minimum of 5 give 6 servers; 5
			// country matches drop the continent list; no country matches leave only the continent
			// list.
			if (sameCountryiList.Count > 0 || sameContinentiList.Count > 0)
			{
				list.Clear();
				list.AddRange(sameCountryiList);
				if (list.Count < MinIngestNumberTwitch)
					list.AddRange(sameContinentiList);
			}
		}

		private static int? minIngestNumberTwitch = null;
		/// <summary>
		/// Minimum pruned list size: read once from config, default 5.
		/// </summary>
		internal static int MinIngestNumberTwitch
		{
			get
			{
				if (minIngestNumberTwitch == null)
					minIngestNumberTwitch = StaticClass.CheckConfig("MININGESTNUMBERTWITCH", "miningestnumbertwitch", 5);
				return minIngestNumberTwitch.Value;
			}
		}

        /// <summary>
        /// The last token response, or an error response whose message and status
        /// GetChannel(username, password) reports; transport failures clear it.
        /// </summary>
        internal OAuthResultNewToken tokenResult;
        /// <summary>
        /// Shared cache for both GetChannel overloads; GetToken and RequestToken2 clear it.
        /// </summary>
        private OAuthTwitchChannel channelResult;
        private OAuthTwitchUser userInfo;
		
		/// <summary>
		/// Returns 0 when the stream is offline or the lookup fails.
		/// </summary>
		internal int GetViewerCount()
        {
            int count = 0;

            OAuthResultStream streamResult = GetStream();
            if (streamResult != null && streamResult.stream != null)
                count = streamResult.stream.viewers;

            return count;
        }

        /// <summary>
        /// Reads the live stream for the saved channel id (newer API) or the username. With neither
        /// stored, it returns null without a request; transport errors are only logged.
        /// </summary>
        private OAuthResultStream GetStream()
        {
            OAuthResultStream streamResult = null;

			string uname = IsApiV5OrLater ? _parent.GetProfileData<string>(ProfileId, "authchannelid") : username;
            if (!string.IsNullOrEmpty(uname))
            {
                Exception _exception = null;
                string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
                    string.Format(url_stream, HttpUtility.UrlEncode(uname))), "", "GET", null,
                    ApiVersion, customHeader, ref _exception, UseIPv4Only);
                Utils.WriteToDebugView(string.Format("Twitch GetStream result: {0}", result));

                if (_exception != null)
                {
                    tokenResult = null;
                    if (_parent != null && _parent.Host != null)
                    {
                        _parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting stream object.", _exception.Message, null));
                    }
                }
                if (!string.IsNullOrEmpty(result))
                {
                    try
                    {
                        streamResult = Utils.FromJson<OAuthResultStream>(result);
                    }
                    catch (Exception exception)
                    {
                        Utils.ShowException(exception, string.Format("{0}{1}{2}", "Failure deserializing stream result.", Environment.NewLine, exception.Message), "An error is preventing you from starting ad break.", null);
                    }
                }
            }
            return streamResult;
        }

        /// <summary>
        /// Runs an ad break with no status sink to report to.
        /// </summary>
        public override bool ShowAds(Channel channel, ushort length)
        {
            return ShowAds(channel, length, null);
        }

		/// <summary>
		/// Runs an ad break, checked in this order: licence, sign-in, channel id or name, live
		/// stream, partner flag. Each failure returns false and writes a reason to the monitor's
		/// "PropAdsStatus" property when a StreamMonitor was given.
		/// </summary>
		public override bool ShowAds(Channel channel, ushort length, IStreamStat streamStat)
        {
			// Any other IStreamStat type gives no status updates.
			var twchStat = streamStat as StreamMonitor;
			if (_parent != null && _parent.Host != null && !_parent.Host.HasLicense())
			{
                Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "not a licensed user"));
                if (twchStat != null)
					twchStat.SetProperty("PropAdsStatus", "Ad failed: not a licensed user");
				return false;
			}
			else if (DoAuthenticatedRequest(Username, Password))
            {
                string uname = IsApiV5OrLater ? _parent.GetProfileData<string>(ProfileId, "authchannelid") : username;
                if (!string.IsNullOrEmpty(uname))
                {
                    OAuthResultStream streamResult = GetStream();
                    if( streamResult == null || streamResult.stream == null)
                    {
                        if (twchStat != null)
                            twchStat.SetProperty("PropAdsStatus", "Ad failed: stream is not yet live");
                        return false;
                    }
                    // A live stream whose channel is not a partner cannot run ads.
                    if( !streamResult.stream.channel.partner)
                    {
                        Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "not a partner"));
                        if (twchStat != null)
							twchStat.SetProperty("PropAdsStatus", "Ad failed: not a partner");
						return false;
                    }
                    Exception _exception = null;
                    // Lengths below 30 send an empty body; otherwise "length=<n>" is sent.
                    string result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url,
                        string.Format(url_channel_commercial, HttpUtility.UrlEncode(uname))), length < 30 ? "" : "length=" + length, "POST", null,
                        ApiVersion, customHeader, ref _exception, UseIPv4Only);
                    Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", result));

                    OAuthTwitchError error = null;
                    if (_exception != null)
                    {
                        tokenResult = null;
                        try
                        {
                            error = Utils.FromJson<OAuthTwitchError>(result);
                        }
                        catch (Exception exception)
                        {
                            Utils.ShowException(exception, string.Format("{0}{1}{2}", "Failure deserializing error result.", Environment.NewLine, exception.Message), "An error is preventing you from starting ad break.", null);
                            return false;
                        }

                        // A 400 with a message is reported in the status, without a dialog.
                        if (error != null && error.status == "400" && !string.IsNullOrEmpty(error.message))
                        {
                            if (twchStat != null)
                                twchStat.SetProperty("PropAdsStatus", "Ad failed: " + error.message);
                            return false;
                        }
                        Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure triggering ad.",
                            Environment.NewLine, _exception.Message), "An error is preventing you from starting ad break.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

                        if (_parent != null && _parent.Host != null)
                        {
                            _parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure triggering ad.", _exception.Message, null));
                        }
                    }
                    // An empty reply counts as success.
                    if (string.IsNullOrEmpty(result))
                        return true;

                    if (IsApiV5OrLater)
                    {
                        OAuthTwitchAd ad = null;
                        try
                        {
                            ad = Utils.FromJson<OAuthTwitchAd>(result);
                        }
                        catch (Exception exception)
                        {
                            Utils.ShowException(exception, string.Format("{0}{1}{2}", "Failure deserializing ad result.", Environment.NewLine, exception.Message), "An error is preventing you from starting ad break.", null);
                        }

                        // Under the newer API, a reply with a positive ad length is success, and
                        // its message becomes the status.
                        if (ad != null && ad.Length > 0)
                        {
                            if (twchStat != null)
                                twchStat.SetProperty("PropAdsStatus", ad.Message);
                            return true;
                        }
                    }
                    // Any other reply returns false; the status is updated only when an error with
                    // a message was parsed.
                    if (twchStat != null)
                    {
                        if (error != null && !string.IsNullOrEmpty(error.message))
                        {
                            _parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1} | status:{2}", error.error, error.message, error.status));
                            twchStat.SetProperty("PropAdsStatus", "Ad failed: " + error.message);
                        }
                    }
                }
                return false;
            }
            else
            {
                Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "failed to authenticate"));
                if (twchStat != null)
					twchStat.SetProperty("PropAdsStatus", "Ad failed: failed to authenticate");
				return false;
            }
        }

        /// <summary>
        /// The trigger always asks for, and reports, a length of 30 through the two-argument
        /// overload.
        /// </summary>
        public override bool ShowAds(Channel channel, string triggerName, out ushort length)
        {
            length = 30;
            return ShowAds(channel, length);
        }

		/// <summary>
		/// The username only has to be non-empty; the request returns the user the token belongs
		/// to. A parsed result is also kept in userInfo.
		/// </summary>
		internal OAuthTwitchUser GetUser(string username)
		{
			if (string.IsNullOrEmpty(username))
				return null;
			else
			{
				Exception _exception = null;
				string result = Utils.GenerateHttpWebRequestResponse(string.Concat(request_url , url_user), "", "GET", null,
					ApiVersion, customHeader, ref _exception, UseIPv4Only);
				Utils.WriteToDebugView(string.Format("GetUser result: {0}", result));

				if (_exception != null)
				{
					tokenResult = null;
					Utils.ShowException(_exception, string.Format("{0}{1}{2}", "Failure getting user info.",
						Environment.NewLine, _exception.Message), "An error is preventing you from authenticating.", 
						string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(_exception)));

					if (_parent != null && _parent.Host != null)
					{
						_parent.Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting user info.", _exception.Message, null));
					}
				}

				if (string.IsNullOrEmpty(result))
					return null;
				try
				{
					userInfo = Utils.FromJson<OAuthTwitchUser>(result);
					return userInfo;
				}
				catch
				{
					return null;
				}
			}
       }

        private static bool? useIPv4Only = null;
        /// <summary>
        /// Read once from config, default false, and passed to every request.
        /// </summary>
        internal static bool UseIPv4Only
        {
            get
            {
                if(useIPv4Only == null)
                    useIPv4Only = StaticClass.CheckConfig<bool>("TWUSEIPV4ONLY", "twuseipv4only", false);
                return useIPv4Only.Value;
            }
        }
    }
}
