/*
 * Tests the add-in's UStreamProps form, its AutoSetup wizard, its oAuth2 code dialog and Broadcast
 * against scripted sign-in and viewer endpoints on StandIn.Server. WinForms controls are driven by
 * name through TestSupport helpers. Before the action that opens a modal form, a test queues a
 * WhenShown handler, because the form blocks until that handler clicks a button. Saved results are
 * read through fresh hosts from NewHost, so they come from stored data and not from the form in
 * memory. Dispose signs the default account back in, so a test that changes the server's sign-in
 * does not affect the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using UStreamAddIn;
using Xunit;

namespace Tests
{
    public class UStreamAddInTests : TestSupport
    {
        /// <summary>
        /// The text is compared word for word with Messages. It appears when OK is clicked on an
        /// unauthorized form, including after the setup wizard was cancelled.
        /// </summary>
        private const string AuthorizationRequired = "Authorization required: please authorize this add-in with your Ustream account first.";
        private readonly AddinHost host;

        public UStreamAddInTests()
        {
            // The test fails here if the shared server is missing, rather than later inside a
            // form.
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        public override void Dispose()
        {
            // Some tests post an empty username. Without this reset, the following test's
            // Authorize would find nobody signed in.
            StandIn.Post("_admin/ustream/signin?username=anna");
            base.Dispose();
        }

        /// <summary>In the next wizard: Authorize unless authorized, choose the channel, Finish (or Cancel when channel is null).</summary>
        private static void InWizard(string channel)
        {
            WhenShown<AutoSetup>(wizard =>
            {
                // Authorize is clicked only when the account box does not already show the
                // account, so the handler works whether or not the wizard starts authorized.
                if (Get<TextBox>(wizard, "txtAccount").Text != "anna")
                    Click(wizard, "btnAuthorize");
                // A null channel takes the cancel path before any channel is chosen.
                if (channel == null)
                {
                    Click(wizard, "btnCancel");
                    return;
                }
                // SelectedValue selects by item value, so the name must be one of the channels the
                // server lists for the account.
                Get<ComboBox>(wizard, "cboChannel").SelectedValue = channel;
                Click(wizard, "btnFinish");
            });
        }

        /// <summary>Adds a channel through the host: the wizard picks "Anna games", then OK. The stored channel.</summary>
        private Channel AddChannel()
        {
            // Both handlers are queued before EditChannel. With no stored channel, the wizard
            // opens first and then the properties form.
            InWizard("Anna games");
            WhenShown<UStreamProps>(form => Click(form, "btnOK"));
            // EditChannel returns true only when the form was closed with OK.
            Assert.True(host.EditChannel(null, typeof(UStreamProps), null));
            // A fresh host reloads the persisted channels, and Single asserts that exactly one was
            // stored.
            return NewHost().Channels.Single().Channel;
        }

        /// <summary>A form on a channel the user has not authorized yet, shown.</summary>
        private UStreamProps OpenUnauthorized()
        {
            // The BufferSize of "7000k" is what the encoder-reset test expects back as 7000.
            var form = (UStreamProps)host.CreateForm(typeof(UStreamProps), new Channel { MaxBitrate = "2500k", BufferSize = "7000k" });
            // Show raises the form's Load, so the controls are filled before the test reads them.
            form.Show();
            return form;
        }

        [Fact]
        public void AddingRunsTheWizardAndOpensThePropertiesWithItsChannel()
        {
            // These values are captured while the form is open and asserted only after EditChannel
            // returns.
            string account = null;
            object chosen = null;
            InWizard("Anna games");
            WhenShown<UStreamProps>(form =>
            {
                account = Get<TextBox>(form, "txtAccount").Text;
                chosen = Get<ComboBox>(form, "cboStreamChannel").SelectedValue;
                Click(form, "btnCancel");
            });

            // Cancel on the properties form makes EditChannel return false even though the wizard
            // finished.
            Assert.False(host.EditChannel(null, typeof(UStreamProps), null));

            Assert.Equal("anna", account);
            Assert.Equal("Anna games", chosen);
        }

        [Fact]
        public void CancellingTheWizardAddsNothing()
        {
            // Cancelling the wizard means the properties form never opens, so no UStreamProps
            // handler is queued.
            InWizard(null);

            Assert.False(host.EditChannel(null, typeof(UStreamProps), null));
            Assert.Empty(NewHost().Channels);
        }

        [Theory]
        [InlineData("Anna games", "anna", new string[0])]
        [InlineData(null, "Click Authorize to sign in with your Ustream account.", new[] { AuthorizationRequired })]
        public void TheSetupWizardButtonEditsAndItsCancelUndoesItsAuthorization(string channel, string account, string[] messages)
        {
            // With a channel, the wizard finishes and its authorization is kept. With null, the
            // cancelled wizard undoes the authorization it made, so OK reports
            // AuthorizationRequired and the account box shows the prompt.
            using (var form = OpenUnauthorized())
            {
                InWizard(channel);
                // This click opens AutoSetup and runs the handler queued just above.
                Click(form, "btnSetupWizard");
                var shown = Get<TextBox>(form, "txtAccount").Text;
                Click(form, "btnOK");

                Assert.Equal(account, shown);
                // Messages collects every message the forms showed, in order. An empty array
                // proves OK saved without complaint.
                Assert.Equal(messages, Messages);
            }
        }

        [Fact]
        public void AuthorizeAndDeauthorizeShowAndClearTheAccountAndChannels()
        {
            using (var form = OpenUnauthorized())
            {
                // The form starts unauthorized, so this first click authorizes and the link text
                // becomes Deauthorize.
                Click(form, "lblAuthorize");
                Assert.Equal(new[] { "anna", "Deauthorize" }, new[] { Get<TextBox>(form, "txtAccount").Text, Get<Label>(form, "lblAuthorize").Text });
                // The account's channels are listed in server order, and the first one is selected
                // by default.
                Assert.Equal(new[] { "Anna live", "Anna games" }, Listed(form, "cboStreamChannel"));
                Assert.Equal("Anna live", Get<ComboBox>(form, "cboStreamChannel").SelectedValue);

                // A second click on the same link deauthorizes, clearing the account and the
                // channel list.
                Click(form, "lblAuthorize");
                Assert.Equal(new[] { "Click Authorize to sign in with your Ustream account.", "Authorize" }, new[] { Get<TextBox>(form, "txtAccount").Text, Get<Label>(form, "lblAuthorize").Text });
                Assert.Empty(Listed(form, "cboStreamChannel"));
                Assert.Empty(Messages);
            }
        }

        [Fact]
        public void ARefusedCodeShowsTheErrorAndStaysUnauthorized()
        {
            // With nobody signed in on the server, Authorize opens the oAuth2 dialog. The dialog's
            // message is read, and a code the server rejects is submitted.
            StandIn.Post("_admin/ustream/signin?username=");
            string reason = null;
            using (var form = OpenUnauthorized())
            {
                WhenShown<oAuth2>(dialog =>
                {
                    reason = Get<Label>(dialog, "lblMessage").Text;
                    SetText(dialog, "txtCode", "not-a-code");
                    Click(dialog, "btnOK");
                });
                Click(form, "lblAuthorize");

                Assert.StartsWith("Nobody is signed in to Ustream.", reason);
                Assert.Equal(new[] { "The authorization code is not valid." }, Messages);
                // After the refused code, the link still offers Authorize.
                Assert.Equal("Authorize", Get<Label>(form, "lblAuthorize").Text);
            }
        }

        [Fact]
        public void OkWhileUnauthorizedSavesNothing()
        {
            // OK while unauthorized shows a message and leaves the form open, so Cancel is also
            // needed to end the modal form.
            WhenShown<UStreamProps>(form =>
            {
                Click(form, "btnOK");
                Click(form, "btnCancel");
            });

            // Passing a stored channel skips the wizard, which is why no AutoSetup handler is
            // queued.
            Assert.False(host.EditChannel(null, typeof(UStreamProps), new StoredChannel { Channel = new Channel() }));

            Assert.Equal(new[] { AuthorizationRequired }, Messages);
            // Nothing was stored under the add-in's ServiceId.
            Assert.Null(NewHost().LoadShareServiceData(new UStreamProps().ServiceId.ToString()));
        }

        [Fact]
        public void ReopeningRestoresTheAuthorizationAndTheChannel()
        {
            var channel = AddChannel();
            // The server signs out after the add, so whatever the reopened form shows must come
            // from stored data.
            StandIn.Post("_admin/ustream/signin?username=");
            string account = null;
            List<string> listed = null;
            object chosen = null;
            WhenShown<UStreamProps>(form =>
            {
                account = Get<TextBox>(form, "txtAccount").Text;
                listed = Listed(form, "cboStreamChannel");
                chosen = Get<ComboBox>(form, "cboStreamChannel").SelectedValue;
                Click(form, "btnCancel");
            });

            // Both hosts are fresh, so the form is opened on the channel as it was persisted.
            NewHost().EditChannel(null, typeof(UStreamProps), NewHost().Channels.Single());

            // The channel name is "Ustream - " followed by the account.
            Assert.Equal(new[] { "Ustream - anna", "anna", "Anna games" }, new[] { channel.Name, channel.Username, channel.StreamChannel });
            Assert.Equal("anna", account);
            Assert.Equal(new[] { "Anna live", "Anna games" }, listed);
            Assert.Equal("Anna games", chosen);
        }

        [Fact]
        public void StartHandsTheHostTheChannelsIngestAndMonitorsViewers()
        {
            var channel = AddChannel();
            // The server is scripted to report 42 viewers for channel id 1002.
            StandIn.Post("_admin/ustream/viewers?channel_id=1002&count=42");
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(UStreamProps), channel), channel);
            var polled = new ManualResetEventSlim();
            // Polled fires after each viewer poll, which may be on another thread, so a wait
            // handle signals the test.
            broadcast.Polled += b => polled.Set();

            Assert.True(broadcast.Start());

            // The stored ingest is "Auto" (an empty value), and Start hands the host the same URL
            // that the bandwidth test reaches.
            Assert.Equal("rtmp://127.0.0.1/ustream/lax", broadcast.Args.RtmpUrl);
            // The stream name begins with the channel id and a dash.
            Assert.StartsWith("1002-", broadcast.Args.StreamName);
            // This waits up to ten seconds for the first poll before the viewer count is read.
            Assert.True(polled.Wait(10000));
            Assert.Equal(42, broadcast.Monitor.Viewers);
            broadcast.Stop();
        }

        [Fact]
        public void TheBandwidthTestChoosesTheChannelsIngest()
        {
            var channel = AddChannel();
            using (var form = NewHost().CreateForm(typeof(UStreamProps), channel))
            {
                form.Show();
                var ingest = Get<ComboBox>(form, "cboIngest");
                Assert.Equal(new[] { "Auto (the best server)", "Amsterdam", "Los Angeles", "Tokyo" }, Listed(form, "cboIngest"));
                // The "Auto" entry has an empty value and is selected for a newly added channel.
                Assert.Equal("", ingest.SelectedValue);

                // The bandwidth test selects the ingest URL it reached and reports that no speed
                // was measured.
                Click(form, "lblTestBW");

                Assert.Equal("rtmp://127.0.0.1/ustream/lax", ingest.SelectedValue);
                Assert.Equal(new[] { "The bandwidth test reached rtmp://127.0.0.1/ustream/lax. This example host sends no video, so no speed was measured." }, Messages);
            }
        }

        /// <summary>Stored user data of the add-in, as the host keeps it.</summary>
        private string StoredToken()
        {
            // The host stores a serialized ServicePropertiesList under the ServiceId string. The
            // token is kept as bytes and converted back with BytesToObject.
            var profile = ServicePropertiesList.Deserialize(NewHost().LoadShareServiceData(new UStreamProps().ServiceId.ToString())).Single();
            return (string)ChannelProps.BytesToObject(profile.GetDataProperty("access_token"));
        }

        [Theory]
        [InlineData("expires", 0L, new string[0])]
        [InlineData("access_token", "unknown-token", new[] { "The access token is missing, expired or not valid.", AuthorizationRequired })]
        public void OkChecksTheStoredTokenRefreshingAnExpiredOne(string name, object value, string[] messages)
        {
            AddChannel();
            var token = StoredToken();
            // This form only writes into host storage and is disposed right after the write.
            using (var writer = new UStreamProps { Host = NewHost() })
                writer.SetProfileData(writer.ServiceId.ToString(), name, value);
            var saved = false;
            WhenShown<UStreamProps>(form =>
            {
                Click(form, "btnOK");
                // OK closes the form only when it saved, so Visible tells the outcome. A form
                // still open is ended with Cancel.
                saved = !form.Visible;
                if (!saved)
                    Click(form, "btnCancel");
            });

            NewHost().EditChannel(null, typeof(UStreamProps), NewHost().Channels.Single());

            Assert.Equal(messages.Length == 0, saved);
            Assert.Equal(messages, Messages);
            // A refresh replaces the stored token with a different one.
            if (saved)
                Assert.NotEqual(token, StoredToken());
        }

        [Fact]
        public void EncoderResetGoesBackToTheFormsBuffer()
        {
            using (var form = OpenUnauthorized())
            {
                // The helper is passed 3000, yet both buffers come back as 7000, which is the
                // form's own "7000k" BufferSize.
                Assert.Equal(new decimal[] { 7000, 7000 }, BuffersAfterReset(form, 3000));
            }
        }
    }
}
