/*
 * Locates Visual Studio tooling and reads project lists from solution files. GetIdeFolderPaths
 * scans the Visual Studio folders under the Program Files roots for year-named installs, taking an
 * edition's IDE folder or else a Build Tools MSBuild folder, adds a legacy 14.0 IDE folder, and
 * orders the results by version descending. Each Find method returns the first entry that passes
 * its own check. LoadSolutionFile turns .csproj paths from a solution into VSProject objects that
 * read their file lazily.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
	public class VisualStudioHelper
	{
		#region	GetIdeFolderPaths
		/// <summary>
		/// One found install: the searched folder, the executable found there (devenv.exe or
		/// MSBuild.exe) and its file major version plus ".0", e.g. major 17 gives "17.0".
		/// </summary>
		private class IdeFolder
		{
			public string DirectoryPath{ get; set; }
			public string FilePath{ get; set; }
			public string Version{ get; set; }
		}
		private static IEnumerable<IdeFolder> GetIdeFolderPaths()
		{
			var ideFolders =
				new List<IdeFolder>();
			string dirPath = null;
			// Local function shared by both passes; an executable path is recorded once, compared
			// ignoring case, because the ProgramFiles and ProgramW6432 roots can name the same
			// folder.
			void AddIdeFolders(string[] visualStudioPaths)
			{
				foreach (var vsPath in visualStudioPaths)
				{
					if (!Directory.Exists(vsPath)) continue;
					// Only four-character numeric folder names count, larger numbers first; a
					// folder named Shared is skipped.
					foreach (var yearInt in new DirectoryInfo(vsPath).GetDirectories()
						.Where(dir => dir.Name.Length == 4 && int.TryParse(dir.Name, out var _))
						.Select(dir => int.Parse(dir.Name))
						.OrderByDescending(x => x))
					{
						var yearPath = Path.Combine(vsPath, yearInt.ToString());
						if (!Directory.Exists(yearPath))
							continue;

						string[] vsEditions = { "Enterprise", "Professional", "Community" };

						var visualStudioEditionDirectories = new DirectoryInfo(yearPath).GetDirectories();
						// Editions are tried in the listed order, so a year folder holding both
						// Enterprise and Community yields Enterprise only.
						var vsEdition = vsEditions.FirstOrDefault(vse => visualStudioEditionDirectories.Any(e => vse.Equals(e.Name)));
						if (vsEdition != null)
						{
							dirPath = Path.Combine(yearPath, vsEdition, @"Common7\IDE");

							if (!Directory.Exists(dirPath))
								continue;

							var devenvPath = Path.Combine(dirPath, "devenv.exe");
							if (!File.Exists(devenvPath))
								continue;

							var id = FileVersionInfo.GetVersionInfo(devenvPath).FileMajorPart + ".0";
							if (ideFolders.All(idef => !idef.FilePath.Equals(devenvPath, StringComparison.OrdinalIgnoreCase)))
								ideFolders.Add(new IdeFolder()
								{
									DirectoryPath = dirPath,
									FilePath = devenvPath,
									Version = id,
								});
						}
						else
						{
							dirPath = Path.Combine(yearPath, @"BuildTools\MSBuild\Current\Bin");

							if (!Directory.Exists(dirPath))
								continue;

							var msBuildPath = Path.Combine(dirPath, "MSBuild.exe");
							if (!File.Exists(msBuildPath))
								continue;

							var id = FileVersionInfo.GetVersionInfo(msBuildPath).FileMajorPart + ".0";
							if (ideFolders.All(idef => !idef.FilePath.Equals(msBuildPath, StringComparison.OrdinalIgnoreCase)))
								ideFolders.Add(new IdeFolder()
								{
									DirectoryPath = dirPath,
									FilePath = msBuildPath,
									Version = id,
								});
						}
					}
				}
			}

			AddIdeFolders(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Microsoft Visual Studio" });
			AddIdeFolders(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Microsoft Visual Studio", Environment.ExpandEnvironmentVariables(@"%ProgramW6432%") + @"\Microsoft Visual Studio" });

			// support for legacy Visual Studio 2015 C & E editions
			dirPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Microsoft Visual Studio 14.0\Common7\IDE";
			if (Directory.Exists(dirPath))
			{
				var devenvPath = Path.Combine(dirPath, "devenv.exe");
				if (File.Exists(devenvPath))
					ideFolders.Add(new IdeFolder() { DirectoryPath = dirPath, FilePath = devenvPath, Version = "14.0" });
			}

			// Versions are compared as strings: "17.0" sorts ahead of "16.0" and "14.0".
			return ideFolders.OrderByDescending(e => e.Version)
				.ToArray();
		}
		#endregion

		/// <summary>
		/// May return MSBuild.exe from a Build Tools entry; returns null, with a null version, when
		/// nothing is found.
		/// </summary>
		public static string FindDevEnvFilePath(out string versionMajorMinor)
		{
			versionMajorMinor = null;
			var ideFolder = GetIdeFolderPaths().FirstOrDefault();
			if (ideFolder == null) return null;

			versionMajorMinor = ideFolder.Version;
			return ideFolder.FilePath;
		}

		public static string FindMSBuildFilePath(out string versionMajorMinor, out string toolsVersion)
		{
			versionMajorMinor = null;
			toolsVersion = null;
			foreach (var ideFolder in GetIdeFolderPaths())
			{
				string visualStudioMsBuildFilePath = null;
				// Tests a path relative to the entry's folder and stores the full MSBuild.exe path
				// it tried, which the matching branch returns.
				bool ExistsIn(string path)
				{
					visualStudioMsBuildFilePath = Path.GetFullPath(Path.Combine(ideFolder.DirectoryPath, path, "MSBuild.exe"));
					return File.Exists(visualStudioMsBuildFilePath);
				}

				// For an IDE at <year>\Enterprise\Common7\IDE this probes
				// <year>\Enterprise\MSBuild\Current\Bin; for a Build Tools entry at
				// <year>\BuildTools\MSBuild\Current\Bin the next probe resolves back to that same
				// folder.
				if (ExistsIn(@"..\..\MSBuild\Current\Bin"))
				{
					toolsVersion = "Current";
					versionMajorMinor = ideFolder.Version;
					return visualStudioMsBuildFilePath;
				}
				else if (ExistsIn(@"..\..\Current\Bin"))
				{
					toolsVersion = "Current";
					versionMajorMinor = ideFolder.Version;
					return visualStudioMsBuildFilePath;
				}
				else if (ExistsIn($@"..\..\MSBuild\{ideFolder.Version}\Bin"))
				{
					toolsVersion = ideFolder.Version;
					versionMajorMinor = ideFolder.Version;
					return visualStudioMsBuildFilePath;
				}
			}
			return null;
		}

		public static string FindSqlPackageFilePath(out string version)
		{
			version = null;
			foreach (var ideFolder in GetIdeFolderPaths())
			{
				var sqlPackageFilePath = Path.Combine(Path.Combine(ideFolder.DirectoryPath, @"Extensions\Microsoft\SQLDB\DAC\140"), "sqlpackage.exe");
				if (File.Exists(sqlPackageFilePath))
				{
					version = ideFolder.Version;
					return sqlPackageFilePath;
				}
			}
			return null;
		}

		#region Load/FixSolutionBuildConfigurations

		public class VSSolution
		{
			public VSProjects CSProjects { get; set; }
		}

		public class VSProject
		{
			private string sdk;
			private bool? hasMultiTargetFrameworks;
			public VSProject(string filePath)
			{
				FilePath = filePath;
			}

			private void Initialize()
			{
				var content = File.ReadAllText(FilePath, Encoding.UTF8);
				// Takes the Sdk attribute only when it directly follows <Project with just
				// whitespace between: <Project Sdk="Microsoft.NET.Sdk"> gives Microsoft.NET.Sdk;
				// with no match the value is empty, not null.
				sdk = Regex.Match(content, @"<Project\s*?Sdk=""(?<SDK>.*?)""")?.Groups["SDK"].Value;
				// A <TargetFrameworks> element on one line marks multi-targeting; the singular
				// <TargetFramework> never matches.
				hasMultiTargetFrameworks = Regex.IsMatch(content, @"<TargetFrameworks>.*</TargetFrameworks>");
			}

			public string FilePath { get; set; }
			public bool HasMultiTargetFrameworks
			{
				get
				{
					// Initialize sets both fields, so reading either property loads the file once
					// for both.
					if (!hasMultiTargetFrameworks.HasValue)
						Initialize();
					return hasMultiTargetFrameworks.Value;
				}
			}
			public string SDK
			{
				get
				{
					if (sdk == null)
						Initialize();
					return sdk;
				}
			}
		}
		public class VSProjects : List<VSProject>
		{ }
		
		public static VSSolution LoadSolutionFile(string solutionFile)
		{
			var cSProjects = new VSProjects();
			var solutionDirectory = new FileInfo(solutionFile).Directory;
			foreach (var m in Regex.Matches(File.ReadAllText(solutionFile, Encoding.UTF8), @"\s"".*\.(csproj)"""))
			{
				// Example: Project("{…}") = "Name", "Sub\Name.csproj", "{…}" matches from the
				// space before "Name" through Name.csproj"; cutting at the first ", " and
				// stripping quotes and spaces leaves Sub\Name.csproj, which is joined to the
				// solution folder.
				var pp = ((Match)m).Value.Trim();
				pp = pp.Substring(pp.IndexOf(@", "));
				pp = pp.Substring(1);
				pp = pp.Replace("\"", string.Empty);
				pp = pp.Trim();
				var vsProject = new VSProject(Path.Combine(solutionDirectory.FullName, pp));
				cSProjects.Add(vsProject);
			}
			return new VSSolution() { CSProjects = cSProjects };
		}
		#endregion
	}
}
