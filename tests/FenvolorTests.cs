/*
 * Exercises the FenvolorProps channel form through AddinHost. Each test either opens the form for
 * a new channel or adds one through EditChannel, then drives the form's controls by name and
 * checks the listed channels, the collected Messages and the stored Channel. Handlers given to
 * WhenShown are registered before the call that shows the dialog they answer. AddChannel and the
 * Broadcast tests read the saved channel back through a fresh NewHost(), so they depend on what an
 * earlier host stored. The constructor's StandIn.Server check and the HOSTSDK_PORT443 reset in
 * Dispose bracket every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Fenvolor;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class FenvolorTests : TestSupport
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own host from
        /// NewHost().
        /// </summary>
        private readonly AddinHost host;

        public FenvolorTests()
        {
            // Fails a test at once when StandIn.Server is null, before any form tries to reach it.
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            // Environment variables are process-wide, so the value set by the port 443 theory is
            // cleared here; otherwise a later test would see its open or blocked state.
            Environment.SetEnvironmentVariable("HOSTSDK_PORT443", null);
            base.Dispose();
        }

        private ChannelProps OpenNew()
        {
            var form = host.CreateForm(typeof(FenvolorProps), null);
            form.Show();
            return form;
        }

        /// <summary>Types user name and password, then opens the channel list.</summary>
        private static void SignIn(ChannelProps form, string username, string password)
        {
            // Both boxes are filled before the drop-down, because the tests expect the sign-in
            // outcome (a channel list or one message) only after the drop-down step.
            SetText(form, "txtUsername", username);
            SetText(form, "txtPassword", password);
            DropDown(form, "cboStreamChannel");
        }

        /// <summary>Adds a channel through the host: sign in as fiona, choose "Fiona tennis", OK.</summary>
        private Channel AddChannel()
        {
            // Registered before EditChannel below, which shows the form this handler answers;
            // "f-102" is the value behind "Fiona tennis".
            WhenShown<FenvolorProps>(form =>
            {
                SignIn(form, "fiona", "fiona-pass");
                Get<ComboBox>(form, "cboStreamChannel").SelectedValue = "f-102";
                Click(form, "btnOK");
            });
            // A null channel asks the host to add a new one; true means it was saved.
            Assert.True(host.EditChannel(null, typeof(FenvolorProps), null));
            // Reading through a fresh host checks that the channel was stored, and Single() fails
            // unless exactly one was.
            return NewHost().Channels.Single().Channel;
        }

        [Fact]
        public void FenvolorIsListedAndOpensWithTheDelayHiddenAndTheSignUpLinkSet()
        {
            Assert.Contains(typeof(FenvolorProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = OpenNew())
            {
                // Pumps queued window messages before the visibility and text checks.
                Application.DoEvents();

                Assert.False(Get<Control>(form, "flpStreamDelay").Visible);
                Assert.Equal("https://www.fenvolor.com/register", form.SignUpLinkUrl);
                Assert.Equal("No Fenvolor account? Sign up here.", Get<Control>(form, "lnkSignUpHere").Text);
                Assert.Empty(Messages);
            }
        }

        [Fact]
        public void SignInListsTheAccountsChannels()
        {
            using (var form = OpenNew())
            {
                SignIn(form, "fiona", "fiona-pass");

                // Both the order and the names matter, because Assert.Equal compares the sequences
                // element by element.
                Assert.Equal(new[] { "Fiona football", "Fiona tennis" }, ListedChannels(form));
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData("", "fiona-pass", "Please enter your Fenvolor user name.")]
        [InlineData("fiona", "", "Please enter your Fenvolor password.")]
        [InlineData("fiona", "wrong", "The Fenvolor user name or password is wrong.")]
        [InlineData("hanna", "hanna-pass", "This Fenvolor account is not registered for live streaming. Please finish the registration on the Fenvolor site.")]
        public void EachRefusedSignInShowsItsOwnMessage(string username, string password, string message)
        {
            using (var form = OpenNew())
            {
                SignIn(form, username, password);

                // Every refusal leaves the list empty and shows exactly one message. The first two
                // rows leave a box empty, and the last two are refused for the account itself.
                Assert.Empty(ListedChannels(form));
                Assert.Equal(new[] { message }, Messages);
            }
        }

        [Theory]
        [InlineData("fiona", new[] { "Low", "Medium", "Standard" })]
        [InlineData("gustav", new[] { "Low", "Medium", "Standard", "High", "Very High" })]
        public void TheEncodingDialogListsOnlyTheQualitiesTheAccountAllows(string username, string[] qualities)
        {
            using (var form = OpenNew())
            {
                // Passwords follow the pattern user name plus "-pass", so gustav signs in with
                // "gustav-pass".
                SignIn(form, username, username + "-pass");
                List<string> listed = null;
                WhenShown<VideoEncodingConfig>(vec =>
                {
                    // The qualities are read first and the dialog is cancelled, so the form is
                    // left unchanged.
                    listed = vec.cboQuality.Items.Cast<string>().ToList();
                    vec.btnCancel.PerformClick();
                });

                Click(form, "pnlNConfigure");

                // fiona is offered three qualities and gustav five, in the same order each time.
                Assert.Equal(qualities, listed);
            }
        }

        [Fact]
        public void ResetTakesTheExtraParametersFromTheChannelDefaultsAndTheBufferFromTheMaxBitrate()
        {
            using (var form = OpenNew())
            {
                // ChannelDefaults2 is non-public, so it is read through reflection. The test sets
                // CodecCommands on the returned object and expects Reset to bring that value back.
                var defaults = (Channel)typeof(ChannelProps).GetProperty("ChannelDefaults2", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                defaults.CodecCommands = "ex:profile:main";
                // With 3000 as the max bitrate, Reset is expected to set both buffers to 6000,
                // twice the value.
                Get<NumericUpDown>(form, "numMaxBitrate2").Value = 3000;
                string[] afterReset = null;
                WhenShown<VideoEncodingConfig>(vec =>
                {
                    // A different value is typed first, so the check can show that Reset replaced
                    // it.
                    vec.txtExtra.Text = "ex:profile:high";
                    vec.btnReset.PerformClick();
                    // The values are captured between Reset and OK, before OK can change them.
                    afterReset = new[] { vec.txtExtra.Text, vec.numBuffer.Value.ToString(), vec.numBuffer2.Value.ToString() };
                    vec.btnOK.PerformClick();
                });

                Click(form, "pnlNConfigure");

                Assert.Equal(new[] { "ex:profile:main", "6000", "6000" }, afterReset);
                // After OK, the form's channel keeps the extra parameters that Reset restored.
                Assert.Equal("ex:profile:main", form.Channel.CodecCommands);
            }
        }

        [Theory]
        [InlineData("btnOK", false, "Fenvolor needs port 443, which seems to be blocked on this network.")]
        [InlineData("lblTestBW", false, "Fenvolor needs port 443, which seems to be blocked on this network.")]
        [InlineData("lblTestBW", true, "Please enter your user name.")]
        public void OkAndTheBandwidthTestCheckPort443First(string button, bool port443Open, string message)
        {
            // bool.ToString() gives "True" or "False".
            Environment.SetEnvironmentVariable("HOSTSDK_PORT443", port443Open.ToString());
            using (var form = OpenNew())
            {
                Click(form, button);

                // With the port blocked, both buttons stop with the port message. With it open,
                // the bandwidth test goes on and complains about the empty user name. In every row
                // the form stays open.
                Assert.Equal(new[] { message }, Messages);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void OkSavesTheChosenChannelWithTheDefaults()
        {
            var channel = AddChannel();

            // The name is "Fenvolor Sports Network - " followed by the user name.
            Assert.Equal(new[] { "fiona", "fiona-pass", "f-102", "Fenvolor Sports Network - fiona" }, new[] { channel.Username, channel.Password, channel.StreamChannel, channel.Name });
            Assert.Equal(new[] { "2500k", "5000k", "x264" }, new[] { channel.MaxBitrate, channel.BufferSize, channel.VCodec });
            Assert.Equal(0, channel.Delay);
        }

        [Theory]
        [InlineData(false, "9000k")]
        [InlineData(true, "2500k")]
        public void AnEditedChannelKeepsItsEncoderUnlessPreinstalledAndLosesItsDelay(bool preInstalled, string maxBitrate)
        {
            // MaxBitrate 9000k and Delay 5 are chosen so the test can see which values survive
            // opening the form.
            var channel = new Channel { Username = "fiona", Password = "fiona-pass", StreamChannel = "f-101", IsPreInstalled = preInstalled, MaxBitrate = "9000k", Delay = 5 };
            using (var form = host.CreateForm(typeof(FenvolorProps), channel))
            {
                form.Show();

                // A pre-installed channel gets the default 2500k, and any other channel keeps its
                // 9000k. User and channel id are kept in both cases.
                Assert.Equal(new[] { maxBitrate, "fiona", "f-101" }, new[] { form.Channel.MaxBitrate, form.Channel.Username, form.Channel.StreamChannel });
                Assert.Equal(0, form.Channel.Delay);
                // Opening a channel that has saved credentials lists its channels without calling
                // SignIn.
                Assert.Equal(new[] { "Fiona football", "Fiona tennis" }, ListedChannels(form));
            }
        }

        [Fact]
        public void StartHandsTheHostTheChosenChannelsIngest()
        {
            var channel = AddChannel();
            // Built from a form of a fresh host and the channel that AddChannel stored.
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(FenvolorProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/fenvolor", broadcast.Args.RtmpUrl);
            // Only the prefix is checked: the channel id and a dash, followed by a part that
            // varies.
            Assert.StartsWith("f-102-", broadcast.Args.StreamName);
            broadcast.Stop();
        }

        [Theory]
        [InlineData("wrong", "f-102", "The Fenvolor user name or password is wrong.")]
        [InlineData("fiona-pass", "g-201", "Fenvolor refused the sign-in. Please try again later.")]
        public void ARefusedStartTellsTheHostWhy(string password, string channelId, string error)
        {
            // Built in memory and never saved. The second row has a correct password and channel
            // g-201, and the test expects a general refusal for it.
            var channel = new Channel { Username = "fiona", Password = password, StreamChannel = channelId };
            var broadcast = new Broadcast(host.CreateForm(typeof(FenvolorProps), channel), channel);

            Assert.False(broadcast.Start());

            Assert.Equal(error, broadcast.Error);
        }
    }
}
