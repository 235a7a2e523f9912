/*
 * Each test drives the AkamaiProps dialog through the add-in host and reads or sets its controls
 * by name. Saving and cancelling go through host.EditChannel, with the dialog's actions queued
 * beforehand in a WhenShown callback. EditChannel returns true only when OK saved a channel.
 * Results are read back from a fresh host (NewHost().Channels), so they show what was persisted
 * and not only what one host instance holds. Warnings are checked in the Messages list, and
 * streaming is tested by handing the form and channel to a Broadcast.
 */
using System.Linq;
using System.Windows.Forms;
using Akamai;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using Host;
using XSplit.ControlLibrary;
using Xunit;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace Tests
{
    public class AkamaiTests : TestSupport
    {
        /// <summary>
        /// The URL already carries an "?encoder:&lt;ip&gt;:&lt;user&gt;" query, the form the dialog
        /// writes on save. The opening test expects that query stripped from the URL box. The IP
        /// here differs from Utils.CurrentIP, which shows whether a value is rebuilt or passed
        /// through.
        /// </summary>
        private static Channel StoredChannel()
        {
            return new Channel { Username = "bob", Password = "pw", StreamName = "live1", StreamChannel = "live1", RtmpUrl = "rtmp://127.0.0.1/live?encoder:10.0.0.1:bob" };
        }

        /// <summary>Fills the form's own fields, untrimmed, and presses OK.</summary>
        private static void FillAndOk(AkamaiProps form, string url, string streamName)
        {
            SetText(form, "txtPushFMSUrl", url);
            // User name and password are padded with spaces, so a save shows whether OK trims
            // them.
            SetText(form, "txtUsername", " bob ");
            SetText(form, "txtPassword", " pw ");
            SetText(form, "txtStreamName2", streamName);
            Click(form, "btnOK");
        }

        [Fact]
        public void ExampleHostListsAkamai()
        {
            // Add-ins are discovered by scanning the test run's base directory, so the add-in
            // assembly has to sit there.
            var addins = AddinHost.FindAddins(System.AppDomain.CurrentDomain.BaseDirectory);
            Assert.Contains(typeof(AkamaiProps), addins);
            Assert.Equal("Akamai", AddinHost.MenuName(typeof(AkamaiProps)));
        }

        [Fact]
        public void OpeningShowsTheStoredChannelAndANewOne()
        {
            using (var form = (AkamaiProps)NewHost().CreateForm(typeof(AkamaiProps), StoredChannel()))
            {
                form.Show();
                // The stored "?encoder:..." query is dropped, so only the base URL is shown for
                // editing.
                Assert.Equal("rtmp://127.0.0.1/live", Get<Control>(form, "txtPushFMSUrl").Text);
                Assert.Equal("bob", Get<Control>(form, "txtUsername").Text);
                Assert.Equal("pw", Get<Control>(form, "txtPassword").Text);
                Assert.Equal("live1", Get<Control>(form, "txtStreamName2").Text);
            }
            // A null channel opens the dialog for a new channel, so every field starts empty.
            using (var form = (AkamaiProps)NewHost().CreateForm(typeof(AkamaiProps), null))
            {
                form.Show();
                Assert.Equal("", Get<Control>(form, "txtPushFMSUrl").Text);
            }
        }

        [Fact]
        public void OkSavesTheTrimmedChannelWithCustomAuthAndItsName()
        {
            var host = NewHost();
            StreamAuth auth = null;
            // The callback runs inside EditChannel while the dialog is modal. The two control
            // checks afterwards show that OK writes the trimmed values back into the text boxes.
            WhenShown<AkamaiProps>(form =>
            {
                FillAndOk(form, "  rtmp://127.0.0.1/live  ", " live1 ");
                // The StreamAuth is taken while the dialog is still open, so its values can be
                // compared after EditChannel returns.
                auth = form.StreamAuth;
                Assert.Equal("bob", Get<Control>(form, "txtUsername").Text);
                Assert.Equal("rtmp://127.0.0.1/live", Get<Control>(form, "txtPushFMSUrl").Text);
            });

            Assert.True(host.EditChannel(null, typeof(AkamaiProps), null));

            // Single() on a freshly loaded host asserts that exactly one channel was persisted.
            var channel = NewHost().Channels.Single().Channel;
            // The client id is built from the machine's current IP at save time. Example: the
            // parts "encoder:", the current IP and ":bob" are joined, then appended to the trimmed
            // URL after "?".
            var cliId = "encoder:" + Utils.CurrentIP + ":bob";
            Assert.Equal("custom", channel.GetRtmpConfig("rtmp_auth"));
            Assert.Equal(cliId, channel.GetRtmpConfig("cli-id"));
            Assert.Equal("rtmp://127.0.0.1/live?" + cliId, channel.RtmpUrl);
            Assert.Equal(new[] { "bob", "pw", "live1", "live1" }, new[] { channel.Username, channel.Password, channel.StreamName, channel.StreamChannel });
            Assert.Equal(new[] { "bob", "pw", "live1" }, new[] { auth.Username, auth.Password, auth.StreamChannel });
            Assert.Equal("Akamai - bob - live1 (" + channel.RtmpUrl + ")", channel.Name);
            Assert.Equal(channel.Name, channel.DisplayName);
        }

        /// <summary>
        /// Each row breaks one field. The last argument is the localized message key that the
        /// warning text must match.
        /// </summary>
        [Theory]
        [InlineData("rtmp://127.0.0.1/live", "", "StreamNameIsEmpty")]
        [InlineData("http://127.0.0.1/live", "live1", "RtmpUrlIsInvalid")]
        [InlineData("", "live1", "RtmpUrlIsEmpty")]
        public void OkWithABadFieldWarnsAndKeepsTheDialogOpen(string url, string streamName, string key)
        {
            var host = NewHost();
            var stillOpen = false;
            WhenShown<AkamaiProps>(form =>
            {
                FillAndOk(form, url, streamName);
                // Visible is read right after OK to prove a failed check leaves the dialog open.
                stillOpen = form.Visible;
                Assert.Contains(form.GetLocalizedText(key), Messages);
                // Cancel is needed to end the modal dialog, so EditChannel returns false.
                Click(form, "btnCancel");
            });

            Assert.False(host.EditChannel(null, typeof(AkamaiProps), null));
            Assert.True(stillOpen);
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = (AkamaiProps)NewHost().CreateForm(typeof(AkamaiProps), StoredChannel()))
            {
                form.Show();

                // A maximum bitrate of 3000 sets both buffer fields to 6000. The channel's
                // BufferSize receives the same value with a "k" suffix.
                Assert.Equal(new decimal[] { 6000, 6000 }, BuffersAfterReset(form, 3000));
                Assert.Equal("6000k", form.Channel.BufferSize);
            }
        }

        [Fact]
        public void StartHandsTheHostTheChannelUrlAndStreamName()
        {
            var host = NewHost();
            var channel = StoredChannel();
            // A Broadcast is built from the form and the stored channel. Start then fills Args
            // with what the host would stream to.
            var broadcast = new Broadcast(host.CreateForm(typeof(AkamaiProps), channel), channel);

            Assert.True(broadcast.Start());

            Assert.Equal("rtmp://127.0.0.1/live?encoder:10.0.0.1:bob", broadcast.Args.RtmpUrl);
            Assert.Equal("live1", broadcast.Args.StreamName);
            broadcast.Stop();
        }
    }
}
