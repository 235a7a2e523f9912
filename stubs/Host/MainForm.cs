/*
 * STAND-IN for the host program's main window (see README): the channel list, add/edit/delete
 * through the add-ins' properties forms, Start/Stop of a broadcast with its RTMP target, share
 * link, viewer count and the monitor's status texts, the ad command of add-ins that offer ads,
 * the mixer's size and the add-ins' notices, and the announce window of add-ins that offer one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace Host
{
    /// <summary>
    /// Lists the stored channels whose add-in type is among the loaded add-ins, and edits, deletes,
    /// starts, stops, announces and runs ad breaks on them through the add-in host and its
    /// properties forms. A start creates the add-in's form and a Broadcast, held in _broadcast and
    /// _broadcastForm until EndBroadcast disposes the form and clears both. Broadcast work runs on
    /// worker threads, and its results come back through BeginInvoke, where a start result is
    /// dropped once _broadcast no longer holds that broadcast. While live, a one-second timer and
    /// each monitor poll refresh the viewer and status labels. UpdateButtons enables each command
    /// from the host's main-menu flag, the selection and whether a broadcast is live.
    /// </summary>
    public class MainForm : Form
    {
        private readonly AddinHost _host;
        private readonly List<Type> _addins;
        private Broadcast _broadcast;
        private ChannelProps _broadcastForm;

        private ListBox lstChannels;
        private Button btnAdd, btnEdit, btnDelete, btnStart, btnStop, btnAnnounce, btnAds;
        private ContextMenuStrip mnuAddins;
        private Label lblStatus, lblRtmpUrl, lblStreamName, lblShareLink, lblViewers, lblMonitor, lblMixer, lblNotice;
        private Timer tmrMonitor;

        public MainForm(AddinHost host, List<Type> addins)
        {
            _host = host;
            _addins = addins;
            _host.MainWindow = this;
            InitializeComponent();
            host.MainWindow = this;
            host.NoticeShown += text => BeginInvoke(new Action(() => lblNotice.Text = "Notice: " + text));
            host.MainMenuChanged += () => BeginInvoke(new Action(UpdateButtons));
            foreach (var addin in addins)
            {
                var type = addin;
                mnuAddins.Items.Add(AddinHost.MenuName(type), AddinHost.ServiceIcon(type), (s, e) => AddChannel(type));
            }
            RefreshChannels();
            ShowMixer();
        }

        /// <summary>The mixer's resolution and frame rate, which an add-in may change at a start.</summary>
        private void ShowMixer()
        {
            lblMixer.Text = "Mixer: " + _host.GetProperty("resolution").Replace(",", "x") + " at " + _host.GetProperty("framerate") + " fps";
        }

        private Type AddinOf(StoredChannel stored)
        {
            return _addins.FirstOrDefault(t => t.FullName == stored.Addin);
        }

        private StoredChannel Selected
        {
            get { return lstChannels.SelectedItem is ChannelItem ? ((ChannelItem)lstChannels.SelectedItem).Stored : null; }
        }

        private void RefreshChannels()
        {
            lstChannels.Items.Clear();
            foreach (var stored in _host.Channels.Where(c => AddinOf(c) != null))
                lstChannels.Items.Add(new ChannelItem { Stored = stored });
            UpdateButtons();
        }

        /// <summary>The commands that apply now; none while an add-in has disabled the main menu.</summary>
        private void UpdateButtons()
        {
            var live = _broadcast != null;
            var menu = _host.MainMenuEnabled;
            btnAdd.Enabled = menu && !live;
            btnEdit.Enabled = btnDelete.Enabled = btnStart.Enabled = menu && !live && Selected != null;
            btnStop.Enabled = menu && live;
            btnAnnounce.Enabled = menu && Selected != null && typeof(SocialChannel1).IsAssignableFrom(AddinOf(Selected));
            btnAds.Enabled = menu && live && _broadcast.Monitor != null && _broadcastForm.SupportsAds;
        }

        private void AddChannel(Type addin)
        {
            if (_host.EditChannel(this, addin, null))
                RefreshChannels();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (_host.EditChannel(this, AddinOf(Selected), Selected))
                RefreshChannels();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            _host.Channels.Remove(Selected);
            _host.Save();
            RefreshChannels();
        }

        /// <summary>A social channel's announce panel in a window of its own, posted with its Update button.</summary>
        private void btnAnnounce_Click(object sender, EventArgs e)
        {
            var stored = Selected;
            using (var form = (SocialChannel1)_host.CreateForm(AddinOf(stored), stored.Channel))
            {
                if (form == null)
                    return;
                using (var window = new AnnounceWindow(form, stored.Channel))
                    window.ShowDialog(this);
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            var stored = Selected;
            _broadcastForm = _host.CreateForm(AddinOf(stored), stored.Channel);
            var broadcast = _broadcast = new Broadcast(_broadcastForm, stored.Channel);
            broadcast.Polled += b => BeginInvoke(new Action(ShowViewers));
            broadcast.StoppedByMonitor += b => BeginInvoke(new Action(() =>
            {
                lblStatus.Text = "Stopped by the add-in's monitor";
                EndBroadcast();
            }));
            lblStatus.Text = "Starting...";
            UpdateButtons();
            Broadcast.RunOnWorker(() =>
            {
                var started = broadcast.Start();
                // A start the user stopped meanwhile has ended already.
                BeginInvoke(new Action(() => { if (_broadcast == broadcast) Started(started); }));
            });
        }

        private void Started(bool started)
        {
            ShowMixer();
            if (!started)
            {
                lblStatus.Text = "Not started";
                if (_broadcast.Error != null)
                    MessageBox.Show(this, _broadcast.Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                EndBroadcast();
                return;
            }
            var args = _broadcast.Args;
            lblStatus.Text = "Live (no video is sent by this example host)";
            lblRtmpUrl.Text = "RTMP URL: " + args.RtmpUrl;
            lblStreamName.Text = "Stream name: " + args.StreamName;
            lblShareLink.Text = "Share link: " + (args.ShareLink ?? "");
            ShowViewers();
            UpdateButtons();
            tmrMonitor.Start();
        }

        /// <summary>
        /// The viewer counts, and the monitor's status texts (its ad-break status first, with the
        /// seconds left of its countdown) and whether the stream is paused.
        /// </summary>
        private void ShowViewers()
        {
            var monitor = _broadcast != null ? _broadcast.Monitor : null;
            lblViewers.Text = monitor == null || !monitor.SupportViewerCount ? "Viewers: -"
                : string.Format("Viewers: {0} (peak {1}, total {2})", monitor.Viewers, monitor.MaxViewers, monitor.TotalViewers);
            lblMonitor.Text = "";
            if (monitor == null)
                return;
            var properties = monitor.Properties;
            var texts = new List<string>();
            try
            {
                texts.AddRange(properties.StringProperties.OrderBy(p => p.Key != "PropAdsStatus").Select(p => p.Value).Where(t => t != ""));
                DateTime start;
                var left = properties.DateTimeProperties.TryGetValue("PropAdsStatusStartTime", out start) ? properties.GetIntegerProperty("PropAdsStatusCountdown") - (int)(DateTime.UtcNow - start).TotalSeconds : 0;
                if (left > 0 && !string.IsNullOrEmpty(properties.GetStringProperty("PropAdsStatus")))
                    texts[0] += string.Format(" ({0} s)", left);
            }
            catch (InvalidOperationException)
            {
                // The monitor changed its properties while they were read: shown at the next tick.
                return;
            }
            if (_broadcast.Paused)
                texts.Add("Stream paused");
            lblMonitor.Text = string.Join("   ", texts);
        }

        private void btnAds_Click(object sender, EventArgs e)
        {
            var broadcast = _broadcast;
            Broadcast.RunOnWorker(() =>
            {
                broadcast.RunAd();
                BeginInvoke(new Action(ShowViewers));
            });
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            var broadcast = _broadcast;
            btnStop.Enabled = false;
            lblStatus.Text = "Stopping...";
            Broadcast.RunOnWorker(() =>
            {
                broadcast.Stop();
                BeginInvoke(new Action(() =>
                {
                    lblStatus.Text = "Stopped";
                    EndBroadcast();
                }));
            });
        }

        private void EndBroadcast()
        {
            tmrMonitor.Stop();
            _broadcastForm.Dispose();
            _broadcastForm = null;
            _broadcast = null;
            UpdateButtons();
        }

        private class ChannelItem
        {
            public StoredChannel Stored;

            public override string ToString()
            {
                var channel = Stored.Channel;
                return !string.IsNullOrEmpty(channel.DisplayName) ? channel.DisplayName : channel.Name;
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lstChannels = new ListBox { Location = new Point(12, 12), Size = new Size(360, 300) };
            this.mnuAddins = new ContextMenuStrip();
            this.btnAdd = new Button { Location = new Point(384, 12), Size = new Size(100, 28), Text = "Add..." };
            this.btnEdit = new Button { Location = new Point(384, 46), Size = new Size(100, 28), Text = "Properties" };
            this.btnDelete = new Button { Location = new Point(384, 80), Size = new Size(100, 28), Text = "Delete" };
            this.btnStart = new Button { Location = new Point(384, 136), Size = new Size(100, 28), Text = "Start" };
            this.btnStop = new Button { Location = new Point(384, 170), Size = new Size(100, 28), Text = "Stop" };
            this.btnAnnounce = new Button { Location = new Point(384, 226), Size = new Size(100, 28), Text = "Announce..." };
            this.lblStatus = new Label { Location = new Point(12, 322), Size = new Size(560, 20), Text = "Idle" };
            this.lblRtmpUrl = new Label { Location = new Point(12, 344), Size = new Size(560, 20), UseMnemonic = false };
            this.lblStreamName = new Label { Location = new Point(12, 366), Size = new Size(560, 20), UseMnemonic = false };
            this.lblShareLink = new Label { Location = new Point(12, 388), Size = new Size(560, 20), UseMnemonic = false };
            this.btnAds = new Button { Location = new Point(384, 260), Size = new Size(100, 28), Text = "Ad break" };
            this.lblViewers = new Label { Location = new Point(12, 410), Size = new Size(560, 20) };
            this.lblMonitor = new Label { Location = new Point(12, 432), Size = new Size(480, 34), UseMnemonic = false };
            this.lblMixer = new Label { Location = new Point(12, 468), Size = new Size(560, 20) };
            this.lblNotice = new Label { Location = new Point(12, 490), Size = new Size(480, 54) };
            this.tmrMonitor = new Timer { Interval = 1000 };
            this.tmrMonitor.Tick += (s, e) => ShowViewers();
            this.lstChannels.SelectedIndexChanged += (s, e) => UpdateButtons();
            this.lstChannels.DoubleClick += (s, e) => { if (btnEdit.Enabled) btnEdit_Click(s, e); };
            this.btnAdd.Click += (s, e) => mnuAddins.Show(btnAdd, new Point(0, btnAdd.Height));
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            this.btnAnnounce.Click += new EventHandler(this.btnAnnounce_Click);
            this.btnAds.Click += new EventHandler(this.btnAds_Click);
            this.ClientSize = new Size(500, 548);
            this.Controls.AddRange(new Control[] { this.lstChannels, this.btnAdd, this.btnEdit, this.btnDelete, this.btnStart, this.btnStop, this.btnAnnounce, this.btnAds, this.lblStatus, this.lblRtmpUrl, this.lblStreamName, this.lblShareLink, this.lblViewers, this.lblMonitor, this.lblMixer, this.lblNotice });
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = "Broadcast host (example)";
        }

        #endregion
    }
}
