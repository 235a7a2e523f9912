/*
 * Signs the user in through an OAuth dialog, keeps the access and refresh tokens in the host's
 * per-profile store, and uses them to call the service API for the user, channel and stream key.
 * API calls go through wrappers that refresh an expired token once and clear the stored
 * authorization on security or token failures, so Deauthorize, SaveUserData and
 * LoadTokenCredentials all work on the shared AccessTokenJson, Username and UserId state.
 * GetRtmp(StartStreamArgs) loads the stored tokens before handing off to the base class, and
 * GetRtmp(out, out) builds the stream name from the channel's id and stream key. Ingest targets
 * come from a public list and, before automatic server selection, are pruned to entries that match
 * the user's country or continent. The plain field holders the JSON answers are copied into are in
 * BeamHolders.cs.
 */
using BeamFTL.ApiBase;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace BeamFTL
{
    /// <summary>
    /// Holds one profile's authorization state and ties it to the owning BeamProps, which supplies
    /// profile storage, localized text, logging and the UI thread.
    /// </summary>
    internal class BeamAuth : StreamAuth
    {
        /// <summary>
        /// Passed to OAuthBase.GenerateServiceAPIHash as the service name.
        /// </summary>
        internal const string service = "Beam";
        /// <summary>
        /// Filled lazily by ApiDomain and reused afterwards.
        /// </summary>
        private string _apiDomain;

        // this is here for...properly clearing authorization.
        private BeamProps Parent;
        /// <summary>
        /// Static, so every BeamAuth instance shares the last country data read from the AppDomain.
        /// </summary>
        static private CountryData countryData;
        /// <summary>
        /// While true, PruneIngestList reads the country data again on each call instead of keeping
        /// the cached value.
        /// </summary>
        static bool fetchCountryData = true;

        public override string ApiDomain
        {
            // Parses the host once from the base address and caches it, so later reads do no parsing.
            get
            {
                if (string.IsNullOrEmpty(_apiDomain))
                {
                    var uri = new Uri(Api.BaseUrl);
                    _apiDomain = uri.Host;
                }

                return _apiDomain;
            }
        }
        // this should not change as long as Parent property doesn't change.
        private string ProfileId 
        {
            // Key for all profile reads and writes, made of the parent's service id followed by
            // the username; for example service id 7 and user "alice" give "7alice", and a null
            // Username leaves just "7".
            get
            {
                return (Parent == null ? "" : Parent.ServiceId.ToString()) + (Username ?? "");
            }
        }
        /// <summary>
        /// Maps an ingest name to its ingest record.
        /// </summary>
        public IDictionary<string, BeamIngest> Ingests = new Dictionary<string, BeamIngest>();
        /// <summary>
        /// True only while GetRtmp(StartStreamArgs) runs the base GetRtmp; GetRtmp(out, out) reads
        /// it to skip the stream-key lookup during a bandwidth test.
        /// </summary>
        private bool _BwTestFromStartStream = false;
        // this constructor is here for properly clearing authorization.
        // XCE-5524
        public BeamAuth(BeamProps parent)
        {
            // Starts with an empty token object so LoadTokenCredentials can fill its fields in
            // place.
            this.Parent = parent;
            this.AccessTokenJson = new AuthToken();
            // Registers handlers on static OAuthBase events, so each instance stays subscribed
            // until Dispose.
            OAuthBase.VerifyCertErrorHandler2 += this.VerifyCertError;
            OAuthBase.ShowCertErrorHandler2 += this.ShowCertError;
        }

        ~BeamAuth()
        {
            // Drops the reference to the parent; Dispose does the same without waiting for
            // finalization, and also unsubscribes the handlers.
            this.Parent = null;
        }

        public void Dispose() {
            OAuthBase.VerifyCertErrorHandler2 -= this.VerifyCertError;
            OAuthBase.ShowCertErrorHandler2 -= this.ShowCertError;
            this.Parent = null;
        }

        /// <summary>
        /// Handler for the certificate error display event; it shows nothing.
        /// </summary>
        private void ShowCertError(string message, string title, string icon)
        {
        }

        /// <summary>
        /// Returns false and sets usesFailoverAuth to true only for the token endpoint URL,
        /// compared without case; every other URL returns true with usesFailoverAuth false.
        /// </summary>
        private bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
        {
            var result = url.StartsWith(Api.BaseUrl + "/oauth/token", StringComparison.InvariantCultureIgnoreCase);
            usesFailoverAuth = result;
            return !result;
        }

        public AuthToken AccessTokenJson { get; private set; }

        public string UserId { get; private set; }

        /// <summary>
        /// A stream target counts as available whenever an access token is stored.
        /// </summary>
        public override bool CheckRtmp()
        {
            // A form the host did not load has not restored the stored tokens yet.
            if (!HasSavedAuthorization && !string.IsNullOrEmpty(Username)) LoadTokenCredentials();
            return HasSavedAuthorization;
        }

        /// <summary>
        /// True only when a token object exists and its access token is not empty; Deauthorize
        /// makes it false by replacing the object with an empty one.
        /// </summary>
        internal bool HasSavedAuthorization
        {
            get { return AccessTokenJson != null && !string.IsNullOrEmpty(AccessTokenJson.access_token); }
        }
        internal bool CheckAuthorizationState()
        {
            // Uses the parent form both as the owner and as the source of the title text, so
            // Parent must be set.
            return CheckAuthorizationState(Parent, Parent.Text);
        }
        /// <summary>
        /// Shows a localized "authorization required" error and returns false when no token is
        /// stored; otherwise returns true without touching the UI.
        /// </summary>
        internal bool CheckAuthorizationState(IWin32Window owner, string text)
        {
            bool result = true;
            if (HasSavedAuthorization == false)
            {
                Parent.ShowError(owner, Parent.GetLocalizedText("msgAuthorizeRequired"), text);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Calls the API with the current access token until it succeeds. A security error clears
        /// and saves the authorization, then rethrows. An expired token triggers a refresh and
        /// another attempt, repeated as long as each refresh succeeds. Any other error, or a failed
        /// refresh, is rethrown.
        /// </summary>
        public T CallAuthorizedMethodWithRefresh<T>(string resourceUri, object arguments, string method)
        {
            T result;
            while (true)
            {
                try
                {
                    result = Api.CallAuthorizedMethod<T>(resourceUri, arguments, method, AccessTokenJson.access_token);
                    break;
                }
                catch (ApiException exception)
                {
                    if (IsSecurityError(exception))
                    {
                        DeauthorizeAndSave();
                    }
                    else if (IsTokenExpiredError(exception) && TryRefreshAccessToken())
                    {
                        continue; // sucess! let’s retry
                    }

                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts only failures whose inner exception is a WebException with a TLS trust, secure
        /// channel or proxy-prohibited status; a null or differently wrapped exception returns
        /// false.
        /// </summary>
        private static bool IsSecurityError(ApiException e)
        {
            if (e == null)
                return false;

            WebException webException = e.InnerException as WebException;
            if (webException == null)
                return false;

            return webException.Status == WebExceptionStatus.TrustFailure
                || webException.Status == WebExceptionStatus.SecureChannelFailure
                || webException.Status == WebExceptionStatus.RequestProhibitedByProxy;
        }

        /// <summary>
        /// True only when the exception is a BeamApiException whose error code is set and equals
        /// AccessTokenExpired.
        /// </summary>
        private static bool IsTokenExpiredError(ApiException e)
        {
            if (e == null)
                return false;

            return e is BeamApiException beamApiException
                && beamApiException.ErrorResponse.error.code is ErrorCode errorCode
                && errorCode == ErrorCode.AccessTokenExpired;
        }

        /// <summary>
        /// Swaps in a new token pair obtained with the stored refresh token and saves it under the
        /// profile. Any exception returns false, and only an expired-token error also clears the
        /// stored authorization; other failures leave the old tokens in place.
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
                if (IsTokenExpiredError(e as ApiException))
                    DeauthorizeAndSave();

                return false;
            }
        }

        /// <summary>
        /// Returns a one-entry map of the user's channel name to channel id, or null when there is
        /// no authorization, the lookup fails, or nothing was added.
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            Dictionary<string, string> result = null;
            if (HasSavedAuthorization)
            {
                // get the current and only channel!
                result = new Dictionary<string, string>();

                BeamUser user = null;
                try
                {
                    // The first attempt looks the user up by the stored id; after a successful
                    // token refresh the retry asks for the current user instead.
                    user = Api.GetUserById(UserId);
                }
                catch (ApiException)
                {
                    // retry once if cached token has expired
                    if (TryRefreshAccessToken())
                    {
                        user = Api.GetCurrentUser();
                    }
                }

                if (user != null)
                {
                    result.Add(user.channel.name, user.channel.id);
                }

            }
            // An empty map is turned into null, so callers only need a null check.
            result = result?.Count > 0 ? result : null;
            return result;
        }

        /// <summary>
        /// Fetches pages until the API reports no more results, asking for 100 items per page.
        /// </summary>
        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string, object> arguments, string method)
        {
            // 100 max api responses per page
            return CallListMethod<T>(resourceUri, arguments, method, maxPages: 0, maxResponsesPerPage: 100);
        }

        /// <summary>
        /// Collects each page's list and flattens them in order. With maxPages 0 the loop runs
        /// until has_more is false; with maxPages 3 it also stops after page 3. The next page
        /// number comes from the page the server returned, plus one.
        /// </summary>
        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string, object> arguments, string method, int maxPages, int maxResponsesPerPage)
        {
            // Copies the arguments so that writing "limit" and "page" leaves the caller's
            // dictionary unchanged.
            IDictionary<string, object> fixedArguments = new Dictionary<string, object>(arguments);
            fixedArguments["limit"] = maxResponsesPerPage;

            List<IList<T>> resultList = new List<IList<T>>();

            bool limitPages = maxPages > 0;

            int page = 1;
            fixedArguments["page"] = page;

            while (!limitPages || Convert.ToInt32(fixedArguments["page"]) <= maxPages)
            {
                ListObject<T> lob = CallAuthorizedMethodWithRefresh<ListObject<T>>(resourceUri, fixedArguments, method);
                resultList.Add(lob.list);

                if (lob.has_more == false)
                {
                    //break out of the list entirely
                    break;
                }

                fixedArguments["page"] = lob.page + 1;
            }

            return resultList.SelectMany(list => list);
        }

        public override Dictionary<string, string> GetRtmpTargets()
        {
            var result = new Dictionary<string, string>
            {
                // Add the Automatic Option by default
                { Parent.AutoIngestLabel, Parent.AutoIngestLabel }
            };
            string resultstr = null;
            try
            {
                // The ingest list is fetched without a token.
                resultstr = Utils.GenerateHttpWebRequestResponse(Api.BaseUrl + "/api/v1/ingests", null, "GET");
                if (!string.IsNullOrEmpty(resultstr))
                {
                    List<BeamIngest> r = Utils.FromJson<List<BeamIngest>>(resultstr);
                    if (r.Count > 0)
                    {
                        foreach (BeamIngest ingest in r)
                        {
                            // A duplicate ingest name makes Add throw; the catch below then logs
                            // the raw response and the entries already added are still returned.
                            result.Add(ingest.name, string.Format("rtmp://{0}:1935/beam", ingest.host));
                        }
                    }
                }
            }
            catch
            {
                Utils.WriteToDebugView(resultstr);
            }
            return result;
        }

        public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
        {
            return IsAutoSelectLocation(streamArgs.Channel);
        }

        private static bool IsAutoSelectLocation(Channel channel)
        {
            // Automatic selection applies when no preferred URL is set or when either URL holds
            // the "dummy" placeholder that GetRtmp writes.
            return string.IsNullOrEmpty(channel.PreferredRtmpUrl) || channel.RtmpUrl == "dummy" || channel.PreferredRtmpUrl == "dummy";
        }

        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
        {
            // Removes the automatic label, then puts it back pointing at the stream's RtmpUrl if
            // one is set, so the ingest list holds at most one copy of it before pruning.
            base.OnBeforeGetBestLocationAsync(streamArgs);

            // this would be a fallback in case something goes wrong when adding auto ingest labels
            streamArgs.IngestsRemove(this.Parent.AutoIngestLabel);

            //! Just add the ingest from "RtmpUrl" if there is one (but only once).
            if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
                streamArgs.IngestsRemove(Parent.AutoIngestLabel);
            else
                streamArgs.Ingests[Parent.AutoIngestLabel] = streamArgs.RtmpUrl;

            // After pruning, the automatic entry survives only if its label matches the user's
            // country or region, or if nothing matched and the whole list is kept.
            streamArgs.Ingests = PruneIngestList(streamArgs.Ingests);

            // Writes a blank line followed by a header and a localized auto-selection line to the
            // parent's log.
            Parent.WriteLogLine(null);
            Parent.WriteLogLine($"Ingest Test - {BeamProps.MenuName}");
            Parent.WriteLogLine(Parent.GetLocalizedText("BwTester_Autosel"));
        }

        /// <summary>
        /// Clears the token and user fields, then saves, which writes null values under the user's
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
        /// The profile is cleared but not deleted, so the channel services page keeps working.
        /// </summary>
        internal void Deauthorize()
        {
            // XCE-5270 Clear the data but don't actually delete the profile; 
            // so that we can continue working on the "Channel Services" page.
            AccessTokenJson = new AuthToken();
            Username = null;
            UserId = null;
        }
        /// <summary>
        /// Acts as a sign-in and sign-out switch: a stored token is cleared and saved, otherwise
        /// the OAuth dialog is shown.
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
        /// Runs the OAuth dialog modally over the caller. OK copies its token, username and user id
        /// and saves them; any other result clears and saves, so cancelling also removes a previous
        /// authorization.
        /// </summary>
        private void AuthorizeAndSave(IWin32Window caller)
        {
            // Message callback for the dialog; it posts to the parent's UI thread with BeginInvoke
            // and shows the message only when the parent's port 443 check passes.
            Action<Form, string> showParentMsgBox = new Action<Form, string>((parent, message) =>
            {
                // Show authorization message to the user.
                Parent.BeginInvoke(new Action(() =>
                {
                    if (Parent.CheckPort443Int(true))
                    {
                        frmMessageBox.Show(parent, message, parent.Text);
                    }
                }));
            });

            using (oAuth2 authWindow = new oAuth2(Api.BaseUrl + "/oauth/authorize?scope=user:details:self channel:details:self channel:streamKey:self&response_type=code&client_id=" + Api.ClientId + "&redirect_uri=https://app.example", showParentMsgBox, Parent.GetLocalizedText("msgAPIError")))
            {
                // Keeps the dialog above the parent when the parent window is topmost.
                if (XSplit.ControlLibrary.Win32.IsWindowTopMost(this.Parent.Handle)) authWindow.TopMost = true;
                DialogResult result = authWindow.ShowDialog(caller);
                if (result == DialogResult.OK)
                {
                    AccessTokenJson = authWindow.AccessTokenJson;
                    Username = authWindow.Username;
                    UserId = authWindow.UserId;
                    SaveUserData();
                }
                else
                {
                    DeauthorizeAndSave();
                }
            }
        }

        /// <summary>
        /// Passes straight through to OAuthBase.
        /// </summary>
        internal static string ServiceAPIAuthUri
        {
            get { return OAuthBase.GetServiceAPIAuthUri(); }
        }

        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            // Both outputs start as the "dummy" placeholder; with automatic selection the URL
            // keeps it so the host picks the server later.
            streamName = "dummy";
            bool autoselect = IsAutoSelectLocation(Channel);
            rtmpUrl = autoselect ? "dummy" : string.IsNullOrEmpty(Channel.PreferredRtmpUrl) ? Channel.RtmpUrl : Channel.PreferredRtmpUrl;

            if (autoselect && string.IsNullOrEmpty(rtmpUrl))
            {
                return false;
            }

            // bypass stream key retrieval
            // we can do this during IngestTest because we don't need the stream key when doing best server detection
            if (_BwTestFromStartStream && Parent.Host.UseNewBWTest() && !(BeamProps.AllowFtl && Channel.GetRtmpConfig("useFtl") == "1")) return true;

            // Username is passed as the channel id; the stream key lookup below refreshes the
            // token when needed and can throw.
            BeamChannel channel = GetChannelFromId(Username);
            if (channel != null)
            {
                if (string.IsNullOrEmpty(channel.streamKey))
                {
                    return false;
                }

                // The stream name joins channel id and stream key with a hyphen, for example id 42
                // and key "k9" give "42-k9".
                streamName = String.Format("{0}-{1}", channel.id, channel.streamKey);

                // Sets the share link and the channel link together to the site address followed
                // by the channel token.
                this.ShareLink = Channel.Link = string.Format("{0}/{1}", Api.BaseUrl, channel.token);
            }
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>
        /// Loads stored tokens, runs the base start flow with the bandwidth test flag set only for
        /// its duration, and then checks that a token is still present. On failure it always leaves
        /// an exception on streamArgs so the caller has something to report.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            bool result = true;
            bool deauthorize = false;

            LoadTokenCredentials();

            _BwTestFromStartStream = streamArgs.xsplitbwtest;
            try
            {
                if (!base.GetRtmp(streamArgs))
                {
                    result = false;
                }

            }
            finally
            {
                // Reset in finally so an exception from the base call cannot leave later GetRtmp
                // calls skipping the stream key.
                _BwTestFromStartStream = false;
            }

            if (!HasSavedAuthorization)
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                result = false;
                deauthorize = true;
            }

            var c = streamArgs.Channel;
            if (!result)
            {
                if (deauthorize)
                {
                    // A missing token also clears the channel password.
                    streamArgs.Channel.Password = null; // Clear the password if deauthorized
                }
                if (streamArgs.Exception == null)
                {
                    streamArgs.Exception = new HandledException("");
                }
                return false;
            }

            //XCE-6167 - Add UseFtl as a user-configurable option
            if (BeamProps.AllowFtl && c.GetRtmpConfig("useFtl") == "1") c.RecordingFileType = "ftl";
            return result;
        }

        /// <summary>
        /// With no username the profile is cleared; otherwise the token fields are read in place
        /// into the existing AccessTokenJson, and the user id is read, all under ProfileId.
        /// </summary>
        internal void LoadTokenCredentials()
        {
            if (string.IsNullOrEmpty(Username))
            {
                DeauthorizeAndSave();
            }
            else
            {
                // XCE-2878: Remove sensitive data from debug logs. Do NOT log actual access_token.
                Utility.WriteToDebugView(string.Format("Loading {0} profile for user: {1}", BeamProps.ServiceName, Username));
                AccessTokenJson.access_token = Parent.GetProfileData<string>(ProfileId, "access_token");
                AccessTokenJson.refresh_token = Parent.GetProfileData<string>(ProfileId, "refresh_token");
                AccessTokenJson.expires_in = Parent.GetProfileData<int>(ProfileId, "expires_in");
                UserId = Parent.GetProfileData<string>(ProfileId, "uid");
            }
        }
        /// <summary>
        /// Writes the four token values under ProfileId; with an empty Username every value is
        /// written as null, which clears what the profile held.
        /// </summary>
        internal void SaveUserData()
        {
            object access_token = null;
            object refresh_token = null;
            object expires_in = null;
            object uid = null;
            if (!string.IsNullOrEmpty(Username))
            {
                access_token = AccessTokenJson.access_token;
                refresh_token = AccessTokenJson.refresh_token;
                expires_in = AccessTokenJson.expires_in;
                uid = UserId;
            }
            // XCE-2878: Remove sensitive data from debug logs. Do NOT log actual access_token.
            Utility.WriteToDebugView(string.Format("Saving {0} profile for user: {1}", BeamProps.ServiceName, Username));
            Parent.SetProfileData(ProfileId, "access_token", access_token);
            Parent.SetProfileData(ProfileId, "refresh_token", refresh_token);
            Parent.SetProfileData(ProfileId, "expires_in", expires_in);
            Parent.SetProfileData(ProfileId, "uid", uid);           
        }
        /// <summary>
        /// Hashes the JSON with the fixed service name through OAuthBase.
        /// </summary>
        internal static string GenerateServiceAPIHash(string json)
        {
            return OAuthBase.GenerateServiceAPIHash(service, json);
        }

        /// <summary>
        /// Fetches the channel and, if it has no stream key, refreshes the token and fetches it
        /// once more; a failed refresh throws a ShowMessageException asking the user to sign in
        /// again. Any ApiException also gets one refresh and retry, and errors from the retry
        /// propagate.
        /// </summary>
        internal BeamChannel GetChannelFromId(string id)
        {
            BeamChannel result = null;
            try
            {
                result = Api.GetChannelFromId(id);
                if (string.IsNullOrEmpty(result.streamKey))
                {
                    // XCE-5278: refresh token if the streamKey is null (for backwards compatability)
                    if (TryRefreshAccessToken()) result = Api.GetChannelFromId(id);
                    else throw new ShowMessageException("User is missing the necessary privileges for streaming. Please re-authenticate.");
                }
            }
            catch (ApiException e)
            {
                // retry once if cached token has expired
                if (TryRefreshAccessToken())
                    result = Api.GetChannelFromId(id);
                else
                    throw e;
            }
            return result;
        }

        /// <summary>
        /// Fetches the current user, retrying once after a successful token refresh; if the refresh
        /// fails the original exception is rethrown.
        /// </summary>
        internal BeamUser GetCurrentUser()
        {
            BeamUser result = null;
            try
            {
                result = Api.GetCurrentUser();
            }
            catch (ApiException e)
            {
                // retry once if cached token has expired
                if (TryRefreshAccessToken())
                    result = Api.GetCurrentUser();
                else
                    throw e;
            }

            return result;
        }
        /// <summary>
        /// Keeps ingests whose name contains the user's country name, plus those whose name starts
        /// with a prefix tied to the user's continent code; for continent "na" the names starting
        /// "us", "canada" or "mexico" stay. Matches from both sets are merged without duplicates.
        /// Missing country data, or no matches at all, returns the input unchanged.
        /// </summary>
        private Dictionary<string, string> PruneIngestList(Dictionary<string, string> list)
        {
            /* find region by country name (or by continent code) */
            if (fetchCountryData) countryData = AppDomain.CurrentDomain.GetData("UserCountryData") as CountryData;
            // Without country data there is nothing to prune by.
            if (countryData == null) return list;
            string continentCode = countryData.continentCode ?? "";
            string countryName = countryData.countryName ?? "";
            var onsite = list.Where(item => item.Key.IndexOf(countryName, StringComparison.InvariantCultureIgnoreCase) >= 0);
            var regional = list.Where(item =>
            (item.Key.StartsWith("eu", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("eu", StringComparison.InvariantCultureIgnoreCase)) ||
            (item.Key.StartsWith("canada", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("na", StringComparison.InvariantCultureIgnoreCase)) ||
            (item.Key.StartsWith("mexico", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("na", StringComparison.InvariantCultureIgnoreCase)) ||
            (item.Key.StartsWith("us", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("na", StringComparison.InvariantCultureIgnoreCase)) ||
            (item.Key.StartsWith("brazil", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("sa", StringComparison.InvariantCultureIgnoreCase)) ||
            (item.Key.StartsWith("australia", StringComparison.InvariantCultureIgnoreCase) && continentCode.Equals("oc", StringComparison.InvariantCultureIgnoreCase)) ||
            ((item.Key.StartsWith("asia", StringComparison.InvariantCultureIgnoreCase) || item.Key.StartsWith("india", StringComparison.InvariantCultureIgnoreCase)) && continentCode.Equals("as", StringComparison.InvariantCultureIgnoreCase)));

            // Both queries are lazy, so each is evaluated again by Count and by Concat.
            if (onsite.Count() > 0 || regional.Count() > 0)
            {
                return onsite.Concat(regional).Distinct().
                ToDictionary(
                sel => sel.Key,
                sel => sel.Value);
            }
            else return list;

        }

    }
}
