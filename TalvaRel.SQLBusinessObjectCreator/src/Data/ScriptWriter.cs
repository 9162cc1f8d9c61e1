/*
 * Each public Export method walks its list and hands ExportScript a folder name and a file suffix
 * for that kind of object. ExportScript builds the path, creates missing folders, removes any
 * existing file and writes the text. The output folder is set once in the constructor, and Dispose
 * only drops that reference, so every export must come before Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Writes the source text (HelpText) of each database object to
    /// Scripts\&lt;Kind&gt;\&lt;schema&gt;.&lt;name&gt;.&lt;kind&gt;.sql under the output folder, e.g.
    /// Scripts\Procedures\dbo.SelectByPage.proc.sql. Objects without text are skipped.
    /// </summary>
    public class ScriptWriter : IDisposable
    {
        private DirectoryInfo outputDirectory;

        public ScriptWriter(DirectoryInfo outputDirectory)
        {
            this.outputDirectory = outputDirectory;
        }

        public void ExportSchemas(List<Schema> schemas)
        {
            // Schemas have no owning schema, so null is passed and the file is just
            // "<name>.schema.sql".
            foreach (Schema schema in schemas)
                this.ExportScript("Schemas", null, schema.Name, "schema", schema.HelpText);
        }

        public void ExportTables(Tables tables)
        {
            foreach (Table table in tables)
                this.ExportScript("Tables", table.SchemaName, table.Name, "table", table.HelpText);
        }

        public void ExportViews(Tables views)
        {
            foreach (Table view in views)
                this.ExportScript("Views", view.SchemaName, view.Name, "view", view.HelpText);
        }

        public void ExportFunctions(Functions functions)
        {
            foreach (Function function in functions)
                this.ExportScript("Functions", function.Schema, function.Name, "func", function.HelpText);
        }

        public void ExportProcedures(Procedures procedures)
        {
            foreach (Procedure procedure in procedures)
                this.ExportScript("Procedures", procedure.Schema, procedure.Name, "proc", procedure.HelpText);
        }

        private void ExportScript(string folderName, string schemaName, string name, string kind, HelpText helpText)
        {
            // Also true for zero lines, since All over an empty array returns true, so a fresh
            // HelpText writes nothing.
            if (helpText == null || helpText.Lines.All(line => String.IsNullOrWhiteSpace(line)))
                return;

            // E.g. schema "dbo", name "Orders", kind "table" gives
            // Scripts\Tables\dbo.Orders.table.sql; an empty schema gives Orders.table.sql.
            var scriptFile = new FileInfo(Path.Combine(this.outputDirectory.FullName, "Scripts", folderName,
                (String.IsNullOrEmpty(schemaName) ? "" : schemaName + ".") + name + "." + kind + ".sql"));
            if (!scriptFile.Directory.Exists)
                scriptFile.Directory.Create();
            if (scriptFile.Exists)
            {
                // Attributes are reset first because FileInfo.Delete throws on a read-only file.
                scriptFile.Attributes = FileAttributes.Normal;
                scriptFile.Delete();
            }
            // A line break is added after the last line; Encoding.UTF8 writes a byte order mark at
            // the start.
            File.WriteAllText(scriptFile.FullName, helpText.ToString() + Environment.NewLine, Encoding.UTF8);
        }

        public void Dispose()
        {
            this.outputDirectory = null;
        }
    }
}
