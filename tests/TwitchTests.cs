using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class TwitchTests : TestSupport
    {
        private const string AnnaKey = "live_1101_a7f3c9e2";
        /// <summary>Where the form keeps anna's server: the service id, "ingest", the user.</summary>
        private const string IngestKey = "6b137d4a-24ed-4d23-92f8-271ba3da6bac-ingest-anna";
        private readonly AddinHost host;

        public TwitchTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            StandIn.Post("_admin/twitch/authorize");
            StandIn.Post("_admin/twitch/stream?channel=anna&live=0");
            StandIn.Post("_admin/twitch/stream?channel=boris&live=0");
            base.Dispose();
        }

        private ChannelProps Open(Channel channel)
        {
            var form = host.CreateForm(typeof(frmTwitchProps), channel);
            form.Show();
            return form;
        }

        /// <summary>A form for a new channel, signed in through the site's authorize page (as anna).</summary>
        private ChannelProps SignedIn()
        {
            var form = Open(new Channel());
            Click(form, "lblAuthorize");
            return form;
        }

        /// <summary>Adds a channel as a new user does: wizard skipped, web sign-in, a server, OK.</summary>
        private Channel SaveChannel(string user, string server, bool confirm = false)
        {
            StandIn.Post("_admin/twitch/authorize?user=" + user);
            WhenShown<AutoSetup>(wizard => Click(wizard, "btnSkip"));
            WhenShown<frmTwitchProps>(form =>
            {
                Click(form, "lblAuthorize");
                Get<ComboBox>(form, "cboIngest").SelectedItem = server;
                Get<CheckBox>(form, "chkConfirmAutoIngestOnBroadcast").Checked = confirm;
                Click(form, "btnOK");
            });
            Assert.True(host.EditChannel(null, typeof(frmTwitchProps), null));
            return host.Channels.Last().Channel;
        }

        /// <summary>Signs in with user name and password in the form's setup wizard; gives the channels it then lists.</summary>
        private static string[] WizardSignIn(ChannelProps form, string user, string password)
        {
            string[] listed = null;
            WhenShown<AutoSetup>(wizard =>
            {
                SetText(wizard, "txtUsername", user);
                SetText(wizard, "txtPassword", password);
                Click(wizard, "btnSignIn");
                listed = ListedChannels(wizard).ToArray();
                Click(wizard, "btnCancel");
            });
            Click(form, "btnSetupWizard");
            return listed;
        }

        /// <summary>
        /// Starts as the host does, its hooks on a worker thread, while this thread runs the UI in a
        /// modal loop of a waiting window (DoEvents would hold back the idle time WhenShown needs).
        /// </summary>
        private static bool Start(Broadcast broadcast)
        {
            var started = false;
            using (var waiting = new Form { ShowInTaskbar = false, Text = "Starting" })
            {
                waiting.Shown += (s, e) => Broadcast.RunOnWorker(() =>
                {
                    started = broadcast.Start();
                    waiting.BeginInvoke(new Action(waiting.Close));
                });
                waiting.ShowDialog();
            }
            return started;
        }

        private static string[] Listed(ComboBox combo)
        {
            return combo.Items.Cast<string>().ToArray();
        }

        private static string AtSite(string channel)
        {
            using (var client = new WebClient())
            {
                client.Headers["Client-ID"] = "local-client";
                return client.DownloadString(StandIn.Server.BaseUrl + "twitch/kraken/channels/" + channel);
            }
        }

        private static string Status(string channel)
        {
            return new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<OAuthTwitchChannel>(channel).status;
        }

        /// <summary>The setup wizard of a signed-in form, shown, with anna's channel.</summary>
        private static AutoSetup Wizard(ChannelProps form)
        {
            var wizard = new AutoSetup((OAuthTwitch)form.StreamAuth) { Host = form.Host, Channel = new Channel { Username = "anna", Password = "anna-pass" } };
            wizard.Show();
            return wizard;
        }

        /// <summary>ASKFORGAMENAMETW, read once per run: the cache is emptied so the setting is read again.</summary>
        private static void AskForGameName(bool ask)
        {
            Environment.SetEnvironmentVariable("ASKFORGAMENAMETW", ask ? "true" : null);
            typeof(frmTwitchProps).GetField("askForGameName", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        [Fact]
        public void AddingRunsTheWizardFirstAndTheSetupButtonRunsItForTheChannel()
        {
            Assert.Contains(typeof(frmTwitchProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            var modes = new byte[2];
            WhenShown<AutoSetup>(wizard => { modes[0] = wizard.Mode; Click(wizard, "btnCancel"); });
            Assert.False(host.EditChannel(null, typeof(frmTwitchProps), null));

            using (var form = Open(new Channel()))
            {
                WhenShown<AutoSetup>(wizard => { modes[1] = wizard.Mode; Click(wizard, "btnCancel"); });
                Click(form, "btnSetupWizard");
            }

            Assert.Equal(new byte[] { 0, 2 }, modes);
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void WebSignInFillsTheAccountAndDeauthorizeForgetsTheToken()
        {
            using (var form = SignedIn())
            {
                Assert.Equal("anna", Get<Control>(form, "txtUsername").Text);
                Assert.Equal(new[] { "Anna" }, ListedChannels(form));
                Click(form, "lblAuthorize");
                Assert.Equal("Authorize", Get<Control>(form, "lblAuthorize").Text);
            }

            using (var form = Open(new Channel { Username = "anna" }))
                Assert.Equal("Authorize", Get<Control>(form, "lblAuthorize").Text);
            Assert.Empty(Messages);
        }

        [Fact]
        public void AnErrorSentByTheAuthorizePageShowsItsDescription()
        {
            StandIn.Post("_admin/twitch/authorize?deny=1");

            using (var form = SignedIn())
            {
                Assert.Equal(new[] { "The user denied you access" }, Messages);
                Assert.Equal("Authorize", Get<Control>(form, "lblAuthorize").Text);
            }
        }

        [Theory]
        [InlineData("boris-pass", new[] { "Boris" }, new string[0])]
        [InlineData("wrong", new string[0], new[] { "Invalid login credentials" })]
        public void PasswordSignInWithTheTypedPasswordListsTheChannelOrShowsTheRefusal(string password, string[] channels, string[] messages)
        {
            using (var form = Open(new Channel()))
                Assert.Equal(channels, WizardSignIn(form, "boris", password));
            Assert.Equal(messages, Messages);
        }

        [Fact]
        public void ASignInWithoutPasswordReusesTheStoredTokenOfThatUser()
        {
            using (var form = Open(new Channel()))
                WizardSignIn(form, "boris", "boris-pass");

            using (var form = SignedIn())
                Assert.Equal(new[] { "Boris" }, WizardSignIn(form, "boris", ""));
        }

        [Fact]
        public void StreamKeyModeListsTheChannelByNameOnAnEditedKeyAndSavesTheKey()
        {
            string[] listed = null;
            WhenShown<AutoSetup>(wizard => Click(wizard, "btnSkip"));
            WhenShown<frmTwitchProps>(form =>
            {
                Get<RadioButton>(form, "rbAuthStreamKey").Checked = true;
                SetText(form, "txtUsername", "boris");
                SetText(form, "txtStreamKey", "live_1202_b1e8d45f");
                Get<BorderlessTextField>(form, "txtStreamKey").Validate();
                listed = ListedChannels(form).ToArray();
                Click(form, "btnOK");
            });

            Assert.True(host.EditChannel(null, typeof(frmTwitchProps), null));
            Assert.Equal(new[] { "boris" }, listed);
            var channel = NewHost().Channels.Single().Channel;
            Assert.Equal("Twitch - boris", channel.Name);
            Assert.Equal("live_1202_b1e8d45f", channel.StreamName);
        }

        [Fact]
        public void TheServersFollowTheAutomaticEntryAndOkSavesTheChoiceAndTheDelay()
        {
            string[] servers = null;
            WhenShown<AutoSetup>(wizard => Click(wizard, "btnSkip"));
            WhenShown<frmTwitchProps>(form =>
            {
                Click(form, "lblAuthorize");
                servers = Listed(Get<ComboBox>(form, "cboIngest"));
                Get<ComboBox>(form, "cboIngest").SelectedItem = "EU: Frankfurt, DE";
                Get<CheckBox>(form, "chkStreamDelay").Checked = true;
                Get<NumericUpDown>(form, "numStreamDelay").Value = 15;
                Click(form, "btnOK");
            });

            Assert.True(host.EditChannel(null, typeof(frmTwitchProps), null));
            Assert.Equal(new[] { "Automatic", "Asia: Tokyo, JP", "EU: Frankfurt, DE", "US East: New York, NY" }, servers);
            var saved = NewHost();
            Assert.Equal("Twitch - anna", saved.Channels.Single().Channel.Name);
            Assert.Equal("rtmp://127.0.0.1/fra/", saved.Channels.Single().Channel.PreferredRtmpUrl);
            Assert.Equal(15, saved.Channels.Single().Channel.Delay);
            Assert.Contains("\"Ingest Location\":\"EU: Frankfurt, DE\"", saved.LoadShareServiceData(IngestKey));
        }

        [Theory]
        [InlineData("EU: Frankfurt, DE", null, "rtmp://127.0.0.1/fra/")]
        [InlineData("Automatic", "US East: New York, NY", "rtmp://127.0.0.1/nyc/")]
        public void StartHandsTheHostTheKeyTheSavedOrChosenIngestAndTheShareLink(string server, string chosen, string rtmpUrl)
        {
            var channel = SaveChannel("anna", server, chosen != null);
            if (chosen != null)
                WhenReady<StreamPopup>(popup => Get<Button>(popup, "btnOK").Enabled, popup =>
                {
                    Get<ListView>(popup, "lstIngests").Items[chosen].Selected = true;
                    Click(popup, "btnOK");
                });
            var broadcast = new Broadcast(host.CreateForm(typeof(frmTwitchProps), channel), channel);

            Assert.True(Start(broadcast));

            Assert.Equal(rtmpUrl, broadcast.Args.RtmpUrl);
            Assert.Equal(AnnaKey, broadcast.Args.StreamName);
            Assert.Equal("http://www.twitch.tv/anna", broadcast.Args.ShareLink);
            broadcast.Stop();
        }

        [Fact]
        public void TheBandwidthTestKeepsItsSuffixOffTheChannel()
        {
            using (var form = SignedIn())
            {
                Click(form, "lblTestBW");

                Assert.Equal(AnnaKey, form.Channel.StreamName);
                Assert.Single(Messages);
            }
        }

        [Fact]
        public void TheGamePromptSearchesTheGamesAndSetsTheChosenOneWithoutHanging()
        {
            SaveChannel("anna", "EU: Frankfurt, DE");
            var status = Status(AtSite("anna"));
            string[] games = null;
            AskForGameName(true);
            try
            {
                WhenShown<SetGame>(prompt =>
                {
                    SetText(prompt, "txtGame", "tank");
                    var list = Get<ListBox>(prompt, "lstGames");
                    games = list.Items.Cast<string>().ToArray();
                    list.SelectedItem = "Tank Battle";
                    Click(prompt, "btnOK");
                });
                WhenShown<frmTwitchProps>(form => Click(form, "btnOK"));
                Assert.True(host.EditChannel(null, typeof(frmTwitchProps), host.Channels.Single()));
            }
            finally
            {
                AskForGameName(false);
            }

            Assert.Equal(new[] { "Tank Battle", "Tank Commander" }, games);
            Assert.Equal(status, Status(AtSite("anna")));
            Assert.Contains("\"game\":\"Tank Battle\"", AtSite("anna"));
        }

        [Fact]
        public void AtStartTheGamePromptSetsTheChosenGameWithTheStatus()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            var status = Status(AtSite("anna"));
            var broadcast = new Broadcast(host.CreateForm(typeof(frmTwitchProps), channel), channel);
            AskForGameName(true);
            try
            {
                WhenShown<SetGame>(prompt =>
                {
                    SetText(prompt, "txtGame", "tank");
                    Get<ListBox>(prompt, "lstGames").SelectedItem = "Tank Commander";
                    Click(prompt, "btnOK");
                });
                Assert.True(Start(broadcast));
            }
            finally
            {
                AskForGameName(false);
            }

            Assert.Equal(status, Status(AtSite("anna")));
            Assert.Contains("\"game\":\"Tank Commander\"", AtSite("anna"));
            broadcast.Stop();
        }

        [Fact]
        public void AGameUpdateRefusedAtStartLeavesTheStartGoing()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            var before = AtSite("anna");
            var broadcast = new Broadcast(host.CreateForm(typeof(frmTwitchProps), channel), channel);
            AskForGameName(true);
            try
            {
                WhenShown<SetGame>(prompt =>
                {
                    SetText(prompt, "txtGame", "tank");
                    StandIn.Post("_admin/twitch/revoke?user=anna");
                    Click(prompt, "btnOK");
                });
                Assert.True(Start(broadcast));
            }
            finally
            {
                AskForGameName(false);
            }

            Assert.Equal(before, AtSite("anna"));
            broadcast.Stop();
        }

        [Fact]
        public void AStartRunFromTheWizardHandsTheHostTheKey()
        {
            using (var form = SignedIn())
            using (var wizard = Wizard(form))
            using (var auth = new OAuthTwitch(wizard) { Username = "anna", Password = "anna-pass" })
            {
                var args = new StartStreamArgs { Channel = new Channel { Username = "anna" } };

                Assert.True(auth.GetRtmp(args));
                Assert.Equal(AnnaKey, args.StreamName);
            }
        }

        [Fact]
        public void AGamePromptThatCannotOpenEndsItsWait()
        {
            AskForGameName(true);
            try
            {
                using (var form = SignedIn())
                using (var wizard = Wizard(form))
                using (var auth = new OAuthTwitch(wizard))
                {
                    var args = new StartStreamArgs { Channel = new Channel(), Ingests = { { "EU: Frankfurt, DE", "rtmp://127.0.0.1/fra/" } } };
                    var worker = new Thread(() => auth.OnAfterGetBestLocationAsync(ref args)) { IsBackground = true };
                    worker.Start();
                    for (var i = 0; i < 100 && worker.IsAlive; i++)
                    {
                        Application.DoEvents();
                        worker.Join(50);
                    }

                    Assert.False(worker.IsAlive);
                }
            }
            finally
            {
                AskForGameName(false);
            }
        }

        [Fact]
        public void TheHostsOwnAnnouncePanelPostsForTheFormsChannel()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            using (var form = (SocialChannel1)host.CreateForm(typeof(frmTwitchProps), channel))
            {
                var panel = form.CreateSocialConfigurationGUI();
                SetText(panel, "txtDescription", "Openings with Anna");

                Assert.True(form.UpdateChannel());
            }
            Assert.Contains("\"status\":\"Openings with Anna\"", AtSite("anna"));
        }

        [Fact]
        public void AnUnauthorizedAccountThatSkipsTheIntroGetsThePanelOnce()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            StandIn.Post("_admin/twitch/revoke?user=anna");
            using (var window = new AnnounceWindow((SocialChannel1)host.CreateForm(typeof(frmTwitchProps), channel), channel))
            {
                Get<CheckBox>(window.Panel, "chkDontShowAgain").Checked = true;
                Click(window.Panel, "btnContinue");
            }

            using (var form = (SocialChannel1)host.CreateForm(typeof(frmTwitchProps), channel))
            {
                Control panel = null;
                var worker = new Thread(() => panel = form.CreateSocialConfigurationGUI(channel, true, "anna")) { IsBackground = true };
                worker.Start();

                Assert.True(worker.Join(10000));
                Assert.NotNull(panel);
            }
        }

        [Fact]
        public void WhileLiveTheMonitorShowsTheViewersAndAnUnlicensedHostGetsNoAd()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            StandIn.Post("_admin/twitch/stream?channel=anna&viewers=37");
            var broadcast = new Broadcast(host.CreateForm(typeof(frmTwitchProps), channel), channel);
            var polled = new ManualResetEventSlim();
            broadcast.Polled += b => polled.Set();

            Assert.True(Start(broadcast));
            Assert.True(polled.Wait(10000));
            Assert.Equal(37, broadcast.Monitor.Viewers);
            Assert.False(broadcast.RunAd());
            Assert.Equal("Ad failed: not a licensed user", broadcast.Monitor.Properties.GetStringProperty("PropAdsStatus"));
            broadcast.Stop();
        }

        [Fact]
        public void AnnouncePostsTheStatusToTheChannel()
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            using (var window = new AnnounceWindow((SocialChannel1)host.CreateForm(typeof(frmTwitchProps), channel), channel))
            {
                window.Show();
                SetText(window.Panel, "txtDescription", "Endgame practice tonight");
                Click(window, "btnAnnounce");

                Assert.Equal("Channel updated.", Get<Label>(window, "lblResult").Text);
            }
            Assert.Contains("\"status\":\"Endgame practice tonight\"", AtSite("anna"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ARefusedOrFailedPostIsReportedAsAFailure(bool siteDown)
        {
            var channel = SaveChannel("anna", "EU: Frankfurt, DE");
            var apiUrl = typeof(OAuthTwitch).GetField("request_url", BindingFlags.Static | BindingFlags.NonPublic);
            var url = apiUrl.GetValue(null);
            using (var window = new AnnounceWindow((SocialChannel1)host.CreateForm(typeof(frmTwitchProps), channel), channel))
            {
                window.Show();
                if (siteDown)
                    apiUrl.SetValue(null, "http://127.0.0.1:" + Services.StandInServer.FreePort() + "/twitch/kraken/");
                else
                    StandIn.Post("_admin/twitch/revoke?user=anna");
                try
                {
                    Click(window, "btnAnnounce");
                }
                finally
                {
                    apiUrl.SetValue(null, url);
                }

                Assert.Equal("Not updated.", Get<Label>(window, "lblResult").Text);
                Assert.Single(Messages.Where(m => m.StartsWith("Failure setting channel status.")));
            }
        }

        [Fact]
        public void TheChannelOfAUserNotSignedInIsUnknown()
        {
            using (var form = Open(new Channel()))
                Assert.Null(((SocialChannel1)form).GetChannel("anna"));
        }
    }
}
