/*
 * Copies rows from a DbDataReader into one SQLite table inside a single transaction, using one
 * parameterised INSERT that is built once and run again for each row. The constructor clones the
 * destination database and reads the table's columns. Write matches reader fields to those columns
 * by name, builds the statement, and then for each row refreshes the shared parameter values and
 * executes. Progress is raised through the base class every notifyAfter rows and at the expected
 * total, where a handler may abort. Any failure rolls back, and Dispose releases the connection
 * and the cloned database.
 */
namespace TalvaRel.Data.Provider
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.Text;

    using TalvaRel.Runtime;

    internal class SQLiteBulkTransfer : BulkTransfer
    {
		private bool trimTextFields;
		private bool convertNullTextFieldToEmpty;

		/// <summary>
		/// Number of rows between progress events; with recordsTotal 2500, events fire at 1000,
		/// 2000 and 2500.
		/// </summary>
		private int notifyAfter = 1000;
        /// <summary>
        /// Expected row count, used only for progress events; reading still continues until the
        /// reader has no more rows.
        /// </summary>
        private long recordsTotal;
        private string destinationTableSchema;
        private string destinationTableName;
        private DateTime startedAt;
        private SQLiteDatabase destinationDatabase;
        private iDatabase.Table.ColumnCollection destinationTableColumns;
        private SQLiteConnection connection;
        private SQLiteTransaction transaction;
        private SQLiteParameter[] parameters;

        public SQLiteBulkTransfer(long recordsTotal, SQLiteDatabase destinationDatabase, string destinationTableSchema, string destinationTableName,
            bool convertNullTextFieldToEmpty = false, bool trimTextFields = false)
        {
            this.recordsTotal = recordsTotal;
            // The transfer works on a clone of the given database; Dispose releases this clone and
            // its connection.
            this.destinationDatabase = destinationDatabase.Clone() as SQLiteDatabase;
			this.destinationTableSchema = destinationTableSchema;
            this.destinationTableName = destinationTableName;
            connection = this.destinationDatabase.Connection as SQLiteConnection;
            // Destination column metadata is read once here and supplies each parameter's DbType
            // in Write.
            destinationTableColumns = this.destinationDatabase.GetTableColumns(destinationTableSchema, destinationTableName);
            this.trimTextFields = trimTextFields;
            this.convertNullTextFieldToEmpty = convertNullTextFieldToEmpty;
        }

        public override void Write(DbDataReader dataReader)
        {
            this.startedAt = DateTime.Now;
            long rowsCopied = 0;

            StringBuilder insertStatements = null;
            SQLiteCommand command = null;
            iDatabase.Table.ColumnCollection columns = null;

            try
            {
                columns = new iDatabase.Table.ColumnCollection();

                // Only reader fields that name an existing destination column are kept, in reader
                // order. Other fields are skipped, so column and parameter positions follow the
                // reader.
                for (int j = 0; j < dataReader.FieldCount; j++)
                {
                    var name = dataReader.GetName(j);
					int index = this.destinationTableColumns.IndexOf(name);
					if (index >= 0)
					{
						columns.Add(this.destinationTableColumns[index]);
					}
				}

                // Zero pad as wide as the column count's digit count, so all parameter names have
                // the same width: 12 columns give "00" and names @p01 to @p12, while 9 columns
                // give @p1 to @p9.
                string fillString = "".PadRight(columns.Count.ToString().Length, '0');

				if (insertStatements == null)
					insertStatements = new StringBuilder();

				insertStatements.Append("INSERT INTO ");
				if (!string.IsNullOrEmpty(destinationTableSchema))
					insertStatements.Append("[" + destinationTableSchema.Replace("]", "]]") + "].");
				insertStatements.Append("[" + destinationTableName?.Replace("]", "]]") + "] (");
				for (int j = 0; j < columns.Count; j++)
				{
					insertStatements.Append("[" + columns[j].Name?.Replace("]", "]]") + "]");
					if (j < columns.Count - 1)
						insertStatements.Append(", ");                  
				}
				insertStatements.Append(") VALUES (");
				for (int j = 0; j < columns.Count; j++)
				{
					insertStatements.Append("@p" + ((j + 1)).ToString(fillString));
					if (j < columns.Count - 1)
						insertStatements.Append(", ");                  
				}
				insertStatements.Append(");\n");

				// One transaction spans the whole transfer, so the rows are committed together at
				// the end or rolled back together.
				if (this.transaction == null)
				            this.transaction = connection.BeginTransaction();

				if (this.parameters == null)
					this.parameters = new SQLiteParameter[columns.Count];

				BulkTransferRowsWrittenEventArgs e = null;

				while (dataReader.Read())
				{
					for (int j = 0; j < columns.Count; j++)
					{
						// Parameter objects are created on the first row only; later rows just
						// overwrite their values, and the command holds these same objects.
						if (parameters[j] == null)
						{
							parameters[j] = new SQLiteParameter();
							parameters[j].ParameterName = "@p" + ((j + 1)).ToString(fillString);
							parameters[j].DbType = columns[j].DbType;
						}
						
						// Values are read by column name, and SetParameterValue applies the trim
						// and null-to-empty text options.
						SQLiteDatabase.SetParameterValue(parameters[j], dataReader[columns[j].Name], this.trimTextFields, this.convertNullTextFieldToEmpty);
					}
					rowsCopied++;


					// The command is created once the first row's parameters exist, so AddRange
					// receives a fully built array; the same command then runs for every row.
					if (command == null)
					{
						command = connection.CreateCommand();
						command.Transaction = transaction;
		                command.CommandText = insertStatements.ToString().AsUntainted();
						command.Parameters.AddRange(parameters);
					}

                    // An insert that reports no affected row ends the transfer through the general
                    // catch below, which rolls back.
                    if (command.ExecuteNonQuery() <= 0)
					{
						throw new Exception("One or more records could not be imported into [" + destinationTableName + "], please try again!");
					}

					// A single event-args object is reused across notifications, with only its row
					// count updated.
					if (rowsCopied >= recordsTotal || (rowsCopied % notifyAfter == 0))
					{
						if (e == null)
							e = new BulkTransferRowsWrittenEventArgs(this.destinationTableSchema, this.destinationTableName, rowsCopied, this.recordsTotal, this.startedAt);
						else
							e.Update(rowsCopied);

						base.OnRowsCopied(e);
						// An abort rolls back every row copied so far and ends the transfer
						// without reaching the Commit below.
						if (e.Abort)
						{
							transaction.Rollback();
							return;
						}
					}
				}

				if (transaction != null)
		            transaction.Commit();
			}
            catch (OperationAbortedException oax)
			{
				if (transaction != null)
					transaction.Rollback();
				throw oax;
			}
            catch (Exception ex)
            {
				if (transaction != null)
					transaction.Rollback();
                throw new Exception(string.Format("Bulk transfer exception. {0}", ex.Message), ex);
            }
            finally
            {
                // Resetting parameters makes a later Write call build a new array sized for its
                // own columns.
                insertStatements = null;
				this.parameters = null;

                if (columns != null)
                {
                    columns.Clear();
                    columns = null;
                }

                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }

                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
        }

        /// <summary>
        /// Releases any transaction that Write left open, then the connection, the parameters and
        /// the cloned database.
        /// </summary>
        public override void Dispose()
        {
			if (this.transaction != null)
			{
				this.transaction.Dispose();
				this.transaction = null;
			}

            if (connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }
            if (this.parameters != null)
            {
                for (int i = 0; i < this.parameters.Length; i++)
                    this.parameters[i] = null;
                this.parameters = null;
            }
            
			if (this.destinationDatabase != null)
            {
                this.destinationDatabase.Dispose();
                this.destinationDatabase = null;
            }
        }
    }
}
