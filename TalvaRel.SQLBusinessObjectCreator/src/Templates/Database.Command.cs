/*
 * Runs SQL text or stored procedures on one Connection and returns a scalar, a count of affected
 * rows, a reader, a DataTable or a DataSet. Every Execute overload goes through CreateCommand,
 * which opens the connection if needed and builds a fresh SqlCommand from the given parameters.
 * The connection stays open between calls and is shared by all of them. Dispose disposes the
 * Connection only when this Command created it.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Database
{
    /// <summary>
    /// Reports a function or procedure call by name and start time.
    /// </summary>
    internal delegate void ExecutionEventHandler(object sender, string commandName, DateTime startedAt);

    /// <summary>
    /// Runs commands on a Connection. Input parameters are copied into each command, so the same
    /// Parameters can be passed again; output parameters are used as given and receive their
    /// values.
    /// </summary>
    internal class Command : IDisposable
    {
        private Connection connection;
        /// <summary>
        /// True only when a constructor here created the Connection. It is set after the chained
        /// constructor runs, so a Connection passed in by the caller is never disposed here.
        /// </summary>
        private bool ownsConnection;

        public Command() : this(new Connection()) { this.ownsConnection = true; }

        public Command(Connection connection)
        {
            this.connection = connection;
        }

        public Command(string connectionString) : this(new Connection(connectionString)) { this.ownsConnection = true; }

        public Command(SqlConnection sqlConnection) : this(new Connection(sqlConnection)) { this.ownsConnection = true; }

        private SqlCommand CreateCommand(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            // Called before every command. Connection.Open skips an already open connection, so
            // later calls reuse it.
            this.connection.Open();
            SqlCommand sqlCommand = this.connection.SqlConnection.CreateCommand();
            sqlCommand.CommandText = commandText;
            sqlCommand.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter parameter in parameters)
                {
                    // Null entries are skipped, so a caller can leave gaps in the array for
                    // optional parameters.
                    if (parameter == null)
                        continue;
                    // A SqlParameter can belong to only one command's collection at a time. Input
                    // parameters are therefore cloned, so the same array can be passed again.
                    // Output, InputOutput and ReturnValue parameters are added as they are, so the
                    // caller's objects receive the values after execution.
                    sqlCommand.Parameters.Add(parameter.Direction == ParameterDirection.Input ? (SqlParameter)((ICloneable)parameter).Clone() : parameter);
                }
            }
            return sqlCommand;
        }

        public object ExecuteScalar(string commandText)
        {
            return this.ExecuteScalar(commandText, CommandType.Text, null);
        }

        public object ExecuteScalar(string commandText, SqlParameter[] parameters)
        {
            return this.ExecuteScalar(commandText, CommandType.Text, parameters);
        }

        public object ExecuteScalar(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            using (SqlCommand sqlCommand = this.CreateCommand(commandText, commandType, parameters))
                return sqlCommand.ExecuteScalar();
        }

        public int ExecuteNonQuery(string commandText, SqlParameter[] parameters)
        {
            return this.ExecuteNonQuery(commandText, CommandType.Text, parameters);
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            using (SqlCommand sqlCommand = this.CreateCommand(commandText, commandType, parameters))
                return sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// The caller closes the returned reader.
        /// </summary>
        public SqlDataReader ExecuteReader(string commandText, SqlParameter[] parameters)
        {
            return this.ExecuteReader(commandText, CommandType.Text, parameters);
        }

        public SqlDataReader ExecuteReader(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            // There is no using block here, because the command must outlive this call while the
            // caller reads. While the reader is open, it keeps the shared connection busy.
            return this.CreateCommand(commandText, commandType, parameters).ExecuteReader();
        }

        public DataTable ExecuteDataTable(string commandText, SqlParameter[] parameters)
        {
            return this.ExecuteDataTable(commandText, CommandType.Text, parameters);
        }

        public DataTable ExecuteDataTable(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            DataTable dataTable = new DataTable();
            // Fill leaves an already open connection open, so the connection is still open after
            // this method returns.
            using (SqlCommand sqlCommand = this.CreateCommand(commandText, commandType, parameters))
            using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
                sqlDataAdapter.Fill(dataTable);
            return dataTable;
        }

        public DataSet ExecuteDataSet(string commandText, CommandType commandType, SqlParameter[] parameters)
        {
            DataSet dataSet = new DataSet();
            // Fill adds one DataTable for each result set the command returns.
            using (SqlCommand sqlCommand = this.CreateCommand(commandText, commandType, parameters))
            using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
                sqlDataAdapter.Fill(dataSet);
            return dataSet;
        }

        public void Dispose()
        {
            // The null check and the nulling below make a second Dispose call do nothing.
            if (this.connection != null)
            {
                if (this.ownsConnection)
                    this.connection.Dispose();
                this.connection = null;
            }
        }
    }
}
