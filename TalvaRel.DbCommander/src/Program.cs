/*
 * Runs the application as one instance per user data folder: the first process creates a named
 * mutex, publishes its main form on a TCP remoting channel bound to loopback, and runs it. A later
 * process started with arguments connects to that form and hands over its arguments instead of
 * opening a window. A later process without arguments opens its own window without remoting. Any
 * setup failure falls back to a plain form, and unhandled exceptions appear in message boxes.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using TalvaRel.DbCommander.Properties;

namespace TalvaRel.DbCommander
{
    static class Program
    {
        private static MainForm mainForm;
        private static System.Threading.Mutex mutex;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(new System.Threading.ThreadExceptionEventHandler(Application_ThreadException));
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException));
            try
            {
                AssemblyAttributes assemblyAttributes = AssemblyAttributes.GetExecutingAssemblyAttributes();
                // Both instances derive the same port from the build revision, for example
                // revision 3 gives 65348.
                Int32 port = 65345 + assemblyAttributes.Version.Revision;
                // Backslashes are replaced because Windows reads them in kernel object names as a
                // namespace separator; the same string prefixes the remoting URI.
                String mutexName = Application.UserAppDataPath.Replace(":", "|").Replace("\\", "/").Replace(", ", ".").Replace(".", ".");
                String uriName = mutexName + "." + typeof(MainForm).ToString();

                Boolean createdNew;
                mutex = new System.Threading.Mutex(false, mutexName, out createdNew);

                // A process runs its own window when it is first or has no arguments to pass on,
                // but only the first serves remoting.
                if (createdNew || args == null || args.Length <= 0)
                {
                    GC.KeepAlive(mutex);
                    mainForm = new MainForm(args);
                    try
                    {
                        if (createdNew)
                        {
                            IDictionary channelProperties = new Hashtable();
                            channelProperties["port"] = port;
                            channelProperties["bindTo"] = "127.0.0.1";
                            // Remote requests are rejected, so only local processes can reach the
                            // published form.
                            channelProperties["rejectRemoteRequests"] = true;
                            ChannelServices.RegisterChannel(new TcpChannel(channelProperties, null, null), true);
                            RemotingServices.Marshal(mainForm, uriName);
                        }
                    }
                    catch (Exception exc)
                    {
                        // If publishing fails, the form still runs, but a later instance's call
                        // fails and ends in the outer fallback.
                        Console.WriteLine(exc.ToString());
                    }
                    Application.Run(mainForm);
                    // Closing the mutex after the message loop lets the next launch become the
                    // first instance.
                    mutex.Close();
                }
                else
                {
                    ChannelServices.RegisterChannel(new TcpClientChannel(), true);
                    // The URL rebuilds the first instance's port and URI, so LoadArgs runs inside
                    // that process and this one exits without a window.
                    MainForm form = (MainForm)RemotingServices.Connect(typeof(MainForm), "tcp://127.0.0.1:" + port.ToString() + "/" + uriName);
                    form.LoadArgs(args);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
                Application.Run(new MainForm());
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(((Exception)e.ExceptionObject).Message, "Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "Thread Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
