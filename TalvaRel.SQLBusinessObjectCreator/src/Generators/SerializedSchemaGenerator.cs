/*
 * Serializes the database schema through Xml.Serializer into Schema.sdo at the file
 * CreateExportFile supplies, returning the refreshed file.
 */
using System.IO;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class SerializedSchemaGenerator : FileWriterBase
	{
		Data.Database database;

		public SerializedSchemaGenerator(Data.Database database)
			: base("Schema.sdo")
		{
			this.database = database;
		}

		public FileInfo GenerateFile()
		{
			var fi = CreateExportFile();
			Xml.Serializer.Serialize(database.Schema, fi);
			fi.Refresh();
			return fi;
		}
	}
}
