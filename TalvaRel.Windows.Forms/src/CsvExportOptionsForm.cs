/*
 * Collects CSV export settings and exposes them as properties that turn the list placeholders back
 * into real values. The constructor fills the lists, hides the file controls unless the target is
 * a file, and then sets the defaults through the same properties a caller uses, so a caller can
 * replace them before showing the dialog. OK checks the input before closing, and Cancel closes
 * with DialogResult.Cancel without any checks.
 */
namespace TalvaRel.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Modal dialog for the CSV export options: target file, encoding, delimiter, text qualifier
    /// and whether the first line holds the column names. OK with a file name that is not a full
    /// path opens the save dialog first, so the file never lands in the working directory by
    /// accident.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.DesignerCategory("TalvaRel")]
    public class CsvExportOptionsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shown in the delimiter list in place of a tab character; the Delimiter property maps it
        /// to and from "\t".
        /// </summary>
        private const string TabDelimiterText = "{Tab}";
        /// <summary>
        /// Shown in the qualifier list in place of an empty qualifier; the TextQualifier property
        /// maps it to and from an empty string.
        /// </summary>
        private const string NoTextQualifierText = "{None}";

        /// <summary>
        /// Chooses whether the file controls are shown and whether OK demands a rooted file name.
        /// </summary>
        private CsvExportTarget target;
        private System.Windows.Forms.Label labelFileName;
        private TextBox textBoxFileName;
        private Button buttonBrowse;
        private System.Windows.Forms.Label labelEncoding;
        private ComboBox comboBoxEncoding;
        private System.Windows.Forms.Label labelDelimiter;
        private ComboBox comboBoxDelimiter;
        private System.Windows.Forms.Label labelTextQualifier;
        private ComboBox comboBoxTextQualifier;
        private CheckBox checkBoxDataRowHeader;
        private Button buttonOk;
        private Button buttonCancel;

        public CsvExportOptionsForm(CsvExportTarget target)
        {
            this.target = target;
            this.InitializeComponent();

            foreach (int codePage in new int[] { 1252, 65001, 1200, 20127 })
            {
                this.comboBoxEncoding.Items.Add(new EncodingItem(Encoding.GetEncoding(codePage)));
            }

            this.comboBoxDelimiter.Items.AddRange(new object[] { ",", ";", TabDelimiterText, "|" });
            this.comboBoxTextQualifier.Items.AddRange(new object[] { "\"", "'", NoTextQualifierText });

            bool isFile = this.target == CsvExportTarget.File;
            this.labelFileName.Visible = isFile;
            this.textBoxFileName.Visible = isFile;
            this.buttonBrowse.Visible = isFile;

            // The defaults are set only after the lists are filled, so the Encoding setter finds
            // the offered item instead of adding a second one.
            this.Encoding = Encoding.GetEncoding(1252);
            this.Delimiter = ",";
            this.TextQualifier = "\"";
            this.DataRowHeader = true;
        }

        [DefaultValue("")]
        public string FileName
        {
            get
            {
                return this.textBoxFileName.Text;
            }

            set
            {
                this.textBoxFileName.Text = value;
            }
        }

        public Encoding Encoding
        {
            get
            {
                EncodingItem item = this.comboBoxEncoding.SelectedItem as EncodingItem;
                // With nothing selected, Encoding.Default is returned.
                return item == null ? Encoding.Default : item.Encoding;
            }

            set
            {
                foreach (EncodingItem item in this.comboBoxEncoding.Items)
                {
                    // Items are matched by code page, not by reference, so any Encoding object
                    // with an offered code page selects the existing item.
                    if (item.Encoding.CodePage == value.CodePage)
                    {
                        this.comboBoxEncoding.SelectedItem = item;
                        return;
                    }
                }

                // An encoding that is not offered yet is added, so the last choice is kept.
                this.comboBoxEncoding.SelectedIndex = this.comboBoxEncoding.Items.Add(new EncodingItem(value));
            }
        }

        [DefaultValue(true)]
        public bool DataRowHeader
        {
            get
            {
                return this.checkBoxDataRowHeader.Checked;
            }

            set
            {
                this.checkBoxDataRowHeader.Checked = value;
            }
        }

        /// <summary>
        /// The field delimiter; the list shows a tab as {Tab}.
        /// </summary>
        [DefaultValue(",")]
        public string Delimiter
        {
            get
            {
                // The delimiter combo box is editable, so its text may be any typed string; only
                // the exact placeholder becomes a tab.
                return this.comboBoxDelimiter.Text == TabDelimiterText ? "\t" : this.comboBoxDelimiter.Text;
            }

            set
            {
                this.comboBoxDelimiter.Text = value == "\t" ? TabDelimiterText : value;
            }
        }

        /// <summary>
        /// The text qualifier; an empty qualifier shows as {None}.
        /// </summary>
        [DefaultValue("\"")]
        public string TextQualifier
        {
            get
            {
                return this.comboBoxTextQualifier.Text == NoTextQualifierText ? string.Empty : this.comboBoxTextQualifier.Text;
            }

            set
            {
                // Both null and empty show as the placeholder, which the getter reads back as an
                // empty string.
                this.comboBoxTextQualifier.Text = string.IsNullOrEmpty(value) ? NoTextQualifierText : value;
            }
        }

        /// <summary>
        /// Returns true only when the save dialog was confirmed; in that case FileName holds the
        /// chosen path.
        /// </summary>
        private bool BrowseFileName()
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*";
                saveFileDialog.DefaultExt = "csv";
                saveFileDialog.AddExtension = true;
                saveFileDialog.OverwritePrompt = true;

                // The current folder is offered only for a rooted name; for a relative name only
                // its file part is carried into the dialog.
                if (Path.IsPathRooted(this.FileName))
                {
                    saveFileDialog.InitialDirectory = Path.GetDirectoryName(this.FileName);
                }

                saveFileDialog.FileName = Path.GetFileName(this.FileName);

                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.FileName = saveFileDialog.FileName;
                    return true;
                }
            }

            return false;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // The result is not needed here, because a cancelled browse leaves FileName unchanged.
            this.BrowseFileName();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // A delimiter is required; the file name must be a full path when writing to a file.
            if (string.IsNullOrEmpty(this.Delimiter))
            {
                // An empty delimiter keeps the dialog open and puts the focus on that field.
                this.comboBoxDelimiter.Focus();
                return;
            }

            // The checks short-circuit, so the save dialog runs only for a file target with a name
            // that is not rooted; cancelling it leaves this dialog open.
            if (this.target == CsvExportTarget.File && !Path.IsPathRooted(this.FileName) && !this.BrowseFileName())
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The encoding list is a drop-down list, so only offered items can be chosen, while the
        /// delimiter and qualifier boxes keep the default style, which allows free text.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelFileName = new System.Windows.Forms.Label();
            this.textBoxFileName = new TextBox();
            this.buttonBrowse = new Button();
            this.labelEncoding = new System.Windows.Forms.Label();
            this.comboBoxEncoding = new ComboBox();
            this.labelDelimiter = new System.Windows.Forms.Label();
            this.comboBoxDelimiter = new ComboBox();
            this.labelTextQualifier = new System.Windows.Forms.Label();
            this.comboBoxTextQualifier = new ComboBox();
            this.checkBoxDataRowHeader = new CheckBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            //
            // labelFileName
            //
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new Point(12, 15);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Text = "File:";
            //
            // textBoxFileName
            //
            this.textBoxFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxFileName.Location = new Point(100, 12);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new Size(230, 20);
            //
            // buttonBrowse
            //
            this.buttonBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBrowse.Location = new Point(336, 10);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(30, 23);
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += this.buttonBrowse_Click;
            //
            // labelEncoding
            //
            this.labelEncoding.AutoSize = true;
            this.labelEncoding.Location = new Point(12, 44);
            this.labelEncoding.Name = "labelEncoding";
            this.labelEncoding.Text = "Encoding:";
            //
            // comboBoxEncoding
            //
            this.comboBoxEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEncoding.Location = new Point(100, 41);
            this.comboBoxEncoding.Name = "comboBoxEncoding";
            this.comboBoxEncoding.Size = new Size(266, 21);
            //
            // labelDelimiter
            //
            this.labelDelimiter.AutoSize = true;
            this.labelDelimiter.Location = new Point(12, 73);
            this.labelDelimiter.Name = "labelDelimiter";
            this.labelDelimiter.Text = "Delimiter:";
            //
            // comboBoxDelimiter
            //
            this.comboBoxDelimiter.Location = new Point(100, 70);
            this.comboBoxDelimiter.Name = "comboBoxDelimiter";
            this.comboBoxDelimiter.Size = new Size(80, 21);
            //
            // labelTextQualifier
            //
            this.labelTextQualifier.AutoSize = true;
            this.labelTextQualifier.Location = new Point(12, 102);
            this.labelTextQualifier.Name = "labelTextQualifier";
            this.labelTextQualifier.Text = "Text qualifier:";
            //
            // comboBoxTextQualifier
            //
            this.comboBoxTextQualifier.Location = new Point(100, 99);
            this.comboBoxTextQualifier.Name = "comboBoxTextQualifier";
            this.comboBoxTextQualifier.Size = new Size(80, 21);
            //
            // checkBoxDataRowHeader
            //
            this.checkBoxDataRowHeader.AutoSize = true;
            this.checkBoxDataRowHeader.Location = new Point(100, 128);
            this.checkBoxDataRowHeader.Name = "checkBoxDataRowHeader";
            this.checkBoxDataRowHeader.Text = "First line holds the column names";
            //
            // buttonOk
            //
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.Location = new Point(210, 162);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += this.buttonOk_Click;
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(291, 162);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            //
            // CsvExportOptionsForm
            //
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(378, 197);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelEncoding);
            this.Controls.Add(this.comboBoxEncoding);
            this.Controls.Add(this.labelDelimiter);
            this.Controls.Add(this.comboBoxDelimiter);
            this.Controls.Add(this.labelTextQualifier);
            this.Controls.Add(this.comboBoxTextQualifier);
            this.Controls.Add(this.checkBoxDataRowHeader);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CsvExportOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export to CSV";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows an encoding by its display name in the list.
        /// </summary>
        private class EncodingItem
        {
            public EncodingItem(Encoding encoding)
            {
                this.Encoding = encoding;
            }

            public Encoding Encoding { get; private set; }

            /// <summary>
            /// The list shows an item by the encoding's EncodingName.
            /// </summary>
            public override string ToString()
            {
                return this.Encoding.EncodingName;
            }
        }
    }
}
