using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using FacebookLive;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class FacebookLiveTests : TestSupport
    {
        private const string AnnaToken = "fb-user-1001-7c1e92a4";
        private readonly AddinHost host;

        public FacebookLiveTests()
        {
            Assert.NotNull(StandIn.Server);
            Environment.SetEnvironmentVariable("MINFRIENDSCOUNTFORSTREAM", "20");
            host = NewHost();
        }

        public override void Dispose()
        {
            StandIn.Post("_admin/facebook/signed-in?user=1001");
            StandIn.Post("_admin/facebook/permissions?user=1001&permission=publish_pages&status=granted");
            base.Dispose();
        }

        private ChannelProps Open(Channel channel = null)
        {
            var form = host.CreateForm(typeof(FacebookLiveProps), channel);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Signs in (or out) with the Authorize label, as the account the stand-in's browser is signed in to.</summary>
        private static void Authorize(Form form, string userId = "1001")
        {
            StandIn.Post("_admin/facebook/signed-in?user=" + userId);
            Click(form, "lblAuthorize");
        }

        private static void PostOn(Form form, PostOnEnum postOn)
        {
            Get<ComboBox>(form, "cboLiveVideoPostOn").SelectedValue = postOn;
        }

        /// <summary>The texts the Post As combo lists.</summary>
        private static List<string> PostAs(Form form)
        {
            return Get<ComboBox>(form, "cboStreamChannel").Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value).ToList();
        }

        /// <summary>Adds a channel through the host: Authorize, then choose (if given), OK. True when saved.</summary>
        private bool AddChannel(Action<Form> choose = null, Action<Form> afterOk = null)
        {
            WhenShown<FacebookLiveProps>(form =>
            {
                Authorize(form);
                if (choose != null)
                    choose(form);
                Click(form, "btnOK");
                if (afterOk != null)
                    afterOk(form);
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            return host.EditChannel(null, typeof(FacebookLiveProps), null);
        }

        private static void Choose(Form form, PostOnEnum postOn, string postAs)
        {
            PostOn(form, postOn);
            Get<ComboBox>(form, "cboStreamChannel").SelectedIndex = PostAs(form).IndexOf(postAs);
        }

        private static string LiveVideosOfAnna()
        {
            using (var client = new WebClient())
                return client.DownloadString(StandIn.Server.BaseUrl + "facebook/graph/v2.8/1001/live_videos?access_token=" + AnnaToken);
        }

        [Fact]
        public void FacebookLiveIsListedUnderItsOwnServiceId()
        {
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

                Assert.Equal(new[] { "Anna Lindqvist", "Deauthorize" }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text });
                Assert.Equal(new[] { "Anna Lindqvist" }, PostAs(form));
                Assert.Equal(AnnaToken, form.GetProfileData<string>(form.ServiceId + "1001", "access_token"));

                Click(form, "lblAuthorize");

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
            StandIn.Post("_admin/facebook/permissions?user=1001&permission=publish_pages&status=" + status);

            using (var form = Open(NewHost().Channels.Single().Channel))
            {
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
        public void PostOnListsTheMatchingPostAsTargets(PostOnEnum postOn, string[] targets)
        {
            using (var form = Open())
            {
                Authorize(form);

                PostOn(form, postOn);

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
                var index = PostAs(form).IndexOf(loadMore);

                Get<ComboBox>(form, "cboStreamChannel").SelectedIndex = index;

                Assert.Equal(next, PostAs(form)[index]);
                Assert.Equal(index, Get<ComboBox>(form, "cboStreamChannel").SelectedIndex);
                Assert.DoesNotContain(loadMore, PostAs(form));
            }
        }

        [Fact]
        public void OkSavesTheChannelWithTheTargetAndItsName()
        {
            Assert.True(AddChannel(form => Choose(form, PostOnEnum.PAGE_WALL, "Old Town Choir")));

            var channel = NewHost().Channels.Single().Channel;
            Assert.Equal(new[] { "2003|2003|3", "1001" }, new[] { channel.GetRtmpConfig("live_video_post_as"), channel.GetRtmpConfig("fb-uid") });
            Assert.Equal(new[] { "Facebook Live - Old Town Choir", "Facebook Live - Old Town Choir", "Anna Lindqvist" }, new[] { channel.Name, channel.DisplayName, channel.Username });
            Assert.Empty(Messages);
        }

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
                if (declined != null)
                    StandIn.Post("_admin/facebook/permissions?user=1001&permission=" + declined + "&status=declined");
                PostOn(form, postOn);

                Click(form, "btnOK");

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
                WhenShown<VideoEncodingConfig>(vec =>
                {
                    vec.cboResolution.SelectedIndex = resolution;
                    vec.btnOK.PerformClick();
                });
                Click(form, "pnlNConfigure");

                typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Control>(form, "pbExtra"), new object[] { EventArgs.Empty });

                var tip = Get<fBalloontip>(form, "balloonTip");
                Assert.True(tip.Visible);
                Assert.Contains(text, tip.cBalloonTip.Text);
            }
        }

        [Fact]
        public void TheBandwidthTestStreamsToATemporaryLiveVideoDeletedAfterwards()
        {
            string during = null;
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                during = LiveVideosOfAnna();
                return DialogResult.OK;
            };
            using (var form = Open())
            {
                Authorize(form);

                Click(form, "lblTestBW");

                Assert.Equal(new[] { "The bandwidth test reached rtmp://127.0.0.1/rtmp/. This example host sends no video, so no speed was measured." }, Messages);
                Assert.Contains("\"status\":\"UNPUBLISHED\"", during);
                Assert.Equal("{\"data\":[],\"paging\":null}", LiveVideosOfAnna());
                Assert.Equal(new[] { "", null }, new[] { form.Channel.StreamName, form.Channel.GetRtmpConfig("bwtVideoId") });
            }
        }

        [Theory]
        [InlineData(false, "3000k")]
        [InlineData(true, "2500k")]
        public void APreinstalledChannelGetsTheDefaults(bool preInstalled, string maxBitrate)
        {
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
            channel.SetRtmpConfig("live_video_post_as", postAs);

            using (var form = Open(channel))
            {
                Assert.Equal(postOn, Get<ComboBox>(form, "cboLiveVideoPostOn").SelectedValue);
                Assert.Equal(target, Get<ComboBox>(form, "cboStreamChannel").Text);
            }
        }
    }
}
