using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using TalkTV;
using Xunit;

namespace Tests
{
    public class TalkTVTests : TestSupport
    {
        private readonly AddinHost host;

        public TalkTVTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("TALKTVAPIURL", StandIn.Server.BaseUrl + "talktv/");
            StandIn.Post("_admin/talktv/games");
            base.Dispose();
        }

        /// <summary>Raises Validating, then Validated, as leaving the box does.</summary>
        private static void Leave(object owner, string name)
        {
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Control>(owner, name), new object[] { new CancelEventArgs() });
            Validate(owner, name);
        }

        private static void SignIn(Form form, string user, string password)
        {
            SetText(form, "txtUsername", user);
            Leave(form, "txtUsername");
            SetText(form, "txtPassword", password);
            Leave(form, "txtPassword");
        }

        private static List<string> Listed(ComboBox combo)
        {
            return combo.Items.Cast<object>().Select(i => i is KeyValuePair<string, string> ? ((KeyValuePair<string, string>)i).Key : (string)i).ToList();
        }

        private ChannelProps OpenNew()
        {
            var form = host.CreateForm(typeof(TalkTVProps), null);
            form.Show();
            return form;
        }

        /// <summary>The host's announce window for a channel, shown.</summary>
        private AnnounceWindow Announce(Channel channel)
        {
            var window = new AnnounceWindow((SocialChannel1)host.CreateForm(typeof(TalkTVProps), channel), channel);
            window.Show();
            return window;
        }

        private static string Stats(string channelId)
        {
            using (var client = new WebClient())
                return client.DownloadString(StandIn.Server.BaseUrl + "talktv/channels/" + channelId + "/stats");
        }

        [Theory]
        [InlineData("talktv/", "https://www.talktv.vn/account/signup")]
        [InlineData("no-such-site/", "https://www.talktv.vn/register")]
        public void OpeningSetsTheSignUpLinkFromTheSiteElseTheBuiltInOne(string apiPath, string link)
        {
            Assert.Contains(typeof(TalkTVProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            Environment.SetEnvironmentVariable("TALKTVAPIURL", StandIn.Server.BaseUrl + apiPath);

            using (var form = OpenNew())
            {
                Assert.Equal(link, form.SignUpLinkUrl);
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData("anna-pass", new[] { "Anna plays", "Anna chats" }, new string[0])]
        [InlineData("wrong", new string[0], new[] { "Wrong user name or password." })]
        public void UserAndPasswordListTheChannelsOrShowTheRefusal(string password, string[] channels, string[] messages)
        {
            using (var form = OpenNew())
            {
                SignIn(form, "anna", password);

                Assert.Equal(channels, Listed(Get<ComboBox>(form, "cboStreamChannel")));
                Assert.Equal(messages, Messages);
            }
        }

        [Fact]
        public void AnotherUserClearsThePasswordAndListsOnlyWithItsOwn()
        {
            using (var form = OpenNew())
            {
                SignIn(form, "anna", "anna-pass");
                SetText(form, "txtUsername", "boris");
                Leave(form, "txtUsername");

                Assert.Equal("", Get<Control>(form, "txtPassword").Text);
                SetText(form, "txtPassword", "boris-pass");
                Leave(form, "txtPassword");
                Assert.Equal(new[] { "Boris arena" }, Listed(Get<ComboBox>(form, "cboStreamChannel")));
            }
        }

        [Theory]
        [InlineData(true, 23)]
        [InlineData(false, 0)]
        public void StartHandsTheHostTheIngestAndMonitorsViewersWhileLive(bool live, int viewers)
        {
            WhenShown<TalkTVProps>(form =>
            {
                SignIn(form, "anna", "anna-pass");
                Get<ComboBox>(form, "cboStreamChannel").SelectedValue = "302";
                Click(form, "btnOK");
            });
            Assert.True(host.EditChannel(null, typeof(TalkTVProps), null));
            var channel = NewHost().Channels.Single().Channel;
            StandIn.Post("_admin/talktv/stats?channel_id=302&viewers=23&live=" + (live ? "1" : "0"));
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(TalkTVProps), channel), channel);
            var polled = new ManualResetEventSlim();
            broadcast.Polled += b => polled.Set();

            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/talktv", broadcast.Args.RtmpUrl);
            Assert.StartsWith("live_302_", broadcast.Args.StreamName);
            Assert.True(polled.Wait(10000));
            Assert.Equal(viewers, broadcast.Monitor.Viewers);
            Assert.Equal(15000, broadcast.Monitor.Interval);
            broadcast.Stop();
        }

        [Theory]
        [InlineData("", "Authorization required: open the channel's properties and sign in.")]
        [InlineData("wrong", "Wrong user name or password.")]
        public void StartIsRefusedWithoutAValidSignIn(string password, string error)
        {
            var channel = new Channel { Username = "anna", Password = password, StreamChannel = "302" };
            var broadcast = new Broadcast(host.CreateForm(typeof(TalkTVProps), channel), channel);

            Assert.False(broadcast.Start());
            Assert.Equal(error, broadcast.Error);
        }

        [Fact]
        public void AnnounceListsTheGamesSortedAndUpdateSetsTheChosenOne()
        {
            using (var window = Announce(new Channel { Username = "boris", Password = "boris-pass", StreamChannel = "401" }))
            {
                var panel = window.Panel;
                Assert.Equal("pnlIntro", panel.Controls[0].Name);
                Click(panel, "btnContinue");
                var games = Get<ComboBox>(panel, "cmbGame");
                Assert.Equal(new[] { "Alpha Raid", "Chess Masters", "Mine World", "Racing Stars", "Tank Battle" }, Listed(games));

                games.SelectedItem = "Racing Stars";
                Click(window, "btnAnnounce");

                Assert.Contains("\"game\":\"Racing Stars\"", Stats("401"));
                Assert.Equal("Channel updated.", Get<Label>(window, "lblResult").Text);
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData(true, "pnlGame")]
        [InlineData(false, "pnlIntro")]
        public void DontShowAgainIsKeptForTheAccount(bool dontShowAgain, string topPanel)
        {
            var channel = new Channel { Username = "anna", Password = "anna-pass", StreamChannel = "301" };
            using (var window = Announce(channel))
            {
                Get<CheckBox>(window.Panel, "chkDontShowAgain").Checked = dontShowAgain;
                Click(window.Panel, "btnContinue");
            }

            using (var window = Announce(channel))
                Assert.Equal(topPanel, window.Panel.Controls[0].Name);
        }

        [Theory]
        [InlineData(false, "anna-pass", null)]
        [InlineData(true, "wrong", "msgUpdateChannelInvalidCredentials")]
        public void AnUpdateIsRefusedBeforeContinueOrWithAWrongPassword(bool continued, string password, string messageKey)
        {
            using (var window = Announce(new Channel { Username = "anna", Password = password, StreamChannel = "301" }))
            {
                if (continued)
                    Click(window.Panel, "btnContinue");
                Click(window, "btnAnnounce");

                var expected = messageKey == null ? "Please click \"Continue\"." : new TalkTVProps().GetLocalizedText(messageKey);
                Assert.Equal(new[] { expected }, Messages);
                Assert.Equal("Not updated.", Get<Label>(window, "lblResult").Text);
            }
        }

        [Fact]
        public void AFailedGameListShowsItsMessage()
        {
            StandIn.Post("_admin/talktv/games?outage=The%20game%20list%20is%20being%20updated.");

            using (var window = Announce(new Channel { Username = "anna", Password = "anna-pass", StreamChannel = "301" }))
            {
                Assert.Equal(new[] { "The game list is being updated." }, Messages);
                Assert.Empty(Listed(Get<ComboBox>(window.Panel, "cmbGame")));
            }
        }
    }
}
