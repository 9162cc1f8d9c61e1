/*
 * Lists the SQLite script dialects a script expression builder can target.
 */
namespace TalvaRel.Data.Provider.SQLite
{
    public enum SQLiteDatabaseScriptVersions
	{
        SQLite3
	}
}
