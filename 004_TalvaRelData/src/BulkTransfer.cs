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
}
