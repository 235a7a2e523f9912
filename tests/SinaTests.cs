/*
 * Tests the SinaProps form: authorizing by clicking lblAuthorize, the account labels that click
 * switches, the game check on OK, the details prompt on Start, and the audio settings held without
 * a licence. Tests that change server state through StandIn.Post restore it in a finally block,
 * because other tests expect uid 1001 named anna. AddChannel and AnswerPrompt register their
 * handlers ahead of the call that shows the form or the prompt. AdminGet reads server state back
 * as a JSON dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using Sina;
using Xunit;

namespace Tests
{
    public class SinaTests : TestSupport
    {
        /// <summary>
        /// The message expected when OK is pressed without an authorization the server accepts.
        /// </summary>
        private const string AuthorizationRequired = "Authorization required: please click Authorize and allow access to your Sina account.";
        private readonly AddinHost host;

        public SinaTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
        }

        private SinaProps OpenNew()
        {
            var form = (SinaProps)host.CreateForm(typeof(SinaProps), null);
            form.Show();
            return form;
        }

        /// <summary>Adds a channel through the host: Authorize (when asked), game, description, prompt flag, OK. True when saved.</summary>
        private bool AddChannel(string game, bool promptDetails = false, bool authorize = true)
        {
            WhenShown<SinaProps>(form =>
            {
                // With authorize false, the form has only its saved profile data to go on.
                if (authorize)
                    Click(form, "lblAuthorize");
                SetText(form, "txtGameName", game);
                SetText(form, "txtChannelDescription", "Weekend stream");
                Get<CheckBox>(form, "cbPromptDetails").Checked = promptDetails;
                Click(form, "btnOK");
                // If OK was refused, the form is still open, so Cancel closes it and EditChannel
                // returns false.
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            return host.EditChannel(null, typeof(SinaProps), null);
        }

        /// <summary>Answers the next prompt with these values (null keeps a box) and OK, or cancels it.</summary>
        private static void AnswerPrompt(bool ok, params string[] values)
        {
            WhenShown<PromptDialog>(prompt =>
            {
                // Values fill the prompt's boxes by position, and a null entry leaves that box as
                // it is.
                var fields = Get<TextBox[]>(prompt, "fields");
                for (var i = 0; i < values.Length; i++)
                    if (values[i] != null)
                        fields[i].Text = values[i];
                ((Button)(ok ? prompt.AcceptButton : prompt.CancelButton)).PerformClick();
            });
        }

        private static Dictionary<string, object> AdminGet(string path)
        {
            using (var client = new WebClient())
                return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(client.DownloadString(StandIn.Server.BaseUrl + path));
        }

        private static string[] AccountShown(SinaProps form)
        {
            // In order: account text, authorize label, sign-up link URL, link text.
            return new[] { Get<Control>(form, "txtAccount").Text, Get<Control>(form, "lblAuthorize").Text, form.SignUpLinkUrl, Get<Control>(form, "lnkSignUpHere").Text };
        }

        [Fact]
        public void AuthorizeShowsTheAccountAndItsChannelPageAndDeauthorizeClearsThem()
        {
            Assert.Contains(typeof(SinaProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            using (var form = OpenNew())
            {
                var unauthorized = new[] { "Click Authorize to connect your Sina account", "Authorize", "https://weibo.com/signup/signup.php", "No Sina account? Sign up here." };
                Assert.Equal(unauthorized, AccountShown(form));

                Click(form, "lblAuthorize");
                // Once authorized, the form shows the account name, a Deauthorize label and the
                // channel page for uid 1001.
                Assert.Equal(new[] { "anna", "Deauthorize", StandIn.Server.BaseUrl + "sina/u/1001", "Open your Sina channel page" }, AccountShown(form));

                // A second click deauthorizes and brings back the unauthorized values.
                Click(form, "lblAuthorize");
                Assert.Equal(unauthorized, AccountShown(form));
                Assert.Empty(Messages);
            }
        }

        [Fact]
        public void APageInsteadOfACodeAsksForOneAndTheSiteRefusingItIsShown()
        {
            // An empty uid is what this test relies on to get a page instead of a code; the
            // finally block sets uid 1001 again.
            StandIn.Post("_admin/sina/signin?uid=");
            try
            {
                using (var form = OpenNew())
                {
                    // Only the second box of the prompt is filled, with a value that is not a
                    // code.
                    AnswerPrompt(true, null, "not-a-code");
                    Click(form, "lblAuthorize");

                    Assert.Equal(new[] { "The authorization code is not valid." }, Messages);
                    // A refused code leaves no saved authentication.
                    Assert.False(((SinaAuth)form.StreamAuth).HasSavedAuthentication);
                }
            }
            finally
            {
                StandIn.Post("_admin/sina/signin?uid=1001");
            }
        }

        [Fact]
        public void ReopeningShowsTheNameTheSiteHasNow()
        {
            Assert.True(AddChannel(""));
            // Renames the account on the server after the channel is saved.
            StandIn.Post("_admin/sina/rename?uid=1001&name=anna-tv");
            try
            {
                string shown = null;
                WhenShown<SinaProps>(form =>
                {
                    shown = Get<Control>(form, "txtAccount").Text;
                    Click(form, "btnOK");
                });
                // Pressing OK on the existing channel saves it again under the new name.
                Assert.True(host.EditChannel(null, typeof(SinaProps), host.Channels.Single()));

                Assert.Equal("anna-tv", shown);
                Assert.Equal("Sina - anna-tv", NewHost().Channels.Single().Channel.DisplayName);
            }
            finally
            {
                StandIn.Post("_admin/sina/rename?uid=1001&name=anna");
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("revoked-token")]
        public void OkWithoutAnAuthorizationTheSiteAcceptsAsksForOne(string savedToken)
        {
            var form = host.CreateForm(typeof(SinaProps), null);
            // Saved profile data with a null or revoked token, and no Authorize click.
            form.SetProfileData(form.ServiceId.ToString(), "access_token", savedToken);
            form.SetProfileData(form.ServiceId.ToString(), "uid", "1001");

            Assert.False(AddChannel("", authorize: false));

            Assert.Equal(new[] { AuthorizationRequired }, Messages);
            // Nothing is stored after the refusal.
            Assert.Empty(NewHost().Channels);
        }

        [Theory]
        [InlineData("", "Sina - anna")]
        [InlineData("chess", "Sina - anna - chess")]
        [InlineData("Tetris", null)]
        public void OkSavesTheChannelAndProfileWithAGameTheSiteListsOrNone(string game, string displayName)
        {
            // An empty game or "chess" is saved; "Tetris" is refused with one message.
            Assert.Equal(displayName != null, AddChannel(game));

            Assert.Equal(displayName != null ? new string[0] : new[] { "Sina does not list the game \"Tetris\". Please enter a game from the site's game list, or leave it empty." }, Messages);
            Assert.Equal(displayName != null ? new[] { displayName } : new string[0], NewHost().Channels.Select(c => c.Channel.DisplayName));
            var auth = (SinaAuth)NewHost().CreateForm(typeof(SinaProps), null).StreamAuth;
            // A form on a fresh host has a saved profile only after a successful save.
            Assert.Equal(displayName != null, auth.HasSavedProfile);
        }

        [Fact]
        public void StartAsksForTheDetailsCreatesTheLiveStreamAndStopEndsIt()
        {
            Assert.True(AddChannel("", promptDetails: true));
            var channel = NewHost().Channels.Single().Channel;
            // The stream channel and the description are saved empty; the prompt supplies them at
            // Start.
            Assert.Equal(new[] { "", "" }, new[] { channel.StreamChannel, channel.Description });
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(SinaProps), channel), channel);

            // Registered before Start, which shows the prompt.
            AnswerPrompt(true, "Go", "Evening game");
            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/sina/live", broadcast.Args.RtmpUrl);
            // The stream name is the key the server's live record is looked up by.
            var live = AdminGet("_admin/sina/live?stream_key=" + broadcast.Args.StreamName);
            Assert.Equal(new object[] { "1001", "Go", "Evening game", "live" }, new[] { live["uid"], live["game"], live["description"], live["status"] });
            broadcast.Stop();
            // Stop is expected to mark the same record as ended.
            Assert.Equal("ended", AdminGet("_admin/sina/live?stream_key=" + broadcast.Args.StreamName)["status"]);
        }

        [Fact]
        public void WithoutALicenceTheAudioIsHeldTo96AndMono()
        {
            using (var form = OpenNew())
            {
                var bitrate = Get<ComboBox>(form, "cboAudioBitrate");
                var format = Get<ComboBox>(form, "cboAudioFormat");
                // Both boxes start at 96 and 44100 Hz mono.
                Assert.Equal(new[] { "96", "44100 Hz mono" }, new[] { bitrate.Text, format.Text });

                // Both picks are held back, and each gives one licence message, two in all: the
                // bitrate stays at 96, and 48000 Hz is kept but as mono.
                bitrate.SelectedItem = "128";
                format.SelectedItem = "48000 Hz stereo";

                Assert.Equal(new[] { "96", "48000 Hz mono" }, new[] { bitrate.Text, format.Text });
                Assert.Equal(2, Messages.Count(m => m == "AAC at this setting needs a licence of the host; without one the free setting is kept."));
            }
        }

        [Fact]
        public void EncoderResetUsesTheFormsMaxBitrateAsBuffer()
        {
            using (var form = OpenNew())
                Assert.Equal(new decimal[] { 3000, 3000 }, BuffersAfterReset(form, 3000));
        }
    }
}
