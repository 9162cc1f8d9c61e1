using System.Data.Common;
using TalvaRel.Data.Provider;

namespace TalvaRel.Data
{
	/// <summary>
	/// FieldType
	/// </summary>
	public enum FieldType
	{
		/// <summary>
		/// Delimited
		/// </summary>
		Delimited = 0,
		/// <summary>
		/// FixedWidth
		/// </summary>
		FixedWidth = 1
	}
}
