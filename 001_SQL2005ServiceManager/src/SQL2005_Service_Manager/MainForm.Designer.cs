namespace SQL2005_Service_Manager
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.cmbInstance = new System.Windows.Forms.ComboBox();
            this.cmbService = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.pbStatus = new System.Windows.Forms.PictureBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnPause = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.ServicestatusStrip = new System.Windows.Forms.StatusStrip();
            this.svcStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ServiceActionProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.txtToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CurrentInstancetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.currentServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analysisServicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullTextSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSDTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportingServicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sQLAgentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sQLServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sSISServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.serviceStartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.servicePauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serviceStopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chkAutoStart = new System.Windows.Forms.CheckBox();
            this.SC = new System.ServiceProcess.ServiceController();
            this.ServiceStatusWorker = new System.ComponentModel.BackgroundWorker();
            this.ServiceActionWorker = new System.ComponentModel.BackgroundWorker();
            this.ServiceStatusTimer = new System.Windows.Forms.Timer(this.components);
            this.sQLBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).BeginInit();
            this.ServicestatusStrip.SuspendLayout();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Instance";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbInstance
            // 
            this.cmbInstance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInstance.FormattingEnabled = true;
            this.cmbInstance.Location = new System.Drawing.Point(75, 9);
            this.cmbInstance.Name = "cmbInstance";
            this.cmbInstance.Size = new System.Drawing.Size(201, 21);
            this.cmbInstance.TabIndex = 1;
            this.cmbInstance.SelectedIndexChanged += new System.EventHandler(this.cmbInstance_SelectedIndexChanged);
            // 
            // cmbService
            // 
            this.cmbService.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbService.FormattingEnabled = true;
            this.cmbService.Location = new System.Drawing.Point(75, 36);
            this.cmbService.Name = "cmbService";
            this.cmbService.Size = new System.Drawing.Size(201, 21);
            this.cmbService.TabIndex = 3;
            this.cmbService.SelectedIndexChanged += new System.EventHandler(this.cmbService_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Service";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(75, 63);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(201, 23);
            this.btnRefresh.TabIndex = 4;
            this.btnRefresh.Text = "Refresh Services";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // pbStatus
            // 
            this.pbStatus.Image = global::SQL2005_Service_Manager.Properties.Resources.unknown;
            this.pbStatus.Location = new System.Drawing.Point(15, 118);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(50, 50);
            this.pbStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbStatus.TabIndex = 5;
            this.pbStatus.TabStop = false;
            // 
            // btnStart
            // 
            this.btnStart.Image = ((System.Drawing.Image)(resources.GetObject("btnStart.Image")));
            this.btnStart.Location = new System.Drawing.Point(89, 101);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(30, 23);
            this.btnStart.TabIndex = 6;
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(134, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(76, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Start/Continue";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(134, 135);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(37, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Pause";
            // 
            // btnPause
            // 
            this.btnPause.Image = ((System.Drawing.Image)(resources.GetObject("btnPause.Image")));
            this.btnPause.Location = new System.Drawing.Point(89, 130);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(30, 23);
            this.btnPause.TabIndex = 8;
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(134, 164);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Stop";
            // 
            // btnStop
            // 
            this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
            this.btnStop.Location = new System.Drawing.Point(89, 159);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(30, 23);
            this.btnStop.TabIndex = 10;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // ServicestatusStrip
            // 
            this.ServicestatusStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.ServicestatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.svcStatusLabel,
            this.ServiceActionProgressBar});
            this.ServicestatusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.ServicestatusStrip.Location = new System.Drawing.Point(0, 218);
            this.ServicestatusStrip.Name = "ServicestatusStrip";
            this.ServicestatusStrip.Size = new System.Drawing.Size(288, 21);
            this.ServicestatusStrip.SizingGrip = false;
            this.ServicestatusStrip.TabIndex = 12;
            this.ServicestatusStrip.Text = "statusStrip1";
            // 
            // svcStatusLabel
            // 
            this.svcStatusLabel.AutoSize = false;
            this.svcStatusLabel.Name = "svcStatusLabel";
            this.svcStatusLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.svcStatusLabel.Size = new System.Drawing.Size(100, 16);
            this.svcStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ServiceActionProgressBar
            // 
            this.ServiceActionProgressBar.Maximum = 140;
            this.ServiceActionProgressBar.Name = "ServiceActionProgressBar";
            this.ServiceActionProgressBar.Size = new System.Drawing.Size(140, 15);
            this.ServiceActionProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.ServiceActionProgressBar.Visible = false;
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.ctxMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.openMenuItem_Click);
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openMenuItem,
            this.CurrentInstancetoolStripMenuItem,
            this.currentServiceToolStripMenuItem,
            this.toolStripSeparator1,
            this.serviceStartToolStripMenuItem,
            this.servicePauseToolStripMenuItem,
            this.serviceStopToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.Size = new System.Drawing.Size(254, 236);
            // 
            // openMenuItem
            // 
            this.openMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.Size = new System.Drawing.Size(253, 22);
            this.openMenuItem.Text = "Open SQL2005 Service Manager";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // CurrentInstancetoolStripMenuItem
            // 
            this.CurrentInstancetoolStripMenuItem.Name = "CurrentInstancetoolStripMenuItem";
            this.CurrentInstancetoolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.CurrentInstancetoolStripMenuItem.Text = "Current Instance";
            // 
            // currentServiceToolStripMenuItem
            // 
            this.currentServiceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.analysisServicesToolStripMenuItem,
            this.fullTextSearchToolStripMenuItem,
            this.mSDTCToolStripMenuItem,
            this.reportingServicesToolStripMenuItem,
            this.sQLAgentToolStripMenuItem,
            this.sQLBrowserToolStripMenuItem,
            this.sQLServerToolStripMenuItem,
            this.sSISServiceToolStripMenuItem});
            this.currentServiceToolStripMenuItem.Name = "currentServiceToolStripMenuItem";
            this.currentServiceToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.currentServiceToolStripMenuItem.Text = "Current Service";
            // 
            // analysisServicesToolStripMenuItem
            // 
            this.analysisServicesToolStripMenuItem.Name = "analysisServicesToolStripMenuItem";
            this.analysisServicesToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.analysisServicesToolStripMenuItem.Text = "Analysis Services";
            this.analysisServicesToolStripMenuItem.Click += new System.EventHandler(this.analysisServicesToolStripMenuItem_Click);
            // 
            // fullTextSearchToolStripMenuItem
            // 
            this.fullTextSearchToolStripMenuItem.Name = "fullTextSearchToolStripMenuItem";
            this.fullTextSearchToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.fullTextSearchToolStripMenuItem.Text = "Full Text Search";
            this.fullTextSearchToolStripMenuItem.Click += new System.EventHandler(this.fullTextSearchToolStripMenuItem_Click);
            // 
            // mSDTCToolStripMenuItem
            // 
            this.mSDTCToolStripMenuItem.Name = "mSDTCToolStripMenuItem";
            this.mSDTCToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.mSDTCToolStripMenuItem.Text = "MSDTC";
            this.mSDTCToolStripMenuItem.Click += new System.EventHandler(this.mSDTCToolStripMenuItem_Click);
            // 
            // reportingServicesToolStripMenuItem
            // 
            this.reportingServicesToolStripMenuItem.Name = "reportingServicesToolStripMenuItem";
            this.reportingServicesToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.reportingServicesToolStripMenuItem.Text = "Reporting Services";
            this.reportingServicesToolStripMenuItem.Click += new System.EventHandler(this.reportingServicesToolStripMenuItem_Click);
            // 
            // sQLAgentToolStripMenuItem
            // 
            this.sQLAgentToolStripMenuItem.Name = "sQLAgentToolStripMenuItem";
            this.sQLAgentToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.sQLAgentToolStripMenuItem.Text = "SQL Agent";
            this.sQLAgentToolStripMenuItem.Click += new System.EventHandler(this.sQLAgentToolStripMenuItem_Click);
            // 
            // sQLServerToolStripMenuItem
            // 
            this.sQLServerToolStripMenuItem.Name = "sQLServerToolStripMenuItem";
            this.sQLServerToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.sQLServerToolStripMenuItem.Text = "SQL Server";
            this.sQLServerToolStripMenuItem.Click += new System.EventHandler(this.sQLServerToolStripMenuItem_Click);
            // 
            // sSISServiceToolStripMenuItem
            // 
            this.sSISServiceToolStripMenuItem.Name = "sSISServiceToolStripMenuItem";
            this.sSISServiceToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.sSISServiceToolStripMenuItem.Text = "SSIS Service";
            this.sSISServiceToolStripMenuItem.Click += new System.EventHandler(this.sSISServiceToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(250, 6);
            // 
            // serviceStartToolStripMenuItem
            // 
            this.serviceStartToolStripMenuItem.Name = "serviceStartToolStripMenuItem";
            this.serviceStartToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.serviceStartToolStripMenuItem.Text = "Service - Start";
            this.serviceStartToolStripMenuItem.Click += new System.EventHandler(this.serviceStartToolStripMenuItem_Click);
            // 
            // servicePauseToolStripMenuItem
            // 
            this.servicePauseToolStripMenuItem.Name = "servicePauseToolStripMenuItem";
            this.servicePauseToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.servicePauseToolStripMenuItem.Text = "Service - Pause";
            this.servicePauseToolStripMenuItem.Click += new System.EventHandler(this.servicePauseToolStripMenuItem_Click);
            // 
            // serviceStopToolStripMenuItem
            // 
            this.serviceStopToolStripMenuItem.Name = "serviceStopToolStripMenuItem";
            this.serviceStopToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.serviceStopToolStripMenuItem.Text = "Service - Stop";
            this.serviceStopToolStripMenuItem.Click += new System.EventHandler(this.serviceStopToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(250, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.optionsToolStripMenuItem.Text = "Options";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // chkAutoStart
            // 
            this.chkAutoStart.AutoSize = true;
            this.chkAutoStart.Location = new System.Drawing.Point(15, 190);
            this.chkAutoStart.Name = "chkAutoStart";
            this.chkAutoStart.Size = new System.Drawing.Size(186, 17);
            this.chkAutoStart.TabIndex = 14;
            this.chkAutoStart.Text = "Start service when windows starts";
            this.chkAutoStart.UseVisualStyleBackColor = true;
            this.chkAutoStart.CheckedChanged += new System.EventHandler(this.chkAutoStart_CheckedChanged);
            // 
            // ServiceStatusWorker
            // 
            this.ServiceStatusWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ServiceStatusWorker_DoWork);
            this.ServiceStatusWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ServiceStatusWorker_RunWorkerCompleted);
            // 
            // ServiceActionWorker
            // 
            this.ServiceActionWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ServiceActionWorker_DoWork);
            this.ServiceActionWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ServiceActionWorker_RunWorkerCompleted);
            // 
            // ServiceStatusTimer
            // 
            this.ServiceStatusTimer.Tick += new System.EventHandler(this.ServiceStatusTimer_Tick);
            // 
            // sQLBrowserToolStripMenuItem
            // 
            this.sQLBrowserToolStripMenuItem.Name = "sQLBrowserToolStripMenuItem";
            this.sQLBrowserToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.sQLBrowserToolStripMenuItem.Text = "SQL Browser";
            this.sQLBrowserToolStripMenuItem.Click += new System.EventHandler(this.sQLBrowserToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 239);
            this.Controls.Add(this.ServicestatusStrip);
            this.Controls.Add(this.chkAutoStart);
            this.Controls.Add(this.pbStatus);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnPause);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.cmbService);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbInstance);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(296, 273);
            this.MinimumSize = new System.Drawing.Size(296, 273);
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SQL2005 Service Manager";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).EndInit();
            this.ServicestatusStrip.ResumeLayout(false);
            this.ServicestatusStrip.PerformLayout();
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
