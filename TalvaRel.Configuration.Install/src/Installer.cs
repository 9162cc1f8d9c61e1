/*
 * Hooks into the install lifecycle to prepare and clean up per-user app-data folders for the
 * installed product and to report progress through a tray balloon. Every helper starts from the
 * install path, taken from the context's "assemblypath" parameter or from the running assembly.
 * From that path it resolves the product executable, either from the "ProductExecutable" parameter
 * or by guessing from the folder name. Before install, the roaming and local app-data folders get
 * their access control set; after uninstall, they are deleted if they hold no files; after commit,
 * a balloon reports the installed product name and version. Handler errors are caught, shown as an
 * error balloon and logged, so they never abort the installer.
 */
using TalvaRel;

using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

namespace TalvaRel.Configuration.Install
{
    [RunInstaller(true)]
    public partial class Installer : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Cached after the first successful resolution; an empty value is never cached, so a
        /// failed lookup is retried on the next read.
        /// </summary>
        private string installPath;
        private string productExecutablePath;
        
        /// <summary>
        /// Cached only once a non-null result is obtained.
        /// </summary>
        private AssemblyAttributes productAssemblyAttributes;

        /// <summary>
        /// Created lazily by the first ShowNotifyIcon call and reused for every later balloon.
        /// </summary>
        private NotifyIcon notifyIcon;

        public Installer()
        {
            // Wires the eight lifecycle events to the handlers below.
            InitializeComponent();
        }

		#region properties

		#region InstallPath

		protected string InstallPath
        {
            get
            {
                if (!String.IsNullOrEmpty(this.installPath))
                    return this.installPath;

                // The directory of the assembly being installed is preferred, and the executing
                // assembly's own location is the fallback.
                var assemblyPath = this.Context.Parameters["assemblypath"];
                if (!String.IsNullOrEmpty(assemblyPath))
                {
                    this.installPath = Path.GetDirectoryName(assemblyPath);
                }
                else
                {
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    this.installPath = Path.GetDirectoryName(assembly.Location);
                    assembly = null;
                }

                // The failure is only logged; the value is still returned and may be null or point
                // at a missing folder.
                if (String.IsNullOrEmpty(this.installPath) || !Directory.Exists(this.installPath))
                    this.Context.LogMessage("Unable to get install path.");

                return this.installPath;
            }
        }

        #endregion

        #region ProductExecutablePath

        protected string ProductExecutablePath
        {
            get
            {
                try
                {
                    var parameters = this.Context.Parameters;
                    var installPath = this.InstallPath;

                    // An explicit parameter wins and is resolved relative to the install path,
                    // though Path.Combine returns it unchanged when it is already absolute.
                    if (!String.IsNullOrEmpty(parameters["ProductExecutable"]))
                    {
                        this.productExecutablePath = Path.Combine(installPath, parameters["ProductExecutable"]);
                    }
                    else
                    {
                        // The guess is an executable named after the install folder; for example,
                        // a folder "C:\Apps\Foo" yields "C:\Apps\Foo\Foo.exe".
                        var directoryInfo = new DirectoryInfo(this.InstallPath);
                        var filePath = Path.Combine(directoryInfo.FullName, directoryInfo.Name + ".exe");
                        
                        if (File.Exists(filePath))
                        {
                            this.productExecutablePath = filePath;
                        }
                        else
                        {
							// Second guess with "'s" removed from the folder name; for example,
							// "Maker's Kit" becomes "Maker Kit.exe".
							filePath = Path.Combine(directoryInfo.FullName, directoryInfo.Name.Replace("'s", "") + ".exe");

							if (File.Exists(filePath))
							{
								this.productExecutablePath = filePath;
							}
						}
                    }

                    // The field is not cleared before each lookup, so a path found by an earlier
                    // read is still returned when neither guess matches now.
                    if (String.IsNullOrEmpty(this.productExecutablePath) || !File.Exists(this.productExecutablePath))
                        this.Context.LogMessage("Unable to get product executable path.");
                }
                catch (Exception e)
                {
                    // Exceptions are shown in a message box and swallowed, and the getter then
                    // returns whatever the field already holds.
                    MessageBox.Show(e.Message);
                }

                return this.productExecutablePath;
            }
        }

        #endregion

        #region ProductAssemblyAttributes

        protected AssemblyAttributes ProductAssemblyAttributes
        {
            get
            {
                if (this.productAssemblyAttributes != null)
                    return this.productAssemblyAttributes;

                var productExecutablePath = this.ProductExecutablePath;

                if (String.IsNullOrEmpty(productExecutablePath) || !File.Exists(productExecutablePath))
                {
                    this.Context.LogMessage("Unable to get product assembly attributes. The product executable path can not be determined.");
                    return null;
                }

                // The resolved attributes are kept for reuse by ShowNotifyIcon and the Committed
                // handler.
                this.productAssemblyAttributes = TalvaRel.AssemblyAttributes.GetAssemblyAttributes(productExecutablePath);
                return this.productAssemblyAttributes;
            }
        }

		#endregion

		#endregion

		#region methods

		#region SetAccessControls

