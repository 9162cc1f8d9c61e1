/*
 * Keeps child sections in insertion order and finds them by Name with a linear, case-sensitive
 * scan. Names are unique. Add throws on a repeated name, Get creates and appends a missing
 * section, and Set either replaces the section with the same name or appends it.
 */
using System;
using System.Collections;

namespace TalvaRel
{
	public partial class Settings
	{
		public class SectionCollection : CollectionBase
		{
			private ISettings parent;

			public SectionCollection(ISettings parent)
			{
				this.parent = parent;
			}

			public Section this[int index]
			{
				get
				{
					return ((Section)List[index]);
				}
				set
				{
					List[index] = value;
				}
			}

			public Section this[string name]
			{
				get
				{
					return Get(name);
				}
				// Get appends a new section when the name is missing, so IndexOf then finds a
				// slot, which this line overwrites.
				set
				{
					Section sec = Get(name);
					int index = IndexOf(name);
					this[index] = value;
				}
			}

			/// <summary>
			/// Matches by name only, so a different object with the same name counts as contained.
			/// </summary>
			public bool Contains(Section section)
			{
				return this.Contains(section.Name);
			}

			public bool Contains(string name)
			{
				return IndexOf(name) >= 0;
			}

			public int IndexOf(string name)
			{
				for (int loopCount = 0; loopCount < this.List.Count; loopCount++)
				{
					// Uses ordinal, case-sensitive string comparison, and the first match wins.
					if (((Section)this.List[loopCount]).Name == name)
						return loopCount;
				}

				return -1;
			}

			public void Remove(string name)
			{
				int index = IndexOf(name);
				if (index >= 0)
					RemoveAt(index);
			}

			public int Add(Section section)
			{
				if (!Contains(section))
					return List.Add(section);
				else
					throw new Exception("Section already exists.");

			}

			public int Add(string name)
			{
				if (!Contains(name))
					return List.Add(new Section(parent, name));
				else
					throw new Exception("Section already exists.");

			}

			/// <summary>
			/// Reading can add a section, which changes Count and what Save later writes.
			/// </summary>
			public Section Get(string name)
			{
				int index = IndexOf(name);
				if (index < 0)
					index = this.Add(new Section(parent, name));

				return this[index];
			}

			public int Set(Section section)
			{
				// Returns the index of the replaced or appended section.
				int index = IndexOf(section.Name);
				if (index < 0)
				{
					index = this.Add(section);
				}
				else
				{
					this[index] = section;
				}

				return index;
			}

			public override string ToString()
			{
				return "Count = " + List.Count.ToString();
			}
		}
	}
}
