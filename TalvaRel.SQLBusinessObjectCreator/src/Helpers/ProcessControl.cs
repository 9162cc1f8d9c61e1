/*
 * Runs an external executable with standard output and error redirected, forwards each line as an
 * event, and reports whether the exit code was zero. FileName, the optional WorkingDirectory and
 * the redirect flags must be set before ExecuteAsync is called. The constructors only store the
 * executable name and the warning and error samples for the base class. The running Process is
 * kept in a lock-guarded field, so a later call waits for an earlier one and Dispose can release
 * it.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using TalvaRel;

using TalvaRel.Data;


namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
    public class ProcessControl : HelperBase
    {
        /// <summary>
        /// Both flags default to true. Turning one off also skips attaching a handler to that
        /// stream and reading it.
        /// </summary>
        internal bool redirectStandardOutput = true;
        internal bool redirectStandardError = true;
        private Process process;
        /// <summary>
        /// Guards the process field between the start of a run and its completion step.
        /// </summary>
        private readonly object processLock = new object();

        public ProcessControl()
        {
        }

        public ProcessControl(string fileName)
                : this(fileName, null, null)
        {
        }

        public ProcessControl(string[] warningMessages, string[] errorMessages)
                : this(null, warningMessages, errorMessages)
        {
        }

        /// <summary>
        /// The other constructors chain here and pass null for any value they omit.
        /// </summary>
        public ProcessControl(string fileName, string[] warningMessages, string[] errorMessages)
                : this()
        {
            FileName = fileName;
            warningMessageSamples = warningMessages;
            errorMessageSamples = errorMessages;
        }

        internal string FileName { get; set; }
        internal string WorkingDirectory { get; set; }

        /// <summary>
        /// Arguments are joined with single spaces, so callers must quote paths themselves. Returns
        /// true only for exit code 0; a launch failure throws instead.
        /// </summary>
        public async Task<bool> ExecuteAsync(params string[] args)
        {
            Process process = null;
            lock (processLock)
            {
                // Blocks the calling thread, not just the task, until the previously started
                // process exits.
                if (this.process != null)
                {
                    OnEventOccured("Awaiting previous process to complete...");

                    this.process.WaitForExit();
                }
            }
            try
            {


                process = new Process();
                process.StartInfo.FileName = FileName;
                process.StartInfo.Arguments = string.Join(" ", args);

                if (WorkingDirectory != null)
                    process.StartInfo.WorkingDirectory = this.WorkingDirectory;

                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardError = redirectStandardError;
                process.StartInfo.RedirectStandardOutput = redirectStandardOutput;
                if (redirectStandardError)
                    process.ErrorDataReceived += new DataReceivedEventHandler(Process_ErrorDataReceived);
                if (redirectStandardOutput)
                    process.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);

                process.Start();
                this.process = process;
            }
            catch (Win32Exception x)
            {
                // Only this exact code and message pair becomes a FileNotFoundException naming
                // FileName. Any other Win32Exception is rethrown unchanged.
                if (x.ErrorCode == -2147467259 && x.Message == "The system cannot find the file specified")
                {
                    throw new FileNotFoundException("The system cannot find file '" + FileName + "'.", FileName, x);
                }
                throw;
            }

            // Asynchronous reading can only begin after Start, and the handlers were attached
            // before it so no line is missed. Draining both streams keeps the child process from
            // blocking on a full pipe.
            if (redirectStandardError)
                process.BeginErrorReadLine();
            if (redirectStandardOutput)
                process.BeginOutputReadLine();

            // Waiting on a pool thread keeps the caller's thread free while the process runs.
            await Task.Run(() =>
            {
                process.WaitForExit();
            });


            int exitCode;
            lock (processLock)
            {
                // The exit code must be read before Close, because it is no longer available
                // afterwards.
                exitCode = process.ExitCode;
                process.Close();
                process.Dispose();
                // The field is cleared only if no later call has replaced it with its own process.
                if (this.process == process)
                    this.process = null;
            }
            return (exitCode == 0);
        }

        public override void Dispose()
        {
            if (process != null)
            {
                process.Dispose();
                process = null;
            }
            base.Dispose();
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream and is not forwarded.
            if (e.Data == null)
                return;

            OnEventOccured(e.Data);


        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {

            if (e.Data == null)
                return;

            // Lines from standard error are tagged as errors, while standard output lines use the
            // default event type.
            OnEventOccured(e.Data, EventType.Error);
        }
    }
}
