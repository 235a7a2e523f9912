/*
 * Handles sign-in, token storage, ingest listing and stream-start checks for the streaming
 * service, as a StreamAuth subclass whose overrides the host calls. OAuth tokens come from a
 * sign-in dialog and are stored per profile under a key built from the parent's service id and the
 * user name. When an API call reports an expired token, the token is refreshed and the call is
 * retried. Ingest servers are fetched over HTTP and, before location selection, narrowed by the
 * user's country and continent. For FTL channels, stream start runs a host bandwidth test against
 * the chosen ingest, then either stores a peak bitrate or asks the user what to do, and a volatile
 * stop flag ends that test early.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using System.Diagnostics;
using System.Web;
using System.Web.Script.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using Beam.ApiBase;
using System.Linq;

namespace Beam
{
    class BeamAuth : BriviRa.StreamingSdk.StreamAuth
    {
        /// <summary>
        /// Parses the service's base address only on the first read and caches just its host name
        /// in _apiDomain; later reads return the cached value.
        /// </summary>
        public override string ApiDomain
        {
            get
            {
                if (string.IsNullOrEmpty(_apiDomain))
                {
                    Uri uri = new Uri(Api.BaseUrl);
                    _apiDomain = uri.Host;
                }

                return _apiDomain;
            }
        }

        // pattern-matching.. 
        private const string BroadcastConnectFailedPattern = "NetConnection.Connect.(Rejected|Failed)";
        /// <summary>
        /// These patterns are matched case-insensitively with Regex.IsMatch against each status
        /// string the bandwidth test reports in SetPeakBitrate; a match anywhere in the string
        /// counts.
        /// </summary>
        private const string NetConnectionConnectSuccess = "NetConnection.Connect.Success";
        private const string NetStreamPublishStart = "NetStream.Publish.Start";
        private const string NetStreamPublishRejected = "NetStream.Publish.(Rejected|Denied|BadName)";
        private string _apiDomain;

        /// <summary>
        /// Service name passed to OAuthBase when GenerateServiceAPIHash hashes API JSON.
        /// </summary>
        internal const string service = "Beam";

        /// <summary>
        /// Owning properties window that supplies localized text, dialogs, logging, profile storage
        /// and the host; Dispose and the finalizer set it to null, after which members that use it
        /// cannot run.
        /// </summary>
        BeamProps Parent;

        /// <summary>
        /// Storage key for tokens: the parent's ServiceId text followed by the user name, e.g.
        /// ServiceId 7 and user "ann" give "7ann"; a missing parent or user name contributes an
        /// empty string.
        /// </summary>
        string ProfileId => (Parent == null ? "" : Parent.ServiceId.ToString()) + (Username ?? "");

        public IDictionary<string , BeamIngest> Ingests = new Dictionary<string , BeamIngest>();

        /// <summary>
        /// Starts with an empty AuthToken so LoadTokenCredentials can fill its fields, and
        /// subscribes this instance's handlers to OAuthBase's static certificate-error events.
        /// </summary>
        public BeamAuth(BeamProps parent)
        {
            Parent = parent;
            AccessTokenJson = new AuthToken();
            OAuthBase.VerifyCertErrorHandler2 += VerifyCertError;
            OAuthBase.ShowCertErrorHandler2 += ShowCertError;
        }

        /// <summary>
        /// The finalizer and Dispose both drop the reference to Parent; Dispose also unsubscribes
        /// the certificate-error handlers.
        /// </summary>
        ~BeamAuth()
        {
            Parent = null;
        }

        public void Dispose()
        {
            OAuthBase.VerifyCertErrorHandler2 -= VerifyCertError;
            OAuthBase.ShowCertErrorHandler2 -= ShowCertError;
            Parent = null;
        }

        private void ShowCertError(string message, string title, string icon)
        {
        }

        /// <summary>
        /// For the OAuth token endpoint (prefix compared case-insensitively), sets usesFailoverAuth
        /// and returns false; for any other URL, returns true with failover off.
        /// </summary>
        private bool VerifyCertError(string url, System.Net.HttpWebRequest request, out bool usesFailoverAuth)
        {
            bool retry = url.StartsWith(Api.BaseUrl + "/oauth/token", StringComparison.InvariantCultureIgnoreCase);
            usesFailoverAuth = retry;
            return !retry;
        }

        #region Auth

        /// <summary>
        /// Current tokens: empty after Deauthorize, replaced as a whole by refresh or sign-in, and
        /// filled field by field by LoadTokenCredentials.
        /// </summary>
        public AuthToken AccessTokenJson { get; private set; }

        /// <summary>
        /// Service user id, taken from sign-in or from the stored "uid" value; GetChannels looks
        /// the user up with it.
        /// </summary>
        public string UserId { get; private set; }

        /// <summary>
        /// Reports readiness only from whether an access token is held; no network call is made.
        /// </summary>
        public override bool CheckRtmp()
        {
            // A form the host did not load has not restored the stored tokens yet.
            if (!HasSavedAuthorization && !string.IsNullOrEmpty(Username)) LoadTokenCredentials();
            return HasSavedAuthorization;
        }

        /// <summary>
        /// True only when a token object exists and its access token is non-empty; expiry is not
        /// checked here.
        /// </summary>
        internal bool HasSavedAuthorization => AccessTokenJson != null && !String.IsNullOrEmpty(AccessTokenJson.access_token);

        internal bool CheckAuthorizationState()
        {
            // Uses the parent form both as the dialog owner and as the source of the caption.
            return CheckAuthorizationState(Parent, Parent.Text);
        }

        /// <summary>
        /// When no token is held, shows a localized authorize-required error owned by the given
        /// window and returns false.
        /// </summary>
        internal bool CheckAuthorizationState(IWin32Window owner, string text)
        {
            if (!HasSavedAuthorization)
            {
                Parent.ShowError(owner, Parent.GetLocalizedText("msgAuthorizeRequired"), text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps Api.CallAuthorizedMethod with the current access token and adds recovery: security
        /// failures clear the stored sign-in, and expired tokens are refreshed and the call is
        /// retried.
        /// </summary>
        public T CallAuthorizedMethodWithRefresh<T>(string resourceUri, object arguments, string method)
        {
            // The loop repeats only through the continue below; every other path returns or
            // throws.
            while (true)
            {
                try
                {
                    return Api.CallAuthorizedMethod<T>(resourceUri, arguments, method, AccessTokenJson.access_token);
                }
                catch (Beam.ApiBase.ApiException e)
                {
                    // TLS trust, secure-channel or proxy failures clear and persist the sign-in
                    // before the exception is rethrown, so the user has to authorize again.
                    if (IsSecurityError(e))
                    {
                        DeauthorizeAndSave();
                    }
                    else if (IsTokenExpiredError(e) && TryRefreshAccessToken())
                    {
                        // Retries with the new token; only an expired-token error followed by a
                        // successful refresh reaches this line.
                        continue;
                    }
                    // Any other failure, or a refresh that fails, reaches the caller as the
                    // original exception.
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks only at the status of an inner WebException; a null exception, or one without a
        /// WebException inside, is not a security error.
        /// </summary>
        private static bool IsSecurityError(ApiException e)
        {
            if (e == null) return false;
            var ex = e.InnerException as System.Net.WebException;
            if (ex == null) return false;
            if (ex.Status == System.Net.WebExceptionStatus.TrustFailure || ex.Status == System.Net.WebExceptionStatus.SecureChannelFailure ||
               ex.Status == System.Net.WebExceptionStatus.RequestProhibitedByProxy) return true;
            return false;
        }

        /// <summary>
        /// Only a BeamApiException whose error response carries ErrorCode.AccessTokenExpired
        /// counts; other ApiException types return false.
        /// </summary>
        private static bool IsTokenExpiredError(ApiException e)
        {
            if (e == null) return false;
            BeamApiException ex = e as BeamApiException;
            if (ex == null) return false;
            ErrorCode? code = ex.ErrorResponse.error.code;
            if (code == ErrorCode.AccessTokenExpired && code != null) return true;
            return false;
        }

        /// <summary>
        /// Exchanges the refresh token for a new token set, stores it at once so the profile stays
        /// current, and reports success; it never throws.
        /// </summary>
        private bool TryRefreshAccessToken()
        {
            try
            {
                AccessTokenJson = Api.GetAccessTokenFromRefreshToken(AccessTokenJson.refresh_token);
                SaveUserData();
                return true;
            }
            catch (Exception e)
            {
                // A refresh rejected as expired means the refresh token is no longer usable
                // either, so the stored sign-in is cleared; other failures leave the tokens as
                // they were.
                if (IsTokenExpiredError(e as Beam.ApiBase.ApiException))
                {
                    DeauthorizeAndSave();
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the signed-in user's single channel as channel name to channel id text, or null
        /// when there is no sign-in or no user was found.
        /// </summary>
        public override Dictionary<string , string> GetChannels()
        {
            Dictionary<string , string> res = null;
            if (HasSavedAuthorization)
            {
                res = new Dictionary<string , string>();
                BeamUser user = null;
                try
                {
                    user = Api.GetUserById(UserId);
                }
                catch (Beam.ApiBase.ApiException)
                {
                    // On failure, the token is refreshed and the current-user endpoint is used
                    // instead of the by-id lookup; an exception from that second call propagates.
                    if (TryRefreshAccessToken())
                    {
                        user = Api.GetCurrentUser();
                    }
                }

                if (user != null)
                {
                    res.Add(user.channel.name, user.channel.id.ToString());
                }
            }

            // Callers get null rather than an empty dictionary.
            return (res?.Count ?? 0) == 0 ? null : res;
        }

        /// <summary>
        /// Default paging: no page cap and 100 items per page.
        /// </summary>
        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string , object> arguments, string method)
        {
            return CallListMethod<T>(resourceUri, arguments, method, 0, 100);
        }

        /// <summary>
        /// Fetches pages until the service reports no more items or maxPages is reached, where
        /// maxPages of zero or less means no cap, and returns all items flattened in page order.
        /// </summary>
        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string , object> arguments, string method, int maxPages, int maxResponsesPerPage)
        {
            // Copies the caller's arguments so the limit and page keys added here leave the
            // caller's dictionary unchanged.
            var args = new Dictionary<string, object>(arguments);
            args["limit"] = maxResponsesPerPage;

            var list = new List<IList<T>>();
            var limitPages = maxPages > 0;
            args["page"] = 1;
            // For example, if pages 1 and 2 report has_more and page 3 does not, three lists are
            // collected; the next page number comes from the page the service reports, plus one.
            while (!limitPages || (int)args["page"] <= maxPages)
            {
                ListObject<T> holder = CallAuthorizedMethodWithRefresh<ListObject<T>>(resourceUri, args, method);
                list.Add(holder.list);
                if (!holder.has_more)
                    break;
                args["page"] = holder.page + 1;
            }
            return list.SelectMany(l => l);
        }
        #endregion

        public override Dictionary<string , string> GetRtmpTargets()
        {
            // The auto-select label maps to itself, so automatic choice is offered even if the
            // ingest fetch fails.
            Dictionary<string , string> targets = new Dictionary<string , string>
            {
                { Parent.AutoIngestLabel, Parent.AutoIngestLabel }
            };
            #region new ingest method
            string response = null;
            try
            {
                // Unauthenticated GET of the public ingest list; the JSON is parsed into
                // BeamIngest items below.
                response = Utils.GenerateHttpWebRequestResponse(Api.BaseUrl + "/api/v1/ingests", null, "GET");
                if (!string.IsNullOrEmpty(response))
                {
                    var ingests = Utils.FromJson<List<BeamIngest>>(response);
                    if (ingests.Count > 0)
                    {
                        foreach (var ingest in ingests)
                        {
                            // Each ingest name maps to an RTMP URL on port 1935 of its host; a
                            // duplicate ingest name makes Add throw, and the catch keeps the
                            // entries added so far.
                            targets.Add(ingest.name, string.Format("rtmp://{0}:1935/beam", ingest.host));
                        }
                    }
                }

            }
            catch
            {
                // Any failure (request, parse or duplicate key) logs the raw response, which is
                // null if the request itself threw, and the partial target list is still returned.
                Utility.WriteToDebugView(response, "devdebug");
            }
            #endregion
            return targets;
        }

        public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
        {
            return IsAutoSelectLocation(streamArgs.Channel);
        }

        private static bool IsAutoSelectLocation(Channel channel)
        {
            bool autosel = IsAutoSelectLocationRaw(channel);
            bool ftl = channel.GetRtmpConfig("useFtl") == "1";

            if (autosel && ftl)
            {
                channel.PreferredRtmpUrl = "ftl://auto";
            }

            return autosel && !ftl;
        }

        private static bool IsAutoSelectLocationRaw(Channel channel)
        {
            return string.IsNullOrEmpty(channel.PreferredRtmpUrl) || channel.PreferredRtmpUrl == "dummy" || channel.PreferredRtmpUrl == "ftl://auto" ||
                   channel.RtmpUrl == "dummy";
        }

        /// <summary>
        /// Real destination acquisition happens here - we can do something domain specific here.. 
        /// </summary>
        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
        {
            base.OnBeforeGetBestLocationAsync(streamArgs);
            // Reads the configuration of the base class's Channel property, not of
            // streamArgs.Channel.
            if (Channel.GetRtmpConfig("useFtl") == "1")
            {
                // we have one ingest only for FTL
                streamArgs.Ingests = new Dictionary<string , string> { { Parent.AutoIngestLabel, "ftl://auto" } };
            }
            else
            {
                // The fetched auto entry is replaced by the resolved RtmpUrl when there is one, so
                // the auto label points at a concrete address during the ingest test.
                streamArgs.IngestsRemove(Parent.AutoIngestLabel);
                if (!string.IsNullOrEmpty(streamArgs.RtmpUrl))
                {
                    streamArgs.Ingests[Parent.AutoIngestLabel] = streamArgs.RtmpUrl;
                }
                else
                {
                    streamArgs.IngestsRemove(Parent.AutoIngestLabel);
                }
                // Narrows the remaining candidates to the user's region; PruneIngestList holds the
                // matching rules.
                streamArgs.Ingests = PruneIngestList(streamArgs.Ingests);
            }
            Parent.WriteLogLine(null);
            Parent.WriteLogLine(string.Format("Ingest Test - {0}", BeamProps.MenuName));
            Parent.WriteLogLine(Parent.GetLocalizedText("BwTester_Autosel"));
        }
        /// <summary>
        /// Set only for the duration of GetRtmp(StartStreamArgs), so the out-parameter GetRtmp can
        /// tell a start-stream bandwidth test from a normal start.
        /// </summary>
        private bool _BwTestFromStartStream = false;
        /// <summary>
        /// After location selection, runs the FTL peak-bitrate test on the chosen ingest unless
        /// this run is itself a bandwidth test; SetPeakBitrate returns at once for non-FTL
        /// channels, and its result is ignored here.
        /// </summary>
        public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
        {
            base.OnAfterGetBestLocationAsync(ref streamArgs);

            if (streamArgs.xsplitbwtest)
                return;
            
            SetPeakBitrate(streamArgs);
        }

        /// <summary>
        /// Clears the sign-in, then writes null for all four stored values under the user's
        /// profile key.
        /// </summary>
        internal void DeauthorizeAndSave()
        {
            var u = Username;
            Deauthorize();
            Username = u;
            SaveUserData();
            Username = null;
        }

        /// <summary>
        /// Clears in-memory state only; nothing is persisted until SaveUserData runs.
        /// </summary>
        internal void Deauthorize()
        {
            AccessTokenJson = new AuthToken();
            Username = null;
            UserId = null;
        }
        /// <summary>
        /// Signs out when a token is held, otherwise opens the sign-in dialog.
        /// </summary>
        internal void ToggleAuthorization(IWin32Window caller)
        {
            if (HasSavedAuthorization)
            {
                DeauthorizeAndSave();
            }
            else
            {
                AuthorizeAndSave(caller);
            }
        }

        /// <summary>
        /// Shows the OAuth dialog modally over the caller. On OK it copies the tokens and identity
        /// and persists them; on any other result it clears and persists an empty sign-in.
        /// </summary>
        private void AuthorizeAndSave(IWin32Window caller)
        {
            // Message callback for the dialog: BeginInvoke posts the message onto the
            // parent's UI thread, and the message is shown only when CheckPort443Int(true) returns
            // true.
            Action<Form , string> showParentMsgBox = (Form parent , string message) => {
                /* BeginInvoke() used to make show nice with status window nicely only.. nicer that way. */
                Parent.BeginInvoke(new Action(() => {
                    if (Parent.CheckPort443Int(true))
                    {
                        XSplit.ControlLibrary.frmMessageBox.Show(parent, message, parent.Text);
                    }
                }));
            };
            using (oAuth2 oauth = new oAuth2(Api.BaseUrl + "/oauth/authorize?scope=user:details:self channel:details:self channel:streamKey:self&response_type=code&client_id=" + Api.ClientId + "&redirect_uri=https://oauth-redirect.example", showParentMsgBox, Parent.GetLocalizedText("msgAPIError")))
            {
                // Makes the sign-in dialog topmost when the parent window is topmost, so the
                // dialog is not hidden behind it.
                if (XSplit.ControlLibrary.Win32.IsWindowTopMost(Parent.Handle))
                    oauth.TopMost = true;
                DialogResult dr = oauth.ShowDialog(caller);
                if (dr == DialogResult.OK)
                {
                    AccessTokenJson = oauth.AccessTokenJson;
                    Username = oauth.Username;
                    UserId = oauth.UserId;
                    SaveUserData();
                }
                else
                {
                    DeauthorizeAndSave();
                }
            }
        }

        
        /// <summary>
        /// Chooses the ingest URL and builds the stream name from the channel id and stream key,
        /// refreshing the sign-in through GetChannelFromId when needed.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            streamName = "dummy";
            bool autosel = IsAutoSelectLocationRaw(Channel);
            bool ftl = Channel.GetRtmpConfig("useFtl") == "1";
            rtmpUrl = autosel ? (ftl ? "ftl://auto" : "dummy") : (String.IsNullOrEmpty(Channel.PreferredRtmpUrl) ? Channel.RtmpUrl : Channel.PreferredRtmpUrl);
            if (autosel && string.IsNullOrEmpty(rtmpUrl))
            {
                return false;
            }

            // A start-stream bandwidth test on the host's new tester skips the channel lookup for
            // non-FTL channels, leaving the stream name as "dummy".
            if (_BwTestFromStartStream && Parent.Host.UseNewBWTest() && !ftl)
            {
                return true;
            }

            // Looks the channel up with the user name as the id; GetChannelFromId may refresh
            // tokens or throw.
            var channel = GetChannelFromId(Username);
            if (channel != null)
            {
                // A channel without a stream key cannot publish, so false is returned before any
                // names are built.
                if (string.IsNullOrEmpty(channel.streamKey))
                    return false;
                streamName = string.Format("{0}-{1}", channel.id, channel.streamKey);
                ShareLink = Channel.Link = string.Format("{0}/{1}", Api.BaseUrl, channel.token);

            }

            // When the lookup returns null, the call still succeeds with stream name "dummy" as
            // long as a URL was chosen.
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            bool result = true;
            bool revokedAccessToken = false;
            // A stop of an earlier start must not end this start's speed test.
            streamStopSignaled = false;

            // Reloads tokens from the profile first, so base.GetRtmp and the checks below work
            // from the stored sign-in.
            LoadTokenCredentials();
            _BwTestFromStartStream = streamArgs.xsplitbwtest;
            try
            {
                    if (!base.GetRtmp(streamArgs)) result = false;
            }
            finally { _BwTestFromStartStream = false; }
            // A missing token after loading becomes a user-facing expired-or-invalid message, and
            // the channel password is cleared below.
            if (!HasSavedAuthorization)
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                result = false;
                revokedAccessToken = true;
            }
            Channel channel = streamArgs.Channel;
            if (!result)
            {
                if (revokedAccessToken)
                    streamArgs.Channel.Password = null;
                // A failing start always carries an exception; an empty HandledException is used
                // when nothing more specific was set.
                if (streamArgs.Exception == null)
                    streamArgs.Exception = new HandledException("");
                return false;
            }
            if (channel.GetRtmpConfig("useFtl") == "1")
            {
                // SetPeakBitrate acts only on channels whose RecordingFileType is "ftl", so this
                // has to be set before that call.
                channel.RecordingFileType = "ftl";

                if (!streamArgs.xsplitbwtest)
                {
                    bool UseAutoSel = IsAutoSelectLocationRaw(channel);
                    if (UseAutoSel)
                    {
                        channel.PreferredRtmpUrl = channel.RtmpUrl = "ftl://auto";
                        streamArgs.AutoIngestName = Parent.AutoIngestLabel;
                    }
                    result = SetPeakBitrate(streamArgs);
                }

                // drop_ms is written only when the bitrate check passed, using invariant
                // formatting.
                if (result)
                    channel.SetRtmpConfig("drop_ms", DropMsDefault.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            }

            return result;
        }


        /// <summary>
        /// Returns at once for non-FTL channels. Otherwise it points the channel at the ingest
        /// under test, starts the host bandwidth test with a higher target rate, and waits for send
        /// statistics. It then measures the average send rate and either stores it as the "bv" peak
        /// bitrate or warns that the configured video bitrate is too high. The channel's bitrate
        /// and URL fields are always restored afterwards.
        /// </summary>
        private bool SetPeakBitrate(StartStreamArgs streamArgs)
        {
            Channel channel = streamArgs.Channel;
            if (channel.RecordingFileType != "ftl")
                return true;

            bool peakBitrateSet = true;
            bool connRejected = false, connSuccess = false, pubStart = false, pubRejected = false;
            // Runs for each status string the host's bandwidth test reports and sets the flags the
            // wait loop checks; connSuccess and pubStart are recorded, but only the rejection
            // flags stop the loop.
            Action<string> handleFtlData = (string cmd) => {
                Utility.WriteToDebugView(cmd, "devdebug");
                if (Regex.IsMatch(cmd , BroadcastConnectFailedPattern , RegexOptions.IgnoreCase))
                {
                    connRejected = true;
                }
                if (Regex.IsMatch(cmd , NetConnectionConnectSuccess , RegexOptions.IgnoreCase)) connSuccess = true;
                if (Regex.IsMatch(cmd , NetStreamPublishStart , RegexOptions.IgnoreCase)) pubStart = true;
                if (Regex.IsMatch(cmd, NetStreamPublishRejected, RegexOptions.IgnoreCase))
                {
                    pubRejected = true;
                }
            };
            var host = Parent.Host;
            Stopwatch stopWatch = new Stopwatch();
            long avgSendBytesPerSec = 0;
            // These originals are put back in the finally block, whatever path the test takes.
            string originalMaxBitrate = channel.MaxBitrate;
            string originalAudioBitrate = channel.ABitRate;
            string originalPreferredRtmpUrl = channel.PreferredRtmpUrl;
            // The ingest under test is the auto-selected URL when one was chosen, otherwise the
            // preferred URL; its host is taken with new Uri below, so it has to be an absolute
            // URI.
            string ftlUrl = string.IsNullOrEmpty(streamArgs.AutoIngestUrl) ? channel.PreferredRtmpUrl : streamArgs.AutoIngestUrl;
            string ftlIngestName = string.IsNullOrEmpty(streamArgs.AutoIngestName) ? "" : $" \"{streamArgs.AutoIngestName}\"";

            StringBuilder ftlUrlBuilder = new StringBuilder();
            ftlUrlBuilder.AppendFormat("ftl://{0}", new Uri(ftlUrl).Host);
            ftlUrlBuilder.AppendFormat("|{0}", channel.StreamName);
            ftlUrlBuilder.AppendFormat("|XSplit Broadcaster|{0}", Utils.AssemblyFileVersion);
            channel.PreferredRtmpUrl = ftlUrlBuilder.ToString();

            int connectionPollMs = FtlConnectionPollMs;

            bool statsAvailable = false, testStarted = false;
            try
            {
                // the split.exe backend neither overrides nor enforces everything in the rtmp section.
                // part of it, the bandwidth test module, uses what's in channel.MaxBitrate.
                channel.ABitRate = "0";
                int kstart;
                // The "k" suffix is stripped before parsing, so "3000k" reads as 3000; text that
                // cannot be parsed leaves 0.
                int.TryParse(originalMaxBitrate.Replace("k", ""), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out kstart);
                int kaudio;
                int.TryParse(originalAudioBitrate.Replace("k", ""), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out kaudio);

                // The parsed audio value is handed to the parent's GetKbitAudio, and its result is
                // the audio kilobits used from here on.
                kaudio = Parent.GetKbitAudio(kaudio);

                float totalkbps = kstart + kaudio;

                // Required upload rate is (video + audio) times the peak factor, rounded up; e.g.
                // 3000 video and 160 audio with the default factor 1.2 give ceil(3792) = 3792.
                double ftlSpeedTestKbpsNeeded = Math.Ceiling(totalkbps * (float)FtlPeakBitrateFactor);
                // With ObeyFtlSpeedTestLimit (default true), the test always sends
                // FtlSpeedTestKilobits (default 10000); otherwise it sends at least the required
                // rate, e.g. max(10000, 3792) = 10000.
                channel.MaxBitrate = (ObeyFtlSpeedTestLimit ? FtlSpeedTestKilobits : Math.Max(FtlSpeedTestKilobits, ftlSpeedTestKbpsNeeded)).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                XSplit.ControlLibrary.Utils.WriteToDebugView($"Running speed test: sending {channel.MaxBitrate}");

                host.StartBWTest(streamArgs, handleFtlData);
                testStarted = true;
                stopWatch.Start();

                // Waits for statistics: with the defaults they are tried at 1000, 2000, 3000 ms
                // and so on, and the wait gives up at 5000 ms. A stop request or a rejection
                // status ends the wait early.
                while (!streamStopSignaled && !pubRejected && !connRejected)
                {
                    long now = stopWatch.ElapsedMilliseconds;
                    // A check runs only when the next poll time or the timeout is reached; between
                    // checks the loop just rereads the stopwatch.
                    if (now >= connectionPollMs || now >= FtlConnectionTimeoutMs)
                    {
                        if (GetBwStats(host, out avgSendBytesPerSec))
                        {
                            statsAvailable = true;
                            XSplit.ControlLibrary.Utils.WriteToDebugView("Connected");
                            break;
                        }
                        else
                        {
                            if (now >= FtlConnectionTimeoutMs)
                                break;
                            connectionPollMs += FtlConnectionPollMs;
                            XSplit.ControlLibrary.Utils.WriteToDebugView("Waiting for connection");
                        }
                    }
                }
                stopWatch.Stop();

                // A stop request ends the test without an error message.
                if (streamStopSignaled)
                    return false;

                // A rejection, or no statistics before the timeout, is reported to the user with
                // the ingest name inserted into the localized message.
                if (pubRejected || connRejected || !statsAvailable)
                {
                    XSplit.ControlLibrary.Utils.WriteToDebugView(pubRejected ? "Publish rejected" : connRejected ? "Connection rejected" : "Failed to get stats");

                    streamArgs.Exception = new ShowMessageException(string.Format(Parent.GetLocalizedText("msgPublishRejectedDeniedBadName"), ftlIngestName));
                    return false;
                }

                float kbpsMeasured = 0;
                stopWatch.Restart();
                long swElapsed = 0;
                int speedTestDurationMsMod = FtlSpeedTestDurationMs;
                XSplit.ControlLibrary.Utils.WriteToDebugView($"Running speed test for {speedTestDurationMsMod}ms");
                // With the defaults, the first reading is at 2000 ms; if it is below the required
                // rate, readings follow at 3000, 4000 ms and so on, and the loop ends once elapsed
                // time reaches 7000 ms.
                do
                {
                    if (streamStopSignaled)
                        break;
                    swElapsed = stopWatch.ElapsedMilliseconds;
                    if (swElapsed >= speedTestDurationMsMod)
                    {
                        if (GetBwStats(host, out avgSendBytesPerSec))
                        {
                            statsAvailable = true;

                            // Converts bytes per second to kilobits: 500000 B/s becomes 500000 /
                            // 1000 × 8 = 4000 kbps.
                            kbpsMeasured = avgSendBytesPerSec / (float)1000 * 8;
                        }
                        // Stops early as soon as the measured rate covers the required rate;
                        // otherwise the next reading is scheduled.
                        if (kbpsMeasured >= ftlSpeedTestKbpsNeeded)
                            break;
                        speedTestDurationMsMod += FtlSpeedTestPollMs;
                        XSplit.ControlLibrary.Utils.WriteToDebugView($"Extending speed test to {speedTestDurationMsMod}ms");
                    }
                } while (swElapsed < FtlSpeedTestMaxDurationMs);
                stopWatch.Stop();

                if (streamStopSignaled)
                    return false;

                XSplit.ControlLibrary.Utils.WriteToDebugView($"Measured bandwidth is {kbpsMeasured}, padded data rate is {ftlSpeedTestKbpsNeeded}");
                // No usable reading within the maximum duration is treated like a rejected
                // publish.
                if (kbpsMeasured == 0)
                {
                    streamArgs.Exception = new ShowMessageException(string.Format(Parent.GetLocalizedText("msgPublishRejectedDeniedBadName"), ftlIngestName));
                    return false;
                }

                // Works back from the measured rate to the video bitrate it can carry, rounded
                // down to the rounding step; e.g. 4000 / 1.2 − 160 = 3173.3, floored to 3100 with
                // step 100.
                float suggestedVideoBitrate = (kbpsMeasured / (float)FtlPeakBitrateFactor) - kaudio;
                double roundedSuggestedVideoBitrate = Math.Floor(suggestedVideoBitrate / FtlSuggestedVideoBitrateRoundDigit) * FtlSuggestedVideoBitrateRoundDigit;

                // The measured rate becomes the peak bitrate only when the suggested video bitrate
                // reaches the configured one: 3100 ≥ 3000 stores "bv" = 4000.
                if (roundedSuggestedVideoBitrate >= kstart)
                {
                    XSplit.ControlLibrary.Utils.WriteToDebugView($"Setting peak bitrate to {kbpsMeasured}");
                    channel.SetRtmpConfig("bv", kbpsMeasured.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    // Warns that the bandwidth is not enough, showing the suggested and configured
                    // bitrates; Cancel is the default button.
                    DialogResult clbkResult = Parent.ShowError((IWin32Window)host.CallFunction2("getmainform") , string.Format(Parent.GetLocalizedText("msgPeakBitrateNotEnough"), ftlIngestName, roundedSuggestedVideoBitrate, kstart) ,
                                                               channel.DisplayName , MessageBoxButtons.OKCancel , "cancel=Ignore" , MessageBoxIcon.Warning , DialogResult.Cancel);
                    if (clbkResult == DialogResult.OK)
                    {
                        // OK fails the start with a handled exception and clears the password,
                        // leaving the user to adjust the channel.
                        streamArgs.Exception = new HandledException("ignore error, open channel window");
                        channel.Password = "";
                        peakBitrateSet = false;
                    }
                    else
                    {
                        // Cancel continues the stream with peak bitrate 0.
                        XSplit.ControlLibrary.Utils.WriteToDebugView("Setting peak bitrate to 0");
                        channel.SetRtmpConfig("bv", "0");
                        peakBitrateSet = true;
                    }
                }
            }
            finally
            {
                // The bandwidth test is stopped whenever it was started, then the temporary channel
                // values are rolled back.
                if (testStarted)
                    host.StopBWTest();
                channel.MaxBitrate = originalMaxBitrate;
                channel.ABitRate = originalAudioBitrate;
                channel.PreferredRtmpUrl = originalPreferredRtmpUrl;
            }

            return peakBitrateSet;
        }

        /// <summary>
        /// Reads the host's bandwidth counters and returns only the average send rate; a
        /// COMException from the host counts as no statistics yet and returns false.
        /// </summary>
        static bool GetBwStats(IAddinHost host, out long avgSendBytesPerSec)
        {
            bool success = false;
            long lastSendBandwidthBps = 0, destBandwidthBps = 0, lastSendBytesPerSec = 0;
            avgSendBytesPerSec = 0;
            try
            {
                host.GetBWStats(ref lastSendBandwidthBps, ref lastSendBytesPerSec, ref destBandwidthBps, ref avgSendBytesPerSec);
                Utility.WriteToDebugView($"[BwTester2]GetStats LastSendBytesPerSec={lastSendBytesPerSec} :: AvgSendBytesPerSec={avgSendBytesPerSec}");
                success = true;
            }
            catch (System.Runtime.InteropServices.COMException) { Utility.WriteToDebugView($"[BwTester2]GetStats COM error"); }
            return success;
        }

        /// <summary>
        /// Without a user name, the sign-in is cleared and persisted. Otherwise the four stored
        /// values are read from the profile keyed by ProfileId.
        /// </summary>
        internal void LoadTokenCredentials()
        {
            if (String.IsNullOrEmpty(Username))
            {
                DeauthorizeAndSave();
            }
            else
            {
                Utility.WriteToDebugView($"Loading {BeamProps.ServiceName} profile for user: {Username}");
                // Fills the existing token object field by field, so AccessTokenJson must not be
                // null here.
                AccessTokenJson.access_token = Parent.GetProfileData<string>(ProfileId , "access_token");
                AccessTokenJson.refresh_token = Parent.GetProfileData<string>(ProfileId , "refresh_token");
                AccessTokenJson.expires_in = Parent.GetProfileData<int>(ProfileId , "expires_in");
                UserId = Parent.GetProfileData<string>(ProfileId , "uid");
            }
        }

        /// <summary>
        /// Writes the four token values under ProfileId; when Username is empty all four are
        /// written as null.
        /// </summary>
        internal void SaveUserData()
        {
            object access_token = null;
            object refresh_token = null;
            object expires_in = null;
            object uid = null;
            if (!String.IsNullOrEmpty(Username))
            {
                access_token = AccessTokenJson.access_token;
                refresh_token = AccessTokenJson.refresh_token;
                expires_in = AccessTokenJson.expires_in;
                uid = UserId;
            }

            Utility.WriteToDebugView($"Saving {BeamProps.ServiceName} profile for user: {Username}");
            Parent.SetProfileData(ProfileId, "access_token", access_token);
            Parent.SetProfileData(ProfileId, "refresh_token", refresh_token);
            Parent.SetProfileData(ProfileId, "expires_in", expires_in);
            Parent.SetProfileData(ProfileId, "uid", uid);
        }

        /// <summary>
        /// Delegates to OAuthBase with the fixed service name.
        /// </summary>
        internal static string GenerateServiceAPIHash(string json)
        {
            return OAuthBase.GenerateServiceAPIHash(service, json);
        }


        /// <summary>
        /// Fetches a channel, and when its stream key is missing, refreshes the token and fetches
        /// once more. On an ApiException it refreshes and retries once, otherwise it rethrows.
        /// </summary>
        internal BeamChannel GetChannelFromId(string id)
        {
            BeamChannel res = null;
            try
            {
                res = Api.GetChannelFromId(id);
                // An empty stream key after a successful call is treated as missing privileges:
                // the token is refreshed and the fetch repeated, and if the refresh fails the user
                // is asked to sign in again.
                if(String.IsNullOrEmpty(res.streamKey))
                {
                    if (TryRefreshAccessToken()) res = Api.GetChannelFromId(id);
                    else throw new ShowMessageException("User is missing the necessary privileges for streaming. Please re-authenticate.");
                }
            }
            catch (ApiException e)
            {
                if (TryRefreshAccessToken())
                {
                    res = Api.GetChannelFromId(id);
                }
                else
                {
                    throw e;
                }
            }

            return res;
        }

        /// <summary>
        /// Same recovery as GetChannelFromId: on an ApiException, one refresh and one retry,
        /// otherwise rethrow.
        /// </summary>
        internal BeamUser GetCurrentUser()
        {
            BeamUser res = null;
            try
            {
                res = Api.GetCurrentUser();
            }
            catch (ApiException e)
            {
                if (TryRefreshAccessToken())
                {
                    res = Api.GetCurrentUser();
                }
                else
                {
                    throw e;
                }
            }

            return res;
        }
        /// <summary>
        /// Static flag that decides whether the shared countryData is reread from the AppDomain on
        /// each prune; nothing sets it false.
        /// </summary>
        private static bool fetchCountryData = true;
        /// <summary>
        /// Keeps ingests whose label contains the user's country name or starts with a prefix tied
        /// to the user's continent. For example, continent "eu" with country "Germany" keeps labels
        /// containing "Germany" plus labels starting "eu". If nothing matches, or no country data
        /// is available, the list comes back unchanged.
        /// </summary>
        Dictionary<string , string> PruneIngestList(Dictionary<string , string> list)
        {
            if (fetchCountryData)
                countryData = AppDomain.CurrentDomain.GetData("UserCountryData") as CountryData;
            if (countryData == null)
                return list;
            string continentCode = countryData.continentCode ?? "";
            string countryName = countryData.countryName ?? "";

            // Country-name matches use a case-insensitive substring search anywhere in the label.
            var matchCountry = list.Where(item => item.Key.IndexOf(countryName, StringComparison.InvariantCultureIgnoreCase) >= 0);
            // Continent codes map to label prefixes: "na" to canada, mexico or us; "sa" to brazil;
            // "oc" to australia; "as" to asia or india; "eu" to eu; all comparisons ignore case.
            var matchRegion = list.Where(item =>
                (item.Key.StartsWith("eu", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("eu", StringComparison.InvariantCultureIgnoreCase)) ||
                ((item.Key.StartsWith("canada", StringComparison.InvariantCultureIgnoreCase) || item.Key.StartsWith("mexico", StringComparison.InvariantCultureIgnoreCase) || item.Key.StartsWith("us", StringComparison.InvariantCultureIgnoreCase)) && continentCode.Equals("na", StringComparison.InvariantCultureIgnoreCase)) ||
                (item.Key.StartsWith("brazil", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("sa", StringComparison.InvariantCultureIgnoreCase)) ||
                (item.Key.StartsWith("australia", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("oc", StringComparison.InvariantCultureIgnoreCase)) ||
                ((item.Key.StartsWith("asia", StringComparison.InvariantCultureIgnoreCase) || item.Key.StartsWith("india", StringComparison.InvariantCultureIgnoreCase)) && continentCode.Equals("as", StringComparison.InvariantCultureIgnoreCase)));
            if (matchCountry.Count() > 0 || matchRegion.Count() > 0)
            {
                // Distinct removes entries matched by both tests, so ToDictionary never sees a key
                // twice; labels matching neither test, including the auto entry unless its label
                // matches, are dropped.
                return matchCountry.Concat(matchRegion).Distinct().ToDictionary(sel => sel.Key, sel => sel.Value);
            }
            else
                return list;
        }
        #region ftl configs
        /// <summary>
        /// Each setting is read from configuration only on first use, with the two names and
        /// default given to StaticClass.CheckConfig, and then cached in a static nullable field for
        /// the process.
        /// </summary>
        private static int FtlConnectionTimeoutMs => (int)(ftlConnectionTimeoutMs ?? (ftlConnectionTimeoutMs = StaticClass.CheckConfig("FTLCONNTIMEMS", "ftlconntimems", 5000)));
        private static int FtlConnectionPollMs => (int)(ftlConnectionPollMs ?? (ftlConnectionPollMs = StaticClass.CheckConfig("FTLCONNPOLLMS", "ftlconnpollms", 1000)));
        private static int FtlSpeedTestDurationMs => (int)(ftlSpeedTestDurationMs ?? (ftlSpeedTestDurationMs = StaticClass.CheckConfig("FTLSPEEDTESTDURMS", "ftlspeedtestdurms", 2000)));
        private static int FtlSpeedTestPollMs => (int)(ftlSpeedTestPollMs ?? (ftlSpeedTestPollMs = StaticClass.CheckConfig("FTLSPEEDTESTPOLLMS", "ftlspeedtestpollms", 1000)));
        private static int FtlSpeedTestMaxDurationMs => (int)(ftlSpeedTestMaxDurationMs ?? (ftlSpeedTestMaxDurationMs = StaticClass.CheckConfig("FTLSPEEDTESTMAXDURMS", "ftlspeedtestmaxdurms", 7000)));
        /// <summary>
        /// FTLMAXKBPS wins when configured; int.MinValue marks it as absent, in which case
        /// FTLSPEEDTESTKBITS with default 10000 is used.
        /// </summary>
        internal static int FtlSpeedTestKilobits => (int)(ftlSpeedTestKilobits ?? (ftlSpeedTestKilobits = StaticClass.CheckConfig<int>("FTLMAXKBPS", "ftlmaxkbps", int.MinValue) == int.MinValue ? StaticClass.CheckConfig("FTLSPEEDTESTKBITS", "ftlspeedtestkbits", 10000) : StaticClass.CheckConfig<int>("FTLMAXKBPS", "ftlmaxkbps", int.MinValue)));
        private static bool ObeyFtlSpeedTestLimit => (bool)(obeyFtlSpeedTestLimit ?? (obeyFtlSpeedTestLimit = StaticClass.CheckConfig("OBEYFTLSPEEDTESTLIMIT", "obeyftlspeedtestlimit", true)));
        private static decimal FtlPeakBitrateFactor => (decimal)(ftlPeakBitrateFactor ?? (ftlPeakBitrateFactor = StaticClass.CheckConfig("FTLPEAKBITRATEFACTOR", "ftlpeakbitratefactor", 1.2M)));
        internal static uint DropMsDefault => (uint)(dropMsDefault ?? (dropMsDefault = StaticClass.CheckConfig("DROP_MS", "drop_ms", (uint) 8625)));
        #region Ftl Static variables
        /// <summary>
        /// Shared across all instances; PruneIngestList refreshes it on each call.
        /// </summary>
        private static CountryData countryData;
        private static int? ftlConnectionTimeoutMs;
        private static int? ftlConnectionPollMs;
        private static int? ftlSpeedTestDurationMs;
        private static int? ftlSpeedTestPollMs;
        private static int? ftlSpeedTestMaxDurationMs;
        private static int? ftlSpeedTestKilobits;
        private static bool? obeyFtlSpeedTestLimit;
        private static decimal? ftlPeakBitrateFactor;
        private static uint? dropMsDefault;

        /// <summary>
        /// Unlike the settings above, this cache is per instance, so each instance reads the
        /// rounding step once.
        /// </summary>
        private ushort? ftlSuggestedVideoBitrateRoundDigit;
        public ushort FtlSuggestedVideoBitrateRoundDigit => (ushort)(ftlSuggestedVideoBitrateRoundDigit ?? (ftlSuggestedVideoBitrateRoundDigit = StaticClass.CheckConfig("FTLSUGGVIDBRROUNDDIGIT", "ftlsuggvidbrrounddigit", (ushort)100)));
        #endregion
        #endregion
        /// <summary>
        /// Sets the stop flag before the base handler runs, so SetPeakBitrate's wait and
        /// measurement loops end at their next check.
        /// </summary>
        public override void OnBeforeStreamStop(StartStreamArgs streamArgs)
        {
            streamStopSignaled = true;
            base.OnBeforeStreamStop(streamArgs);
            
        }
        /// <summary>
        /// volatile so the polling loops in SetPeakBitrate see a stop request set from another
        /// thread; GetRtmp(StartStreamArgs) resets it to false for each start.
        /// </summary>
        volatile bool streamStopSignaled = false;
    }
}
