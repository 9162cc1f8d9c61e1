/*
 * Marks a property as a command-line switch, carrying a name and a description that the
 * constructor sets once and read-only properties expose.
 */
using System;

namespace TalvaRel {
	[AttributeUsage(AttributeTargets.Property)]
	public class CommandLineSwitchAttribute: Attribute {
		#region properties
		public string Name {
			get {
				return (m_name);
			}
		}
		public string Description {
			get {
				return (m_description);
			}
		}
		#endregion

		#region fields
		private string m_name = "";
		private string m_description = "";
		#endregion

		#region constructor
		public CommandLineSwitchAttribute(string name, string description) {
			m_name = name;
			m_description = description;
		}
		#endregion
	}
}
