/*
 * Hosts one CommandControl that fills the window and hands it a database: either the one passed in
 * or, when none is given, one chosen in a ConnectionForm dialog. The title shows the connection's
 * data source and database name, and an existing command file is opened in the control. Both
 * closing and disposing the form dispose the database and clear it from the control.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace TalvaRel.Windows.Forms.Data.Commander
{
    public class CommanderForm : Form
    {
        private System.ComponentModel.IContainer components;
        private CommandControl commandControl1;
        public CommanderForm() : this(null, null)
        {
        }
        public CommanderForm(TalvaRel.Data.iDatabase database) : this(database, null)
        {
        }
        public CommanderForm(TalvaRel.Data.iDatabase database, FileInfo commandFile)
        {
            InitializeComponent();
            Left = Screen.PrimaryScreen.WorkingArea.Width - Width / 2;
            Top = Screen.PrimaryScreen.WorkingArea.Height - Height / 2;
            // If the dialog is cancelled, database stays null, so the control gets none and the
            // title keeps its default.
            if (database == null)
            {
                ConnectionForm connectionForm = new ConnectionForm();
                if (DialogResult.OK == connectionForm.ShowDialog())
                {
                    database = connectionForm.Database;
                }
            }
            if (database != null)
            {
                commandControl1.Database = database;
                if (!string.IsNullOrEmpty(database.Connection.DataSource))
                {
                    Text = "Data Commander -> " + database.Connection.DataSource;
                }
                // For example, data source srv and database sales give "Data Commander ->
                // srv\[sales]"; with no data source the bracketed name is appended to the default
                // title.
                if (!string.IsNullOrEmpty(database.Connection.Database))
                {
                    Text = Text + "\\[" + database.Connection.Database + "]";
                }
            }
            // A missing file is ignored without notice.
            if (commandFile != null && commandFile.Exists)
            {
                commandControl1.OpenCommandFile(commandFile);
            }
        }
        private void CommanderForm_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Clearing the reference after disposal keeps Dispose from disposing the same database
        /// again once the form has closed.
        /// </summary>
        private void CommanderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (commandControl1.Database != null)
            {
                commandControl1.Database.Dispose();
                commandControl1.Database = null;
            }
        }
        /// <summary>
        /// Also covers a form disposed without being closed; this part runs whatever the disposing
        /// flag is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (commandControl1.Database != null)
            {
                commandControl1.Database.Dispose();
                commandControl1.Database = null;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the single docked CommandControl, loads the icon from the form's resources and
        /// hooks Load and FormClosing while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommanderForm));
            commandControl1 = new CommandControl();
            SuspendLayout();
            commandControl1.CommandText = "";
            commandControl1.Database = null;
            commandControl1.Dock = DockStyle.Fill;
            commandControl1.Location = new System.Drawing.Point(0, 0);
            commandControl1.Margin = new Padding(2);
            commandControl1.Name = "commandControl1";
            commandControl1.Size = new System.Drawing.Size(792, 573);
            commandControl1.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(792, 573);
            Controls.Add(commandControl1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "CommanderForm";
            Text = "Data Commander";
            Load += new EventHandler(CommanderForm_Load);
            FormClosing += new FormClosingEventHandler(CommanderForm_FormClosing);
            ResumeLayout(false);
        }
    }
}
