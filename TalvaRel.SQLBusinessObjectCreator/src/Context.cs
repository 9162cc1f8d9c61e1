/*
 * Keeps process-wide state for where generated business objects go and which project settings
 * apply. Initialize derives the output folder from the command-line path, a loaded project's
 * folder and the default namespace, and setting DefaultNameSpace or ProjectConfig reruns it.
 * LoadProjectConfig and SaveProjectConfig read and write a JSON Project.sbocc in that folder.
 * UnloadProjectConfig resets everything back to the base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IO.Compression;
using TalvaRel.Xml;
using System.Windows.Forms;
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.Data;
using System.Collections;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using TalvaRel.Data;
using TalvaRel.SQLBusinessObjectCreator.Properties;
using TalvaRel.SQLBusinessObjectCreator.Generators;
using Newtonsoft;
using Newtonsoft.Json;

namespace TalvaRel.SQLBusinessObjectCreator
{
    public static class Context
    {
        private static string defaultNameSpace;
        private static string projectConfigFile;

        private static DirectoryInfo outputDirectory;
        /// <summary>
        /// Stays true until Initialize finds a command-line OutputPath.
        /// </summary>
        private static bool isOutputDirectoryInMyDocs = true;
        private static ConfigModel projectConfig;
        public static bool IsDefaultOutputPath { get { return isOutputDirectoryInMyDocs; } }
        public static string DefaultNameSpace
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(defaultNameSpace))
                {
                    return defaultNameSpace;
                }
                return String.Empty;
            }
            set
            {
                // Blank input is stored as empty, otherwise trimmed; Initialize then recomputes
                // the output folder for the new namespace.
                defaultNameSpace = string.IsNullOrWhiteSpace(value) ? String.Empty : value.Trim();
                Initialize();
            }
        }

        public static DirectoryInfo OutputDirectory { get { return outputDirectory; } }
        public static Uri TfsUri { get; set; }
        public static ConfigModel ProjectConfig
        {
            get { return projectConfig; }
            set
            {
                projectConfig = value;
                // A null config leaves namespace and folder as they are; otherwise assigning the
                // namespace triggers Initialize.
                if (projectConfig != null)
                {
                    DefaultNameSpace = projectConfig.Namespace;
                }
            }
        }
        public static IEnumerable<string> ProjectFiles
        {
            
            get
            {
                // Searches recursively and lazily, and throws if Initialize has not yet set the
                // output folder.
                return Directory.EnumerateFiles(outputDirectory.FullName, "*.sbocc", SearchOption.AllDirectories);
            }
        }

        public static IEnumerable<string> DatabaseProjects
        {

            get
            {
                return Directory.EnumerateFiles(outputDirectory.FullName, "*.sqlproj", SearchOption.AllDirectories);
            }
        }

        public static void Initialize()
        {
            // On a repeat call with a loaded project folder, that folder is used as is, with no
            // namespace suffix and no cleanup.
            if (outputDirectory != null)
            {
                if (projectConfig?.ProjectDirectory != null)
                {
                    outputDirectory = new DirectoryInfo(projectConfig.ProjectDirectory);
                    return;
                }
            }

            bool useCustomOutputNamespaceFolderstructure = false;

            try
            {
                // Each full run deletes the Export folder under the install directory; a failure
                // aborts with a wrapped exception.
                outputDirectory = new DirectoryInfo(Application.StartupPath + @"\Business Objects\Export");
                if (outputDirectory.Exists)
                {
                    outputDirectory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(@"Unable to remove old Business Objects folder from installation folder. " + ex.Message, ex);
            }

            isOutputDirectoryInMyDocs = string.IsNullOrWhiteSpace(Program.Arguments.OutputPath);
            if (isOutputDirectoryInMyDocs)
            {
                outputDirectory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Visual Studio Business Objects"));
            }
            else
            {
                outputDirectory = new DirectoryInfo(Program.Arguments.OutputPath);
            }
            // A loaded project's folder overrides both candidates and suppresses the namespace
            // suffix below.
            if (!string.IsNullOrEmpty(projectConfig?.ProjectDirectory))
            {
                outputDirectory = new DirectoryInfo(projectConfig.ProjectDirectory);
                useCustomOutputNamespaceFolderstructure = true;
            }

            try
            {
                if (!outputDirectory.Exists)
                {
                    outputDirectory.Create();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create output directory for Business Objects.\n" + ex.Message, ex);
            }

            bool useCustomDefaultPath = !string.IsNullOrWhiteSpace(Program.Arguments.OutputPath);
            string fullName = outputDirectory.FullName;
            // Appends the namespace unless it already appears in the path. For namespace
            // Acme.Orders with no OutputPath this gives ...\Visual Studio Business
            // Objects\Acme\Orders\Database; with OutputPath C:\out it gives
            // C:\out\Acme.Orders.Database.
            if (!string.IsNullOrEmpty(DefaultNameSpace) && !fullName.Contains(defaultNameSpace) && !useCustomOutputNamespaceFolderstructure)
            {
                fullName = String.Format("{0}\\{1}", fullName, useCustomDefaultPath ? (defaultNameSpace ?? "") : DefaultNameSpace.Replace(".", "\\"));
                fullName += fullName.EndsWith("Database") ? "" : (useCustomDefaultPath ? ".Database" : "\\Database");
                
            }


            // Only the base folder was created above; the suffixed one is not created here.
            outputDirectory = new DirectoryInfo(fullName);
        }

        public static void LoadProjectConfig(string projectConfigFile = null)
        {
            // With no explicit file, defaults to Project.sbocc in the current output folder.
            if (string.IsNullOrEmpty(projectConfigFile) && OutputDirectory != null)
            {
                projectConfigFile = Path.Combine(OutputDirectory.FullName, "Project.sbocc");
            }
            Context.projectConfigFile = projectConfigFile;
            if (!string.IsNullOrEmpty(projectConfigFile) && File.Exists(projectConfigFile))
            {
                using (StreamReader sr = new StreamReader(projectConfigFile))
                {
                    // Assigns the field directly, so unlike the ProjectConfig setter this neither
                    // reruns Initialize nor changes the namespace.
                    projectConfig = JsonConvert.DeserializeObject<ConfigModel>(sr.ReadToEnd());
                }
                projectConfig.ProjectDirectory = new FileInfo(projectConfigFile).DirectoryName;
                return;
            }
            // With no file on disk, a config already in memory is kept; otherwise one is seeded
            // from the namespace and the command-line connection string, with an empty name, so
            // IsValid stays false until a name is set.
            if (projectConfig == null)
            {
                projectConfig = new ConfigModel()
                {
                    Namespace = DefaultNameSpace,
                    ConnectionStringName = String.Empty,
                    ConnectionString = Program.Arguments.DatabaseConnectionString
                };
            }
        }

        public static void UnloadProjectConfig()
        {
            if (projectConfig != null)
            {
                projectConfig = null;
            }
            projectConfigFile = null;
            // With folder and namespace cleared, Initialize skips its early return and yields the
            // base folder without a namespace suffix.
            outputDirectory = null;
            defaultNameSpace = null;
            Initialize();
        }

        public static void SaveProjectConfig()
        {
            if (!string.IsNullOrEmpty(projectConfigFile))
            {
                // Written as UTF-8 JSON, replacing any existing file.
                File.WriteAllText(projectConfigFile, JsonConvert.SerializeObject(projectConfig), Encoding.UTF8);
            } else if ((ProjectConfig?.IsValid ?? false))
            {
                // LoadProjectConfig sets the default file path but may replace the config from an
                // existing file, so the in-memory one is restored before the recursive call writes
                // it.
                ConfigModel currentConfig = projectConfig;
                LoadProjectConfig();
                projectConfig = currentConfig;
                SaveProjectConfig();
            }
        }

        public static void ClearOutputNamespaceDirectory()
        {
            if (!OutputDirectory.Exists)
            {
                return;
            }
            try
            {
                // Deletion is delegated to the generator, which is disposed afterwards; any
                // failure is rethrown with context.
                using (ProjectFileGenerator projectFileGenerator = new ProjectFileGenerator(null, OutputDirectory))
                {
                    projectFileGenerator.DeleteFilesAndFolders();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to clear output directory files and folder. " + ex.Message, ex);
            }
        }
    }
}
