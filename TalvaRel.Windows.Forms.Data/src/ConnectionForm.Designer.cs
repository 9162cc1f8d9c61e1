namespace TalvaRel.Windows.Forms.Data
{
    partial class ConnectionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.lblProvider = new System.Windows.Forms.Label();
            this.cbProvider = new System.Windows.Forms.ComboBox();
            this.pnlSql = new System.Windows.Forms.Panel();
            this.pnlOle = new System.Windows.Forms.Panel();
            this.pnlCsv = new System.Windows.Forms.Panel();
            this.pnlSQLite = new System.Windows.Forms.Panel();
            this.lblSqlServer = new System.Windows.Forms.Label();
            this.cbSqlServer = new System.Windows.Forms.ComboBox();
            this.lblSqlDatabase = new System.Windows.Forms.Label();
            this.txtSqlDatabase = new System.Windows.Forms.TextBox();
            this.chkSqlIntegratedSecurity = new System.Windows.Forms.CheckBox();
            this.lblSqlUserId = new System.Windows.Forms.Label();
            this.txtSqlUserId = new System.Windows.Forms.TextBox();
            this.lblSqlPassword = new System.Windows.Forms.Label();
            this.txtSqlPassword = new System.Windows.Forms.TextBox();
            this.lblOleConnectionString = new System.Windows.Forms.Label();
            this.cbOleConnectionString = new System.Windows.Forms.ComboBox();
            this.lblCsvDirectory = new System.Windows.Forms.Label();
            this.cbCsvDirectory = new System.Windows.Forms.ComboBox();
            this.btnCsvDirectory = new System.Windows.Forms.Button();
            this.chkCsvHeaderDataRow = new System.Windows.Forms.CheckBox();
            this.lblSQLiteFile = new System.Windows.Forms.Label();
            this.cbSQLiteFile = new System.Windows.Forms.ComboBox();
            this.btnSQLiteFile = new System.Windows.Forms.Button();
            this.lblSQLitePassword = new System.Windows.Forms.Label();
            this.txtSQLitePassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlSql.SuspendLayout();
            this.pnlOle.SuspendLayout();
            this.pnlCsv.SuspendLayout();
            this.pnlSQLite.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblProvider
            // 
            this.lblProvider.Location = new System.Drawing.Point(12, 15);
            this.lblProvider.Size = new System.Drawing.Size(90, 20);
            this.lblProvider.Text = "Provider:";
            this.lblProvider.Name = "lblProvider";
            // 
            // cbProvider
            // 
            this.cbProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProvider.Location = new System.Drawing.Point(108, 12);
            this.cbProvider.Size = new System.Drawing.Size(300, 21);
            this.cbProvider.TabIndex = 0;
            this.cbProvider.Name = "cbProvider";
            this.cbProvider.SelectedIndexChanged += new System.EventHandler(this.cbProvider_SelectedIndexChanged);
            // 
            // pnlSql
            // 
            this.pnlSql.Location = new System.Drawing.Point(0, 42);
            this.pnlSql.Size = new System.Drawing.Size(420, 150);
            this.pnlSql.TabIndex = 1;
            this.pnlSql.Visible = false;
            this.pnlSql.Name = "pnlSql";
            // 
            // pnlOle
            // 
            this.pnlOle.Location = new System.Drawing.Point(0, 42);
            this.pnlOle.Size = new System.Drawing.Size(420, 150);
            this.pnlOle.TabIndex = 2;
            this.pnlOle.Visible = false;
            this.pnlOle.Name = "pnlOle";
            // 
            // pnlCsv
            // 
            this.pnlCsv.Location = new System.Drawing.Point(0, 42);
            this.pnlCsv.Size = new System.Drawing.Size(420, 150);
            this.pnlCsv.TabIndex = 3;
            this.pnlCsv.Visible = false;
            this.pnlCsv.Name = "pnlCsv";
            // 
            // pnlSQLite
            // 
            this.pnlSQLite.Location = new System.Drawing.Point(0, 42);
            this.pnlSQLite.Size = new System.Drawing.Size(420, 150);
            this.pnlSQLite.TabIndex = 4;
            this.pnlSQLite.Visible = false;
            this.pnlSQLite.Name = "pnlSQLite";
            // 
            // lblSqlServer
            // 
            this.pnlSql.Controls.Add(this.lblSqlServer);
            this.lblSqlServer.Location = new System.Drawing.Point(12, 9);
            this.lblSqlServer.Size = new System.Drawing.Size(90, 20);
            this.lblSqlServer.Text = "Server:";
            this.lblSqlServer.Name = "lblSqlServer";
            // 
            // cbSqlServer
            // 
            this.pnlSql.Controls.Add(this.cbSqlServer);
            this.cbSqlServer.Location = new System.Drawing.Point(108, 6);
            this.cbSqlServer.Size = new System.Drawing.Size(300, 21);
            this.cbSqlServer.TabIndex = 0;
            this.cbSqlServer.Name = "cbSqlServer";
            // 
            // lblSqlDatabase
            // 
            this.pnlSql.Controls.Add(this.lblSqlDatabase);
            this.lblSqlDatabase.Location = new System.Drawing.Point(12, 36);
            this.lblSqlDatabase.Size = new System.Drawing.Size(90, 20);
            this.lblSqlDatabase.Text = "Database:";
            this.lblSqlDatabase.Name = "lblSqlDatabase";
            // 
            // txtSqlDatabase
            // 
            this.pnlSql.Controls.Add(this.txtSqlDatabase);
            this.txtSqlDatabase.Location = new System.Drawing.Point(108, 33);
            this.txtSqlDatabase.Size = new System.Drawing.Size(300, 20);
            this.txtSqlDatabase.TabIndex = 1;
            this.txtSqlDatabase.Name = "txtSqlDatabase";
            // 
            // chkSqlIntegratedSecurity
            // 
            this.pnlSql.Controls.Add(this.chkSqlIntegratedSecurity);
            this.chkSqlIntegratedSecurity.Location = new System.Drawing.Point(108, 59);
            this.chkSqlIntegratedSecurity.Size = new System.Drawing.Size(300, 20);
            this.chkSqlIntegratedSecurity.TabIndex = 2;
            this.chkSqlIntegratedSecurity.Text = "Integrated security";
            this.chkSqlIntegratedSecurity.Name = "chkSqlIntegratedSecurity";
            this.chkSqlIntegratedSecurity.CheckedChanged += new System.EventHandler(this.chkSqlIntegratedSecurity_CheckedChanged);
            // 
            // lblSqlUserId
            // 
            this.pnlSql.Controls.Add(this.lblSqlUserId);
            this.lblSqlUserId.Location = new System.Drawing.Point(12, 88);
            this.lblSqlUserId.Size = new System.Drawing.Size(90, 20);
            this.lblSqlUserId.Text = "User:";
            this.lblSqlUserId.Name = "lblSqlUserId";
            // 
            // txtSqlUserId
            // 
            this.pnlSql.Controls.Add(this.txtSqlUserId);
            this.txtSqlUserId.Location = new System.Drawing.Point(108, 85);
            this.txtSqlUserId.Size = new System.Drawing.Size(300, 20);
            this.txtSqlUserId.TabIndex = 3;
            this.txtSqlUserId.Name = "txtSqlUserId";
            // 
            // lblSqlPassword
            // 
            this.pnlSql.Controls.Add(this.lblSqlPassword);
            this.lblSqlPassword.Location = new System.Drawing.Point(12, 114);
            this.lblSqlPassword.Size = new System.Drawing.Size(90, 20);
            this.lblSqlPassword.Text = "Password:";
            this.lblSqlPassword.Name = "lblSqlPassword";
            // 
            // txtSqlPassword
            // 
            this.pnlSql.Controls.Add(this.txtSqlPassword);
            this.txtSqlPassword.Location = new System.Drawing.Point(108, 111);
            this.txtSqlPassword.PasswordChar = '*';
            this.txtSqlPassword.Size = new System.Drawing.Size(300, 20);
            this.txtSqlPassword.TabIndex = 4;
            this.txtSqlPassword.Name = "txtSqlPassword";
            // 
            // lblOleConnectionString
            // 
            this.pnlOle.Controls.Add(this.lblOleConnectionString);
            this.lblOleConnectionString.Location = new System.Drawing.Point(12, 9);
            this.lblOleConnectionString.Size = new System.Drawing.Size(396, 20);
            this.lblOleConnectionString.Text = "Connection string:";
            this.lblOleConnectionString.Name = "lblOleConnectionString";
            // 
            // cbOleConnectionString
            // 
            this.pnlOle.Controls.Add(this.cbOleConnectionString);
            this.cbOleConnectionString.Location = new System.Drawing.Point(12, 32);
            this.cbOleConnectionString.Size = new System.Drawing.Size(396, 21);
            this.cbOleConnectionString.TabIndex = 0;
            this.cbOleConnectionString.Name = "cbOleConnectionString";
            // 
            // lblCsvDirectory
            // 
            this.pnlCsv.Controls.Add(this.lblCsvDirectory);
            this.lblCsvDirectory.Location = new System.Drawing.Point(12, 9);
            this.lblCsvDirectory.Size = new System.Drawing.Size(90, 20);
            this.lblCsvDirectory.Text = "Folder:";
            this.lblCsvDirectory.Name = "lblCsvDirectory";
            // 
            // cbCsvDirectory
            // 
            this.pnlCsv.Controls.Add(this.cbCsvDirectory);
            this.cbCsvDirectory.Location = new System.Drawing.Point(108, 6);
            this.cbCsvDirectory.Size = new System.Drawing.Size(265, 21);
            this.cbCsvDirectory.TabIndex = 0;
            this.cbCsvDirectory.Name = "cbCsvDirectory";
            // 
            // btnCsvDirectory
            // 
            this.pnlCsv.Controls.Add(this.btnCsvDirectory);
            this.btnCsvDirectory.Location = new System.Drawing.Point(379, 5);
            this.btnCsvDirectory.Size = new System.Drawing.Size(29, 23);
            this.btnCsvDirectory.TabIndex = 1;
            this.btnCsvDirectory.Text = "...";
            this.btnCsvDirectory.Name = "btnCsvDirectory";
            this.btnCsvDirectory.Click += new System.EventHandler(this.btnCsvDirectory_Click);
            // 
            // chkCsvHeaderDataRow
            // 
            this.pnlCsv.Controls.Add(this.chkCsvHeaderDataRow);
            this.chkCsvHeaderDataRow.Checked = true;
            this.chkCsvHeaderDataRow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCsvHeaderDataRow.Location = new System.Drawing.Point(108, 33);
            this.chkCsvHeaderDataRow.Size = new System.Drawing.Size(300, 20);
            this.chkCsvHeaderDataRow.TabIndex = 2;
            this.chkCsvHeaderDataRow.Text = "First row holds the column names";
            this.chkCsvHeaderDataRow.Name = "chkCsvHeaderDataRow";
            // 
            // lblSQLiteFile
            // 
            this.pnlSQLite.Controls.Add(this.lblSQLiteFile);
            this.lblSQLiteFile.Location = new System.Drawing.Point(12, 9);
            this.lblSQLiteFile.Size = new System.Drawing.Size(90, 20);
            this.lblSQLiteFile.Text = "File:";
            this.lblSQLiteFile.Name = "lblSQLiteFile";
            // 
            // cbSQLiteFile
            // 
            this.pnlSQLite.Controls.Add(this.cbSQLiteFile);
            this.cbSQLiteFile.Location = new System.Drawing.Point(108, 6);
            this.cbSQLiteFile.Size = new System.Drawing.Size(265, 21);
            this.cbSQLiteFile.TabIndex = 0;
            this.cbSQLiteFile.Name = "cbSQLiteFile";
            // 
            // btnSQLiteFile
            // 
            this.pnlSQLite.Controls.Add(this.btnSQLiteFile);
            this.btnSQLiteFile.Location = new System.Drawing.Point(379, 5);
            this.btnSQLiteFile.Size = new System.Drawing.Size(29, 23);
            this.btnSQLiteFile.TabIndex = 1;
            this.btnSQLiteFile.Text = "...";
            this.btnSQLiteFile.Name = "btnSQLiteFile";
            this.btnSQLiteFile.Click += new System.EventHandler(this.btnSQLiteFile_Click);
            // 
            // lblSQLitePassword
            // 
            this.pnlSQLite.Controls.Add(this.lblSQLitePassword);
            this.lblSQLitePassword.Location = new System.Drawing.Point(12, 36);
            this.lblSQLitePassword.Size = new System.Drawing.Size(90, 20);
            this.lblSQLitePassword.Text = "Password:";
            this.lblSQLitePassword.Name = "lblSQLitePassword";
            // 
            // txtSQLitePassword
            // 
            this.pnlSQLite.Controls.Add(this.txtSQLitePassword);
            this.txtSQLitePassword.Location = new System.Drawing.Point(108, 33);
            this.txtSQLitePassword.PasswordChar = '*';
            this.txtSQLitePassword.Size = new System.Drawing.Size(300, 20);
            this.txtSQLitePassword.TabIndex = 2;
            this.txtSQLitePassword.Name = "txtSQLitePassword";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(252, 203);
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(333, 203);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Name = "btnCancel";
            // 
            // ConnectionForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 238);
            this.Controls.Add(this.lblProvider);
            this.Controls.Add(this.cbProvider);
            this.Controls.Add(this.pnlSql);
            this.Controls.Add(this.pnlOle);
            this.Controls.Add(this.pnlCsv);
            this.Controls.Add(this.pnlSQLite);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Connect to Database";
            this.pnlSql.ResumeLayout(false);
            this.pnlSql.PerformLayout();
            this.pnlOle.ResumeLayout(false);
            this.pnlOle.PerformLayout();
            this.pnlCsv.ResumeLayout(false);
            this.pnlCsv.PerformLayout();
            this.pnlSQLite.ResumeLayout(false);
            this.pnlSQLite.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblProvider;
        private System.Windows.Forms.ComboBox cbProvider;
        private System.Windows.Forms.Panel pnlSql;
        private System.Windows.Forms.Panel pnlOle;
        private System.Windows.Forms.Panel pnlCsv;
        private System.Windows.Forms.Panel pnlSQLite;
        private System.Windows.Forms.Label lblSqlServer;
        private System.Windows.Forms.ComboBox cbSqlServer;
        private System.Windows.Forms.Label lblSqlDatabase;
        private System.Windows.Forms.TextBox txtSqlDatabase;
        private System.Windows.Forms.CheckBox chkSqlIntegratedSecurity;
        private System.Windows.Forms.Label lblSqlUserId;
        private System.Windows.Forms.TextBox txtSqlUserId;
        private System.Windows.Forms.Label lblSqlPassword;
        private System.Windows.Forms.TextBox txtSqlPassword;
        private System.Windows.Forms.Label lblOleConnectionString;
        private System.Windows.Forms.ComboBox cbOleConnectionString;
        private System.Windows.Forms.Label lblCsvDirectory;
        private System.Windows.Forms.ComboBox cbCsvDirectory;
        private System.Windows.Forms.Button btnCsvDirectory;
        private System.Windows.Forms.CheckBox chkCsvHeaderDataRow;
        private System.Windows.Forms.Label lblSQLiteFile;
        private System.Windows.Forms.ComboBox cbSQLiteFile;
        private System.Windows.Forms.Button btnSQLiteFile;
        private System.Windows.Forms.Label lblSQLitePassword;
        private System.Windows.Forms.TextBox txtSQLitePassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
