/*
 * Tests the frmLivestreamProps channel form, its VideoEncodingConfig dialog, the Broadcast start
 * and the AnnounceWindow, all driven through AddinHost by control name. Sign-in here is triggered
 * by invoking the combo box's OnEnter through reflection, not by dropping the box down. Some
 * checks read the server's state back over HTTP through an admin path. The remember-me checks
 * carry state from one host to a fresh NewHost(). Messages gathers the texts shown, and the
 * announce flow is expected to show Continue and, when posting fails, Unable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using Host;
using Xunit;

namespace Tests
{
    public class LivestreamTests : TestSupport
    {
        private const string Continue = "Please click \"Continue\" button.";
        private const string Unable = "Unable to post update. Your update might have invalid characters.";
        private readonly AddinHost host;

        public LivestreamTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        /// <summary>Types user name and password and goes to the channel list.</summary>
        private static void SignIn(Form form, string password)
        {
            // The user is always anna; only the password varies.
            SetText(form, "txtUsername", "anna");
            SetText(form, "txtPassword", password);
            // OnEnter is protected on Control, so it is invoked through reflection with
            // EventArgs.Empty to act as if the channel box had gained focus.
            typeof(Control).GetMethod("OnEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Control>(form, "cboStreamChannel"), new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Opens the encoding dialog, sets the Flash buffer, presses Reset and closes with OK or
        /// Cancel; gives both buffers as they were after the reset.
        /// </summary>
        private static decimal[] EditEncoding(Form form, decimal flashBuffer, bool ok)
        {
            // Stays null if the dialog never opens, so callers then get null.
            decimal[] buffers = null;
            WhenShown<LivestreamAddin.VideoEncodingConfig>(vec =>
            {
                // The Flash buffer is set before Reset, and the tests expect it to survive Reset
                // and to be kept only when the dialog is closed with OK.
                Get<NumericUpDown>(vec, "numBufferTime").Value = flashBuffer;
                vec.btnReset.PerformClick();
                buffers = new[] { vec.numBuffer.Value, vec.numBuffer2.Value };
                (ok ? vec.btnOK : vec.btnCancel).PerformClick();
            });
            // Clicking the panel opens the encoding dialog, which the handler registered above
            // answers.
            Click(form, "pnlNConfigure");
            return buffers;
        }

        /// <summary>Adds anna's channel "Anna talks" with a Flash buffer of 2.5 s through the host.</summary>
        private Channel AddChannel(bool autoVod)
        {
            WhenShown<frmLivestreamProps>(form =>
            {
                SignIn(form, "anna-pass");
                Get<ComboBox>(form, "cboStreamChannel").SelectedValue = "anna-talks";
                Get<CheckBox>(form, "chkAutoVod").Checked = autoVod;
                // A 2.5 s Flash buffer, kept with OK.
                EditEncoding(form, 2.5m, true);
                Click(form, "btnOK");
            });
            // EditChannel shows the form, which the handler above answers; true means the channel
            // was saved.
            Assert.True(host.EditChannel(null, typeof(frmLivestreamProps), null));
            return NewHost().Channels.Single().Channel;
        }

        private static Channel NewChannel(string user, string password, string channelId)
        {
            // This name is what the announce window's label is expected to show.
            return new Channel { Username = user, Password = password, StreamChannel = channelId, Name = "Livestream - " + user };
        }

        private static string PostedStatus(string channelId)
        {
            using (var client = new WebClient())
            {
                // channelId is appended as it is, so it must be URL-safe, as the ids used here
                // are.
                var json = client.DownloadString(StandIn.Server.BaseUrl + "_admin/livestream/status?channel=" + channelId);
                // The response must be a JSON object whose "status" is a string; otherwise the
                // cast throws.
                return (string)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json)["status"];
            }
        }

        [Theory]
        [InlineData("anna-pass", new[] { "Anna live", "Anna talks" }, null)]
        [InlineData("wrong", new string[0], "Wrong user name or password.")]
        [InlineData("", new string[0], null)]
        public void SignInListsTheAccountsChannelsOrShowsTheRefusal(string password, string[] listed, string message)
        {
            Assert.Contains(typeof(frmLivestreamProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = host.CreateForm(typeof(frmLivestreamProps), null))
            {
                form.Show();
                // With an empty password, nothing is listed and no message is shown.
                SignIn(form, password);

                Assert.Equal(listed, ListedChannels(form));
                Assert.Equal(message == null ? new string[0] : new[] { message }, Messages);
            }
        }

        [Theory]
        [InlineData(true, "1")]
        [InlineData(false, "0")]
        public void OkSavesTheFlashBufferAndAutoVodAndReopeningShowsThem(bool autoVod, string stored)
        {
            var channel = AddChannel(autoVod);

            // The buffer is stored as "2.5", and autoVOD is stored in the RTMP config as "1" or
            // "0".
            Assert.Equal(new[] { "2.5", stored, "anna-talks" }, new[] { channel.BufferTime, channel.GetRtmpConfig("autoVOD"), channel.StreamChannel });
            // 1280x720 is stored even though the test never sets a size.
            Assert.Equal(new[] { 1280, 720 }, new[] { channel.VideoWidth, channel.VideoHeight });
            string shown = null;
            bool? checkedBox = null;
            WhenShown<frmLivestreamProps>(form =>
            {
                shown = Get<Label>(form, "lblNVBufferTime").Text;
                checkedBox = Get<CheckBox>(form, "chkAutoVod").Checked;
                // Cancel closes the reopened form without saving again.
                Click(form, "btnCancel");
            });
            // The saved entry is reopened through fresh hosts, so the values shown come from
            // storage.
            NewHost().EditChannel(null, typeof(frmLivestreamProps), NewHost().Channels.Single());
            Assert.Equal("2.5", shown);
            Assert.Equal(autoVod, checkedBox);
        }

        [Theory]
        [InlineData(true, "4")]
        [InlineData(false, "")]
        public void TheEncodingDialogTakesTheFlashBufferOnOkAndResetSetsTheBuffersFromTheMaxBitrate(bool ok, string bufferTime)
        {
            using (var form = (frmLivestreamProps)host.CreateForm(typeof(frmLivestreamProps), null))
            {
                form.Show();
                // 3000 is expected to give 6000 for both buffers after Reset.
                Get<NumericUpDown>(form, "numMaxBitrate2").Value = 3000;

                // The buffers after Reset are the same whether the dialog is closed with OK or
                // Cancel. Only OK puts 4 into the label and into BufferTime; Cancel leaves them as
                // "".
                Assert.Equal(new decimal[] { 6000, 6000 }, EditEncoding(form, 4, ok));
                Assert.Equal(bufferTime, Get<Label>(form, "lblNVBufferTime").Text);
                Assert.Equal(bufferTime, form.Channel.BufferTime);
            }
        }

        [Theory]
        [InlineData("anna-pass", null)]
        [InlineData("wrong", "Authorization required: open the channel's properties and sign in.")]
        public void StartHandsTheHostThePublishUrlOfTheChosenChannel(string password, string error)
        {
            var channel = AddChannel(true);
            // Changes the password only on the object in memory; the stored channel keeps
            // anna-pass.
            channel.Password = password;
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(frmLivestreamProps), channel), channel);

            // Start returns true only in the row that expects no error.
            Assert.Equal(error == null, broadcast.Start());

            Assert.Equal(error, broadcast.Error);
            if (error != null)
                return;
            Assert.Equal("rtmp://127.0.0.1/livestream/anna-talks", broadcast.Args.RtmpUrl);
            // An eight-digit hex part follows the channel id, and the query carries the 2.5
            // buffer, 1280x720 and autoVOD=1 from AddChannel(true).
            Assert.Matches("^anna-talks-[0-9a-f]{8}\\?bufferTime=2.5&resolution=1280x720&autoVOD=1$", broadcast.Args.StreamName);
            broadcast.Stop();
        }

        [Theory]
        [InlineData("anna-pass", true)]
        [InlineData("wrong", false)]
        public void AnnounceOpensOnTheIntroAndUpdatePostsTheStatus(string password, bool posted)
        {
            var channel = NewChannel("anna", password, "anna-talks");
            // The "N" format gives 32 hex digits without hyphens, so a status posted by an earlier
            // run cannot match.
            var status = "Live now " + Guid.NewGuid().ToString("N");
            using (var form = (SocialChannel1)host.CreateForm(typeof(frmLivestreamProps), channel))
            using (var window = new AnnounceWindow(form, channel))
            {
                window.Show();
                var panel = window.Panel;
                // Controls[0] is taken as the panel on show, and a new window starts on the intro.
                Assert.Same(Get<Panel>(panel, "pnlIntro"), panel.Controls[0]);
                Assert.Equal("Livestream - anna", Get<Label>(panel, "lblChannelName").Text);

                // The first announce is expected to give the Continue message. After Continue and
                // a description, the second announce posts the status.
                Click(window, "btnAnnounce");
                Click(panel, "btnContinue");
                SetText(panel, "txtDescription", status);
                Click(window, "btnAnnounce");

                // On success the panel moves to the status view; on a failed post it returns to
                // the form.
                Assert.Same(Get<Panel>(panel, posted ? "pnlStatus" : "pnlForm"), panel.Controls[0]);
                Assert.Equal(posted ? new[] { Continue } : new[] { Continue, Unable }, Messages);
                // The server holds this status only when the post succeeded.
                Assert.Equal(posted, PostedStatus("anna-talks") == status);
            }
        }

        [Fact]
        public void AnnounceNamesTheChannelTheHostBuildsItFor()
        {
            var boris = NewChannel("boris", "boris-pass", "boris-music");
            using (var form = (SocialChannel1)host.CreateForm(typeof(frmLivestreamProps), NewChannel("anna", "anna-pass", "anna-talks")))
            using (var window = new AnnounceWindow(form, boris))
                Assert.Equal("Livestream - boris", Get<Label>(window.Panel, "lblChannelName").Text);
        }

        [Theory]
        [InlineData(true, "anna", false)]
        [InlineData(false, "anna", true)]
        [InlineData(true, "boris", true)]
        public void RememberMeSkipsTheIntroNextTimeForTheSameUser(bool remember, string nextUser, bool intro)
        {
            var anna = NewChannel("anna", "anna-pass", "anna-talks");
            using (var form = (SocialChannel1)host.CreateForm(typeof(frmLivestreamProps), anna))
            using (var window = new AnnounceWindow(form, anna))
            {
                window.Show();
                // The checkbox is set before Continue, which is when the choice is expected to
                // take effect.
                Get<CheckBox>(window.Panel, "chkRememberMe").Checked = remember;
                Click(window.Panel, "btnContinue");
            }

            var next = NewChannel(nextUser, nextUser + "-pass", nextUser == "anna" ? "anna-talks" : "boris-music");
            // A fresh host is used, so the remembered choice must outlast the first host.
            using (var form = (SocialChannel1)NewHost().CreateForm(typeof(frmLivestreamProps), next))
            using (var window = new AnnounceWindow(form, next))
            {
                window.Show();
                // The intro is skipped only when remember was checked and the same user returns;
                // in that case the box shows as checked.
                Assert.Equal(intro, Get<Panel>(window.Panel, "pnlIntro") == window.Panel.Controls[0]);
                Assert.Equal(!intro, Get<CheckBox>(window.Panel, "chkRememberMe").Checked);
            }
        }
    }
}
