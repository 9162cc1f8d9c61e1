/*
 * Base for provider expression builders. Column expressions are left to derived classes, the
 * default-value expression is null unless overridden, and ToValueExpression turns one DataRow cell
 * into a SQL literal.
 */
using System;
using System.Data;
using System.Globalization;
using TalvaRel.Data.Database.Schema;

namespace TalvaRel.Data.Database.Scripting
{
    public abstract class ScriptExpressionBuilderBase : IScriptExpressionBuilder
    {
        public abstract string ToColumnExpression(iDatabase.Table.Column column, bool isIdentity);

        /// <summary>
        /// Returns null here; derived builders can override it.
        /// </summary>
        public virtual string GetColumnDefaultValueExpression(iDatabase.Table.Column column)
        {
            return null;
        }

        public string ToValueExpression(DataRow dataRow, int columnIndex)
        {
            DataTable dataTable = dataRow.Table;

            // Null references, DBNull and cells the row reports as null all become the bare
            // keyword null.
            if (dataRow[columnIndex] == null || dataRow[columnIndex] == DBNull.Value || dataRow.IsNull(columnIndex))
                return string.Format("null");

            // A double is formatted with the invariant culture, so its decimal mark is always a
            // dot.
            if (dataTable.Columns[columnIndex].DataType == typeof(int))
                return string.Format("{0}", dataRow[columnIndex]);

            if (dataTable.Columns[columnIndex].DataType == typeof(double))
                return string.Format(CultureInfo.InvariantCulture, "{0}", dataRow[columnIndex]);

            // Dates are written as quoted text in year-month-day order with millisecond precision,
            // formatted in the invariant culture.
            if (dataTable.Columns[columnIndex].DataType == typeof(System.DateTime))
                return string.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-ddTHH:mm:ss.fff}'", dataRow[columnIndex]);

            // Booleans become 1 or 0.
            if (dataTable.Columns[columnIndex].DataType == typeof(bool))
                return string.Format("{0}", ((bool)dataRow[columnIndex] ? "1" : "0"));

            // Single quotes are doubled, so it's becomes 'it''s'.
            if (dataTable.Columns[columnIndex].DataType == typeof(string))
                return string.Format("'{0}'", ((string)dataRow[columnIndex]).Replace("'", "''"));

            // The column's DataType must match one of the types above exactly; any other type,
            // such as long or decimal, throws.
            throw new System.Exception("Unhandled data type: " + dataTable.Columns[columnIndex].DataType.ToString());
        }
    }
}
