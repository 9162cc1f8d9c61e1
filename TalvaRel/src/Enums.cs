/*
 * Converts between enum members and display text held in the nested DescriptionAttribute, and
 * lists an enum's values with that text. GetDescription reads the attribute from the member's
 * field and falls back to the member name. GetValue reverses this by scanning the enum's fields
 * for an equal description before calling Enum.Parse. The list builders walk Enum.GetValues and
 * pair each value with GetDescription.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TalvaRel {
	public static class Enums {
		#region nested types
		[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
		public sealed class DescriptionAttribute: Attribute {
			private string description;

			public DescriptionAttribute(string description) {
				this.description = description;
			}

			public string Description {
				get { return this.description; }
			}
		}

		public class EnumList: List<Enum> {
		}

		public class EnumDescription {
			private Enum enm;
			private string decription;

			public EnumDescription() {
			}

			/// <summary>
			/// The description is read here once, so the stored text does not follow a later change
			/// to Enum.
			/// </summary>
			public EnumDescription(Enum enm) {
				this.enm = enm;
				this.decription = Enums.GetDescription(enm);
			}

			public EnumDescription(Enum enm, string description) {
				this.enm = enm;
				this.decription = description;
			}

			public Enum Enum {
				get { return this.enm; }
				set { this.enm = value; }
			}

			public string Description {
				get { return this.decription; }
				set { this.decription = value; }
			}
		}

		public class EnumDescriptionList: List<EnumDescription> {
			public void Add(Enum enm) {
				base.Add(new EnumDescription(enm));
			}

			public void Add(Enum enm, string description) {
				base.Add(new EnumDescription(enm, description));
			}
		}
		#endregion

        #region methods
        public static Enum Parse(Type enumType, string value) {
			// Unlike GetValue, this rejects an empty string as well as null.
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException("value");

			return GetValue(enumType, value);
		}

		public static Enum GetValue(Type enumType, string description) {
			if (description == null)
				throw new ArgumentNullException("description");

			// The fallback name replaces spaces with underscores, so "Due Date" parses as a member
			// named Due_Date when no description matches. A field whose description equals the
			// input exactly, case included, overrides the fallback, and since the loop does not
			// stop, the last such field wins.
			string value = description.Replace(" ", "_");
			foreach (FieldInfo field in enumType.GetFields()) {
				DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length > 0) {
					if (attributes[0].Description.Equals(description))
						value = field.Name;
				}
			}

			// Enum.Parse is called without ignoreCase, so the name must match a member's casing; a
			// name that is no member makes it throw.
			return (Enum)Enum.Parse(enumType, value);
		}

		public static string GetDescription(Type enumType, string value) {
			return Enums.GetDescription(Enums.GetValue(enumType, value));
		}

		public static string GetDescription(Enum value) {
			if (value == null)
				throw new ArgumentNullException("value");

			string description = value.ToString();
			// The field is looked up by the value's ToString name, so the value has to print as a
			// single member name for a field to be found.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(description).GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes != null && attributes.Length > 0)
				description = attributes[0].Description;

			return description;
		}

        public static EnumList ToEnumList(Type enumType) {
			if (enumType == null)
				throw new ArgumentNullException("enumType");

			EnumList enumList = new EnumList();
			foreach (var val in Enum.GetValues(enumType)) {
				enumList.Add((Enum)val);
			}

			return enumList;
		}

		public static EnumDescriptionList ToEnumDescriptionList(Type enumType) {
			if (enumType == null)
				throw new ArgumentNullException("enumType");

			EnumDescriptionList enumDescriptionList = new EnumDescriptionList();
			foreach (var val in Enum.GetValues(enumType)) {
				enumDescriptionList.Add((Enum)val, Enums.GetDescription((Enum)val));
			}

			return enumDescriptionList;
		}

		/// <summary>
		/// Holds the same pairs as ToEnumDescriptionList, with the enum value as key and its
		/// description as value.
		/// </summary>
		public static List<KeyValuePair<Enum, string>> ToKeyValuePairList(Type enumType) {
			if (enumType == null)
				throw new ArgumentNullException("enumType");

			List<KeyValuePair<Enum, string>> enumKeyValuePairList = new List<KeyValuePair<Enum, string>>();
			foreach (var val in Enum.GetValues(enumType)) {
				enumKeyValuePairList.Add(new KeyValuePair<Enum, string>((Enum)val, Enums.GetDescription((Enum)val)));
			}

			return enumKeyValuePairList;
        }
        #endregion
    }
}
