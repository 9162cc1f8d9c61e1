namespace TalvaRel.Configuration.Install
{
    partial class Installer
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // Installer
            // 
            this.AfterUninstall += new System.Configuration.Install.InstallEventHandler(this.Installer_AfterUninstall);
            this.Committed += new System.Configuration.Install.InstallEventHandler(this.Installer_Committed);
            this.BeforeRollback += new System.Configuration.Install.InstallEventHandler(this.Installer_BeforeRollback);
            this.Committing += new System.Configuration.Install.InstallEventHandler(this.Installer_Committing);
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.Installer_BeforeUninstall);
            this.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.Installer_BeforeInstall);
            this.AfterRollback += new System.Configuration.Install.InstallEventHandler(this.Installer_AfterRollback);
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.Installer_AfterInstall);

        }

        #endregion
    }
}
