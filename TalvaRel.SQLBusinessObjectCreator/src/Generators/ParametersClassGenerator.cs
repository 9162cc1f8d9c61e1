/*
 * Generates the Parameters class from the Parameters.cs template, with only provider rewriting
 * applied.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ParametersClassGenerator : TemplateClassGeneratorBase
	{
		public ParametersClassGenerator(Database database) : base(database, "Parameters.cs") { }
	}
}
