namespace TalvaRel.SQLBusinessObjectCreator
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbDatabase;
        private System.Windows.Forms.ComboBox txt;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private TalvaRel.SQLBusinessObjectCreator.Controls.BusinessObjectControl businessObjectControl1;
        private TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl databaseObjectControl1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnConnect;
        private TalvaRel.Windows.Forms.ToolStripCheckBox chkGenTables;
        private TalvaRel.Windows.Forms.ToolStripCheckBox chkGenViews;
        private TalvaRel.Windows.Forms.ToolStripCheckBox chkGenFunctions;
        private TalvaRel.Windows.Forms.ToolStripCheckBox chkGenProcedures;
        private System.Windows.Forms.ToolStripButton btnGenerate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel lblGenObjects;
        private System.Windows.Forms.ToolStripSeparator sepGen;
        private System.Windows.Forms.ToolStripLabel lblNamespace;
        private System.Windows.Forms.ToolStripTextBox txtNamespace;
        private TalvaRel.Windows.Forms.ToolStripCheckBox chkGenScripts;
        private System.Windows.Forms.ToolStripButton btnAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton btnOptions;
        private System.Windows.Forms.ToolStripButton btnCompile;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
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
            this.gbDatabase = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.databaseObjectControl1 = new TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl();
            this.businessObjectControl1 = new TalvaRel.SQLBusinessObjectCreator.Controls.BusinessObjectControl();
            this.txt = new System.Windows.Forms.ComboBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnConnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblGenObjects = new System.Windows.Forms.ToolStripLabel();
            this.chkGenTables = new TalvaRel.Windows.Forms.ToolStripCheckBox();
            this.chkGenViews = new TalvaRel.Windows.Forms.ToolStripCheckBox();
            this.chkGenFunctions = new TalvaRel.Windows.Forms.ToolStripCheckBox();
            this.chkGenProcedures = new TalvaRel.Windows.Forms.ToolStripCheckBox();
            this.chkGenScripts = new TalvaRel.Windows.Forms.ToolStripCheckBox();
            this.sepGen = new System.Windows.Forms.ToolStripSeparator();
            this.lblNamespace = new System.Windows.Forms.ToolStripLabel();
            this.txtNamespace = new System.Windows.Forms.ToolStripTextBox();
            this.btnOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnGenerate = new System.Windows.Forms.ToolStripButton();
            this.btnAbout = new System.Windows.Forms.ToolStripButton();
            this.btnCompile = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.gbDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDatabase
            // 
            this.gbDatabase.Controls.Add(this.splitContainer1);
            this.gbDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDatabase.Enabled = false;
            this.gbDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbDatabase.Location = new System.Drawing.Point(3, 25);
            this.gbDatabase.Name = "gbDatabase";
            this.gbDatabase.Size = new System.Drawing.Size(1379, 685);
            this.gbDatabase.TabIndex = 1;
            this.gbDatabase.TabStop = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.databaseObjectControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.businessObjectControl1);
            this.splitContainer1.Size = new System.Drawing.Size(1373, 666);
            this.splitContainer1.SplitterDistance = 295;
            this.splitContainer1.TabIndex = 23;
            // 
            // databaseObjectControl1
            // 
            this.databaseObjectControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.databaseObjectControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseObjectControl1.EnableFunctions = false;
            this.databaseObjectControl1.EnableProcedures = false;
            this.databaseObjectControl1.EnableTables = false;
            this.databaseObjectControl1.EnableViews = false;
            this.databaseObjectControl1.Location = new System.Drawing.Point(0, 0);
            this.databaseObjectControl1.Name = "databaseObjectControl1";
            this.databaseObjectControl1.Size = new System.Drawing.Size(295, 666);
            this.databaseObjectControl1.TabIndex = 0;
            this.databaseObjectControl1.ObjectTypeSelectionChanged += new TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl.ObjectTypeSelectionChangedEventHandler(this.databaseObjectControl1_ObjectTypeSelectionChanged);
            this.databaseObjectControl1.TableChanged += new TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl.TableChangedEventHandler(this.databaseObjectControl1_TableChanged);
            this.databaseObjectControl1.ViewChanged += new TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl.ViewChangedEventHandler(this.databaseObjectControl1_ViewChanged);
            // 
            // businessObjectControl1
            // 
            this.businessObjectControl1.DefaultNameSpace = "";
            this.businessObjectControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.businessObjectControl1.EnableFunctions = false;
            this.businessObjectControl1.EnableProcedures = false;
            this.businessObjectControl1.EnableTables = false;
            this.businessObjectControl1.EnableViews = false;
            this.businessObjectControl1.Location = new System.Drawing.Point(0, 0);
            this.businessObjectControl1.Name = "businessObjectControl1";
            this.businessObjectControl1.Size = new System.Drawing.Size(1074, 666);
            this.businessObjectControl1.TabIndex = 0;
            this.businessObjectControl1.ExportObjectsClicked += new TalvaRel.SQLBusinessObjectCreator.Controls.BusinessObjectControl.ExportObjectsClickedEventHandler(this.businessObjectControl1_ExportObjects);
            // 
            // txt
            // 
            this.txt.ItemHeight = 13;
            this.txt.Location = new System.Drawing.Point(74, 33);
            this.txt.Name = "txt";
            this.txt.Size = new System.Drawing.Size(145, 21);
            this.txt.TabIndex = 9;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnConnect,
            this.toolStripSeparator1,
            this.lblGenObjects,
            this.chkGenTables,
            this.chkGenViews,
            this.chkGenFunctions,
            this.chkGenProcedures,
            this.chkGenScripts,
            this.sepGen,
            this.lblNamespace,
            this.txtNamespace,
            this.btnOptions,
            this.toolStripSeparator2,
            this.btnGenerate,
            this.btnAbout,
            this.btnCompile});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1379, 25);
            this.toolStrip1.TabIndex = 2;
            // 
            // btnConnect
            // 
            this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
            this.btnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(72, 22);
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // lblGenObjects
            // 
            this.lblGenObjects.Enabled = false;
            this.lblGenObjects.Name = "lblGenObjects";
            this.lblGenObjects.Size = new System.Drawing.Size(171, 22);
            this.lblGenObjects.Text = "Generate the following objects:";
            // 
            // chkGenTables
            // 
            ((System.Windows.Forms.ToolStripItem)this.chkGenTables).BackColor = System.Drawing.Color.Transparent;
            this.chkGenTables.CheckBox.AccessibleName = "chkGenTables";
            this.chkGenTables.CheckBox.BackColor = System.Drawing.Color.Transparent;
            this.chkGenTables.CheckBox.Enabled = false;
            this.chkGenTables.CheckBox.Location = new System.Drawing.Point(249, 1);
            this.chkGenTables.CheckBox.Name = "toolStripCheckBox1";
            this.chkGenTables.CheckBox.Size = new System.Drawing.Size(59, 22);
            this.chkGenTables.CheckBox.TabIndex = 1;
            this.chkGenTables.CheckBox.Text = "Tables";
            this.chkGenTables.CheckBox.UseVisualStyleBackColor = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenTables).Enabled = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenTables).Name = "chkGenTables";
            ((System.Windows.Forms.ToolStripItem)this.chkGenTables).Size = new System.Drawing.Size(59, 22);
            ((System.Windows.Forms.ToolStripItem)this.chkGenTables).Text = "Tables";
            this.chkGenTables.CheckedChanged += new System.EventHandler(this.chkGenTables_CheckedChanged);
            // 
            // chkGenViews
            // 
            ((System.Windows.Forms.ToolStripItem)this.chkGenViews).BackColor = System.Drawing.Color.Transparent;
            this.chkGenViews.CheckBox.AccessibleName = "chkGenViews";
            this.chkGenViews.CheckBox.BackColor = System.Drawing.Color.Transparent;
            this.chkGenViews.CheckBox.Enabled = false;
            this.chkGenViews.CheckBox.Location = new System.Drawing.Point(308, 1);
            this.chkGenViews.CheckBox.Name = "toolStripCheckBox2";
            this.chkGenViews.CheckBox.Size = new System.Drawing.Size(56, 22);
            this.chkGenViews.CheckBox.TabIndex = 2;
            this.chkGenViews.CheckBox.Text = "Views";
            this.chkGenViews.CheckBox.UseVisualStyleBackColor = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenViews).Enabled = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenViews).Name = "chkGenViews";
            ((System.Windows.Forms.ToolStripItem)this.chkGenViews).Size = new System.Drawing.Size(56, 22);
            ((System.Windows.Forms.ToolStripItem)this.chkGenViews).Text = "Views";
            this.chkGenViews.CheckedChanged += new System.EventHandler(this.chkGenViews_CheckedChanged);
            // 
            // chkGenFunctions
            // 
            ((System.Windows.Forms.ToolStripItem)this.chkGenFunctions).BackColor = System.Drawing.Color.Transparent;
            this.chkGenFunctions.CheckBox.AccessibleName = "chkGenFunctions";
            this.chkGenFunctions.CheckBox.BackColor = System.Drawing.Color.Transparent;
            this.chkGenFunctions.CheckBox.Enabled = false;
            this.chkGenFunctions.CheckBox.Location = new System.Drawing.Point(364, 1);
            this.chkGenFunctions.CheckBox.Name = "toolStripCheckBox3";
            this.chkGenFunctions.CheckBox.Size = new System.Drawing.Size(78, 22);
            this.chkGenFunctions.CheckBox.TabIndex = 3;
            this.chkGenFunctions.CheckBox.Text = "Functions";
            this.chkGenFunctions.CheckBox.UseVisualStyleBackColor = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenFunctions).Enabled = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenFunctions).Name = "chkGenFunctions";
            ((System.Windows.Forms.ToolStripItem)this.chkGenFunctions).Size = new System.Drawing.Size(78, 22);
            ((System.Windows.Forms.ToolStripItem)this.chkGenFunctions).Text = "Functions";
            this.chkGenFunctions.CheckedChanged += new System.EventHandler(this.chkGenFunctions_CheckedChanged);
            // 
            // chkGenProcedures
            // 
            ((System.Windows.Forms.ToolStripItem)this.chkGenProcedures).BackColor = System.Drawing.Color.Transparent;
            this.chkGenProcedures.CheckBox.AccessibleName = "chkGenProcedures";
            this.chkGenProcedures.CheckBox.BackColor = System.Drawing.Color.Transparent;
            this.chkGenProcedures.CheckBox.Enabled = false;
            this.chkGenProcedures.CheckBox.Location = new System.Drawing.Point(442, 1);
            this.chkGenProcedures.CheckBox.Name = "toolStripCheckBox4";
            this.chkGenProcedures.CheckBox.Size = new System.Drawing.Size(85, 22);
            this.chkGenProcedures.CheckBox.TabIndex = 4;
            this.chkGenProcedures.CheckBox.Text = "Procedures";
            this.chkGenProcedures.CheckBox.UseVisualStyleBackColor = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenProcedures).Enabled = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenProcedures).Name = "chkGenProcedures";
            ((System.Windows.Forms.ToolStripItem)this.chkGenProcedures).Size = new System.Drawing.Size(85, 22);
            ((System.Windows.Forms.ToolStripItem)this.chkGenProcedures).Text = "Procedures";
            this.chkGenProcedures.CheckedChanged += new System.EventHandler(this.chkGenProcedures_CheckedChanged);
            // 
            // chkGenScripts
            // 
            ((System.Windows.Forms.ToolStripItem)this.chkGenScripts).BackColor = System.Drawing.Color.Transparent;
            this.chkGenScripts.CheckBox.AccessibleName = "chkScripts";
            this.chkGenScripts.CheckBox.BackColor = System.Drawing.Color.Transparent;
            this.chkGenScripts.CheckBox.Enabled = false;
            this.chkGenScripts.CheckBox.Location = new System.Drawing.Point(527, 1);
            this.chkGenScripts.CheckBox.Name = "toolStripCheckBox4";
            this.chkGenScripts.CheckBox.Size = new System.Drawing.Size(61, 22);
            this.chkGenScripts.CheckBox.TabIndex = 4;
            this.chkGenScripts.CheckBox.Text = "Scripts";
            this.chkGenScripts.CheckBox.UseVisualStyleBackColor = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenScripts).Enabled = false;
            ((System.Windows.Forms.ToolStripItem)this.chkGenScripts).Name = "chkGenScripts";
            ((System.Windows.Forms.ToolStripItem)this.chkGenScripts).Size = new System.Drawing.Size(61, 22);
            ((System.Windows.Forms.ToolStripItem)this.chkGenScripts).Text = "Scripts";
            // 
            // sepGen
            // 
            this.sepGen.Name = "sepGen";
            this.sepGen.Size = new System.Drawing.Size(6, 25);
            // 
            // lblNamespace
            // 
            this.lblNamespace.Enabled = false;
            this.lblNamespace.Name = "lblNamespace";
            this.lblNamespace.Size = new System.Drawing.Size(72, 22);
            this.lblNamespace.Text = "Namespace:";
            // 
            // txtNamespace
            // 
            this.txtNamespace.Enabled = false;
            this.txtNamespace.Name = "txtNamespace";
            this.txtNamespace.Size = new System.Drawing.Size(300, 25);
            this.txtNamespace.TextChanged += new System.EventHandler(this.txtNamespace_TextChanged);
            // 
            // btnOptions
            // 
            this.btnOptions.Enabled = false;
            this.btnOptions.Image = global::TalvaRel.SQLBusinessObjectCreator.Properties.Resources.Form_Win32;
            this.btnOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOptions.Name = "toolStripButtonOptions";
            this.btnOptions.Size = new System.Drawing.Size(69, 22);
            this.btnOptions.Text = "Options";
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnGenerate
            // 
            this.btnGenerate.Enabled = false;
            this.btnGenerate.Image = ((System.Drawing.Image)(resources.GetObject("btnGenerate.Image")));
            this.btnGenerate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(74, 22);
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            this.btnGenerate.EnabledChanged += new System.EventHandler(this.btnGenerate_EnabledChanged);
            // 
            // btnAbout
            // 
            this.btnAbout.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAbout.Image = ((System.Drawing.Image)(resources.GetObject("btnAbout.Image")));
            this.btnAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(44, 22);
            this.btnAbout.Text = "About";
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // btnCompile
            // 
            this.btnCompile.Enabled = false;
            this.btnCompile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCompile.Image")));
            this.btnCompile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCompile.Name = "toolStripButtonCompile";
            this.btnCompile.Size = new System.Drawing.Size(72, 22);
            this.btnCompile.Text = "Compile";
            this.btnCompile.Click += new System.EventHandler(this.btnCompile_Click);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(23, 23);
            this.toolStripLabel1.Text = "Options:";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1385, 713);
            this.Controls.Add(this.gbDatabase);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TalvaRel C# SQL Business Object Creator";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.gbDatabase.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
