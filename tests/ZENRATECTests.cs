/*
 * Tests the ZENRATEC add-in through an AddinHost against the StandIn server's device port. It
 * covers discovery, checks on address, port and login, saving a channel, opening the device's
 * settings page and starting a broadcast. A TraceListener collects the "Opening " lines that the
 * host traces, so the Details test can check the links it opens. Dispose removes the listener and
 * points ZENRATECDISCOVERY back at the device port, undoing a test that aims discovery at an
 * unused port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using Host;
using Services;
using Xunit;
using ZENRATEC;

namespace Tests
{
    public class ZENRATECTests : TestSupport
    {
        private readonly AddinHost host;
        private readonly LinkLog links = new LinkLog();

        public ZENRATECTests()
        {
            Assert.NotNull(StandIn.Server);
            host = NewHost();
            Trace.Listeners.Add(links);
        }

        public override void Dispose()
        {
            Trace.Listeners.Remove(links);
            Environment.SetEnvironmentVariable("ZENRATECDISCOVERY", "127.0.0.1:" + StandIn.Server.DevicePort);
            base.Dispose();
        }

        /// <summary>The links the add-in opens, as the host logs them.</summary>
        private class LinkLog : TraceListener
        {
            public readonly List<string> Opened = new List<string>();

            /// <summary>
            /// Only whole lines are inspected, so partial writes are ignored.
            /// </summary>
            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                // Keeps the link with the "Opening " prefix removed.
                if (message.StartsWith("Opening "))
                    Opened.Add(message.Substring("Opening ".Length));
            }
        }

        private static string DevicePort { get { return StandIn.Server.DevicePort.ToString(); } }

        /// <summary>The address and port the form shows.</summary>
        private static string[] Device(ZENRATECProps form)
        {
            return new[] { Get<Control>(form, "txtName").Text, Get<Control>(form, "txtPort").Text };
        }

        private static void Fill(ZENRATECProps form, string address, string port, string user, string pass)
        {
            SetText(form, "txtName", address);
            SetText(form, "txtPort", port);
            SetText(form, "txtUsername", user);
            SetText(form, "txtPassword", pass);
        }

        /// <summary>Adds a channel through the host: device, login, OK. True when saved.</summary>
        private bool AddChannel(string address, string port, string user, string pass, Action<ZENRATECProps> afterOk = null)
        {
            // afterOk runs after OK, while a refused entry leaves the form open. Cancel then
            // closes it so EditChannel can return false, which means nothing was saved.
            WhenShown<ZENRATECProps>(form =>
            {
                Fill(form, address, port, user, pass);
                Click(form, "btnOK");
                if (afterOk != null)
                    afterOk(form);
                if (form.Visible)
                    Click(form, "btnCancel");
            });
            return host.EditChannel(null, typeof(ZENRATECProps), null);
        }

        private ZENRATECProps ShowForm(Channel channel)
        {
            var form = (ZENRATECProps)host.CreateForm(typeof(ZENRATECProps), channel);
            form.Show();
            return form;
        }

        [Fact]
        public void ZENRATECIsListedAndANewChannelShowsPort8080()
        {
            Assert.Contains(typeof(ZENRATECProps), AddinHost.FindAddins(AppDomain.CurrentDomain.BaseDirectory));

            using (var form = ShowForm(null))
            {
                // A new channel shows an empty address and port 8080.
                Assert.Equal(new[] { "", "8080" }, Device(form));
                Assert.Empty(Messages);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DiscoveryFillsInTheDeviceOrSaysNoneWasFound(bool listening)
        {
            if (!listening)
                Environment.SetEnvironmentVariable("ZENRATECDISCOVERY", "127.0.0.1:" + StandInServer.FreePort());

            using (var form = ShowForm(null))
            {
                Click(form, "btnDiscovery");

                Assert.Equal(listening ? new[] { "127.0.0.1", DevicePort } : new[] { "", "8080" }, Device(form));
                Assert.Equal(listening ? new string[0] : new[] { form.GetLocalizedText("msgNoDeviceFound") }, Messages);
            }
        }

        [Fact]
        public void OKWithAnAdminSavesTheDeviceUnderItsAddress()
        {
            Assert.True(AddChannel("127.0.0.1", DevicePort, "admin", "admin-pass"));

            var channel = NewHost().Channels.Single().Channel;
            // The channel is named by its address, and the display name is "ZENRATEC DJ2 - "
            // followed by the address.
            Assert.Equal(new[] { "127.0.0.1", "ZENRATEC DJ2 - 127.0.0.1", "admin" }, new[] { channel.Name, channel.DisplayName, channel.Username });
            Assert.Empty(Messages);
            using (var form = ShowForm(channel))
                Assert.Equal(new[] { "127.0.0.1", DevicePort }, Device(form));
        }

        [Theory]
        [InlineData("127.0.0.1", "device", "viewer", "viewer-pass", "msgUserNotAdmin")]
        [InlineData("127.0.0.1", "device", "admin", "wrong-pass", "msgInvalidCredentials")]
        [InlineData("127.0.0.1", "closed", "admin", "admin-pass", "msgInvalidCredentials")]
        [InlineData("127.0.0.1", "", "admin", "admin-pass", "msgPortIsEmpty")]
        [InlineData("127.0.0.1", "80a", "admin", "admin-pass", "msgPortIsInvalid")]
        [InlineData(" ", "device", "admin", "admin-pass", "msgIPAddressIsEmpty")]
        public void AWrongEntryShowsItsMessageAndSavesNothing(string address, string port, string user, string pass, string messageKey)
        {
            // "device" becomes the server's device port and "closed" a port with nothing
            // listening; other values are used as given. The closed port reports the same message
            // as a wrong password.
            port = port == "device" ? DevicePort : port == "closed" ? StandInServer.FreePort().ToString() : port;
            var stillOpen = false;
            string expected = null;

            Assert.False(AddChannel(address, port, user, pass, form =>
            {
                stillOpen = form.Visible;
                // The expected text comes from the form's localization, so the check does not
                // depend on the UI language.
                expected = form.GetLocalizedText(messageKey);
            }));

            Assert.True(stillOpen);
            Assert.Equal(new[] { expected }, Messages);
            // A fresh host loads nothing, which shows no channel was stored.
            Assert.Empty(NewHost().Channels);
        }

        [Fact]
        public void DetailsOpensTheSettingsPageWithAFreshTokenEachTime()
        {
            using (var form = ShowForm(null))
            {
                Fill(form, "127.0.0.1", DevicePort, "admin", "admin-pass");
                for (var i = 0; i < 3; i++)
                    Click(form, "btnDetails");
            }

            // Each click opens the settings page with its own token, so three links give three
            // distinct tokens. The device still accepts the last one and returns settings
            // containing dj2-studio.
            var prefix = "http://127.0.0.1:" + DevicePort + "/apps/DJ2/#/setting?token=";
            Assert.Empty(Messages);
            Assert.Equal(3, links.Opened.Count);
            Assert.All(links.Opened, link => Assert.StartsWith(prefix, link));
            var tokens = links.Opened.Select(link => link.Substring(prefix.Length)).ToList();
            Assert.Equal(3, tokens.Distinct().Count());
            using (var client = new WebClient())
                Assert.Contains("dj2-studio", client.DownloadString("http://127.0.0.1:" + DevicePort + "/api/setting?token=" + tokens[2]));
        }

        [Fact]
        public void StartHandsTheHostTheDevicesIngest()
        {
            Assert.True(AddChannel("127.0.0.1", DevicePort, "admin", "admin-pass"));
            var channel = NewHost().Channels.Single().Channel;
            var broadcast = new Broadcast(NewHost().CreateForm(typeof(ZENRATECProps), channel), channel);

            Assert.True(broadcast.Start());

            // The stream name the host gets is the same dj2-studio that the settings hold.
            Assert.Equal(new[] { "rtmp://127.0.0.1/live", "dj2-studio" }, new[] { broadcast.Args.RtmpUrl, broadcast.Args.StreamName });
            broadcast.Stop();
        }

        [Theory]
        [InlineData(true, "2500k")]
        [InlineData(false, "900k")]
        public void APreinstalledChannelGetsTheDefaults(bool preinstalled, string maxBitrate)
        {
            // Showing the form replaces a preinstalled channel's 900k with the 2500k default,
            // while other channels keep their own bitrate.
            var channel = new Channel { IsPreInstalled = preinstalled, MaxBitrate = "900k" };

            using (var form = ShowForm(channel))
                Assert.Equal(maxBitrate, form.Channel.MaxBitrate);
        }
    }
}
