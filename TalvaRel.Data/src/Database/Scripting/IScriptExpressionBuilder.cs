using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Common;

namespace TalvaRel.Data.Database.Scripting
{
    /// <summary>
    /// Builds SQL text fragments for columns and values, which the script generator uses.
    /// </summary>
    public interface IScriptExpressionBuilder
    {
        /// <summary>
        /// Returns an expression that represents a column
        /// </summary>
        /// <param name="column">The column object</param>
        /// <returns>Return an expression that represents a column</returns>
        string ToColumnExpression(iDatabase.Table.Column column, bool isIdentity);

        /// <summary>
        /// Returns an expression that represents the column's default value
        /// </summary>
        /// <param name="column">The column object</param>
        /// <returns>Return an expression that represents a column</returns>
        string GetColumnDefaultValueExpression(iDatabase.Table.Column column);

        /// <summary>
        /// Converts the value of the specified DataRow column object to it's equivalent string representation that is suitable to SQL insert statement
        /// </summary>
        /// <param name="dataRow">A row from SQL table/query.</param>
        /// <returns>An expression that represents the column</returns>
        string ToValueExpression(System.Data.DataRow dataRow, int columnIndex);
    }
}
