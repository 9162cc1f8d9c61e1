/*
 * Manages Project.csproj and the other generated outputs in one project directory. The constructor
 * keeps the ProjectGuid of an existing project file, so regenerating keeps its identity, and
 * otherwise creates a new GUID. GenerateFile writes the project template and fills in the GUID,
 * the namespace and a target framework chosen from the located MSBuild version.
 * DeleteFilesAndFolders removes the listed files and the bin, obj and Bindings folders.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;
using TalvaRel.SQLBusinessObjectCreator.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ProjectFileGenerator : FileWriterBase, IDisposable
	{
		public static readonly string[] GeneratedCodeFileNames
			= new[] { "Command.cs", "Connection.cs", "Extensions.cs", "Functions.cs", "Parameters.cs", "Procedures.cs", "Schema.sdo", "Project.csproj" };
		public static readonly string[] GeneratedProjectFolderNames = new[] { "bin", "obj", "Bindings" };

		Database database;
		DirectoryInfo projectDirectory;

		public ProjectFileGenerator(Database database, DirectoryInfo projectDirectory)
			: base("Project.csproj")
		{
            this.database = database;
			this.projectDirectory = projectDirectory;
			FileInfo = new FileInfo(Path.Combine(projectDirectory.FullName, "Project.csproj"));
			if (FileInfo.Exists)
			{
				var doc = new XmlDocument();
				// DTD processing is prohibited and no resolver is set, so loading cannot pull in
				// external entities.
				using (var xmlReader = new XmlTextReader(FileInfo.FullName) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
					doc.Load((XmlReader)xmlReader);

				var nsmgr = new XmlNamespaceManager(doc.NameTable);
				// ProjectGuid sits in the MSBuild 2003 namespace, which XPath can only match
				// through a bound prefix.
				nsmgr.AddNamespace("x", "http://schemas.microsoft.com/developer/msbuild/2003");

				var node = doc.SelectSingleNode("//x:ProjectGuid", nsmgr);
				// A missing ProjectGuid element or unparsable text makes Guid.Parse throw, failing
				// construction.
				Guid = Guid.Parse(node?.InnerText);
			}
			else
			{
				Guid = Guid.NewGuid();
			}
		}

		public FileInfo FileInfo { get; private set; }
		public Guid Guid { get; private set; }

		public string[] ProjectFileNames { get { return GeneratedCodeFileNames; } }
		public string[] ProjectFolderNames { get { return GeneratedProjectFolderNames; } }

		/// <summary>
		/// True only when every name in GeneratedCodeFileNames is present, ignoring case; false
		/// while the folder of a new project does not exist yet.
		/// </summary>
		public bool IsAllGeneratedFilesPresent
		{
			get
			{
				var files = projectDirectory.Exists ? projectDirectory.GetFiles() : new FileInfo[0];
				return GeneratedCodeFileNames.All(gcf => files.Any(pdf => pdf.Name.Equals(gcf, StringComparison.OrdinalIgnoreCase)));
			}
		}

		public FileInfo GenerateFile()
		{
			// Only the MSBuild version is used; the path and tools version are discarded.
			_ = VisualStudioHelper.FindMSBuildFilePath(out var msBuildVer, out _);
			// String comparison: "17.0" selects 4.6.1, while "16.0" or no MSBuild found selects
			// 4.5.
			var frameworkVersion = msBuildVer != null && msBuildVer.CompareTo("17") >= 0 ? $"4.6.1" : "4.5";
			string replaced = null;
			FileInfo = Resources.SaveToFile("Templates.Database.Project.xml", FileInfo, true);
			using (var sr = FileInfo.OpenText())
			{
				replaced = sr.ReadToEnd()
					.Replace("{GUID}", $"{{{Guid}}}")
					.Replace("{namespace}", database.NameSpace + ".Database")
					.Replace("{targetFrameworkVersion}", "v" + frameworkVersion);
			}
			using (var sw = FileInfo.CreateText())
			{
				sw.Write(replaced);
			}
			FileInfo.Refresh();
			return FileInfo;
		}

		public void DeleteFilesAndFolders()
		{
			foreach (var generatedCodeFileName in ProjectFileNames)
			{
				var file = new FileInfo(Path.Combine(projectDirectory.FullName, generatedCodeFileName));
				if (file.Exists)
				{
					// Setting Temporary replaces any ReadOnly flag, which would make Delete throw.
					file.Attributes = FileAttributes.Temporary;
					file.Delete();
				}
			}
			foreach (var generatedFolderName in ProjectFolderNames)
			{
				var folder = new DirectoryInfo(Path.Combine(projectDirectory.FullName, generatedFolderName));
				if (folder.Exists)
				{
					foreach (var fileInfo in folder.GetFiles("*.*", SearchOption.AllDirectories))
					{
						fileInfo.Attributes = FileAttributes.Temporary;
						fileInfo.Delete();
					}
					// Files are cleared first so read-only ones cannot block the recursive folder
					// delete.
					folder.Delete(true);
				}
			}
		}
	}
}
