/*
 * Exercises the YouTube Live add-in through an AddinHost: signing in and out, saving a channel,
 * starting broadcasts through the event dialog or ad hoc, fitting the stage and bitrate, the
 * stream monitor and the stop prompt. Each test drives WinForms dialogs by registering a WhenShown
 * handler before the call that shows the dialog. It then checks the form fields and also the state
 * the StandIn server reports through the add-in's own YTClient. Tests set up the server by posting
 * to its _admin/youtube paths beforehand, and Dispose resets that state so the next test starts
 * from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Google.Apis.YouTube.v3.Data;
using Host;
using YouTubeLive;
using Xunit;

namespace Tests
{
    public class YouTubeLiveTests : TestSupport
    {
        /// <summary>
        /// A new host is built for each test. The helpers add channels through it, while NewHost()
        /// elsewhere builds another host that loads the channels this one saved.
        /// </summary>
        private readonly AddinHost host;

        public YouTubeLiveTests()
        {
            // Fails early if the StandIn server is not running, because every test here talks to
            // it.
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            // Resets the server's YouTube state and points YTAUTHURL back at the redirecting auth
            // endpoint. This undoes tests that posted _admin settings or switched sign-in to the
            // page that needs a pasted code.
            StandIn.Post("_admin/youtube/reset");
            Environment.SetEnvironmentVariable("YTAUTHURL", StandIn.Server.BaseUrl + "youtube/o/oauth2/auth");
            base.Dispose();
        }

        private static oAuthYouTubeLive Auth(ChannelProps form)
        {
            // Gives tests the add-in's auth object, which holds the YTClient and the VideoId of
            // the current broadcast.
            return (oAuthYouTubeLive)form.StreamAuth;
        }

        private static ServiceProperties StoredProfile(AddinHost host, string username)
        {
            // The saved data is keyed by the add-in's ServiceId followed by the user name and must
            // hold exactly one ServiceProperties entry, otherwise Single throws.
            return ServicePropertiesList.Deserialize(host.LoadShareServiceData(new frmYouTubeLive().ServiceId + username)).Single();
        }

        /// <summary>Adds a channel through the host: sign in, the title, Gaming, Unlisted, OK.</summary>
        private Channel AddChannel(bool adhoc)
        {
            // The handler is registered before EditChannel opens the dialog, so it runs once the
            // form is shown and fills it before OK.
            WhenShown<frmYouTubeLive>(form =>
            {
                Click(form, "btnAuthorize");
                // The surrounding spaces matter: OkSavesTitleCategoryPrivacyDescriptionAndTags
                // expects the title saved trimmed, as "Anna plays chess".
                SetText(form, "txtTitle", " Anna plays chess ");
                SetText(form, "txtDescription", "Openings and blunders");
                SetText(form, "txtTags", "chess,live");
                Get<ComboBox>(form, "cboCategory").SelectedValue = "20";
                Get<ComboBox>(form, "cboPrivacy").SelectedIndex = 1;
                Get<CheckBox>(form, "chkAdhoc").Checked = adhoc;
                Click(form, "btnOK");
            });
            // Asserts the dialog was accepted; Single then also checks that the host now holds
            // just this one channel.
            Assert.True(host.EditChannel(null, typeof(frmYouTubeLive), null));
            return host.Channels.Single().Channel;
        }

        private ChannelProps NewForm(Channel channel)
        {
            return host.CreateForm(typeof(frmYouTubeLive), channel);
        }

        /// <summary>Starts the channel in the host and waits for the monitor's first poll.</summary>
        private static Broadcast Start(ChannelProps form, Channel channel)
        {
            // Polled is subscribed before Start, so a first poll that arrives quickly is not
            // missed. A failed Start reports its Error in the assertion, and a poll that does not
            // arrive within 10 seconds fails the test.
            var broadcast = new Broadcast(form, channel);
            var polled = new ManualResetEventSlim();
            broadcast.Polled += b => polled.Set();
            Assert.True(broadcast.Start(), broadcast.Error);
            Assert.True(polled.Wait(10000));
            return broadcast;
        }

        /// <summary>The start through the event dialog, where choose acts before Start Broadcast is clicked.</summary>
        private static Broadcast StartWithDialog(ChannelProps form, Channel channel, Action<StreamPopup> choose)
        {
            // choose runs on the shown popup before the start button is clicked, so it can read
            // the lists and change the event or fields that Start then uses.
            WhenShown<StreamPopup>(popup =>
            {
                choose(popup);
                Click(popup, "btnStartBroadcast");
            });
            return Start(form, channel);
        }

        private static LiveBroadcast AtSite(ChannelProps form, string id)
        {
            // Asks the server for the broadcast with this id through the add-in's authorized
            // client; Single fails unless exactly one matches.
            return Auth(form).YTClient.ListLiveBroadcasts(id).Items.Single();
        }

        private static List<string> Events(StreamPopup popup)
        {
            // Returns the display keys of the event entries in list order, which the tests compare
            // by position.
            return Get<ComboBox>(popup, "cboEvents").Items.Cast<KeyValuePair<string, BroadcastObject>>().Select(i => i.Key).ToList();
        }

        private static void AnswerEndPrompt(DialogResult answer)
        {
            // Must be called before Stop, which shows the end prompt. Yes clicks btnYes and any
            // other answer clicks btnNo.
            WhenShown<EndBroadcastPrompt>(prompt => Get<Button>(prompt, answer == DialogResult.Yes ? "btnYes" : "btnNo").PerformClick());
        }

        [Fact]
        public void IsListedSignsInWithTheAccountNameAndSignsOut()
        {
            // The add-in must be found by scanning the test's base directory.
            Assert.Contains(typeof(frmYouTubeLive), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = host.CreateForm(typeof(frmYouTubeLive), null))
            {
                form.Show();
                Click(form, "btnAuthorize");

                // After sign-in the name box shows the account's profile name, the button reads
                // Sign out, and the access token is saved under that name.
                Assert.Equal(new[] { "Anna Berg", "Sign out" }, new[] { Get<TextBox>(form, "txtUsername").Text, Get<Button>(form, "btnAuthorize").Text });
                Assert.Equal(Auth(form).YTClient.AccessToken, StoredProfile(host, "Anna Berg").GetStringProperty("access_token"));

                // A second click on the same button signs out.
                Click(form, "btnAuthorize");

                Assert.Equal(new[] { "", "Sign in" }, new[] { Get<TextBox>(form, "txtUsername").Text, Get<Button>(form, "btnAuthorize").Text });
                // Signing out clears the fields, but the stored profile keeps a single key,
                // username, so the token is gone while the account entry remains.
                Assert.Equal(new[] { "username" }, StoredProfile(host, "Anna Berg").StringProperties.Keys);
            }
        }

        [Fact]
        public void AnAccountWithoutProfileNameIsNamedByItsEmail()
        {
            // Switches the server's browser sign-in to the boris account. The assertion below
            // expects its email in the name box, not a profile name.
            StandIn.Post("_admin/youtube/browser?account=boris");
            using (var form = host.CreateForm(typeof(frmYouTubeLive), null))
            {
                form.Show();
                Click(form, "btnAuthorize");

                Assert.Equal("boris@example.org", Get<TextBox>(form, "txtUsername").Text);
            }
        }

        [Fact]
        public void APageThatWantsABrowserLetsTheUserPasteTheCode()
        {
            // Requests the authorization page without following redirects and takes the code from
            // the query of the Location header.
            var page = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Auth(new frmYouTubeLive()).YTClient.GetAuthorizationUri());
            page.AllowAutoRedirect = false;
            string code;
            using (var response = page.GetResponse())
                code = System.Web.HttpUtility.ParseQueryString(new Uri(response.Headers["Location"]).Query)["code"];
            // Points sign-in at a page that does not redirect with a code, so the add-in has to
            // show AuthorizationCodePrompt. The handler fills in the code fetched above.
            Environment.SetEnvironmentVariable("YTAUTHURL", StandIn.Server.BaseUrl + "youtube/signin-page");
            WhenShown<AuthorizationCodePrompt>(prompt =>
            {
                SetText(prompt, "txtCode", code);
                Get<Button>(prompt, "btnOK").PerformClick();
            });
            using (var form = host.CreateForm(typeof(frmYouTubeLive), null))
            {
                form.Show();
                Click(form, "btnAuthorize");

                Assert.Equal("Anna Berg", Get<TextBox>(form, "txtUsername").Text);
            }
        }

        [Fact]
        public void ReopeningRestoresTheTokensAndRefreshesAnExpiredOne()
        {
            // With a token lifetime of 1 and the 1200 ms sleep, the saved access token has expired
            // by the time the channel is reopened.
            StandIn.Post("_admin/youtube/tokens?lifetime=1");
            var channel = AddChannel(false);
            var stored = StoredProfile(host, "Anna Berg").GetStringProperty("access_token");
            Thread.Sleep(1200);
            string account = null, token = null;
            WhenShown<frmYouTubeLive>(form =>
            {
                account = Get<TextBox>(form, "txtUsername").Text;
                token = Auth((ChannelProps)form).YTClient.AccessToken;
                Click(form, "btnCancel");
            });

            // Reopens the saved channel through hosts that load it from storage, so the form has
            // to restore the account and tokens itself.
            NewHost().EditChannel(null, typeof(frmYouTubeLive), NewHost().Channels.Single());

            Assert.Equal("Anna Berg", account);
            // A token that differs from the stored one shows that the expired token was refreshed
            // when the form opened.
            Assert.NotEqual(stored, token);
        }

        [Fact]
        public void OkSavesTitleCategoryPrivacyDescriptionAndTags()
        {
            var channel = AddChannel(true);

            // The channel name is the service name plus the account name; StreamChannel holds the
            // trimmed title.
            Assert.Equal(new[] { "Anna Berg", "Anna plays chess", "YouTube Live - Anna Berg" }, new[] { channel.Username, channel.StreamChannel, channel.Name });
            // RtmpConfig keeps the category value and the privacy index as strings, together with
            // the backup-server flag and the ad hoc flag, which AddChannel(true) set.
            Assert.Equal(new Dictionary<string, string>
            {
                { "channel_category", "20" }, { "privacy", "1" }, { "description", "Openings and blunders" }, { "tags", "chess,live" },
                { "useBackupServer", "False" }, { "isAdhoc", "True" }
            }, channel.RtmpConfig);
        }

        [Theory]
        [InlineData(false, "Anna plays chess", "Please sign in to YouTube first.")]
        [InlineData(true, " ", "Please enter a title.")]
        public void OkIsRefusedWithoutASignInOrATitle(bool signIn, string title, string message)
        {
            using (var form = host.CreateForm(typeof(frmYouTubeLive), null))
            {
                form.Show();
                if (signIn)
                    Click(form, "btnAuthorize");
                SetText(form, "txtTitle", title);
                Click(form, "btnOK");

                // Messages holds the text of each message box shown. Exactly one is expected, and
                // the form stays visible because OK refused.
                Assert.Equal(new[] { message }, Messages);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void ANewEventIsCreatedBoundAndHandedToTheHost()
        {
            var channel = AddChannel(false);
            List<string> events = null, categories = null, privacies = null;
            var form = NewForm(channel);

            var broadcast = StartWithDialog(form, channel, popup =>
            {
                events = Events(popup);
                categories = Get<ComboBox>(popup, "cboCategory").Items.Cast<KeyValuePair<string, string>>().Select(c => c.Key).ToList();
                privacies = Get<ComboBox>(popup, "cboPrivacy").Items.Cast<object>().Select(p => p.ToString()).ToList();
                // Index 1 is New Live Event, so Start creates a new broadcast titled Chess night
                // instead of reusing a listed one.
                Get<ComboBox>(popup, "cboEvents").SelectedIndex = 1;
                SetText(popup, "txtTitle", "Chess night");
            });

            // The list holds four entries in order: Stream Now, New Live Event, then the scheduled
            // and live events with their status prefixes.
            Assert.Equal(4, events.Count);
            Assert.Equal(new[] { "Anna streams now", "New Live Event" }, events.Take(2));
            Assert.Matches("^Scheduled: .+ - Sunday quiz$", events[2]);
            Assert.Matches("^Live: .+ - Late talk$", events[3]);
            Assert.Equal(new[] { "Music", "Gaming", "People & Blogs", "Entertainment", "Education", "Science & Technology" }, categories);
            Assert.Equal(new[] { "Public", "Unlisted", "Private" }, privacies);
            var id = Auth(form).VideoId;
            // The host must get the ingestion name of the stream the server bound to the new
            // broadcast.
            var bound = Auth(form).YTClient.ListLiveStreams(AtSite(form, id).ContentDetails.BoundStreamId).Items.Single();
            Assert.Equal("Chess night", AtSite(form, id).Snippet.Title);
            Assert.Equal("rtmp://127.0.0.1/live2", broadcast.Args.RtmpUrl);
            Assert.Equal(bound.Cdn.IngestionInfo.StreamName, broadcast.Args.StreamName);
            // The share link is the watch page of the new broadcast's id.
            Assert.Equal("https://www.youtube.com/watch?v=" + id, broadcast.Args.ShareLink);
            // Stop shows the end prompt for this broadcast, so the answer is registered first. No
            // leaves the broadcast at the site.
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Fact]
        public void ChoosingStreamNowUpdatesItAndStreamsToItsBoundStream()
        {
            var channel = AddChannel(false);
            var form = NewForm(channel);

            // With the default first entry, the Stream Now broadcast AnnaNow0001 takes the new
            // title and is streamed to through its fixed ingestion name.
            var broadcast = StartWithDialog(form, channel, popup => SetText(popup, "txtTitle", "Anna streams chess"));

            Assert.Equal("Anna streams chess", AtSite(form, "AnnaNow0001").Snippet.Title);
            Assert.Equal(new[] { "rtmp://127.0.0.1/live2", "anna-7f3k-2m9q-x4wd" }, new[] { broadcast.Args.RtmpUrl, broadcast.Args.StreamName });
            broadcast.Stop();
        }

        [Fact]
        public void AScheduledEventGetsAStreamBoundAndTheBitrateFitted()
        {
            var channel = AddChannel(false);
            channel.MaxBitrate = "9000k";
            var form = NewForm(channel);

            // Picks the scheduled entry at index 2. The assertions read the stream bound to
            // AnnaQuiz002.
            var broadcast = StartWithDialog(form, channel, popup => Get<ComboBox>(popup, "cboEvents").SelectedIndex = 2);

            var bound = AtSite(form, "AnnaQuiz002").ContentDetails.BoundStreamId;
            Assert.Equal(Auth(form).YTClient.ListLiveStreams(bound).Items.Single().Cdn.IngestionInfo.StreamName, broadcast.Args.StreamName);
            // The requested 9000k is lowered to 3870k, and the buffer is set to twice the fitted
            // rate: 3870 × 2 = 7740k.
            Assert.Equal(new[] { "3870k", "7740k" }, new[] { channel.MaxBitrate, channel.BufferSize });
            Assert.Equal("YouTube Live: The video bitrate was set to 3870 kbps, within the limits of YouTube Live.", host.LastNotice);
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Fact]
        public void WithoutStreamNowTheFirstScheduledEventKeepsItsOwnFields()
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(false);
            var form = NewForm(channel);
            List<string> events = null;
            TextBox title = null;

            var broadcast = StartWithDialog(form, channel, popup =>
            {
                events = Events(popup);
                // With no Stream Now entry the list starts at New Live Event, so index 1 is the
                // first scheduled event. Its own title is shown read-only and its id becomes the
                // VideoId.
                Get<ComboBox>(popup, "cboEvents").SelectedIndex = 1;
                title = Get<TextBox>(popup, "txtTitle");
            });

            Assert.Equal("New Live Event", events[0]);
            Assert.Equal(new object[] { "Boris reads", true }, new object[] { title.Text, title.ReadOnly });
            Assert.Equal("BorisRead01", Auth(form).VideoId);
            Assert.Equal(new[] { "Your YouTube account has no \"Stream Now\" broadcast. You can still stream to a new or a scheduled live event." }, Messages);
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Theory]
        [InlineData("txtTitle", "0123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789x", "The title has 101 characters; YouTube takes at most 100.")]
        [InlineData("txtTitle", "Chess <live>", "The title must not contain < or >.")]
        [InlineData("txtTags", "chess, a tag of more than thirty characters", "The tag \"a tag of more than thirty characters\" is longer than 30 characters.")]
        public void TheDialogRefusesABadTitleOrTagAndCancelCancelsTheStart(string field, string text, string message)
        {
            var channel = AddChannel(false);
            var refusedOpen = false;
            WhenShown<StreamPopup>(popup =>
            {
                Get<ComboBox>(popup, "cboEvents").SelectedIndex = 1;
                SetText(popup, field, text);
                Click(popup, "btnStartBroadcast");
                // Records that the popup stayed open after the refused start. Cancel then closes
                // it, which makes Start return false.
                refusedOpen = popup.Visible;
                Click(popup, "btnCancel");
            });
            var broadcast = new Broadcast(NewForm(channel), channel);

            Assert.False(broadcast.Start());

            Assert.True(refusedOpen);
            Assert.Equal(new[] { message }, Messages);
            // A cancel is not an error, so Error stays null.
            Assert.Null(broadcast.Error);
        }

        [Fact]
        public void AnAdhocStartStreamsToStreamNowWhichStopLeavesRunning()
        {
            var channel = AddChannel(true);
            var form = NewForm(channel);

            // An ad hoc channel starts without the event dialog and streams to Stream Now; its
            // share link is the channel's live page.
            var broadcast = Start(form, channel);
            broadcast.Stop();

            Assert.Equal(new[] { "rtmp://127.0.0.1/live2", "anna-7f3k-2m9q-x4wd", "https://www.youtube.com/channel/UCanna7Kq2Lr8Xw3Tn5Vp1Qz/live" },
                         new[] { broadcast.Args.RtmpUrl, broadcast.Args.StreamName, broadcast.Args.ShareLink });
            // After Stop the Stream Now broadcast is still live and its stream AnnaNowStream still
            // exists.
            Assert.Equal("live", AtSite(form, "AnnaNow0001").Status.LifeCycleStatus);
            Assert.Single(Auth(form).YTClient.ListLiveStreams("AnnaNowStream").Items);
        }

        [Theory]
        [InlineData(DialogResult.Yes)]
        [InlineData(DialogResult.No)]
        public void AnAdhocStartWithoutStreamNowAsksBeforeItCreatesAnEvent(DialogResult answer)
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(true);
            // This prompt needs an answer, so TestAnswer records its text in Messages and returns
            // the case's answer. Start succeeds only when the answer is Yes.
            XSplit.ControlLibrary.frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return answer;
            };
            var form = NewForm(channel);
            var broadcast = new Broadcast(form, channel);

            Assert.Equal(answer == DialogResult.Yes, broadcast.Start());

            Assert.Equal(new[] { "Your YouTube account has no \"Stream Now\" broadcast. Create a new live event for this stream?" }, Messages);
            if (answer == DialogResult.No)
                return;
            var created = AtSite(form, Auth(form).VideoId);
            // The created event takes the channel's saved title and the Unlisted privacy chosen in
            // AddChannel.
            Assert.Equal(new[] { "Anna plays chess", "unlisted" }, new[] { created.Snippet.Title, created.Status.PrivacyStatus });
            Assert.Equal(broadcast.Args.StreamName, Auth(form).YTClient.ListLiveStreams(created.ContentDetails.BoundStreamId).Items.Single().Cdn.IngestionInfo.StreamName);
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Theory]
        [InlineData("1600,900", "30", "1280,720", "30", "The stage resolution was set to 720p, the nearest size YouTube Live takes.")]
        [InlineData("1280,720", "25", "1280,720", "25", null)]
        [InlineData("1280,720", "29.97", "1280,720", "30", "The stage frame rate was set to 30 fps for YouTube Live.")]
        public void TheStageAndTheStreamAreFittedToYouTubesSizesAndRates(string resolution, string framerate, string fittedResolution, string fittedFramerate, string notice)
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(true);
            host.CallFunction2("setresolution", resolution);
            host.CallFunction2("setframerate", decimal.Parse(framerate, System.Globalization.CultureInfo.InvariantCulture));

            var broadcast = Start(NewForm(channel), channel);

            Assert.Equal(new[] { fittedResolution, fittedFramerate }, new[] { host.GetProperty("resolution"), host.GetProperty("framerate") });
            // In every case the single ingest key starts with the 720p label.
            Assert.StartsWith("XSplitBroadcaster 720p ", broadcast.Args.Ingests.Keys.Single());
            // The host's notice carries the "YouTube Live: " prefix and stays null when nothing
            // was changed.
            Assert.Equal(notice == null ? null : "YouTube Live: " + notice, host.LastNotice);
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Fact]
        public void TheMonitorTakesTheEventLiveAndShowsItsViewers()
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(true);
            var form = NewForm(channel);
            var broadcast = Start(form, channel);
            var id = Auth(form).VideoId;
            var monitor = (YouTubeLive.StreamMonitor)broadcast.Monitor;
            // A freshly started event is in testing; one direct ManageStatus call moves it to
            // live.
            var states = new List<string> { AtSite(form, id).Status.LifeCycleStatus };

            monitor.ManageStatus();
            states.Add(AtSite(form, id).Status.LifeCycleStatus);
            StandIn.Post("_admin/youtube/viewers?id=" + id + "&count=17");
            // Two further calls follow the change to 17 viewers before Viewers is read.
            monitor.ManageStatus();
            monitor.ManageStatus();

            Assert.Equal(new[] { "testing", "live" }, states);
            Assert.Equal(17, broadcast.Monitor.Viewers);
            AnswerEndPrompt(DialogResult.No);
            broadcast.Stop();
        }

        [Fact]
        public void TheMonitorFollowsEachBroadcastOfItsForm()
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(true);
            var form = NewForm(channel);
            // The monitor is made from the form before any broadcast exists, and ManageStatus must
            // not throw then.
            var monitor = (YouTubeLive.StreamMonitor)form.CreateStreamMonitor(channel.Name);
            Assert.Null(Record.Exception(() => monitor.ManageStatus()));
            var first = Start(form, channel);
            monitor.ManageStatus();
            monitor.ManageStatus();
            AnswerEndPrompt(DialogResult.Yes);
            first.Stop();

            // The first event was ended with Yes; the second start's event, read through the
            // form's current VideoId, is in testing right after the start.
            var second = Start(form, channel);

            Assert.Equal("testing", AtSite(form, Auth(form).VideoId).Status.LifeCycleStatus);
            AnswerEndPrompt(DialogResult.No);
            second.Stop();
        }

        [Theory]
        [InlineData(DialogResult.Yes, "complete", 0)]
        [InlineData(DialogResult.No, "testing", 1)]
        public void StopAsksToEndTheBroadcastAndYesEndsIt(DialogResult answer, string state, int streams)
        {
            StandIn.Post("_admin/youtube/browser?account=boris");
            var channel = AddChannel(true);
            var form = NewForm(channel);
            var broadcast = Start(form, channel);
            var id = Auth(form).VideoId;
            var stream = AtSite(form, id).ContentDetails.BoundStreamId;
            AnswerEndPrompt(answer);

            broadcast.Stop();

            // Yes leaves the event complete and its bound stream gone (0); No leaves it in testing
            // with the stream kept (1).
            Assert.Equal(state, AtSite(form, id).Status.LifeCycleStatus);
            Assert.Equal(streams, Auth(form).YTClient.ListLiveStreams(stream).Items.Count);
        }
    }
}
