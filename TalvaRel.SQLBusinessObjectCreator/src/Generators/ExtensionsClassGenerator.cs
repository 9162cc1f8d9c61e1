/*
 * Generates the Extensions class from the Extensions.cs template, with only provider rewriting
 * applied.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ExtensionsClassGenerator : TemplateClassGeneratorBase
	{
		public ExtensionsClassGenerator(Database database) : base(database, "Extensions.cs") { }
	}
}
