/*
 * Exercises the CalvaLin add-in: loading a stored channel and its extra properties XML into the
 * form, validating and saving the four fields, starting a broadcast from the push URL, and
 * resetting the encoder buffers. A channel is either built directly by StoredChannel, whose XML
 * carries pushFmsUrl, or added through AddChannel. AddChannel fills the form from a WhenShown
 * callback and reports whether EditChannel saved the channel. Refused input is seen through
 * Messages, which must hold exactly the localized text the form gives for the expected key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using CalvaLin;
using Host;
using Xunit;

namespace Tests
{
    public class CalvaLinTests : TestSupport
    {
        /// <summary>
        /// Also the value StoredChannel writes into pushFmsUrl, so a loaded form's URL field is
        /// compared against it.
        /// </summary>
        private const string PushUrl = "rtmp://127.0.0.1/push/app";

        private static Channel StoredChannel(string password = "pw")
        {
            // The password parameter lets a test store an empty one.
            return new Channel { Username = "joe", Password = password, StreamName = "live1", StreamChannel = "live1", ExtraPropsXml = "<extra><params pushFmsUrl=\"" + PushUrl + "\"/></extra>" };
        }

        /// <summary>Adds a channel through the host: the form's four fields, OK. True when saved.</summary>
        private bool AddChannel(string url, string user, string password, string streamName, Action<CalvaLinProps> afterOk = null)
        {
            WhenShown<CalvaLinProps>(form =>
            {
                SetText(form, "txtRtmpUrl", url);
                SetText(form, "username", user);
                SetText(form, "password", password);
                SetText(form, "txtStreamName", streamName);
                // After OK, a form that refused the input is still visible, so Cancel closes it
                // and EditChannel returns false.
                Click(form, "btnOK");
                if (afterOk != null)
                    afterOk(form);
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            // A null channel makes the host add a new one; each call goes through a fresh host.
            return NewHost().EditChannel(null, typeof(CalvaLinProps), null);
        }

        [Fact]
        public void TheHostListsCalvaLinAndAStoredChannelLoadsIntoTheFields()
        {
            Assert.Contains(typeof(CalvaLinProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));

            using (var form = NewHost().CreateForm(typeof(CalvaLinProps), StoredChannel()))
            {
                form.Show();

                // Each field shows its stored value, and the form's channel takes its RtmpUrl from
                // the XML's pushFmsUrl.
                Assert.Equal(new[] { PushUrl, "joe", "pw", "live1" }, new[] { "txtRtmpUrl", "username", "password", "txtStreamName" }.Select(n => Get<Control>(form, n).Text));
                Assert.Equal(new[] { PushUrl, "CalvaLin" }, new[] { form.Channel.RtmpUrl, form.Channel.ServiceName });
            }
        }

        /// <summary>
        /// Rows: a numeric rtmp_2ch of "3" in params overrides the config "2"; a non-numeric "abc"
        /// leaves "2"; params without the extra root still give the URL; empty params with no
        /// config give an empty URL and "1".
        /// </summary>
        [Theory]
        [InlineData("<extra><params pushFmsUrl=\"rtmp://127.0.0.1/a\" rtmp_2ch=\"3\"/></extra>", "2", "rtmp://127.0.0.1/a", "3")]
        [InlineData("<extra><params pushFmsUrl=\"rtmp://127.0.0.1/a\" rtmp_2ch=\"abc\"/></extra>", "2", "rtmp://127.0.0.1/a", "2")]
        [InlineData("<params pushFmsUrl=\"rtmp://127.0.0.1/a\"/>", "2", "rtmp://127.0.0.1/a", "2")]
        [InlineData("<extra><params/></extra>", null, "", "1")]
        public void TheExtraPropertiesGiveTheUrlAndTheChannelCount(string xml, string rtmpConfig, string url, string rtmp2ch)
        {
            var channel = StoredChannel();
            channel.ExtraPropsXml = xml;
            channel.SetRtmpConfig("rtmp_2ch", rtmpConfig);

            using (var form = NewHost().CreateForm(typeof(CalvaLinProps), channel))
            {
                form.Show();

                Assert.Equal(url, Get<Control>(form, "txtRtmpUrl").Text);
                Assert.Equal(rtmp2ch, channel.GetRtmpConfig("rtmp_2ch"));
            }
        }

        [Fact]
        public void OkOnExtraPropertiesWithoutParamsKeepsTheUrlForTheNextLoad()
        {
            var channel = StoredChannel();
            channel.ExtraPropsXml = "<extra><old/></extra>";
            using (var form = NewHost().CreateForm(typeof(CalvaLinProps), channel))
            {
                form.Show();
                SetText(form, "txtRtmpUrl", PushUrl);
                Click(form, "btnOK");
            }

            // The second form reads the same channel object, so the URL it shows must come from
            // what OK wrote into that channel.
            using (var form = NewHost().CreateForm(typeof(CalvaLinProps), channel))
            {
                form.Show();
                Assert.Equal(PushUrl, Get<Control>(form, "txtRtmpUrl").Text);
            }
        }

        [Theory]
        [InlineData("live1", "CalvaLin - joe - live1")]
        [InlineData("joe", "CalvaLin - joe")]
        public void OkSavesTheFieldsUnderTheUserAndStreamName(string streamName, string name)
        {
            StreamAuth auth = null;
            // Every value is padded with spaces, so the saved fields show the trimming; StreamAuth
            // is captured right after OK.
            Assert.True(AddChannel(" " + PushUrl + " ", " joe ", " pw ", " " + streamName + " ", form => auth = form.StreamAuth));

            var channel = NewHost().Channels.Single().Channel;
            Assert.Equal(new[] { "joe", "pw", streamName, streamName }, new[] { channel.Username, channel.Password, channel.StreamName, channel.StreamChannel });
            Assert.Equal(new[] { "joe", "pw", streamName }, new[] { auth.Username, auth.Password, auth.StreamChannel });
            // The XML is compared exactly, including the space before "/>".
            Assert.Equal("<extra><params pushFmsUrl=\"" + PushUrl + "\" /></extra>", channel.ExtraPropsXml);
            // A stream name equal to the user is left out of the name: "CalvaLin - joe", not
            // "CalvaLin - joe - joe".
            Assert.Equal(new[] { name, name }, new[] { channel.Name, channel.DisplayName });
            Assert.Empty(Messages);
        }

        /// <summary>
        /// Each row breaks one field, including a non-rtmp scheme and a slash in the stream name,
        /// and names the localized message key expected.
        /// </summary>
        [Theory]
        [InlineData("", "joe", "pw", "live1", "RtmpUrlIsEmpty")]
        [InlineData("http://127.0.0.1/push", "joe", "pw", "live1", "RtmpUrlIsInvalid")]
        [InlineData(PushUrl, "", "pw", "live1", "UsernameIsEmpty")]
        [InlineData(PushUrl, "joe", "", "live1", "PasswordIsEmpty")]
        [InlineData(PushUrl, "joe", "pw", "", "StreamNameIsEmpty")]
        [InlineData(PushUrl, "joe", "pw", "live/1", "InvalidCharactersInStreamName")]
        public void OkWithAMissingOrBadFieldShowsItsMessageAndSavesNothing(string url, string user, string password, string streamName, string key)
        {
            string expected = null;
            // The localized text is fetched from the still-open form after OK.
            Assert.False(AddChannel(url, user, password, streamName, form => expected = form.GetLocalizedText(key)));

            Assert.Equal(new[] { expected }, Messages);
            // No "{" may remain in the shown message.
            Assert.DoesNotContain("{", expected);
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void StartHandsTheHostTheMoviesPublishUrlWithoutWaiting()
        {
            var channel = StoredChannel();
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(CalvaLinProps), channel), channel);
            var watch = Stopwatch.StartNew();

            Assert.True(broadcast.Start());

            // Start must return within five seconds and hand over the push URL and the stream
            // name.
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 5);
            Assert.Equal(new[] { PushUrl, "live1" }, new[] { broadcast.Args.RtmpUrl, broadcast.Args.StreamName });
            broadcast.Stop();
        }

        [Fact]
        public void StartWithAnEmptyPasswordFailsOnTheMoviesError()
        {
            var channel = StoredChannel("");
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(CalvaLinProps), channel), channel);
            var watch = Stopwatch.StartNew();

            // The stored password is empty here; Start returns false within five seconds and Error
            // holds the text asserted below.
            Assert.False(broadcast.Start());

            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 5);
            Assert.Equal("No RTMP URL or stream name for this channel.", broadcast.Error);
        }

        [Fact]
        public void EncoderResetSetsBothBuffersFromTheMaxBitrate()
        {
            using (var form = NewHost().CreateForm(typeof(CalvaLinProps), StoredChannel()))
            {
                form.Show();
                // With a max bitrate of 3000, both buffers come out at 6000.
                Assert.Equal(new decimal[] { 6000, 6000 }, BuffersAfterReset(form, 3000));
            }
        }
    }
}
