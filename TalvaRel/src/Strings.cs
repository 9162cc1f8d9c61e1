using System;

namespace TalvaRel
{
	/// <summary>
	/// String helpers: wildcard matching and wrapping tests.
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// Determines whether the specified STR is match.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="ignoreCase">if set to <c>true</c> ignore case.</param>
		/// <returns>
		/// 	<c>true</c> if the specified STR is match; otherwise, <c>false</c>.
		/// </returns>
		public static bool Matches(string str, string pattern, bool ignoreCase)
		{
			// ToLower on both sides gives a case-insensitive match under the current culture.
			if (ignoreCase)
			{
				return Matches(str.ToLower(), pattern.ToLower());
			}

			return Matches(str, pattern);
		}

		/// <summary>
		/// Determines whether the specified STR is match.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <param name="pattern">The pattern.</param>
		/// <returns>
		/// 	<c>true</c> if the specified STR is match; otherwise, <c>false</c>.
		/// </returns>
		public static bool Matches(string str, string pattern)
		{
			// Glob match supporting '*' (any run, including empty) and '?' (any one char).
			// First phase compares the literal prefix up to the first '*'; if the pattern has
			// no '*', lengths must be equal. Example: "a?c" matches "abc" but not "abcd".
			int pos = 0;

			if (str.Length >= pattern.Length)
			{
				while (true)
				{
					if (pos == pattern.Length)
					{
						return (pattern.Length == str.Length);
					}

					if (pattern[pos] == '*')
					{
						break;
					}
				
					if ((pattern[pos] != str[pos]) && (pattern[pos] != '?'))
					{
						return false;
					}
				
					pos++;
				}
			}
			else
			{
				// Pattern is longer than str here, so a match is possible only if a '*'
				// appears before str runs out; the '*' check comes first so "abc*" still
				// matches "abc".
				while (true)
				{
					if (pattern[pos] == '*')
					{
						break;
					}

					if (pos == str.Length)
					{
						return false;
					}

					if ((pattern[pos] != str[pos]) && (pattern[pos] != '?'))
					{
						return false;
					}

					pos++;
				}
			}

			// strPos marks where the next segment may start in str; each segment between stars
			// is matched at the leftmost position where it fits.
			int segmentStart;
			int strPos = pos;
		
			do
			{
				segmentStart = pos = pos + 1;
		
				// A trailing '*' matches whatever is left of str.
				if (segmentStart == pattern.Length)
				{
					return true;
				}

				while (true)
				{
					if ((pos == pattern.Length) || (pattern[pos] == '*'))
					{
						break;
					}

					pos++;
				}

				while (true)
				{
					// Stop when the remaining str is shorter than the segment, so strIndex
					// never runs past the end of str.
					if ((pos - segmentStart) > (str.Length - strPos))
					{
						return false;
					}

					int patternIndex = segmentStart;
					int strIndex = strPos;
					bool segmentMatched = true;

					while (patternIndex < pos)
					{
						if ((pattern[patternIndex] != str[strIndex]) && (pattern[patternIndex] != '?'))
						{
							segmentMatched = false;
							break;
						}

						patternIndex++;
						strIndex++;
					}

					if (segmentMatched)
					{
						break;
					}

					strPos++;
				}

				// Skip past the matched segment; later segments must start after it, which
				// keeps segments in pattern order.
				strPos += pos - segmentStart;
			}
			while (pos != pattern.Length);

			// With no trailing '*', the last segment must end exactly at the end of str.
			// Example: "*.txt" against "a.txt.bak" fails here.
			return (strPos == str.Length);
		}


		/// <summary>
		/// Determines whether the value starts with the prefix and ends with the suffix (ordinal,
		/// not overlapping).
		/// </summary>
		public static bool IsWrapped(string value, string prefix, string suffix)
		{
			return (value != null)
				&& (value.Length >= prefix.Length + suffix.Length)
				&& value.StartsWith(prefix, StringComparison.Ordinal)
				&& value.EndsWith(suffix, StringComparison.Ordinal)
				&& IsBalanced(value, prefix, suffix);
		}

		/// <summary>
		/// For a bracket pair such as "(" and ")" the opening bracket must close at the very end,
		/// so "(a)+(b)" is not wrapped. Other wrappers (quotes, N'...') are not counted.
		/// </summary>
		private static bool IsBalanced(string value, string prefix, string suffix)
		{
			if (prefix.Length != 1 || suffix.Length != 1 || prefix == suffix)
				return true;

			int depth = 0;
			for (int i = 0; i < value.Length - 1; i++)
			{
				if (value[i] == prefix[0])
					depth++;
				else if (value[i] == suffix[0] && --depth == 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// As above; middle returns the value without the prefix and the suffix.
		/// </summary>
		public static bool IsWrapped(string value, string prefix, string suffix, out Func<string> middle)
		{
			middle = () => value.Substring(prefix.Length, value.Length - prefix.Length - suffix.Length);
			return IsWrapped(value, prefix, suffix);
		}
	}
}
