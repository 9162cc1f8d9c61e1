/*
 * Holds one named group of string settings, ordered by key, plus its child sections. It mirrors
 * the Get, Set and indexer of Settings but takes no lock. Settings.Load builds these from Section
 * elements and Settings.Save writes them back, so values set here reach the file only when Save
 * runs.
 */
using System;
using System.Collections;

namespace TalvaRel
{
	public partial class Settings
	{
		public class Section : ISettings, IDisposable
		{
			private ISettings parent;
			private string name;
			private SortedList list;
			private SectionCollection sections;

			public Section(ISettings parent, string name)
			{
				this.parent = parent;
				this.name = name;
				sections = new SectionCollection(parent);
				list = new SortedList();
				list.Clear();
			}


			public string this[string key]
			{
				get
				{
					return Get(key);
				}
				set
				{
					Set(key, value);
				}
			}


			public ISettings Parent
			{
				get
				{
					return parent;
				}
				set
				{
					parent = value;
				}
			}

			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}


			public SortedList List
			{
				get
				{
					return list;
				}
				set
				{
					list = value;
				}
			}

			public SectionCollection Sections
			{
				get
				{
					return sections;
				}
				set
				{
					sections = value;
				}
			}


			/// <summary>
			/// Returns the value's text, or an empty string for a missing key. It returns null when
			/// the lookup throws, such as for a null key or after Dispose.
			/// </summary>
			public string Get(string key)
			{
				try
				{
					if (list.ContainsKey(key))
						return list[key].ToString();
					return string.Empty;
				}
				catch
				{
					return null;
				}

			}

			/// <summary>
			/// Replaces an existing value or adds a new key and returns true. It returns false only
			/// when both the first attempt and the retried Add throw.
			/// </summary>
			public bool Set(string key, string value)
			{
				try
				{
					if (list.ContainsKey(key))
						list[key] = value;
					else
						list.Add(key, value);
				}
				catch (Exception)
				{
					try
					{
						list.Add(key, value);
					}
					catch
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Example: a section named Window with 2 keys and 1 child gives "Window {Settings = 2,
			/// Sections = 1}". Without a name, the base ToString text leads and no braces are
			/// added.
			/// </summary>
			public override string ToString()
			{
				return (string.IsNullOrEmpty(name) ? base.ToString() : name + " {Settings = ") +
					list.Count.ToString() + ", Sections = " + sections.Count.ToString() +
					(string.IsNullOrEmpty(name) ? "" : "}");
			}

			/// <summary>
			/// Clears and drops both collections; afterwards Get returns null because the lookup
			/// throws.
			/// </summary>
			public void Dispose()
			{
				if (sections != null)
				{
					sections.Clear();
					sections = null;
				}

				if (list != null)
				{
					list.Clear();
					list = null;
				}
			}
		}
	}
}
