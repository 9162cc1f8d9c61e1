/*
 * Wraps MSBuild.exe to clean, rebuild or publish a solution or project by handing command-line
 * switches to the inherited process runner. The constructor finds the executable and the Visual
 * Studio and tools versions once, and every operation reuses them for the /tv and
 * VisualStudioVersion switches. Output lines are raised as events by the base class, using the
 * warning and error marker strings passed to it. A false result from a run becomes an exception
 * carrying the aggregated error messages; otherwise a success event is raised.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TalvaRel;

using TalvaRel.Data;


namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
    internal class MSBuild : ProcessControl
    {
        /// <summary>
        /// Set by the locator in the constructor and passed unchanged as /p:VisualStudioVersion on
        /// every run.
        /// </summary>
        private readonly string vsVersion;
        /// <summary>
        /// Set by the locator in the constructor and passed as the /tv: tools version on every run.
        /// </summary>
        private readonly string toolsVersion;
        /// <summary>
        /// Holds the full executable path only during construction; afterwards it is the containing
        /// directory, because FileName keeps the full path.
        /// </summary>
        private readonly string msBuildPath;

        /// <summary>
        /// The padded and colon forms are handed to the base class as samples for telling warning
        /// and error lines apart in the tool's output.
        /// </summary>
        public MSBuild()
                : base(new[] { " warning ", ": warning", ":warning", "warning:" }, new[] { " error ", ": error", ":error", "error:", " has failed for " })
        {
            msBuildPath = VisualStudioHelper.FindMSBuildFilePath(out vsVersion, out toolsVersion);

            // A null result and a path that does not exist both stop construction, so every
            // constructed instance has an existing FileName.
            if (msBuildPath == null || !File.Exists(msBuildPath))
            {
                throw new Exception("Unable to locate '" + "MSBuild.exe" + "' for VDBuild.");
            }

            FileName = msBuildPath;
            msBuildPath = Path.GetDirectoryName(FileName);
        }

        public async Task<bool> IsValid()
        {
            OnEventOccured("Pre check BuildTools environment...");
            bool valid = false;

            await Task.Run(() =>
            {
                OnEventOccured("Check the 2017 BuildTools for SSDT...");
            });

            return valid;
        }

        /// <summary>
        /// Runs the Clean target with Release as the default configuration. A null logFileName
        /// leaves a null argument, which string.Join in the runner turns into an empty slot, so no
        /// logger switch is sent.
        /// </summary>
        public async Task CleandAsync(string solutionFilePath, string configuration = "Release", string ignoreProjectExtensions = null, string logFileName = null)
        {
            await this.IsValid();

            
            OnEventOccured("Clean started..." + Environment.NewLine);

            // /maxcpucount follows the machine's processor count, so 8 cores gives /maxcpucount:8.
            // /v:m keeps console output minimal and /ds adds a detailed summary at the end.
            if (!await ExecuteAsync(
                "/nologo",
                "/t:" + "Clean",
                "/p:Configuration=" + configuration,
                "/tv:" + toolsVersion,
                "/p:VisualStudioVersion=" + vsVersion,
                string.Format("/maxcpucount:{0}", Environment.ProcessorCount),
                "/v:m",
                "/ds",
                logFileName != null ? "/l:FileLogger,Microsoft.Build.Engine;logfile=\"" + logFileName + "\"" : null,
                "\"" + solutionFilePath + "\""))
            {
                throw new Exception("Clean failed." + Environment.NewLine + Environment.NewLine + ErrorMessagesAggregated);
            }

            OnEventOccured("Clean completed.", EventType.Success);
        }

        public async Task BuildAsync(string solutionFilePath, string configuration = "Release", string ignoreProjectExtensions = null, string logFileName = null)
        {
            await this.IsValid();

            OnEventOccured("Build started..." + Environment.NewLine);

            // Rebuild forces every project to recompile. /ignore is added only when extensions are
            // given, so ".vcxproj" yields /ignore:.vcxproj.
            if (!await ExecuteAsync(
                "/nologo",
                "/t:Rebuild",
                "/p:Configuration=" + configuration,
                "/p:WarningLevel=1",
                "/tv:" + toolsVersion,
                "/p:VisualStudioVersion=" + vsVersion,
                string.Format("/maxcpucount:{0}", Environment.ProcessorCount),
                "/v:m",
                "/ds",
                ignoreProjectExtensions != null ? "/ignore:" + ignoreProjectExtensions : null,
                logFileName != null ? "/l:FileLogger,Microsoft.Build.Engine;logfile=\"" + logFileName + "\"" : null,
                "\"" + solutionFilePath + "\""))
            {
                throw new Exception("Build failed." + Environment.NewLine + Environment.NewLine + ErrorMessagesAggregated);
            }

            OnEventOccured("Build completed.", EventType.Success);
        }


        /// <summary>
        /// Used to publish SSDT project to server
        /// </summary>
        /// <param name="projectFilePath">must be the sqlproj file</param>
        public async Task PublishAsync(string projectFilePath, string configuration = "Release", string publishProfileName = null, string logFileName = null)
        {
            // Unlike clean and build, publishing starts without the pre-check step.
            OnEventOccured("Publish started..." + Environment.NewLine);

            // DeployOnBuild and PublishProfile share one argument string. Because the runner joins
            // arguments with spaces, they still reach MSBuild as two separate switches.
            if (!await ExecuteAsync(
                "/nologo",
                "/ds",
                "/tv:" + toolsVersion,
                "/p:VisualStudioVersion=" + vsVersion,
                "/t:Rebuild",                     // Rebuild, default target is build
                "/v:m",                          // verbosity level
                "/p:WarningLevel=1",             // compiler warning level
                string.Format("/maxcpucount:{0}", Environment.ProcessorCount),
                "/p:Configuration=" + configuration,
                "/p:DeployOnBuild=true /p:PublishProfile=\"" + publishProfileName + "\"",
                "\"" + projectFilePath + "\"",
                logFileName != null ? "/l:FileLogger,Microsoft.Build.Engine;logfile=\"" + logFileName + "\"" : null
                ))
            {
                throw new Exception("Publish failed." + Environment.NewLine + Environment.NewLine + ErrorMessagesAggregated);
            }

            OnEventOccured("Publish completed.", EventType.Success);
        }
    }
}
