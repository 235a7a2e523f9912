/*
 * Each test drives the BeamProps dialog against the local server at StandIn.Server. Clicking
 * Authorize signs in and stores the tokens in the user's profile, which Stored reads back. The
 * BEAMCLIENTID and BEAMSTANDINUSER environment variables choose the client id and the signed-in
 * user the server sees. StandIn.Post calls admin routes that change server state, such as expiring
 * a token. Dispose restores the variables and clears UserCountryData, so no test's settings reach
 * the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BeamFTL;
using BriviRa.Quamelix.AddinFramework;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class BeamFTLTests : TestSupport
    {
        private const string ServiceId = "79c0ec5a-f764-4cbf-9841-e9e5910afcec";
        /// <summary>
        /// Every refused or failed API call shows this text, a newline, then the server's detail.
        /// </summary>
        private const string ApiError = "The service refused the request or could not be reached.";
        private readonly AddinHost host;

        public BeamFTLTests()
        {
            // Fails at once if the local server did not start, instead of timing out in a later
            // call.
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            // Restores the accepted client id, and clears the user override so the server's
            // default user signs in again.
            Environment.SetEnvironmentVariable("BEAMCLIENTID", "local-client");
            Environment.SetEnvironmentVariable("BEAMSTANDINUSER", null);
            AppDomain.CurrentDomain.SetData("UserCountryData", null);
            base.Dispose();
        }

        private static string Ingest(string code)
        {
            return "rtmp://" + code + ".ingest.beam.invalid:1935/beam";
        }

        /// <summary>A value the add-in stored in the user's profile; null when none.</summary>
        private string Stored(string name, string user = "anna")
        {
            // The profile key is ServiceId followed directly by the user name. The stored bytes
            // are turned back into the string.
            var profile = ServicePropertiesList.Deserialize(NewHost().LoadShareServiceData(ServiceId + user)).FirstOrDefault();
            var bytes = profile != null ? profile.GetDataProperty(name) : null;
            return bytes == null ? null : (string)ChannelProps.BytesToObject(bytes);
        }

        private static List<string> Items(Form form, string name)
        {
            var combo = Get<ComboBox>(form, name);
            // GetItemText returns the text the combo shows, not the underlying item values.
            return combo.Items.Cast<object>().Select(combo.GetItemText).ToList();
        }

        /// <summary>
        /// The caller owns the shown form and disposes it.
        /// </summary>
        private ChannelProps Open(Channel channel = null)
        {
            var form = NewHost().CreateForm(typeof(BeamProps), channel);
            form.Show();
            return form;
        }

        /// <summary>Adds a channel through the host: Authorize, the optional edit, OK.</summary>
        private Channel AddChannel(Action<BeamProps> edit = null)
        {
            WhenShown<BeamProps>(form =>
            {
                Click(form, "lblAuthorize");
                if (edit != null)
                    edit(form);
                Click(form, "btnOK");
            });
            // True means OK saved. Single() on a fresh host asserts that exactly one channel was
            // persisted.
            Assert.True(host.EditChannel(null, typeof(BeamProps), null));
            return NewHost().Channels.Single().Channel;
        }

        [Fact]
        public void AuthorizeShowsTheAccountItsChannelAndTheIngests()
        {
            Assert.Contains(typeof(BeamProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = Open())
            {
                // This placeholder stands in the user box while signed out.
                Assert.Equal("Click Authorize to sign in", Get<Control>(form, "txtUsername").Text);

                Click(form, "lblAuthorize");

                Assert.Equal(new[] { "anna", "Deauthorize" }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text });
                Assert.Equal(new[] { "Anna plays" }, Items(form, "cboStreamChannel"));
                // The automatic choice comes first, followed by one entry per ingest the server
                // lists.
                Assert.Equal(new[] { "Automatic (best server)", "US: Dallas, TX", "EU: Amsterdam, NL", "Asia: Tokyo, JP" }, Items(form, "cboIngestWithPing"));
                // Tokens reach the profile at Authorize itself, before any OK.
                Assert.NotNull(Stored("access_token"));
                Assert.Empty(Messages);
            }
        }

        [Fact]
        public void DeauthorizeForgetsTheTokensAndReopeningStaysSignedOut()
        {
            AddChannel();
            WhenShown<BeamProps>(form =>
            {
                // On a signed-in form the same link deauthorizes. The check after Cancel shows
                // that the tokens are dropped even though nothing is saved.
                Click(form, "lblAuthorize");
                Click(form, "btnCancel");
            });
            host.EditChannel(null, typeof(BeamProps), host.Channels.Single());

            Assert.Null(Stored("access_token"));
            using (var form = Open(NewHost().Channels.Single().Channel))
            {
                Assert.Equal("Authorize", Get<Control>(form, "lblAuthorize").Text);
                Assert.Empty(Items(form, "cboStreamChannel"));
            }
        }

        /// <summary>
        /// First row: an unknown client id makes the server refuse the authorization page, then the
        /// code. Second row: the page passes with no error and only the made-up code is refused.
        /// </summary>
        [Theory]
        [InlineData("unknown-client", null, "Unknown client.")]
        [InlineData("local-client", "nobody", null)]
        public void ARefusedPageOrCodeShowsTheErrorAndLeavesTheFormSignedOut(string clientId, string signedIn, string pageError)
        {
            Environment.SetEnvironmentVariable("BEAMCLIENTID", clientId);
            Environment.SetEnvironmentVariable("BEAMSTANDINUSER", signedIn);
            using (var form = Open())
            {
                WhenShown<oAuth2>(dialog =>
                {
                    // Switching the client id back inside the dialog means the code check sees the
                    // accepted id. With that, the page refusal is the only error the unknown id
                    // causes.
                    Environment.SetEnvironmentVariable("BEAMCLIENTID", "local-client");
                    SetText(dialog, "txtCode", "not-a-code");
                    Click(dialog, "btnOK");
                    Application.DoEvents();
                    Click(dialog, "btnCancel");
                });
                Click(form, "lblAuthorize");

                // The null page error of the second row is filtered out. Each remaining detail
                // gets the shared ApiError prefix.
                var expected = new[] { pageError, "The code is not valid." }.Where(m => m != null).Select(m => ApiError + Environment.NewLine + m);
                Assert.Equal(expected, Messages);
                Assert.Equal("Click Authorize to sign in", Get<Control>(form, "txtUsername").Text);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReopeningRestoresTheTokensAndRefreshesAnExpiredOne(bool expired)
        {
            AddChannel();
            var token = Stored("access_token");
            if (expired)
                StandIn.Post("_admin/beam/expire?username=anna");

            using (var form = Open(NewHost().Channels.Single().Channel))
            {
                Assert.Equal(new[] { "anna", "Deauthorize" }, new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text });
                Assert.Equal(new[] { "Anna plays" }, Items(form, "cboStreamChannel"));
            }
            // A different stored token proves a refresh happened, and only when the token had
            // expired.
            Assert.Equal(expired, token != Stored("access_token"));
            Assert.Empty(Messages);
        }

        [Fact]
        public void TheEncoderTextResetsFollowsTheCodecAndTheChannelIsForcedToFtl()
        {
            using (var form = Open(new Channel { MaxBitrate = "4000k", BufferSize = "8000k", VCodec = "x264" }))
            {
                var text = Get<TextBox>(form, "txtCodecSettings");
                // The channel's 4000k bitrate and 8000k buffer appear multiplied by 1000 as b and
                // bufsize.
                var own = "&b:4000000&bufsize:8000000&ex:filler:0&ex:fps:10000000/333333";
                Assert.Equal(own, text.Text);

                Click(form, "btnResetVcodecSettings");
                // Reset writes the defaults 2500000 and 5000000. Choosing openh264 afterwards
                // brings back the text built from the channel's own values.
                Assert.Equal("&b:2500000&bufsize:5000000&ex:filler:0&ex:fps:10000000/333333", text.Text);
                Get<ComboBox>(form, "cboCodec1").SelectedItem = "openh264";
                Assert.Equal(own, text.Text);

                // Opening forces FTL on and the audio codec to libopus, and locks the audio combo.
                Assert.Equal(new[] { "1", "libopus" }, new[] { form.Channel.GetRtmpConfig("useFtl"), form.Channel.ACodec });
                Assert.False(Get<ComboBox>(form, "cboAudioCodec").Enabled);
            }
        }

        [Fact]
        public void OkSignedInSavesTheLinkNameIngestAndEncoderText()
        {
            var channel = AddChannel(form =>
            {
                Get<ComboBoxPing>(form, "cboIngestWithPing").SelectedValue = Ingest("ams");
                SetText(form, "txtCodecSettings", "&b:3000000");
            });

            Assert.Equal(StandIn.Server.BaseUrl + "beam/anna", channel.Link);
            Assert.Equal("Beam FTL - anna", channel.DisplayName);
            Assert.Equal(new[] { Ingest("ams"), Ingest("ams") }, new[] { channel.RtmpUrl, channel.PreferredRtmpUrl });
            // StreamChannel holds the channel id the service returned for the signed-in account.
            Assert.Equal(new[] { "&b:3000000", "anna", "5001", "libopus", "1" }, new[] { channel.CodecCommandsCustom, channel.Username, channel.StreamChannel, channel.ACodec, channel.GetRtmpConfig("useFtl") });
        }

        [Fact]
        public void OkSignedOutShowsTheMessageAndSavesNothing()
        {
            WhenShown<BeamProps>(form =>
            {
                // OK while signed out only warns. Cancel then closes the dialog, so EditChannel
                // returns false.
                Click(form, "btnOK");
                Click(form, "btnCancel");
            });

            Assert.False(host.EditChannel(null, typeof(BeamProps), null));
            Assert.Contains("Please authorize this channel first: click Authorize.", Messages);
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void AChannelWithACodecTheHostLacksStillSaves()
        {
            AddChannel();
            // A video codec the host does not offer makes OK fall back to the default encoder
            // text, and it still saves.
            host.Channels.Single().Channel.VCodec = "libh264aver";
            WhenShown<BeamProps>(form => Click(form, "btnOK"));

            Assert.True(host.EditChannel(null, typeof(BeamProps), host.Channels.Single()));
            Assert.Equal("&b:2500000&bufsize:5000000&ex:filler:0&ex:fps:10000000/333333", NewHost().Channels.Single().Channel.CodecCommandsCustom);
        }

        /// <summary>
        /// With no ingest chosen and no country, the first ingest (dal) is used. A European
        /// continent picks ams. An explicit choice (tyo) wins either way.
        /// </summary>
        [Theory]
        [InlineData(null, null, "dal")]
        [InlineData(null, "eu", "ams")]
        [InlineData("tyo", null, "tyo")]
        public void StartHandsTheHostTheStreamNameTheIngestAndTheShareLink(string chosen, string continent, string expected)
        {
            var channel = AddChannel(form =>
            {
                if (chosen != null)
                    Get<ComboBoxPing>(form, "cboIngestWithPing").SelectedValue = Ingest(chosen);
            });
            // The country is set after the channel is saved, so only Start sees it.
            if (continent != null)
                AppDomain.CurrentDomain.SetData("UserCountryData", new CountryData { continentCode = continent, countryName = "Netherlands" });
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(BeamProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.Equal(Ingest(expected), broadcast.Args.RtmpUrl);
            // The stream name is the channel id, a dash, and 32 lowercase hex digits.
            Assert.Matches("^5001-[0-9a-f]{32}$", broadcast.Args.StreamName);
            Assert.Equal(StandIn.Server.BaseUrl + "beam/anna", broadcast.Args.ShareLink);
            broadcast.Stop();
        }

        [Fact]
        public void AStreamKeyMissingFromTheAnswerIsFetchedAgainAfterARefresh()
        {
            var channel = AddChannel();
            var refreshToken = Stored("refresh_token");
            // Authorizing a second form while the server signs in another user sets up the missing
            // stream key case. Start must still produce a stream name for the saved channel.
            Environment.SetEnvironmentVariable("BEAMSTANDINUSER", "boris");
            using (var form = Open())
                Click(form, "lblAuthorize");
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(BeamProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.StartsWith("5001-", broadcast.Args.StreamName);
            // The changed refresh token shows that the key was fetched again only after a token
            // refresh.
            Assert.NotEqual(refreshToken, Stored("refresh_token"));
        }

        [Fact]
        public void AFormThatWasDeauthorizedRefusesTheStart()
        {
            var channel = AddChannel();
            // The form works on a clone and is deauthorized. Start through it must fail with an
            // "Authorization required" error and not use the saved channel's tokens.
            using (var form = Open(channel.Clone()))
            {
                Click(form, "lblAuthorize");
                var broadcast = new Broadcast(form, channel);

                Assert.False(broadcast.Start());
                Assert.StartsWith("Authorization required", broadcast.Error);
            }
        }
    }
}
