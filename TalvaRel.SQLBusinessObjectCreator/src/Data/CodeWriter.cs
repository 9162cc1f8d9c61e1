/*
 * Holds shared settings and static text helpers for turning database schema metadata into C#
 * source. The static tools map DbType and OleDbType values to C# type names, runtime Types,
 * default literals and conversion expressions, and build SQL parameter declarations. They also
 * make identifiers and XML doc comment blocks. The instance part keeps five settings from the
 * constructor, plus a nullable-types flag and an access modifier that start as true and Internal,
 * all in protected fields for subclasses. Every DbType switch throws for values it does not list,
 * while OleDbTypeToString returns "Unknown" instead.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalvaRel.Data;
using System.Data.OleDb;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class CodeWriter : IDisposable
    {
        /// <summary>
        /// Line break used in generated text, a bare line feed.
        /// </summary>
        protected const string NL = "\n";
        protected DatabaseType databaseType;
        protected bool includeTableSchemaName;
        protected bool includeTableNameOnColumn;
        protected bool includeFunctionSchemaName;
        protected bool includeProcedureSchemaName;
        /// <summary>
        /// Exposed as UseNullableTypes, and the constructor sets it to true whatever arguments are
        /// given.
        /// </summary>
        protected bool supportNullableTypes;
        /// <summary>
        /// Starts as Internal, and toAccessModifier turns it into the C# keyword text.
        /// </summary>
        protected AccessModifier accessModifier;
        /// <summary>
        /// Names that CSafe escapes with a leading "@". Matching is exact and case-sensitive, so
        /// "Class" passes through unchanged.
        /// </summary>
        private static readonly string[] reservedSystemWords = { "class", "operator", "char", "DateTime" };

        #region Static Tools

        public static string CSafe(string x)
        {
            string returnText = x.Replace(" ", "_").Replace(".", "_");
            if (reservedSystemWords.Contains(returnText, StringComparer.CurrentCulture))
            {
                returnText = "@" + returnText;
            }
            return returnText;
        }

        /// <summary>
        /// Joins the items with ", ", but writes the separator before an item only when the item
        /// before it is non-empty. ("a", "", "c") traces to "a, ", then no comma before "c", giving
        /// "a, c"; ("", "b") gives "b". At least one item is needed, since parameters[0] is read
        /// before the loop starts.
        /// </summary>
        protected static string CommaSeparateParams(params string[] parameters)
        {
            System.Text.StringBuilder rString = new System.Text.StringBuilder(parameters[0]);
            for (int i = 1; i < parameters.Length; i++)
            {
                if (!string.IsNullOrEmpty(parameters[i - 1]))
                {
                    rString.Append(", ");
                }
                rString.Append(parameters[i]);
            }
            return rString.ToString();
        }

        /// <summary>
        /// Returns a display name for an OleDb type. Char and WChar share "Text", and Numeric and
        /// Decimal share "Decimal". Any unlisted type, such as BigInt, gives "Unknown" instead of
        /// throwing.
        /// </summary>
        protected static string OleDbTypeToString(OleDbType type)
        {
            switch (type)
            {
                case OleDbType.Binary:
                    return "Binary";
                case OleDbType.Boolean:
                    return "Bit";
                case OleDbType.UnsignedTinyInt:
                    return "Byte";
                case OleDbType.TinyInt:
                    return "TinyInt";
                case OleDbType.Integer:
                    return "Integer";
                case OleDbType.Currency:
                    return "Currency";
                case OleDbType.Date:
                    return "DateTime";
                case OleDbType.Double:
                    return "Float";
                case OleDbType.Guid:
                    return "UniqueIdentifier";
                case OleDbType.Char:
                case OleDbType.WChar:
                    return "Text";
                case OleDbType.Single:
                    return "Real";
                case OleDbType.SmallInt:
                    return "SmallInt";
                case OleDbType.Numeric:
                case OleDbType.Decimal:
                    return "Decimal";
                default:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Maps a DbType to a runtime Type. Here SByte gives SByte and VarNumeric gives int. The
        /// Ansi string kinds are not listed, so they reach the default and throw.
        /// </summary>
        protected static Type GetCSharpDataType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Binary:
                    return typeof(byte[]);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.Byte:
                    return typeof(byte);
                case DbType.Double:
                    return typeof(double);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    return typeof(DateTime);
                case DbType.Time:
                    return typeof(TimeSpan);
                case DbType.Currency:
                case DbType.Decimal:
                    return typeof(decimal);
                case DbType.Guid:
                    return typeof(Guid);
                case DbType.Int16:
                    return typeof(Int16);
                case DbType.Int32:
                    return typeof(Int32);
                case DbType.Int64:
                    return typeof(Int64);
                case DbType.Object:
                    return typeof(Object);
                case DbType.SByte:
                    return typeof(SByte);
                case DbType.Single:
                    return typeof(Single);
                case DbType.String:
                case DbType.StringFixedLength:
                    return typeof(String);
                case DbType.UInt16:
                    return typeof(UInt16);
                case DbType.UInt32:
                    return typeof(UInt32);
                case DbType.UInt64:
                    return typeof(UInt64);
                case DbType.VarNumeric:
                    return typeof(int);
                case DbType.Xml:
                    return typeof(string);
                default:
                    throw new Exception("Unable to get Type from DbType '" + dbType.ToString() + "'");
            }

        }
        /// <summary>
        /// Rewrites generated ADO.NET code from SqlClient class names to OleDb ones by plain
        /// substring replacement. Any longer name that contains them changes too, so
        /// SqlCommandBuilder becomes OleDbCommandBuilder. Other Sql-prefixed names such as
        /// SqlParameter are left as they are.
        /// </summary>
        protected static string ConvertToOleDb(string @class)
        {
            System.Text.StringBuilder sClass = new StringBuilder(@class);
            sClass.Replace("SqlConnection", "OleDbConnection");
            sClass.Replace("SqlCommand", "OleDbCommand");
            sClass.Replace("SqlDataReader", "OleDbDataReader");
            return sClass.ToString();
        }
        /// <summary>
        /// Gives the enum member name in lower case, so Internal becomes "internal", ready to write
        /// as a C# modifier.
        /// </summary>
        protected static string toAccessModifier(AccessModifier accessModifier)
        {
            return accessModifier.ToString().ToLower();
        }
        protected static string toLocalPropertyName(Parameter parameter)
        {
            if (parameter.ParameterName != null)
            {
                return CSafe(parameter.ParameterName.Replace("@", ""));
            }
            else
            {
                return "parameterName";
            }
        }
        protected static string toParameterConstraintInfo(Parameter paramereter)
        {
            if (paramereter.ParameterName != null)
            {
                if (!String.IsNullOrEmpty(paramereter.MaxLength))
                {
                    return (string.IsNullOrEmpty(paramereter.ParameterName) ? string.Empty : paramereter.ParameterName + " ")
                            + paramereter.SqlType + "(" + paramereter.MaxLength + ")";
                }
                else if (!String.IsNullOrEmpty(paramereter.NumericPrecision) && !String.IsNullOrEmpty(paramereter.NumericScale))
                {
                    return (string.IsNullOrEmpty(paramereter.ParameterName) ? string.Empty : paramereter.ParameterName + " ")
                            + paramereter.SqlType + "(" + paramereter.NumericPrecision +
                            "," + paramereter.NumericScale + ")";
                }
                else if (!String.IsNullOrEmpty(paramereter.NumericPrecision))
                {
                    return (string.IsNullOrEmpty(paramereter.ParameterName) ? string.Empty : paramereter.ParameterName + " ")
                            + paramereter.SqlType + "(" + paramereter.NumericPrecision + ")";
                }
                else
                {
                    return (string.IsNullOrEmpty(paramereter.ParameterName) ? string.Empty : paramereter.ParameterName + " ")
                            + paramereter.SqlType;
                }
            }
            else
            {
                throw new Exception("Error occurred in toSqlScriptColumnText(table,column);");
            }
        }
        /// <summary>
        /// Emits source text that names the enum member, such as "DbType.Int32", rather than a
        /// value.
        /// </summary>
        protected static string toDbType(Parameter parameter)
        {
            return "DbType." + parameter.DbType.ToString();
        }
        /// <summary>
        /// Emits source text for the parameter's SqlDbType member, such as "SqlDbType.NVarChar".
        /// </summary>
        protected static string toSqlDbType(Parameter parameter)
        {
            return "SqlDbType." + parameter.SqlDbType.ToString();
        }
        /// <summary>
        /// Makes a C# literal: a non-null value goes between double quotes as given, and null
        /// becomes the keyword null, so the generated code gets a null literal instead of a quoted
        /// string.
        /// </summary>
        protected static string toStringValue(string value)
        {
            if (value != null)
            {
                return "\"" + value + "\"";
            }
            else
            {
                return "null";
            }
        }
        /// <summary>
        /// Gives the C# type name written into generated code. Byte and SByte both give "byte", and
        /// VarNumeric gives "int". Xml and the Ansi string kinds give lower-case "string", while
        /// String and StringFixedLength give "String".
        /// </summary>
        protected static string toCSharpDataType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Binary:
                    return "byte[]";
                case DbType.Boolean:
                    return "bool";
                case DbType.Byte:
                case DbType.SByte:
                    return "byte";
                case DbType.Double:
                    return "double";
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    return "DateTime";
                case DbType.Time:
                    return "TimeSpan";
                case DbType.Currency:
                case DbType.Decimal:
                    return "decimal";
                case DbType.Guid:
                    return "Guid";
                case DbType.Int16:
                    return "Int16";
                case DbType.Int32:
                    return "Int32";
                case DbType.Int64:
                    return "Int64";
                case DbType.Object:
                    return "Object";
                case DbType.Single:
                    return "Single";
                case DbType.String:
                case DbType.StringFixedLength:
                    return "String";
                case DbType.UInt16:
                    return "UInt16";
                case DbType.UInt32:
                    return "UInt32";
                case DbType.UInt64:
                    return "UInt64";
                case DbType.VarNumeric:
                    return "int";
                case DbType.Xml:
                    return "string";
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                    return "string";
                default:
                    throw new Exception("Unable to get Type from DbType '" + dbType.ToString() + "'");
            }
        }
        /// <summary>
        /// Adds "?" only where isCSharpDataTypeNullable says the type cannot hold null. Int32 gives
        /// "Int32?" and DateTime gives "DateTime?", while String and Binary stay "String" and
        /// "byte[]". DbType values missing from that switch throw here too.
        /// </summary>
        protected static string toCSharpNullableDataType(DbType dbType)
        {
            if (isCSharpDataTypeNullable(dbType))
            {
                return toCSharpDataType(dbType);
            }
            else
            {
                return toCSharpDataType(dbType) + "?";
            }
        }
        /// <summary>
        /// True means the generated C# type can already hold null, so no "?" is added. Single is a
        /// value type like the other numbers.
        /// </summary>
        protected static bool isCSharpDataTypeNullable(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                    return true;
                case DbType.Binary:
                    return true;
                case DbType.Boolean:
                    return false;
                case DbType.Byte:
                case DbType.SByte:
                    return false;
                case DbType.Double:
                    return false;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    return false;
                case DbType.Time:
                    return false;
                case DbType.Currency:
                case DbType.Decimal:
                    return false;
                case DbType.Guid:
                    return false;
                case DbType.Int16:
                    return false;
                case DbType.Int32:
                    return false;
                case DbType.Int64:
                    return false;
                case DbType.Object:
                    return true;
                case DbType.Single:
                    return false;
                case DbType.String:
                case DbType.StringFixedLength:
                    return true;
                case DbType.UInt16:
                    return false;
                case DbType.UInt32:
                    return false;
                case DbType.UInt64:
                    return false;
                case DbType.VarNumeric:
                    return false;
                case DbType.Xml:
                    return true;
                default:
                    throw new Exception("Unable to get Type from DbType '" + dbType.ToString() + "'");
            }
        }
        /// <summary>
        /// Gives the literal written as a type's default value: "0" for numbers, plus "false", "new
        /// DateTime()", "new TimeSpan()" or "Guid.Empty". The rows that isCSharpDataTypeNullable
        /// marks true (the string kinds, Binary, Object and Xml) all get "null".
        /// </summary>
        protected static string toCSharpDefaultValue(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                    return "null";
                case DbType.Binary:
                    return "null";
                case DbType.Boolean:
                    return "false";
                case DbType.Byte:
                case DbType.SByte:
                    return "0";
                case DbType.Double:
                    return "0";
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    return "new DateTime()";
                case DbType.Time:
                    return "new TimeSpan()";
                case DbType.Currency:
                case DbType.Decimal:
                    return "0";
                case DbType.Guid:
                    return "Guid.Empty";
                case DbType.Int16:
                    return "0";
                case DbType.Int32:
                    return "0";
                case DbType.Int64:
                    return "0";
                case DbType.Object:
                    return "null";
                case DbType.Single:
                    return "0";
                case DbType.String:
                case DbType.StringFixedLength:
                    return "null";
                case DbType.UInt16:
                    return "0";
                case DbType.UInt32:
                    return "0";
                case DbType.UInt64:
                    return "0";
                case DbType.VarNumeric:
                    return "0";
                case DbType.Xml:
                    return "null";
                default:
                    throw new Exception("Unable to get Type from DbType '" + dbType.ToString() + "'");
            }
        }
        /// <summary>
        /// Builds the expression that converts the object named by varName into the type from
        /// toCSharpDataType, with varName pasted in as source text. For Int32 and reader["Id"] it
        /// gives Convert.ToInt32(reader["Id"]). Time goes through Convert.ToDateTime and takes
        /// TimeOfDay. Guid and VarNumeric go through ToString and then the Guid constructor or
        /// int.Parse. Binary and Object are plain casts.
        /// </summary>
        protected static string toCSharpConvertDataType(DbType dbType, string varName)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return "Convert.ToString(" + varName + ")";
                case DbType.Binary:
                    return "(byte[])" + varName;
                case DbType.Boolean:
                    return "Convert.ToBoolean(" + varName + ")";
                case DbType.Byte:
                case DbType.SByte:
                    return "Convert.ToByte(" + varName + ")";
                case DbType.Double:
                    return "Convert.ToDouble(" + varName + ")";
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    return "Convert.ToDateTime(" + varName + ")";
                case DbType.Time:
                    return "Convert.ToDateTime(" + varName + ").TimeOfDay";
                case DbType.Currency:
                case DbType.Decimal:
                    return "Convert.ToDecimal(" + varName + ")";
                case DbType.Guid:
                    return "new Guid(" + varName + ".ToString())";
                case DbType.Int16:
                    return "Convert.ToInt16(" + varName + ")";
                case DbType.Int32:
                    return "Convert.ToInt32(" + varName + ")";
                case DbType.Int64:
                    return "Convert.ToInt64(" + varName + ")";
                case DbType.Object:
                    return "(Object)" + varName;
                case DbType.Single:
                    return "Convert.ToSingle(" + varName + ")";
                case DbType.UInt16:
                    return "Convert.ToUInt16(" + varName + ")";
                case DbType.UInt32:
                    return "Convert.ToUInt32(" + varName + ")";
                case DbType.UInt64:
                    return "Convert.ToUInt64(" + varName + ")";
                case DbType.VarNumeric:
                    return "int.Parse(" + varName + ".ToString())";
                case DbType.Xml:
                    return "Convert.ToString(" + varName + ")";
                default:
                    throw new Exception("Unable to get Convertion Type from DbType '" + dbType.ToString() + "'");
            }
        }
        /// <summary>
        /// Uses a default indent of seven spaces.
        /// </summary>
        protected static string toSummaryDescription(string description)
        {
            return toSummaryDescription(description, "       ");
        }
        /// <summary>
        /// Writes a three-line XML doc summary. Each line starts with the indent and ends in "\n",
        /// and the description is placed on one "///" line as given.
        /// </summary>
        protected static string toSummaryDescription(string description, string indent)
        {
            System.Text.StringBuilder returnText = new System.Text.StringBuilder();
            returnText.Append(indent + "/// <summary>\n");
            returnText.Append(indent + "/// " + description + "\n");
            returnText.Append(indent + "/// </summary>\n");
            return returnText.ToString();
        }

        /// <summary>
        /// Works like the single-text overload but writes one "///" line per item, with trailing
        /// whitespace trimmed from each. An empty sequence gives an empty summary element.
        /// </summary>
        protected static string toSummaryDescription(IEnumerable<string> descriptionLines, string indent)
        {
            System.Text.StringBuilder returnText = new System.Text.StringBuilder();
            returnText.Append(indent + "/// <summary>\n");
            foreach (string descriptionLine in descriptionLines)
            {
                returnText.Append(indent + "/// " + descriptionLine.TrimEnd() + "\n");
            }
            returnText.Append(indent + "/// </summary>\n");
            return returnText.ToString();
        }

        /// <summary>
        /// Writes a single param tag line, with the name and description inserted as given.
        /// </summary>
        protected static string toParameterDescriptions(string name, string description, string indent)
        {
            System.Text.StringBuilder returnText = new System.Text.StringBuilder();
            returnText.Append(indent + "/// <param name=\"" + name + "\">" + description + "</param>\n");
            return returnText.ToString();
        }

        #endregion

        /// <summary>
        /// Copies the five given settings and sets the two others to fixed starting values,
        /// nullable types on and Internal access. Those two can be changed afterwards through
        /// UseNullableTypes and AccessModifier.
        /// </summary>
        public CodeWriter(DatabaseType databaseType, bool includeTableSchemaName, bool includeTableNameOnColumn, bool includeFunctionSchemaName, bool includeProcedureSchemaName)
        {
            this.databaseType = databaseType;
            this.includeTableSchemaName = includeTableSchemaName;
            this.includeTableNameOnColumn = includeTableNameOnColumn;
            this.includeFunctionSchemaName = includeFunctionSchemaName;
            this.includeProcedureSchemaName = includeProcedureSchemaName;
            this.supportNullableTypes = true;
            this.accessModifier = TalvaRel.SQLBusinessObjectCreator.Data.AccessModifier.Internal;
        }
        public DatabaseType DatabaseType
        {
            get { return databaseType; }
            set { databaseType = value; }
        }
        public bool IncludeTableSchemaName
        {
            get { return includeTableSchemaName; }
            set { includeTableSchemaName = value; }
        }
        public bool IncludeTableNameOnColumn
        {
            get { return includeTableNameOnColumn; }
            set { includeTableNameOnColumn = value; }
        }
        public bool IncludeFunctionSchemaName
        {
            get { return includeFunctionSchemaName; }
            set { includeFunctionSchemaName = value; }
        }
        public bool IncludeProcedureSchemaName
        {
            get { return includeProcedureSchemaName; }
            set { includeProcedureSchemaName = value; }
        }
        /// <summary>
        /// Backed by the supportNullableTypes field, despite the different name.
        /// </summary>
        public bool UseNullableTypes
        {
            get { return supportNullableTypes; }
            set { supportNullableTypes = value; }
        }
        public AccessModifier AccessModifier
        {
            get { return accessModifier; }
            set { accessModifier = value; }
        }

        #region IDisposable Members
        /// <summary>
        /// Has nothing to release, and only lets a writer meet IDisposable, for example in a using
        /// block.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion
    }
}
