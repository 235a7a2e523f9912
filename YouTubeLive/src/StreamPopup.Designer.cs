namespace YouTubeLive
{
	partial class StreamPopup
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StreamPopup));
            this.pbBottomBorder = new System.Windows.Forms.PictureBox();
            this.pbTopBorder = new System.Windows.Forms.PictureBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.cbBackupServer = new System.Windows.Forms.CheckBox();
            this.pnlCancel = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlStartBroadcast = new System.Windows.Forms.Panel();
            this.btnStartBroadcast = new System.Windows.Forms.Button();
            this.grpMain = new System.Windows.Forms.GroupBox();
            this.cbManualTransition = new System.Windows.Forms.CheckBox();
            this.cbEnableLowLat = new System.Windows.Forms.CheckBox();
            this.cbRecordFromStart = new System.Windows.Forms.CheckBox();
            this.cbEnableDvr = new System.Windows.Forms.CheckBox();
            this.cbAllowEmbed = new System.Windows.Forms.CheckBox();
            this.cboPrivacy = new System.Windows.Forms.ComboBox();
            this.cboCategory = new System.Windows.Forms.ComboBox();
            this.lblPrivacy = new System.Windows.Forms.Label();
            this.lblCategory = new System.Windows.Forms.Label();
            this.txtTags = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblTags = new System.Windows.Forms.Label();
            this.txtDescription = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtTitle = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblTitle = new System.Windows.Forms.Label();
            this.cboDurationMin = new System.Windows.Forms.ComboBox();
            this.cboDurationHr = new System.Windows.Forms.ComboBox();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblHrs = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.lblEvents = new System.Windows.Forms.Label();
            this.cboEvents = new System.Windows.Forms.ComboBox();
            this.txtStartDate = new XSplit.ControlLibrary.BorderlessTextField();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tagsToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbBottomBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbTopBorder)).BeginInit();
            this.pnlMain.SuspendLayout();
            this.pnlCancel.SuspendLayout();
            this.pnlStartBroadcast.SuspendLayout();
            this.grpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pbBottomBorder
            // 
            this.pbBottomBorder.Image = global::YouTubeLive.Properties.Resources.BigBorderBottom;
            this.pbBottomBorder.Location = new System.Drawing.Point(0, 341);
            this.pbBottomBorder.Name = "pbBottomBorder";
            this.pbBottomBorder.Size = new System.Drawing.Size(389, 13);
            this.pbBottomBorder.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbBottomBorder.TabIndex = 0;
            this.pbBottomBorder.TabStop = false;
            // 
            // pbTopBorder
            // 
            this.pbTopBorder.Image = global::YouTubeLive.Properties.Resources.BigBorderTop;
            this.pbTopBorder.Location = new System.Drawing.Point(0, 0);
            this.pbTopBorder.Name = "pbTopBorder";
            this.pbTopBorder.Size = new System.Drawing.Size(389, 14);
            this.pbTopBorder.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbTopBorder.TabIndex = 1;
            this.pbTopBorder.TabStop = false;
            // 
            // pnlMain
            // 
            this.pnlMain.BackgroundImage = global::YouTubeLive.Properties.Resources.BigBorderSide;
            this.pnlMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlMain.Controls.Add(this.cbBackupServer);
            this.pnlMain.Controls.Add(this.pnlCancel);
            this.pnlMain.Controls.Add(this.pnlStartBroadcast);
            this.pnlMain.Controls.Add(this.grpMain);
            this.pnlMain.Controls.Add(this.pictureBox1);
            this.pnlMain.Location = new System.Drawing.Point(0, 12);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(389, 336);
            this.pnlMain.TabIndex = 0;
            // 
            // cbBackupServer
            // 
            this.cbBackupServer.AutoSize = true;
            this.cbBackupServer.BackColor = System.Drawing.Color.Transparent;
            this.cbBackupServer.ForeColor = System.Drawing.Color.White;
            this.cbBackupServer.Location = new System.Drawing.Point(19, 299);
            this.cbBackupServer.Name = "cbBackupServer";
            this.cbBackupServer.Size = new System.Drawing.Size(116, 17);
            this.cbBackupServer.TabIndex = 1;
            this.cbBackupServer.Text = "Use backup server";
            this.cbBackupServer.UseVisualStyleBackColor = false;
            this.cbBackupServer.MouseEnter += new System.EventHandler(this.cbBackupServer_MouseEnter);
            this.cbBackupServer.MouseLeave += new System.EventHandler(this.cbBackupServer_MouseLeave);
            // 
            // pnlCancel
            // 
            this.pnlCancel.BackColor = System.Drawing.Color.Transparent;
            this.pnlCancel.Controls.Add(this.btnCancel);
            this.pnlCancel.Location = new System.Drawing.Point(298, 295);
            this.pnlCancel.Name = "pnlCancel";
            this.pnlCancel.Size = new System.Drawing.Size(64, 23);
            this.pnlCancel.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(0, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlStartBroadcast
            // 
            this.pnlStartBroadcast.BackColor = System.Drawing.Color.Transparent;
            this.pnlStartBroadcast.BackgroundImage = global::YouTubeLive.Properties.Resources.btn_normal_M;
            this.pnlStartBroadcast.Controls.Add(this.btnStartBroadcast);
            this.pnlStartBroadcast.Location = new System.Drawing.Point(177, 295);
            this.pnlStartBroadcast.Name = "pnlStartBroadcast";
            this.pnlStartBroadcast.Size = new System.Drawing.Size(103, 23);
            this.pnlStartBroadcast.TabIndex = 2;
            // 
            // btnStartBroadcast
            // 
            this.btnStartBroadcast.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnStartBroadcast.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnStartBroadcast.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(89)))), ((int)(((byte)(89)))));
            this.btnStartBroadcast.FlatAppearance.BorderSize = 0;
            this.btnStartBroadcast.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnStartBroadcast.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnStartBroadcast.ForeColor = System.Drawing.Color.White;
            this.btnStartBroadcast.Location = new System.Drawing.Point(0, 0);
            this.btnStartBroadcast.Name = "btnStartBroadcast";
            this.btnStartBroadcast.Size = new System.Drawing.Size(103, 23);
            this.btnStartBroadcast.TabIndex = 0;
            this.btnStartBroadcast.Text = "Start Broadcast";
            this.btnStartBroadcast.UseVisualStyleBackColor = false;
            this.btnStartBroadcast.Click += new System.EventHandler(this.btnStartBroadcast_Click);
            // 
            // grpMain
            // 
            this.grpMain.BackColor = System.Drawing.Color.Transparent;
            this.grpMain.Controls.Add(this.cbManualTransition);
            this.grpMain.Controls.Add(this.cbEnableLowLat);
            this.grpMain.Controls.Add(this.cbRecordFromStart);
            this.grpMain.Controls.Add(this.cbEnableDvr);
            this.grpMain.Controls.Add(this.cbAllowEmbed);
            this.grpMain.Controls.Add(this.cboPrivacy);
            this.grpMain.Controls.Add(this.cboCategory);
            this.grpMain.Controls.Add(this.lblPrivacy);
            this.grpMain.Controls.Add(this.lblCategory);
            this.grpMain.Controls.Add(this.txtTags);
            this.grpMain.Controls.Add(this.lblTags);
            this.grpMain.Controls.Add(this.txtDescription);
            this.grpMain.Controls.Add(this.lblDescription);
            this.grpMain.Controls.Add(this.txtTitle);
            this.grpMain.Controls.Add(this.lblTitle);
            this.grpMain.Controls.Add(this.cboDurationMin);
            this.grpMain.Controls.Add(this.cboDurationHr);
            this.grpMain.Controls.Add(this.lblMin);
            this.grpMain.Controls.Add(this.lblHrs);
            this.grpMain.Controls.Add(this.lblDuration);
            this.grpMain.Controls.Add(this.lblStartDate);
            this.grpMain.Controls.Add(this.lblEvents);
            this.grpMain.Controls.Add(this.cboEvents);
            this.grpMain.Controls.Add(this.txtStartDate);
            this.grpMain.Location = new System.Drawing.Point(67, -1);
            this.grpMain.Name = "grpMain";
            this.grpMain.Size = new System.Drawing.Size(300, 285);
            this.grpMain.TabIndex = 0;
            this.grpMain.TabStop = false;
            // 
            // cbManualTransition
            // 
            this.cbManualTransition.AutoSize = true;
            this.cbManualTransition.BackColor = System.Drawing.Color.Transparent;
            this.cbManualTransition.ForeColor = System.Drawing.Color.White;
            this.cbManualTransition.Location = new System.Drawing.Point(9, 262);
            this.cbManualTransition.Name = "cbManualTransition";
            this.cbManualTransition.Size = new System.Drawing.Size(106, 17);
            this.cbManualTransition.TabIndex = 22;
            this.cbManualTransition.Text = "Manual transition";
            this.cbManualTransition.UseVisualStyleBackColor = false;
            this.cbManualTransition.CheckedChanged += new System.EventHandler(this.cbManualTransition_CheckedChanged);
            this.cbManualTransition.Enter += new System.EventHandler(this.cbManualTransition_Enter);
            this.cbManualTransition.Leave += new System.EventHandler(this.cbManualTransition_Leave);
            this.cbManualTransition.MouseEnter += new System.EventHandler(this.cbManualTransition_Enter);
            this.cbManualTransition.MouseLeave += new System.EventHandler(this.cbManualTransition_Leave);
            // 
            // cbEnableLowLat
            // 
            this.cbEnableLowLat.AutoSize = true;
            this.cbEnableLowLat.BackColor = System.Drawing.Color.Transparent;
            this.cbEnableLowLat.Enabled = false;
            this.cbEnableLowLat.ForeColor = System.Drawing.Color.White;
            this.cbEnableLowLat.Location = new System.Drawing.Point(9, 186);
            this.cbEnableLowLat.Name = "cbEnableLowLat";
            this.cbEnableLowLat.Size = new System.Drawing.Size(123, 17);
            this.cbEnableLowLat.TabIndex = 18;
            this.cbEnableLowLat.Text = "Enable Low Latency";
            this.cbEnableLowLat.UseVisualStyleBackColor = false;
            // 
            // cbRecordFromStart
            // 
            this.cbRecordFromStart.AutoSize = true;
            this.cbRecordFromStart.BackColor = System.Drawing.Color.Transparent;
            this.cbRecordFromStart.Checked = true;
            this.cbRecordFromStart.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRecordFromStart.Enabled = false;
            this.cbRecordFromStart.ForeColor = System.Drawing.Color.White;
            this.cbRecordFromStart.Location = new System.Drawing.Point(9, 243);
            this.cbRecordFromStart.Name = "cbRecordFromStart";
            this.cbRecordFromStart.Size = new System.Drawing.Size(107, 17);
            this.cbRecordFromStart.TabIndex = 21;
            this.cbRecordFromStart.Text = "Record from start";
            this.cbRecordFromStart.UseVisualStyleBackColor = false;
            // 
            // cbEnableDvr
            // 
            this.cbEnableDvr.AutoSize = true;
            this.cbEnableDvr.BackColor = System.Drawing.Color.Transparent;
            this.cbEnableDvr.ForeColor = System.Drawing.Color.White;
            this.cbEnableDvr.Location = new System.Drawing.Point(9, 224);
            this.cbEnableDvr.Name = "cbEnableDvr";
            this.cbEnableDvr.Size = new System.Drawing.Size(85, 17);
            this.cbEnableDvr.TabIndex = 20;
            this.cbEnableDvr.Text = "Enable DVR";
            this.cbEnableDvr.UseVisualStyleBackColor = false;
            // 
            // cbAllowEmbed
            // 
            this.cbAllowEmbed.AutoSize = true;
            this.cbAllowEmbed.BackColor = System.Drawing.Color.Transparent;
            this.cbAllowEmbed.ForeColor = System.Drawing.Color.White;
            this.cbAllowEmbed.Location = new System.Drawing.Point(9, 205);
            this.cbAllowEmbed.Name = "cbAllowEmbed";
            this.cbAllowEmbed.Size = new System.Drawing.Size(86, 17);
            this.cbAllowEmbed.TabIndex = 19;
            this.cbAllowEmbed.Text = "Allow embed";
            this.cbAllowEmbed.UseVisualStyleBackColor = false;
            // 
            // cboPrivacy
            // 
            this.cboPrivacy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPrivacy.FormattingEnabled = true;
            this.cboPrivacy.Location = new System.Drawing.Point(80, 133);
            this.cboPrivacy.Name = "cboPrivacy";
            this.cboPrivacy.Size = new System.Drawing.Size(213, 21);
            this.cboPrivacy.TabIndex = 11;
            // 
            // cboCategory
            // 
            this.cboCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCategory.FormattingEnabled = true;
            this.cboCategory.Location = new System.Drawing.Point(80, 110);
            this.cboCategory.Name = "cboCategory";
            this.cboCategory.Size = new System.Drawing.Size(213, 21);
            this.cboCategory.TabIndex = 9;
            // 
            // lblPrivacy
            // 
            this.lblPrivacy.BackColor = System.Drawing.Color.Black;
            this.lblPrivacy.ForeColor = System.Drawing.Color.White;
            this.lblPrivacy.Location = new System.Drawing.Point(6, 132);
            this.lblPrivacy.Name = "lblPrivacy";
            this.lblPrivacy.Size = new System.Drawing.Size(71, 21);
            this.lblPrivacy.TabIndex = 10;
            this.lblPrivacy.Text = "Privacy:";
            this.lblPrivacy.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCategory
            // 
            this.lblCategory.BackColor = System.Drawing.Color.Black;
            this.lblCategory.ForeColor = System.Drawing.Color.White;
            this.lblCategory.Location = new System.Drawing.Point(6, 109);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Size = new System.Drawing.Size(71, 21);
            this.lblCategory.TabIndex = 8;
            this.lblCategory.Text = "Category:";
            this.lblCategory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtTags
            // 
            this.txtTags.BackColor = System.Drawing.SystemColors.Window;
            this.txtTags.Location = new System.Drawing.Point(80, 86);
            this.txtTags.Name = "txtTags";
            this.txtTags.PasswordChar = '\0';
            this.txtTags.ReadOnly = false;
            this.txtTags.Size = new System.Drawing.Size(213, 20);
            this.txtTags.TabIndex = 7;
            this.txtTags.Enter += new System.EventHandler(this.txtTags_Enter);
            this.txtTags.Leave += new System.EventHandler(this.txtTags_Leave);
            // 
            // lblTags
            // 
            this.lblTags.BackColor = System.Drawing.Color.Black;
            this.lblTags.ForeColor = System.Drawing.Color.White;
            this.lblTags.Location = new System.Drawing.Point(6, 86);
            this.lblTags.Name = "lblTags";
            this.lblTags.Size = new System.Drawing.Size(71, 21);
            this.lblTags.TabIndex = 6;
            this.lblTags.Text = "Tags:";
            this.lblTags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDescription
            // 
            this.txtDescription.BackColor = System.Drawing.SystemColors.Window;
            this.txtDescription.Location = new System.Drawing.Point(80, 63);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.PasswordChar = '\0';
            this.txtDescription.ReadOnly = false;
            this.txtDescription.Size = new System.Drawing.Size(213, 20);
            this.txtDescription.TabIndex = 5;
            // 
            // lblDescription
            // 
            this.lblDescription.BackColor = System.Drawing.Color.Black;
            this.lblDescription.ForeColor = System.Drawing.Color.White;
            this.lblDescription.Location = new System.Drawing.Point(6, 63);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(71, 21);
            this.lblDescription.TabIndex = 4;
            this.lblDescription.Text = "Description:";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtTitle
            // 
            this.txtTitle.BackColor = System.Drawing.SystemColors.Window;
            this.txtTitle.Location = new System.Drawing.Point(80, 40);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.PasswordChar = '\0';
            this.txtTitle.ReadOnly = false;
            this.txtTitle.Size = new System.Drawing.Size(213, 20);
            this.txtTitle.TabIndex = 3;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Black;
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(6, 40);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(71, 21);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "Title:";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboDurationMin
            // 
            this.cboDurationMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDurationMin.FormattingEnabled = true;
            this.cboDurationMin.Location = new System.Drawing.Point(144, 156);
            this.cboDurationMin.Name = "cboDurationMin";
            this.cboDurationMin.Size = new System.Drawing.Size(37, 21);
            this.cboDurationMin.TabIndex = 15;
            this.cboDurationMin.SelectedIndexChanged += new System.EventHandler(this.cboDurationHr_SelectedIndexChanged);
            this.cboDurationMin.SelectedValueChanged += new System.EventHandler(this.cboDurationHr_SelectedIndexChanged);
            this.cboDurationMin.Enter += new System.EventHandler(this.cboDurationMin_Enter);
            this.cboDurationMin.Leave += new System.EventHandler(this.cboDurationMin_Leave);
            // 
            // cboDurationHr
            // 
            this.cboDurationHr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDurationHr.FormattingEnabled = true;
            this.cboDurationHr.Location = new System.Drawing.Point(80, 156);
            this.cboDurationHr.Name = "cboDurationHr";
            this.cboDurationHr.Size = new System.Drawing.Size(37, 21);
            this.cboDurationHr.TabIndex = 13;
            this.cboDurationHr.SelectedIndexChanged += new System.EventHandler(this.cboDurationHr_SelectedIndexChanged);
            this.cboDurationHr.SelectedValueChanged += new System.EventHandler(this.cboDurationHr_SelectedIndexChanged);
            this.cboDurationHr.Leave += new System.EventHandler(this.cboDurationHr_Leave);
            // 
            // lblMin
            // 
            this.lblMin.BackColor = System.Drawing.Color.Black;
            this.lblMin.ForeColor = System.Drawing.Color.White;
            this.lblMin.Location = new System.Drawing.Point(183, 156);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(24, 21);
            this.lblMin.TabIndex = 16;
            this.lblMin.Text = "Min";
            this.lblMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblHrs
            // 
            this.lblHrs.BackColor = System.Drawing.Color.Black;
            this.lblHrs.ForeColor = System.Drawing.Color.White;
            this.lblHrs.Location = new System.Drawing.Point(118, 156);
            this.lblHrs.Name = "lblHrs";
            this.lblHrs.Size = new System.Drawing.Size(24, 21);
            this.lblHrs.TabIndex = 14;
            this.lblHrs.Text = "Hrs";
            this.lblHrs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDuration
            // 
            this.lblDuration.BackColor = System.Drawing.Color.Black;
            this.lblDuration.ForeColor = System.Drawing.Color.White;
            this.lblDuration.Location = new System.Drawing.Point(6, 156);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(71, 21);
            this.lblDuration.TabIndex = 12;
            this.lblDuration.Text = "Duration:";
            this.lblDuration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStartDate
            // 
            this.lblStartDate.BackColor = System.Drawing.Color.Black;
            this.lblStartDate.ForeColor = System.Drawing.Color.White;
            this.lblStartDate.Location = new System.Drawing.Point(6, 156);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(71, 21);
            this.lblStartDate.TabIndex = 94;
            this.lblStartDate.Text = "Schedule:";
            this.lblStartDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEvents
            // 
            this.lblEvents.BackColor = System.Drawing.Color.Black;
            this.lblEvents.ForeColor = System.Drawing.Color.White;
            this.lblEvents.Location = new System.Drawing.Point(6, 17);
            this.lblEvents.Name = "lblEvents";
            this.lblEvents.Size = new System.Drawing.Size(71, 21);
            this.lblEvents.TabIndex = 0;
            this.lblEvents.Text = "Event:";
            this.lblEvents.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboEvents
            // 
            this.cboEvents.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboEvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEvents.FormattingEnabled = true;
            this.cboEvents.Location = new System.Drawing.Point(79, 17);
            this.cboEvents.Name = "cboEvents";
            this.cboEvents.Size = new System.Drawing.Size(214, 21);
            this.cboEvents.TabIndex = 1;
            this.cboEvents.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cboEvents_DrawItem);
            this.cboEvents.SelectedIndexChanged += new System.EventHandler(this.cboEvents_SelectedIndexChanged);
            // 
            // txtStartDate
            // 
            this.txtStartDate.BackColor = System.Drawing.SystemColors.Window;
            this.txtStartDate.Location = new System.Drawing.Point(80, 157);
            this.txtStartDate.Name = "txtStartDate";
            this.txtStartDate.PasswordChar = '\0';
            this.txtStartDate.ReadOnly = true;
            this.txtStartDate.Size = new System.Drawing.Size(213, 20);
            this.txtStartDate.TabIndex = 17;
            this.txtStartDate.Enter += new System.EventHandler(this.txtStartDate_Enter);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::YouTubeLive.Properties.Resources.Vert_Youtube;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(16, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(46, 38);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox1_MouseEnter);
            this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox1_MouseLeave);
            // 
            // StreamPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(389, 354);
            this.Controls.Add(this.pbBottomBorder);
            this.Controls.Add(this.pbTopBorder);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamPopup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "YouTube Live Event Selection";
            ((System.ComponentModel.ISupportInitialize)(this.pbBottomBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbTopBorder)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlCancel.ResumeLayout(false);
            this.pnlStartBroadcast.ResumeLayout(false);
            this.grpMain.ResumeLayout(false);
            this.grpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

    }
}
