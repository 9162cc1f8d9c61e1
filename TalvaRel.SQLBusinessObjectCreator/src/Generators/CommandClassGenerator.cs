/*
 * Generates the Command class from the Command.cs template, with only provider rewriting applied.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class CommandClassGenerator : TemplateClassGeneratorBase
	{
		public CommandClassGenerator(Database database) : base(database, "Command.cs") { }
	}
}
