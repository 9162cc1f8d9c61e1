/*
 * Builds the SQL Server column definition text for a table column: bracketed name, type with any
 * length or precision, identity, collation and nullability. The server version is fixed at
 * construction, and it decides whether "(max)" lengths can be written or must fall back to fixed
 * sizes. GetColumnDefaultValueExpression is separate from ToColumnExpression; it only adjusts a
 * default value's literal for Unicode string columns.
 */
using System;
using System.Data;
using static TalvaRel.Data.iDatabase;
using Table = TalvaRel.Data.iDatabase.Table;

namespace TalvaRel.Data.Database.Scripting.Provider
{
	public class SqlDatabaseScriptExpressionBuilder : ScriptExpressionBuilderBase
	{
        /// <summary>
        /// Compared against SQL2005 by the length helpers: older targets get fixed lengths or none
        /// instead of "(max)".
        /// </summary>
        private SqlDatabaseScriptServerVersions serverVersion;

        public SqlDatabaseScriptExpressionBuilder(SqlDatabaseScriptServerVersions serverVersion)
        {
            this.serverVersion = serverVersion;
        }

        /// <summary>
        /// An empty length returns "" so the type name stands bare. "-1" or "max" (any case) become
        /// "(max)" from SQL2005 on, and "(4000)" for nvarchar or "(8000)" otherwise on older
        /// servers. Any other text is wrapped as it stands, so "50" gives "(50)".
        /// </summary>
        private string GetMaxCharLength(string maxCharLength, bool isNVarChar)
        {
            if (String.IsNullOrEmpty(maxCharLength))
            {
                return "";
            }

            if (maxCharLength == "-1" || maxCharLength.Equals("max", StringComparison.OrdinalIgnoreCase))
            {
                if (this.serverVersion < SqlDatabaseScriptServerVersions.SQL2005)
                {
                    return isNVarChar ? "(4000)" : "(8000)";
                }

                return "(max)";
            }

            return "(" + maxCharLength + ")";
        }

        private string GetMaxBinaryLength(string maxBinaryLength)
        {
            if (String.IsNullOrEmpty(maxBinaryLength))
            {
                return "";
            }

            int maxLenAsInt;
            // Besides "-1" and "max", any numeric length above 8000 also counts as max: "10000"
            // gives "(max)" on SQL2005 or later, and "" before it, which leaves the type with no
            // length at all.
            if (maxBinaryLength == "-1" || maxBinaryLength.Equals("max", StringComparison.OrdinalIgnoreCase) || (Int32.TryParse(maxBinaryLength, out maxLenAsInt) && maxLenAsInt > 8000) )
            {
                if (this.serverVersion < SqlDatabaseScriptServerVersions.SQL2005)
                {
					return String.Empty;
                }

                return "(max)";
            }

            return "(" + maxBinaryLength + ")";
        }

        /// <summary>
        /// Both parts present gives "(p, s)", so "18" and "2" give "(18, 2)". Precision alone gives
        /// "(p)" unless it is "0". Scale alone gives "(s)". With neither, the type name stands
        /// bare.
        /// </summary>
        private string GetNumericPrecision(string numericPrecision, string numericScale)
        {
            string precision = "";
            if (!String.IsNullOrEmpty(numericPrecision) && !String.IsNullOrEmpty(numericScale))
            {
                precision = "("+numericPrecision+", "+numericScale+")";
            }
            else if (!String.IsNullOrEmpty(numericPrecision) && numericPrecision != "0")
            {
                precision = "("+numericPrecision+")";
            }
            else if (!String.IsNullOrEmpty(numericScale))
            {
                precision = "("+numericScale+")";
            }

            return precision;
        }

        private string GetDateTimePrecision(string dateTimePrecision)
        {
            string precision = "";
            if (!String.IsNullOrEmpty(dateTimePrecision) && dateTimePrecision != "0")
            {
                precision = "("+dateTimePrecision+")";
            }

            return precision;
        }

        /// <summary>
        /// Only NChar, NText and NVarChar defaults that are wrapped in single quotes are changed:
        /// 'abc' becomes N'abc' so the literal is Unicode. Every other default is returned
        /// unchanged, including null.
        /// </summary>
        public override string GetColumnDefaultValueExpression(iDatabase.Table.Column column)
        {
            string defaultValue = column.DefaultValue;

            SqlDbType columnType = TalvaRel.Data.Provider.SqlDatabase.GetSqlDbType(column.DataType);
            if ((columnType == SqlDbType.NChar || columnType == SqlDbType.NText || columnType == SqlDbType.NVarChar) && (Strings.IsWrapped(defaultValue, "'", "'")))
            {
                defaultValue = "N" + defaultValue;
            }

            return defaultValue;
        }

