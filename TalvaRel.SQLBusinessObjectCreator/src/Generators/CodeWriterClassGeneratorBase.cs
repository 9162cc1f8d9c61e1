/*
 * Template generator that also holds a CodeWriter for derived classes to build code with, and
 * disposes it with itself when one was supplied.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public abstract class CodeWriterClassGeneratorBase : TemplateClassGeneratorBase
	{
		protected readonly CodeWriter codeWriter;

		public CodeWriterClassGeneratorBase(Database database, string templateFileName, CodeWriter codeWriter)
			: base(database, templateFileName)
		{
			this.codeWriter = codeWriter;
		}

		public override void Dispose()
		{
			if (codeWriter != null)
				codeWriter.Dispose();
		}
	}
}
