/*
 * Builds the Connection class from its template, replacing each ConnectionName token with the
 * connection string name, or empty; cached after first read.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ConnectionClassGenerator : TemplateClassGeneratorBase
	{
		public ConnectionClassGenerator(Database database) : base(database, "Connection.cs") { }

		public override string Code
		{
			get
			{
				return code ?? (code = GenerateClassCode()
					.Replace("ConnectionName", database?.ConnectionStringName ?? string.Empty));
			}
		}
	}
}
