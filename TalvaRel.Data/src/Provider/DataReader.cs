/*
 * Declares the CSV writer record-written handler type and a SQL Server version enum.
 */
using System.Data.Common;

namespace TalvaRel.Data.Provider
{
	public delegate void CsvWriterRecordWrittenEventHandler(object sender, CsvWriterRecordWrittenEventArgs e);

	public enum SqlServerVersion
	{
		SQL2000 = 1, 
		SQL2005 = 2, 
		SQL2008 = 3, 
		SQL2008R2 = 4,
		SQL2012 = 5,
		/// <summary>
		/// Covers any version not listed above.
		/// </summary>
		OtherOrNewer = 6
	}
}
