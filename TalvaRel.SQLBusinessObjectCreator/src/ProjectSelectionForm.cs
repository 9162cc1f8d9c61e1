/*
 * Modal dialog that returns either an existing project loaded from a file or a new ConfigModel.
 * The constructor lists the given files, picks a starting mode from whether there are any and
 * prefills the namespace from Context. Radio buttons, list selection and namespace text all route
 * to one handler that only recomputes which controls are enabled. OK closes the dialog only when
 * loading or creating succeeds; any exception is shown as a warning and the dialog stays open.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TalvaRel.SQLBusinessObjectCreator
{
    /// <summary>
    /// Picks the project (Project.sbocc) to generate under the output path, or starts a new one
    /// from a namespace and a connection string name.
    /// </summary>
    public partial class ProjectSelectionForm : Form
    {
        /// <summary>
        /// Used only to shorten the listed paths.
        /// </summary>
        private readonly DirectoryInfo outputDirectory;
        /// <summary>
        /// Full paths in list order; the list box index points straight into this array.
        /// </summary>
        private readonly string[] projectFiles;

        public ProjectSelectionForm(DirectoryInfo outputDirectory, string[] projectFiles)
        {
            this.InitializeComponent();

            this.outputDirectory = outputDirectory;
            // A null array is treated as no projects.
            this.projectFiles = projectFiles ?? new string[0];

            // Files are listed relative to the output folder, in the order found.
            foreach (string projectFile in this.projectFiles)
            {
                this.listBoxProjects.Items.Add(this.ToDisplayPath(projectFile));
            }
            // With no files the existing option is disabled and New is checked; with files
            // Existing is checked and the first file selected.
            this.radioButtonExisting.Enabled = this.projectFiles.Length > 0;
            this.radioButtonExisting.Checked = this.projectFiles.Length > 0;
            this.radioButtonNew.Checked = this.projectFiles.Length == 0;
            if (this.projectFiles.Length > 0)
            {
                this.listBoxProjects.SelectedIndex = 0;
            }
            this.textBoxNamespace.Text = Context.DefaultNameSpace;
            this.labelOutputDirectory.Text = outputDirectory == null ? string.Empty : outputDirectory.FullName;
            this.ActiveControl = this.projectFiles.Length > 0 ? (Control)this.listBoxProjects : this.textBoxNamespace;
            // Called directly so the enabled states are right even when no Checked value changed
            // above.
            this.UpdateControls();
        }

        /// <summary>
        /// The chosen project. An existing one is loaded through Context, so a later save writes
        /// back to the same file; a new one has no folder until it is saved.
        /// </summary>
        public ConfigModel SelectedConfig { get; private set; }

        private string ToDisplayPath(string projectFile)
        {
            string root = this.outputDirectory == null ? string.Empty : this.outputDirectory.FullName;
            // E.g. root "C:\Out" and file "C:\Out\Sub\Project.sbocc" show as "Sub\Project.sbocc";
            // a file outside the root shows in full.
            return projectFile.StartsWith(root) ? projectFile.Substring(root.Length).TrimStart('\\', '/') : projectFile;
        }

        private void UpdateControls()
        {
            this.listBoxProjects.Enabled = this.radioButtonExisting.Checked;
            this.textBoxNamespace.Enabled = this.radioButtonNew.Checked;
            this.textBoxConnectionStringName.Enabled = this.radioButtonNew.Checked;
            // Existing needs a selected file; New needs a non-blank namespace, while the
            // connection string name may be blank.
            this.buttonOK.Enabled = this.radioButtonExisting.Checked ? this.listBoxProjects.SelectedIndex >= 0 : !String.IsNullOrWhiteSpace(this.textBoxNamespace.Text);
        }

        /// <summary>
        /// Also wired to list selection and namespace text changes.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.radioButtonExisting.Checked)
                {
                    // The list was filled from projectFiles one item each in order, so the
                    // selected index matches the array.
                    Context.LoadProjectConfig(this.projectFiles[this.listBoxProjects.SelectedIndex]);
                    this.SelectedConfig = Context.ProjectConfig;
                }
                else
                {
                    // Both values are trimmed; the connection string name may be empty.
                    this.SelectedConfig = new ConfigModel(this.textBoxNamespace.Text.Trim(), this.textBoxConnectionStringName.Text.Trim());
                }
                // Setting DialogResult closes the modal form.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult stays unset here, so the form remains open for another choice.
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private System.Windows.Forms.Label labelOutputDirectory;
        private System.Windows.Forms.RadioButton radioButtonExisting;
        private System.Windows.Forms.ListBox listBoxProjects;
        private System.Windows.Forms.RadioButton radioButtonNew;
        private System.Windows.Forms.Label labelNamespace;
        private System.Windows.Forms.TextBox textBoxNamespace;
        private System.Windows.Forms.Label labelConnectionStringName;
        private System.Windows.Forms.TextBox textBoxConnectionStringName;
        /// <summary>
        /// OK has no DialogResult of its own, so the click handler decides whether the dialog
        /// closes; Cancel closes directly with DialogResult.Cancel.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        private void InitializeComponent()
        {
            this.labelOutputDirectory = new System.Windows.Forms.Label();
            this.radioButtonExisting = new System.Windows.Forms.RadioButton();
            this.listBoxProjects = new System.Windows.Forms.ListBox();
            this.radioButtonNew = new System.Windows.Forms.RadioButton();
            this.labelNamespace = new System.Windows.Forms.Label();
            this.textBoxNamespace = new System.Windows.Forms.TextBox();
            this.labelConnectionStringName = new System.Windows.Forms.Label();
            this.textBoxConnectionStringName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelOutputDirectory
            // 
            this.labelOutputDirectory.AutoEllipsis = true;
            this.labelOutputDirectory.Location = new System.Drawing.Point(12, 9);
            this.labelOutputDirectory.Name = "labelOutputDirectory";
            this.labelOutputDirectory.Size = new System.Drawing.Size(420, 17);
            this.labelOutputDirectory.TabIndex = 0;
            // 
            // radioButtonExisting
            // 
            this.radioButtonExisting.Location = new System.Drawing.Point(12, 32);
            this.radioButtonExisting.Name = "radioButtonExisting";
            this.radioButtonExisting.Size = new System.Drawing.Size(420, 20);
            this.radioButtonExisting.TabIndex = 1;
            this.radioButtonExisting.Text = "Open an existing project";
            this.radioButtonExisting.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // listBoxProjects
            // 
            this.listBoxProjects.IntegralHeight = false;
            this.listBoxProjects.Location = new System.Drawing.Point(30, 56);
            this.listBoxProjects.Name = "listBoxProjects";
            this.listBoxProjects.Size = new System.Drawing.Size(402, 100);
            this.listBoxProjects.TabIndex = 2;
            this.listBoxProjects.SelectedIndexChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonNew
            // 
            this.radioButtonNew.Location = new System.Drawing.Point(12, 164);
            this.radioButtonNew.Name = "radioButtonNew";
            this.radioButtonNew.Size = new System.Drawing.Size(420, 20);
            this.radioButtonNew.TabIndex = 3;
            this.radioButtonNew.Text = "Create a new project";
            this.radioButtonNew.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelNamespace
            // 
            this.labelNamespace.Location = new System.Drawing.Point(30, 193);
            this.labelNamespace.Name = "labelNamespace";
            this.labelNamespace.Size = new System.Drawing.Size(150, 17);
            this.labelNamespace.TabIndex = 4;
            this.labelNamespace.Text = "Namespace:";
            // 
            // textBoxNamespace
            // 
            this.textBoxNamespace.Location = new System.Drawing.Point(186, 190);
            this.textBoxNamespace.Name = "textBoxNamespace";
            this.textBoxNamespace.Size = new System.Drawing.Size(246, 20);
            this.textBoxNamespace.TabIndex = 5;
            this.textBoxNamespace.TextChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelConnectionStringName
            // 
            this.labelConnectionStringName.Location = new System.Drawing.Point(30, 219);
            this.labelConnectionStringName.Name = "labelConnectionStringName";
            this.labelConnectionStringName.Size = new System.Drawing.Size(150, 17);
            this.labelConnectionStringName.TabIndex = 6;
            this.labelConnectionStringName.Text = "Connection string name:";
            // 
            // textBoxConnectionStringName
            // 
            this.textBoxConnectionStringName.Location = new System.Drawing.Point(186, 216);
            this.textBoxConnectionStringName.Name = "textBoxConnectionStringName";
            this.textBoxConnectionStringName.Size = new System.Drawing.Size(246, 20);
            this.textBoxConnectionStringName.TabIndex = 7;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(276, 250);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(357, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            // 
            // ProjectSelectionForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(444, 285);
            this.Controls.Add(this.labelOutputDirectory);
            this.Controls.Add(this.radioButtonExisting);
            this.Controls.Add(this.listBoxProjects);
            this.Controls.Add(this.radioButtonNew);
            this.Controls.Add(this.labelNamespace);
            this.Controls.Add(this.textBoxNamespace);
            this.Controls.Add(this.labelConnectionStringName);
            this.Controls.Add(this.textBoxConnectionStringName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Project";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
