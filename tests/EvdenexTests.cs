/*
 * Exercises the Evdenex add-in against StandIn.Server: a new channel's defaults, saving a channel
 * from a static key, the warning for a low max bitrate, starting a broadcast and resetting the
 * encoder buffers. AddChannel fills the key and an optional bitrate in a WhenShown callback,
 * clicks OK and runs an optional check on the form. It then cancels a form that is still open and
 * reports whether the shared host's EditChannel saved a channel. Saved state is read back through
 * NewHost, and message boxes are observed through Messages.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Evdenex;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class EvdenexTests : TestSupport
    {
        /// <summary>
        /// The key the tests expect to resolve to the account "anna".
        /// </summary>
        private const string AnnaKey = "ev-anna-5f2c91";
        private readonly AddinHost host;

        public EvdenexTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            // Set by the defaults test; cleared so the resolution cap does not reach later tests
            // in the process.
            Environment.SetEnvironmentVariable("HOSTSDK_MAXALLOWED_RESOLUTION", null);
            base.Dispose();
        }

        /// <summary>Adds a channel through the host: the key, an optional max bitrate, OK. True when saved.</summary>
        private bool AddChannel(string key, decimal maxBitrate = 0, Action<EvdenexProps> afterOk = null)
        {
            WhenShown<EvdenexProps>(form =>
            {
                SetText(form, "txtUsername", key);
                // Zero leaves the form's default max bitrate in place.
                if (maxBitrate > 0)
                    Get<NumericUpDown>(form, "numMaxBitrate2").Value = maxBitrate;
                Click(form, "btnOK");
                if (afterOk != null)
                    afterOk(form);
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            return host.EditChannel(null, typeof(EvdenexProps), null);
        }

        [Fact]
        public void ANewChannelHasTheDefaultsCappedAndTheAudioForcedWithoutALicence()
        {
            Assert.Contains(typeof(EvdenexProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            Assert.Equal(16, AddinHost.ServiceIcon(typeof(EvdenexProps)).Width);
            // Caps new channels at 960x540.
            Environment.SetEnvironmentVariable("HOSTSDK_MAXALLOWED_RESOLUTION", "960,540");

            using (var form = host.CreateForm(typeof(EvdenexProps), null))
            {
                form.Show();

                Assert.Equal(new[] { 960, 540 }, new[] { form.Channel.VideoWidth, form.Channel.VideoHeight });
                // Audio format "18" at "44100/1" and a max bitrate of 2500 are what the form sets
                // on a new channel.
                Assert.Equal(new[] { "18", "44100/1" }, new[] { form.Channel.AudioFormat, form.Channel.AudioFormat2 });
                Assert.Equal("2500", Get<NumericUpDown>(form, "numMaxBitrate2").Value.ToString());
            }
        }

        [Fact]
        public void AKnownKeySavesTheAccountsChannelWithItsLink()
        {
            Assert.True(AddChannel(AnnaKey));

            var channel = NewHost().Channels.Single().Channel;
            Assert.Equal("Evdenex - anna", channel.Name);
            Assert.Equal(channel.Name, channel.DisplayName);
            // The link and the "anna-" stream name prefix both follow the account behind the key.
            Assert.Equal(StandIn.Server.BaseUrl + "evdenex/anna-live", channel.Link);
            Assert.Equal(new[] { AnnaKey, "rtmp://127.0.0.1/evdenex", "18" }, new[] { channel.Username, channel.RtmpUrl, channel.AudioFormat });
            Assert.StartsWith("anna-", channel.StreamName);
            Assert.Empty(Messages);
        }

        [Theory]
        [InlineData("not-a-key", "msgEvdenexInvalidStaticKey")]
        [InlineData("  ", null)]
        public void AnUnknownOrEmptyKeyIsRefusedAndNothingSaved(string key, string messageKey)
        {
            var stillOpen = false;
            string expected = null;
            Assert.False(AddChannel(key, 0, form =>
            {
                stillOpen = form.Visible;
                // A whitespace-only key is expected to show this literal text rather than a
                // localized lookup; the form stays open in both rows.
                expected = messageKey == null ? "Static Key must be specified" : form.GetLocalizedText(messageKey);
            }));

            Assert.True(stillOpen);
            Assert.Equal(new[] { expected }, Messages);
            Assert.Empty(NewHost().Channels);
        }

        [Theory]
        [InlineData(DialogResult.Cancel, false)]
        [InlineData(DialogResult.OK, true)]
        public void ABitrateBelowTheMinimumAsksFirst(DialogResult answer, bool saved)
        {
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return answer;
            };

            // 1000 is below the 1370 minimum that the message states for 720p at 30; Cancel keeps
            // the channel from being saved, while OK saves "1000k".
            Assert.Equal(saved, AddChannel(AnnaKey, 1000));

            Assert.Equal(new[] { "The max bitrate 1000 is below 1370, the minimum for 720p @ 30. Keep it anyway?" }, Messages);
            Assert.Equal(saved ? new[] { "1000k" } : new string[0], NewHost().Channels.Select(c => c.Channel.MaxBitrate));
        }

        [Fact]
        public void StartHandsTheHostTheAccountsIngest()
        {
            Assert.True(AddChannel(AnnaKey));
            var channel = NewHost().Channels.Single().Channel;
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(EvdenexProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/evdenex", broadcast.Args.RtmpUrl);
            // The stream name handed over is the one saved with the channel.
            Assert.Equal(channel.StreamName, broadcast.Args.StreamName);
            broadcast.Stop();
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = host.CreateForm(typeof(EvdenexProps), null))
            {
                form.Show();
                // With a max bitrate of 3000, both buffers come out at 6000.
                Assert.Equal(new decimal[] { 6000, 6000 }, BuffersAfterReset(form, 3000));
            }
        }
    }
}
