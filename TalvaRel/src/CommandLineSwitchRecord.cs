using System;
using System.Collections.Generic;
using System.Reflection;

namespace TalvaRel {
	/// <summary>
	/// One command-line switch: the property marked with [CommandLineSwitch] and its aliases.
	/// </summary>
	internal class CommandLineSwitchRecord {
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
		public List<string> Aliases {
			get {
				return (m_aliases);
			}
		}
		public Type Type {
			get {
				return (m_property.PropertyType);
			}
		}
		#endregion

		#region fields
		private string m_name = "";
		private string m_description = "";
		private List<string> m_aliases = new List<string>();
		private PropertyInfo m_property;
		#endregion

		#region constructor
		public CommandLineSwitchRecord(string name, string description, PropertyInfo property) {
			m_name = name;
			m_description = description;
			m_property = property;
		}
		#endregion

		#region methods
		/// <summary>
		/// True when the given switch name is this switch's name or one of its aliases, ignoring case.
		/// </summary>
		public bool IsMatch(string name) {
			if (string.Equals(m_name, name, StringComparison.OrdinalIgnoreCase))
				return true;

			return m_aliases.Exists(alias => string.Equals(alias, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Sets the property on the target. Enums are parsed by name (ignoring case), a bool given
		/// without a value is set to true, other types are converted from the text.
		/// </summary>
		public void SetValue(object target, string value) {
			Type type = Nullable.GetUnderlyingType(Type) ?? Type;
			object propertyValue;

			if (type == typeof(bool))
				propertyValue = (value == null) ? true : bool.Parse(value);
			else if (type.IsEnum)
				propertyValue = Enum.Parse(type, value ?? "", true);
			else if (type == typeof(string))
				propertyValue = value;
			else
				propertyValue = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);

			m_property.SetValue(target, propertyValue, null);
		}
		#endregion
	}
}
