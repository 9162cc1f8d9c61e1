/*
 * Numbers SQL Server versions for scripting; values rise with each listed release.
 */
using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Common;

namespace TalvaRel.Data.Database.Scripting.Provider
{
	public enum SqlDatabaseScriptServerVersions : int
	{
		SQL2000 = 1, 
		SQL2005 = 2, 
		SQL2008 = 3, 
		SQL2008R2 = 4
	}
}
