/*
 * Bit flags for kinds of schema object, combined with bitwise OR.
 */
namespace TalvaRel.Data.Database.Schema
{
	[System.Flags()]
	public enum SchemaObjectTypes
	{
		None = 0x0,
		Schemas = 0x1,
		Tables = 0x2,
		Views = 0x4,
		Functions = 0x8,
		Procedures = 0x10,
		UserDefinedTableTypes = 0x20,
		/// <summary>
		/// 0x3F sets all six flag bits above.
		/// </summary>
		All = 0x3F
	}
}