		/// <summary>
		/// Updates the access control lists (ACLs) for the corresponding user folder.
		/// </summary>
		protected void SetAccessControl()
		{
			var productExecutablePath = this.ProductExecutablePath;

			if (String.IsNullOrEmpty(productExecutablePath) || !File.Exists(productExecutablePath))
			{
				this.Context.LogMessage("Unable to set access control on app data folder. The product executable path can not be determined.");
				return;
			}

			// A separate AssemblyAttributes instance is loaded here and disposed at the end of the
			// block; the cached property is not used.
			using (var assemblyAttributes = TalvaRel.AssemblyAttributes.GetAssemblyAttributes(productExecutablePath))
			{
				// For each location, roaming first and then local, the folder is requested with
				// the true flag before its access control is set.
				AppData.GetDirectory(assemblyAttributes.Assembly, AppData.Location.Roaming, true);
				AppData.SetAccessControl(assemblyAttributes.Assembly, AppData.Location.Roaming);
				AppData.GetDirectory(assemblyAttributes.Assembly, AppData.Location.Local, true);
				AppData.SetAccessControl(assemblyAttributes.Assembly, AppData.Location.Local);
			}
		}

		/// <summary>
		/// Deletes the corresponding empty user folders.
		/// </summary>
		protected void DeleteEmptyFolders()
		{
			var productExecutablePath = this.ProductExecutablePath;

			if (String.IsNullOrEmpty(productExecutablePath) || !File.Exists(productExecutablePath))
			{
				this.Context.LogMessage("Unable to delete empty folders. The product executable path can not be determined.");
				return;
			}

			using (var assemblyAttributes = TalvaRel.AssemblyAttributes.GetAssemblyAttributes(productExecutablePath))
			{
				var roamingDirectoryPath = AppData.GetDirectory(assemblyAttributes.Assembly, AppData.Location.Roaming);

				// The count covers every subdirectory, so a folder tree is deleted recursively
				// only when it contains no file anywhere; any exception propagates to the
				// AfterUninstall handler.
				if (roamingDirectoryPath.GetFiles("*.*", SearchOption.AllDirectories).Length == 0)
					roamingDirectoryPath.Delete(true);

				var localDirectoryPath = AppData.GetDirectory(assemblyAttributes.Assembly, AppData.Location.Local);

				if (localDirectoryPath.GetFiles("*.*", SearchOption.AllDirectories).Length == 0)
					localDirectoryPath.Delete(true);
			}
		}

        protected void ShowNotifyIcon(string text, ToolTipIcon toolTipIcon = ToolTipIcon.Info)
        {
            // Without a resolvable executable there is no icon source, so no balloon is shown at
            // all.
            if (String.IsNullOrEmpty(this.ProductExecutablePath))
                return;

            if (this.notifyIcon == null)
            {
                this.notifyIcon = new NotifyIcon();
                // Reads the field filled by the ProductExecutablePath getter just above.
                this.notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(productExecutablePath);
                this.notifyIcon.Visible = true;
            }
            
            // The title falls back to a generic "Installer" when the attributes cannot be read.
            if (this.ProductAssemblyAttributes != null)
            {
                this.notifyIcon.BalloonTipTitle = this.ProductAssemblyAttributes.ProductName + " Installer";
            }
            else
            {
                this.notifyIcon.BalloonTipTitle = "Installer";
            }

            this.notifyIcon.BalloonTipText = text;
            this.notifyIcon.BalloonTipIcon = toolTipIcon;
            // The timeout argument is in milliseconds.
            this.notifyIcon.ShowBalloonTip(15);
        }

        #endregion

        #region events

        #region BeforeInstall

        private void Installer_BeforeInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            try
            {
                // Errors are reported but not rethrown, so a failure here does not stop the
                // installation.
                this.SetAccessControl();
            }
            catch (Exception ex)
            {
                var text = "An error occurred during the installer before install event. " + ex.Message;

                this.ShowNotifyIcon(text, ToolTipIcon.Error);
                this.Context.LogMessage(text);
            }
        }

        #endregion

        #region BeforeRollback

        /// <summary>
        /// This and the other empty handlers are subscribed in InitializeComponent but do nothing.
        /// </summary>
        private void Installer_BeforeRollback(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }

        #endregion

        #region BeforeUninstall

        private void Installer_BeforeUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }

        #endregion

        #region AfterInstall

        private void Installer_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }

        #endregion

        #region AfterRollback

        private void Installer_AfterRollback(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }

        #endregion

        #region AfterUninstall

        private void Installer_AfterUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            try
            {
                // As with BeforeInstall, a cleanup failure is reported but does not fail the
                // uninstall.
                this.DeleteEmptyFolders();
            }
            catch (Exception ex)
            {
                var text = "An error occurred during the installer after uninstall event. " + ex.Message;

                this.ShowNotifyIcon(text, ToolTipIcon.Error);
                this.Context.LogMessage(text);
            }
        }

        #endregion

        #region Committing

        private void Installer_Committing(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }

        #endregion

        #region Committed

        private void Installer_Committed(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            try
            {
                var productExecutablePath = this.ProductExecutablePath;
                var productAssemblyAttributes = ProductAssemblyAttributes;

                // The success balloon is shown only when both the executable and its attributes
                // resolve; otherwise nothing is shown.
                if (!String.IsNullOrEmpty(productExecutablePath) && File.Exists(productExecutablePath) && productAssemblyAttributes != null)
                {
                    this.ShowNotifyIcon(
                        String.Format(
                            "{0} v{1}.{2}.{3} was successfully installed."
                            , productAssemblyAttributes.ProductName
                            , this.ProductAssemblyAttributes.Version.Major, this.ProductAssemblyAttributes.Version.Minor, this.ProductAssemblyAttributes.Version.Build
                        ));
                }
            }
            catch (Exception ex)
            {
                var text = "An error occurred during the installer committed event. " + ex.Message;

                this.ShowNotifyIcon(text, ToolTipIcon.Error);
                this.Context.LogMessage(text);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
