/*
 * Collects the class generators for one database: connection, command, parameters and extensions
 * are always added in that order, then functions and procedures only when the database is non-null
 * and its GenFunctions or GenProcedures flag is set. Typed properties expose each generator;
 * Functions and Procedures stay null when skipped.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public class ClassGenerators:List<ClassGeneratorBase>
	{
		public ClassGenerators(Database database, CodeWriter codeWriter)
		{
			Connection = new ConnectionClassGenerator(database);
			Command = new CommandClassGenerator(database);
			Parameters = new ParametersClassGenerator(database);
			Extensions = new ExtensionsClassGenerator(database);
			AddRange(new List<ClassGeneratorBase>
			{
				Connection,
				Command,
				Parameters,
				Extensions,
			});

			if (database != null && database.GenFunctions)
			{
				// Both code-writer generators receive the same codeWriter.
				Functions = new FunctionsClassGenerator(database, codeWriter);
				Add(Functions);
			}
			if (database != null && database.GenProcedures)
			{
				Procedures = new ProceduresClassGenerator(database, codeWriter);
				Add(Procedures);
			}
		}
		public ConnectionClassGenerator Connection{get;private set;}
		public CommandClassGenerator Command{get;private set;}
		public ParametersClassGenerator Parameters{get;private set;}
		public ExtensionsClassGenerator Extensions{get;private set;}
		public FunctionsClassGenerator Functions{get;private set;}
		public ProceduresClassGenerator Procedures{get;private set;}
	}
}
