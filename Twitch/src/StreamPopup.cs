/*
 * The ingest popup OAuthTwitch shows while the host tests the ingest servers: the servers with the
 * time each answered in, the one being tested and the automatic choice. With the final results
 * (SetIngests(..., true, ...)) the user may pick another server: OK hands OnConfirm a copy of the
 * start's arguments with that server as AutoIngestName/AutoIngestUrl, Cancel hands it Cancel. The
 * host's HTML page (the url) is not rendered; this is a plain list. Init and the Set methods come
 * from the host's test thread.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary.Extensions;

namespace BriviRa.Quamelix.AddIn
{
    public class StreamPopup : Form
    {
        private StartStreamArgs args;

        /// <summary>Hears the user's choice (OK or Cancel) and the arguments to start with.</summary>
        public Action<DialogResult, StartStreamArgs> OnConfirm;

        public StreamPopup(string url, ChannelProps parent)
        {
            InitializeComponent();
            Text = parent.Text;
            // The test thread reaches the list through the handle before the popup shows.
            CreateHandle();
        }

        /// <summary>Lists the servers to test.</summary>
        public void Init(StartStreamArgs args)
        {
            this.args = args;
            this.InvokeIfRequired(() =>
            {
                lstIngests.Items.Clear();
                foreach (var name in args.Ingests.Keys)
                    lstIngests.Items.Add(new ListViewItem(new[] { name, "" }) { Name = name });
            });
        }

        /// <summary>Shows the times so far and the server tested last.</summary>
        public void SetCurrentIngest(StartStreamArgs args)
        {
            var table = args.PingTable;
            this.InvokeIfRequired(() =>
            {
                ShowTimes(table);
                if (table != null && table.Length > 0)
                    lblStatus.Text = string.Format("Testing {0} ...", table[table.Length - 1][0]);
            });
        }

        public void SetAutoIngest(string name)
        {
            this.InvokeIfRequired(() =>
            {
                lblStatus.Text = string.Format("Automatic choice: {0}", name);
                Select(name);
            });
        }

        /// <summary>The results with the automatic choice; final ones let the user choose.</summary>
        public void SetIngests(string[][] pingTable, bool final, string autoName)
        {
            this.InvokeIfRequired(() =>
            {
                ShowTimes(pingTable);
                Select(autoName);
                btnOK.Enabled = btnCancel.Enabled = final;
                lblStatus.Text = final ? string.Format("Automatic choice: {0}. Choose the server to broadcast to:", autoName) : "Testing ...";
            });
        }

        private void ShowTimes(string[][] pingTable)
        {
            foreach (var row in pingTable ?? new string[0][])
            {
                var item = lstIngests.Items[row[0]];
                if (item != null)
                    item.SubItems[1].Text = string.Join(" ", row.Skip(1));
            }
        }

        private void Select(string name)
        {
            var item = name == null ? null : lstIngests.Items[name];
            if (item != null)
            {
                item.Selected = true;
                item.EnsureVisible();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var chosen = args.Clone();
            if (lstIngests.SelectedItems.Count > 0)
            {
                chosen.AutoIngestName = lstIngests.SelectedItems[0].Name;
                chosen.AutoIngestUrl = args.Ingests[chosen.AutoIngestName];
            }
            OnConfirm(DialogResult.OK, chosen);
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OnConfirm(DialogResult.Cancel, args);
            DialogResult = DialogResult.Cancel;
        }

        #region Windows Form Designer generated code

        private Label lblStatus;
        private ListView lstIngests;
        private ColumnHeader colServer;
        private ColumnHeader colTime;
        private Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.lstIngests = new System.Windows.Forms.ListView();
            this.colServer = new System.Windows.Forms.ColumnHeader();
            this.colTime = new System.Windows.Forms.ColumnHeader();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(396, 36);
            this.lblStatus.Text = "Testing the ingest servers ...";
            // 
            // lstIngests
            // 
            this.lstIngests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colServer, this.colTime });
            this.lstIngests.FullRowSelect = true;
            this.lstIngests.HideSelection = false;
            this.lstIngests.Location = new System.Drawing.Point(12, 52);
            this.lstIngests.MultiSelect = false;
            this.lstIngests.Name = "lstIngests";
            this.lstIngests.Size = new System.Drawing.Size(396, 160);
            this.lstIngests.View = System.Windows.Forms.View.Details;
            // 
            // colServer
            // 
            this.colServer.Text = "Server";
            this.colServer.Width = 280;
            // 
            // colTime
            // 
            this.colTime.Text = "Time";
            this.colTime.Width = 100;
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(222, 222);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(318, 222);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 28);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // StreamPopup
            // 
            this.ClientSize = new System.Drawing.Size(420, 262);
            this.ControlBox = false;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lstIngests);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "StreamPopup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