        public override string ToColumnExpression(Table.Column column, bool isIdentity)
        {
            // The lowered original text is kept to tell numeric from decimal, and it goes into the
            // error message for unsupported types.
            string originalDataType = column.DataType.ToLower();

            SqlDbType columnType = TalvaRel.Data.Provider.SqlDatabase.GetSqlDbType(column.DataType);


            string dataType;

            switch (columnType)
            {
                case SqlDbType.BigInt:
                    dataType = "bigint";
                    break;

                case SqlDbType.Binary:
                    // binary has no (max), so a longer binary is written as varbinary(max).
                    string binaryLength = GetMaxBinaryLength(column.MaxCharLength);
                    // Before SQL2005 the helper returns "" for large lengths, so this becomes a
                    // bare "binary" rather than varbinary.
                    dataType = (binaryLength == "(max)" ? "varbinary" : "binary") + binaryLength;
                    break;

                case SqlDbType.Bit:
                    dataType = "bit";
                    break;

                case SqlDbType.Char:
                    dataType = "char" + GetMaxCharLength(column.MaxCharLength, false);
                    break;

                case SqlDbType.Date:
                    dataType = "date";
                    break;

                case SqlDbType.DateTime:
                    dataType = "datetime";
                    break;

                case SqlDbType.DateTime2:
                    dataType = "datetime2";
                    break;

                case SqlDbType.DateTimeOffset:
                    dataType = "datetimeoffset";
                    break;

                case SqlDbType.Decimal:
                    // Both numeric and decimal map to SqlDbType.Decimal, so the original type text
                    // picks which keyword is written; the precision suffix is the same for both.
                    dataType = originalDataType.Equals("Numeric", StringComparison.OrdinalIgnoreCase) ? "numeric" + GetNumericPrecision(column.NumericPrecision, column.NumericScale) : "decimal" + GetNumericPrecision(column.NumericPrecision, column.NumericScale);
                    break;

                case SqlDbType.Float:
                    dataType = "float";
                    break;

                case SqlDbType.Image:
                    // Image columns are written as varbinary, using MaxCharLength as the binary
                    // length.
                    dataType = "varbinary" + GetMaxBinaryLength(column.MaxCharLength);
                    break;

                case SqlDbType.Int:
                    dataType = "int";
                    break;

                case SqlDbType.Money:
                    dataType = "money";
                    break;

                case SqlDbType.NChar:
                    dataType = "nchar" + GetMaxCharLength(column.MaxCharLength, true);
                    break;

                case SqlDbType.NText:
                    dataType = "ntext";
                    break;

                case SqlDbType.NVarChar:
                    dataType = "nvarchar" + GetMaxCharLength(column.MaxCharLength, true);
                    break;

                case SqlDbType.Real:
                    dataType = "real";
                    break;

                case SqlDbType.SmallDateTime:
                    dataType = "smalldatetime";
                    break;

                case SqlDbType.SmallInt:
                    dataType = "smallint";
                    break;

                case SqlDbType.SmallMoney:
                    dataType = "smallmoney";
                    break;

                // Structured, Udt and Variant are all written as a bare "binary" with no length.
                case SqlDbType.Structured:
                    dataType = "binary";
                    break;

                case SqlDbType.Text:
                    dataType = "text";
                    break;

                case SqlDbType.Time:
                    dataType = "time";
                    break;

                case SqlDbType.Timestamp:
                    dataType = "timestamp";
                    break;

                case SqlDbType.TinyInt:
                    dataType = "tinyint";
                    break;

                case SqlDbType.Udt:
                    dataType = "binary";
                    break;

                case SqlDbType.UniqueIdentifier:
                    dataType = "uniqueidentifier";
                    break;

                case SqlDbType.VarBinary:
                    dataType = "varbinary" + GetMaxBinaryLength(column.MaxCharLength);
                    break;

                case SqlDbType.VarChar:
                    dataType = "varchar" + GetMaxCharLength(column.MaxCharLength, false);
                    break;

                case SqlDbType.Variant:
                    dataType = "binary";
                    break;

                case SqlDbType.Xml:
                    dataType = "xml";
                    break;

                default:
                    // Any SqlDbType without a case here throws instead of producing a definition.
                    throw new System.Exception("Invalid data type " + originalDataType);
            }

            // Identity is always written with seed 1 and increment 1.
            string identity = isIdentity ? " IDENTITY(1,1)" : "";
            string collation = String.IsNullOrEmpty(column.Collation) ? String.Empty : " COLLATE " + column.Collation;
            string nullability = column.IsNullable ? " NULL" : " NOT NULL";

            // For example, an int column named Id, marked identity, with no collation and not
            // nullable gives "[Id] int IDENTITY(1,1) NOT NULL".
            return "[" + column.Name + "] " + dataType + identity + collation + nullability;
        }
	}
}
