/*
 * Turns one column's metadata into a SQLite column definition for generated table scripts.
 * ToColumnExpression maps the column's type through SQLiteDatabase.GetSqlDbType to a type name and
 * adds length or precision from the column's string metadata using the private helpers. It then
 * adds the bracket-quoted name, PRIMARY KEY for identity columns, and the nullability. Types such
 * as Image, Udt, Structured and Variant fall back to binary, and a type with no case throws.
 */
namespace TalvaRel.Data.Provider
{
    using TalvaRel.Data.Database.Scripting;
    using TalvaRel.Data.Provider.SQLite;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class SQLiteDatabaseScriptExpressionBuilder : ScriptExpressionBuilderBase
    {
        private SQLiteDatabaseScriptVersions sqliteDatabaseScriptVersions;

        public SQLiteDatabaseScriptExpressionBuilder(SQLiteDatabaseScriptVersions sqliteDatabaseScriptVersions)
        {
            this.sqliteDatabaseScriptVersions = sqliteDatabaseScriptVersions;
        }

        /// <summary>
        /// Returns the length text to use, or an empty string for null, empty, "-1" or "max" in any
        /// case, all of which mean no declared limit.
        /// </summary>
        private string GetMaxCharLength(string maxCharLength)
        {
            if (string.IsNullOrEmpty(maxCharLength))
                return "";

            if (maxCharLength == "-1" || maxCharLength.Equals("max", StringComparison.OrdinalIgnoreCase))
                return "";

            return maxCharLength.ToString();          
        }

        /// <summary>
        /// Wraps a usable length in parentheses: "50" gives "(50)", while "max" or "-1" give an
        /// empty string and so a bare type name.
        /// </summary>
        private string GetTextLength(string maxCharLength)
        {
            if (!string.IsNullOrEmpty(GetMaxCharLength(maxCharLength)))
            {
                return "(" + GetMaxCharLength(maxCharLength) + ")";
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the decimal suffix from string metadata: precision "18" with scale "2" gives
        /// "(18, 2)", precision "10" alone gives "(10)", scale "2" alone gives "(2)", and precision
        /// "0" with no scale gives an empty string.
        /// </summary>
        private string GetNumericPrecision(string numericPrecision, string numericScale)
        {
            string numericPrecisionScale = "";

            if (!string.IsNullOrEmpty(numericPrecision) && !string.IsNullOrEmpty(numericScale))
            {
                numericPrecisionScale = "(" + numericPrecision + ", " + numericScale + ")";
            }
            else if (!string.IsNullOrEmpty(numericPrecision) && numericPrecision != "0")
            {
                numericPrecisionScale = "(" + numericPrecision + ")";
            }
            else if (!string.IsNullOrEmpty(numericScale))
            {
                numericPrecisionScale = "(" + numericScale + ")";
            }

            return numericPrecisionScale;
        }

        private string GetDateTimePrecision(string dateTimePrecision)
        {
            string dateTimePrecisionScale = "";

            if (!string.IsNullOrEmpty(dateTimePrecision) && dateTimePrecision != "0")
            {
                dateTimePrecisionScale = "(" + dateTimePrecision + ")";
            }

            return dateTimePrecisionScale;
        }

        /// <summary>
        /// Example: a non-null column Id whose type maps to Int, with isIdentity true, gives "[Id]
        /// INTEGER PRIMARY KEY NOT NULL"; a nullable NVarChar column Name of length 50 gives
        /// "[Name] nvarchar(50) NULL".
        /// </summary>
        public override string ToColumnExpression(iDatabase.Table.Column column, bool isIdentity)
        {
            // The lowercased type name is used only in the error message for an unmapped type.
            string dataType = column.DataType.ToLower();

            SqlDbType sqlDbType = SQLiteDatabase.GetSqlDbType(column.DataType);

            string result = null;

            switch (sqlDbType)
            {
                // Integer types become INTEGER for the identity column, because in SQLite an
                // INTEGER PRIMARY KEY column is the rowid alias and is given a generated value on
                // insert; otherwise the sized name is kept.
                case SqlDbType.BigInt:
                    result = isIdentity ? "INTEGER" : "bigint";
                    break;
                case SqlDbType.Binary:
                    result = "binary";
                    break;
                case SqlDbType.Bit:
                    result = "bit";
                    break;
                case SqlDbType.Date:
                    result = "date";
                    break;
                case SqlDbType.DateTime:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                    result = "datetime";
                    break;
                case SqlDbType.Decimal:
                    result = "decimal" + GetNumericPrecision(column.NumericPrecision, column.NumericScale);
                    break;
                case SqlDbType.Float:
                    result = "float";
                    break;
                case SqlDbType.Image:
                    result = "binary";
                    break;
                case SqlDbType.Int:
                    result = isIdentity ? "INTEGER" : "int";
                    break;
                case SqlDbType.Money:
                    result = "decimal";
                    break;
                case SqlDbType.Char:
                case SqlDbType.NChar:
                    result = "nchar" + GetTextLength(column.MaxCharLength);
                    break;
                case SqlDbType.NText:
                    result = "ntext";
                    break;
                case SqlDbType.NVarChar:
                case SqlDbType.VarChar:
                    result = "nvarchar" + GetTextLength(column.MaxCharLength);
                    break;
                case SqlDbType.Real:
                    result = "real";
                    break;
                case SqlDbType.SmallDateTime:
                    result = "smalldatetime";
                    break;
                case SqlDbType.SmallInt:
                    result = isIdentity ? "INTEGER" : "smallint";
                    break;
                case SqlDbType.SmallMoney:
                    result = "decimal";
                    break;
                case SqlDbType.Structured:
                    result = "binary";
                    break;
                case SqlDbType.Text:
                    result = "text";
                    break;
                case SqlDbType.Time:
                    result = "time";
                    break;
                case SqlDbType.Timestamp:
                    result = "timestamp";
                    break;
                case SqlDbType.TinyInt:
                    result = isIdentity ? "INTEGER" : "tinyint";
                    break;
                case SqlDbType.Udt:
                    result = "binary";
                    break;
                case SqlDbType.UniqueIdentifier:
                    result = "uniqueidentifier";
                    break;
                case SqlDbType.VarBinary:
                    result = "varbinary";
                    break;
                case SqlDbType.Variant:
                    result = "binary";
                    break;
                case SqlDbType.Xml:
                    result = "xml";
                    break;
                default:
                    throw new Exception("Invalid data type " + dataType + ".");
            }

            // Nullability is always written out as NULL or NOT NULL, and it comes after PRIMARY
            // KEY.
            return "["+column.Name?.Replace("]", "]]") + "] " + result + (isIdentity ? " PRIMARY KEY" : "") + (column.IsNullable ? " NULL" : " NOT NULL");
        }
    }
}
