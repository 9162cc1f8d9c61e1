using TalvaRel.Data.Database.Schema;
using System;
using System.Data;

namespace TalvaRel.Data.Database.Scripting
{
    /// <summary>
    /// Produces SQL Server DDL and data scripts. Each method returns script text and does not run
    /// it.
    /// </summary>
    public interface IScriptGenerator : IDisposable
    {
        #region PROPERTIES 

        /// <summary>
        /// When true, object names in the scripts carry their schema prefix.
        /// </summary>
        bool IsSchemaQualified { get; }

        #endregion

        #region METHODS 

        /// <summary>
        /// Generates the script required for source database schema to look like the target database schema
        /// </summary>
        /// <param name="sourceDatabaseSchema">Source Schema</param>
        /// <param name="destinationDatabaseSchema">Target Schema</param>
        /// <returns>A string representation of the script required</returns>
        string GenerateChangeScript(DatabaseSchema sourceDatabaseSchema, DatabaseSchema destinationDatabaseSchema, ChangeScriptOptions changeScriptOptions);

        /// <summary>
        /// Returns an SQL statement to remove a schema
        /// </summary>
        /// <param name="schema">Schema Name</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a schema</returns>
        string GetDropSchemaScript(string schema, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a new schema
        /// </summary>
        /// <param name="schema">Schema Object</param>
        /// <param name="checkExists">True to include a null check on the creation operation else False</param>
        /// <returns>An SQL statement to create a new schema</returns>
        string GetCreateSchemaScript(iDatabase.Schema schema, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a table 
        /// </summary>
        /// <param name="schema">Table Schema</param>
        /// <param name="tableName">Table Name</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a table</returns>
        string GetDropTableScript(string schema, string tableName, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a table 
        /// </summary>
        /// <param name="table">Table Object</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a table</returns>
        string GetDropTableScript(iDatabase.Table table, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a table
        /// </summary>
        /// <param name="table">Table Object</param>
        /// <param name="checkExists">True to include a null check on the creation operation else False</param>
        /// <returns>An SQL statement to create a table</returns>
        string GetCreateTableScript(TableSchema table, bool checkExists);

        /// <summary>
        /// Returns SQL statements to create table foreign key references
        /// </summary>
        /// <param name="table">Table Object</param>
        /// <param name="checkExists">True to include a null check on the creation operation else False</param>
        /// <returns>An SQL statement to create a foreign key for the specified table</returns>
        string GetCreateTableForeignKeysScript(TableSchema table, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a table constraint
        /// </summary>
        /// <param name="schema">Table Schema</param>
        /// <param name="tableName">The target table name</param>
        /// <param name="keyName">The constraint name</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a table foreign key</returns>
        string GetDropTableForeignKeyScript(string schema, string tableName, string keyName, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a table constraint
        /// </summary>
        /// <param name="foreignKey">The target table constraint</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        string GetDropTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a new table constraint
        /// </summary>
        /// <param name="foreignKey">The table constraint</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to create a new table foreign key</returns>
        string GetCreateTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create table index
        /// </summary>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to create a new index</returns>
        string GetCreateTableIndexesScript(TableSchema table, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a table index
        /// </summary>
        /// <param name="index">The target table object</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to create a new index</returns>
        string GetCreateTableIndexScript(iDatabase.Table.Index index, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a new view
        /// </summary>
        /// <param name="view">The target view</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to create a new view</returns>
        string GetCreateViewScript(ViewSchema view, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to alter an existing view in the database
        /// </summary>
        /// <param name="view">The target view</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to alter an existing view</returns>
        string GetAlterViewScript(ViewSchema view, bool checkExists);


        /// <summary>
        /// Returns an SQL statement to remove a view
        /// </summary>
        /// <param name="view">The target view</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a veiw</returns>
        string GetDropViewScript(iDatabase.View view, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a view
        /// </summary>
        /// <param name="schema">The target view schema</param>
        /// <param name="viewName">The target view name</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a veiw</returns>
        string GetDropViewScript(string schema, string viewName, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a new function
        /// </summary>
        /// <param name="function">Target function schema</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>Returns an SQL statement to create a new function</returns>
        string GetCreateFunctionScript(FunctionSchema function, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to alter a function
        /// </summary>
        /// <param name="function">Target function schema</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to alter a function</returns>
        string GetAlterFunctionScript(FunctionSchema function, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a function
        /// </summary>
        /// <param name="function">Target function</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a function</returns>
        string GetDropFunctionScript(iDatabase.Function function, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a function
        /// </summary>
        /// <param name="schema">Target function schema</param>
        /// <param name="functionName">The name of the function to remove</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a function</returns>
        string GetDropFunctionScript(string schema, string functionName, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to create a stored procedure
        /// </summary>
        /// <param name="procedure">The target stored procedure</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to create a new stored procedure</returns>
        string GetCreateProcedureScript(ProcedureSchema procedure, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to alter a stored procedure
        /// </summary>
        /// <param name="procedure">The target stored procedure</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns> An SQL statement to alter a stored procedure</returns>
        string GetAlterProcedureScript(ProcedureSchema procedure, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a stored procedure
        /// </summary>
        /// <param name="procedure">The target procedure object</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a stored procedure</returns>
        string GetDropProcedureScript(iDatabase.Procedure procedure, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to remove a stored procedure
        /// </summary>
        /// <param name="schema">Target procedure schema</param>
        /// <param name="procedureName">Target procedure name</param>
        /// <param name="checkExists">True to include a null check on the removal operation else False</param>
        /// <returns>An SQL statement to remove a stored procedure</returns>
        string GetDropProcedureScript(string schema, string procedureName, bool checkExists);

        /// <summary>
        /// Returns an SQL statement to insert data into a database table
        /// </summary>
        /// <param name="dataTable">Contains column and row values</param>
        /// <param name="schema">The target table schema</param>
        /// <param name="tableName">Target table name</param>
        /// <param name="identityInsert">True to preserve identity column values else False to have the database engine automatically generate identity values for new rows</param>
        /// <returns>An SQL statement to insert data into the database table</returns>
        string GetInsertTableDataScript(System.Data.DataTable dataTable, string schema, string tableName, bool identityInsert);

        #endregion
    }
}
