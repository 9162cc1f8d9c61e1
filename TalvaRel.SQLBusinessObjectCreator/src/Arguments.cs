/*
 * Declares the command-line options the program accepts (a command to run, an output directory and
 * a database connection string), each with a long switch name and a short alias.
 */
using TalvaRel.Windows.Forms;

namespace TalvaRel.SQLBusinessObjectCreator
{
    public class Arguments : CommandLineArguments
    {
        public enum Commands
        {
            /// <summary>
            /// Zero, so an unset Command reads as Unknown.
            /// </summary>
            Unknown = 0,
            Compile
        }

        [CommandLineSwitch("command", "Available commands"), CommandLineAlias("cmd")]
        public Commands Command { get; set; }

        [CommandLineSwitch("OutputPath", "Output directory path"), CommandLineAlias("path")]
        public string OutputPath { get; set; }

        [CommandLineSwitch("DatabaseConnectionString", "Database connection string"), CommandLineAlias("dbcs")]
        public string DatabaseConnectionString { get; set; }
    }
}
