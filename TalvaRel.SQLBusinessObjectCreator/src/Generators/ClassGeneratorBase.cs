/*
 * Base for generators that expose their source text through Code and write it to disk. The access
 * modifier falls back to Internal when no database is given. ExportCode() takes the target from
 * CreateExportFile, splits the code on newline characters and writes each line with trailing
 * whitespace trimmed, which also drops the carriage return of CRLF text.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public abstract class ClassGeneratorBase : FileWriterBase, IDisposable
	{
		protected readonly Database database;
		protected readonly AccessModifier accessModifier;

		public ClassGeneratorBase(Database database, string fileName) : base(fileName)
		{
			this.database = database;
			this.accessModifier = database?.AccessModifier ?? AccessModifier.Internal;
		}
		public abstract string Code { get; }

		protected StringBuilder UpdateDataProvider(StringBuilder code)
		{
			if (database != null && !(database.Provider is TalvaRel.Data.Provider.SqlDatabase))
			{
				code.Replace("SqlClient", "OleDb");
				code.Replace("SqlConnection", "OleDbConnection");
				code.Replace("SqlCommand", "OleDbCommand");
				code.Replace("SqlParameter", "OleDbParameter");
				code.Replace("SqlDataReader", "OleDbDataReader");
				code.Replace("SqlDataAdapter", "OleDbDataAdapter");
				// Replacements are case-sensitive, so the lower-case field name needs its own
				// rule; the final Sql rule catches the remaining names and cannot touch the OleDb
				// results above, which contain no "Sql".
				code.Replace("sqlConnection", "oleDbConnection");
				code.Replace("Sql", "OleDb");
			}
			return code;
		}

		protected FileInfo ExportCode(FileInfo csFile, string code)
		{
			return ExportCode(csFile, code.Split(new[] { '\n' }));
		}

		protected FileInfo ExportCode(FileInfo csFile, string[] lines)
		{
			StreamWriter streamWriter = null;
			try
			{
				streamWriter = new StreamWriter(csFile.FullName);

				foreach (var line in lines)
					streamWriter.WriteLine(line.TrimEnd());

				streamWriter.Flush();
				streamWriter.Close();
				streamWriter.Dispose();
				streamWriter = null;
			}
			catch
			{
				if (streamWriter != null)
				{
					streamWriter.Flush();
					streamWriter.Close();
					streamWriter.Dispose();
					streamWriter = null;
				}
			}
			csFile.Refresh();
			return csFile;
		}

		public FileInfo ExportCode()
		{
			return ExportCode(CreateExportFile(), Code);
		}
	}
}
