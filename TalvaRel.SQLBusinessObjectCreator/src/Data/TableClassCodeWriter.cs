/*
 * Generates the C# source text of a data-access class for one database table or view, described by
 * a Table and its Column objects. Small naming helpers turn that metadata into class, property,
 * field, SQL column and SQL parameter names, and Generate calls them again and again so that one
 * column is spelled the same way in every emitted signature, SQL string and parameter. Generate
 * builds a partial outer class holding a nested Entity class, a nested Entities list, static
 * wrappers, and instance methods that compose SQL text and run it through a Command. It may then
 * rename the template namespace, puts the class into the template's Code at the ClassArea marker,
 * and returns that builder.
 */
using System;
using System.Data;
using System.Text;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Declares no fields of its own. The settings it consults (includeTableSchemaName,
    /// includeTableNameOnColumn, includeProcedureSchemaName, databaseType) and the codeTemplate it
    /// writes into come from ClassCodeWriterBase. As a result, two writers with different settings
    /// produce differently qualified SQL and different namespaces for the same table.
    /// </summary>
    public class TableClassCodeWriter : ClassCodeWriterBase
    {
        /// <summary>
        /// Names the outer generated class and supplies the prefix of every nested type name built
        /// below. A table with a null Name falls back to _UnknownClass, so every such table
        /// produces a class of that same name. For a table whose safe name is Orders, toEntityType
        /// returns Orders.Entity and toEntityCollectionType returns Orders.Entities.
        /// </summary>
        internal static string toClassName(Table table)
        {
            return (table.Name != null ? CodeWriter.CSafe(table.Name) : "_UnknownClass");
        }

        /// <summary>
        /// Returns the constant Entity for every table. Generate compares each public property name
        /// against this value and renames a property that would clash with it, because a C# member
        /// may not share the name of its enclosing type.
        /// </summary>
        internal static string toEntityName(Table table)
        {
            return "Entity";
        }

        /// <summary>
        /// Qualified nested type name used in every emitted signature, field and object creation.
        /// The Entity statics, the Entities list and the outer instance methods therefore all refer
        /// to the same nested class through its outer class name.
        /// </summary>
        internal static string toEntityType(Table table)
        {
            return toClassName(table) + "." + toEntityName(table);
        }

        /// <summary>
        /// Maps the column's DbType to the C# type name emitted for fields, properties and
        /// parameters; a column with a null Name becomes Object. The exact spelling matters further
        /// down, where Generate matches the identity column's result against Int16, int, Int32,
        /// long and Int64 to choose the SQL cast used when reading back a new identity value.
        /// </summary>
        internal string toCSharpDataType(Column column)
        {
            return column.Name != null ? CodeWriter.toCSharpDataType(column.DbType) : "Object";
        }

        /// <summary>
        /// Convenience constructor. It creates a CodeTemplate for the template name
        /// Database.Tables.BusinessObjectClass.cs, using the access modifier carried by codeWriter
        /// and the given default namespace, then chains to the constructor that takes a ready
        /// template.
        /// </summary>
        public TableClassCodeWriter(string defaultNameSpace, CodeWriter codeWriter)
            : this(new CodeTemplate("Database.Tables.BusinessObjectClass.cs", codeWriter.AccessModifier, defaultNameSpace), codeWriter) { }

        /// <summary>
        /// Hands the template and writer to the base class. Generate later reads the template's
        /// AccessModifier and NameSpace, may rename its namespace, and writes the finished class
        /// into its Code.
        /// </summary>
        public TableClassCodeWriter(CodeTemplate codeTemplate, CodeWriter codeWriter)
            : base(codeTemplate, codeWriter) { }

        /// <summary>
        /// Produces the SQL text naming the table, used inside emitted SQL string literals and in
        /// emitted doc comments. The null-Name fallback contains quote characters. Once it is
        /// placed inside an emitted literal such as the from clause, it ends that literal,
        /// concatenates an identifier named unknownTable, and starts a new literal.
        /// </summary>
        private string toSqlExpressionTableName(Table table)
        {
            string result = "[\"+unknownTable+\"]";
            // Quoted forms come from the Table object. The schema part is added only when
            // includeTableSchemaName is true, so the same table yields either QuotedName alone or
            // QuotedSchemaName, a dot and QuotedName. That choice flows into every emitted SQL
            // statement and summary.
            if (table.Name != null)
                result = (includeTableSchemaName == true ? table.QuotedSchemaName + "." : String.Empty) + table.QuotedName;
            return result;
        }
        private string toSqlExpressionColumnName(Table table, Column column) { return this.toSqlExpressionColumnName(table, column, false); }
        /// <summary>
        /// Builds the SQL reference to a column, prefixed with the table expression and a dot when
        /// includeTableNameOnColumn is set. With both flags on, a column of a schema-qualified
        /// table comes out as schema, table and column joined by dots. The primaryKey flag only
        /// matters for a column with no Name: it picks the unknownPrimaryKeyColumnName placeholder
        /// over unknownColumnName, both built in the same literal-splicing way as the table
        /// placeholder.
        /// </summary>
        private string toSqlExpressionColumnName(Table table, Column column, bool primaryKey)
        {
            string result;
            if (column.Name != null)
                result = (includeTableNameOnColumn == true ? this.toSqlExpressionTableName(table) + "." : String.Empty) + column.QuotedName;
            else if (primaryKey)
                result = (includeTableNameOnColumn == true ? this.toSqlExpressionTableName(table) + "." : String.Empty) + "[\"+unknownPrimaryKeyColumnName+\"]";
            else
                result = (includeTableNameOnColumn == true ? this.toSqlExpressionTableName(table) + "." : String.Empty) + "[\"+unknownColumnName+\"]";
            return result;
        }

        /// <summary>
        /// Parameter name for the key arguments of the emitted Get, Delete, IndexOf and Contains
        /// methods. For a named column it returns exactly what toLocalPropertyName returns, and the
        /// emitted IndexOf body refers to its argument through toLocalPropertyName. The two helpers
        /// must therefore keep producing identical text for named columns.
        /// </summary>
        private string toMethodParameterName(Column column) { return (column.Name != null ? CodeWriter.CSafe(column.Name) : "unknownParameter"); }

        /// <summary>
        /// Renders a column as a DDL-like fragment for doc comments. If SqlType is nvarchar and
        /// MaxLength is 50, the type part is nvarchar(50). A decimal with precision 18 and scale 2
        /// gives decimal(18,2), and an identity int gives int IDENTITY. Lengths and precisions are
        /// strings, so an empty string counts as absent. A column with a null Name throws, and
        /// because Generate always builds the entity summary through this method, any unnamed
        /// column stops generation.
        /// </summary>
        private string toColumnConstraintInfo(Table table, Column column)
        {
            if (column.Name != null)
            {
                // MaxLength is tested before NumericPrecision, so a column carrying both gets the
                // length form and its precision and scale are not shown.
                if (!String.IsNullOrEmpty(column.MaxLength))
                    return column.QuotedName + " " + column.SqlType + "(" + column.MaxLength + ")" + (column.IsIdentity == true ? " IDENTITY" : String.Empty);
                else if (!String.IsNullOrEmpty(column.NumericPrecision))
                    return column.QuotedName + " " + column.SqlType + "(" + column.NumericPrecision + "," + column.NumericScale + ")" + (column.IsIdentity == true ? " IDENTITY" : String.Empty);
                else
                    return column.QuotedName + " " + column.SqlType + (column.IsIdentity == true ? " IDENTITY" : String.Empty);
            }
            else
                throw new Exception("Error occurred in toSqlScriptColumnText(table,column);");
        }

        /// <summary>
        /// Joins the SQL expressions of all columns with bare commas and no spaces; addColumn
        /// suppresses the separator before the first one. For columns Id and Name without table
        /// prefixes, the result is their two quoted names separated by one comma. An empty column
        /// list yields an empty string. The result is the emitted default SelectExpression and the
        /// fallback column list of the emitted Select, SelectOne and SelectTop when no select
        /// expression is given.
        /// </summary>
        private string toSqlSelectExpression(Table table)
        {
            bool addColumn = true;
            StringBuilder selectExpression = new StringBuilder();
            foreach (Column column in table.Columns)
            {
                if (addColumn)
                {
                    addColumn = false;
                    selectExpression.Append(toSqlExpressionColumnName(table, column));
                }
                else
                    selectExpression.Append("," + toSqlExpressionColumnName(table, column));
            }
            return selectExpression.ToString();
        }

        private string toSqlParameterName(Table table, Column column) { return toSqlParameterName(table, column, false); }
        private string toSqlParameterName(Table table, Column column, bool primaryKey)
        {
            // Fallback for a column that has no Name and is neither an identity column nor
            // requested as a key.
            string result = "@unknownParameter";
            if (column.Name != null)
            {
                // Identity is tested before the key count, so an identity column that is also one
                // of several primary keys is still bound as @identityKey. Other keys of a
                // composite key get @primaryKey plus their OrdinalPosition, e.g. keys at ordinals
                // 1 and 3 give @primaryKey1 and @primaryKey3. A single key gets plain @primaryKey.
                if (primaryKey)
                {
                    if (column.IsIdentity)
                        result = "@identityKey";
                    else if (table.PrimaryKeys.Count > 1)
                        result = "@primaryKey" + column.OrdinalPosition.ToString();
                    else
                        result = "@primaryKey";
                }
                else
                    result = "@" + this.toPublicPropertyName(column);
            }
            else if (column.IsIdentity)
                result = "@identityKey";
            else if (primaryKey)
                result = "@primaryKey";
            return result;
        }

        /// <summary>
        /// Returns the raw column Name rather than its CSafe form. A null Name gets a splicing
        /// placeholder in the same style as the SQL placeholders above.
        /// </summary>
        private string toDataReaderColumnName(Column column) { return (column.Name != null ? column.Name : "\"+unknownColumn+\""); }

        /// <summary>
        /// Builds the doc block placed above the outer class. Help text lines, if any, come first
        /// inside a CDATA section. A summary follows that names the table, gives its SQL expression
        /// and lists every quoted column between braces.
        /// </summary>
        private string toSummaryDescription(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            // All three checks are needed because a null HelpText, a null Lines array or an empty
            // array each mean there is no help text; any of them skips the CDATA section entirely.
            if (table.HelpText != null && table.HelpText.Lines != null && table.HelpText.Lines.Length > 0)
            {
                result.Append(indent + "/// <![CDATA[\n");
                foreach (string s in table.HelpText.Lines)
                {
                    // Each help line becomes its own doc comment line. Trailing whitespace is
                    // trimmed, but leading indentation inside the help text is kept.
                    result.Append(indent + "/// " + s.TrimEnd() + "\n");
                }
                result.Append(indent + "/// ]]>\n");
            }
            result.Append(indent + "/// <summary>\n");
            // The schema prefix appears only when includeTableSchemaName is set and the schema
            // name is non-empty. Unlike the next line, this text uses the raw, unquoted schema and
            // table names.
            result.Append(indent + "/// Class that provides data access to " + (includeTableSchemaName == true && !String.IsNullOrEmpty(table.SchemaName) ? table.SchemaName + "." : "") + table.Name + " \n");
            result.Append(indent + "/// " + toSqlExpressionTableName(table) + "\n");
            result.Append(indent + "/// {\n");
            foreach (Column column in table.Columns)
            {
                // Separator rule shared by the summary builders: a column gets a trailing comma
                // when its OrdinalPosition is below the column count. With ordinals 1, 2 and 3 in
                // a three-column table, only the third line ends without one. The rule relies on
                // ordinals running from 1 to Count in list order.
                result.Append(indent + "///  " + column.QuotedName + (column.OrdinalPosition < table.Columns.Count ? ", \n" : " \n"));
            }
            result.Append(indent + "/// }\n");
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        /// <summary>
        /// Doc block for the nested Entity class. It starts with a line giving the table expression
        /// and the column count, then lists each column through toColumnConstraintInfo. That
        /// per-column call is where an unnamed column makes generation throw.
        /// </summary>
        private string toSummaryDescriptionForEntity(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            result.Append(indent + "/// <summary>\n");
            result.Append(indent + "/// An Entity for " + this.toSqlExpressionTableName(table) + " with " + table.Columns.Count.ToString() + " columns.\n");
            foreach (Column column in table.Columns)
            {
                result.Append(indent + "///  " + this.toColumnConstraintInfo(table, column) + (column.OrdinalPosition < table.Columns.Count ? ", \n" : " \n"));
            }
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        /// <summary>
        /// Doc block for the emitted SelectExpression property. It lists every column's SQL
        /// expression, separated by the ordinal-based comma rule.
        /// </summary>
        private string toSummaryDescriptionForSelectExpression(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            result.Append(indent + "/// <summary>\n");
            result.Append(indent + "/// Gets or Sets the SelectExpression used when calling the Select() function. \n");
            foreach (Column column in table.Columns)
            {
                result.Append(indent + "///  " + this.toSqlExpressionColumnName(table, column) + (column.OrdinalPosition < table.Columns.Count ? ", \n" : " \n"));
            }
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        /// <summary>
        /// Doc block for the emitted JoinExpression property. Tables with foreign keys list only
        /// the foreign key columns. Other tables list every column.
        /// </summary>
        private string toSummaryDescriptionForJoinExpression(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            result.Append(indent + "/// <summary>\n");
            result.Append(indent + "/// Gets or Sets the JoinExpression used when calling the Select() function. \n");
            if (table.HasForeignKeys)
            {
                Column column;
                for (int i = 0; i < table.ForeignKeys.Count; i++)
                {
                    column = table.ForeignKeys[i];
                    // The last-item test here uses the loop index, because the ordinals of a
                    // foreign key subset need not run from 1 to its count. With three foreign
                    // keys, i equal to 0 and 1 get a comma and i equal to 2 does not.
                    result.Append(indent + "///  " + this.toSqlExpressionColumnName(table, column) + (i < table.ForeignKeys.Count - 1 ? ", \n" : " \n"));
                }
            }
            else
            {
                foreach (Column column in table.Columns)
                {
                    result.Append(indent + "///  " + this.toSqlExpressionColumnName(table, column) + (column.OrdinalPosition < table.Columns.Count ? ", \n" : " \n"));
                }
            }
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        private string toSummaryDescriptionForFilterExpression(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            result.Append(indent + "/// <summary>\n");
            result.Append(indent + "/// Gets or Sets the FilterExpression used when calling the Select() function. \n");
            foreach (Column column in table.Columns)
            {
                // The separator here is and rather than a comma, again chosen by ordinal, so for
                // ordinals 1 to 3 the first two lines end with and.
                result.Append(indent + "///  " + this.toSqlExpressionColumnName(table, column) + "=" + this.toSqlParameterName(table, column) + (column.OrdinalPosition < table.Columns.Count ? " and \n" : " \n"));
            }
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        /// <summary>
        /// Doc block for the emitted SortExpression property, listing every column expression with
        /// the ordinal-based comma rule.
        /// </summary>
        private string toSummaryDescriptionForSortExpression(Table table, string indent)
        {
            StringBuilder result = new StringBuilder();
            result.Append(indent + "/// <summary>\n");
            result.Append(indent + "/// Gets or Sets the SortExpression used when calling the Select() function. \n");
            foreach (Column column in table.Columns)
            {
                result.Append(indent + "///  " + this.toSqlExpressionColumnName(table, column) + (column.OrdinalPosition < table.Columns.Count ? ", \n" : " \n"));
            }
            result.Append(indent + "/// </summary>\n");
            return result.ToString();
        }

        private string toParameterDescriptions(Table table, string indent) { return toParameterDescriptions(table, indent, false); }
        /// <summary>
        /// Emits one param doc tag per column, named with toLocalPropertyName so the tags match the
        /// emitted parameter lists. Insert overloads pass true because their signatures omit the
        /// identity column. Update overloads and the Entity value constructor pass false because
        /// they take every column.
        /// </summary>
        private string toParameterDescriptions(Table table, string indent, bool excludeIndetityColumn)
        {
            StringBuilder result = new StringBuilder();
            foreach (Column column in table.Columns)
            {
                // The two branches together reduce to one rule: include the column unless it is
                // the identity column and exclusion was requested.
                if (column.IsIdentity && !excludeIndetityColumn)
                    result.Append(indent + "/// <param name=\"" + toLocalPropertyName(column) + "\">" + toColumnConstraintInfo(table, column) + "</param>\n");
                else if (!column.IsIdentity)
                    result.Append(indent + "/// <param name=\"" + toLocalPropertyName(column) + "\">" + toColumnConstraintInfo(table, column) + "</param>\n");
            }
            return result.ToString();
        }

        /// <summary>
        /// Wraps an expression, the indexer setters' value, in the conversion that CodeWriter
        /// supplies for the column's DbType. An object read from a reader, a DataRow or an XML
        /// attribute is therefore turned into the field's type before it is stored. Unnamed columns
        /// get the expression unchanged.
        /// </summary>
        private string toCSharpConvertDataType(Column column, string varName)
        {
            return column.Name != null ? CodeWriter.toCSharpConvertDataType(column.DbType, varName) : varName;
        }

        /// <summary>
        /// Turns a SQL column default into the C# expression placed in a DefaultValue attribute.
        /// Returns an empty string when the column has no default; Generate only calls it for
        /// non-empty defaults.
        /// </summary>
        private string toCSharpDefaultValue(Column column)
        {

            if (column.DefaultValue != null)
            {
                string defaultValue = column.DefaultValue;
                // Strips matching outer parentheses one layer per pass: ((0)) becomes (0) and then
                // 0. ('abc') becomes 'abc', which no longer starts with a parenthesis, so the loop
                // stops there.
                while (defaultValue.StartsWith("(") && defaultValue.EndsWith(")"))
                {
                    // Substring from 1 with length minus 2 removes exactly one character from each
                    // end per pass.
                    defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
                }
                // Numeric and Boolean types emit the stripped text as is, so ((1)) on a Boolean
                // column gives 1. String-like types, Guid, Object, Single and Xml wrap the text in
                // double quotes, so ('abc') on a varchar column gives a C# string containing 'abc'
                // with the single quotes kept.
                switch (column.DbType)
                {
                    case DbType.AnsiString:
                    case DbType.AnsiStringFixedLength:
                        return "\"" + defaultValue + "\"";
                    case DbType.Boolean:
                        return "" + defaultValue;
                    case DbType.Date:
                    case DbType.DateTime:
                    case DbType.DateTime2:
                        // For date and time types only the exact stripped text getdate() is
                        // recognised and turned into a typeof expression; any other default is
                        // emitted quoted. ((getdate())) qualifies after stripping, but GETDATE()
                        // in capitals does not, because string equality in C# is ordinal and
                        // case-sensitive.
                        return defaultValue == "getdate()" ? "typeof(DateTime)" : "\"" + defaultValue + "\"";
                    case DbType.Time:
                        return defaultValue == "getdate()" ? "typeof(TimeTime)" : "\"" + defaultValue + "\"";
                    case DbType.Decimal:
                        return "" + defaultValue;
                    case DbType.Guid:
                        return "\"" + defaultValue + "\"";
                    case DbType.Double:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.Int64:
                        return "" + defaultValue;
                    case DbType.Object:
                        return "\"" + defaultValue + "\"";
                    case DbType.SByte:
                        return "" + defaultValue;
                    case DbType.Single:
                    case DbType.String:
                    case DbType.StringFixedLength:
                        return "\"" + defaultValue + "\"";
                    case DbType.UInt16:
                    case DbType.UInt32:
                    case DbType.UInt64:
                    case DbType.VarNumeric:
                        return "" + defaultValue;
                    case DbType.Xml:
                        return "\"" + defaultValue + "\"";
                    default:
                        // Any DbType without a case, such as Binary, Byte or Currency, stops
                        // generation. The exception names the column, its DbType and the
                        // unstripped SQL default.
                        throw new Exception("Unable to get Default Value for column " + column.Name + " of type " + column.DbType.ToString() + " with a default SQL value of " + column.DefaultValue);
                }
            }
            else
                return String.Empty;
        }

        private string toPublicPropertyName(Column column) { return this.toPublicPropertyName(column, false); }
        /// <summary>
        /// Public property name: CSafe of the column Name, or UnknowPrimaryKey or UnknownProperty
        /// for an unnamed column depending on primaryKey. The same text is the extra case label in
        /// the emitted string indexer and the key in the emitted entity lookups. Insert and Update
        /// can therefore find values by either the raw or the safe name.
        /// </summary>
        private string toPublicPropertyName(Column column, bool primaryKey)
        {
            return (column.Name != null ? CodeWriter.CSafe(column.Name) : primaryKey == true ? "UnknowPrimaryKey" : "UnknownProperty");
        }

        /// <summary>
        /// Fixed name of the nested list class. Combined with the class name it gives, for example,
        /// Orders.Entities.
        /// </summary>
        private string toEntityCollectionName(Table table) { return "Entities"; }
        private string toEntityCollectionType(Table table) { return toClassName(table) + "." + toEntityCollectionName(table); }

        /// <summary>
        /// Backing field name: an underscore before the safe name. The emitted indexers,
        /// constructors, finalizer and identity ToString use these fields directly instead of going
        /// through the properties.
        /// </summary>
        private string toPrivatePropertyName(Column column) { return (column.Name != null ? "_" + CodeWriter.CSafe(column.Name) : "_UnknownProperty"); }
        /// <summary>
        /// Name used for method parameters and constructor arguments that carry one column's value,
        /// and for the param doc tags that describe them.
        /// </summary>
        private string toLocalPropertyName(Column column) { return (column.Name != null ? CodeWriter.CSafe(column.Name) : "unknownProperty"); }

        /// <summary>
        /// Writes the whole generated class. enablePaging adds the SelectByPage and paged
        /// SelectCount overloads, and together with a SqlClient databaseType it adds the
        /// SelectByPageCommandType property. Views, meaning any Type other than EntityType.Table,
        /// get no insert, update or delete members. Key-based members appear only when an identity
        /// column or primary keys exist, and the identity column takes precedence whenever both
        /// exist.
        /// </summary>
        public StringBuilder Generate(Table table, bool enablePaging)
        {
            // Reused as a first-item marker for each separated list below: true means nothing has
            // been written yet, so no separator is needed. It is reset to true before each list
            // and set false after the first item; without the reset, the next list would start
            // with a separator.
            bool addComma = true;
            StringBuilder code = new StringBuilder("");

            #region Key
            // Key fragments are built once and reused by the Update, Delete, Get, IndexOf and
            // Contains sections. For primary keys OrderId and LineNo, both mapped to int, they
            // become: the quoted column list OrderId,LineNo; the signature int OrderId, int
            // LineNo; the argument list OrderId, LineNo; and the entity access list
            // entity.OrderId, entity.LineNo.
            StringBuilder dynamicPrimaryKeySqlSelectExpression = new StringBuilder();
            StringBuilder dynamicPrimaryKeyParameters = new StringBuilder();
            StringBuilder dynamicPrimaryKeyParameterNameDescriptions = new StringBuilder();
            StringBuilder dynamicPrimaryKeyParameterValues = new StringBuilder();
            StringBuilder dynamicPrimaryKeyPropertyNameDescriptions = new StringBuilder();
            if (table.HasPrimaryKeys)
            {
                // Loop index i drives the separators. The first key gets none; later keys get a
                // comma in the SQL list and a comma plus space in the C# lists. The fragments keep
                // PrimaryKeys order, so emitted signatures and calls agree on argument order.
                for (int i = 0; i < table.PrimaryKeys.Count; i++)
                {
                    // Sql Select Expressions
                    dynamicPrimaryKeySqlSelectExpression.Append((i == 0 ? "" : ",") + toSqlExpressionColumnName(table, table.PrimaryKeys[i], true));

                    // Parameters for use in method calls.
                    dynamicPrimaryKeyParameters.Append((i == 0 ? "" : ", ") + toCSharpDataType(table.PrimaryKeys[i]) + " " + toMethodParameterName(table.PrimaryKeys[i]));
                    // Unlike the other fragments, each param tag starts with the format item {0}.
                    // Callers emit it through AppendFormat with an indent string, so the same text
                    // serves the different indentation levels of the nested and outer classes.
                    dynamicPrimaryKeyParameterNameDescriptions.Append("{0}/// <param name=\"" + toMethodParameterName(table.PrimaryKeys[i]) + "\">" + toColumnConstraintInfo(table, table.PrimaryKeys[i]) + "</param>\n");
                    dynamicPrimaryKeyParameterValues.Append((i == 0 ? "" : ", ") + toMethodParameterName(table.PrimaryKeys[i]));
                    // Built with primaryKey true, so an unnamed key becomes UnknowPrimaryKey. The
                    // emitted Delete(entity) passes this list to the key-based Delete.
                    dynamicPrimaryKeyPropertyNameDescriptions.Append((i == 0 ? "" : ", ") + "entity." + toPublicPropertyName(table.PrimaryKeys[i], true));
                }
            }
            #endregion Key

            // Outer class header: the help-text and column summary, a DataObject attribute whose
            // argument is true (true.ToString().ToLower() yields true), and a partial class
            // implementing Interface.IBusinessObject over the nested Entity and Entities types.
            code.Append(toSummaryDescription(table, "    "));
            code.Append("    [DataObject(" + (true.ToString().ToLower()) + ")]\n");
            code.Append("    " + CodeWriter.toAccessModifier(codeTemplate.AccessModifier) + " partial class " + toClassName(table) + " : Interface.IBusinessObject<" + toEntityType(table) + ", " + toEntityCollectionType(table) + ">\n");
            code.Append("    {\n");
            // Region labels use the AccessModifier value's ToString, while declarations go through
            // CodeWriter.toAccessModifier, so label and keyword text can differ.
            code.Append("       #region " + codeTemplate.AccessModifier.ToString() + " Class " + toEntityName(table) + "\n");
            code.Append(toSummaryDescriptionForEntity(table, "       "));
            // The nested Entity class carries a TypeConverter attribute naming
            // Bindings.PropertyConverter and implements Interface.IEntity.
            code.Append("       [TypeConverter(typeof(Bindings.PropertyConverter))]\n");
            code.Append("       " + CodeWriter.toAccessModifier(codeTemplate.AccessModifier) + " class " + toEntityName(table) + " : Interface.IEntity\n");
            code.Append("       {\n");
            code.Append("           #region Static Properties\n");
            // The static metadata properties return literals fixed at generation time. Schema and
            // table names are copied between quotes as they are, and each name array lists raw
            // column names in Columns, PrimaryKeys or ForeignKeys order.
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Schema Name.", "           "));
            code.Append("           public static string TableSchema\n");
            code.Append("           {\n");
            code.Append("               get { return \"" + table.SchemaName + "\"; }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Name.", "           "));
            code.Append("           public static string TableName\n");
            code.Append("           {\n");
            code.Append("               get { return \"" + table.Name + "\"; }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Column Names.", "           "));
            code.Append("           public static string[] TableColumns\n");
            code.Append("           {\n");
            code.Append("               get\n");
            code.Append("               {\n");
            code.Append("                   return new string[]\n");
            code.Append("                   {\n");
            // A comma follows every element except the last, decided by index. An empty Columns
            // list emits an empty array initializer.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                code.Append("                       \"" + table.Columns[i].Name + "\"" + (i < table.Columns.Count - 1 ? "," : "") + "\n");
            }
            code.Append("                   };\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Identity Key Column Name.", "           "));
            code.Append("           public static string TableIdentityKey\n");
            code.Append("           {\n");
            // With no identity column the concatenation sees null, which C# string concatenation
            // treats as empty. The emitted getter therefore returns an empty string rather than
            // null.
            code.Append("               get { return \"" + (table.IdentityColumn != null ? table.IdentityColumn.Name : null) + "\"; }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Primary Key Column Names.", "           "));
            code.Append("           public static string[] TablePrimaryKeys\n");
            code.Append("           {\n");
            code.Append("               get\n");
            code.Append("               {\n");
            code.Append("                   return new string[]\n");
            code.Append("                   {\n");
            // Primary key names follow PrimaryKeys order, which is also the order of key arguments
            // in the emitted key-based methods. A table without keys gets an empty array.
            for (int i = 0; i < table.PrimaryKeys.Count; i++)
            {
                code.Append("                       \"" + table.PrimaryKeys[i].Name + "\"" + (i < table.PrimaryKeys.Count - 1 ? "," : "") + "\n");
            }
            code.Append("                   };\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Foreign Key Column Names.", "           "));
            code.Append("           public static string[] TableForeignKeys\n");
            code.Append("           {\n");
            code.Append("               get\n");
            code.Append("               {\n");
            code.Append("                   return new string[]\n");
            code.Append("                   {\n");
            for (int i = 0; i < table.ForeignKeys.Count; i++)
            {
                code.Append("                       \"" + table.ForeignKeys[i].Name + "\"" + (i < table.ForeignKeys.Count - 1 ? "," : "") + "\n");
            }
            code.Append("                   };\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append("           #endregion Static Members\n");
            code.Append("\n");
            // Static members on Entity. Each creates a short-lived outer class instance inside a
            // using block, calls the matching instance method and returns its result, so the
            // emitted Dispose releases that instance's Command when the call ends.
            code.Append("           #region Static Members\n");
            // Insert, Update and Delete statics exist only for EntityType.Table. Views go straight
            // to the Get and Select members.
            if (table.Type == EntityType.Table)
            {
                #region Insert Record Overload
                // The summary wording depends on whether an identity column exists, since only
                // then does the emitted instance Insert write the new key back into the returned
                // entity.
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned.", "           "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table), "           "));

                // Param tags exclude the identity column here to match the Insert signature built
                // next.
                code.Append(toParameterDescriptions(table, "           ", true));
                code.Append("           public static " + toEntityType(table) + " Insert(");
                addComma = true;
                // The signature lists every non-identity column in Columns order, without the
                // identity value the database generates. addComma here means no parameter has been
                // written yet.
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                    {
                        code.Append((addComma ? "" : ", ") + toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                        addComma = false;
                    }
                }
                code.Append(")\n");
                code.Append("           {\n");
                code.Append("               " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                // Copies each argument into the matching property, skipping the identity column to
                // match the signature above.
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                        code.Append("               entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                }
                // The using statement disposes the temporary outer instance, and with it its
                // Command, as soon as the insert returns.
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                code.Append("                   entity = tbl.Insert(entity);\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Insert Record Overload

                #region Insert Entity Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned.", "           "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table), "           "));
                code.Append("           /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");
                // The entity overload forwards to the instance Insert, which returns the same
                // entity object, carrying the new identity value when the table has one.
                code.Append("           public static " + toEntityType(table) + " Insert(" + toEntityType(table) + " entity)\n");
                code.Append("           {\n");
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                code.Append("                   entity = tbl.Insert(entity);\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Insert Entity Overload

                code.Append("\n");
                #region Update Record Overload
                // Both static Update overloads are emitted whatever keys exist. The summary names
                // the identity column, lists the primary keys, or states that no key is defined.
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "           "));
                else if (table.HasPrimaryKeys)
                    code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary keys {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "           "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Update will not be performed, no Identity key or Primary Keys defined!", "           "));
                code.Append("           /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");
                code.Append("           public static " + toEntityType(table) + " Update(" + toEntityType(table) + " entity)\n");
                code.Append("           {\n");
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                code.Append("                   entity = tbl.Update(entity);\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Update Record Overload

                #region Update Entity Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "           "));
                else if (table.HasPrimaryKeys)
                    code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary keys {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "           "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Update will not be performed, no Identity key or Primary Keys defined!", "           "));
                code.Append(toParameterDescriptions(table, "           "));
                code.Append("           public static " + toEntityType(table) + " Update(");
                // This Update takes every column including the identity, because the emitted
                // instance Update reads the identity or key values from the entity to build its
                // where clause.
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    code.Append(toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                    if (i < table.Columns.Count - 1)
                        code.Append(", ");
                }
                code.Append(")\n");
                code.Append("           {\n");
                // Every property, identity included, is copied from the arguments before
                // forwarding.
                code.Append("               " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    code.Append("               entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                }
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                code.Append("                   entity = tbl.Update(entity);\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Update Entity Overload

                // Static Delete needs a key to find the row. The identity column wins when both
                // kinds of key exist, and the composite form takes one argument per primary key in
                // PrimaryKeys order.
                if (table.HasIdentityColumn || table.HasPrimaryKeys)
                {
                    code.Append("\n");
                    #region Delete Record Overload
                    if (table.HasIdentityColumn)
                    {
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "           "));
                        code.Append("           /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                        code.Append("           public static void Delete(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                    }
                    else if (table.HasPrimaryKeys)
                    {
                        // This summary and several outer-class summaries use the one-argument
                        // CodeWriter.toSummaryDescription. Their indentation is whatever that
                        // overload applies, not the explicit indent passed elsewhere.
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                        code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "           ");
                        code.Append("           public static void Delete(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                    }
                    code.Append("           {\n");
                    code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                    code.Append("               {\n");
                    // The body mirrors the signature choice above: the identity argument, or the
                    // comma-separated key arguments in PrimaryKeys order.
                    if (table.HasIdentityColumn)
                        code.Append("                   tbl.Delete(" + toMethodParameterName(table.IdentityColumn) + ");\n");
                    else if (table.HasPrimaryKeys)
                        code.Append("                   tbl.Delete(" + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                    code.Append("               }\n");
                    code.Append("           }\n");
                    #endregion Delete Record Overload
                    code.Append("\n");
                }
            }
            // Get statics are not limited to tables, so a view whose metadata reports an identity
            // column or primary keys gets them too. The entity they return stays valid after the
            // using block, even though Dispose clears the instance's list.
            if (table.HasIdentityColumn || table.HasPrimaryKeys)
            {
                #region Get Record Overload
                if (table.HasIdentityColumn)
                {
                    // Identity branch: one argument typed by toCSharpDataType and named by
                    // toMethodParameterName. The same name is reused in the call below, so
                    // declaration and use agree.
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "           "));
                    code.Append("           /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("           public static " + toEntityType(table) + " Get(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "           "));
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "           ");
                    code.Append("           public static " + toEntityType(table) + " Get(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("           {\n");
                // The local is declared without a value. Exactly one assignment line is emitted
                // below, because this block is only entered when an identity column or primary
                // keys exist, so the generated local is definitely assigned.
                code.Append("               " + toEntityType(table) + " entity;\n");
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                if (table.HasIdentityColumn)
                    code.Append("                   entity = tbl.Get(" + toMethodParameterName(table.IdentityColumn) + ");\n");
                else if (table.HasPrimaryKeys)
                    code.Append("                   entity = tbl.Get(" + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Get Record Entity Overload

                #region Get Select Record Overload
                // Same lookup with a caller-chosen select expression, forwarded to the instance
                // Get, which places it after select.
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "           "));
                    code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.Append("           /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("           public static " + toEntityType(table) + " Get(string selectExpression, " + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "           "));
                    code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "           ");
                    code.Append("           public static " + toEntityType(table) + " Get(string selectExpression, " + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("           {\n");
                code.Append("               " + toEntityType(table) + " entity;\n");
                code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("               {\n");
                if (table.HasIdentityColumn)
                    code.Append("                   entity = tbl.Get(selectExpression, " + toMethodParameterName(table.IdentityColumn) + ");\n");
                else if (table.HasPrimaryKeys)
                    code.Append("                   entity = tbl.Get(selectExpression, " + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                code.Append("               }\n");
                code.Append("               return entity;\n");
                code.Append("           }\n");
                #endregion Get Select Record Overload
                code.Append("\n");
            }

            #region Select Entity Overload
            // The static Select overloads return a single entity by forwarding to the instance
            // SelectOne overloads. Those return the first row of the query, or null when nothing
            // matches.
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String filterExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String filterExpression, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String filterExpression, Parameters filterParameters)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, filterParameters);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, filterParameters, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String selectExpression, String filterExpression, Parameters filterParameters)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, filterParameters);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String selectExpression, String filterExpression, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " Select(String selectExpression, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, filterParameters, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append("           #endregion Static Members\n");
            #endregion Select Entity Overload

            code.Append("\n");

            #region Constructors
            // Entity constructors: the default one leaves every field at its type's default. The
            // reader and DataRow constructors fill fields by name through the string indexer.
            code.Append("           #region Constructors\n");
            code.Append(CodeWriter.toSummaryDescription("Default Constructor", "           "));
            code.Append("           public " + toEntityName(table) + "() { }\n");
            code.Append(CodeWriter.toSummaryDescription("Fills all property values from a SqlDataReader.", "           "));
            code.Append("           /// <param name=\"dbDataReader\">The SqlDataReader containing the Values.</param>\n");
            code.Append("           public " + toEntityName(table) + "(SqlDataReader dbDataReader)\n");
            code.Append("           {\n");
            // Loops over every field of the current reader row and skips DBNull values, so those
            // fields keep their defaults. Names are matched by the indexer setter's case labels,
            // raw or safe; a name matching no label is ignored, because the setter has no default
            // branch.
            code.Append("               for (int cI = 0; cI < dbDataReader.FieldCount; cI++)\n");
            code.Append("                 if (dbDataReader.GetValue(cI) != DBNull.Value)\n");
            code.Append("                   this[dbDataReader.GetName(cI)] = dbDataReader.GetValue(cI);\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Fills all property values from a DataRow, all columns need to be selected.", "           "));
            code.Append("           /// <param name=\"dbRow\">The DataRow containing the Values.</param>\n");
            code.Append("           public " + toEntityName(table) + "(DataRow dbRow)\n");
            code.Append("           {\n");
            // DataRow version of the same rule, indexing the row by each of its table's column
            // names. Only columns present in the DataTable are copied.
            code.Append("               for (int cI = 0; cI < dbRow.Table.Columns.Count; cI++)\n");
            code.Append("                 if (dbRow[dbRow.Table.Columns[cI].ColumnName] != DBNull.Value)\n");
            code.Append("                   this[dbRow.Table.Columns[cI].ColumnName] = dbRow[dbRow.Table.Columns[cI].ColumnName];\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Fills all property values based on the parameters supplied.", "           "));
            code.Append(this.toParameterDescriptions(table, "           "));
            // The value constructor's signature matches the Update overloads: every column,
            // identity included, in Columns order, typed by toCSharpDataType.
            code.Append("           public " + toEntityName(table) + "(");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                code.Append(toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                if (i < table.Columns.Count - 1)
                    code.Append(", ");
            }
            code.Append(")\n");
            code.Append("           {\n");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (!table.Columns[i].IsIdentity)
                    code.Append("               this." + toPrivatePropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
            }
            code.Append("           }\n");
            code.Append("           #endregion Constructors\n");
            code.Append("\n");
            #endregion Constructors

            #region Deconstructors
            // Finalizer that sets every field whose C# type CodeWriter reports as nullable back to
            // null. addComma is reused here only to put a blank line between successive blocks.
            code.Append("           #region Deconstructors\n");
            code.Append(CodeWriter.toSummaryDescription("Default Deconstructor", "           "));
            code.Append("           ~" + toEntityName(table) + "()\n");
            code.Append("           {\n");
            addComma = true;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (CodeWriter.isCSharpDataTypeNullable(table.Columns[i].DbType))
                {
                    if (!addComma)
                        code.Append("\n");
                    // Each reset is guarded by a null check on the field, and non-nullable types
                    // get no line at all.
                    code.Append("               if (this." + toPrivatePropertyName(table.Columns[i]) + " != null)\n");
                    code.Append("                  this." + toPrivatePropertyName(table.Columns[i]) + " = null;\n");
                    addComma = false;
                }
            }
            code.Append("           }\n");
            code.Append("           #endregion Constructors\n");
            code.Append("\n");
            #endregion Deconstructors

            #region Indexers
            // String indexer, used by the reader, DataRow and XML paths and by the emitted Insert
            // and Update. Each column gets a case for its raw Name and, only if different, one for
            // its safe property name, because a C# switch may not repeat a case label. The getter
            // returns null for an unknown name.
            code.Append("           #region Indexers\n");
            code.Append(CodeWriter.toSummaryDescription("Gets or sets a Property Value using the Column Property name.", "           "));
            code.Append("           public Object this[string columnName]\n");
            code.Append("           {\n");
            code.Append("               get\n");
            code.Append("               {\n");
            code.Append("                   switch (columnName)\n");
            code.Append("                   {\n");
            foreach (Column column in table.Columns)
            {
                code.Append("                       case \"" + column.Name + "\":\n");
                if (column.Name != this.toPublicPropertyName(column))
                    code.Append("                       case \"" + this.toPublicPropertyName(column) + "\":\n");
                // Both labels fall through to one return of the backing field; stacking labels
                // this way is how C# shares one case body.
                code.Append("                             return this." + toPrivatePropertyName(column) + ";\n");
            }
            code.Append("                       default:\n");
            code.Append("                         return null;\n");
            code.Append("                         //throw new Exception(\"No such column exists by that name.\");\n");
            code.Append("                   }\n");
            code.Append("               }\n");
            code.Append("               set\n");
            code.Append("               {\n");
            code.Append("                   switch (columnName)\n");
            code.Append("                   {\n");
            // The setter converts value through toCSharpConvertDataType before storing it.
            // Unmatched names fall out of the switch and change nothing.
            foreach (Column column in table.Columns)
            {
                code.Append("                       case \"" + column.Name + "\":\n");
                if (column.Name != this.toPublicPropertyName(column))
                    code.Append("                       case \"" + this.toPublicPropertyName(column) + "\":\n");
                code.Append("                             this." + toPrivatePropertyName(column) + " = " + toCSharpConvertDataType(column, "value") + "; break;\n");
            }
            code.Append("                       //default:\n");
            code.Append("                         //throw new Exception(\"No such column exists by that name.\");\n");
            code.Append("                   }\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets or sets a Property Value using the Column index.", "           "));
            // Integer indexer keyed by position in Columns, starting at 0 and independent of
            // OrdinalPosition. j counts positions and is reset before the setter, so getter and
            // setter use the same numbering.
            code.Append("           public Object this[int columnIndex]\n");
            code.Append("           {\n");
            code.Append("               get\n");
            code.Append("               {\n");
            code.Append("                   switch (columnIndex)\n");
            code.Append("                   {\n");
            int j = 0;
            foreach (Column column in table.Columns)
            {
                // With three columns the labels are 0, 1 and 2, so index 3 returns null from the
                // getter and is ignored by the setter.
                code.Append("                       case " + j.ToString() + ":\n");
                code.Append("                             return this." + toPrivatePropertyName(column) + ";\n");
                j++;
            }
            code.Append("                       default:\n");
            code.Append("                         return null;\n");
            code.Append("                         //throw new Exception(\"No such column exists by that index.\");\n");
            code.Append("                   }\n");
            code.Append("               }\n");
            code.Append("               set\n");
            code.Append("               {\n");
            code.Append("                   switch (columnIndex)\n");
            code.Append("                   {\n");
            j = 0;
            foreach (Column column in table.Columns)
            {
                code.Append("                       case " + j.ToString() + ":\n");
                code.Append("                             this." + toPrivatePropertyName(column) + " = " + toCSharpConvertDataType(column, "value") + "; break;\n");
                j++;
            }
            code.Append("                       //default:\n");
            code.Append("                         //throw new Exception(\"No such column exists by that index.\");\n");
            code.Append("                   }\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append("           #endregion Indexers\n");
            code.Append("\n");
            #endregion Indexers

            #region Properties
            // j restarts at 0, so the index passed to each Bindings.Property attribute equals the
            // column's position in the integer indexer and in ToColumnIndex.
            j = 0;
            code.Append("           #region Properties\n");
            foreach (Column column in table.Columns)
            {
                if (String.IsNullOrEmpty(column.DefaultValue))
                    code.Append("           private " + toCSharpDataType(column) + " " + toPrivatePropertyName(column) + ";\n");
                else
                    code.Append("           private " + toCSharpDataType(column) + " " + toPrivatePropertyName(column) + ";\n");
                // The summary picks the first true flag in the order identity, primary key,
                // foreign key, data. An identity column that is also the primary key is therefore
                // described as the IdentityKey column.
                if (column.IsIdentity)
                    code.Append(CodeWriter.toSummaryDescription("Gets or Sets the IdentityKey column " + this.toColumnConstraintInfo(table, column), "           "));
                else if (column.IsPrimaryKey)
                    code.Append(CodeWriter.toSummaryDescription("Gets or Sets the PrimaryKey column " + this.toColumnConstraintInfo(table, column), "           "));
                else if (column.IsForeignKey)
                    code.Append(CodeWriter.toSummaryDescription("Gets or Sets the ForeignKey column " + this.toColumnConstraintInfo(table, column), "           "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Gets or Sets the Data column " + this.toColumnConstraintInfo(table, column), "           "));

                // Attribute list per property. A nullable, non-key nvarchar column Name at
                // position 2 with MaxLength 50 and default ('x') gives Bindings.Property(2,
                // "Name"), Bindable(true), DataObjectField(false, false, true, 50) and
                // DefaultValue with the quoted text 'x'. The flags are lowercased because
                // bool.ToString gives True and False, which are not C# literals.
                StringBuilder columnProperty = new StringBuilder("[Bindings.Property(" + j + ", \"" + column.Name + "\"), Bindable(true)");
                columnProperty.Append(", DataObjectField(" + column.IsPrimaryKey.ToString().ToLower() + ", " + column.IsIdentity.ToString().ToLower() + ", " + column.IsNullAble.ToString().ToLower());
                if (!String.IsNullOrEmpty(column.MaxLength))
                    columnProperty.Append(", " + column.MaxLength);
                columnProperty.Append(")");
                // DefaultValue is added only for non-empty SQL defaults. That is also the only
                // condition under which toCSharpDefaultValue runs and may throw for an unmapped
                // DbType.
                if (!String.IsNullOrEmpty(column.DefaultValue))
                    columnProperty.Append(", DefaultValue(" + this.toCSharpDefaultValue(column) + ")");
                columnProperty.Append("]");
                code.Append("           " + columnProperty.ToString() + "\n");
                // A column whose safe name equals the entity class name gets its ordinal appended;
                // a column Entity at ordinal 4 becomes property Entity_x4, because a member may
                // not share its enclosing type's name. The indexer case labels keep the unsuffixed
                // name.
                code.Append("           public " + toCSharpDataType(column) + " " + (this.toPublicPropertyName(column) == toEntityName(table) ? this.toPublicPropertyName(column) + "_x" + column.OrdinalPosition.ToString() : this.toPublicPropertyName(column)) + "\n");
                code.Append("           {\n");
                // The accessors read and write the same backing field the indexers use, so
                // property access and indexer access always see the same value.
                code.Append("               get { return this." + toPrivatePropertyName(column) + "; }\n");
                code.Append("               set { this." + toPrivatePropertyName(column) + " = value; }\n");
                code.Append("           }\n");
                j++;
            }
            code.Append("           #endregion Properties\n");
            code.Append("\n");
            #endregion Properties

            #region To...()
            code.Append("           #region To...()\n");
            // The ToString override exists only for keyed tables. It returns the identity field's
            // text, or the key property values joined by a comma and a space.
            if (table.HasIdentityColumn || table.HasPrimaryKeys)
            {
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Returns the Value of the IdentityKey this." + this.toPublicPropertyName(table.IdentityColumn), "           "));
                else if (table.HasPrimaryKeys)
                {
                    StringBuilder values = new StringBuilder();
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        values.Append((i == 0 ? "" : ", ") + "this." + this.toPublicPropertyName(table.PrimaryKeys[i]));
                    }
                    code.Append(CodeWriter.toSummaryDescription("Returns the Value(s) of the PrimaryKey(s) " + values.ToString(), "           "));
                }
                code.Append("           public override string ToString()\n");
                code.Append("           {\n");
                if (table.HasIdentityColumn)
                    code.Append("               return this." + this.toPrivatePropertyName(table.IdentityColumn) + ".ToString();\n");
                else if (table.HasPrimaryKeys)
                {
                    StringBuilder values = new StringBuilder();
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        // Composite keys produce this.A.ToString() plus a comma-and-space literal
                        // plus this.B.ToString() in the emitted code, so OrderId 5 and LineNo 2
                        // give 5, 2.
                        values.Append((i == 0 ? "" : " + \", \" + ") + "this." + this.toPublicPropertyName(table.PrimaryKeys[i]) + ".ToString()");
                    }
                    code.Append("               return " + values.ToString() + ";\n");
                }
                code.Append("           }\n");
            }
            // ToColumnIndex accepts either spelling of a column name, as the indexers do, and
            // returns the same 0-based position. Unlike the indexer getter, it throws for an
            // unknown name.
            code.Append(CodeWriter.toSummaryDescription("Returns the Index of the column name", "           "));
            code.Append("           public int ToColumnIndex(string columnName)\n");
            code.Append("           {\n");
            code.Append("                   switch (columnName)\n");
            code.Append("                   {\n");
            j = 0;
            foreach (Column column in table.Columns)
            {
                code.Append("                       case \"" + column.Name + "\":\n");
                if (column.Name != this.toPublicPropertyName(column))
                    code.Append("                       case \"" + this.toPublicPropertyName(column) + "\":\n");
                code.Append("                             return " + j.ToString() + ";\n");
                j++;
            }
            code.Append("                       default:\n");
            code.Append("                         throw new Exception(\"No such column exists by that name.\");\n");
            code.Append("                   }\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Returns the Name of the column at a specified index", "           "));
            // Reverse mapping that returns the raw column Name for a position; an index outside
            // the columns throws.
            code.Append("           public string ToColumnName(int columnIndex)\n");
            code.Append("           {\n");
            code.Append("                   switch (columnIndex)\n");
            code.Append("                   {\n");
            j = 0;
            foreach (Column column in table.Columns)
            {
                code.Append("                       case " + j.ToString() + ":\n");
                code.Append("                             return \"" + column.Name + "\";\n");
                j++;
            }
            code.Append("                       default:\n");
            code.Append("                         throw new Exception(\"No such column exists by that index.\");\n");
            code.Append("                   }\n");
            code.Append("           }\n");
            code.Append("           #endregion To...()\n");
            code.Append("\n");
            #endregion To...()

            #region Inherit ITypedList
            // Appends the entity-level ITypedList text returned by Resources.GetText for this key,
            // unchanged.
            code.Append(Resources.GetText("Templates.Database.Tables.BusinessObjectClass.Entity.ITypedList.cs"));
            code.Append("\n");
            #endregion Inherit ITypedList

            #region Inherit IXmlSerializable
            // XML serialization stores one attribute per column, named by its raw Name.
            code.Append("           #region IXmlSerializable Members\n");
            code.Append("           /// <summary>\n");
            code.Append("           /// Returns the Xml Schema used for Serialization.\n");
            code.Append("           /// </summary>\n");
            code.Append("           /// <returns>The Xml Schema used for Serialization.</returns>\n");
            code.Append("           public System.Xml.Schema.XmlSchema GetSchema()\n");
            code.Append("           {\n");
            code.Append("               return new System.Xml.Schema.XmlSchema();\n");
            code.Append("           }\n");
            code.Append("           /// <summary>\n");
            code.Append("           /// Reads the Entity's Serialized Xml data.\n");
            code.Append("           /// </summary>\n");
            code.Append("           /// <param name=\"reader\">The xml data reader.</param>\n");
            code.Append("           public void ReadXml(System.Xml.XmlReader reader)\n");
            code.Append("           {\n");
            code.Append("               try\n");
            code.Append("               {\n");
            // ReadXml assigns each attribute through the string indexer, so the setter's
            // conversion handles the text. A missing attribute arrives as null, because
            // XmlReader.GetAttribute returns null for absent attributes.
            foreach (Column column in table.Columns)
            {
                code.Append("                   this[\"" + column.Name + "\"] = reader.GetAttribute(\"" + column.Name + "\");\n");
            }
            code.Append("               }\n");
            code.Append("               catch (Exception Ex)\n");
            code.Append("               {\n");
            // Any failure is rethrown with the entity type name in the message, and the original
            // exception is kept as the InnerException.
            code.Append("                   throw new Exception(\"" + toEntityType(table) + " Xml Deserialization failed. \" + Ex.Message, Ex);\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append("           /// <summary>\n");
            code.Append("           /// Writes the Entity's Serialized Xml data.\n");
            code.Append("           /// </summary>\n");
            code.Append("           /// <param name=\"writer\">The xml data writer.</param>\n");
            code.Append("           public void WriteXml(System.Xml.XmlWriter writer)\n");
            code.Append("           {\n");
            code.Append("               try\n");
            code.Append("               {\n");
            foreach (Column column in table.Columns)
            {
                // WriteXml reads each value back through the string indexer and writes its
                // ToString text, passing null for null values.
                code.Append("                   writer.WriteAttributeString(\"" + column.Name + "\", (this[\"" + column.Name + "\"] != null ? this[\"" + column.Name + "\"].ToString() : null));\n");
            }
            code.Append("               }\n");
            code.Append("               catch (Exception Ex)\n");
            code.Append("               {\n");
            code.Append("                   throw new Exception(\"" + toEntityType(table) + " Xml Serialization failed. \" + Ex.Message, Ex);\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append("           #endregion IXmlSerializable Members\n");
            #endregion Inherit IXmlSerializable

            code.Append("       }\n");
            code.Append("       #endregion " + codeTemplate.AccessModifier.ToString() + " Class " + toEntityName(table) + "\n");
            code.Append("\n");
            code.Append("       #region " + codeTemplate.AccessModifier.ToString() + " Class " + toEntityCollectionName(table) + "\n");
            code.Append(CodeWriter.toSummaryDescription("Entitie collection class.", "       "));
            // Entities is a plain List of the nested Entity. Its three constructors mirror List's
            // empty, capacity and copy constructors.
            code.Append("       " + CodeWriter.toAccessModifier(codeTemplate.AccessModifier) + " class Entities : List<" + toEntityType(table) + ">\n");
            code.Append("       {\n");
            code.Append("          #region Constructor\n");
            code.Append("          /// <summary>\n");
            code.Append("          /// Initializes a new instance of the " + this.toEntityCollectionType(table) + " class that is empty and has the default initial capacity.\n");
            code.Append("          /// </summary>\n");
            code.Append("          public Entities() : base() { }\n");
            code.Append("          /// <summary>\n");
            code.Append("          /// Initializes a new instance of the " + this.toEntityCollectionType(table) + " class\n");
            code.Append("          /// that is empty and has the specified initial capacity.\n");
            code.Append("          /// </summary>\n");
            code.Append("          /// <param name=\"capacity\">The number of elements that the new list can initially store.</param>\n");
            code.Append("          public Entities(int capacity) : base(capacity) { }\n");
            code.Append("          /// <summary>\n");
            code.Append("          /// Initializes a new instance of the " + this.toEntityCollectionType(table) + " class\n");
            code.Append("          /// that contains elements copied from the specified collection and has sufficient\n");
            code.Append("          /// capacity to accommodate the number of elements copied.\n");
            code.Append("          /// </summary>\n");
            code.Append("          /// <param name=\"collection\">The collection whose elements are copied to the new list.</param>\n");
            code.Append("          public Entities(IEnumerable<Entity> collection) : base(collection) { }\n");
            code.Append("          #endregion\n");
            // IndexOf and Contains are emitted only for keyed tables and follow the key choice of
            // Get: one identity argument, or one argument per primary key.
            if (table.HasIdentityColumn || table.HasPrimaryKeys)
            {
                code.Append("\n");
                code.Append("          #region Public Methods\n");
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets the index of a specific record from the collection based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "          "));
                    code.Append("          /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("          public int IndexOf(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets the index of a specific record from the collection based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "          "));
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "          ");
                    code.Append("          public int IndexOf(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("          {\n");
                // Linear scan that returns the first matching position, or -1 when no entity
                // matches.
                code.Append("              for (int i = 0; i < this.Count; i++)\n");
                code.Append("              {\n");
                code.Append("                  if (");
                addComma = true;
                // Identity comparison puts the entity's property on the left and the argument on
                // the right, e.g. this[i].Id compared with id.
                if (table.HasIdentityColumn)
                    code.Append("this[i]." + toPublicPropertyName(table.IdentityColumn) + " == " + toLocalPropertyName(table.IdentityColumn));
                else if (table.HasPrimaryKeys)
                {
                    // The composite comparison walks Columns and picks the IsPrimaryKey ones, so
                    // the conditions follow column order while the signature follows PrimaryKeys
                    // order. Both refer to the arguments by name, so the order difference does not
                    // change the result; all key conditions are joined with &&.
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        if (table.Columns[i].IsPrimaryKey)
                        {
                            code.Append((addComma ? "" : " && ") + "this[i]." + toPublicPropertyName(table.Columns[i]) + " == " + toLocalPropertyName(table.Columns[i]));
                            addComma = false;
                        }
                    }
                }
                code.Append(")\n");
                code.Append("                      return i;\n");
                code.Append("              }\n");
                code.Append("              return -1;\n");
                code.Append("          }\n");
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Determines whether an specific record is in the collection based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "          "));
                    code.Append("          /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("          public bool Contains(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Determines whether an specific record is in the collection based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "          "));
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "          ");
                    code.Append("          public bool Contains(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("          {\n");
                // Contains is IndexOf greater than or equal to zero. The StringBuilder of key
                // values is concatenated directly, which calls its ToString.
                if (table.HasIdentityColumn)
                    code.Append("              return this.IndexOf(" + toMethodParameterName(table.IdentityColumn) + ") >= 0;\n");
                else if (table.HasPrimaryKeys)
                    code.Append("              return this.IndexOf(" + dynamicPrimaryKeyParameterValues + ") >= 0;\n");
                code.Append("          }\n");
                code.Append("          #endregion\n");
            }
            code.Append("       }\n");
            code.Append("       #endregion " + codeTemplate.AccessModifier.ToString() + " Class " + toEntityCollectionName(table) + "\n");
            code.Append("\n");
            // The outer-class statics repeat the Entity statics with an Entity suffix
            // (InsertEntity, GetEntity, SelectEntity and so on). The outer class also declares
            // instance Insert, Update, Delete, Get and Select with the same parameter lists, and
            // C# does not allow a static and an instance method with the same signature in one
            // class.
            code.Append("       #region Static Members\n");
            if (table.Type == EntityType.Table)
            {
                #region Insert Record Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned.", "       "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table), "       "));

                // Same shape as the Entity Insert wrapper, at the outer-class indentation.
                code.Append(toParameterDescriptions(table, "       ", true));
                code.Append("       public static " + toEntityType(table) + " InsertEntity(");
                addComma = true;
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                    {
                        code.Append((addComma ? "" : ", ") + toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                        addComma = false;
                    }
                }
                code.Append(")\n");
                code.Append("       {\n");
                code.Append("           " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                        code.Append("           entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                }
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                code.Append("               entity = tbl.Insert(entity);\n");
                code.Append("           }\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Insert Record Overload

                #region Insert Entity Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned.", "       "));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table), "       "));
                code.Append("       /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");
                code.Append("       public static " + toEntityType(table) + " InsertEntity(" + toEntityType(table) + " entity)\n");
                code.Append("       {\n");
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                code.Append("               entity = tbl.Insert(entity);\n");
                code.Append("           }\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Insert Entity Overload

                code.Append("\n");
                #region Update Record Overload
                // Unlike the Entity statics, the outer UpdateEntity overloads are emitted only for
                // tables with an identity column or primary keys.
                if (table.HasIdentityColumn || table.HasPrimaryKeys)
                {
                    if (table.HasIdentityColumn)
                        code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "       "));
                    else if (table.HasPrimaryKeys)
                        code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary keys {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "       "));
                    code.Append("       /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");
                    code.Append("       public static " + toEntityType(table) + " UpdateEntity(" + toEntityType(table) + " entity)\n");
                    code.Append("       {\n");
                    code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                    code.Append("           {\n");
                    code.Append("               entity = tbl.Update(entity);\n");
                    code.Append("           }\n");
                    code.Append("           return entity;\n");
                    code.Append("       }\n");
                }
                #endregion Update Record Overload

                #region Update Entity Overload
                if (table.HasIdentityColumn || table.HasPrimaryKeys)
                {
                    if (table.HasIdentityColumn)
                        code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "       "));
                    else if (table.HasPrimaryKeys)
                        code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary keys {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "       "));
                    else
                        code.Append(CodeWriter.toSummaryDescription("Update will not be performed, no Identity key or Primary Keys defined!", "       "));

                    code.Append(toParameterDescriptions(table, "       "));
                    code.Append("       public static " + toEntityType(table) + " UpdateEntity(");
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        code.Append(toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                        if (i < table.Columns.Count - 1)
                            code.Append(", ");
                    }
                    code.Append(")\n");
                    code.Append("       {\n");
                    code.Append("           " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        code.Append("           entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                    }
                    code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                    code.Append("           {\n");
                    code.Append("               entity = tbl.Update(entity);\n");
                    code.Append("           }\n");
                    code.Append("           return entity;\n");
                    code.Append("       }\n");
                }
                #endregion Update Entity Overload

                #region Delete Record Overload
                if (table.HasIdentityColumn || table.HasPrimaryKeys)
                {
                    code.Append("\n");
                    if (table.HasIdentityColumn)
                    {
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}", "       "));
                        code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                        code.Append("       public static void DeleteEntity(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                    }
                    else if (table.HasPrimaryKeys)
                    {
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}", "       "));
                        code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                        code.Append("       public static void DeleteEntity(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                    }
                    code.Append("       {\n");
                    code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                    code.Append("           {\n");
                    if (table.HasIdentityColumn)
                        code.Append("               tbl.Delete(" + toMethodParameterName(table.IdentityColumn) + ");\n");
                    else if (table.HasPrimaryKeys)
                        code.Append("               tbl.Delete(" + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                    // Closes the using block opened above, at a deeper indentation than the
                    // block's opening brace.
                    code.Append("               }\n");
                    code.Append("       }\n");
                    code.Append("\n");
                }
                #endregion Delete Record Overload
                // DeleteAll calls the parameterless instance Delete on a fresh object whose
                // FilterExpression and JoinExpression are empty. The emitted SQL is delete
                // followed by the table name with no where clause, so every row is removed, and
                // the affected row count is returned.
                code.Append(CodeWriter.toSummaryDescription("Deletes all records from " + this.toSqlExpressionTableName(table)));
                code.Append("       public static long DeleteAll()\n");
                code.Append("       {\n");
                code.Append("           long records = 0;\n");
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                code.Append("               records = tbl.Delete();\n");
                code.Append("           }\n");
                code.Append("           return records;\n");
                code.Append("       }\n");
                code.Append("\n");
                // DeleteBy forwards an explicit filter and parameters to the instance Delete.
                code.Append(CodeWriter.toSummaryDescription("Deletes specified records from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                code.Append("       public static long DeleteBy(String filterExpression, Parameters filterParameters)\n");
                code.Append("       {\n");
                code.Append("           long records = 0;\n");
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                // Returns the number of affected rows reported by the command.
                code.Append("               records = tbl.Delete(filterExpression, filterParameters);\n");
                code.Append("           }\n");
                code.Append("           return records;\n");
                code.Append("       }\n");
                code.Append("\n");
            }
            // The GetEntity overloads follow the same key rules as the Entity Get statics: the
            // identity column first, otherwise all primary keys in PrimaryKeys order.
            if (table.HasIdentityColumn || table.HasPrimaryKeys)
            {
                #region Get Select Record Overload
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                    code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("       public static " + toEntityType(table) + " GetEntity(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                    code.Append("       public static " + toEntityType(table) + " GetEntity(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("       {\n");
                code.Append("           " + toEntityType(table) + " entity;\n");
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                if (table.HasIdentityColumn)
                    code.Append("           entity = tbl.Get(" + toMethodParameterName(table.IdentityColumn) + ");\n");
                else if (table.HasPrimaryKeys)
                    code.Append("           entity = tbl.Get(" + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                code.Append("           }\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Get Record Entity Overload

                #region Get Select Record Overload
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                    code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("       public static " + toEntityType(table) + " GetEntity(string selectExpression, " + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                    code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                    code.Append("       public static " + toEntityType(table) + " GetEntity(string selectExpression, " + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("       {\n");
                code.Append("           " + toEntityType(table) + " entity;\n");
                code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
                code.Append("           {\n");
                if (table.HasIdentityColumn)
                    code.Append("           entity = tbl.Get(selectExpression, " + toMethodParameterName(table.IdentityColumn) + ");\n");
                else if (table.HasPrimaryKeys)
                    code.Append("           entity = tbl.Get(selectExpression, " + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                code.Append("           }\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Get Select Record Overload
                code.Append("\n");
            }

            #region Select Entity Overload
            // The SelectEntity overloads return one entity or null through the instance SelectOne
            // overloads, one per combination of select, filter, parameters and sort.
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String filterExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String filterExpression, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String filterExpression, Parameters filterParameters)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, filterParameters);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions.", "           "));
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(filterExpression, filterParameters, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String selectExpression, String filterExpression, Parameters filterParameters)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, filterParameters);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String selectExpression, String filterExpression, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used.", "           "));
            code.Append("           /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("           /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("           /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("           /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("           public static " + toEntityType(table) + " SelectEntity(String selectExpression, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("           {\n");
            code.Append("               " + toEntityType(table) + " entity;\n");
            code.Append("               using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("               {\n");
            code.Append("                   entity = tbl.SelectOne(selectExpression, filterExpression, filterParameters, sortExpression);\n");
            code.Append("               }\n");
            code.Append("               return entity;\n");
            code.Append("           }\n");
            #endregion Select Entity Overload

            code.Append("\n");
            // Static list queries copy the result into a new Entities before the using block ends.
            // The copy is needed because the instance keeps its returned list in _list, and
            // Dispose clears _list. That is the very object Select returned, so returning it
            // directly would hand back an emptied list.
            code.Append(CodeWriter.toSummaryDescription("Selects * records from " + this.toSqlExpressionTableName(table)));
            code.Append("       public static " + toEntityCollectionType(table) + " SelectAll()\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            // A new instance has an empty filter and sort, so tbl.Select() returns every row in
            // the order the database chooses.
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select());\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects * records from " + this.toSqlExpressionTableName(table)));
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectAll(string sortExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            // An empty filter string makes the instance Select omit the where clause, so only the
            // ordering applies.
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(string.Empty, sortExpression));\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return list;\n");
            code.Append("       }\n");

            code.Append("\n");
            // The SelectBy overloads pass the caller's pieces straight to the matching instance
            // Select and copy the result, for the reason given at SelectAll.
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(filterExpression));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(filterExpression, sortExpression));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(filterExpression, filterParameters));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(filterExpression, filterParameters, sortExpression));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String selectExpression, String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(selectExpression, filterExpression, filterParameters));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String selectExpression, String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(selectExpression, filterExpression, sortExpression));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects specified record fields from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " SelectBy(String selectExpression, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               list = new " + toEntityCollectionType(table) + "(tbl.Select(selectExpression, filterExpression, filterParameters, sortExpression));\n");
            code.Append("           }\n");
            code.Append("           return list;\n");
            code.Append("       }\n");

            code.Append("\n");
            // The parameterless SelectRecordCount runs count(*) on a new instance with the default
            // empty filter, so it counts every row.
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       public static long SelectRecordCount()\n");
            code.Append("       {\n");
            code.Append("           long count;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               count = tbl.SelectCount();\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return count;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public static long SelectRecordCount(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           long count;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               count = tbl.SelectCount(filterExpression);\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return count;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public static long SelectRecordCount(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           long count;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               count = tbl.SelectCount(filterExpression, filterParameters);\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return count;\n");
            code.Append("       }\n");

            code.Append("\n");
            // The ExistsBy overloads return the instance Exists result, computed on a fresh
            // instance with the given filter.
            code.Append(CodeWriter.toSummaryDescription("Checks if any records exists in " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public static bool ExistsBy(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           bool exists = false;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               exists = tbl.Exists(filterExpression);\n");
            code.Append("           }\n");
            code.Append("           return exists;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Checks if any records exists in " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public static bool ExistsBy(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           bool exists = false;\n");
            code.Append("           using (" + toClassName(table) + " tbl = new " + toClassName(table) + "())\n");
            code.Append("           {\n");
            code.Append("               exists = tbl.Exists(filterExpression, filterParameters);\n");
            code.Append("           }\n");
            code.Append("           return exists;\n");
            code.Append("       }\n");

            code.Append("\n");
            // Static builders that turn query results into entities. The instance ToList methods
            // call these, so every query path creates entities the same way.
            code.Append("       #region CreateList\n");
            code.Append(CodeWriter.toSummaryDescription("Returns a new empty List."));
            code.Append("       public static " + toEntityCollectionType(table) + " CreateList()\n");
            code.Append("       {\n");
            code.Append("           return new " + toEntityCollectionType(table) + "();\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Returns a Populated List from the records in the SqlDataReader."));
            code.Append("       /// <param name=\"dataReader\">The SqlDataReader Containing the Records.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " CreateList(SqlDataReader dataReader)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list = new " + toEntityCollectionType(table) + "();\n");
            // The reader overload consumes the reader. It reads every remaining row into a new
            // Entity, then closes and disposes the reader, so callers must not use it afterwards.
            // HasRows skips the loop for an empty result, and the reader is closed either way.
            code.Append("           if (dataReader.HasRows)\n");
            code.Append("           {\n");
            code.Append("               while (dataReader.Read())\n");
            code.Append("               {\n");
            code.Append("                   list.Add(new " + toEntityType(table) + "(dataReader));\n");
            code.Append("               }\n");
            code.Append("           }\n");
            code.Append("           dataReader.Close();\n");
            code.Append("           dataReader.Dispose();\n");
            code.Append("\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Returns a Populated List from the records in the DataTable."));
            code.Append("       /// <param name=\"dataTable\">The DataTable Containing the Records.</param>\n");
            code.Append("       public static " + toEntityCollectionType(table) + " CreateList(DataTable dataTable)\n");
            code.Append("       {\n");
            code.Append("           " + toEntityCollectionType(table) + " list = new " + toEntityCollectionType(table) + "();\n");
            // The DataTable overload builds one entity per row through the DataRow constructor and
            // leaves the table untouched.
            code.Append("           foreach (DataRow dbRow in dataTable.Rows)\n");
            code.Append("           {\n");
            code.Append("               list.Add(new " + toEntityType(table) + "(dbRow));\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           return list;\n");
            code.Append("       }\n");
            code.Append("       #endregion ToList\n");
            code.Append("       #endregion Static Members\n");
            code.Append("\n");
            code.Append("       #region Constructors\n");
            code.Append(CodeWriter.toSummaryDescription("Default Constructor for the " + toClassName(table) + " class."));
            // The outer constructors store a Command, either created here from nothing, a
            // connection, a connection string or a SqlConnection, or passed in by the caller.
            // Dispose disposes this.command in every case, so a Command passed in belongs to the
            // object from then on.
            code.Append("       public " + toClassName(table) + "() { this.command = new Command(); }\n");
            code.Append(CodeWriter.toSummaryDescription("Custom Constructor for the " + toClassName(table) + " class."));
            code.Append(CodeWriter.toParameterDescriptions("command", "The Database command instance.", "       "));
            code.Append("       public " + toClassName(table) + "(Command command) { this.command = command; }\n");
            code.Append(CodeWriter.toSummaryDescription("Custom Constructor for the " + toClassName(table) + " class."));
            code.Append(CodeWriter.toParameterDescriptions("connection", "The Database connection instance.", "       "));
            code.Append("       public " + toClassName(table) + "(Connection connection) { this.command = new Command(connection); }\n");
            code.Append(CodeWriter.toSummaryDescription("Custom Constructor for the " + toClassName(table) + " class."));
            code.Append(CodeWriter.toParameterDescriptions("connectionString", "The Database connection string.", "       "));
            code.Append("       public " + toClassName(table) + "(string connectionString) { this.command = new Command(connectionString); }\n");
            code.Append(CodeWriter.toSummaryDescription("Custom Constructor for the " + toClassName(table) + " class."));
            code.Append(CodeWriter.toParameterDescriptions("sqlConnection", "The Sql Database connection.", "       "));
            code.Append("       public " + toClassName(table) + "(SqlConnection sqlConnection) { this.command = new Command(sqlConnection); }\n");
            code.Append("       #endregion Constructor\n");
            code.Append("\n");
            code.Append("       #region Properties\n");
            code.Append("       #region Table Info\n");
            // Instance metadata properties repeat the Entity statics as literals fixed at
            // generation time.
            code.Append(CodeWriter.toSummaryDescription("Gets the Schema Name."));
            code.Append("       public string Schema\n");
            code.Append("       {\n");
            code.Append("           get { return \"" + table.SchemaName + "\"; }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Table Name."));
            code.Append("       public string Name\n");
            code.Append("       {\n");
            code.Append("           get { return \"" + table.Name + "\"; }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Column Names."));
            code.Append("       public string[] Columns\n");
            code.Append("       {\n");
            code.Append("           get\n");
            code.Append("           {\n");
            code.Append("               return new string[]\n");
            code.Append("               {\n");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                code.Append("                   \"" + table.Columns[i].Name + "\"" + (i < table.Columns.Count - 1 ? "," : "") + "\n");
            }
            code.Append("               };\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Identity Key Column Name."));
            code.Append("       public string IdentityKey\n");
            code.Append("       {\n");
            // Same null-to-empty effect as TableIdentityKey: a table without an identity column
            // yields a getter returning an empty string.
            code.Append("           get { return \"" + (table.IdentityColumn != null ? table.IdentityColumn.Name : null) + "\"; }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Primary Key Column Names."));
            code.Append("       public string[] PrimaryKeys\n");
            code.Append("       {\n");
            code.Append("           get\n");
            code.Append("           {\n");
            code.Append("               return new string[]\n");
            code.Append("               {\n");
            for (int i = 0; i < table.PrimaryKeys.Count; i++)
            {
                code.Append("                   \"" + table.PrimaryKeys[i].Name + "\"" + (i < table.PrimaryKeys.Count - 1 ? "," : "") + "\n");
            }
            code.Append("               };\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Foreign Key Column Names."));
            code.Append("       public string[] ForeignKeys\n");
            code.Append("       {\n");
            code.Append("           get\n");
            code.Append("           {\n");
            code.Append("               return new string[]\n");
            code.Append("               {\n");
            for (int i = 0; i < table.ForeignKeys.Count; i++)
            {
                code.Append("                   \"" + table.ForeignKeys[i].Name + "\"" + (i < table.ForeignKeys.Count - 1 ? "," : "") + "\n");
            }
            code.Append("               };\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append("       #endregion Table Info\n");
            code.Append("\n");
            code.Append("       #region Data Components\n");
            // Every query method runs its SQL through this field. It is null after Dispose, so no
            // query can run after that.
            code.Append("       private Command command;\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the backend Data Command object."));
            code.Append("       public Command Command\n");
            code.Append("       {\n");
            code.Append("           get { return this.command; }\n");
            code.Append("       }\n");
            code.Append("       #endregion Data Components\n");
            code.Append("\n");
            code.Append("       #region Transact Expressions and Parameters\n");
            // The default select list is every column's SQL expression, written into the field
            // initializer as a string literal. Get, the Select and SelectOne chains, SelectTop and
            // both SelectByPage modes start from this value unless they are given another.
            code.Append("       private String _selectExpression = \"" + this.toSqlSelectExpression(table) + "\";\n");
            code.Append(this.toSummaryDescriptionForSelectExpression(table, "       "));
            code.Append("       public String SelectExpression\n");
            code.Append("       {\n");
            code.Append("           get { return this._selectExpression; }\n");
            code.Append("           set { this._selectExpression = value; }\n");
            code.Append("       }\n");
            // Join, filter and sort expressions start empty, which the SQL builders treat as
            // absent. They are raw SQL fragments appended after the table, after where and after
            // order by.
            code.Append("       private String _joinExpression = String.Empty;\n");
            code.Append(this.toSummaryDescriptionForJoinExpression(table, "       "));
            code.Append("       public String JoinExpression\n");
            code.Append("       {\n");
            code.Append("           get { return this._joinExpression; }\n");
            code.Append("           set { this._joinExpression = value; }\n");
            code.Append("       }\n");
            code.Append("       private String _filterExpression = String.Empty;\n");
            code.Append(this.toSummaryDescriptionForFilterExpression(table, "       "));
            code.Append("       public String FilterExpression\n");
            code.Append("       {\n");
            code.Append("           get { return this._filterExpression; }\n");
            code.Append("           set { this._filterExpression = value; }\n");
            code.Append("       }\n");
            // Default parameter collection, used by overloads that take no parameters argument.
            // Its SqlParameter names must match those used in FilterExpression.
            code.Append("       private Parameters _filterParameters = new Parameters();\n");
            code.Append(CodeWriter.toSummaryDescription("Gets or Sets the SqlParamters used when calling the Select() function."));
            code.Append("       public Parameters FilterParameters\n");
            code.Append("       {\n");
            code.Append("           get { return this._filterParameters; }\n");
            code.Append("           set { this._filterParameters = value; }\n");
            code.Append("       }\n");
            code.Append("       private String _sortExpression = String.Empty;\n");
            code.Append(this.toSummaryDescriptionForSortExpression(table, "       "));
            code.Append("       public String SortExpression\n");
            code.Append("       {\n");
            code.Append("           get { return this._sortExpression; }\n");
            code.Append("           set { this._sortExpression = value; }\n");
            code.Append("       }\n");
            code.Append("       #endregion Transact Expressions and Parameters\n");
            code.Append("\n");
            code.Append("       #region Data Properties\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the Record Count based on the current FilterExpression."));
            code.Append("       public long Count\n");
            code.Append("       {\n");
            // Count runs a count query with the stored filter and parameters on every read;
            // nothing is cached.
            code.Append("           get { return this.SelectCount(this._filterExpression, this._filterParameters); }\n");
            code.Append("       }\n");
            code.Append("       private " + toEntityCollectionType(table) + " _list;\n");
            code.Append(CodeWriter.toSummaryDescription("Get a List of Records based on the current Select, Filter and Sort Expresssion."));
            code.Append("       public " + toEntityCollectionType(table) + " List\n");
            code.Append("       {\n");
            code.Append("           get\n");
            code.Append("           {\n");
            // Each read of List runs a new Select with the stored filter, parameters and sort. The
            // previous list object is cleared first, so a list obtained from an earlier read
            // becomes empty. ToList then stores the new result in _list again.
            code.Append("              if (this._list != null)\n");
            code.Append("                  this._list.Clear();\n");
            code.Append("\n");
            code.Append("              this._list = this.Select(this._filterExpression, this._filterParameters, this._sortExpression);\n");
            code.Append("\n");
            code.Append("              return this._list;\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets a Data Source that offers complex data binding."));
            code.Append("       public Bindings.Binder DataSource\n");
            code.Append("       {\n");
            code.Append("           get\n");
            code.Append("           {\n");
            code.Append("               Bindings.Binder binding = new Bindings.Binder(typeof(" + toClassName(table) + "." + toEntityName(table) + "));\n");
            // AddRange reads this.List, so every read of DataSource runs a fresh query and returns
            // a new Binder typed to the nested Entity.
            code.Append("               binding.AddRange(this.List);\n");
            code.Append("               return binding;\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append("       #endregion Data Properties\n");

            #region Interactivity Properties
            // SelectByPageCommandType is emitted only when paging is on and databaseType is
            // SqlClient. Those are the same two conditions under which the emitted SelectByPage
            // refers to it. Its default is StoredProcedure.
            if (this.databaseType == DatabaseType.SqlClient && enablePaging == true)
            {
                code.Append("\n");
                code.Append("       #region Interaction Properties\n");
                code.Append("       private CommandType _selectByPageCommandType = CommandType.StoredProcedure;\n");
                code.Append(CodeWriter.toSummaryDescription("Gets or Sets the type of Command to use when doing the SelectByPage method."));
                code.Append("       public CommandType SelectByPageCommandType\n");
                code.Append("       {\n");
                code.Append("           get { return _selectByPageCommandType; }\n");
                code.Append("           set { _selectByPageCommandType = value; }\n");
                code.Append("       }\n");
                code.Append("       #endregion Interaction Properties\n");
            }
            #endregion Interactivity Properties
            code.Append("       #endregion Properties\n");
            code.Append("\n");
            code.Append("       #region Members\n");
            // Instance Insert, Update and Delete are emitted only for EntityType.Table.
            if (table.Type == EntityType.Table)
            {
                #region Insert Methods
                code.Append("       #region Insert\n");
                #region Insert Record Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned."));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table)));

                code.Append(toParameterDescriptions(table, "       ", true));
                code.Append("       public " + toEntityType(table) + " Insert(");
                addComma = true;
                // The column-argument Insert builds an Entity from the non-identity arguments and
                // forwards it to Insert(entity).
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                    {
                        code.Append((addComma ? "" : ", ") + toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                        addComma = false;
                    }
                }
                code.Append(")\n");
                code.Append("       {\n");
                code.Append("           " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (!table.Columns[i].IsIdentity)
                        code.Append("           entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                }
                // Returns the entity produced by Insert(entity), which carries the new key when
                // the table has an identity column.
                code.Append("           entity = this.Insert(entity);\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Insert Record Overload

                #region Insert Entity Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table) + " and assigns the record's identity key {" + toEntityType(table) + "." + toPublicPropertyName(table.IdentityColumn) + "} when returned."));
                else
                    code.Append(CodeWriter.toSummaryDescription("Inserts a new record into " + this.toSqlExpressionTableName(table)));
                code.Append("       /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");

                // Insert(entity) writes three parallel lists: parameters, column names and value
                // placeholders. Each non-identity column goes into all three only when the
                // entity's value is non-null, so the lists stay aligned. Value-type columns box to
                // non-null objects and are always included. For Name set to A and a null Note in
                // last place, the SQL is insert into the table (Name) values (@Name) with names
                // quoted, plus one parameter.
                code.Append("       public " + toEntityType(table) + " Insert(" + toEntityType(table) + " entity)\n");
                code.Append("       {\n");
                // The parameter collection is filled first, under the same runtime null checks as
                // the column and value lists that follow.
                code.Append("           Parameters filterParameters = new Parameters();\n");
                foreach (Column column in table.Columns)
                {
                    if (!column.IsIdentity)
                    {
                        code.Append("           if (entity[\"" + this.toPublicPropertyName(column) + "\"] != null)\n");
                        // Parameter names come from toSqlParameterName without the key flag, so
                        // they are @Property names that match the values list written below.
                        code.Append("             filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, column) + "\", entity." + this.toPublicPropertyName(column) + "));\n");
                    }
                }
                code.Append("\n");
                code.Append("           StringBuilder cmd = new StringBuilder(\"insert into " + this.toSqlExpressionTableName(table) + " \");\n");
                code.Append("           cmd.Append(\"(\");\n");
                addComma = true;
                foreach (Column column in table.Columns)
                {
                    if (!column.IsIdentity)
                    {
                        code.Append("           if (entity[\"" + this.toPublicPropertyName(column) + "\"] != null)\n");
                        code.Append("             cmd.Append(\"" + (addComma ? "" : ",") + this.toSqlExpressionColumnName(table, column) + "\");\n");
                        addComma = false;
                    }
                }
                code.Append("           cmd.Append(\")\");\n");
                code.Append("\n");
                code.Append("           cmd.Append(\" values (\");\n");
                addComma = true;
                foreach (Column column in table.Columns)
                {
                    if (!column.IsIdentity)
                    {
                        code.Append("           if (entity[\"" + this.toPublicPropertyName(column) + "\"] != null)\n");
                        code.Append("               cmd.Append(\"" + (addComma ? "" : ",") + this.toSqlParameterName(table, column) + "\");\n");
                        addComma = false;
                    }
                }
                code.Append("           cmd.Append(\")\");\n");
                code.Append("\n");
                // How the identity is read back depends on databaseType, fixed at generation time.
                // SqlClient appends a select of scope_identity() to the same batch and reads it
                // with ExecuteScalar. OleDb runs the insert, then a separate select @@IDENTITY.
                // Any other type throws while generating.
                if (table.HasIdentityColumn)
                {
                    switch (this.databaseType)
                    {
                        case DatabaseType.SqlClient:
                            #region Inserting into SqlClient - MSSQL
                            // scope_identity() returns a numeric value, and unboxing that object
                            // with a cast to short, int or long would fail. The SQL therefore
                            // casts it to the type matching the C# identity type chosen here, e.g.
                            // an int identity gets cast(scope_identity() as int), so the emitted
                            // (int) cast succeeds. Types not listed get no SQL cast.
                            switch (this.toCSharpDataType(table.IdentityColumn))
                            {
                                case "Int16":
                                    code.Append("           cmd.Append(\" select cast(scope_identity() as smallint)\");\n");
                                    break;
                                case "int":
                                case "Int32":
                                    code.Append("           cmd.Append(\" select cast(scope_identity() as int)\");\n");
                                    break;
                                case "long":
                                case "Int64":
                                    code.Append("           cmd.Append(\" select cast(scope_identity() as bigint)\");\n");
                                    break;
                                default:
                                    code.Append("           cmd.Append(\" select scope_identity()\");\n");
                                    break;
                            }
                            code.Append("\n");
                            // The returned key is stored through the string indexer under the
                            // primary-key naming form, where the setter converts it to the field's
                            // type.
                            code.Append("           entity[\"" + this.toPublicPropertyName(table.IdentityColumn, true) + "\"] = (" + this.toCSharpDataType(table.IdentityColumn) + ")this.command.ExecuteScalar(cmd.ToString(), filterParameters.ToArray());\n");
                            break;
                        #endregion Inserting into SqlClient - MSSQL
                        case DatabaseType.OleDb:
                            #region Inserting into OleDb - MS Access
                            code.Append("           this.command.ExecuteNonQuery(cmd.ToString(), filterParameters.ToArray());\n");
                            // OleDb reads @@IDENTITY with a second ExecuteScalar after the insert
                            // and casts the result to the identity's C# type.
                            code.Append("           entity[\"" + this.toPublicPropertyName(table.IdentityColumn, true) + "\"] = (" + this.toCSharpDataType(table.IdentityColumn) + ")this.command.ExecuteScalar(\"select @@IDENTITY\");\n");
                            break;
                        #endregion Inserting into OleDb - MS Access
                        default:
                            #region Inserting into Unknown Database
                            throw new Exception("Insert not supported for this database type");
                        #endregion Inserting into Unknown Database
                    }
                }
                else
                    code.Append("           this.command.ExecuteScalar(cmd.ToString(), filterParameters.ToArray());\n");
                code.Append("\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Insert Entity Overload
                code.Append("       #endregion Insert\n");

                code.Append("\n");
                code.Append("       #region Update\n");
                #region Update Record Overload
                // The column-argument Update builds a full Entity, identity included, and forwards
                // it to Update(entity).
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                else if (table.HasPrimaryKeys)
                    code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                else
                    code.Append(CodeWriter.toSummaryDescription("Update will not be performed, no Identity key or Primary Keys defined!"));

                code.Append(toParameterDescriptions(table, "       "));
                code.Append("       public " + toEntityType(table) + " Update(");
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    code.Append(toCSharpDataType(table.Columns[i]) + " " + toLocalPropertyName(table.Columns[i]));
                    if (i < table.Columns.Count - 1)
                        code.Append(", ");
                }
                code.Append(")\n");
                code.Append("       {\n");
                code.Append("           " + toEntityType(table) + " entity = new " + toEntityType(table) + "();\n");
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    code.Append("           entity." + toPublicPropertyName(table.Columns[i]) + " = " + toLocalPropertyName(table.Columns[i]) + ";\n");
                }
                code.Append("           entity = this.Update(entity);\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Update Record Overload

                #region Update Entity Overload
                if (table.HasIdentityColumn)
                    code.Append(CodeWriter.toSummaryDescription("Update records based on the Records Identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                else if (table.HasPrimaryKeys && table.Columns.Count != table.PrimaryKeys.Count)
                    code.Append(CodeWriter.toSummaryDescription("Update record based on the Records primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                else
                    code.Append(CodeWriter.toSummaryDescription("Update will not be performed, no Identity key or relevant Primary Keys defined!"));
                code.Append("       /// <param name=\"entity\">The " + toEntityType(table) + " containing the Values.</param>\n");
                code.Append("       public " + toEntityType(table) + " Update(" + toEntityType(table) + " entity)\n");
                code.Append("       {\n");
                code.Append("           StringBuilder cmd = new StringBuilder();\n");
                // The statement begins update, then the table, then set. The set items follow,
                // each ending with a space.
                code.Append("           cmd.Append(\"update " + this.toSqlExpressionTableName(table) + " set \");\n");
                code.Append("\n");
                addComma = true;
                foreach (Column column in table.Columns)
                {
                    // Set list rule: && binds tighter than ||, so a column is included when it is
                    // neither identity nor primary key, or when every column is a primary key. In
                    // that second case the keys themselves are set, since the set list would
                    // otherwise be empty. Each item is column=@Property and is added at run time
                    // only when the entity value is non-null.
                    if (!column.IsIdentity && !column.IsPrimaryKey || table.Columns.Count == table.PrimaryKeys.Count)
                    {
                        code.Append("           if (entity[\"" + this.toPublicPropertyName(column) + "\"] != null)\n");
                        code.Append("               cmd.Append(\"" + (addComma ? "" : ", ") + this.toSqlExpressionColumnName(table, column) + "=" + this.toSqlParameterName(table, column) + " \");\n");
                        addComma = false;
                    }
                }
                code.Append("\n");
                // With a JoinExpression, the emitted statement takes the update, set, from table,
                // join form, so the join can restrict which rows are updated.
                code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
                code.Append("           {\n");
                code.Append("               cmd.Append(\" from " + this.toSqlExpressionTableName(table) + "\");\n");
                code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
                code.Append("           }\n");
                code.Append("\n");
                // The where clause uses key parameter names, e.g. Id=@identityKey. Because these
                // differ from the @Property names in the set list, a table made only of keys binds
                // OrderId twice: as @OrderId in the set list and as @primaryKey1 in the where
                // clause, both from the same entity value.
                if (table.HasIdentityColumn)
                    code.Append("           cmd.Append(\"where " + this.toSqlExpressionColumnName(table, table.IdentityColumn, true) + "=" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\");\n");
                else if (table.HasPrimaryKeys)
                {
                    // The first key completes the opening Append line; each further key starts a
                    // new Append with and. Two keys at ordinals 1 and 2 emit where
                    // OrderId=@primaryKey1 and LineNo=@primaryKey2 across two calls.
                    code.Append("           cmd.Append(\"where ");
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        code.Append((i == 0 ? "" : "           cmd.Append(\" and ") + this.toSqlExpressionColumnName(table, table.PrimaryKeys[i], true) + "=" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\");\n");
                    }
                }
                code.Append("\n");
                code.Append("           Parameters filterParameters = new Parameters();\n");
                // This loop repeats the set-list condition and null check, so every @Property in
                // the set list gets exactly one matching parameter. The key parameters are then
                // added without a null check.
                foreach (Column column in table.Columns)
                {
                    if (!column.IsIdentity && !column.IsPrimaryKey || table.Columns.Count == table.PrimaryKeys.Count)
                    {
                        code.Append("           if (entity[\"" + this.toPublicPropertyName(column) + "\"] != null)\n");
                        code.Append("               filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, column) + "\", entity." + this.toPublicPropertyName(column) + "));\n");
                    }
                }
                code.Append("\n");
                if (table.HasIdentityColumn)
                    code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\", entity." + this.toPublicPropertyName(table.IdentityColumn, true) + "));\n");
                else if (table.HasPrimaryKeys)
                {
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        // For composite keys each value comes from its property under the
                        // primary-key naming form and is bound as @primaryKey plus the ordinal.
                        code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\", entity." + this.toPublicPropertyName(table.PrimaryKeys[i], true) + "));\n");
                    }
                }
                code.Append("\n");
                // An update that affects no rows throws, so a key that matches nothing is reported
                // to the caller.
                code.Append("           if (this.command.ExecuteNonQuery(cmd.ToString(), filterParameters.ToArray()) <= 0)\n");
                code.Append("               throw new Exception(\"Unable to update the entity, Sql command returned 0 as a response to the update.\");\n");
                code.Append("\n");
                code.Append("           return entity;\n");
                code.Append("       }\n");
                #endregion Update Entity Overload
                code.Append("       #endregion Update\n");

                code.Append("\n");
                code.Append("       #region Delete\n");
                if (table.HasIdentityColumn || table.HasPrimaryKeys)
                {
                    #region Delete Record Overload
                    if (table.HasIdentityColumn)
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                    else if (table.HasPrimaryKeys)
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                    code.Append("       /// <param name=\"entity\">The Entity.</param>\n");
                    // Delete(entity) passes the entity's identity value, or its key property
                    // values in PrimaryKeys order, to the key-based Delete.
                    code.Append("       public void Delete(" + toEntityType(table) + " entity)\n");
                    code.Append("       {\n");
                    if (table.HasIdentityColumn)
                        code.Append("           this.Delete(entity." + this.toPublicPropertyName(table.IdentityColumn, true) + ");\n");
                    else if (table.HasPrimaryKeys)
                        code.Append("           this.Delete(" + dynamicPrimaryKeyPropertyNameDescriptions.ToString() + ");\n");
                    code.Append("       }\n");

                    if (table.HasIdentityColumn)
                    {
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                        code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                        code.Append("       public void Delete(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                    }
                    else if (table.HasPrimaryKeys)
                    {
                        code.Append(CodeWriter.toSummaryDescription("Deletes a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                        code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                        code.Append("       public void Delete(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                    }
                    // The key-based Delete builds delete from the table with the same key where
                    // clause as Update, and binds its arguments under the same key parameter
                    // names.
                    code.Append("       {\n");
                    code.Append("           StringBuilder cmd = new StringBuilder();\n");
                    code.Append("           cmd.Append(\"delete from " + this.toSqlExpressionTableName(table) + " \");\n");
                    if (table.HasIdentityColumn)
                        code.Append("           cmd.Append(\"where " + this.toSqlExpressionColumnName(table, table.IdentityColumn, true) + "=" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\");\n");
                    else if (table.HasPrimaryKeys)
                    {
                        code.Append("           cmd.Append(\"where ");
                        for (int i = 0; i < table.PrimaryKeys.Count; i++)
                        {
                            code.Append((i == 0 ? "" : "           cmd.Append(\" and ") + this.toSqlExpressionColumnName(table, table.PrimaryKeys[i], true) + "=" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\");\n");
                        }
                    }
                    code.Append("\n");
                    code.Append("           Parameters filterParameters = new Parameters();\n");
                    if (table.HasIdentityColumn)
                        code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\", " + toMethodParameterName(table.IdentityColumn) + "));\n");
                    else if (table.HasPrimaryKeys)
                    {
                        for (int i = 0; i < table.PrimaryKeys.Count; i++)
                        {
                            // Arguments are bound by toMethodParameterName, matching the signature
                            // built from dynamicPrimaryKeyParameters.
                            code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\", " + toMethodParameterName(table.PrimaryKeys[i]) + "));\n");
                        }
                    }
                    code.Append("\n");
                    code.Append("           if (this.command.ExecuteNonQuery(cmd.ToString(), filterParameters.ToArray()) <= 0)\n");
                    // Zero deleted rows throw, as with Update.
                    code.Append("               throw new Exception(\"Unable to delete the entity, Sql command returned 0 as a response to the delete.\");\n");
                    code.Append("       }\n");
                    code.Append("\n");
                    #endregion Delete Record Overload
                }

                code.Append(CodeWriter.toSummaryDescription("Deletes records from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expression used."));
                code.Append("       public long Delete()\n");
                code.Append("       {\n");
                // The parameterless Delete uses the stored filter and parameters.
                code.Append("           return Delete(this._filterExpression, this._filterParameters);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Deletes records from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                code.Append("       public long Delete(String filterExpression, Parameters filterParameters)\n");
                code.Append("       {\n");
                code.Append("           StringBuilder cmd = new StringBuilder();\n");
                // Three shapes of statement. No filter and no join gives delete plus the table
                // with no where clause, which removes every row. A filter without a join gives
                // delete from the table where the filter holds. A join gives the T-SQL form delete
                // table from table join, followed by where and the filter. A null filterParameters
                // is passed on as a null array.
                code.Append("           if (String.IsNullOrEmpty(filterExpression) && String.IsNullOrEmpty(this._joinExpression))\n");
                code.Append("               cmd.Append(\"delete " + this.toSqlExpressionTableName(table) + "\");\n");
                code.Append("           else\n");
                code.Append("           {\n");
                code.Append("               if (String.IsNullOrEmpty(this._joinExpression))\n");
                code.Append("                  cmd.Append(\"delete from " + this.toSqlExpressionTableName(table) + " \");\n");
                code.Append("               else\n");
                code.Append("               {\n");
                code.Append("                  cmd.Append(\"delete " + this.toSqlExpressionTableName(table) + " \");\n");
                code.Append("                  cmd.Append(\"from " + this.toSqlExpressionTableName(table) + " \");\n");
                code.Append("                  cmd.Append(this._joinExpression + \" \");\n");
                code.Append("               }\n");
                code.Append("\n");
                code.Append("               cmd.Append(\"where \" + filterExpression);\n");
                code.Append("           }\n");
                code.Append("\n");
                code.Append("           return this.command.ExecuteNonQuery(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray());\n");
                code.Append("       }\n");
                code.Append("       #endregion Delete\n");
                code.Append("\n");
                #endregion Delete Methods
            }
            if (table.HasIdentityColumn || table.HasPrimaryKeys)
            {
                #region Get Methods
                // Get(key) fills in the stored select expression. Get(selectExpression, key)
                // selects from the table by key only, without JoinExpression or FilterExpression.
                code.Append("       #region Get\n");
                #region Get Record Overload
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                    code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("       public " + toEntityType(table) + " Get(" + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                    code.Append("       {\n");
                    // Because Get forwards the stored select expression, changing SelectExpression
                    // changes which columns Get loads.
                    code.Append("           return Get(this._selectExpression, " + toMethodParameterName(table.IdentityColumn) + ");\n");
                    code.Append("       }\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                    code.Append("       public " + toEntityType(table) + " Get(" + dynamicPrimaryKeyParameters.ToString() + ")\n");
                    code.Append("       {\n");
                    code.Append("           return Get(this._selectExpression, " + dynamicPrimaryKeyParameterValues.ToString() + ");\n");
                    code.Append("       }\n");
                }
                #endregion Get Record Overload
                #region Get Select Record Overload
                if (table.HasIdentityColumn)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's identity key {" + this.toSqlExpressionColumnName(table, table.IdentityColumn) + "}"));
                    code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.Append("       /// <param name=\"" + toMethodParameterName(table.IdentityColumn) + "\">The IdentityKey.</param>\n");
                    code.Append("       public " + toEntityType(table) + " Get(string selectExpression, " + toCSharpDataType(table.IdentityColumn) + " " + toMethodParameterName(table.IdentityColumn) + ")\n");
                }
                else if (table.HasPrimaryKeys)
                {
                    code.Append(CodeWriter.toSummaryDescription("Gets a specific record from " + this.toSqlExpressionTableName(table) + " based on the Record's primary key(s) {" + dynamicPrimaryKeySqlSelectExpression.ToString() + "}"));
                    code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                    code.AppendFormat(dynamicPrimaryKeyParameterNameDescriptions.ToString(), "       ");
                    code.Append("       public " + toEntityType(table) + " Get(string selectExpression, " + dynamicPrimaryKeyParameters.ToString() + ")\n");
                }
                code.Append("       {\n");
                code.Append("           StringBuilder cmd = new StringBuilder();\n");
                code.Append("           cmd.Append(\"select \");\n");
                code.Append("           cmd.Append(selectExpression + \" \");\n");
                code.Append("           cmd.Append(\"from " + this.toSqlExpressionTableName(table) + " \");\n");
                if (table.HasIdentityColumn)
                    code.Append("           cmd.Append(\"where " + this.toSqlExpressionColumnName(table, table.IdentityColumn, true) + "=" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\");\n");
                else if (table.HasPrimaryKeys)
                {
                    code.Append("           cmd.Append(\"where ");
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        code.Append((i == 0 ? "" : "           cmd.Append(\" and ") + this.toSqlExpressionColumnName(table, table.PrimaryKeys[i], true) + "=" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\");\n");
                    }
                }
                code.Append("\n");
                code.Append("           Parameters filterParameters = new Parameters();\n");
                if (table.HasIdentityColumn)
                    code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.IdentityColumn, true) + "\", " + toMethodParameterName(table.IdentityColumn) + "));\n");
                else if (table.HasPrimaryKeys)
                {
                    for (int i = 0; i < table.PrimaryKeys.Count; i++)
                    {
                        code.Append("           filterParameters.Add(new SqlParameter(\"" + this.toSqlParameterName(table, table.PrimaryKeys[i], true) + "\", " + toMethodParameterName(table.PrimaryKeys[i]) + "));\n");
                    }
                }
                code.Append("\n");
                // Results go through ToList, which also replaces _list. The first entity is
                // returned.
                code.Append("           " + this.toEntityCollectionType(table) + " list = ToList(this.command.ExecuteReader(cmd.ToString(), filterParameters.ToArray()));\n");
                code.Append("           if (list.Count > 0)\n");
                code.Append("               return list[0];\n");
                code.Append("           else\n");
                // An empty result throws. For identity tables the message includes the requested
                // identity value; for key tables it is a fixed text.
                if (table.HasIdentityColumn)
                    code.Append("               throw new Exception(\"No record found with identityKey equaling '\" + " + toMethodParameterName(table.IdentityColumn) + " + \"'\");\n");
                else if (table.HasPrimaryKeys)
                    code.Append("               throw new Exception(\"No record found by the specified primary key(s)\");\n");
                code.Append("       }\n");
                #endregion Get Select Record Overload
                code.Append("       #endregion Get\n");
                code.Append("\n");
                #endregion Get Methods
            }

            #region Select Methods
            code.Append("       #region Select\n");
            #region Select Overloads
            // The Select overloads form a chain in which each fills one missing piece from stored
            // state: the filter, then the sort, then the parameters, then the select expression.
            // All paths end in the four-argument overload that builds the SQL.
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       public " + toEntityCollectionType(table) + " Select()\n");
            code.Append("       {\n");
            code.Append("           return Select(this._filterExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           return Select(filterExpression, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return Select(filterExpression, this._filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       public " + toEntityCollectionType(table) + " Select(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           return Select(filterExpression, filterParameters, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            // The three-piece overload supplies the stored select expression and reaches the
            // builder.
            code.Append("           return Select(this._selectExpression, filterExpression, filterParameters, sortExpression);\n");
            code.Append("       }\n");
            #endregion Select Overloads
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String selectExpression, String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           return Select(selectExpression, filterExpression, filterParameters, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String selectExpression, String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return Select(selectExpression, filterExpression, this._filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects records from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " Select(String selectExpression, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           StringBuilder cmd = new StringBuilder();\n");
            // An empty select expression falls back to the full column list. The join, where and
            // order by pieces are added only when non-empty, so filter Name=@Name with sort Name
            // gives select Id,Name from the table where Name=@Name order by Name.
            code.Append("           if (!String.IsNullOrEmpty(selectExpression))\n");
            code.Append("               cmd.Append(\"select \" + selectExpression + \" \");\n");
            code.Append("           else\n");
            code.Append("               cmd.Append(\"select " + this.toSqlSelectExpression(table) + " \");\n");
            code.Append("\n");
            code.Append("           cmd.Append(\"from " + this.toSqlExpressionTableName(table) + "\");\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
            code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
            code.Append("               cmd.Append(\" where \" + filterExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(sortExpression))\n");
            code.Append("               cmd.Append(\" order by \" + sortExpression);\n");
            code.Append("\n");
            // A null filterParameters becomes a null array. The reader is consumed and closed by
            // CreateList through ToList.
            code.Append("           return ToList(this.command.ExecuteReader(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray()));\n");
            code.Append("       }\n");
            code.Append("       #endregion Select\n");
            code.Append("\n");

            #region SelectOne/SelectFirst
            code.Append("       #region SelectOne\n");
            // The SelectOne overloads chain the same way as Select and end in a query that returns
            // the first row or null.
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       public " + toEntityType(table) + " SelectOne()\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(this._filterExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(filterExpression, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(filterExpression, this._filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Select a records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       public " + toEntityType(table) + " SelectOne(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(filterExpression, filterParameters, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(this._selectExpression, filterExpression, filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String selectExpression, String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(selectExpression, filterExpression, filterParameters, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String selectExpression, String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectOne(selectExpression, filterExpression, this._filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record from " + this.toSqlExpressionTableName(table) + " based on the current Select, Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"selectExpression\">The Select Expression.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityType(table) + " SelectOne(String selectExpression, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           StringBuilder cmd = new StringBuilder();\n");
            code.Append("           if (!String.IsNullOrEmpty(selectExpression))\n");
            code.Append("               cmd.Append(\"select \" + selectExpression + \" \");\n");
            code.Append("           else\n");
            code.Append("               cmd.Append(\"select " + this.toSqlSelectExpression(table) + " \");\n");
            code.Append("\n");
            code.Append("           cmd.Append(\"from " + this.toSqlExpressionTableName(table) + "\");\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
            code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
            code.Append("               cmd.Append(\" where \" + filterExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(sortExpression))\n");
            code.Append("               cmd.Append(\" order by \" + sortExpression);\n");
            code.Append("\n");
            // The whole query runs and every row becomes an entity before the first one is taken,
            // so sortExpression decides which row is returned.
            code.Append("           " + this.toEntityCollectionType(table) + " list = ToList(this.command.ExecuteReader(cmd.ToString(), filterParameters.ToArray()));\n");
            code.Append("           if (list.Count > 0)\n");
            code.Append("               return list[0];\n");
            code.Append("           else\n");
            code.Append("               return null;\n");
            code.Append("       }\n");
            code.Append("       #endregion Select\n");
            code.Append("\n");
            #endregion SelectOne/SelectFirst

            #region SelectTop
            // SelectTop writes top N after select, with N as integer text. It always uses the
            // stored SelectExpression rather than a parameter, falling back to all columns when
            // that is empty.
            code.Append("       #region SelectTop\n");
            code.Append(CodeWriter.toSummaryDescription("Selects the top X records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"numberOfRecords\">The maximum number of record to return.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " SelectTop(int numberOfRecords)\n");
            code.Append("       {\n");
            code.Append("           return SelectTop(numberOfRecords, this._filterExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects the top X records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"numberOfRecords\">The maximum number of record to return.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " SelectTop(int numberOfRecords, String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectTop(numberOfRecords, filterExpression, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects top X records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"numberOfRecords\">The maximum number of record to return.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " SelectTop(int numberOfRecords, String filterExpression, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           return SelectTop(numberOfRecords, filterExpression, this._filterParameters, sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects the top X records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"numberOfRecords\">The maximum number of record to return.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " SelectTop(int numberOfRecords, String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            code.Append("           return SelectTop(numberOfRecords, filterExpression, filterParameters, this._sortExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects the top X records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
            code.Append("       /// <param name=\"numberOfRecords\">The maximum number of record to return.</param>\n");
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " SelectTop(int numberOfRecords, String filterExpression, Parameters filterParameters, String sortExpression)\n");
            code.Append("       {\n");
            code.Append("           StringBuilder cmd = new StringBuilder();\n");
            code.Append("           if (!String.IsNullOrEmpty(this._selectExpression))\n");
            code.Append("               cmd.Append(\"select top \" + numberOfRecords + \" \" + this._selectExpression + \" \");\n");
            code.Append("           else\n");
            // Fallback to the full column list when the stored select expression is empty.
            code.Append("               cmd.Append(\"select top \" + numberOfRecords + \" " + this.toSqlSelectExpression(table) + " \");\n");
            code.Append("\n");
            code.Append("           cmd.Append(\"from " + this.toSqlExpressionTableName(table) + "\");\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
            code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
            code.Append("               cmd.Append(\" where \" + filterExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(sortExpression))\n");
            code.Append("               cmd.Append(\" order by \" + sortExpression);\n");
            code.Append("\n");
            code.Append("           return ToList(this.command.ExecuteReader(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray()));\n");
            code.Append("       }\n");
            code.Append("       #endregion SelectTop\n");
            code.Append("\n");
            #endregion SelectTop

            #region SelectByPage
            // Paging members are emitted only when enablePaging is set.
            if (enablePaging)
            {
                code.Append("       #region SelectByPage\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a range of records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       public " + toEntityCollectionType(table) + " SelectByPage(int startRowIndex, int maximumRows)\n");
                code.Append("       {\n");
                // Chain as in Select: the two-argument form takes the stored filter, and later
                // forms take the stored parameters and sort.
                code.Append("           return this.SelectByPage(startRowIndex, maximumRows, this._filterExpression);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a range of records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       public " + toEntityCollectionType(table) + " SelectByPage(int startRowIndex, int maximumRows, String filterExpression)\n");
                code.Append("       {\n");
                code.Append("           return this.SelectByPage(startRowIndex, maximumRows, filterExpression, this._filterParameters, this._sortExpression);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a range of records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
                code.Append("       public " + toEntityCollectionType(table) + " SelectByPage(int startRowIndex, int maximumRows, String filterExpression, String sortExpression)\n");
                code.Append("       {\n");
                code.Append("           return this.SelectByPage(startRowIndex, maximumRows, filterExpression, this._filterParameters, sortExpression);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a range of records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                code.Append("       public " + toEntityCollectionType(table) + " SelectByPage(int startRowIndex, int maximumRows, String filterExpression, Parameters filterParameters)\n");
                code.Append("       {\n");
                code.Append("           return this.SelectByPage(startRowIndex, maximumRows, filterExpression, filterParameters, this._sortExpression);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a range of records from " + this.toSqlExpressionTableName(table) + " based on the current Filter and Sort Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                code.Append("       /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
                code.Append("       public " + toEntityCollectionType(table) + " SelectByPage(int startRowIndex, int maximumRows, String filterExpression, Parameters filterParameters, String sortExpression)\n");
                code.Append("       {\n");
                // A page size of zero or less returns an empty list without touching the database.
                code.Append("           if (maximumRows <= 0)\n");
                code.Append("               return new " + toEntityCollectionType(table) + "();\n");
                code.Append("\n");
                if (this.databaseType == DatabaseType.SqlClient)
                {
                    #region SelectByPage StoredProcedure and Cursor Script
                    // Server-side paging needs a key to identify rows and uses the identity
                    // column, or only the first primary key column. Keyless SqlClient tables get a
                    // method body that throws NotSupportedException at run time.
                    if (table.HasIdentityColumn || table.HasPrimaryKeys)
                    {
                        code.Append("           StringBuilder cmd = new StringBuilder();\n");
                        code.Append("           Parameters parameters = new Parameters();\n");
                        code.Append("\n");
                        // The paging parameters go into a new Parameters instance built from
                        // filterParameters, not into filterParameters itself. A null
                        // filterParameters leaves the new collection empty.
                        code.Append("           if (filterParameters != null)\n");
                        code.Append("               parameters = new Parameters(filterParameters);\n");
                        code.Append("\n");
                        code.Append("           if (_selectByPageCommandType == CommandType.StoredProcedure)\n");
                        code.Append("           {\n");
                        // Stored-procedure mode calls a procedure named SelectByPage, prefixed
                        // with dbo when includeProcedureSchemaName is set. Its inputs are the key
                        // column and SQL type, the stored select expression, table expression,
                        // filter, a null group expression, sort, start index and page size.
                        code.Append("               cmd.Append(\"" + (includeProcedureSchemaName == true ? "dbo." : String.Empty) + "SelectByPage\");\n");
                        if (table.HasIdentityColumn)
                        {
                            // The key column is sent as its SQL expression, using the key
                            // placeholder form for an unnamed key, and its SqlType is sent as
                            // text.
                            code.Append("               parameters.Add(new SqlParameter(\"@primaryKeyColumn\", \"" + toSqlExpressionColumnName(table, table.IdentityColumn, true) + "\"));\n");
                            code.Append("               parameters.Add(new SqlParameter(\"@primaryKeyType\", \"" + table.IdentityColumn.SqlType + "\"));\n");
                        }
                        else if (table.HasPrimaryKeys)
                        {
                            code.Append("               parameters.Add(new SqlParameter(\"@primaryKeyColumn\", \"" + toSqlExpressionColumnName(table, table.PrimaryKeys[0], true) + "\"));\n");
                            code.Append("               parameters.Add(new SqlParameter(\"@primaryKeyType\", \"" + table.PrimaryKeys[0].SqlType + "\"));\n");
                        }
                        code.Append("               parameters.Add(new SqlParameter(\"@selectExpression\", this._selectExpression));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@tableExpression\", \"" + toSqlExpressionTableName(table) + "\"));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@filterExpression\", filterExpression));\n");
                        // @groupExpression is always DBNull.Value.
                        code.Append("               parameters.Add(new SqlParameter(\"@groupExpression\", DBNull.Value));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@sortExpression\", sortExpression));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@startRowIndex\", startRowIndex));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@maximumRows\", maximumRows));\n");
                        code.Append("           }\n");
                        code.Append("           else\n");
                        code.Append("           {\n");
                        // Text mode builds one T-SQL batch. It declares a variable of the key's
                        // SQL type and a table variable, opens a dynamic read-only cursor over the
                        // key column with join, filter and sort applied, and moves it with FETCH
                        // RELATIVE @startRowIndex. It then copies keys into the table variable
                        // until @maximumRows reaches zero or fetching stops.
                        if (table.HasIdentityColumn)
                        {
                            code.Append("               cmd.Append(\"declare @primaryKeyColumn  " + table.IdentityColumn.SqlType + " \");\n");
                            // The table variable's column is declared PRIMARY KEY with the key's
                            // SQL type, so each collected key is stored once.
                            code.Append("               cmd.Append(\"declare @tblPrimaryKeys TABLE (PK " + table.IdentityColumn.SqlType + " NOT NULL PRIMARY KEY) \");\n");
                            code.Append("               cmd.Append(\"declare cursPager CURSOR DYNAMIC READ_ONLY for \");\n");
                            code.Append("\n");
                            code.Append("               cmd.Append(\"select " + this.toSqlExpressionColumnName(table, table.IdentityColumn, true) + " from " + this.toSqlExpressionTableName(table) + " \");\n");
                        }
                        else if (table.HasPrimaryKeys)
                        {
                            code.Append("               cmd.Append(\"declare @primaryKeyColumn  " + table.PrimaryKeys[0].SqlType + " \");\n");
                            code.Append("               cmd.Append(\"declare @tblPrimaryKeys TABLE (PK " + table.PrimaryKeys[0].SqlType + " NOT NULL PRIMARY KEY) \");\n");
                            code.Append("               cmd.Append(\"declare cursPager CURSOR DYNAMIC READ_ONLY for \");\n");
                            code.Append("\n");
                            code.Append("               cmd.Append(\"select " + this.toSqlExpressionColumnName(table, table.PrimaryKeys[0], true) + " from " + this.toSqlExpressionTableName(table) + " \");\n");
                        }
                        code.Append("\n");
                        code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
                        code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
                        code.Append("\n");
                        code.Append("               if (!String.IsNullOrEmpty(filterExpression))\n");
                        code.Append("                   cmd.Append(\" where \" + filterExpression);\n");
                        code.Append("\n");
                        code.Append("               if (!String.IsNullOrEmpty(sortExpression))\n");
                        code.Append("                   cmd.Append(\" order by \" + sortExpression + \" \");\n");
                        code.Append("\n");
                        code.Append("               cmd.Append(\"OPEN cursPager \");\n");
                        code.Append("               cmd.Append(\"FETCH RELATIVE @startRowIndex from cursPager into @primaryKeyColumn \");\n");
                        code.Append("               cmd.Append(\"set NOCOUNT ON \");\n");
                        // The loop decrements @maximumRows once per stored key, so a page size of
                        // 10 stores at most 10 keys, and fewer when the cursor runs out of rows
                        // first.
                        code.Append("               cmd.Append(\"while @maximumRows > 0 and @@FETCH_STATUS = 0 \");\n");
                        code.Append("               cmd.Append(\"begin \");\n");
                        code.Append("               cmd.Append(\"insert @tblPrimaryKeys (PK) VALUES (@primaryKeyColumn) \");\n");
                        code.Append("               cmd.Append(\"FETCH NEXT from cursPager into @primaryKeyColumn \");\n");
                        code.Append("               cmd.Append(\"set @maximumRows = @maximumRows - 1 \");\n");
                        code.Append("               cmd.Append(\"end \");\n");
                        // The cursor is closed and deallocated inside the batch, before the final
                        // select.
                        code.Append("               cmd.Append(\"CLOSE cursPager \");\n");
                        code.Append("               cmd.Append(\"DEALLOCATE cursPager \");\n");
                        code.Append("\n");
                        if (table.HasIdentityColumn)
                        {
                            // The final select joins the table to the collected keys and reapplies
                            // filter and sort, so the page comes back in sort order.
                            code.Append("               cmd.Append(\"select \" + this._selectExpression + \" from " + this.toSqlExpressionTableName(table) + " join @tblPrimaryKeys tblPrimaryKeys ON " + this.toSqlExpressionColumnName(table, table.IdentityColumn, true) + " = tblPrimaryKeys.PK \");\n");
                        }
                        else if (table.HasPrimaryKeys)
                        {
                            code.Append("               cmd.Append(\"select \" + this._selectExpression + \" from " + this.toSqlExpressionTableName(table) + " join @tblPrimaryKeys tblPrimaryKeys ON " + this.toSqlExpressionColumnName(table, table.PrimaryKeys[0], true) + " = tblPrimaryKeys.PK \");\n");
                        }
                        code.Append("               if (!String.IsNullOrEmpty(filterExpression))\n");
                        code.Append("                   cmd.Append(\" where \" + filterExpression);\n");
                        code.Append("\n");
                        code.Append("               if (!String.IsNullOrEmpty(sortExpression))\n");
                        code.Append("                   cmd.Append(\" order by \" + sortExpression);\n");
                        code.Append("\n");
                        // Text mode binds @startRowIndex and @maximumRows as ordinary batch
                        // parameters. The loop changes the @maximumRows value inside the batch.
                        code.Append("               parameters.Add(new SqlParameter(\"@startRowIndex\", startRowIndex));\n");
                        code.Append("               parameters.Add(new SqlParameter(\"@maximumRows\", maximumRows));\n");
                        code.Append("           }\n");
                        code.Append("\n");
                        // Both modes run through one ExecuteReader call that receives the chosen
                        // command type, and ToList turns the reader into entities.
                        code.Append("           return ToList(this.command.ExecuteReader(cmd.ToString(), _selectByPageCommandType, parameters.ToArray()));\n");
                    }
                    else
                    {
                        code.Append("           throw new NotSupportedException(\"SelectByPage is only support on a " + table.Type.ToString() + " with an identity key or primary key.\");\n");
                    }
                    #endregion SelectByPage StoredProcedure and Cursor SQL
                }
                else
                {
                    // Without SqlClient, paging happens in memory. All filtered rows are loaded,
                    // then List.GetRange takes the page; it throws unless startRowIndex plus
                    // maximumRows stays within the row count. The page is also stored in _list.
                    code.Append("           this._list = this.Select(filterExpression, filterParameters, sortExpression);\n");
                    code.Append("           this._list = this._list.GetRange(startRowIndex, maximumRows);\n");
                    code.Append("\n");
                    code.Append("           return this._list;\n");
                }
                code.Append("       }\n");
                code.Append("       #endregion SelectByPage\n");
                code.Append("\n");
            }
            #endregion SelectByPage

            #region SelectCount
            code.Append("       #region SelectCount\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       public long SelectCount()\n");
            code.Append("       {\n");
            code.Append("           return this.SelectCount(this._filterExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public long SelectCount(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           return this.SelectCount(filterExpression, this._filterParameters);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public long SelectCount(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");
            // The count query applies the stored join and the given filter, and Convert.ToInt64
            // turns the scalar into a long.
            code.Append("           StringBuilder cmd = new StringBuilder(\"select count(*) from " + this.toSqlExpressionTableName(table) + "\");\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
            code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
            code.Append("\n");
            code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
            code.Append("               cmd.Append(\" where \" + filterExpression);\n");
            code.Append("\n");
            // A null filterParameters is passed on as a null array.
            code.Append("           return Convert.ToInt64(this.command.ExecuteScalar(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray()));\n");
            code.Append("       }\n");
            if (enablePaging)
            {
                code.Append("\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       public long SelectCount(int startRowIndex, int maximumRows)\n");
                code.Append("       {\n");
                code.Append("           return this.SelectCount(this._filterExpression, startRowIndex, maximumRows);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       public long SelectCount(String filterExpression, int startRowIndex, int maximumRows)\n");
                code.Append("       {\n");
                code.Append("           return this.SelectCount(filterExpression, this._filterParameters, startRowIndex, maximumRows);\n");
                code.Append("       }\n");
                code.Append(CodeWriter.toSummaryDescription("Selects a record count from " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
                code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                code.Append("       /// <param name=\"startRowIndex\">The Starting Row Index.</param>\n");
                code.Append("       /// <param name=\"maximumRows\">The Maximum Rows.</param>\n");
                code.Append("       public long SelectCount(String filterExpression, Parameters filterParameters, int startRowIndex, int maximumRows)\n");
                code.Append("       {\n");
                // The paged count runs SelectByPage and returns how many rows the requested page
                // holds, not the total row count.
                code.Append("           return this.SelectByPage(startRowIndex, maximumRows, filterExpression, filterParameters).Count;\n");
                code.Append("       }\n");
            }
            code.Append("       #endregion SelectCount\n");
            code.Append("\n");
            #endregion SelectCount

            #region Exists
            code.Append("       #region Exists\n");
            code.Append(CodeWriter.toSummaryDescription("Checks if any records exists in " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       public bool Exists()\n");
            code.Append("       {\n");
            code.Append("           return this.Exists(this._filterExpression);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Checks if any records exists in " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       public bool Exists(String filterExpression)\n");
            code.Append("       {\n");
            code.Append("           return this.Exists(filterExpression, this._filterParameters);\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Checks if any records exists in " + this.toSqlExpressionTableName(table) + " based on the current Filter Expressions used."));
            code.Append("       /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
            code.Append("       /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
            code.Append("       public bool Exists(String filterExpression, Parameters filterParameters)\n");
            code.Append("       {\n");

            // On SqlClient, Exists uses an if exists, select 1, else select 0 batch, and
            // Convert.ToBoolean maps the scalar to true or false. Other database types count
            // matching rows and test for more than zero.
            if (this.databaseType == DatabaseType.SqlClient)
            {
                code.Append("           StringBuilder cmd = new StringBuilder();\n");
                code.Append("           cmd.Append(\"if exists (select * from " + this.toSqlExpressionTableName(table) + "\");\n");
                code.Append("\n");
                code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
                code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
                code.Append("\n");
                code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
                code.Append("               cmd.Append(\" where \" + filterExpression);\n");
                code.Append("\n");
                code.Append("           cmd.Append(\") select 1 else select 0\");\n");
                code.Append("\n");
                code.Append("           return Convert.ToBoolean(this.command.ExecuteScalar(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray()));\n");
            }
            else
            {
                code.Append("           StringBuilder cmd = new StringBuilder(\"select count(*) from " + this.toSqlExpressionTableName(table) + "\");\n");
                code.Append("\n");
                code.Append("           if (!String.IsNullOrEmpty(this._joinExpression))\n");
                code.Append("               cmd.Append(\" \" + this._joinExpression);\n");
                code.Append("\n");
                code.Append("           if (!String.IsNullOrEmpty(filterExpression))\n");
                code.Append("               cmd.Append(\" where \" + filterExpression);\n");
                code.Append("\n");
                // Convert.ToInt32 of the count(*) scalar is compared with zero.
                code.Append("           return Convert.ToInt32(this.command.ExecuteScalar(cmd.ToString(), filterParameters == null ? null : filterParameters.ToArray())) > 0;\n");
            }
            code.Append("       }\n");
            code.Append("       #endregion Exists\n");
            code.Append("\n");
            #endregion Exists
            #endregion Select Methods

            #region CreateList
            // Instance ToList clears the previous _list, then stores the new one. Every Select,
            // Get, SelectOne, SelectTop or SelectByPage call therefore empties the list an earlier
            // call returned on the same object.
            code.Append("       #region ToList\n");
            code.Append(CodeWriter.toSummaryDescription("Returns a Populated List from the records in the SqlDataReader."));
            code.Append("       /// <param name=\"dataReader\">The SqlDataReader Containing the Records.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " ToList(SqlDataReader dataReader)\n");
            code.Append("       {\n");
            code.Append("           if (this._list != null)\n");
            code.Append("               this._list.Clear();\n");
            code.Append("\n");
            code.Append("           this._list = " + toClassName(table) + ".CreateList(dataReader);\n");
            code.Append("\n");
            code.Append("           return this._list;\n");
            code.Append("       }\n");
            code.Append(CodeWriter.toSummaryDescription("Returns a Populated List from the records in the DataTable."));
            code.Append("       /// <param name=\"dataTable\">The DataTable Containing the Records.</param>\n");
            code.Append("       public " + toEntityCollectionType(table) + " ToList(DataTable dataTable)\n");
            code.Append("       {\n");
            code.Append("           if (this._list != null)\n");
            code.Append("               this._list.Clear();\n");
            code.Append("\n");
            code.Append("           this._list = " + toClassName(table) + ".CreateList(dataTable);\n");
            code.Append("\n");
            code.Append("           return this._list;\n");
            code.Append("       }\n");
            code.Append("       #endregion ToList\n");
            code.Append("\n");
            #endregion CreateList

            #region Inheritance
            #region IEnumerable Members
            // GetEnumerator enumerates DataSource, so each foreach over the object runs a fresh
            // List query.
            code.Append("       #region Inheritance\n");
            code.Append("       #region IEnumerable Members\n");
            code.Append(CodeWriter.toSummaryDescription("Gets an Enumerator for the List."));
            code.Append("       public IEnumerator GetEnumerator()\n");
            code.Append("       {\n");
            code.Append("           return this.DataSource.GetEnumerator();\n");
            code.Append("       }\n");
            code.Append("       #endregion IEnumerable Members\n");
            code.Append("\n");
            #endregion IEnumerable Members

            #region IDisposable Members
            code.Append("       #region IDisposable Members\n");
            code.Append(CodeWriter.toSummaryDescription("Clean up any resources being used."));
            // Dispose releases the command and drops the stored state, and the static wrappers
            // rely on it through their using blocks. Afterwards command is null, so no further
            // query can run on the object.
            code.Append("       public void Dispose()\n");
            code.Append("       {\n");
            code.Append("           if (this.command != null)\n");
            code.Append("           {\n");
            // The command is disposed before being set to null. The null check makes a second
            // Dispose skip it.
            code.Append("               this.command.Dispose();\n");
            code.Append("               this.command = null;\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           if (this._selectExpression != null)\n");
            code.Append("               this._selectExpression = null;\n");
            code.Append("           if (this._filterExpression != null)\n");
            code.Append("               this._filterExpression = null;\n");
            code.Append("           if (this._sortExpression != null)\n");
            code.Append("               this._sortExpression = null;\n");
            code.Append("\n");
            code.Append("           if (this._filterParameters != null)\n");
            code.Append("           {\n");
            code.Append("               this._filterParameters.Clear();\n");
            code.Append("               this._filterParameters = null;\n");
            code.Append("           }\n");
            code.Append("\n");
            code.Append("           if (this._list != null)\n");
            code.Append("           {\n");
            // Clearing the stored list empties the list returned by the last Select-family call.
            // The static wrappers copy the list or take its element before this runs.
            code.Append("               this._list.Clear();\n");
            code.Append("               this._list = null;\n");
            code.Append("           }\n");
            code.Append("       }\n");
            code.Append("       #endregion IDisposable Members\n");
            code.Append("\n");
            #endregion IDisposable Members
            code.Append(Resources.GetText("Templates.Database.Tables.BusinessObjectClass.ITypedList.cs"));
            code.Append("       #endregion Inheritance\n");
            code.Append("       #endregion Members\n");
            // The outer class closes without a trailing newline before the text is placed into the
            // template.
            code.Append("    }");
            #endregion Inheritance


            // With includeTableSchemaName, the template namespace gains the safe schema name as a
            // last segment, under Database.Tables for tables and Database.Views for views.
            // Same-named tables in different schemas therefore land in different namespaces. For
            // example, NameSpace App.Data and schema Sales move App.Data.Database.Tables to
            // App.Data.Database.Tables.Sales.
            if (includeTableSchemaName == true)
            {
                if (table.Type == EntityType.Table)
                {
                    // With an empty NameSpace the text to replace starts at Database.Tables;
                    // otherwise the template namespace is put in front of it.
                    if (String.IsNullOrEmpty(codeTemplate.NameSpace))
                        codeTemplate.ChangeNamespace("Database.Tables", "Database.Tables." + CodeWriter.CSafe(table.SchemaName));
                    else
                        codeTemplate.ChangeNamespace(codeTemplate.NameSpace + ".Database.Tables", codeTemplate.NameSpace + ".Database.Tables." + CodeWriter.CSafe(table.SchemaName));
                }
                else
                {
                    // Views follow the same rule under the Database.Views segment.
                    if (String.IsNullOrEmpty(codeTemplate.NameSpace))
                        codeTemplate.ChangeNamespace("Database.Views", "Database.Views." + CodeWriter.CSafe(table.SchemaName));
                    else
                        codeTemplate.ChangeNamespace(codeTemplate.NameSpace + ".Database.Views", codeTemplate.NameSpace + ".Database.Views." + CodeWriter.CSafe(table.SchemaName));
                }
            }

            // The generated class replaces the ClassArea marker inside the template's Code, in
            // place, and that builder is returned. After this the marker is gone, so a second
            // Generate on the same instance has nowhere to insert its class.
            codeTemplate.Code.Replace("//ClassArea", code.ToString());
            return codeTemplate.Code;
        }
    }
}
