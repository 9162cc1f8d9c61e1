/*
 * Wraps the text already in a ScriptBuilder in an existence check, so the script runs only when an
 * object does or does not exist. The check is built in a new builder, and the original contents
 * are copied between BEGIN and END. The original builder is then cleared and refilled, so callers
 * keep using the same instance.
 */
using System;

namespace TalvaRel.Data.Database.Scripting
{
    static class ScriptBuilderExtensions
    {
        internal static void WrapInIfExist(this ScriptBuilder script, iDatabase.IDatabaseObject databaseObject, bool notExists)
        {
            WrapInIfExist(script, databaseObject.ObjectType, databaseObject.Schema, databaseObject.Name, notExists);
        }

        internal static void WrapInIfExist(this ScriptBuilder script, iDatabase.DatabaseObjectType objectType, string objectSchema, string objectName, bool notExists)
        {
            ScriptBuilder wrapper = new ScriptBuilder(script.BatchSeparator);
            string objectTypeForSql;
            // These are sys.objects type codes; the function case lists the scalar and
            // table-valued kinds, including the CLR ones. Any other object type throws here,
            // before the script has been touched.
            switch (objectType)
            {
                case iDatabase.DatabaseObjectType.Table: objectTypeForSql = "N'U'"; break;
                case iDatabase.DatabaseObjectType.View: objectTypeForSql = "N'V'"; break;
                case iDatabase.DatabaseObjectType.Procedure: objectTypeForSql = "N'P'"; break;
                case iDatabase.DatabaseObjectType.Function: objectTypeForSql = "N'FN', N'IF', N'TF', N'FS', N'FT'"; break;
                default: throw new NotImplementedException("Unsupported database object type '" + objectType.ToString() + "'.");
            }
            switch (objectType)
            {
                case iDatabase.DatabaseObjectType.Table:
                case iDatabase.DatabaseObjectType.Function:
                case iDatabase.DatabaseObjectType.Procedure:
                    // With notExists true the condition becomes "IF NOT EXISTS"; schema and object
                    // name go between square brackets as given.
                    wrapper.AppendFormat("IF {0}EXISTS (SELECT * FROM sys.objects WHERE object_id = object_id(N'[{1}].[{2}]') and type in ({3}))\r\n", notExists ? "NOT " : "", objectSchema, objectName, objectTypeForSql);
                    break;
                case iDatabase.DatabaseObjectType.View:
                    // Views are checked through sys.views, which needs no type filter.
                    wrapper.AppendFormat("IF {0}EXISTS (SELECT * FROM sys.views WHERE object_id = object_id(N'[{1}].[{2}]'))\r\n", notExists ? "NOT " : "", objectSchema, objectName);
                    break;
            }
            wrapper.Append("BEGIN\r\n");
            wrapper.Append(script);
            wrapper.Append("END\r\n");
            // Clearing and then appending the wrapper replaces the contents, so the wrapped text
            // ends up in the caller's builder.
            script.Remove(0, script.Length);
            script.Append(wrapper);
        }
    }
}
