/*
 * Writes AssemblyInfo.cs into a Properties folder beside the project file, creating the folder if
 * needed; the template is saved there, read back, its placeholders filled and the result written
 * over it.
 */
using System;
using System.IO;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class AssemblyInfoClassGenerator : TemplateClassGeneratorBase
	{
		private FileInfo csprojFile;
		private Guid guid;
		public AssemblyInfoClassGenerator(Data.Database database , FileInfo csprojFile, Guid guid) : base(database, "Properties.AssemblyInfo.cs")
		{
			this.csprojFile = csprojFile;
			this.guid = guid;
		}

		public FileInfo GenerateFile()
		{
			string replaced = null;
			var fi = new FileInfo(Path.Combine(csprojFile.DirectoryName, "Properties", "AssemblyInfo.cs"));
			if (!fi.Directory.Exists)
				fi.Directory.Create();

			fi = Resources.SaveToFile("Templates.Database.Properties.AssemblyInfo.cs", fi, true);
			using (var sr = fi.OpenText())
			{
				var today = DateTime.Today;
				// Version parts: 4, four-digit year, unpadded month plus two-digit day, then
				// two-digit year plus day of year.
				replaced = sr.ReadToEnd()
					.Replace("{GUID}", $"{guid}")
					.Replace("{namespace}", database.NameSpace + ".Database")
					.Replace("{version}", $"4.{today:yyyy}.{today:Mdd}.{today:yy}{today.DayOfYear}");
			}
			using (var sw = fi.CreateText())
			{
				sw.Write(replaced);
			}
			fi.Refresh();
			return fi;
		}
	}
}
