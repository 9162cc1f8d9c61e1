/*
 * Starts the application. It parses arguments and shows help and exits when help is requested.
 * Otherwise it loads preferences from the user's application-data location, runs the main form,
 * and saves preferences once that form closes.
 */
using System;
using System.Windows.Forms;
using TalvaRel.Xml;
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator
{
    static class Program
    {
        /// <summary>
        /// These are shared statically and set before MainForm runs, so forms can read them.
        /// </summary>
        public static Arguments Arguments;
        public static Preferences Preferences;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Program.Arguments = new Arguments();
            if (Program.Arguments.Help)
            {
                MessageBox.Show(Program.Arguments.HelpText);
                return;
            }

            // These defaults stay in use when nothing is stored or loading fails.
            Program.Preferences = new Preferences();

            // The folder is made here, so the first run saves its preferences too.
            var filePreferences = AppData.GetDirectory(AppData.Location.User, true);
            // A missing file is silently ignored. Any other load error is shown, and startup
            // continues with the defaults.
            try
            {
                if (filePreferences.Exists)
                {
                    Program.Preferences = Serializer<Preferences>.Deserialize(filePreferences);
                }
            }
            catch (System.IO.FileNotFoundException) { }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to load preferences", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Application.Run(new MainForm());

            try
            {
                // Saving happens only if the location still exists after the main form closes. A
                // failure is reported but does not stop the exit.
                if (filePreferences.Exists)
                {
                    Program.Preferences.Serialize(filePreferences);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to save preferences", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
