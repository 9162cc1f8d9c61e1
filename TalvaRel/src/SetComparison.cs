/*
 * Splits two sequences of reference-type items into unpaired left items, unpaired right items and
 * matched pairs. Callers can then move items between these lists. The constructor copies both
 * inputs into the unpaired lists. Each Match or UnMatch call moves items and returns the same
 * object, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalvaRel
{
	public class SetComparison<TLeft, TRight> where TLeft : class
		where TRight : class
	{
		public List<TLeft> LeftOnly { get; private set; }
		public List<TRight> RightOnly { get; private set; }
		public List<Pair> Matches { get; private set; }

		public SetComparison(IEnumerable<TLeft> leftSet, IEnumerable<TRight> rightSet)
		{
			LeftOnly = leftSet.ToList();
			RightOnly = rightSet.ToList();
			Matches = new List<Pair>(LeftOnly.Count + RightOnly.Count);
		}

		/// <summary>
		/// This is a greedy pass: each left item is paired with the first still-unpaired right item
		/// for which condition holds, so list order decides ties. Example: with left [a, b], right
		/// [x, y], and both a and b fitting only x, a takes x and b stays unpaired. Matched slots
		/// are set to null during the scan so indices stay valid, and both lists are compacted
		/// afterwards.
		/// </summary>
		public SetComparison<TLeft, TRight> Match(Func<TLeft, TRight, bool> condition)
		{
			for (int leftIndex = 0; leftIndex < LeftOnly.Count; leftIndex++)
			{
				for (int rightIndex = 0; rightIndex < RightOnly.Count; rightIndex++)
				{
					TLeft left = LeftOnly[leftIndex];
					TRight right = RightOnly[rightIndex];
					// Skips right slots already taken earlier in this pass.
					if (right == null)
						continue;

					if (!condition(left, right))
						continue;

					LeftOnly[leftIndex] = null;
					RightOnly[rightIndex] = null;
					Matches.Add(new Pair(left, right));
					break;
				}
			}

			// Compaction also drops any null items that came from the input sequences.
			LeftOnly = LeftOnly.Where(e => e != null).ToList();
			RightOnly = RightOnly.Where(e => e != null).ToList();
			return this;
		}

		/// <summary>
		/// Moves every pair satisfying condition back to the unpaired lists, appending its left and
		/// right items to their ends.
		/// </summary>
		public SetComparison<TLeft, TRight> UnMatch(Func<TLeft, TRight, bool> condition)
		{
			Pair[] pairs = Matches.Where(e => condition(e.Left, e.Right)).ToArray();
			foreach (Pair pair in pairs)
			{
				Matches.Remove(pair);
				LeftOnly.Add(pair.Left);
				RightOnly.Add(pair.Right);
			}

			return this;
		}

		public SetComparison<TLeft, TRight> Match(TLeft left, TRight right)
		{
			// The lookup uses the items' Equals. The method throws if either item is not currently
			// unpaired.
			int indexLeft = LeftOnly.IndexOf(left);
			int indexRight = RightOnly.IndexOf(right);
			if (indexLeft == -1 || indexRight == -1)
				throw new ArgumentException("The items are not part of these sets.");

			LeftOnly.RemoveAt(indexLeft);
			RightOnly.RemoveAt(indexRight);
			Matches.Add(new Pair(left, right));
			return this;
		}

		public SetComparison<TLeft, TRight> UnMatch(TLeft left, TRight right)
		{
			// Here pairs are found by reference equality, and any count other than exactly one
			// removed pair throws.
			int removed = Matches.RemoveAll(e => e.Left == left && e.Right == right);
			if (removed != 1)
				throw new ArgumentException("The items are not paired in these sets.");

			LeftOnly.Add(left);
			RightOnly.Add(right);
			return this;
		}

		public class Pair
		{
			public readonly TLeft Left;
			public readonly TRight Right;
			public Pair(TLeft left, TRight right)
			{
				Left = left;
				Right = right;
			}
		}
	}

	public static class SetComparison
	{
		/// <summary>
		/// Single-type shortcut for comparing two sequences of the same item type.
		/// </summary>
		public static SetComparison<T, T> Of<T>(IEnumerable<T> leftSet, IEnumerable<T> rightSet) where T : class
		{
			return Of<T, T>(leftSet, rightSet);
		}

		public static SetComparison<TLeft, TRight> Of<TLeft, TRight>(IEnumerable<TLeft> leftSet, IEnumerable<TRight> rightSet) where TLeft : class
			where TRight : class
		{
			return new SetComparison<TLeft, TRight>(leftSet, rightSet);
		}
	}
}
