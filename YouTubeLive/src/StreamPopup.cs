/*
 * Lists the account's live broadcasts, fills the edit fields from the chosen one or from the
 * channel's saved settings for a new event, validates the input, and closes with OK so the caller
 * can read the result through the read-only properties and SelectedBroadcast. LoadBroadcastEvents
 * builds the event list in a fixed order: the default stream first when one is found, then the
 * new-event entry, then upcoming events, then active ones. cboEvents_SelectedIndexChanged and
 * Valid both depend on that order through index checks. The loader sets hasDefault and
 * hasLowLatency, which the selection handler and OnShown read; the selection handler in turn sets
 * isDefaultStream and canManualTransition for the manual-transition handlers. oauth, channel and
 * LocalizerFunction must be assigned before loading, because the loader and the selection handler
 * use them without null checks.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GoogleServicesAPI.YouTube;
using RCM;
using Xsplit.Interop.Broadcast;
using XSplit.ControlLibrary;
using BriviRa.Quamelix.AddinFramework;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

#endregion

namespace YouTubeLive
{
	public partial class StreamPopup : Form
	{
        private frmYouTubeLive _parent;
		//This function is used to localize the text on this form
		internal Func<string, string, string> LocalizerFunction;
		/// <summary>
		/// Set by cboEvents_SelectedIndexChanged from the broadcast's IsDefaultBroadcast flag. It
		/// decides whether text fields stay editable and which tooltip key cbManualTransition_Enter
		/// shows.
		/// </summary>
		private bool isDefaultStream;
		/// <summary>
		/// Recomputed on every event selection. While it is false,
		/// cbManualTransition_CheckedChanged unchecks the box as soon as the user ticks it.
		/// </summary>
		private bool canManualTransition;

		//This is the currently selected broadcast
		public BroadcastObject SelectedBroadcast;

		/// <summary>
		/// Supplies the category list and the YTClient used for every list call and for wrapping
		/// each broadcast in a BroadcastObject.
		/// </summary>
		private oAuthYouTubeLive oauth;
	    /// <summary>
	    /// Source of the defaults for a new event: the stream channel name and the description,
	    /// privacy, tags and useBackupServer RTMP settings.
	    /// </summary>
	    private BriviRa.Quamelix.AddinFramework.Channel channel;

	    private fBalloontip balloonTip;
	    /// <summary>
	    /// True only when the default broadcast reports a low-latency value. A new-event selection
	    /// copies it into both the Enabled and Checked state of cbEnableLowLat.
	    /// </summary>
	    private bool hasLowLatency;
	    /// <summary>
	    /// Set only when the default broadcast had a snippet and was added as the first list entry.
	    /// OnShown warns when it is false, and existing-event selections use it to re-enable the
	    /// start button.
	    /// </summary>
	    private bool hasDefault;

	    /// <summary>
	    /// Null until ApplyButtonTheme runs; RemoveButtonTheme checks for that before releasing it.
	    /// </summary>
	    private cButton _cButtonSkin;
        private frmYouTubeLive parent;

        #region UI controls

        private PictureBox pictureBox1;
        private GroupBox grpMain;
        private CheckBox cbRecordFromStart;
        private CheckBox cbEnableDvr;
        private CheckBox cbAllowEmbed;
        private ComboBox cboPrivacy;
        private ComboBox cboCategory;
        private Label lblPrivacy;
        private Label lblCategory;
        private XSplit.ControlLibrary.BorderlessTextField txtTags;
        private Label lblTags;
        private XSplit.ControlLibrary.BorderlessTextField txtDescription;
        private Label lblDescription;
        private XSplit.ControlLibrary.BorderlessTextField txtTitle;
        private Label lblTitle;
        private ComboBox cboDurationMin;
        private ComboBox cboDurationHr;
        private Label lblMin;
        private Label lblHrs;
        private Label lblDuration;
        private XSplit.ControlLibrary.BorderlessTextField txtStartDate;
        private Label lblStartDate;
        private Label lblEvents;
        private ComboBox cboEvents;
        private Panel pnlMain;
        private PictureBox pbTopBorder;
        private PictureBox pbBottomBorder;
        private Panel pnlStartBroadcast;
        private Panel pnlCancel;
        private Button btnStartBroadcast;
        private Button btnCancel;
        private CheckBox cbBackupServer;
	    private ToolTip toolTip1;
	    private ToolTip tagsToolTip;
	    private CheckBox cbEnableLowLat;
	    private CheckBox cbManualTransition;

	    #endregion

        /// <summary>
        /// The dialog for the account of oauth, its texts through the parent form's localizer: the
        /// category, privacy and duration lists, the account's events, the first one chosen. The
        /// button skin follows once the window exists.
        /// </summary>
        public StreamPopup(oAuthYouTubeLive oauth, BriviRa.Quamelix.AddinFramework.Channel channel, frmYouTubeLive parent)
        {
            InitializeComponent();
            this.oauth = oauth;
            this.channel = channel;
            _parent = this.parent = parent;
            LocalizerFunction = (key, defaultText) => parent.GetLocalizedText(key, defaultText);
            foreach (Control control in new Control[] { this, lblEvents, lblTitle, lblDescription, lblTags, lblCategory, lblPrivacy, lblDuration, lblHrs, lblMin, lblStartDate,
                                                        cbAllowEmbed, cbEnableDvr, cbRecordFromStart, cbEnableLowLat, cbManualTransition, cbBackupServer, btnStartBroadcast, btnCancel })
                control.Text = LocalizerFunction(control.Name, control.Text);
            DefineCboValues();
            LoadBroadcastEvents();
            cboEvents.SelectedIndex = 0;
            HandleCreated += (sender, e) => { if (_cButtonSkin == null) ApplyButtonTheme(); };
        }

        /// <summary>
        /// Needs the form and button window handles, so it can only run once those handles exist.
        /// Both buttons share the single skin object.
        /// </summary>
        private void ApplyButtonTheme ()
        {
            _cButtonSkin = new cButton(Handle);
            _cButtonSkin.PushbuttonGraphic = BriviRa.Quamelix.AddinFramework.Properties.Resources.command_button;
            _cButtonSkin.Add(btnStartBroadcast.Handle);
            _cButtonSkin.Add(btnCancel.Handle);
        }

        private void RemoveButtonTheme ()
        {
            // Dispose always calls this, so a skin that was never applied must be tolerated.
            if (_cButtonSkin == null) return;
            _cButtonSkin.Remove(btnStartBroadcast.Handle);
            _cButtonSkin.Remove(btnCancel.Handle);
            _cButtonSkin.PushbuttonGraphic = null;
            _cButtonSkin.Dispose();
        }

        //Property Definition
        public string Title
		{
			get { return txtTitle.Text; }
		}

		public string Description
		{
			get { return txtDescription.Text; }
		}

		public string Tags
		{
			get { return txtTags.Text; }
		}

		public string Privacy
		{
			// Returns the selected index as text, not the enum name. For example, "1" means the
			// second YouTubeVideoPrivacy value, the same index order that GetPrivacy produces.
			get { return cboPrivacy.SelectedIndex.ToString(); }
		}

		public string Category
		{
			// Convert.ToString turns a null SelectedValue into an empty string, which is what
			// callers get when no categories were bound.
			get { return Convert.ToString(cboCategory.SelectedValue); }
		}

		public double DurationHour
		{
			// The index equals the hour because resetDurationValues adds 0 to 23 in order. For
			// example, the padded item "03" sits at index 3 and gives 3.0.
			get { return Convert.ToDouble(cboDurationHr.SelectedIndex.ToString()); }
		}

		public double DurationMin
		{
			// Same index-equals-value rule as DurationHour, here over 0 to 59 minutes.
			get { return Convert.ToDouble(cboDurationMin.SelectedIndex.ToString()); }
		}

		public bool AllowEmbed
		{
			get { return cbAllowEmbed.Checked; }
		}

		public bool EnableDvr
		{
			get { return cbEnableDvr.Checked; }
		}

		public bool RecordFromStart
		{
			get { return cbRecordFromStart.Checked; }
		}

        public bool UseBackupServer
        {
            get { return cbBackupServer.Checked; }
        }

	    public bool? EnableLowLatency
	    {
            // Null signals that low latency does not apply, because the box is disabled. A
            // disabled box therefore never reports false.
            get { return cbEnableLowLat.Enabled ? (bool?) cbEnableLowLat.Checked : null; }
	    }

	    public bool ManualTransition
	    {
	        // A checked but disabled box still counts as no manual transition.
	        get { return cbManualTransition.Enabled && cbManualTransition.Checked; }
	    }

	    /// <summary>
        /// Load values to the combobox
        /// </summary>
        private void DefineCboValues()
        {
            // Set default controls.
            cboEvents.DisplayMember = "Key";
            // cboEvents holds KeyValuePair items whose Key is the label. The owner-draw handler
            // paints that Key itself.
            cboEvents.ValueMember = "Value";

            // Categories are bound only when the client has loaded some. Otherwise the combo stays
            // unbound and Category returns an empty string.
            if (oauth.YTCategories != null && oauth.YTCategories.Count > 0)
            {
                // Unbinding first lets the display and value members change without rebinding to
                // the old list. BeginUpdate and EndUpdate suppress redraws while this happens.
                cboCategory.DataSource = null;
                cboCategory.BeginUpdate();
                cboCategory.DisplayMember = "Key";
                cboCategory.ValueMember = "Value";
                var bindingSource = new BindingSource
                                    {
                                        DataSource = oauth.YTCategories
                                    };
                cboCategory.DataSource = bindingSource;
                cboCategory.EndUpdate();
                cboCategory.SelectedIndex = 0;
            }
            // The privacy items are the enum values in declaration order. GetPrivacy, the Privacy
            // property and the channel's saved privacy index all assume that order.
            cboPrivacy.DataSource = Enum.GetValues(typeof (YouTubeClient.YouTubeVideoPrivacy));
            cboPrivacy.SelectedIndex = 0;
            // The items must exist before SelectedIndex 0 can be set on either duration combo.
            resetDurationValues();
            cboDurationHr.SelectedIndex = 0;
            cboDurationMin.SelectedIndex = 0;
        }

	    /// <summary>
	    /// Clears and refills both duration lists so each item's index equals its numeric value.
	    /// Values below 10 are added as zero-padded strings such as "07", and later values are
	    /// added as ints. Clearing drops the current selection, so callers set the indices again
	    /// afterwards.
	    /// </summary>
	    private void resetDurationValues()
        {
            cboDurationHr.Items.Clear();
            cboDurationMin.Items.Clear();
            for (var i = 0; i < 24; i++)
            {
                if (i < 10)
                    cboDurationHr.Items.Add("0" + i);
                else
                    cboDurationHr.Items.Add(i);
            }
            for (var i = 0; i < 60; i++)
            {
                if (i < 10)
                    cboDurationMin.Items.Add("0" + i);
                else
                    cboDurationMin.Items.Add(i);
            }
        }

		/// <summary>
		/// Retrieves the events from YouTube and adds stream now (if available), "new event", and all of the scheduled events to the combobox.
		/// </summary>
		private void LoadBroadcastEvents()
		{
			// The list is rebuilt from scratch. hasDefault and hasLowLatency are only ever set to
			// true here, never reset.
			cboEvents.Items.Clear();

            // A null stopwatch is passed straight to watchApiCall when API timing is off.
            var watch = oAuthYouTubeLive.LogApiTimes ? new Stopwatch() : null;

		    LiveBroadcast defaultBroadcast = null;
            // The default broadcast is requested only when the parent form enables it. A failed
            // call is logged and handled as if no default exists.
            if (frmYouTubeLive.YoutubeListDefaultStream)
            {
                try
                {
                    oAuthYouTubeLive.watchApiCall(watch, "GetDefaultLiveBroadcast", () =>
                        defaultBroadcast = oauth.YTClient.GetDefaultLiveBroadcast());
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "", "", "retry later");
                }
            }

            //Request a list of broadcasts

		    LiveBroadcastListResponse upcomingBroadcasts = null;
            // Fetches at most 50 upcoming broadcasts. On failure the variable stays null and the
            // scheduled section is skipped.
            try
            {
                oAuthYouTubeLive.watchApiCall(watch, "ListLiveBroadcasts", () =>
                    upcomingBroadcasts = oauth.YTClient.ListLiveBroadcasts(null, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum.Upcoming, 50, null));
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "", "", "retry later");
            }

		    LiveBroadcastListResponse activeBroadcasts = null;
            try
            {
                // Same as the upcoming request but for active broadcasts, again capped at 50.
                oAuthYouTubeLive.watchApiCall(watch, "ListLiveBroadcasts", () =>
                    activeBroadcasts = oauth.YTClient.ListLiveBroadcasts(null, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum.Active, 50, null));
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "", "", "retry later");
            }

            //Add a the stream now broadcast
            if (defaultBroadcast != null)
            {
                // Without a snippet there is no title to show, so no entry is added and hasDefault
                // stays false. The low-latency check below still runs.
                if (defaultBroadcast.Snippet != null)
                {
                    cboEvents.Items.Add(new KeyValuePair<string, BroadcastObject>(LocalizerFunction(
                        "lblStreamNow", defaultBroadcast.Snippet.Title),
                        new BroadcastObject(defaultBroadcast, oauth.YTClient)));
                    hasDefault = true;
                }
                hasLowLatency = defaultBroadcast.ContentDetails != null && defaultBroadcast.ContentDetails.EnableLowLatency != null;
            }

            // Add a new broadcast
            cboEvents.Items.Add(new KeyValuePair<string, BroadcastObject>(
                LocalizerFunction("lblNewLiveEvent", "New Live Event"), null));

            //Add all of the other broadcasts

            if (upcomingBroadcasts != null)
            {
                // Each entry is labelled with the localized "Scheduled" format: {0:d} prints the
                // short date of ScheduledStartTime, then the title. Items without a snippet are
                // skipped.
                foreach (var broadcast in upcomingBroadcasts.Items)
                {
                    if (broadcast.Snippet != null)
                    {
                        cboEvents.Items.Add(new KeyValuePair<string, BroadcastObject>(
                            String.Format(LocalizerFunction("lblScheduledLiveEvent",
                            "Scheduled: {0:d} - {1}"), broadcast.Snippet.ScheduledStartTime, broadcast.Snippet.Title),
                            new BroadcastObject(broadcast, oauth.YTClient)));
                    }
                }
            }

            if (activeBroadcasts != null)
            {
                // Active broadcasts come after the scheduled ones and use the "Live" label format.
                foreach (var broadcast in activeBroadcasts.Items)
                {
                    if (broadcast.Snippet != null)
                    {
                        cboEvents.Items.Add(new KeyValuePair<string, BroadcastObject>(
                            String.Format(LocalizerFunction("lblLiveEvent", "Live: {0:d} - {1}"), 
                            broadcast.Snippet.ScheduledStartTime, broadcast.Snippet.Title),
                            new BroadcastObject(broadcast, oauth.YTClient)));
                    }
                }
            }
		}

		/// <summary>
		/// Determines whether the user can edit certain fields
		/// </summary>
		/// <param name="isNewEvent"></param>
        private void EnableFields(bool isNewEvent, bool isDefault, bool canManualTransition = true)
		{
            // isNewEvent is true for a new event and isDefault for the default stream. For the default
            // stream (false, true), text, category, privacy, embed and DVR stay editable, the
            // duration controls are hidden and the schedule box is shown. For a scheduled event
            // (false, false), all of them become read-only.
            txtTitle.ReadOnly = !isNewEvent && !isDefault;
            txtDescription.ReadOnly = !isNewEvent && !isDefault;
            txtTags.ReadOnly = !isNewEvent && !isDefault;
            cboCategory.Enabled = isNewEvent || isDefault;
            cboPrivacy.Enabled = isNewEvent || isDefault;
            cboDurationHr.Enabled = isNewEvent;
            cboDurationMin.Enabled = isNewEvent;
            cbAllowEmbed.Enabled = isNewEvent || isDefault;
		    cbEnableDvr.Enabled = isNewEvent || isDefault;
            lblStartDate.Visible = !isNewEvent;
            txtStartDate.Visible = !isNewEvent;
            lblDuration.Visible = isNewEvent;
            cboDurationHr.Visible = isNewEvent;
            lblHrs.Visible = isNewEvent;
            cboDurationMin.Visible = isNewEvent;
            lblMin.Visible = isNewEvent;
            // This only unchecks the box; it never rechecks it when the transition becomes allowed
            // again.
            if (!canManualTransition)
                cbManualTransition.Checked = false;
        }

		/// <summary>
		/// Validates the input of the form to ensure that the values fall within YouTube's constraints.
		/// </summary>
		/// <returns></returns>
		bool Valid()
		{
            // User has selected a preset
		    if (cboEvents.SelectedIndex > (hasDefault ? 1 : 0))
                return true;

			// Checks run in a fixed order and stop at the first failure. Each failure shows a
			// warning, focuses the offending field and returns false.
			bool isValid = true;
            if (txtTitle.Text.Length == 0)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgTitleIsEmpty"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
                isValid = false;
            }
			else if (txtTitle.Text.Length > 100)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTitleMaxLength"), txtTitle.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
                isValid = false;
			}
			else if (txtTitle.Text.Contains("<") || txtTitle.Text.Contains(">"))
			{
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgTitleHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
				isValid = false;
			}
			else if (txtDescription.Text.Length > 5000)
			{
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgDescriptionMaxLength"), txtDescription.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtDescription.Focus();
				isValid = false;
			}
			else if (txtDescription.Text.Contains("<") || txtDescription.Text.Contains(">"))
			{
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgDescriptionHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtDescription.Focus();
				isValid = false;
			}
			else if (txtTags.Text.Length > 500)
			{
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTagsMaxLength"), txtTags.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTags.Focus();
				isValid = false;
			}
			else if (txtTags.Text.Contains("<") || txtTags.Text.Contains(">"))
			{
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgTagsHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTags.Focus();
				isValid = false;
			}
			else
			{
				//Trim non-printable characters
				string[] tags = txtTags.Text.Split(',');

				// Tags are split on commas and each part is trimmed before the 30-character check.
				// For example, "news, live" becomes "news,live".
				for (int i = 0; i < tags.Length; i++)
				{
					tags[i] = tags[i].Trim();
					if (tags[i].Length > 30)
					{
						XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTagMaxLength"), tags[i]),
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtTags.Focus();
						isValid = false;
						break;
					}
				}
				// The joined text is written back even after a failure. Because the loop breaks at
				// the first long tag, tags after it keep their original spacing.
				txtTags.Text = String.Join(",", tags);
			}
			return isValid;
		}

		/// <summary>
		/// Retrieves the current privacy setting on the video
		/// </summary>
		/// <param name="privacy"></param>
		/// <returns></returns>
		private int GetPrivacy(string privacy)
		{
			// Maps the status string to the privacy combo index. Any other value, such as
			// "private", maps to 2, and a null status throws when Equals is called on it.
			if (privacy.Equals("public"))
				return 0;
			if (privacy.Equals("unlisted"))
				return 1;
			else
				return 2;
		}

        public string GetLocalizedText(string name)
        {
            return GetLocalizedText(name, null);
        }

        public string GetLocalizedText(string name, string defaultText)
        {
            // With no localizer, the one-argument overload returns null and the two-argument
            // overload returns its fallback text.
            if (LocalizerFunction == null) return defaultText;
            return LocalizerFunction(name, defaultText);
        }


        #region UI Event Handlers

        /// <summary>
        /// Changes the values of the input areas based upon the currently selected event in the combobox
        /// </summary>
        private void cboEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Unboxing a null SelectedItem throws and is swallowed here, so SelectedBroadcast
                // keeps its previous value.
                SelectedBroadcast = ((KeyValuePair<string, BroadcastObject>)cboEvents.SelectedItem).Value;
            }
            catch (Exception)
            {
            }

            // Runs on every selection, so durations the user picked earlier are discarded.
            resetDurationValues();
            // The new-event entry carries a null value. It sits at index 1 when a default stream
            // occupies index 0, else at index 0.
            if (cboEvents.SelectedIndex == (hasDefault ? 1 : 0) || SelectedBroadcast == null) //set default values for a new live item
            {
                try
                {
                    // The channel settings are applied one by one. If any step throws, for example
                    // because the saved privacy is not a number, the later fields keep whatever
                    // they showed before.
                    txtTitle.Text = channel.StreamChannel;
                    txtDescription.Text = channel.GetRtmpConfig("description");
                    cboPrivacy.SelectedIndex = Convert.ToInt32(channel.GetRtmpConfig("privacy"));
                    frmYouTubeLive.TryRestoreCategory(channel, oauth.YTClient, cboCategory);
                    txtTags.Text = channel.GetRtmpConfig("tags");
                    // Index 3 with minutes 0 means a default of 3 hours 00 minutes. This also
                    // re-enables the start button through the duration handler.
                    cboDurationHr.SelectedIndex = 3;
                    cboDurationMin.SelectedIndex = 0;
                    cbAllowEmbed.Checked = true;
                    cbEnableDvr.Checked = true;
                    cbRecordFromStart.Checked = true;
                    cbBackupServer.Checked = Convert.ToBoolean(channel.GetRtmpConfig("useBackupServer"));
                }
                catch (Exception)
                {
                }
                // The arguments assign the fields as they are passed, so a new event always resets
                // isDefaultStream to false and canManualTransition to true.
                EnableFields(true, isDefaultStream = false, canManualTransition = true);
                // Low latency is offered for a new event only if the default broadcast exposed the
                // setting.
                cbEnableLowLat.Checked = cbEnableLowLat.Enabled = hasLowLatency;
            }
            else if (SelectedBroadcast != null)
            {
                var broadcast = SelectedBroadcast.Broadcast;
                var snippet = broadcast.Snippet;
                var status = broadcast.Status;
                var details = broadcast.ContentDetails;

                txtTitle.Text = snippet.Title;
                txtDescription.Text = snippet.Description;
                // Tags and category come from the BroadcastObject wrapper rather than from the
                // snippet. The category is applied only when it is known, so otherwise the
                // previous selection remains.
                txtTags.Text = SelectedBroadcast.Tags;
                if (SelectedBroadcast.Category != null)
                    cboCategory.SelectedValue = SelectedBroadcast.Category;
                cboPrivacy.SelectedIndex = GetPrivacy(status.PrivacyStatus);
                cbAllowEmbed.Checked = details.EnableEmbed.Value;
                cbEnableDvr.Checked = details.EnableDvr.Value;
                cbRecordFromStart.Checked = details.RecordFromStart.Value;

                DateTime startTime;
                DateTime endTime;
                // The raw times are parsed as UTC with invariant formatting. A failed parse leaves
                // DateTime.MinValue.
                DateTime.TryParse(snippet.ScheduledStartTimeRaw, DateTimeFormatInfo.InvariantInfo,
                    DateTimeStyles.AssumeUniversal, out startTime);
                DateTime.TryParse(snippet.ScheduledEndTimeRaw, DateTimeFormatInfo.InvariantInfo,
                    DateTimeStyles.AssumeUniversal, out endTime);

                isDefaultStream = snippet.IsDefaultBroadcast ?? false;
                // There are three cases: the default stream shows a fixed text; a start and end on
                // the same date show the end date only once, as in "20:00 - 22:30, dd MMM 'yy";
                // otherwise the full start is shown, followed by "No end time" when the end is
                // earlier than the start, which includes an unparsed end at MinValue.
                if (isDefaultStream)
                    txtStartDate.Text = LocalizerFunction("lblStreamNowHasNoSchedule", "Stream Now has no schedule"); 
                else if (startTime.Date.Equals(endTime.Date))
                    txtStartDate.Text = String.Format("{0:HH:mm}", startTime) + " - " + 
                                        String.Format(@"{0:HH:mm, dd MMM \'yy}", endTime);
                else
                    txtStartDate.Text = String.Format(@"{0:HH:mm, dd MMM \'yy}", startTime) + " - " +
                                        (endTime < startTime ? LocalizerFunction("lblLiveEventHasNoEndTime", "No end time") : 
                                        String.Format(@"{0:HH:mm, dd MMM \'yy}", endTime));
                // Manual transition needs a non-default event with monitor stream enabled that is
                // not already live. For example, a scheduled event with monitoring on and
                // lifecycle "ready" qualifies, but the same event once "live" does not.
                canManualTransition = !isDefaultStream && details.MonitorStream.EnableMonitorStream == true && !"live".Equals(status.LifeCycleStatus);
                EnableFields(false, isDefaultStream, canManualTransition);
                // Only the default stream may change low latency, and only if the service reports
                // the setting. Otherwise the box just shows the stored value, or unchecked when
                // none is reported.
                cbEnableLowLat.Enabled = isDefaultStream && details.EnableLowLatency != null;
                cbEnableLowLat.Checked = details.EnableLowLatency ?? false;
                // Existing events hide the duration controls, so the start button is enabled here
                // instead of through the duration check.
                if (hasDefault)
                    btnStartBroadcast.Enabled = true;
                // The default stream takes the backup-server choice from channel settings. Other
                // existing events keep the box as it was.
                if (isDefaultStream)
                    cbBackupServer.Checked = Convert.ToBoolean(channel.GetRtmpConfig("useBackupServer"));
            }
        }

		/// <summary>
		/// Determines if the data on the form is valid, and sets the flag to go to the next stage
		/// </summary>
		private void btnStartBroadcast_Click(object sender, EventArgs e)
		{
			// OK is set only after every check passes, so the caller reads the properties only
			// when they hold valid input.
			if (Valid())
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Cancels out for the user
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Ensures that if the time is both 0, the Next button is disabled
		/// </summary>
		private void cboDurationHr_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The button is disabled only at 00:00. For example, 0 hours 15 minutes enables it.
			// Both duration combos route SelectedIndexChanged and SelectedValueChanged here, and
			// the focus handlers below re-run it with null arguments, which this handler ignores.
			btnStartBroadcast.Enabled = cboDurationHr.SelectedIndex != 0 || cboDurationMin.SelectedIndex != 0;
		}

		private void cboDurationHr_Leave(object sender, EventArgs e)
		{
			cboDurationHr_SelectedIndexChanged(null, null);
		}

		private void cboDurationMin_Enter(object sender, EventArgs e)
		{
			cboDurationHr_SelectedIndexChanged(null, null);
		}

		private void cboDurationMin_Leave(object sender, EventArgs e)
		{
			cboDurationHr_SelectedIndexChanged(null, null);
		}

		private void txtStartDate_Enter(object sender, EventArgs e)
		{
			cboDurationHr_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Validates the title when the user leaves the textbox.
		/// </summary>
		private void txtTitle_Leave(object sender, EventArgs e)
		{
			// Repeats Valid's title checks except the empty-title check. Focus is pulled back, but
			// nothing else stops the user from moving on.
			if (txtTitle.Text.Length > 100)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTitleMaxLength"), txtTitle.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
            }
			else if (txtTitle.Text.Contains("<") || txtTitle.Text.Contains(">"))
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgTitleHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTitle.Focus();
            }
		}

		/// <summary>
		/// Validates the description when the user leaves the textbox.
		/// </summary>
		private void txtDescription_Leave(object sender, EventArgs e)
		{
			// Same length and angle-bracket checks that Valid applies to the description.
			if (txtDescription.Text.Length > 5000)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgDescriptionMaxLength"), txtDescription.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtDescription.Focus();
                
            }
			else if (txtDescription.Text.Contains("<") || txtDescription.Text.Contains(">"))
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgDescriptionHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtDescription.Focus();
            }
		}

        private void txtTags_Enter(object sender, EventArgs e)
        {
            var control = sender as Control;
            // The tooltip key is the control name plus "_Tooltip", and the tooltip appears 20
            // pixels above the box.
            tagsToolTip.Show(GetLocalizedText(control.Name + "_Tooltip"), control, 0, -20);
        }

		private void txtTags_Leave(object sender, EventArgs e)
		{
            var control = sender as Control;
            tagsToolTip.Hide(control);

            if (txtTags.Text.Length > 500)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTagsMaxLength"), txtTags.Text.Length),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTags.Focus();
			}
			else if (txtTags.Text.Contains("<") || txtTags.Text.Contains(">"))
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgTagsHasInvalidChars"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtTags.Focus();
            }
			else
			{
				// Unlike Valid, this does not trim tags before measuring them, so a leading space
				// counts toward the 30 characters.
				string[] tags = txtTags.Text.Split(',');

				foreach (string tag in tags)
				{
					if (tag.Length > 30)
                    {
                        XSplit.ControlLibrary.frmMessageBox.Show(this, string.Format(GetLocalizedText("msgTagMaxLength"), tag),
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtTags.Focus();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Changes the cursor to point when the cursor is over the YouTube button
		/// </summary>
		private void pictureBox1_MouseEnter(object sender, EventArgs e)
		{
			Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Changes the cursor back to default when it exits the YouTube button
		/// </summary>
		private void pictureBox1_MouseLeave(object sender, EventArgs e)
		{
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Opens a website to link to YouTube
		/// </summary>
		private void pictureBox1_Click(object sender, EventArgs e)
		{
			// Process.Start with a web address opens it in the system's default browser.
			System.Diagnostics.Process.Start("http://www.youtube.com");
		}

	    private void cbBackupServer_MouseEnter(object sender, EventArgs e)
	    {
            var control = sender as Control;
            if (control != null)
                toolTip1.SetToolTip(control, GetLocalizedText(control.Name + "_Tooltip"));
	    }

	    private void cbBackupServer_MouseLeave(object sender, EventArgs e)
	    {
            var control = sender as Control;
            if (control != null)
	            toolTip1.Hide(control);
	    }

        private void cboEvents_DrawItem(object sender, DrawItemEventArgs e)
        {
            // With DrawMode set to OwnerDrawFixed, this handler draws the label text for each
            // item. Index -1, drawn when nothing is selected, makes the indexer throw; that is
            // swallowed and an empty string is drawn.
            e.DrawBackground();
            var key = "";
            try
            {
                var kv = (KeyValuePair<string, BroadcastObject>) cboEvents.Items[e.Index];
                key = kv.Key;
            }
            catch(Exception)
            {
            }

            e.Graphics.DrawString(key, cboEvents.Font, Brushes.Black, e.Bounds.X, e.Bounds.Y);
        }

	    private void cbManualTransition_Enter(object sender, EventArgs e)
	    {
	        var control = sender as Control;

	        // The key depends on state. For example, when the default stream is selected it
	        // becomes "cbManualTransitionDisabledForDefaultStream_Tooltip", and when the
	        // transition is allowed it is "cbManualTransition_Tooltip".
	        toolTip1.Show(GetLocalizedText(control.Name + (canManualTransition ? "" : 
                "Disabled" + (isDefaultStream ? "ForDefaultStream" : "")) + "_Tooltip"), control);
	    }

	    private void cbManualTransition_Leave(object sender, EventArgs e)
	    {
            var control = sender as Control;
            toolTip1.Hide(control);
	    }

	    private void cbManualTransition_CheckedChanged(object sender, EventArgs e)
	    {
	        var checkbox = sender as CheckBox;
	        // Unchecking raises this event again, but Checked is then false so it ends there. The
	        // tooltip then explains why the box cannot be ticked.
	        if (checkbox.Checked && !canManualTransition)
	        {
	            checkbox.Checked = false;
                cbManualTransition_Enter(sender, e);
	        }
	    }

        #endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
            // Runs after the form is visible so the warning appears over it when no default stream
            // entry was listed.
            if (!hasDefault)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(this, GetLocalizedText("msgStreamNowIsMissing"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

        protected override void Dispose(bool disposing)
        {
            // Releases the button skin, then detaches the handlers wired in InitializeComponent
            // and drops the localizer before the components container, which owns the tooltips, is
            // disposed.
            RemoveButtonTheme();
            btnCancel.Click -= btnCancel_Click;
            btnStartBroadcast.Click -= btnStartBroadcast_Click;
            cboDurationMin.SelectedIndexChanged -= cboDurationHr_SelectedIndexChanged;
            cboDurationMin.Leave -= cboDurationMin_Leave;
            cboDurationMin.Enter -= cboDurationMin_Enter;
            cboDurationMin.SelectedValueChanged -= cboDurationHr_SelectedIndexChanged;
            cboDurationHr.SelectedIndexChanged -= cboDurationHr_SelectedIndexChanged;
            cboDurationHr.Leave -= cboDurationHr_Leave;
            cboDurationHr.SelectedValueChanged -= cboDurationHr_SelectedIndexChanged;
            cboEvents.SelectedIndexChanged -= cboEvents_SelectedIndexChanged;
            txtStartDate.Enter -= txtStartDate_Enter;
            pictureBox1.MouseLeave -= pictureBox1_MouseLeave;
            pictureBox1.Click -= pictureBox1_Click;
            pictureBox1.MouseEnter -= pictureBox1_MouseEnter;
            cbBackupServer.MouseEnter -= cbBackupServer_MouseEnter;
            cbBackupServer.MouseLeave -= cbBackupServer_MouseLeave;
            txtTags.Enter -= txtTags_Enter;
            txtTags.Leave -= txtTags_Leave;

            LocalizerFunction = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void RefreshBroadcastEvents()
        {
            // Rebuilds the event list. SelectedBroadcast keeps its value until the user picks a
            // new entry.
            LoadBroadcastEvents();
        }
    }

}
