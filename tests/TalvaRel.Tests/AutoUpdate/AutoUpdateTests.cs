/*
 * Exercises the MSI update notifier end to end against a small HTTP server on the loopback
 * address, then the embedded-resource helpers of the Windows Forms library, then the installer
 * custom action that creates and removes per-user application data folders. UpdateServer serves
 * byte arrays keyed by URL path from a background thread, and the first test fills it with a
 * package and its XML description before the notifier checks. Private fields and event handlers of
 * the notifier and installer are reached by name through reflection. Pump keeps the WinForms
 * message loop running while background downloads or checks post their results back to the UI
 * thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TalvaRel.AutoUpdate;
using TalvaRel.Msi;
using TalvaRel.Windows.Forms.AutoUpdate;
using Xunit;

namespace TalvaRel.Tests.AutoUpdate
{
    /// <summary>
    /// Serves fixed files over HTTP on 127.0.0.1.
    /// </summary>
    sealed class UpdateServer : IDisposable
    {
        readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        /// <summary>
        /// Keys are URL paths without the leading slash and with percent-escapes decoded; a request
        /// for /Products/Prod%20Setup.msi looks up "Products/Prod Setup.msi".
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string BaseUrl;

        public UpdateServer()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // Requests are answered one at a time on a background thread, so the loop does not
            // keep the test process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    System.Net.HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, and that ends the
                    // thread.
                    try { context = listener.GetContext(); } catch { return; }
                    byte[] body;
                    // Any path not in Files gets an empty 404 response, which the client sees as a
                    // failed request.
                    if (Files.TryGetValue(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')), out body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }
    }

    public class AutoUpdateTests
    {
        /// <summary>
        /// Reads a private instance field by name; the field must be declared on the object's own
        /// runtime type, because private fields of base classes are not searched, and a wrong name
        /// makes GetField return null.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string name)
        {
            // Calls a private event handler as if its event fired, with a null sender and
            // EventArgs.Empty, so it only fits handlers of the (object, EventArgs) shape.
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        static bool Pump(Func<bool> condition)
        {
            // Up to 200 rounds of DoEvents and a 50 ms sleep, about ten seconds in all, so Invoke
            // calls from worker threads reach the UI thread; the condition's final value is
            // returned for the caller to assert.
            for (int i = 0; i < 200 && !condition(); i++) { Application.DoEvents(); Thread.Sleep(50); }
            return condition();
        }

        static MsiUpdateNotifier Notifier(Form form, string upgradeCode, string url)
        {
            // The form is the parent because Invoke needs its handle.
            return new MsiUpdateNotifier { Parent = form, Title = "Prod updates", UpgradeCode = upgradeCode, UpdateUrl = url };
        }

        [Fact]
        public void Notifier_ChecksDownloadsAndReportsErrors()
        {
            // ToString("B") gives the braced form of a fresh GUID, upper-cased.
            var upgradeCode = Guid.NewGuid().ToString("B").ToUpper();
            var package = new byte[200000];
            // A fixed seed fills the package with the same bytes each run, so the downloaded copy
            // can be compared byte for byte.
            new Random(2).NextBytes(package);
            var infoFile = new FileInfo(Path.GetTempFileName() + ".xml");
            // The description names version 99.1.0, which the notifier then reports as available.
            new MsiInfo { ProductName = "Prod", ProductVersion = "99.1.0", UpgradeCode = upgradeCode }.Serialize(infoFile);

            using (var form = new Form())
            using (var server = new UpdateServer())
            {
                var handle = form.Handle; // Invoke needs the parent's handle
                server.Files["Products/Prod Setup.msi"] = package;
                // The description is served at the package URL plus ".xml".
                server.Files["Products/Prod Setup.msi.xml"] = File.ReadAllBytes(infoFile.FullName);

                using (var notifier = Notifier(form, upgradeCode, server.BaseUrl + "Products/Prod Setup.msi"))
                {
                    // The check finishes before CheckForUpdate returns, so the message can be read
                    // straight away.
                    notifier.CheckForUpdate();
                    Assert.Equal("Version 99.1.0 is available.\r\nClick here to download the update.", Field<string>(notifier, "message"));

                    var updater = Field<MsiUpdater>(notifier, "msiUpdater");
                    Assert.Equal("Prod", updater.ProductName);
                    Assert.True(updater.DownloadRequired);
                    var progress = new List<int>();
                    // Progress is reported while the download runs in the background, so the list
                    // is locked on every add.
                    updater.ProgressChanged += (s, e) => { if (e.Action == Updater.Actions.Downloading) lock (progress) progress.Add(e.Progress); };

                    Call(notifier, "notifyIconClicked_Download"); // the user clicks the balloon
                    // Pump waits until the message turns into the install prompt; on timeout the
                    // current message is shown in the failure.
                    Assert.True(Pump(() => Field<string>(notifier, "message").StartsWith("Click here")), Field<string>(notifier, "message"));
                    Assert.Equal("Click here to install v.99.1.0 now.", Field<string>(notifier, "message"));
                    // The last Downloading report must be 100, meaning the whole package arrived.
                    Assert.Equal(100, progress[progress.Count - 1]);
                    Assert.Equal(package, File.ReadAllBytes(updater.LocalPackage.FullName));
                    Assert.True(updater.UpdateAvailable);
                    Assert.False(updater.DownloadRequired);
                    Assert.Throws<PlatformNotSupportedException>(() => updater.PerformUpdate()); // no Windows Installer here

                    // a new updater sees the finished download without fetching it again
                    var again = new MsiUpdater(new Guid(upgradeCode), new Uri(server.BaseUrl + "Products/Prod Setup.msi"));
                    // A fresh updater reads LocalVersion from the package already on disk, so it
                    // equals the served 99.1.0.
                    Assert.Equal(new Version(99, 1, 0), again.LocalVersion);
                    // Deleting the download folder removes the package so later runs start without
                    // it.
                    updater.LocalPackage.Directory.Delete(true);
                }
            }

            using (var form = new Form())
            {
                var handle = form.Handle;
                // nothing listens on this port any more
                using (var notifier = Notifier(form, upgradeCode, "http://127.0.0.1:1/Products/Prod Setup.msi"))
                {
                    // a timer tick checks on a worker, so the UI thread goes on meanwhile
                    Call(notifier, "tmrUpdatePooler_Tick");
                    // Right after the tick the message is still empty, which shows the check did
                    // not run on the UI thread; Pump then waits for the error icon.
                    Assert.Equal(string.Empty, Field<string>(notifier, "message"));
                    Assert.True(Pump(() => Field<ToolTipIcon>(notifier, "messageIcon") == ToolTipIcon.Error));

                    // With the notifier disabled, a direct check still reports the failure as an
                    // error, and Enabled stays false afterwards.
                    notifier.Enabled = false;
                    notifier.CheckForUpdate();
                    Assert.Equal(ToolTipIcon.Error, Field<ToolTipIcon>(notifier, "messageIcon"));
                    Assert.False(string.IsNullOrEmpty(Field<string>(notifier, "message")));
                    Assert.False(notifier.Enabled);
                }
            }
        }

        [Fact]
        public void EmbeddedResources_ReadFromALibrary()
        {
            var assembly = typeof(MsiUpdateNotifier).Assembly;
            // Names are given relative to the assembly.
            Assert.True(Resources.Exists("MsiUpdateNotifier.ico", assembly));
            Assert.False(Resources.Exists("Missing.png", assembly));
            // GetResourcesByResourcePath returns full manifest names, so the icon under the
            // AutoUpdate path appears as TalvaRel.Windows.Forms.AutoUpdate.MsiUpdateNotifier.ico.
            Assert.Contains("TalvaRel.Windows.Forms.AutoUpdate.MsiUpdateNotifier.ico", Resources.GetResourcesByResourcePath("AutoUpdate", assembly));
            using (var image = Resources.GetImage("MsiUpdateNotifier.ico", assembly))
                Assert.Equal(32, image.Width);

            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "talvarel-res-" + Guid.NewGuid().ToString("N")));
            var file = Resources.SaveToFile("MsiUpdateNotifier.ico", new FileInfo(Path.Combine(dir.FullName, "n.ico")), assembly);
            // The saved file holds exactly as many bytes as the resource stream.
            Assert.Equal(Resources.GetStream("MsiUpdateNotifier.ico", assembly).Length, new FileInfo(file.FullName).Length);
            // A missing text resource throws a plain Exception; Assert.Throws checks the exact
            // type, so a subtype would fail.
            Assert.Throws<Exception>(() => Resources.GetText("Missing.txt", assembly));
        }

        /// <summary>
        /// Makes the protected install stage methods callable from the test, each with an empty
        /// state dictionary, so the stages can be driven in order.
        /// </summary>
        class TestInstaller : TalvaRel.Configuration.Install.Installer
        {
            public void BeforeInstall() { OnBeforeInstall(new Hashtable()); }
            public void Committed() { OnCommitted(new Hashtable()); }
            public void AfterUninstall() { OnAfterUninstall(new Hashtable()); }
            /// <summary>
            /// The field is looked up on the base type, because private fields of a base class are
            /// not found through the derived type.
            /// </summary>
            public NotifyIcon Icon { get { return (NotifyIcon)typeof(TalvaRel.Configuration.Install.Installer).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }
        }

        /// <summary>
        /// Writes a product executable with its own company and product names to a new install folder.
        /// </summary>
        static string WriteProduct(string company, string product)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "talvarel-install-" + Guid.NewGuid().ToString("N")));
            var name = new AssemblyName(product) { Version = new Version(2, 3, 4, 0) };
            // AssemblyBuilderAccess.Save lets the assembly be written into the new folder as a
            // file.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, dir.FullName);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyCompanyAttribute).GetConstructor(new[] { typeof(string) }), new object[] { company }));
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyProductAttribute).GetConstructor(new[] { typeof(string) }), new object[] { product }));
            // The module gets the same file name that Save writes, so the assembly is one .exe
            // file.
            builder.DefineDynamicModule(product, product + ".exe");
            builder.Save(product + ".exe");
            return Path.Combine(dir.FullName, product + ".exe");
        }

        [Fact]
        public void Installer_CreatesAndRemovesAppDataFolders()
        {
            // A random product name keeps the application data folders of separate runs apart.
            var product = "Product" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var exe = WriteProduct("TalvaRelTests", product);
            // Both folders are expected under the company and product names taken from the
            // executable's attributes, in the roaming and the local application data folders.
            var roaming = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "TalvaRelTests", product);
            var local = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "TalvaRelTests", product);

            using (var installer = new TestInstaller())
            {
                // the parameters an install passes to the custom action
                installer.Context = new InstallContext();
                // assemblypath gives the install folder, and ProductExecutable names the file in
                // it whose attributes decide the folder names.
                installer.Context.Parameters["assemblypath"] = Path.Combine(Path.GetDirectoryName(exe), "TalvaRel.Configuration.Install.dll");
                installer.Context.Parameters["ProductExecutable"] = product + ".exe";

                installer.BeforeInstall();
                Assert.True(Directory.Exists(roaming));
                Assert.True(Directory.Exists(local));

                // Committing puts up a balloon whose text holds the product name and version read
                // from the executable.
                installer.Committed();
                Assert.Equal(product + " v2.3.4 was successfully installed.", installer.Icon.BalloonTipText);
                installer.Icon.Dispose();

                // After the uninstall the roaming folder is gone, while the local folder, here
                // holding a file, is kept.
                File.WriteAllText(Path.Combine(local, "kept.txt"), "user data");
                installer.AfterUninstall();
                Assert.False(Directory.Exists(roaming));
                Assert.True(File.Exists(Path.Combine(local, "kept.txt")));
                // The kept folder is removed by hand so the test leaves no data behind.
                Directory.Delete(local, true);
            }
        }
    }
}
