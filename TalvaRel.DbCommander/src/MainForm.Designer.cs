namespace TalvaRel.DbCommander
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonConnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonExit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tcConnections = new TalvaRel.Windows.Forms.TabStripControl();
            this.tsitmNewConnection = new TalvaRel.Windows.Forms.TabStripItem();
            this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.trayContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.msiUpdateNotifier = new TalvaRel.Windows.Forms.AutoUpdate.MsiUpdateNotifier(this.components);
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tcConnections)).BeginInit();
            this.tcConnections.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonConnect,
            this.toolStripSeparator1,
            this.toolStripButtonExit,
            this.toolStripSeparator2});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1008, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Visible = false;
            // 
            // toolStripButtonConnect
            // 
            this.toolStripButtonConnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonConnect.Image")));
            this.toolStripButtonConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonConnect.Name = "toolStripButtonConnect";
            this.toolStripButtonConnect.Size = new System.Drawing.Size(67, 22);
            this.toolStripButtonConnect.Text = "Connect";
            this.toolStripButtonConnect.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonExit
            // 
            this.toolStripButtonExit.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonExit.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonExit.Image")));
            this.toolStripButtonExit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExit.Name = "toolStripButtonExit";
            this.toolStripButtonExit.Size = new System.Drawing.Size(45, 22);
            this.toolStripButtonExit.Text = "Exit";
            this.toolStripButtonExit.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tcConnections
            // 
            this.tcConnections.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcConnections.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tcConnections.Location = new System.Drawing.Point(0, 0);
            this.tcConnections.Name = "tcConnections";
            this.tcConnections.SelectedIndex = 0;
            this.tcConnections.Size = new System.Drawing.Size(1008, 718);
            this.tcConnections.TabIndex = 1;
            this.tcConnections.TabStop = false;
            this.tcConnections.TabStrips.AddRange(new TalvaRel.Windows.Forms.TabStripItem[] {
            this.tsitmNewConnection});
            this.tcConnections.Click += new System.EventHandler(this.tcConnections_Click);
            this.tcConnections.TabStripItemClosed += new System.EventHandler(this.tcConnections_TabStripItemClosed);
            this.tcConnections.TabStripItemSelectionChanged += new TalvaRel.Windows.Forms.TabStripItemChangedEventHandler(this.tcConnections_TabStripItemSelectionChanged);
            this.tcConnections.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tcConnections_KeyUp);
            this.tcConnections.TabStripItemClosing += new TalvaRel.Windows.Forms.TabStripItemCloseEventHandler(this.tcConnections_TabStripItemClosing);
            // 
            // tsitmNewConnection
            // 
            this.tsitmNewConnection.AllowClose = false;
            this.tsitmNewConnection.Caption = "New Connection...";
            this.tsitmNewConnection.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tsitmNewConnection.Name = "tsitmNewConnection";
            this.tsitmNewConnection.Selected = true;
            this.tsitmNewConnection.Size = new System.Drawing.Size(1006, 697);
            this.tsitmNewConnection.TabIndex = 0;
            this.tsitmNewConnection.ToolTipText = "Create new connection";
            this.tsitmNewConnection.Click += new System.EventHandler(this.tcConnections_Click);
            // 
            // trayIcon
            // 
            this.trayIcon.Text = "TalvaRel's Database Commander";
            // 
            // trayContextMenuStrip
            // 
            this.trayContextMenuStrip.Name = "trayContextMenuStrip";
            this.trayContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            // 
            // msiUpdateNotifier
            // 
            this.msiUpdateNotifier.Enabled = false;
            this.msiUpdateNotifier.Parent = this;
            this.msiUpdateNotifier.Title = "TalvaRel's Database Commander";
            this.msiUpdateNotifier.UpdateUrl = "http://downloads.example/Products/Database Commander Setup.msi";
            this.msiUpdateNotifier.UpgradeCode = "{CC1EAF67-07B4-444B-A0F5-FCB8F708D262}";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 718);
            this.Controls.Add(this.tcConnections);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TalvaRel's Database Commander";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Controls.SetChildIndex(this.toolStrip, 0);
            this.Controls.SetChildIndex(this.tcConnections, 0);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tcConnections)).EndInit();
            this.tcConnections.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TalvaRel.Windows.Forms.TabStripControl tcConnections;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonConnect;
        private System.Windows.Forms.ToolStripButton toolStripButtonExit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private TalvaRel.Windows.Forms.AutoUpdate.MsiUpdateNotifier msiUpdateNotifier;
        private System.Windows.Forms.NotifyIcon trayIcon;
        private System.Windows.Forms.ContextMenuStrip trayContextMenuStrip;
        private TalvaRel.Windows.Forms.TabStripItem tsitmNewConnection;
        private System.Windows.Forms.ToolTip toolTips;
    }
}
