namespace TalvaRel.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class DataGridView : System.Windows.Forms.DataGridView
    {
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip cmsHeaderCell;
        private ToolStripMenuItem tsmiQuickFind;
        private ToolStripSeparator tssQuickFind;
        private ToolStripMenuItem tsmiShowHideColumns;
        private ToolStripTreeView tstvColumnFilter;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridView));
            this.cmsHeaderCell = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiQuickFind = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowHideColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.tstvColumnFilter = new TalvaRel.Windows.Forms.ToolStripTreeView();
            this.cmsHeaderCell.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            //
            // cmsHeaderCell
            //
            this.cmsHeaderCell.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiQuickFind,
            this.tsmiShowHideColumns});
            this.cmsHeaderCell.Name = "contextMenuStrip";
            this.cmsHeaderCell.Size = new System.Drawing.Size(180, 48);
            this.cmsHeaderCell.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cms_ItemClicked);
            this.cmsHeaderCell.Opening += new System.ComponentModel.CancelEventHandler(this.cmsHeaderCell_Opening);
            //
            // tsmiQuickFind
            //
            this.tsmiQuickFind.Image = ((System.Drawing.Image)(resources.GetObject("tsmiQuickFind.Image")));
            this.tsmiQuickFind.Name = "tsmiQuickFind";
            this.tsmiQuickFind.ShortcutKeyDisplayString = "Crtl + F";
            this.tsmiQuickFind.Size = new System.Drawing.Size(179, 22);
            this.tsmiQuickFind.Text = "Find";
            //
            // tsmiShowHideColumns
            //
            this.tsmiShowHideColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tstvColumnFilter});
            this.tsmiShowHideColumns.Name = "tsmiShowHideColumns";
            this.tsmiShowHideColumns.Size = new System.Drawing.Size(179, 22);
            this.tsmiShowHideColumns.Text = "Show\\Hide Columns";
            this.tsmiShowHideColumns.DropDownOpening += new System.EventHandler(this.tstvColumnFilter_DropDownOpening);
            //
            // tstvColumnFilter
            //
            this.tstvColumnFilter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tstvColumnFilter.CheckBoxes = true;
            this.tstvColumnFilter.Name = "tstvColumnFilter";
            this.tstvColumnFilter.ShowOkCancelButtons = false;
            this.tstvColumnFilter.Size = new System.Drawing.Size(160, 160);
            this.cmsHeaderCell.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
