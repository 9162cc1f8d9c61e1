using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Database
{
    /// <summary>
    /// The database connection. The default constructor reads the connection string of the
    /// given name from the application's configuration file.
    /// </summary>
    internal class Connection : IDisposable
    {
        private const string connectionStringName = "ConnectionName";
        private SqlConnection sqlConnection;
        private bool ownsConnection;

        /// <summary>
        /// Connects with the connection string named in the application's configuration file.
        /// </summary>
        public Connection() : this(Connection.GetConnectionString()) { }

        /// <summary>
        /// Connects with the given connection string.
        /// </summary>
        public Connection(string connectionString)
        {
            this.sqlConnection = new SqlConnection(connectionString);
            this.ownsConnection = true;
        }

        /// <summary>
        /// Uses a connection owned by the caller; it is not closed on Dispose.
        /// </summary>
        public Connection(SqlConnection sqlConnection)
        {
            this.sqlConnection = sqlConnection;
        }

        /// <summary>
        /// Gets the connection string of the application's configuration file.
        /// </summary>
        public static string GetConnectionString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
                throw new ConfigurationErrorsException("The connection string '" + connectionStringName + "' is missing from the application's configuration file.");
            return settings.ConnectionString;
        }

        /// <summary>
        /// Gets the underlying connection.
        /// </summary>
        public SqlConnection SqlConnection
        {
            get { return this.sqlConnection; }
        }

        /// <summary>
        /// Opens the connection unless it is open already.
        /// </summary>
        public void Open()
        {
            if (this.sqlConnection.State != ConnectionState.Open)
                this.sqlConnection.Open();
        }

        public void Dispose()
        {
            if (this.sqlConnection != null)
            {
                if (this.ownsConnection)
                    this.sqlConnection.Dispose();
                this.sqlConnection = null;
            }
        }
    }
}
