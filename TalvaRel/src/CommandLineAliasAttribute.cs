/*
 * Marks a property with an alternative command-line name, set once by the constructor and read
 * back through the Alias property.
 */
using System;

namespace TalvaRel {
	[AttributeUsage(AttributeTargets.Property)]
	public class CommandLineAliasAttribute: Attribute  {
		#region properties
		public string Alias {
			get {
				return (m_Alias);
			}
		}
		#endregion

		#region fields
		protected string m_Alias = "";
		#endregion

		#region constructor
		public CommandLineAliasAttribute(string alias) {
			m_Alias = alias;
		}
		#endregion
	}
}
