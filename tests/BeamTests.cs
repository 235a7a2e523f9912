/*
 * Drives the Beam add-in through the host's forms and broadcasts against StandIn.Server. Channels
 * are added or edited by registering clicks with WhenShown and then calling EditChannel. The saved
 * result is read back through a fresh host, so assertions see what was stored rather than what a
 * form holds. Sign-in state is checked from the form's captions and from the access token stored
 * in anna's profile. Start behaviour is checked from the arguments a Broadcast hands the host. FTL
 * starts run the host's bandwidth test, whose timing and outcome the tests steer through process
 * environment variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Beam;
using BriviRa.Quamelix.AddinFramework;
using Host;
using XSplit.ControlLibrary;
using Xunit;

namespace Tests
{
    public class BeamTests : TestSupport
    {
        /// <summary>
        /// Joined with "anna" to form the key that Stored loads the profile data under.
        /// </summary>
        private const string ServiceId = "d268f6f0-524d-4ae9-8aed-e219518321d7";
        /// <summary>
        /// The shared host that Edit adds and edits channels through; reads that must reflect saved
        /// state use NewHost instead.
        /// </summary>
        private readonly AddinHost host;

        public BeamTests()
        {
            // Every test in the class needs the server, so a missing one fails here before any
            // form is driven.
            Assert.NotNull(StandIn.Server);
            // The speed test's waits, read once per run: short, so that the tests run quickly.
            Environment.SetEnvironmentVariable("FTLCONNPOLLMS", "50");
            Environment.SetEnvironmentVariable("FTLSPEEDTESTDURMS", "100");
            Environment.SetEnvironmentVariable("FTLSPEEDTESTPOLLMS", "50");
            Environment.SetEnvironmentVariable("FTLSPEEDTESTMAXDURMS", "300");
            host = NewHost();
        }

        public override void Dispose()
        {
            // Environment variables are process-wide, so the ones single tests set are cleared
            // here to keep them out of later tests.
            Environment.SetEnvironmentVariable("HOSTSDK_BWTEST_REJECT", null);
            Environment.SetEnvironmentVariable("HOSTSDK_BWTEST_KBPS", null);
            base.Dispose();
        }

        private static string Ingest(string code)
        {
            return "rtmp://" + code + ".ingest.beam.invalid:1935/beam";
        }

        /// <summary>A value the add-in stored in anna's profile; null when none.</summary>
        private string Stored(string name)
        {
            // Loads through a fresh host so the value is what was saved, not the shared host's
            // copy; only the first deserialized profile is consulted.
            var profile = ServicePropertiesList.Deserialize(NewHost().LoadShareServiceData(ServiceId + "anna")).FirstOrDefault();
            var bytes = profile != null ? profile.GetDataProperty(name) : null;
            return bytes == null ? null : (string)ChannelProps.BytesToObject(bytes);
        }

        private ChannelProps Open(Channel channel = null)
        {
            // The form is shown but left to the caller to dispose, which the tests do with using.
            var form = NewHost().CreateForm(typeof(BeamProps), channel);
            form.Show();
            return form;
        }

        private static string[] SignedInAs(Form form)
        {
            var channels = Get<ComboBox>(form, "cboStreamChannel");
            // Yields the username text, the authorize link's caption, then every channel item's
            // text, e.g. { "anna", "Deauthorize", "Anna plays" } when signed in, and just the two
            // captions when the channel list is empty.
            return new[] { Get<Control>(form, "txtUsername").Text, Get<Control>(form, "lblAuthorize").Text }
                .Concat(channels.Items.Cast<object>().Select(channels.GetItemText)).ToArray();
        }

        /// <summary>Adds a channel through the host (Authorize, the optional edit, OK) or edits the stored one.</summary>
        private Channel Edit(Action<BeamProps> edit = null, bool authorize = true)
        {
            // The clicks are registered before EditChannel. lblAuthorize signs in on a new channel
            // and out on a signed-in one, so callers editing a signed-in channel pass authorize
            // false.
            WhenShown<BeamProps>(form =>
            {
                if (authorize)
                    Click(form, "lblAuthorize");
                if (edit != null)
                    edit(form);
                Click(form, "btnOK");
            });
            // SingleOrDefault passes null on the first call, so a channel is added, and the stored
            // channel afterwards, so it is edited; it throws if more than one channel exists.
            Assert.True(host.EditChannel(null, typeof(BeamProps), host.Channels.SingleOrDefault()));
            // Read back through a fresh host so the returned channel is the saved one.
            return NewHost().Channels.Single().Channel;
        }

        private Channel AddFtlChannel()
        {
            // Signs in and ticks the FTL box, giving a channel whose useFtl is "1".
            return Edit(form => Click(form, "chkFtl"));
        }

        /// <summary>A broadcast of the channel as the host starts one, and the host's bandwidth test.</summary>
        private Broadcast BroadcastOf(Channel channel, out BandwidthTest test)
        {
            // The form is never shown; its host's bandwidth test is handed out so callers can
            // check whether it still runs after Start.
            var form = NewHost().CreateForm(typeof(BeamProps), channel);
            test = ((AddinHost)form.Host).BandwidthTest;
            return new Broadcast(form, channel);
        }

        [Fact]
        public void BeamIsListedAuthorizeShowsTheAccountItsChannelAndTheIngestsAndReopeningRefreshesTheTokens()
        {
            // Discovery from the output directory and the menu name come first, then the state the
            // Authorize click produces.
            Assert.Contains(typeof(BeamProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));
            Assert.Equal("Beam", AddinHost.MenuName(typeof(BeamProps)));
            string[] shown = null, servers = null;
            var channel = Edit(form =>
            {
                var ingests = Get<ComboBoxPing>(form, "cboIngestWithPing");
                shown = SignedInAs(form);
                servers = ingests.Items.Cast<object>().Select(ingests.GetItemText).ToArray();
            });
            Assert.Equal(new[] { "anna", "Deauthorize", "Anna plays" }, shown);
            Assert.Equal(new[] { "Automatic (best server)", "US: Dallas, TX", "EU: Amsterdam, NL", "Asia: Tokyo, JP" }, servers);
            var token = Stored("access_token");
            // After this post, reopening the channel must show the same sign-in yet leave a
            // different access token stored.
            StandIn.Post("_admin/mixer/expire?username=anna");

            using (var form = Open(channel))
                Assert.Equal(new[] { "anna", "Deauthorize", "Anna plays" }, SignedInAs(form));
            Assert.NotEqual(token, Stored("access_token"));
            Assert.Empty(Messages);
        }

        [Fact]
        public void DeauthorizeForgetsTheTokensAndReopeningStaysSignedOut()
        {
            // Starts from a signed-in channel; the second form's lblAuthorize click then signs
            // out.
            Edit();
            WhenShown<BeamProps>(form =>
            {
                Click(form, "lblAuthorize");
                Click(form, "btnCancel");
            });
            // The form is cancelled, yet the token must be gone and a reopened form must show only
            // the signed-out captions.
            host.EditChannel(null, typeof(BeamProps), host.Channels.Single());

            Assert.Null(Stored("access_token"));
            using (var form = Open(NewHost().Channels.Single().Channel))
                Assert.Equal(new[] { "Click Authorize to sign in", "Authorize" }, SignedInAs(form));
        }

        [Fact]
        public void TheFtlBoxSwitchesTheChannelBetweenFtlAndRtmpAndOkSavesIt()
        {
            var ftl = AddFtlChannel();
            Assert.Equal(new[] { "1", "libopus" }, new[] { ftl.GetRtmpConfig("useFtl"), ftl.ACodec });

            // An FTL start leaves the recording file type at "ftl".
            host.Channels.Single().Channel.RecordingFileType = "ftl";
            // Read from the reopened form, showing that the saved useFtl "1" ticks the box again.
            var ticked = false;
            // Passing false skips lblAuthorize, so the channel stays signed in while the box is
            // unticked.
            var rtmp = Edit(form =>
            {
                ticked = Get<CheckBox>(form, "chkFtl").Checked;
                Click(form, "chkFtl");
            }, false);

            Assert.True(ticked);
            // Unticking restores RTMP: useFtl "0", the libw7aac codec and an emptied recording
            // file type, so the "ftl" set above does not survive.
            Assert.Equal(new[] { "0", "libw7aac", "" }, new[] { rtmp.GetRtmpConfig("useFtl"), rtmp.ACodec, rtmp.RecordingFileType });
        }

        [Theory]
        [InlineData(null, "dal")]
        [InlineData("tyo", "tyo")]
        public void StartOverRtmpHandsTheHostTheIngestTheStreamNameAndTheShareLink(string chosen, string expected)
        {
            // With no ingest chosen the start resolves to "dal"; choosing Tokyo's value yields
            // "tyo".
            var channel = Edit(form =>
            {
                if (chosen != null)
                    Get<ComboBoxPing>(form, "cboIngestWithPing").SelectedValue = Ingest(chosen);
            });
            BandwidthTest test;
            var broadcast = BroadcastOf(channel, out test);

            Assert.True(broadcast.Start());

            Assert.Equal(Ingest(expected), broadcast.Args.RtmpUrl);
            // The stream name is "5001-" followed by 32 lowercase hex digits.
            Assert.Matches("^5001-[0-9a-f]{32}$", broadcast.Args.StreamName);
            Assert.Equal(StandIn.Server.BaseUrl + "mixer/anna", broadcast.Args.ShareLink);
            // RTMP starts leave bv unset, unlike FTL starts, which write the speed test's result
            // there.
            Assert.Null(channel.GetRtmpConfig("bv"));
        }

        [Fact]
        public void StartOverFtlPinsFtlAutoAndTheSpeedTestSetsThePeakBitrate()
        {
            var channel = AddFtlChannel();
            BandwidthTest test;
            var broadcast = BroadcastOf(channel, out test);

            Assert.True(broadcast.Start());

            Assert.Equal("ftl://auto", broadcast.Args.RtmpUrl);
            Assert.Matches("^5001-[0-9a-f]{32}$", broadcast.Args.StreamName);
            // With the short timings set in the constructor, the start writes bv "10000", drop_ms
            // "8625", recording file type "ftl" and max bitrate "2500k", and the test is stopped
            // afterwards.
            Assert.Equal(new[] { "10000", "8625", "ftl", "2500k" }, new[] { channel.GetRtmpConfig("bv"), channel.GetRtmpConfig("drop_ms"), channel.RecordingFileType, channel.MaxBitrate });
            Assert.False(test.Running);
        }

        [Theory]
        [InlineData("NetStream.Publish.BadName")]
        [InlineData("NetConnection.Connect.Rejected")]
        public void ARejectedSpeedTestFailsTheStartWithItsMessageAndIsStopped(string status)
        {
            var channel = AddFtlChannel();
            // Both statuses fail the start the same way; the message names the automatic server.
            Environment.SetEnvironmentVariable("HOSTSDK_BWTEST_REJECT", status);
            BandwidthTest test;
            var broadcast = BroadcastOf(channel, out test);

            Assert.False(broadcast.Start());

            Assert.Equal("The FTL ingest server \"Automatic (best server)\" refused the speed test. Please try again or choose another server.", broadcast.Error);
            Assert.False(test.Running);
        }

        [Theory]
        [InlineData(DialogResult.Cancel, true, "0", "8625")]
        [InlineData(DialogResult.OK, false, null, null)]
        public void TooLittleBandwidthAsksOkStopsTheStartAndIgnoreStartsWithoutAPeakBitrate(DialogResult answer, bool started, string bv, string dropMs)
        {
            var channel = AddFtlChannel();
            // 2000 kbps measured; the message box answer is scripted and each text is recorded in
            // Messages.
            Environment.SetEnvironmentVariable("HOSTSDK_BWTEST_KBPS", "2000");
            frmMessageBox.TestAnswer = text =>
            {
                Messages.Add(text);
                return answer;
            };
            BandwidthTest test;

            Assert.Equal(started, BroadcastOf(channel, out test).Start());

            // 2000 kbps measured / 1.2 - 128 kbps audio, rounded down to 100s.
            Assert.StartsWith("The speed test to the FTL ingest server \"Automatic (best server)\" allows a video bitrate of 1500 kbps, below the channel's 2500 kbps.", Messages.Single());
            // Cancel lets the start go on with bv "0" and drop_ms "8625"; OK stops it and writes
            // neither.
            Assert.Equal(new[] { bv, dropMs }, new[] { channel.GetRtmpConfig("bv"), channel.GetRtmpConfig("drop_ms") });
        }

        [Fact]
        public void StopDuringTheSpeedTestStopsItAndTheNextStartTestsAgain()
        {
            var channel = AddFtlChannel();
            var form = NewHost().CreateForm(typeof(BeamProps), channel);
            var test = ((AddinHost)form.Host).BandwidthTest;
            var broadcast = new Broadcast(form, channel);
            var started = true;
            // Start runs on its own thread because it does not return while the speed test runs;
            // started begins true, so a false result shows the thread assigned it.
            var start = new Thread(() => started = broadcast.Start());
            start.Start();
            // Waits up to five seconds for the test to be running, so that Stop lands during it.
            Assert.True(SpinWait.SpinUntil(() => test.Running, 5000));

            broadcast.Stop();
            start.Join();

            Assert.False(started);
            Assert.False(test.Running);
            Assert.Null(channel.GetRtmpConfig("bv"));
            // A fresh Broadcast on the same form and channel runs the test again and writes bv
            // "10000".
            Assert.True(new Broadcast(form, channel).Start());
            Assert.Equal("10000", channel.GetRtmpConfig("bv"));
        }
    }
}
