using System;
using System.Data.Common;

namespace TalvaRel.Data
{
	/// <summary>
	/// Raised as rows are written during a bulk transfer.
	/// </summary>
	public delegate void BulkTransferRowsWrittenEventHandler(object sender, BulkTransferRowsWrittenEventArgs e);

	/// <summary>
	/// Writes every row from a reader to a destination. Disposing releases the destination.
	/// </summary>
	public interface IBulkTransfer : IDisposable
	{
		void Write(DbDataReader dataReader);
		event BulkTransferRowsWrittenEventHandler RecordsWritten;
	}

	/// <summary>
	/// Base of the provider bulk writers (SQL Server, OLE DB, SQLite).
	/// </summary>
	public abstract class BulkTransfer : IBulkTransfer
	{
		public event BulkTransferRowsWrittenEventHandler RecordsWritten;

		public abstract void Write(DbDataReader dataReader);

		public abstract void Dispose();

		protected void OnRowsCopied(BulkTransferRowsWrittenEventArgs e)
		{
			this.RecordsWritten?.Invoke(this, e);
		}
	}

	/// <summary>
	/// Progress of a bulk transfer; one instance is updated as rows are written. A handler sets
	/// Abort to stop the transfer.
	/// </summary>
	public class BulkTransferRowsWrittenEventArgs : EventArgs
	{
		public BulkTransferRowsWrittenEventArgs(string tableSchema, string tableName, long recordsTransferred, long totalRecords, DateTime startedAt)
		{
			this.TableSchema = tableSchema;
			this.TableName = tableName;
			this.RecordsTransferred = recordsTransferred;
			this.TotalRecords = totalRecords;
			this.StartedAt = startedAt;
		}

		public string TableSchema { get; private set; }
		public string TableName { get; private set; }
		public long RecordsTransferred { get; private set; }
		public long TotalRecords { get; private set; }
		public DateTime StartedAt { get; private set; }
		public bool Abort { get; set; }

		public void Update(long recordsTransferred)
		{
			this.RecordsTransferred = recordsTransferred;
		}
	}
}
