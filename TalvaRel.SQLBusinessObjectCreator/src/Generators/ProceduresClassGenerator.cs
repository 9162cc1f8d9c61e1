/*
 * Generates the Procedures class by handing the database's procedures to a
 * ProcedureClassCodeWriter built from the Procedures.cs template, then rewriting provider names;
 * the result is cached. Dispose releases that writer before the base disposes the CodeWriter.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ProceduresClassGenerator : CodeWriterClassGeneratorBase
	{
		ProcedureClassCodeWriter procedureClassCodeWriter;

		public ProceduresClassGenerator(Database database, CodeWriter codeWriter)
			: base(database, "Procedures.cs", codeWriter)
		{
			this.procedureClassCodeWriter = new ProcedureClassCodeWriter(codeTemplate, codeWriter);
		}

		public override string Code
		{
			get
			{
				return code ?? (code = UpdateDataProvider(procedureClassCodeWriter.Generate(database.Procedures))?.ToString());
			}
		}

		public override void Dispose()
		{
			if (procedureClassCodeWriter != null)
			{
				procedureClassCodeWriter.Dispose();
				procedureClassCodeWriter = null;
			}
			base.Dispose();
		}
	}
}
