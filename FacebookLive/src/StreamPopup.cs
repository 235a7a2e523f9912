/*
 * A borderless browser-hosted dialog whose page drives all of its behavior: the page sends named
 * calls to ProcessJSCall, and the form answers by sending named callbacks with query-string or
 * JSON payloads through ProcessJSCallback. The constructor stores the shared PreBroadcastParams,
 * the list of known live videos and the post-as value. Init then sizes the form and navigates. On
 * the first load end the form sends the language file and the escaped, lookup-enriched parameters,
 * and a one-shot timer later recenters the form and clears the first-load flag. After that, page
 * actions edit _pbparams and selectedLive and call _auth to search, save or delete. They either
 * close the form with OK or Cancel, or, in manage mode, keep it open and raise LiveVideoSaved or
 * LiveVideoDeleted. Profile images picked by the user are cached per saved video id, so that
 * selecting that video again restores its image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using System.Xml.Linq;
using System.Xml.XPath;
using System.Web;
using System.Web.Script.Serialization;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Specialized;

using XSplit.Localization;
using XSplit.Localization.Extensions;
using XSplit.ControlLibrary;
using XSplit.ControlLibrary.Extensions;
using FacebookLive.ApiBase;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using BriviRa.Quamelix.StreamingSdk;
using BriviRa.Quamelix.StreamingSdk.Classes;
using CefLibrary = XSplit.ControlLibrary.CefLibrary;

using Utils = XSplit.ControlLibrary.Utils;

namespace FacebookLive
{
    /// <summary>
    /// All interaction with the hosted page goes through the overridden ProcessJSCall, which
    /// handles incoming calls, and through ProcessJSCallback, which sends results back; both come
    /// from CefForm.
    /// </summary>
    public sealed class StreamPopup : CefForm
    {
        #region private class declartions
        /// <summary>
        /// Wrapper for the lookup callbacks, serialized as an object with a single "value" member.
        /// That member maps ids or country codes to HTML-encoded display names.
        /// </summary>
        class CallbackJson
        {
            /// <summary>
            /// Can be an empty dictionary. For example, country-lookup with an empty query still
            /// sends an object whose "value" is {}.
            /// </summary>
            public Dictionary<string, string> value;
        }
        #endregion

        /// <summary>
        /// To indicate Stream popup mode is Pre-Steam
        /// </summary>
        internal const string MODE_PRESTREAM = "prestream";
        /// <summary>
        /// To indicate Stream popup mode is dashboard
        /// </summary>
        internal const string MODE_MANAGE = "manage";

        /// <summary>
        /// Set only by Init, so Init must run before the page makes any call that reads it.
        /// close-dialog marks it canceled, manage-scheduled-button-clicked clones it, and
        /// delete-saved-live reads the channel display name from it.
        /// </summary>
        private StartStreamArgs args;

        /// <summary>
        /// Taken from the constructor's ChannelProps with an "as" cast. A parent of any other type
        /// leaves this null, and the constructor then fails when it reads oauth.
        /// </summary>
        private FacebookLiveProps _parent;
        private FacebookLiveAuth _auth;
        /// <summary>
        /// In prestream mode this is the host's mixer rectangle, and in manage mode it is
        /// Rectangle.Empty. It is the area that firstLoadDelayTimerCallback and dialog-resized
        /// center on.
        /// </summary>
        private Rectangle _parentRect;
        /// <summary>
        /// Shared state that handlers change in place. After the first load end its title and
        /// description hold escaped text; save-broadcast overwrites them with the raw values from
        /// the page.
        /// </summary>
        public PreBroadcastParams _pbparams;
        /// <summary>
        /// The raw query string from start-broadcast, or the save-broadcast query string with
        /// "&amp;planned_start_time=" appended. The caller can read it after the dialog closes.
        /// </summary>
        public string returnParams;
        /// <summary>
        /// Owned by the caller and possibly null, so every handler checks it before use.
        /// delete-saved-live removes entries from it, and the nested manage dialog's save handler
        /// adds entries to it.
        /// </summary>
        private List<LiveVideo> _liveVideos;
        private string _postAs2;
        /// <summary>
        /// The path chosen in the last upload; it stays empty when the file dialog is canceled.
        /// </summary>
        private string imageFilename;
        /// <summary>
        /// A 100 by 100 resized copy of the chosen image. It is disposed when a new upload starts
        /// or when the image is deleted, and it is sent as a multipart file when saving.
        /// </summary>
        private Image customProfileImage;
        private string imageMimeType;
        /// <summary>
        /// A one-shot timer, created in OnLoadEnd and disposed by its own callback.
        /// </summary>
        private System.Threading.Timer firstLoadDelayTimer;
        private FacebookCountries countriesList;
        /// <summary>
        /// The saved video the page is working on. It is set by get-facebook-live-details,
        /// delete-saved-live and the nested dialog's save handler, and it is cleared when a new
        /// video is saved in manage mode.
        /// </summary>
        private LiveVideo selectedLive;

        private string _mode;
        /// <summary>
        /// Set by upload-image-clicked, cleared when an upload starts or the image is deleted. Each
        /// manage-mode save copies it into customProfileImages under the saved video's id.
        /// </summary>
        private string imageBase64String;

        /// <summary>
        /// OnLoadEnd does its setup only while this is true. The timer clears it 200 ms after the
        /// first load end, so a later navigation does not resend the initial data.
        /// </summary>
        internal bool firstLoadEnd = true;
        /// <summary>
        /// Keyed by live video id and filled after each successful manage-mode save.
        /// get-facebook-live-details reads it; a missing key sends an empty image, which clears the
        /// page's picture.
        /// </summary>
        private Dictionary<string, FbLiveImage> customProfileImages = new Dictionary<string, FbLiveImage>();

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds the pair of values needed to rebuild the data URI that set-fb-live-image sends.
        /// </summary>
        private class FbLiveImage
        {
            public string MimeType;
            public string Base64String;
         }

        #region class event needs here
        public delegate void LiveVideoEventHandler(object sender, LiveVideoEventArgs e);
        /// <summary>
        /// LiveVideoSaved fills Json and LiveVideo, while LiveVideoDeleted fills only VideoId.
        /// </summary>
        public class LiveVideoEventArgs : EventArgs
        {
            public string Json { get; set; }
            public string VideoId { get; set; }
            public LiveVideo LiveVideo { get; set; }
        }
        /// <summary>
        /// Raised only after a successful manage-mode save. It carries the same JSON that was sent
        /// to this page, so a listening dialog can forward it to its own page unchanged.
        /// </summary>
        public event LiveVideoEventHandler LiveVideoSaved;
        /// <summary>
        /// Raised only after _auth.DeleteLiveVideo reports success.
        /// </summary>
        public event LiveVideoEventHandler LiveVideoDeleted;

        #endregion

        /// <summary>
        /// To center the pre-stream popup display into old display area
        /// </summary>
        /// <param name="area">Area to center</param>
        public void CenterToArea(Rectangle area)
        {
            // When the form is taller than the area, _parentRect is refreshed. It uses the
            // parent's display rectangle in screen coordinates if the parent is visible, otherwise
            // the main form rectangle from the host.
            if (Height > area.Height) _parentRect = _parent.Visible ? RectangleToScreen(_parent.DisplayRectangle) : (Rectangle)_parent.Host.CallFunction2("getmainformrect");

            StartPosition = FormStartPosition.Manual;
            // Centers on the area with integer division. For example, an area at (100, 50) sized
            // 800 by 600 has Right 900 and Bottom 650; a 605 by 445 form then gets x = 900 - 400 -
            // 302 = 198 and y = 650 - 300 - 222 = 128.
            Location = new Point(area.Right - (area.Width / 2) - (Width / 2), area.Bottom - (area.Height / 2) - (Height / 2));
        }

        public StreamPopup(string url, ChannelProps parent, PreBroadcastParams pbparams, List<LiveVideo> liveVideos, string postAs2)
        {
            InitializeComponent();
            // When shown in the designer the form stops here, so no fields are set and no host
            // calls are made.
            if (DesignMode) return;

            _url = url;
            _parent = parent as FacebookLiveProps;
            // Every search, lookup, save and delete in this form goes through this auth object.
            _auth = _parent.oauth;

            _mode = pbparams.mode;

            // Only prestream mode centers on the mixer. The host returns an object that must unbox
            // to a Rectangle, or this cast throws.
            _parentRect = _mode == MODE_PRESTREAM ? (Rectangle)_parent.Host.CallFunction2("GetMixerRect") : Rectangle.Empty;

            _pbparams = pbparams;
            _liveVideos = liveVideos;
            _postAs2 = postAs2;

            CefForm.DevDebug = StaticClass.DevDebug;
        }

        /// <summary>
        /// Never set to true here, so SetInitSize always assigns ClientSize directly instead of
        /// using the base class's sizing.
        /// </summary>
        bool doScaling = false;

        internal void Init(StartStreamArgs args)
        {
            // The starting client size, 605 by 445. The page can change it later through
            // dialog-resized.
            SetInitSize(605, 445);
            this.args = args;
            // Loads _url, which was set in the constructor. OnLoadEnd then pushes the initial data
            // to the page.
            Navigate();
        }

        public override void SetInitSize(int clientWidth, int clientHeight)
        {
            if (doScaling)
            {
                base.SetInitSize(clientWidth, clientHeight);
            }
            else
            {
                ClientSize = new Size(clientWidth, clientHeight);
            }
        }

        /// <summary>
        /// Runs after every page load, but it sends the language and the initial parameters only
        /// while firstLoadEnd is still true.
        /// </summary>
        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);

            if (!firstLoadEnd) return;

            string lngFile = "prestream_dialog_chrome";
            string pgwideLang = Localize.Localizer.CultureJS;
            // The host returns the language file contents for the page's culture code. All three
            // values are URL-escaped into a single query string.
            string lng = (string)_parent.Host.CallFunction2("getlanguage", lngFile, pgwideLang);
            this.ProcessJSCallback("set-language-file", string.Format("value={0}&name={1}&code={2}",
                Utils.SafeEscapeDataString(lng),
                Utils.SafeEscapeDataString(lngFile),
                Utils.SafeEscapeDataString(pgwideLang)), DevDebug);


            // Literal percent signs become "%25" first, the text is then JavaScript-string
            // encoded, and finally it is escaped. These encoded forms stay in _pbparams until a
            // save overwrites them.
            _pbparams.title = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(_pbparams.title.Replace("%", "%25")));
            _pbparams.description = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(_pbparams.description.Replace("%", "%25")));

            // Rebuilds the place map from the stored place id with a single lookup. If the lookup
            // finds nothing, the map stays empty and the page shows no place.
            _pbparams.checkinObj.Clear();
            FacebookSearchResult result = null;
            if (!string.IsNullOrEmpty(_pbparams.checkin))
            {
                result = _auth.SearchById(_pbparams.checkin, "checkin");
                if (result != null)
                {
                    _pbparams.checkinObj.Add(result.id, HttpUtility.JavaScriptStringEncode(result.name));
                }
            }

            _pbparams.tagsObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.tags))
            {
                // The stored tags are a comma-separated id list, and each id needs its own search.
                // Commas inside names become "&#44;" so that the page can still split on commas.
                foreach (string id in _pbparams.tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result = _auth.SearchById(id, "tag");
                    if (result != null)
                    {
                        _pbparams.tagsObj.Add(result.id, HttpUtility.JavaScriptStringEncode(result.name.Replace(",", "&#44;")));
                    }
                }
            }

            _pbparams.locationsObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.locations))
            {
                foreach (string item in _pbparams.locations.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The first use of CountriesList fetches and caches the country list. Codes
                    // match regardless of case, and unknown codes are dropped without error.
                    FacebookCountry country = CountriesList.data.Find(x => string.Equals(x.country_code, item, StringComparison.InvariantCultureIgnoreCase));
                    if (country != null)
                    {
                        _pbparams.locationsObj.Add(country.country_code, HttpUtility.JavaScriptStringEncode(country.name.Replace(",", "&#44;")));
                    }
                }
            }

            // The whole parameter object, including the maps built above, goes to the page as
            // JSON.
            string json = new JavaScriptSerializer().Serialize(_pbparams);
            this.ProcessJSCallback("show-prestream-dialog", json);

            // Fires once after 200 ms; an Infinite period means it never repeats.
            firstLoadDelayTimer = new System.Threading.Timer(new System.Threading.TimerCallback(firstLoadDelayTimerCallback), null, 200, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread, because it is driven by System.Threading.Timer. It centers
        /// only in prestream mode, on the form's thread, and then ends first-load handling.
        /// </summary>
        private void firstLoadDelayTimerCallback(object state)
        {
            if (_mode == MODE_PRESTREAM) frmEx.InvokeIfRequired(this, () => this.CenterToArea(_parentRect));
            firstLoadEnd = false;

            firstLoadDelayTimer.Dispose();
            firstLoadDelayTimer = null;
        }

        /// <summary>
        /// Fetched lazily with an empty query and cached for the life of the form. A null result is
        /// requested again on the next access.
        /// </summary>
        public FacebookCountries CountriesList
        {
            get
            {
                if (countriesList == null)
                {
                    countriesList = this._auth.CountryLookup(string.Empty);
                }
                return countriesList;
            }
        }

        /// <summary>
        /// Every param is a URL query string that the page builds. Method names not listed below
        /// are left to the base class.
        /// </summary>
        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            base.ProcessJSCall(methodName, callback, param);

            switch (methodName)
            {
                case "dialog-resized":
                    {
                        // int.Parse throws if the page leaves out the width or height or sends a
                        // value that is not a number.
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        string height = queryString["height"];
                        string width = queryString["width"];

                        this.Width = int.Parse(width);
                        this.Height = int.Parse(height);
                        if (_mode == MODE_PRESTREAM) this.CenterToArea(_parentRect);
                        // The browser surface is resized after the form has moved, so that it
                        // matches the new form size.
                        this.CefResize(this.Width, this.Height, false, false);
                    }
                    break;

                case "close-dialog":
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    // Tells the code that started this dialog that the stream start was canceled.
                    args.Cancel = true;

                    frmEx.BeginInvokeIfRequired(this, this.Close);
                    break;
                case "start-broadcast":
                    {
                        // An anonymous type is read-only, so the prompt below replaces the whole
                        // object to change the answer.
                        var proceed = new { proceed = true };
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        _pbparams.id = queryString["id"];
                        // An id that is empty or "0" means the broadcast is not tied to a saved
                        // video, so no prompts are shown.
                        if (!string.IsNullOrEmpty(_pbparams.id) && _pbparams.id != "0")
                        {
                            // A start request without a date unlinks the saved video by clearing
                            // id, so the broadcast is treated as new.
                            if (queryString["date"] != null)
                            {
                                LiveVideo selectedLiveData = selectedLive;
                                // Only videos whose status begins with SCHEDULED are checked; any
                                // other saved video starts without a prompt.
                                if (selectedLiveData != null && selectedLiveData.status.StartsWith("SCHEDULED"))
                                {
                                    string message;
                                    TimeSpan timeToGo = selectedLiveData.PlannedStartFromNow;
                                    string liveType = queryString["status"];
                                    bool isManualMode = false;
                                    bool isLiveNow = true;
                                    // A status of "manual" gives manual true and live false,
                                    // "live" gives the reverse, and any other value gives both
                                    // false. A missing status keeps the defaults: not manual, live
                                    // now.
                                    if (!string.IsNullOrEmpty(liveType))
                                    {
                                        isManualMode = liveType.Equals("manual");
                                        isLiveNow = liveType.Equals("live");
                                    }
                                    // Asking for manual start on a video that was not set up for
                                    // it shows a warning. Asking to go live on a scheduled video
                                    // that is neither manual nor live-but-waiting shows the time
                                    // left instead.
                                    if (isManualMode && !selectedLiveData.is_manual_mode)
                                    {
                                        message = _parent.GetLocalizedText("msgManualStartWarning");
                                    }
                                    else if (isLiveNow && !(selectedLiveData.is_manual_mode || selectedLiveData.IsLiveButWaiting))
                                    {
                                        message = string.Format(_parent.GetLocalizedText("msgStartScheduledLiveAnyway"), timeToGo.ToLocalizedString(Localize.Localizer, false));
                                    }
                                    else
                                    {
                                        message = string.Empty;
                                    }
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        frmEx.InvokeIfRequired2(this, () =>
                                        {
                                            // The default button is No, so pressing Enter does not
                                            // start the broadcast.
                                            proceed = new { proceed = DialogResult.Yes == frmMessageBox.Show(
                                                    this,
                                                    message,
                                                    _parent.Text,
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Question,
                                                    MessageBoxDefaultButton.Button2) };
                                        });
                                    }

                                    // The manual and live-now flags are stored only when the user
                                    // accepts or no prompt was needed.
                                    if (proceed.proceed)
                                    {
                                        _pbparams.isManualMode = isManualMode;
                                        _pbparams.isLiveNow = isLiveNow;
                                    }
                                }
                            }
                            else
                            {
                                _pbparams.id = null;
                            }
                        }

                        // If the user answers No, nothing is stored and the dialog stays open.
                        if (proceed.proceed)
                        {
                            this.returnParams = param;

                            // selectedLive is handed over only when an id remains, so a new or
                            // unlinked broadcast carries no saved video.
                            if (!string.IsNullOrEmpty(_pbparams.id)) _pbparams.selectedLive = selectedLive;

                            _pbparams.startBroadcast = true;
                            DialogResult = System.Windows.Forms.DialogResult.OK;
                            frmEx.BeginInvokeIfRequired(this, this.Close);
                        }
                    }
                    break;
                case "save-broadcast":
                    {
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        _pbparams.id = queryString["id"];
                        // An empty id means the page is creating a new saved video rather than
                        // editing one.
                        bool isNew = string.IsNullOrEmpty(_pbparams.id);

                        // Raw query values replace the escaped text set in OnLoadEnd, so these
                        // fields are unescaped from here on.
                        _pbparams.title = queryString["title"];
                        _pbparams.description = queryString["description"];
                        _pbparams.checkin = queryString["checkin"];
                        _pbparams.privacy = queryString["privacy"];
                        _pbparams.tags = queryString["tags"];
                        _pbparams.livesupport = queryString["livesupport"] == "true";
                        _pbparams.type = queryString["type"];
                        _pbparams.restriction = queryString["restriction"] == "true";
                        _pbparams.age_minimum = queryString["age_minimum"];
                        _pbparams.age_maximum = queryString["age_maximum"];

                        _pbparams.scheduledDate = queryString["date"];
                        _pbparams.scheduledTime = queryString["time"];

                        // A gender that is missing or not a number sets gender to 0.
                        int.TryParse(queryString["gender"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out _pbparams.gender);
                        _pbparams.locations = queryString["locations"];

                        DateTime scheduledDateTime;
                        // The date and time are parsed with the current culture as local time,
                        // converted to UTC and then to a Unix timestamp. A successful parse forces
                        // the type to "scheduled"; a failed parse leaves planned_start_time
                        // unchanged.
                        if (DateTime.TryParse(queryString["date"] + ' ' + queryString["time"], out scheduledDateTime))
                        {
                            _pbparams.planned_start_time = (int)ApiBase.Utility.DateTimeToUnixTimeStamp(scheduledDateTime.ToUniversalTime());
                            _pbparams.type = "scheduled";
                        }

                        // A null planned start is written as 0 in the returned query string.
                        this.returnParams = param + string.Format("&planned_start_time={0}", _pbparams.planned_start_time ?? 0);

                        // The copy receives the image and saveLiveVideo; in prestream mode, where the
                        // caller posts _pbparams itself, _pbparams gets them too.
                        PreBroadcastParams pbparams = _pbparams.Clone() as PreBroadcastParams;

                        pbparams.customProfileImage = customProfileImage == null ? null : new MultipartFormPost.FileParameter(BriviRa.Quamelix.AddinFramework.Utils.ImageToBytes(customProfileImage), imageFilename, imageMimeType);
                        pbparams.saveLiveVideo = true;

                        // In manage mode the video is posted immediately and the dialog stays
                        // open. In prestream mode the dialog just closes and leaves the posting to
                        // its caller.
                        if (_mode == MODE_MANAGE)
                        {
                            // The form is disabled while the post runs. The finally block enables
                            // it again and tells the page the save has finished, whether it
                            // succeeded or not.
                            frmEx.InvokeIfRequired(this, () => this.Enabled = false);

                            try
                            {
                                _auth.LiveVideoId = _pbparams.id;
                                // For a new video selectedLive is cleared, so the post creates a
                                // new video; otherwise the selected video is passed on to be
                                // updated.
                                _auth.liveVideo = isNew ? (selectedLive = null) : selectedLive;
                                if (selectedLive != null)
                                {
                                    selectedLive.title = _pbparams.title;
                                    selectedLive.description = _pbparams.description;
                                    // Only a change in the continuous setting touches
                                    // seconds_left. Turning it on sets int.MaxValue, the value
                                    // live-video-lookup reads as continuous. Turning it off on a
                                    // continuous video lowers the value by one, to int.MaxValue -
                                    // 1.
                                    if (selectedLive.IsContinuous != _pbparams.livesupport)
                                        selectedLive.seconds_left = _pbparams.livesupport ? int.MaxValue : (selectedLive.IsContinuous ? selectedLive.seconds_left - 1 : selectedLive.seconds_left);
                                    // Written in the sortable "s" pattern in UTC with "+0000"
                                    // appended.
                                    selectedLive.planned_start_time = string.Format("{0:s}+0000", scheduledDateTime.ToUniversalTime());
                                }
                                if (_auth.PostLiveVideo(args, pbparams, true, _postAs2))
                                {
                                    // The second copy drops members the page does not need. A new
                                    // video also takes the id that the post assigned and starts a
                                    // fresh saved-label map.
                                    pbparams = pbparams.Clone() as PreBroadcastParams;
                                    pbparams.livesupportObj = null;
                                    pbparams.mode = null;
                                    pbparams.isNew = isNew;
                                    pbparams.customProfileImage = null;

                                    LiveVideo liveVideo = _auth.liveVideo;
                                    if (isNew)
                                    {
                                        pbparams.id = liveVideo.id;
                                        pbparams.savedScheduledLive = new Dictionary<string, string>();
                                    }

                                    // User data is saved before the title and description are
                                    // escaped below, so the stored values are raw.
                                    _auth.SaveUserData(pbparams, false);

                                    // The label shows the planned start in the general "G" format,
                                    // followed by " - title" only when the video has a title.
                                    pbparams.savedScheduledLive[liveVideo.id] = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(
                                        string.Format(_parent.GetLocalizedText("ScheduledLiveTextTemplate"),
                                        liveVideo.PlannedStartDateTime.ToString("G"),
                                        (string.IsNullOrEmpty(liveVideo.title) ? string.Empty : " - " + liveVideo.title)
                                            )));
                                    pbparams.title = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(pbparams.title));
                                    pbparams.description = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(pbparams.description));
                                    // Caches the current image under the saved id even when no
                                    // image was chosen, so a later lookup gets empty values.
                                    customProfileImages[liveVideo.id] = new FbLiveImage() { MimeType = imageMimeType, Base64String = imageBase64String };
                                    string json = new JavaScriptSerializer().Serialize(pbparams);
                                    this.ProcessJSCallback("set-facebook-live-details", json);
                                    // The listener receives exactly the JSON just sent to this
                                    // page.
                                    FireOnLiveVideoSaved(liveVideo, json);
                                }
                            }
                            catch (ApiException ex)
                            {
                                // Only ApiException is shown to the user; any other exception
                                // passes out of the handler.
                                _parent.ShowError(ex.Message, this);
                            }
                            finally
                            {
                                frmEx.InvokeIfRequired(this, () => this.Enabled = true);
                                ProcessJSCallback("create-scheduled-live-callback", "");
                            }
                        }
                        else if (_pbparams.mode == MODE_PRESTREAM)
                        {
                            // Prestream mode closes with OK without posting. The caller reads the
                            // updated _pbparams and returnParams.
                            _pbparams.customProfileImage = pbparams.customProfileImage;
                            _pbparams.saveLiveVideo = true;
                            DialogResult = System.Windows.Forms.DialogResult.OK;
                            frmEx.BeginInvokeIfRequired(this, this.Close);
                        }
                    }
                    break;
                case "country-lookup":
                    {
                        string json = string.Empty;
                        Dictionary<string, string> result = new Dictionary<string, string>();
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        string q = queryString["q"];
                        if (!string.IsNullOrEmpty(q))
                        {
                            // Codes already chosen, listed in "values", are left out of the
                            // suggestions.
                            List<string> countryCodes = new List<string>((queryString["values"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                            result = CountriesList.data.Where(d =>
                                {
                                    // A country matches if its code starts with the query or its
                                    // name contains it, ignoring case. For example, "de" matches
                                    // the code DE and the name Bangladesh.
                                    return !countryCodes.Contains(d.country_code)
                                        && (d.country_code.StartsWith(q, StringComparison.InvariantCultureIgnoreCase)
                                        || d.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
                                })
                                            .OrderBy(d => d.name)
                                            .ToDictionary(x => x.country_code, x => HttpUtility.HtmlEncode(x.name.Replace(",", "&#44;")));
                        }
                        json = new JavaScriptSerializer().Serialize(
                            new CallbackJson() { value = result }
                        );
                        ProcessJSCallback("country-lookup-callback", json);
                    }
                    break;
                case "content-lookup":
                    {
                        string json = null;
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        string q = queryString["q"];
                        // The fixed id "6014257998345" is always added to the already-chosen ids,
                        // so it is never suggested.
                        List<string> ids = new List<string>(string.Format("{0},{1}", queryString["values"], "6014257998345").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        // The query is passed on even when it is empty. A null result sends no
                        // callback at all.
                        FacebookSearchResults items = _auth.ContentTagLookup(q);
                        if (items != null)
                        {
                            json = new JavaScriptSerializer().Serialize(
                                new CallbackJson()
                                {
                                    value = items.data.Where(d =>
                                        {
                                            return !ids.Contains(d.id);
                                        }).OrderBy(d => d.name).ToDictionary(x => x.id, x => HttpUtility.HtmlEncode(x.name.Replace(",", "&#44;")))
                                }
                            );
                            ProcessJSCallback("content-lookup-callback", json);
                        }
                    }
                    break;
                case "place-lookup":
                    {
                        string json = null;
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        string q = queryString["q"];
                        // Place results are neither filtered nor comma-escaped, only sorted by
                        // name and HTML-encoded.
                        FacebookSearchResults items = _auth.PlaceTagLookup(q);
                        if (items != null)
                        {
                            json = new JavaScriptSerializer().Serialize(
                                new CallbackJson()
                                {
                                    value = items.data.OrderBy(d => d.name).ToDictionary(x => x.id, x => HttpUtility.HtmlEncode(x.name))
                                }
                            );
                            ProcessJSCallback("place-lookup-callback", json);
                        }
                    }
                    break;

                case "link-clicked":
                    NameValueCollection linkQueryString = HttpUtility.ParseQueryString(param);
                    string url = linkQueryString["url"];
                    Uri linkUri;
                    // Only absolute http or https addresses are opened with the system shell;
                    // anything else is ignored.
                    if (Uri.TryCreate(url, UriKind.Absolute, out linkUri)
                        && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "live-video-lookup":
                    {
                        string json = String.Empty;
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        string videoId = queryString["value"];
                        // "value" is passed to GetLiveVideo as is. A null result sends an empty
                        // string to the page.
                        LiveVideo lv = _auth.GetLiveVideo(videoId, false);
                        if (lv != null)
                        {
                            // This is the same object as _pbparams, not a copy, so every
                            // assignment below changes the shared state.
                            PreBroadcastParams pbp = _pbparams;
                            pbp.title = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(lv.title.Replace("%", "%25")));
                            pbp.description = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(lv.description.Replace("%", "%25")));

                            pbp.checkinObj.Clear();
                            if (lv.video.place != null)
                            {
                                pbp.checkin = lv.video.place.id;
                                pbp.checkinObj.Add(lv.video.place.id, HttpUtility.JavaScriptStringEncode(lv.video.place.name));
                            }

                            pbp.tags = string.Empty;
                            pbp.tagsObj.Clear();
                            if (lv.video.content_tags != null && lv.video.content_tags.Count > 0)
                            {
                                StringBuilder tags = new StringBuilder();
                                foreach (string id in lv.video.content_tags)
                                {
                                    // The fixed id excluded in content-lookup is also skipped
                                    // here. The tag list is rebuilt from the ids that the lookup
                                    // actually found.
                                    if (id != "6014257998345")
                                    {
                                        FacebookSearchResult result = _auth.SearchById(id, "tag");
                                        if (result != null)
                                        {
                                            pbp.tagsObj.Add(result.id, HttpUtility.JavaScriptStringEncode(result.name.Replace(",", "&#44;")));
                                            tags.AppendFormat("{0}{1}", tags.Length > 0 ? "," : string.Empty, result.id);
                                        }
                                    }
                                }
                                pbp.tags = tags.ToString();
                            }
                            pbp.privacy = lv.video.privacy.value;

                            pbp.isUserWall = false;
                            pbp.isPageWall = false;
                            // The wall flags are read from the channel's "live_video_post_as"
                            // setting. When the poster is the default target, it counts as the
                            // user's wall if it matches the user id and as a page wall otherwise;
                            // in every other case both flags stay false.
                            string channelPostAs = _auth.Channel.GetRtmpConfig("live_video_post_as");
                            _auth.ReadPostAsValues(channelPostAs, out string asWho, out PostOnEnum postOn, out string defaultPostId);
                            if (asWho == defaultPostId)
                            {
                                if (_auth.UserId == asWho)
                                {
                                    pbp.isUserWall = true;
                                } else
                                {
                                    pbp.isPageWall = true;
                                }
                            }

                            // A seconds_left of int.MaxValue marks a continuous video, which also
                            // sets the type.
                            pbp.livesupport = lv.seconds_left == int.MaxValue;
                            if (pbp.livesupport) pbp.type = "continuous";

                            json = new JavaScriptSerializer().Serialize(pbp);
                        }

                        ProcessJSCallback("live-video-lookup-callback", json);
                    }
                    break;
                case "get-facebook-live-details":
                    {
                        string json = string.Empty;
                        NameValueCollection queryString = HttpUtility.ParseQueryString(param);
                        _pbparams.id = queryString["value"];
                        // "value" is either the id of a known video or, when no video matches, a
                        // time in milliseconds.
                        selectedLive = _liveVideos != null ? _liveVideos.Find(v2 => v2.id == _pbparams.id) : null;
                        if (selectedLive != null)
                        {
                            if (selectedLive.IsScheduled)
                            {
                                _pbparams.type = "scheduled";
                                _pbparams.scheduledDate = selectedLive.PlannedStartDateTime.ToString("yyyy-MM-dd");
                                _pbparams.scheduledTime = selectedLive.PlannedStartDateTime.ToString("HH:mm");
                            }
                            // Continuous wins over scheduled when a video is both.
                            if (selectedLive.IsContinuous) _pbparams.type = "continuous";
                        }
                        else
                        {
                            long plannedStartMs;
                            long.TryParse(queryString["value"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out plannedStartMs);
                            // Milliseconds become seconds with integer division, for example 90000
                            // becomes 90. A value that does not parse gives 0.
                            _pbparams.planned_start_time = (int) (plannedStartMs / 1000);
                        }
                        // The copy leaves out the saved labels, the livesupport object and the
                        // mode before it is sent to the page.
                        PreBroadcastParams pb = (PreBroadcastParams)_pbparams.Clone();
                        pb.savedScheduledLive = null;
                        pb.livesupportObj = null;
                        pb.mode = null;

                        if (selectedLive != null)
                        {
                            pb.description = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(selectedLive.description));
                            pb.livesupport = selectedLive.IsContinuous;
                            pb.title = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(selectedLive.title));
                            Video video = selectedLive.video;
                            if (video != null)
                            {
                                // The video's tag ids are joined with commas and then looked up
                                // one by one. Only the tags that are found appear by name on the
                                // page.
                                pb.tags = video.content_tags == null ? null : string.Join(",", video.content_tags.ToArray());
                                pb.tagsObj.Clear();
                                if (!string.IsNullOrEmpty(pb.tags))
                                {
                                    string[] tags = pb.tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string id in tags)
                                    {
                                        FacebookSearchResult result = _auth.SearchById(id, "tag");
                                        if (result != null)
                                        {
                                            pb.tagsObj.Add(result.id, HttpUtility.JavaScriptStringEncode(result.name.Replace(",", "&#44;")));
                                        }
                                    }
                                }
                                pb.checkin = video.place == null ? null : video.place.id;
                                pb.checkinObj.Clear();
                                if (!string.IsNullOrEmpty(pb.checkin))
                                {
                                    FacebookSearchResult result = _auth.SearchById(pb.checkin, "checkin");
                                    if (result != null)
                                    {
                                        pb.checkinObj.Add(result.id, HttpUtility.JavaScriptStringEncode(result.name));
                                    }
                                }
                                // A video without privacy data sends a null privacy value.
                                pb.privacy = video.privacy == null ? null : video.privacy.value;
                            }
                        }

                        json = new JavaScriptSerializer().Serialize(pb);
                        this.ProcessJSCallback("set-facebook-live-details", json);
                        FbLiveImage image = null;
                        // A video with no cached image sends an empty value, which clears the
                        // page's picture.
                        customProfileImages.TryGetValue(pb.id, out image);
                        this.SetFbLiveImageJs(image);
                    }
                    break;
                case "delete-saved-live":
                    {
                        string idForDeletion = HttpUtility.ParseQueryString(param)["value"];
                        // Leaves the method without any callback when no id is given.
                        if (string.IsNullOrEmpty(idForDeletion)) return;

                        // The video to delete is looked up in the list by its id and becomes
                        // selectedLive.
                        LiveVideo live = _liveVideos != null ? (selectedLive = _liveVideos.Find(v => v.id == idForDeletion)) : null;
                        if (live != null)
                        {
                            bool delete = false;
                            // Only scheduled, live-but-waiting and continuous-live videos ask for
                            // confirmation. For any other state delete stays false and nothing
                            // happens.
                            if (selectedLive.IsScheduled || selectedLive.IsLiveButWaiting)
                            {
                                frmEx.InvokeIfRequired2(this, () =>
                                {
                                    delete = DialogResult.Yes == frmMessageBox.Show(
                                    this,
                                    _parent.GetLocalizedText("msgConfirmDeleteScheduledLive"),
                                    args.Channel.DisplayName,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button2);
                                });
                            }
                            else if (selectedLive.IsContinuousAndLive)
                            {
                                frmEx.InvokeIfRequired2(this, () =>
                                {
                                    delete = DialogResult.Yes == frmMessageBox.Show(
                                    this,
                                    _parent.GetLocalizedText("msgConfirmEndContinuouLive"),
                                    args.Channel.DisplayName,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button2);
                                });
                            }
                            if (delete)
                            {
                                // Only when the delete succeeds is the video removed from the
                                // shared list, and the page callback and the event follow.
                                if (_auth.DeleteLiveVideo(idForDeletion))
                                {
                                    _liveVideos.Remove(selectedLive);
                                    this.ProcessJSCallback("delete-saved-live-callback", "value=" + idForDeletion);
                                    FireOnLiveVideoDeleted(idForDeletion);
                                }
                            }
                        }
                    }
                    break;
                case "upload-image-clicked":
                    // The previous image is disposed and the page's picture cleared before
                    // browsing, so canceling the file dialog leaves no image.
                    SetFbLiveImageJs(null, null);
                    if (customProfileImage != null) customProfileImage.Dispose();
                    customProfileImage = null;
                    imageBase64String = null;
                    frmEx.InvokeIfRequired2(this, () =>
                    {
                        // The file dialog is owned by the host's main form that the host returns.
                        IWin32Window dialogOwner = (IWin32Window)_parent.Host.CallFunction2("getmainform");
                        imageFilename = BriviRa.Quamelix.AddinFramework.Utils.BrowseForImageFilename(dialogOwner, null, "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG");
                    });
                    if (!string.IsNullOrEmpty(imageFilename))
                    {
                        try
                        {
                            customProfileImage = Image.FromFile(imageFilename);
                            // The loaded image is reduced to 100 by 100; the MIME type and base64
                            // text are taken from this reduced copy.
                            customProfileImage = customProfileImage.ResizeImage(new Size(100, 100), true);
                            imageMimeType = customProfileImage.GetMimeType();
                            // The base64 text is kept so the next manage-mode save can cache it
                            // under the saved video's id.
                            imageBase64String = BriviRa.Quamelix.AddinFramework.Classes.Base64.ToBase64String(customProfileImage);
                            SetFbLiveImageJs(imageBase64String, imageMimeType);
                        }
                        catch (Exception ex)
                        {
                            (ex.ToString()).WriteToDebugView("devdebug");
                            _parent.ShowError(_parent.GetLocalizedText("msgImageNotLoaded"), this);
                        }
                    }
                    break;
                case "delete-image-clicked":
                    // The page picture is cleared first, then the image and its base64 text.
                    SetFbLiveImageJs(null, null);
                    if (customProfileImage != null) customProfileImage.Dispose();
                    customProfileImage = null;
                    imageBase64String = null;
                    break;
                case "manage-scheduled-button-clicked":
                    {
                        // Opens a nested manage-mode dialog through _auth, with cloned args and
                        // this form as its owner.
                        StartStreamArgs args = this.args.Clone();
                        _auth.ReadPostAsValues(_postAs2, out string asWho, out PostOnEnum postOn, out string defaultPostId);
                        LiveVideoEventHandler onLiveSaved = null;
                        LiveVideoEventHandler onLiveDeleted = null;
                        onLiveSaved = (sender_, e_) =>
                        {
                            // A saved video that is not yet in the list is added and selected; a
                            // known one is only selected. The JSON is passed to this page
                            // unchanged.
                            LiveVideo live = _liveVideos.Find(v2 => v2.id == e_.LiveVideo.id);
                            if (live == null) _liveVideos.Add(selectedLive = e_.LiveVideo);
                            else selectedLive = e_.LiveVideo;
                            this.ProcessJSCallback("set-facebook-live-details", e_.Json);
                        };
                        onLiveDeleted = (sender_, e_) =>
                        {
                            this.ProcessJSCallback("delete-saved-live-callback", "value=" + e_.VideoId);
                        };
                        _auth.ShowPreBroadcastDialog(args, MODE_MANAGE, _postAs2, this, null, asWho, postOn, defaultPostId, onLiveSaved, onLiveDeleted);
                    }
                    break;
            }
        }

        private void FireOnLiveVideoDeleted(string idDeleted)
        {
            LiveVideoEventHandler handler;
            // The delegate is copied before the null check, so a handler removed in between cannot
            // cause a call on null.
            if ((handler = this.LiveVideoDeleted) != null) handler(this, new LiveVideoEventArgs() { VideoId = idDeleted });
        }

        private void FireOnLiveVideoSaved(LiveVideo liveVideo, string json)
        {
            LiveVideoEventHandler handler;
            if ((handler = this.LiveVideoSaved) != null) handler(this, new LiveVideoEventArgs() { Json = json, LiveVideo = liveVideo });
        }

        private void SetFbLiveImageJs(FbLiveImage image)
        {
            // A null image clears the page's picture.
            if (image == null) SetFbLiveImageJs(null, null);
            else SetFbLiveImageJs(image.Base64String, image.MimeType);
        }

        private void SetFbLiveImageJs(string base64data, string mimeType)
        {
            // Sends "value=data:<mime>;base64,<escaped data>", or an empty string when there is no
            // data, which clears the picture.
            this.ProcessJSCallback("set-fb-live-image", string.IsNullOrEmpty(base64data) ? "" :
                string.Format("value=data:{0};base64,{1}", mimeType, Utils.SafeEscapeDataString(base64data)));
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components and the uploaded image are disposed here; the timer is not
            // touched.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && customProfileImage != null) customProfileImage.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup for a borderless form with no taskbar button. Init replaces the size set
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StreamPopup));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamPopup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Facebook Live Video settings";
            this.ResumeLayout(false);
        }

    }
}
