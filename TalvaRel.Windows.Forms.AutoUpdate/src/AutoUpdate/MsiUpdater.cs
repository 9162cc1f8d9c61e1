using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using TalvaRel.Msi;
using TalvaRel.Net;

namespace TalvaRel.AutoUpdate
{
    /// <summary>
    /// Updates a product installed by an MSI package. The update URL points at the package
    /// (e.g. http://host/Setup.msi); its description is published beside it as Setup.msi.xml
    /// (TalvaRel.Msi.MsiInfo). The installed version is found by the package's upgrade code.
    /// Downloads go to %TEMP%\{upgrade code}\, the package together with its description, so a
    /// finished download is recognised on the next start.
    /// </summary>
    public class MsiUpdater : Updater
    {
        #region Win32

        private const int ERROR_SUCCESS = 0;

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiEnumRelatedProducts(string lpUpgradeCode, int dwReserved, int iProductIndex, StringBuilder lpProductBuf);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string szProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

        #endregion

        #region Fields

        private Guid upgradeCode;
        private Uri updateUrl;
        private string productName;
        private Version currentVersion;
        private Version remoteVersion;
        private Version localVersion;
        private DirectoryInfo downloadDirectory;

        #endregion

        #region Constructor

        public MsiUpdater(Guid upgradeCode, Uri updateUrl)
        {
            this.upgradeCode = upgradeCode;
            this.updateUrl = updateUrl;
            this.downloadDirectory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), upgradeCode.ToString("B").ToUpper()));

            // Only local lookups here; the remote package is read by Refresh.
            ReadInstalledProduct();
            ReadLocalPackage();
        }

        #endregion

        #region Properties

        public string ProductName { get { return productName; } }

        /// <summary>
        /// The installed version, null when the product is not installed.
        /// </summary>
        public Version CurrentVersion { get { return currentVersion; } }

        /// <summary>
        /// The version published at the update URL, null before Refresh.
        /// </summary>
        public Version RemoteVersion { get { return remoteVersion; } }

        /// <summary>
        /// The version of the downloaded package, null when none was downloaded.
        /// </summary>
        public Version LocalVersion { get { return localVersion; } }

        /// <summary>
        /// A newer version than the installed one is published.
        /// </summary>
        public bool UpdateRequired
        {
            get { return remoteVersion != null && (currentVersion == null || remoteVersion > currentVersion); }
        }

        /// <summary>
        /// A downloaded package newer than the installed version is ready to install.
        /// </summary>
        public bool UpdateAvailable
        {
            get { return localVersion != null && (currentVersion == null || localVersion > currentVersion); }
        }

        /// <summary>
        /// An update is required and the downloaded package (if any) is older than the published one.
        /// </summary>
        public bool DownloadRequired
        {
            get { return UpdateRequired && (localVersion == null || localVersion < remoteVersion); }
        }

        /// <summary>
        /// Where the package is (to be) downloaded.
        /// </summary>
        public FileInfo LocalPackage
        {
            get { return new FileInfo(Path.Combine(downloadDirectory.FullName, new WebFileInfo(updateUrl).Name)); }
        }

        #endregion

        #region Methods

        public override void Refresh()
        {
            ReadInstalledProduct();
            ReadLocalPackage();

            string infoFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                MsiInfo remoteInfo = ReadRemoteInfo(infoFileName);
                remoteVersion = new Version(remoteInfo.ProductVersion);
                if (!string.IsNullOrEmpty(remoteInfo.ProductName))
                    productName = remoteInfo.ProductName;
            }
            finally
            {
                File.Delete(infoFileName);
            }
        }

        /// <summary>
        /// Downloads the package, then its description beside it. A download that breaks off
        /// leaves no description, so it does not count as downloaded.
        /// </summary>
        public override void DownloadUpdate()
        {
            FileInfo localPackage = LocalPackage;
            FileInfo localInfo = new FileInfo(localPackage.FullName + ".xml");
            if (localInfo.Exists)
                localInfo.Delete();

            using (WebFileInfo webFileInfo = new WebFileInfo(updateUrl))
            {
                webFileInfo.ProgressChanged += new WebFileInfo.ProgressChangedEventHandler(WebFileInfo_ProgressChanged);
                webFileInfo.DownloadTo(localPackage, true);
            }

            ReadRemoteInfo(localInfo.FullName);
            ReadLocalPackage();
        }

        /// <summary>
        /// Starts Windows Installer on the downloaded package. The caller exits the application.
        /// </summary>
        public override void PerformUpdate()
        {
            if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("Windows Installer is not available on this platform.");

            OnProgressChanged(new ProgressChangedEventArgs(Actions.Copying, 100));
            Process.Start("msiexec.exe", "/i \"" + LocalPackage.FullName + "\"");
        }

        /// <summary>
        /// Downloads the description published beside the package to the given file and reads it.
        /// </summary>
        private MsiInfo ReadRemoteInfo(string fileName)
        {
            using (WebFileInfo webFileInfo = new WebFileInfo(new Uri(updateUrl.OriginalString + ".xml")))
            {
                FileInfo infoFile = webFileInfo.DownloadTo(new FileInfo(fileName), true);
                MsiInfo msiInfo = new MsiInfo(infoFile);

                if (!string.IsNullOrEmpty(msiInfo.UpgradeCode) && new Guid(msiInfo.UpgradeCode) != upgradeCode)
                    throw new InvalidOperationException("The update at " + updateUrl.OriginalString + " is not for this product.");

                return msiInfo;
            }
        }

        /// <summary>
        /// Reads the downloaded package's description, if the package and its description exist.
        /// </summary>
        private void ReadLocalPackage()
        {
            localVersion = null;

            FileInfo localPackage = LocalPackage;
            if (localPackage.Exists && File.Exists(localPackage.FullName + ".xml"))
            {
                MsiInfo localInfo = new MsiInfo(localPackage);
                localVersion = new Version(localInfo.ProductVersion);
            }
        }

        /// <summary>
        /// Asks Windows Installer for the product installed under the upgrade code. Elsewhere the
        /// running program stands for the installed product.
        /// </summary>
        private void ReadInstalledProduct()
        {
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                StringBuilder productCode = new StringBuilder(39);
                currentVersion = null;
                if (MsiEnumRelatedProducts(upgradeCode.ToString("B").ToUpper(), 0, 0, productCode) == ERROR_SUCCESS)
                {
                    string version = GetProductInfo(productCode.ToString(), "VersionString");
                    if (!string.IsNullOrEmpty(version))
                        currentVersion = new Version(version);
                    productName = GetProductInfo(productCode.ToString(), "ProductName") ?? productName;
                }
            }
            else
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    currentVersion = assembly.GetName().Version;
                    if (productName == null)
                    {
                        AssemblyProductAttribute[] attributes = (AssemblyProductAttribute[])assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                        productName = attributes.Length > 0 ? attributes[0].Product : assembly.GetName().Name;
                    }
                }
            }
        }

        private static string GetProductInfo(string productCode, string property)
        {
            int length = 256;
            StringBuilder value = new StringBuilder(length);
            if (MsiGetProductInfo(productCode, property, value, ref length) != ERROR_SUCCESS)
                return null;
            return value.ToString();
        }

        private void WebFileInfo_ProgressChanged(object sender, WebFileInfo.ProgressChangedEventArgs e)
        {
            OnProgressChanged(new ProgressChangedEventArgs((Actions)Enum.Parse(typeof(Actions), e.Action.ToString()), e.Progress));
        }

        #endregion
    }
}
