/*
 * Tests the frmQuabeTo form's token sign-in. Leaving the password box signs in, and the access
 * token is stored in the host's share-service data under the service id plus the user name. Later
 * tests reopen saved channels in fresh hosts to check that the token and channel list come back,
 * and they start a Broadcast whose monitor polls the server for viewers. Token reads the token
 * from the form's Auth object, so it needs a form whose StreamAuth is an Auth with AccessTokenJson
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using QuabeTo;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class QuabeToTests : TestSupport
    {
        private readonly AddinHost host;

        public QuabeToTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        private static string Token(ChannelProps form)
        {
            // Throws if StreamAuth is not an Auth or if AccessTokenJson is null.
            return ((Auth)form.StreamAuth).AccessTokenJson.access_token;
        }

        /// <summary>Types user and password into the form and leaves the password box.</summary>
        private static void SignIn(ChannelProps form, string password)
        {
            SetText(form, "txtUsername", "anna");
            SetText(form, "txtPassword", password);
            // Validating the password box is where the sign-in is expected to run.
            Validate(form, "txtPassword");
        }

        private ChannelProps OpenNew()
        {
            var form = host.CreateForm(typeof(frmQuabeTo), null);
            form.Show();
            return form;
        }

        /// <summary>Adds a channel through the host: sign in, choose the channel "Anna games", OK.</summary>
        private Channel AddChannel()
        {
            WhenShown<frmQuabeTo>(form =>
            {
                SignIn(form, "anna-pass");
                // "102" is the value behind "Anna games".
                Get<ComboBox>(form, "cboStreamChannel").SelectedValue = "102";
                Click(form, "btnOK");
            });
            Assert.True(host.EditChannel(null, typeof(frmQuabeTo), null));
            return NewHost().Channels.Single().Channel;
        }

        [Fact]
        public void SignInStoresTheTokenAndListsTheChannels()
        {
            using (var form = OpenNew())
            {
                SignIn(form, "anna-pass");

                // The key is the service id followed by the user name; Single() fails unless
                // exactly one entry was stored.
                var saved = ServicePropertiesList.Deserialize(NewHost().LoadShareServiceData(form.ServiceId + "anna")).Single();
                Assert.Equal("anna", saved.GetStringProperty("username"));
                Assert.Equal(Token(form), saved.GetStringProperty("access_token"));
                Assert.Equal(new[] { "Anna live", "Anna games" }, ListedChannels(form));
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData("wrong", "Wrong username or password.")]
        [InlineData("", null)]
        public void RefusedOrMissingPasswordListsNothing(string password, string message)
        {
            using (var form = OpenNew())
            {
                SignIn(form, password);

                Assert.Empty(ListedChannels(form));
                // An empty password shows no message, while a wrong one shows exactly one.
                Assert.Equal(message == null ? new string[0] : new[] { message }, Messages);
                Assert.False(((Auth)form.StreamAuth).IsAuthorized);
            }
        }

        [Fact]
        public void SavingKeepsTheChosenChannel()
        {
            var channel = AddChannel();

            Assert.Equal("102", channel.StreamChannel);
            Assert.Equal("anna", channel.Username);
            Assert.Equal("QuabeTo.ru - anna", channel.Name);
        }

        [Fact]
        public void ReopeningRestoresTheSavedTokenAndListsTheChannels()
        {
            var channel = AddChannel();
            // A new frmQuabeTo is made only to read ServiceId.
            var saved = ServicePropertiesList.Deserialize(host.LoadShareServiceData(new frmQuabeTo().ServiceId + "anna")).Single();
            string token = null;
            List<string> listed = null;
            WhenShown<frmQuabeTo>(form =>
            {
                token = Token(form);
                listed = ListedChannels(form);
                // This check runs inside the handler, so a failure here surfaces during
                // EditChannel.
                Assert.Equal("102", Get<ComboBox>(form, "cboStreamChannel").SelectedValue);
                // Cancel closes without saving, so the stored token stays unchanged for the
                // comparison below.
                Click(form, "btnCancel");
            });

            NewHost().EditChannel(null, typeof(frmQuabeTo), NewHost().Channels.Single());

            Assert.Equal(saved.GetStringProperty("access_token"), token);
            Assert.Equal(new[] { "Anna live", "Anna games" }, listed);
        }

        [Fact]
        public void SigningInAgainReplacesTheStoredToken()
        {
            string newest = null, restored = null;
            WhenShown<frmQuabeTo>(form =>
            {
                // Good, wrong, then good again: the token kept must be the last successful one,
                // not the first.
                SignIn(form, "anna-pass");
                SignIn(form, "wrong");
                SignIn(form, "anna-pass");
                newest = Token(form);
                Click(form, "btnOK");
            });
            // Saves the channel together with the newest token.
            host.EditChannel(null, typeof(frmQuabeTo), null);
            WhenShown<frmQuabeTo>(form =>
            {
                restored = Token(form);
                Click(form, "btnCancel");
            });

            NewHost().EditChannel(null, typeof(frmQuabeTo), NewHost().Channels.Single());

            Assert.Equal(newest, restored);
        }

        [Fact]
        public void ATokenTheSiteNoLongerKnowsShowsItsMessage()
        {
            using (var form = OpenNew())
            {
                SignIn(form, "anna-pass");
                ((Auth)form.StreamAuth).AccessTokenJson = new AccessTokenJson { username = "anna", access_token = "expired" };

                // Validating the user name box is expected to check the token again and report it.
                Validate(form, "txtUsername");

                Assert.Equal(new[] { "The access token is missing or not valid." }, Messages);
            }
        }

        [Fact]
        public void StartHandsTheHostThePublishUrlAndMonitorsViewers()
        {
            var channel = AddChannel();
            // Sets the server's viewer count for channel 102 to 42 before the start.
            StandIn.Post("_admin/quabeto/viewers?channel_id=102&count=42");
            // A restarted host, so Start has to rely on the stored token.
            var restarted = NewHost();
            var broadcast = new Broadcast(restarted.CreateForm(typeof(frmQuabeTo), channel), channel);
            var polled = new ManualResetEventSlim();
            // Polled sets the event, and the wait below allows up to 10 s for the first poll.
            broadcast.Polled += b => polled.Set();

            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/live", broadcast.Args.RtmpUrl);
            Assert.StartsWith("102-", broadcast.Args.StreamName);
            Assert.True(polled.Wait(10000));
            Assert.Equal(42, broadcast.Monitor.Viewers);
            // The poll interval is 15000 ms.
            Assert.Equal(15000, broadcast.Monitor.Interval);
            broadcast.Stop();
        }

        [Fact]
        public void WithoutAStoredTokenTheStartIsRefused()
        {
            // No token is stored for this channel in this test, so Start is expected to fail.
            var channel = new Channel { Username = "anna", StreamChannel = "102" };
            var broadcast = new Broadcast(host.CreateForm(typeof(frmQuabeTo), channel), channel);

            Assert.False(broadcast.Start());
            Assert.StartsWith("Authorization required", broadcast.Error);
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = OpenNew())
            {
                // A max bitrate of 4000 is expected to give 8000 for both buffers.
                Assert.Equal(new decimal[] { 8000, 8000 }, BuffersAfterReset(form, 4000));
            }
        }

        [Fact]
        public void APreinstalledChannelGetsTheDefaults()
        {
            // A pre-installed channel is expected to have 9000k/18000k replaced by the 2500k/5000k
            // defaults, with the user name kept.
            var channel = new Channel { Username = "anna", IsPreInstalled = true, MaxBitrate = "9000k", BufferSize = "18000k" };
            using (var form = host.CreateForm(typeof(frmQuabeTo), channel))
            {
                form.Show();

                Assert.Equal(new[] { "2500k", "5000k", "anna" }, new[] { form.Channel.MaxBitrate, form.Channel.BufferSize, form.Channel.Username });
            }
        }
    }
}
