/*
 * Tests the WowzaProps form and its WowzaAuthorizeForm dialog against a scripted transcoder API on
 * StandIn.Server. Authorizing takes an API key and an access key and lists the transcoders that
 * key pair can see. The chosen transcoder's id is stored with the keys in a profile keyed by the
 * add-in's GUID followed by the channel's stream name. Broadcast uses that profile to start and
 * stop the transcoder, and its monitor stops the stream once the transcoder is stopped or deleted.
 * Tests post to _admin endpoints to change server state between steps, and they read saved data
 * through fresh hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using Wowza;
using Xunit;

namespace Tests
{
    public class WowzaTests : TestSupport
    {
        /// <summary>
        /// Each pair is the API key then the access key, the order in which Authorize and State
        /// index them. Each pair sees its own transcoders.
        /// </summary>
        private static readonly string[] Anna = { "wz-api-anna-41c7", "wz-access-anna-9e02" };
        private static readonly string[] Boris = { "wz-api-boris-07b5", "wz-access-boris-c31a" };
        private readonly AddinHost host;

        public WowzaTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        /// <summary>
        /// The form is shown modelessly, so the test can keep clicking it. A null channel stands
        /// for a new one.
        /// </summary>
        private ChannelProps OpenForm(Channel channel)
        {
            var form = host.CreateForm(typeof(WowzaProps), channel);
            form.Show();
            return form;
        }

        /// <summary>
        /// Clicks Authorize, types the keys and Next, then picks the transcoder by name and OK
        /// (null: Cancel). The names the dialog listed.
        /// </summary>
        private static List<string> Authorize(ChannelProps form, string[] keys, string transcoder)
        {
            List<string> listed = null;
            // The handler is queued before the Authorize click below, because the dialog is modal.
            WhenShown<WowzaAuthorizeForm>(dialog =>
            {
                SetText(dialog, "txtApiKey", keys[0]);
                SetText(dialog, "txtAccessKey", keys[1]);
                Click(dialog, "btnNext");
                var combo = Get<ComboBox>(dialog, "cboTranscoder");
                // Items are KeyValuePair entries whose Value is the display name. The list is
                // captured before anything is selected.
                listed = combo.Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value).ToList();
                combo.SelectedItem = combo.Items.Cast<KeyValuePair<string, string>>().FirstOrDefault(i => i.Value == transcoder);
                // A null transcoder means the dialog is left with Cancel.
                Click(dialog, transcoder != null ? "btnOK" : "btnCancel");
            });
            Click(form, "btnAuthorize");
            return listed;
        }

        private static string[] Shown(ChannelProps form)
        {
            // The button caption toggles between Authorize and Deauthorize, so it shows the
            // authorization state.
            return new[] { Get<TextBox>(form, "txtTranscoder").Text, Get<Button>(form, "btnAuthorize").Text };
        }

        /// <summary>Adds a channel through the host, authorized with the keys and the transcoder.</summary>
        private Channel AddChannel(string[] keys, string transcoder)
        {
            WhenShown<WowzaProps>(form =>
            {
                Authorize(form, keys, transcoder);
                Click(form, "btnOK");
            });
            Assert.True(host.EditChannel(null, typeof(WowzaProps), null));
            // Last returns the most recently stored channel.
            return NewHost().Channels.Last().Channel;
        }

        private ServiceProperties StoredProfile(Channel channel)
        {
            // The GUID is followed by the channel's stream name, so each channel has its own
            // stored profile.
            return ServicePropertiesList.Deserialize(NewHost().LoadShareServiceData(new Guid("3B449F99-7156-4CA6-A297-51E4D07F225C") + channel.StreamName)).Single();
        }

        /// <summary>
        /// Asks the server directly for a transcoder's state, sending the key pair as wsc headers.
        /// Tests look for "started" or "stopped" in the raw response.
        /// </summary>
        private static string State(string[] keys, string transcoderId)
        {
            using (var client = new WebClient())
            {
                client.Headers["wsc-api-key"] = keys[0];
                client.Headers["wsc-access-key"] = keys[1];
                return client.DownloadString(StandIn.Server.BaseUrl + "wowza/api/v1/transcoders/" + transcoderId + "/state");
            }
        }

        [Fact]
        public void AuthorizingListsTheTranscodersAndShowsTheChosenOne()
        {
            using (var form = OpenForm(null))
            {
                Assert.Equal(new[] { "Click Authorize to choose a transcoder", "Authorize" }, Shown(form));

                Assert.Equal(new[] { "Anna main", "Anna backup" }, Authorize(form, Anna, "Anna main"));

                Assert.Equal(new[] { "Anna main", "Deauthorize" }, Shown(form));
                // The RTMP URL and stream name come from the chosen transcoder.
                Assert.Equal(new[] { "rtmp://127.0.0.1:1935/app-anna01", "anna-main-5d3f" }, new[] { form.Channel.RtmpUrl, form.Channel.StreamName });
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData("wz-api-anna-41c7", "wrong", "The API key or access key is not valid.")]
        [InlineData("wz-api-anna-41c7", " ", "Please enter the API key and the access key.")]
        public void WrongOrMissingKeysAreRefused(string apiKey, string accessKey, string message)
        {
            using (var form = OpenForm(null))
            {
                // Refused keys never fill the transcoder list, so the captured list is empty.
                Assert.Empty(Authorize(form, new[] { apiKey, accessKey }, null));

                Assert.Equal(new[] { message }, Messages);
                Assert.Equal(new[] { "Click Authorize to choose a transcoder", "Authorize" }, Shown(form));
            }
        }

        [Fact]
        public void OkSavesTheTranscoderAndTheProfile()
        {
            var channel = AddChannel(Anna, "Anna main");

            // The channel name combines the transcoder's name and its id, and DisplayName matches
            // it.
            Assert.Equal("Wowza - Anna main (tc4nna01)", channel.Name);
            Assert.Equal(channel.Name, channel.DisplayName);
            var profile = StoredProfile(channel);
            Assert.Equal(new[] { Anna[0], Anna[1], "tc4nna01" }, new[] { "api_key", "access_key", "transcoder_id" }.Select(profile.GetStringProperty));
        }

        [Fact]
        public void OkWithoutAuthorizationSavesNothing()
        {
            WhenShown<WowzaProps>(form =>
            {
                Click(form, "btnOK");
                Click(form, "btnCancel");
            });

            Assert.False(host.EditChannel(null, typeof(WowzaProps), null));

            Assert.Equal(new[] { "Authorization required: click Authorize and choose a transcoder." }, Messages);
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void DeauthorizeClearsTheStoredAuthorization()
        {
            var channel = AddChannel(Anna, "Anna main");
            using (var form = OpenForm(channel))
            {
                Assert.Equal(new[] { "Anna main", "Deauthorize" }, Shown(form));

                // On an authorized form, the same button deauthorizes and clears the stored keys.
                Click(form, "btnAuthorize");

                Assert.Equal(new[] { "Click Authorize to choose a transcoder", "Authorize" }, Shown(form));
                Assert.Null(StoredProfile(channel).GetStringProperty("api_key"));
            }
        }

        [Fact]
        public void ReopeningDeauthorizesWhenTheSiteNoLongerKnowsTheTranscoder()
        {
            var channel = AddChannel(Boris, "Boris late show");
            // The server deletes the transcoder after the add. On opening, the form finds it gone,
            // deauthorizes and clears the stored transcoder id.
            StandIn.Post("_admin/wowza/transcoders/tcb0ris2/delete");

            using (var form = OpenForm(channel))
            {
                Assert.Equal(new[] { "Click Authorize to choose a transcoder", "Authorize" }, Shown(form));
                Assert.Null(StoredProfile(channel).GetStringProperty("transcoder_id"));
            }
        }

        [Fact]
        public void StartStartsTheTranscoderAndStopStopsIt()
        {
            var channel = AddChannel(Anna, "Anna main");
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(WowzaProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.Equal(new[] { "rtmp://127.0.0.1:1935/app-anna01", "anna-main-5d3f" }, new[] { broadcast.Args.RtmpUrl, broadcast.Args.StreamName });
            // The state is read straight from the server with the same keys, after Start and again
            // after Stop.
            Assert.Contains("\"started\"", State(Anna, "tc4nna01"));
            // This monitor reports no viewer count.
            Assert.False(broadcast.Monitor.SupportViewerCount);
            broadcast.Stop();
            Assert.Contains("\"stopped\"", State(Anna, "tc4nna01"));
        }

        [Fact]
        public void WithoutAStoredAuthorizationTheStartIsRefused()
        {
            // Nothing is authorized or stored for this channel, so Start fails with an Error
            // message.
            var channel = new Channel { RtmpUrl = "rtmp://127.0.0.1:1935/app-anna01", StreamName = "anna-main-5d3f" };
            var broadcast = new Broadcast(host.CreateForm(typeof(WowzaProps), channel), channel);

            Assert.False(broadcast.Start());
            Assert.StartsWith("Authorization required", broadcast.Error);
        }

        [Theory]
        [InlineData("stop", "Anna main", "tc4nna01")]
        [InlineData("delete", "Boris studio", "tcb0ris1")]
        public void TheMonitorStopsTheStreamWhenTheTranscoderIsStoppedOrDeleted(string action, string transcoder, string id)
        {
            // The first key pair owns "Anna main", and the second owns the other transcoders used
            // here.
            var channel = AddChannel(transcoder == "Anna main" ? Anna : Boris, transcoder);
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(WowzaProps), channel), channel);
            var polls = 0;
            var stopped = new ManualResetEventSlim();
            broadcast.Polled += b =>
            {
                // Still live after the first poll; then the transcoder goes and the next poll comes soon.
                if (++polls == 1)
                {
                    // A short interval makes the second poll follow soon, so the wait stays well
                    // under its limit.
                    b.Monitor.Interval = 100;
                    StandIn.Post("_admin/wowza/transcoders/" + id + "/" + action);
                }
            };
            broadcast.StoppedByMonitor += b => stopped.Set();

            Assert.True(broadcast.Start());

            Assert.True(stopped.Wait(10000));
            // Exactly two polls run: the second finds the transcoder stopped or deleted and stops
            // the stream, so no further poll happens.
            Assert.Equal(2, polls);
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = OpenForm(null))
            {
                // With no channel, both buffers come from the 3500 passed in, giving twice that
                // value, 7000.
                Assert.Equal(new decimal[] { 7000, 7000 }, BuffersAfterReset(form, 3500));
            }
        }
    }
}
