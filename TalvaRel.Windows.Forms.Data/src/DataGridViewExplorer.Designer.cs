namespace TalvaRel.Windows.Forms.Data
{
    partial class DataGridViewExplorer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabStripResults = new TalvaRel.Windows.Forms.TabStripControl();
            this.contextMenuStripResults = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exportCsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.tabStripResults)).BeginInit();
            this.contextMenuStripResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabStripResults
            // 
            this.tabStripResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabStripResults.Location = new System.Drawing.Point(0, 0);
            this.tabStripResults.Name = "tabStripResults";
            this.tabStripResults.Size = new System.Drawing.Size(400, 300);
            this.tabStripResults.TabIndex = 0;
            // 
            // contextMenuStripResults
            // 
            this.contextMenuStripResults.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportCsvToolStripMenuItem,
            this.exportExcelToolStripMenuItem});
            this.contextMenuStripResults.Name = "contextMenuStripResults";
            this.contextMenuStripResults.Size = new System.Drawing.Size(180, 48);
            this.contextMenuStripResults.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripResults_Opening);
            // 
            // exportCsvToolStripMenuItem
            // 
            this.exportCsvToolStripMenuItem.Name = "exportCsvToolStripMenuItem";
            this.exportCsvToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.exportCsvToolStripMenuItem.Text = "Export to CSV...";
            this.exportCsvToolStripMenuItem.Click += new System.EventHandler(this.exportCsvToolStripMenuItem_Click);
            // 
            // exportExcelToolStripMenuItem
            // 
            this.exportExcelToolStripMenuItem.Name = "exportExcelToolStripMenuItem";
            this.exportExcelToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.exportExcelToolStripMenuItem.Text = "Export to Excel...";
            this.exportExcelToolStripMenuItem.Click += new System.EventHandler(this.exportExcelToolStripMenuItem_Click);
            // 
            // DataGridViewExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabStripResults);
            this.Name = "DataGridViewExplorer";
            this.Size = new System.Drawing.Size(400, 300);
            ((System.ComponentModel.ISupportInitialize)(this.tabStripResults)).EndInit();
            this.contextMenuStripResults.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private TalvaRel.Windows.Forms.TabStripControl tabStripResults;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripResults;
        private System.Windows.Forms.ToolStripMenuItem exportCsvToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportExcelToolStripMenuItem;
    }
}
