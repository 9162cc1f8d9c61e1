/*
 * Base for generators whose code comes from a CodeTemplate named "Database." plus the file name,
 * built with the access modifier and namespace. Code applies provider rewriting once and caches it
 * in the protected code field, which derived generators reuse for their own caching.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;
using System.Text;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
	public abstract class TemplateClassGeneratorBase : ClassGeneratorBase
	{
		protected readonly string templateFileName;
		public string TemplateFileName { get { return templateFileName; } }

		protected readonly CodeTemplate codeTemplate;
		protected string code;

		public TemplateClassGeneratorBase(Database database, string templateFileName) : base(database, templateFileName)
		{
			this.templateFileName = templateFileName;
			codeTemplate = new CodeTemplate($"Database.{templateFileName}", accessModifier, database?.NameSpace ?? string.Empty);
		}

		public override string Code
		{
			get { return code ?? (code = GenerateClassCode()); }
		}

		protected string GenerateClassCode()
		{
			return UpdateDataProvider(codeTemplate).ToString();
		}

		internal StringBuilder UpdateDataProvider(CodeTemplate codeTemplate)
		{
			return UpdateDataProvider(codeTemplate.Code);
		}
	}
}
