/*
 * Defines two choices, SqlClient and OleDb; SqlClient, the first member, is the default value.
 */
namespace TalvaRel.SQLBusinessObjectCreator.Data {
  public enum DatabaseType {
    SqlClient,
    OleDb
  }
}
