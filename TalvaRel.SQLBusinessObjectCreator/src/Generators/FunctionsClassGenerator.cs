/*
 * Generates the Functions class by handing the database's functions to a FunctionClassCodeWriter
 * built from the Functions.cs template, then rewriting provider names; the result is cached.
 * Dispose releases that writer before the base disposes the CodeWriter.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class FunctionsClassGenerator : CodeWriterClassGeneratorBase
	{
		FunctionClassCodeWriter functionClassCodeWriter;

		public FunctionsClassGenerator(Database database, CodeWriter codeWriter)
			: base(database, "Functions.cs", codeWriter)
		{
			this.functionClassCodeWriter = new FunctionClassCodeWriter(codeTemplate, codeWriter);
		}

		public override string Code
		{
			get
			{
				return code ?? (code = UpdateDataProvider(functionClassCodeWriter.Generate(database.Functions))?.ToString());
			}
		}

		public override void Dispose()
		{
			if (functionClassCodeWriter != null)
			{
				functionClassCodeWriter.Dispose();
				functionClassCodeWriter = null;
			}
			base.Dispose();
		}
	}
}
