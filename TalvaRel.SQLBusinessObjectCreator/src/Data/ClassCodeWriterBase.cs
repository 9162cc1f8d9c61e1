/*
 * Base for writers that pair a code template with the settings of an existing CodeWriter. Only the
 * five constructor settings are copied, so nullable types and the access modifier restart at
 * CodeWriter's starting values.
 */
namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public abstract class ClassCodeWriterBase : CodeWriter
    {
        protected CodeTemplate codeTemplate;

        public ClassCodeWriterBase(CodeTemplate codeTemplate, CodeWriter codeWriter)
            : base(codeWriter.DatabaseType, codeWriter.IncludeTableSchemaName, codeWriter.IncludeTableNameOnColumn,
                codeWriter.IncludeFunctionSchemaName, codeWriter.IncludeProcedureSchemaName)
        {
            this.codeTemplate = codeTemplate;
        }
    }
}
