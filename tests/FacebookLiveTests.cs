/*
 * Tests the FacebookLive add-in end to end through an AddinHost, its WinForms dialogs and the
 * StandIn server, whose facebook/graph paths answer like the Graph API and whose _admin paths let
 * a test read or change the server's records directly. Helpers drive forms by control name and
 * answer the pre-broadcast StreamPopup by simulating its JavaScript calls. A broadcast test calls
 * Start, which registers the popup handler before the broadcast begins. It then calls Poll, which
 * waits for the monitor's own first poll before running one by hand. State that outlives a test
 * sits in environment variables, in a static field of FacebookLiveAuth and on the server, and
 * Dispose resets all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using FacebookLive;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor and Dispose bracket every
    /// single test, and the host field is never shared between tests.
    /// </summary>
    public class FacebookLiveTests : TestSupport
    {
        /// <summary>
        /// Access tokens checked by the StandIn server. The tests pair the first with user 1001 and
        /// the second with page 2003, and a token sent for the other target is not expected to
        /// work.
        /// </summary>
        private const string AnnaToken = "fb-user-1001-7c1e92a4";
        private const string ChoirToken = "fb-page-2003-5b8e4d31";
        /// <summary>
        /// Made once per test. Tests that need to see what was saved call NewHost again so that the
        /// channels are loaded afresh rather than read from this instance.
        /// </summary>
        private readonly AddinHost host;

        public FacebookLiveTests()
        {
            // Fails at once when the StandIn server is not running, instead of letting every later
            // HTTP call fail one by one.
            Assert.NotNull(StandIn.Server);
            // Set before the host is made. OkStopsWithTheMessageOfWhatIsMissing formats its
            // expected messages with the same 20, and string.Format ignores the extra argument for
            // messages that have no placeholder.
            Environment.SetEnvironmentVariable("MINFRIENDSCOUNTFORSTREAM", "20");
            host = NewHost();
        }

        public override void Dispose()
        {
            // Clears the server's Facebook data first, so videos, permissions and the signed-in
            // user from this test are gone before the next one.
            StandIn.Post("_admin/facebook/reset");
            // Unsets FBUSERTMPS and clears the static field, so the rtmps case of one theory row
            // does not leak into later tests.
            UseRtmps(false);
            // Removes the short ad-break countdown that LiveChoirBroadcast sets.
            Environment.SetEnvironmentVariable("FBLIVEADBREAKCOUNTDOWN", null);
            base.Dispose();
        }

        private ChannelProps Open(Channel channel = null)
        {
            // With a null channel the form edits a new channel, as the tests that sign in on a
            // fresh form rely on.
            var form = host.CreateForm(typeof(FacebookLiveProps), channel);
            form.Show();
            // Lets the messages queued by Show be handled, so the form's load work has run before
            // the caller reads or clicks its controls.
            Application.DoEvents();
            return form;
        }

        /// <summary>Signs in (or out) with the Authorize label, as the account the stand-in's browser is signed in to.</summary>
        private static void Authorize(Form form, string userId = "1001")
        {
            // The server's browser account must be chosen before the click, because the click's
            // authorization signs in as whoever the server reports. Passing 1002 gives the account
            // that OkStopsWithTheMessageOfWhatIsMissing expects to fail the friends and Post As
            // checks.
            StandIn.Post("_admin/facebook/signed-in?user=" + userId);
            Click(form, "lblAuthorize");
        }

        private static void PostOn(Form form, PostOnEnum postOn)
        {
            // The form reacts to this selection by refilling the Post As combo, which
            // PostOnListsTheMatchingPostAsTargets checks.
            Get<ComboBox>(form, "cboLiveVideoPostOn").SelectedValue = postOn;
        }

        /// <summary>The texts the Post As combo lists.</summary>
        private static List<string> PostAs(Form form)
        {
            // The combo holds KeyValuePair items, and only their display text (Value) is returned,
            // in list order. A signed-out form lists one empty entry.
            return Get<ComboBox>(form, "cboStreamChannel").Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value).ToList();
        }

        /// <summary>Adds a channel through the host: Authorize, then choose (if given), OK. True when saved.</summary>
        private bool AddChannel(Action<Form> choose = null, Action<Form> afterOk = null)
        {
            // Must be registered before EditChannel, which shows the form and returns only once
            // the form has closed.
            WhenShown<FacebookLiveProps>(form =>
            {
                Authorize(form);
                if (choose != null)
                    choose(form);
                Click(form, "btnOK");
                if (afterOk != null)
                    afterOk(form);
                // When OK fails a check, the form stays open and shows a message, so Cancel closes
                // it and EditChannel then returns false.
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            // A null channel makes EditChannel add a new one. The returned bool tells whether it
            // was saved.
            return host.EditChannel(null, typeof(FacebookLiveProps), null);
        }

        private static void Choose(Form form, PostOnEnum postOn, string postAs)
        {
            // Post On goes first because it fills the Post As list that the index below is looked
            // up in.
            PostOn(form, postOn);
            // When the text is not listed, IndexOf gives -1, which leaves the combo with no
            // selection.
            Get<ComboBox>(form, "cboStreamChannel").SelectedIndex = PostAs(form).IndexOf(postAs);
        }

        /// <summary>The ids of the target's live videos at the stand-in.</summary>
        private static IEnumerable<string> VideoIds(string target, string token)
        {
            // JavaScriptSerializer turns the JSON array under "data" into an ArrayList of
            // dictionaries, and each entry's "id" is taken in the order the server lists them.
            using (var client = new WebClient())
                return ((System.Collections.ArrayList)Json(client.DownloadString(StandIn.Server.BaseUrl + "facebook/graph/v2.8/" + target + "/live_videos?access_token=" + token))["data"]).Cast<Dictionary<string, object>>().Select(v => (string)v["id"]).ToList();
        }

        private static string LiveVideosOfAnna()
        {
            // Returns the raw JSON text, so the bandwidth test can check for substrings and for
            // the exact empty answer.
            using (var client = new WebClient())
                return client.DownloadString(StandIn.Server.BaseUrl + "facebook/graph/v2.8/1001/live_videos?access_token=" + AnnaToken);
        }

        /// <summary>A channel posting as the page Old Town Choir, added through the host.</summary>
        private Channel ChoirChannel()
        {
            // The add must succeed, and the host must then hold exactly one channel, or Single
            // throws.
            Assert.True(AddChannel(form => Choose(form, PostOnEnum.PAGE_WALL, "Old Town Choir")));
            return host.Channels.Single().Channel;
        }

        private static Dictionary<string, object> Json(string text)
        {
            // Objects come back as Dictionary<string, object>, and nested arrays as ArrayList.
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(text);
        }

        /// <summary>A live video made at the stand-in on the target with the token and the form's fields; its id.</summary>
        private static string NewVideo(string token, string target, string form)
        {
            // UploadString POSTs the form fields with the token prepended, and the "id" of the
            // created video is read from the JSON answer.
            using (var client = new WebClient())
                return (string)Json(client.UploadString(StandIn.Server.BaseUrl + "facebook/graph/v2.8/" + target + "/live_videos", "access_token=" + token + "&" + form))["id"];
        }

        /// <summary>The stand-in's record of a live video, after it has set what set gives (status, live_views, ...).</summary>
        private static Dictionary<string, object> AtSite(string id, string set = null)
        {
            using (var client = new WebClient())
            {
                // Without set, the record is only read (GET). With set, the same URL is POSTed
                // with an empty body and the changed record comes back.
                var url = StandIn.Server.BaseUrl + "_admin/facebook/live_video?id=" + id + (set == null ? "" : "&" + set);
                return Json(set == null ? client.DownloadString(url) : client.UploadString(url, ""));
            }
        }

        /// <summary>Set when the monitor of the last started broadcast has ended its own first poll.</summary>
        private ManualResetEventSlim firstPolled;

        /// <summary>Starts the channel in the host; page acts on the pre-broadcast dialog.</summary>
        private Broadcast Start(Channel channel, Action<StreamPopup> page)
        {
            // The broadcast gets its own props form for the channel, separate from any form a test
            // has open.
            var broadcast = new Broadcast(host.CreateForm(typeof(FacebookLiveProps), channel), channel);
            // Kept in a local so this broadcast's handler keeps setting its own event even after a
            // later Start replaces the field.
            var polled = firstPolled = new ManualResetEventSlim();
            broadcast.Polled += b => polled.Set();
            // Registered before Start, because Start shows the pre-broadcast dialog and waits on
            // it.
            WhenShown(page);
            broadcast.Start();
            return broadcast;
        }

        /// <summary>A start on a new live video with the title.</summary>
        private Broadcast StartNew(Channel channel, string title, string more = "")
        {
            // The start-broadcast arguments are a URL-encoded form, so the title must already be
            // encoded (+ for space), and more must begin with &.
            var broadcast = Start(channel, popup => popup.SimulateJSCall("start-broadcast", "", "title=" + title + "&privacy=EVERYONE&restriction=false" + more));
            // A failed start would leave no stream name to read, so the error is checked here.
            Assert.Null(broadcast.Error);
            return broadcast;
        }

        private static string VideoId(Broadcast broadcast)
        {
            // The stream name carries the video id before a '?' and a query after it. For
            // "123?s=x" this gives "123".
            return broadcast.Args.StreamName.Split('?')[0];
        }

        /// <summary>The payload of the last callback of that name the page received.</summary>
        private static string Callback(StreamPopup popup, string name)
        {
            // Takes the newest callback of that name, so a repeated request reads its latest
            // answer. It throws when the page never got one.
            return popup.Callbacks.Last(c => c.Key == name).Value;
        }

        private static Dictionary<string, object> Map(object value)
        {
            // The cast throws when the value is not a JSON object.
            return (Dictionary<string, object>)value;
        }

        /// <summary>
        /// One poll of the broadcast's monitor, as the host's timer runs it, once the monitor's own
        /// first poll has ended, so that no two polls overlap; true when it stops the broadcast.
        /// </summary>
        private bool Poll(Broadcast broadcast)
        {
            // Waits up to 10 s for the event set by the most recent Start. Poll is therefore only
            // meant for the last started broadcast.
            Assert.True(firstPolled.Wait(10000));
            // The monitor's private delegate field is invoked directly, fetching the metrics
            // before the status check reads them.
            Get<Action>(broadcast.Monitor, "_fetchChannelMetrics")();
            bool stop;
            // stop comes back true once the monitor decides the video is no longer live.
            broadcast.Monitor.CheckStreamStatus(out stop);
            return stop;
        }

        private static void UseRtmps(bool rtmps)
        {
            // Only "true" or unset is ever written. UseRtmps(false) removes the variable entirely.
            Environment.SetEnvironmentVariable("FBUSERTMPS", rtmps ? "true" : null);
            // Clears the private static useRtmps of FacebookLiveAuth through reflection, so the
            // add-in does not keep a value it read while the variable held a different setting.
            typeof(FacebookLiveProps).Assembly.GetType("FacebookLive.FacebookLiveAuth").GetField("useRtmps", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Picks the file in the next file dialog shown.</summary>
        private static void WhenFileDialogShown(string file)
        {
            // Mono's dialog opens at the Desktop when its last folder is gone, and blocks on a message if that is missing too.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            // Declared first so the lambda can remove itself by name.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Looks for the dialog on each idle turn of the message loop until a visible form
                // titled "Open" appears.
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Open");
                if (dialog == null)
                    return;
                // Unsubscribed before acting, so the file is picked only once even if more idle
                // events follow.
                Application.Idle -= idle;
                // The editable combo is the file name box. Any combo with the DropDownList style
                // (such as a file type list) is skipped.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            };
            Application.Idle += idle;
        }

        /// <summary>A 300 x 200 PNG in the temporary folder; its path.</summary>
        private static string NewImage()
        {
            // A GUID name keeps repeated runs from clashing. Callers delete the file when done.
            var image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new System.Drawing.Bitmap(300, 200))
                bitmap.Save(image);
            return image;
        }

        private static void MouseEnter(Control control)
        {
            // OnMouseEnter is protected, so reflection is the way to raise the event without
            // moving a real mouse.
            typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Checks up to 100 times, 100 ms apart, so about 10 s in all.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            // Asserts one last time, so a condition that turned true during the final sleep still
            // passes.
            Assert.True(condition());
        }

        [Theory]
        [InlineData(false, "rtmp://127.0.0.1/rtmp/")]
        [InlineData(true, "rtmps://127.0.0.1:443/rtmp/")]
        public void StartShowsTheTargetsVideosAndStreamsToANewLiveVideo(bool rtmps, string server)
        {
            // Must run before the channel and broadcast are made, so the add-in reads the chosen
            // scheme.
            UseRtmps(rtmps);
            var channel = ChoirChannel();
            // A scheduled video planned two days ahead, which should appear in the dialog's list
            // of saved scheduled videos.
            var scheduled = NewVideo(ChoirToken, "2003", "title=Choir+rehearsal&status=SCHEDULED_UNPUBLISHED&planned_start_time=" + DateTimeOffset.UtcNow.AddDays(2).ToUnixTimeSeconds());
            // An AMBIENT video that is made LIVE_NOW and then forced to LIVE, as the continuous
            // video listed under livesupportObj.
            var continuous = NewVideo(ChoirToken, "2003", "title=Choir+cam&stream_type=AMBIENT&status=LIVE_NOW");
            AtSite(continuous, "status=LIVE");
            Dictionary<string, object> shown = null;

            var broadcast = Start(channel, popup =>
            {
                // Read inside the handler because the payload is the one the page received when
                // the dialog opened.
                shown = Json(Callback(popup, "show-prestream-dialog"));
                popup.SimulateJSCall("start-broadcast", "", "title=Evening+concert&description=Carols&privacy=EVERYONE&restriction=false");
            });

            Assert.Null(broadcast.Error);
            // List values are URI-escaped, and each ends in " - " plus the video's title after a
            // prefix that is not checked.
            Assert.EndsWith(" - Choir rehearsal", Uri.UnescapeDataString((string)Map(shown["savedScheduledLive"])[scheduled]));
            Assert.EndsWith(" - Choir cam", Uri.UnescapeDataString((string)Map(shown["livesupportObj"])[continuous]));
            var id = VideoId(broadcast);
            // The RTMP URL follows UseRtmps (plain rtmp on the default port, or rtmps on 443), and
            // the share link is built from the page id and the new video's id.
            Assert.Equal(new[] { server, "https://www.facebook.com/2003/videos/" + id + "/" }, new[] { broadcast.Args.RtmpUrl, broadcast.Args.ShareLink });
            // The title and description typed in the dialog are written to the new video, and the
            // start puts it in LIVE_NOW.
            Assert.Equal(new object[] { "Evening concert", "Carols", "LIVE_NOW" }, new[] { AtSite(id)["title"], AtSite(id)["description"], AtSite(id)["status"] });
        }

        [Fact]
        public void StartOnAScheduledVideoUpdatesItAndStreamsToIt()
        {
            // Records every message box text and answers Yes, so the warning about starting early
            // is accepted.
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return DialogResult.Yes;
            };
            var channel = ChoirChannel();
            var scheduled = NewVideo(ChoirToken, "2003", "title=Choir+rehearsal&status=SCHEDULED_UNPUBLISHED&planned_start_time=" + DateTimeOffset.UtcNow.AddDays(2).ToUnixTimeSeconds());

            var broadcast = Start(channel, popup =>
            {
                // Asks for the scheduled video's details first, as the page does when a saved
                // video is picked, before starting on it by id.
                popup.SimulateJSCall("get-facebook-live-details", "", "value=" + scheduled);
                popup.SimulateJSCall("start-broadcast", "", "id=" + scheduled + "&date=&status=live&title=Rehearsal+live&description=Warm-up&privacy=EVERYONE&checkin=110455555555555&tags=6003139266461&restriction=false");
            });

            Assert.Null(broadcast.Error);
            // No new video is made: the stream goes to the scheduled one.
            Assert.Equal(scheduled, VideoId(broadcast));
            // The video is planned 48 h ahead and a few seconds have passed, so the remaining time
            // is shown as 1 d 23 h 59 min. The minutes are cut, not rounded up.
            Assert.Equal(new[] { string.Format(new FacebookLiveProps().GetLocalizedText("msgStartScheduledLiveAnyway"), "1 d 23 h 59 min") }, Messages);
            var video = AtSite(scheduled);
            // The server's record is expected to hold privacy SELF even though EVERYONE was sent,
            // with the place and the first content tag taken from the checkin and tags fields.
            Assert.Equal(new object[] { "Rehearsal live", "Warm-up", "110455555555555", "6003139266461", "SELF", "LIVE_NOW" },
                new[] { video["title"], video["description"], video["place"], ((System.Collections.ArrayList)video["content_tags"])[0], video["privacy"], video["status"] });
        }

        [Theory]
        [InlineData(false, "The live video was saved on Facebook.")]
        [InlineData(true, "The live video was updated on Facebook.")]
        public void SaveSchedulesAVideoWithTheUploadedImageWithoutStreaming(bool existing, string message)
        {
            var channel = ChoirChannel();
            // With existing, an earlier scheduled draft is updated. Otherwise an empty id makes
            // save create a new video.
            var id = existing ? NewVideo(ChoirToken, "2003", "title=Draft&status=SCHEDULED_UNPUBLISHED&planned_start_time=1900000000") : "";
            var image = NewImage();

            var broadcast = Start(channel, popup =>
            {
                // Armed before the upload call, which opens the file dialog and waits on it.
                WhenFileDialogShown(image);
                popup.SimulateJSCall("upload-image-clicked", "", "");
                popup.SimulateJSCall("save-broadcast", "", "id=" + id + "&title=Spring+concert&privacy=EVERYONE&type=scheduled&date=2030-04-06&time=19:30&restriction=false");
            });
            // The image has been uploaded by now, so the temporary file is no longer needed.
            File.Delete(image);

            // Saving ends the start with Cancel set, so nothing is streamed.
            Assert.True(broadcast.Args.Cancel);
            Assert.Null(broadcast.Error);
            Assert.Equal(new[] { message }, Messages);
            // For a new video, Single also checks that the save made exactly one video on the
            // page.
            var video = AtSite(existing ? id : VideoIds("2003", ChoirToken).Single());
            // The date and time fields are read as local time, so the expected value converts them
            // with the machine's UTC offset. The image keeps the PNG content type.
            Assert.Equal(new object[] { "Spring concert", "SCHEDULED_UNPUBLISHED", new DateTimeOffset(new DateTime(2030, 4, 6, 19, 30, 0)).ToUnixTimeSeconds(), "image/png" },
                new[] { video["title"], video["status"], Convert.ToInt64(video["planned_start_time"]), Map(video["image"])["content_type"] });
        }

        [Fact]
        public void ClosingTheDialogCancelsTheStart()
        {
            var channel = ChoirChannel();

            // close-dialog must cancel without an error, and without making any video.
            var broadcast = Start(channel, popup => popup.SimulateJSCall("close-dialog", "", ""));

            Assert.True(broadcast.Args.Cancel);
            Assert.Null(broadcast.Error);
            Assert.Empty(VideoIds("2003", ChoirToken));
        }

        /// <summary>
        /// The three rows end the live state three ways: the status turns to VOD, seconds_left
        /// drops to 0, or the video is deleted.
        /// </summary>
        [Theory]
        [InlineData("status=VOD")]
        [InlineData("seconds_left=0")]
        [InlineData(null)]
        public void WhileLiveTheMonitorShowsViewersAndSecondsLeftAndStopsWhenTheVideoIsNoLongerLive(string end)
        {
            var broadcast = StartNew(ChoirChannel(), "Evening+concert");
            var id = VideoId(broadcast);
            // The video goes live with 42 viewers and 600 seconds left before the first checked
            // poll.
            AtSite(id, "status=LIVE&live_views=42&seconds_left=600");

            // A live video does not stop the broadcast. With only one poll, current and max
            // viewers both equal 42.
            Assert.False(Poll(broadcast));
            Assert.Equal(new[] { 42, 42 }, new[] { broadcast.Monitor.Viewers, broadcast.Monitor.MaxViewers });
            // A second may pass between setting seconds_left and formatting it, so 599 is accepted
            // too.
            Assert.Matches("^(600|599) s left$", broadcast.Monitor.Properties.GetStringProperty("PropSecondsLeft"));

            if (end != null)
                AtSite(id, end);
            else
                using (var client = new WebClient())
                    client.UploadString(StandIn.Server.BaseUrl + "facebook/graph/v2.8/" + id + "?access_token=" + ChoirToken, "DELETE", "");
            Assert.True(Poll(broadcast));
        }

        /// <summary>The Old Town Choir broadcast, live at the stand-in with these viewers and seconds left, after a poll of its monitor.</summary>
        private Broadcast LiveChoirBroadcast(string atSite)
        {
            // Shortens the ad-break countdown. The value 1000 shows as "1 s" in the ad tests, and
            // Dispose removes it again.
            Environment.SetEnvironmentVariable("FBLIVEADBREAKCOUNTDOWN", "1000");
            var broadcast = StartNew(ChoirChannel(), "Evening+concert");
            AtSite(VideoId(broadcast), "status=LIVE&" + atSite);
            // One poll loads the viewers and seconds left that the ad checks use.
            Poll(broadcast);
            return broadcast;
        }

        private static string AdStatus(Broadcast broadcast)
        {
            return broadcast.Monitor.Properties.GetStringProperty("PropAdsStatus");
        }

        [Fact]
        public void TheAdCommandPreparesCountsDownAndPostsTheAdBreak()
        {
            // 500 viewers and 14000 seconds left pass every ad check, so the status starts as
            // ready.
            var broadcast = LiveChoirBroadcast("live_views=500&seconds_left=14000");
            Assert.Equal("Ad break ready.", AdStatus(broadcast));

            // The first command only prepares the break, and the status changes later, so the test
            // waits for it.
            broadcast.RunAd();
            WaitFor(() => AdStatus(broadcast) == "Ad break prepared.");
            // The second command, given once the break is prepared, starts the countdown.
            broadcast.RunAd();
            Assert.Equal("The ad break starts in 1 s.", AdStatus(broadcast));
            WaitFor(() => AdStatus(broadcast).StartsWith("Ad break playing"));

            // The posted ad break is read back from the server: the encoder is expected to drop
            // the stream, and time_offset must fall between 1 and 60000.
            var adBreak = Map(((System.Collections.ArrayList)AtSite(VideoId(broadcast))["ad_breaks"])[0]);
            Assert.Equal("True", adBreak["encoder_drops_live_stream"]);
            Assert.InRange(int.Parse((string)adBreak["time_offset"]), 1, 60000);
            // The broadcast is paused while the ad plays and is stopped at the end so that nothing
            // keeps running.
            Assert.True(broadcast.Paused);
            broadcast.Stop();
        }

        [Fact]
        public void AnAdCommandWhilePreparingGoesBackToReadyWithThePollIntervalInSeconds()
        {
            var broadcast = LiveChoirBroadcast("live_views=500&seconds_left=14000");

            // Two commands in a row: the second arrives while the break is still being prepared.
            broadcast.RunAd();
            broadcast.RunAd();

            Assert.StartsWith("Ad break ready", AdStatus(broadcast));
            // After going back to ready, the countdown shows the 15 s poll interval.
            Assert.Equal(15, broadcast.Monitor.Properties.GetIntegerProperty("PropAdsStatusCountdown"));
            broadcast.Stop();
        }

        [Theory]
        [InlineData("live_views=10&seconds_left=14000", "an ad break needs at least 300 viewers.")]
        [InlineData("live_views=500&seconds_left=14350", "the first ad break is allowed 240 s after the start.")]
        [InlineData("live_views=500&seconds_left=14000&violations=true", "ad breaks are blocked because of policy violations. See https://www.facebook.com/live/ad-breaks/guide.")]
        public void AVideoNotEligibleForAnAdBreakShowsTheReason(string atSite, string reason)
        {
            var broadcast = LiveChoirBroadcast(atSite);

            broadcast.RunAd();

            // The notice joins "No ad break: ", the channel name and the reason.
            Assert.Equal("No ad break: Facebook Live - Old Town Choir: " + reason, host.LastNotice);
            // An ineligible video gets no ad break posted.
            Assert.Empty((System.Collections.ArrayList)AtSite(VideoId(broadcast))["ad_breaks"]);
            broadcast.Stop();
        }

        [Theory]
        [InlineData(false, DialogResult.None, "VOD")]
        [InlineData(true, DialogResult.Yes, "VOD")]
        [InlineData(true, DialogResult.No, "LIVE")]
        public void StopEndsTheLiveVideoAskingFirstForAContinuousOne(bool continuous, DialogResult answer, string status)
        {
            // Records each question and returns the row's answer. The first row never asks, so
            // None is never returned.
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return answer;
            };
            // &livesupport=true starts a continuous video, the only kind that makes Stop ask
            // first.
            var broadcast = StartNew(ChoirChannel(), "Evening+concert", continuous ? "&livesupport=true" : "");
            AtSite(VideoId(broadcast), "status=LIVE");

            broadcast.Stop();

            // Answering No leaves the video LIVE. Otherwise Stop ends it as VOD.
            Assert.Equal(status, AtSite(VideoId(broadcast))["status"]);
            Assert.Equal(continuous ? new[] { "This continuous live video is still live on Facebook. End it there too?" } : new string[0], Messages);
        }

        [Fact]
        public void ManageListsSavesAndDeletesScheduledVideosWithoutStreaming()
        {
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return DialogResult.Yes;
            };
            // A channel posting as user 1001, with no target chosen.
            Assert.True(AddChannel());
            // Two scheduled videos one hour apart, listed by the manage dialog in this order.
            var rehearsal = NewVideo(AnnaToken, "1001", "title=Rehearsal&status=SCHEDULED_UNPUBLISHED&planned_start_time=1900000000");
            var party = NewVideo(AnnaToken, "1001", "title=Party&status=SCHEDULED_UNPUBLISHED&planned_start_time=1900003600");
            StreamPopup manage = null;
            Dictionary<string, object> shown = null, saved = null;

            using (var form = Open(host.Channels.Single().Channel))
            {
                WhenShown<StreamPopup>(popup =>
                {
                    manage = popup;
                    shown = Json(Callback(popup, "show-prestream-dialog"));
                    // Saving from the manage dialog makes a new scheduled video, whose id comes
                    // back in the set-facebook-live-details callback.
                    popup.SimulateJSCall("save-broadcast", "", "title=Spring+concert&privacy=EVERYONE&type=scheduled&date=2030-04-06&time=19:30&restriction=false");
                    saved = Json(Callback(popup, "set-facebook-live-details"));
                    popup.SimulateJSCall("get-facebook-live-details", "", "value=" + rehearsal);
                    // The delete asks first. The message box answer of Yes lets it go ahead, and
                    // the page gets a delete-saved-live-callback.
                    popup.SimulateJSCall("delete-saved-live", "", "value=" + party);
                    popup.SimulateJSCall("close-dialog", "", "");
                });
                Click(form, "btnManageScheduledLiveVideos");
            }

            // The list shown on opening holds both videos, keyed by id, before anything is
            // changed.
            Assert.Equal(new[] { rehearsal, party }, Map(shown["savedScheduledLive"]).Keys);
            Assert.Equal(new[] { "The live video was saved on Facebook.", "Delete this live video from Facebook?" }, Messages);
            Assert.Equal("value=" + party, Callback(manage, "delete-saved-live-callback"));
            // After the delete, the server keeps the first video and the newly saved one, in that
            // order.
            Assert.Equal(new[] { rehearsal, (string)saved["id"] }, VideoIds("1001", AnnaToken));
            // The dialog's private _liveVideos list must match the server's list, so the page's
            // list stays in step with it.
            Assert.Equal(new[] { rehearsal, (string)saved["id"] }, Get<List<LiveVideo>>(manage, "_liveVideos").Select(v => v.id));
            Assert.Equal("SCHEDULED_UNPUBLISHED", AtSite((string)saved["id"])["status"]);
        }

        [Fact]
        public void AVideoSavedInManageAfterTheImageWasRemovedShowsNoImage()
        {
            Assert.True(AddChannel());
            var image = NewImage();
            string shown = null;

            using (var form = Open(host.Channels.Single().Channel))
            {
                WhenShown<StreamPopup>(popup =>
                {
                    WhenFileDialogShown(image);
                    // The image is uploaded and then removed before saving, so the saved video
                    // must have no image.
                    popup.SimulateJSCall("upload-image-clicked", "", "");
                    popup.SimulateJSCall("delete-image-clicked", "", "");
                    popup.SimulateJSCall("save-broadcast", "", "title=Spring+concert&privacy=EVERYONE&type=scheduled&date=2030-04-06&time=19:30&restriction=false");
                    // Reopens the video just saved, so the page is sent its image again.
                    popup.SimulateJSCall("get-facebook-live-details", "", "value=" + Json(Callback(popup, "set-facebook-live-details"))["id"]);
                    shown = Callback(popup, "set-fb-live-image");
                    popup.SimulateJSCall("close-dialog", "", "");
                });
                Click(form, "btnManageScheduledLiveVideos");
            }
            File.Delete(image);

            // The removed image comes back as an empty string.
            Assert.Equal("", shown);
        }

        [Theory]
        [InlineData("country-lookup", "q=den&values=", "{\"value\":{\"DK\":\"Denmark\",\"SE\":\"Sweden\"}}")]
        [InlineData("country-lookup", "q=den&values=DK", "{\"value\":{\"SE\":\"Sweden\"}}")]
        [InlineData("content-lookup", "q=in&values=6003384248805", "{\"value\":{\"6003107902433\":\"Baking\",\"6003348604581\":\"Gardening\"}}")]
        [InlineData("place-lookup", "q=stockholm", "{\"value\":{\"110412345678901\":\"Stockholm City Hall\",\"110498765432109\":\"Stockholm Old Town\"}}")]
        public void LookupsAnswerFromTheStandIn(string method, string param, string answer)
        {
            string callback = null;

            Start(ChoirChannel(), popup =>
            {
                popup.SimulateJSCall(method, "", param);
                // Each lookup answers on a callback named after the method with -callback added.
                callback = Callback(popup, method + "-callback");
                // Closing ends the start, so no broadcast runs after the lookup.
                popup.SimulateJSCall("close-dialog", "", "");
            });

            Assert.Equal(answer, callback);
        }

        [Fact]
        public void StoredTagAndPlaceIdsResolveToNamesAndAnUnknownIdToNothing()
        {
            var channel = ChoirChannel();
            // A form made only to write profile data for the host, disposed once done.
            using (var form = new FacebookLiveProps { Host = host })
            {
                // Profile keys join the service id and the user id 1001. The stored tags hold one
                // known id and one the server does not know.
                form.SetProfileData(form.ServiceId + "1001", "fblive_content_tags", "6003139266461,123456");
                form.SetProfileData(form.ServiceId + "1001", "fblive_place", "110455555555555");
            }
            Dictionary<string, object> shown = null;

            Start(channel, popup =>
            {
                shown = Json(Callback(popup, "show-prestream-dialog"));
                popup.SimulateJSCall("close-dialog", "", "");
            });

            // Only the known tag id resolves to a name; the unknown 123456 is dropped, not shown
            // blank.
            Assert.Equal(new object[] { "Choir" }, Map(shown["tagsObj"]).Values);
            Assert.Equal(new object[] { "Uppsala Cathedral" }, Map(shown["checkinObj"]).Values);
        }

        [Fact]
        public void FacebookLiveIsListedUnderItsOwnServiceId()
        {
            // FindAddins must find the props type in the test's base folder, and its service id
            // must be this fixed GUID.
            Assert.Contains(typeof(FacebookLiveProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = new FacebookLiveProps())
                Assert.Equal(new Guid("A785DACE-89C1-44E0-80B4-0880C0E55E9A"), form.ServiceId);
        }

        [Fact]
        public void AuthorizeSignsInAndDeauthorizeSignsOut()
        {
            using (var form = Open())
            {
                Authorize(form);

                // Signing in fills the user's name and turns the link into Deauthorize. With the
                // default Post On, the user alone is listed.
                Assert.Equal(new[] { "Anna Lindqvist", "Deauthorize" }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text });
                Assert.Equal(new[] { "Anna Lindqvist" }, PostAs(form));
                // The token is stored as profile data under the service id followed by the user
                // id.
                Assert.Equal(AnnaToken, form.GetProfileData<string>(form.ServiceId + "1001", "access_token"));

                Click(form, "lblAuthorize");

                // Signing out restores the prompt, clears the channel's user name and leaves no
                // message box behind.
                Assert.Equal(new[] { "Click Authorize to sign in to Facebook", "Authorize", null }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text, form.Channel.Username });
                Assert.Equal(new[] { "" }, PostAs(form));
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData("granted", "Anna Lindqvist", "Deauthorize")]
        [InlineData("declined", "", "Authorize")]
        public void ReopeningRestoresTheSignInUnlessAPermissionWasWithdrawn(string status, string username, string label)
        {
            Assert.True(AddChannel());
            // The permission changes on the server after the channel was saved, so reopening must
            // check it again.
            StandIn.Post("_admin/facebook/permissions?user=1001&permission=publish_pages&status=" + status);

            // NewHost loads the saved channel, so reopening starts from what was stored rather
            // than from the open form.
            using (var form = Open(NewHost().Channels.Single().Channel))
            {
                // The asserts run on the form after Cancel, with the sign-in state it restored
                // when it opened.
                Click(form, "btnCancel");
                Assert.Equal(new[] { username, label }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text });
            }
        }

        [Theory]
        [InlineData(PostOnEnum.GROUP_WALL, new[] { "Anna Lindqvist in the group Knitting circle", "Anna Lindqvist in the group Photo walks", "Anna Lindqvist in the group Lake swimmers", "Load more groups..." })]
        [InlineData(PostOnEnum.PAGE_WALL, new[] { "Anna's Bakery", "Lake Runners", "Old Town Choir", "Load more pages..." })]
        [InlineData(PostOnEnum.EVENT, new[] { "Anna Lindqvist at the event Anna's birthday", "Anna Lindqvist at the event Climbing trip", "Anna Lindqvist at the event Photo walk Saturday", "Load more events...",
            "Anna Lindqvist at the event Bread tasting", "Anna Lindqvist at the event Summer fair", "Anna Lindqvist at the event Baking class", "Load more events of this page...",
            "Anna Lindqvist at the event Winter concert", "Anna's Bakery at the event Bread tasting", "Anna's Bakery at the event Summer fair", "Anna's Bakery at the event Baking class", "Old Town Choir at the event Winter concert" })]
        [InlineData(PostOnEnum.PAGE_WALL, new[] { "Anna's Bakery", "Lake Runners", "Old Town Choir", "Load more pages..." }, false)]
        public void PostOnListsTheMatchingPostAsTargets(PostOnEnum postOn, string[] targets, bool signInFirst = true)
        {
            using (var form = Open())
            {
                // The last row chooses Post On before signing in, and must give the same list as
                // signing in first.
                if (signInFirst)
                    Authorize(form);

                PostOn(form, postOn);
                if (!signInFirst)
                    Authorize(form);

                Assert.Equal(postOn, Get<ComboBox>(form, "cboLiveVideoPostOn").SelectedValue);
                Assert.Equal(targets, PostAs(form));
            }
        }

        [Theory]
        [InlineData(PostOnEnum.GROUP_WALL, "Load more groups...", "Anna Lindqvist in the group Book swap")]
        [InlineData(PostOnEnum.PAGE_WALL, "Load more pages...", "Garden Club")]
        [InlineData(PostOnEnum.EVENT, "Load more events...", "Anna Lindqvist at the event Summer picnic")]
        [InlineData(PostOnEnum.EVENT, "Load more events of this page...", "Anna Lindqvist at the event Cake contest")]
        public void LoadMoreFetchesTheNextPageInItsPlace(PostOnEnum postOn, string loadMore, string next)
        {
            using (var form = Open())
            {
                Authorize(form);
                PostOn(form, postOn);
                // The Load more entry is found by its text, and its position is kept for the
                // asserts.
                var index = PostAs(form).IndexOf(loadMore);

                // Selecting the Load more entry fetches the next page of targets.
                Get<ComboBox>(form, "cboStreamChannel").SelectedIndex = index;

                // The first fetched target takes the Load more entry's place, and the same index
                // stays selected.
                Assert.Equal(next, PostAs(form)[index]);
                Assert.Equal(index, Get<ComboBox>(form, "cboStreamChannel").SelectedIndex);
                // The entry is gone, since no further page is listed for it.
                Assert.DoesNotContain(loadMore, PostAs(form));
            }
        }

        [Fact]
        public void OkSavesTheChannelWithTheTargetAndItsName()
        {
            Assert.True(AddChannel(form => Choose(form, PostOnEnum.PAGE_WALL, "Old Town Choir")));

            var channel = NewHost().Channels.Single().Channel;
            // The saved target and the signed-in user id are stored in the channel's RTMP config
            // under these keys.
            Assert.Equal(new[] { "2003|2003|3", "1001" }, new[] { channel.GetRtmpConfig("live_video_post_as"), channel.GetRtmpConfig("fb-uid") });
            // Name and DisplayName join the add-in's title and the target's name, and Username
            // keeps the signed-in user's name.
            Assert.Equal(new[] { "Facebook Live - Old Town Choir", "Facebook Live - Old Town Choir", "Anna Lindqvist" }, new[] { channel.Name, channel.DisplayName, channel.Username });
            Assert.Empty(Messages);
        }

        /// <summary>
        /// Each row leaves out one requirement: no sign-in, a Post As target, enough friends (the
        /// 20 from the constructor), or the publish_pages permission.
        /// </summary>
        [Theory]
        [InlineData(null, PostOnEnum.USER_WALL, null, "msgAuthorizeRequired")]
        [InlineData("1002", PostOnEnum.PAGE_WALL, null, "msgPostAsIsRequired")]
        [InlineData("1002", PostOnEnum.USER_WALL, null, "msgMinFriendsCountForStream")]
        [InlineData("1001", PostOnEnum.USER_WALL, "publish_pages", "msgNoPermissionToCreateLiveVideo")]
        public void OkStopsWithTheMessageOfWhatIsMissing(string userId, PostOnEnum postOn, string declined, string messageKey)
        {
            using (var form = Open())
            {
                if (userId != null)
                    Authorize(form, userId);
                // The permission is withdrawn after sign-in, so only the check at OK can catch it.
                if (declined != null)
                    StandIn.Post("_admin/facebook/permissions?user=1001&permission=" + declined + "&status=declined");
                PostOn(form, postOn);

                Click(form, "btnOK");

                // OK must not close the form, and only the one message is shown.
                Assert.True(form.Visible);
                Assert.Equal(new[] { string.Format(form.GetLocalizedText(messageKey), 20) }, Messages);
            }
        }

        [Theory]
        [InlineData(1000, DialogResult.Cancel, false)]
        [InlineData(1000, DialogResult.OK, true)]
        [InlineData(100, DialogResult.OK, false)]
        public void AMaxBitrateBelowThePresetMinimumWarns(int maxBitrate, DialogResult answer, bool saved)
        {
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return answer;
            };

            Assert.Equal(saved, AddChannel(form => Get<NumericUpDown>(form, "numMaxBitrate2").Value = maxBitrate));

            // 1000 kbps is under 1370, the preset minimum for 720p at 30 fps, so the warning asks
            // to keep it.
            Assert.Equal(new[] { maxBitrate == 100 ? "The max bitrate must be at least 170 kbps." : "The max bitrate 1000 is below 1370, the minimum for 720p @ 30. Keep it anyway?" }, Messages);
        }

        [Theory]
        [InlineData("64", "64", 230, false)]
        [InlineData("160", "96", 200, true)]
        public void WithoutALicenceAnAudioBitrateAbove96ShowsTheLicenceOffer(string chosen, string audioBitrate, int minimumVideoBitrate, bool offered)
        {
            using (var form = Open())
            {
                Get<ComboBox>(form, "cboAudioBitrate").SelectedItem = chosen;

                Assert.Equal(audioBitrate, Get<ComboBox>(form, "cboAudioBitrate").Text);
                Assert.Equal(minimumVideoBitrate, Get<NumericUpDownEx>(form, "numMaxBitrate2").Minimum2);
                Assert.Equal(offered ? new[] { "AAC at this setting needs a licence of the host; without one the free setting is kept." } : new string[0], Messages);
            }
        }

        [Theory]
        [InlineData(-1, "Resolution 720p (1280 x 720) at 30 fps")]
        [InlineData(3, "Resolution 480p (854 x 480) at 30 fps")]
        public void TheBalloonTipShowsTheRecommendedResolution(int resolution, string text)
        {
            using (var form = Open())
            {
                // The handler picks the resolution index and confirms, so the form takes the new
                // encoding setting. A SelectedIndex of -1 leaves no choice, which gives the 720p
                // text.
                WhenShown<VideoEncodingConfig>(vec =>
                {
                    vec.cboResolution.SelectedIndex = resolution;
                    vec.btnOK.PerformClick();
                });
                // Clicking the configure panel opens the encoding dialog handled above.
                Click(form, "pnlNConfigure");

                // Hovering the info icon shows the balloon tip with the text for the chosen
                // resolution.
                MouseEnter(Get<Control>(form, "pbExtra"));

                var tip = Get<fBalloontip>(form, "balloonTip");
                Assert.True(tip.Visible);
                Assert.Contains(text, tip.cBalloonTip.Text);
            }
        }

        [Fact]
        public void TheInfoIconIgnoresTheMouseOnceTheFormHasClosed()
        {
            var form = Open();
            // The form is closed before the hover, and the test passes as long as MouseEnter
            // throws nothing.
            form.Close();

            MouseEnter(Get<Control>(form, "pbExtra"));
        }

        [Fact]
        public void TheBandwidthTestStreamsToATemporaryLiveVideoDeletedAfterwards()
        {
            string during = null;
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                // Read while the message box is up, so the test sees the temporary video while the
                // test is still running.
                during = LiveVideosOfAnna();
                return DialogResult.OK;
            };
            using (var form = Open())
            {
                Authorize(form);

                Click(form, "lblTestBW");

                Assert.Equal(new[] { "The bandwidth test reached rtmp://127.0.0.1/rtmp/. This example host sends no video, so no speed was measured." }, Messages);
                // The test video is made UNPUBLISHED.
                Assert.Contains("\"status\":\"UNPUBLISHED\"", during);
                // Once the test ends, the user's list of live videos is empty.
                Assert.Equal("{\"data\":[],\"paging\":null}", LiveVideosOfAnna());
                // The channel keeps no stream name or bandwidth test video id afterwards.
                Assert.Equal(new[] { "", null }, new[] { form.Channel.StreamName, form.Channel.GetRtmpConfig("bwtVideoId") });
            }
        }

        [Theory]
        [InlineData(false, "3000k")]
        [InlineData(true, "2500k")]
        public void APreinstalledChannelGetsTheDefaults(bool preInstalled, string maxBitrate)
        {
            // A preinstalled channel has its max bitrate reset from 3000k to the default 2500k,
            // while any other channel keeps its own value.
            using (var form = Open(new Channel { MaxBitrate = "3000k", IsPreInstalled = preInstalled }))
                Assert.Equal(maxBitrate, form.Channel.MaxBitrate);
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = Open())
                Assert.Equal(new decimal[] { 6000, 6000 }, BuffersAfterReset(form, 3000));
        }

        [Theory]
        [InlineData("1001|3002|2", PostOnEnum.GROUP_WALL, "Anna Lindqvist in the group Photo walks")]
        [InlineData("1001|4102|1", PostOnEnum.EVENT, "Anna Lindqvist at the event Climbing trip")]
        [InlineData("2001|4202", PostOnEnum.EVENT, "Anna's Bakery at the event Summer fair")]
        [InlineData("1001|3003", PostOnEnum.GROUP_WALL, "Anna Lindqvist in the group Lake swimmers")]
        public void ReopeningSelectsTheSavedTargetAndItsKind(string postAs, PostOnEnum postOn, string target)
        {
            Assert.True(AddChannel());
            var channel = NewHost().Channels.Single().Channel;
            // Overwrites the saved target of a freshly loaded channel before reopening it.
            channel.SetRtmpConfig("live_video_post_as", postAs);

            using (var form = Open(channel))
            {
                Assert.Equal(postOn, Get<ComboBox>(form, "cboLiveVideoPostOn").SelectedValue);
                Assert.Equal(target, Get<ComboBox>(form, "cboStreamChannel").Text);
            }
        }
    }
}
