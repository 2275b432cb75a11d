namespace GarreTro
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text.RegularExpressions;

	public static class ListExt
	{
		public static bool IsEmpty<T>(this List<T> list) where T : IComparable<T>
		{
			return list.Count == 0;
		}

		public static bool IsEmpty<T>(this PelravelList<T> list) where T : IComparable<T>
		{
			return list.Count == 0;
		}

		/// <summary>
		/// Assumes the list is already sorted ascending. An item equal to the last element is
		/// appended after it.
		/// </summary>
		public static void AddSorted<T>(this List<T> list, T item) where T : IComparable<T>
		{
			// quick check for empty, just add, nothing to sort
			if (list.IsEmpty())
			{
				list.Add(item);
				return;
			}

			// quick check for new last entry
			if (list[list.Count - 1].CompareTo(item) <= 0)
			{
				list.Add(item);
				return;
			}

			// quick check for new first entry
			if (list[0].CompareTo(item) >= 0)
			{
				list.Insert(0, item);
				return;
			}

			// default is full binary sorted search
			int index = list.BinarySearch(item);

			// a ~ flip of the index means it's not in the list already, and a negative value is returned
			// to get the position to insert it you have to flip the bit back, do so, then insert it

			if (index < 0)
				index = ~index;

			list.Insert(index, item);
		}

		/// <summary>
		/// Reorders in place by moving items, so observers receive move-style changes instead of a
		/// reset. An item moves to the last slot for its value, so equal items ahead of a smaller
		/// one still move on.
		/// </summary>
		public static void Sort<T>(this ObservableCollection<T> observable) where T : IComparable<T>, IEquatable<T>
		{
			var sorted = observable.OrderBy(x => x).ToList();

			int ptr = 0;

			while (ptr < sorted.Count)
			{
				if (!observable[ptr].Equals(sorted[ptr]))
				{
					T t = observable[ptr];
					observable.RemoveAt(ptr);
					observable.Insert(sorted.LastIndexOf(t), t);
				}
				else
				{
					ptr++;
				}
			}
		}

		public static int IndexOf<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			var index = 0;

			foreach (var item in source)
			{
				if (predicate(item)) return index;

				index++;
			}

			return -1;
		}

		public static bool Contains(this IEnumerable<string> list, string value, bool ignoreCase)
		{
			bool contains = false;

			foreach (string line in list)
			{
				if (string.Compare(line, value, ignoreCase) == 0)
				{
					contains = true;
					break;
				}
			}

			return contains;
		}

		public static string Combine(this IEnumerable<string> list, string separator)
		{
			if (list != null)
				return string.Join(separator, list);

			return "";
		}

		public static string CombineLF(this IEnumerable<string> list)
		{
			return list.Combine("\n");
		}

		public static string CombineCR(this IEnumerable<string> list)
		{
			return list.Combine("\r");
		}

		public static string CombineCRLF(this IEnumerable<string> list)
		{
			return list.Combine("\r\n");
		}

		public static string CombineTab(this IEnumerable<string> list)
		{
			return list.Combine("\t");
		}

		public static string CombineSemiColon(this IEnumerable<string> list)
		{
			return list.Combine(";");
		}

		public static string CombineColon(this IEnumerable<string> list)
		{
			return list.Combine(":");
		}

		public static string CombineComma(this IEnumerable<string> list)
		{
			return list.Combine(",");
		}

		public static string CombineSpace(this IEnumerable<string> list)
		{
			return list.Combine(" ");
		}

		// enumerate a list, in reverse order

		public static IEnumerable<T> ReverseIter<T>(this IList<T> items)
		{
			for (int i = items.Count - 1; i >= 0; --i)
				yield return items[i];
		}

		public static List<string> GetMatches(this List<string> list, List<string> patterns, bool lastPathComponent = false)
		{
			List<int> matches = new List<int>();
			GetMatches(list, ref matches, patterns, lastPathComponent);

			List<string> matchedpaths = new List<string>();

			foreach (var index in matches)
			{
				matchedpaths.Add(list[index]);
			}

			return matchedpaths;
		}

		public static bool RemoveNulls(this List<object> list)
		{
			bool removed = false;

			while (list.Remove(null))
				removed = true;

			return removed;
		}

		public static bool RemoveNulls(this List<string> list)
		{
			bool removed = false;

			while (list.Remove(null))
				removed = true;

			return removed;
		}

		public static bool RemoveNullAndEmpties(this List<string> list)
		{
			bool removed = false;

			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (string.IsNullOrEmpty(list[i]))
				{
					list.RemoveAt(i);
					removed = true;
				}
			}

			return removed;
		}

		public static bool RemoveNullAndWhitespaces(this List<string> list)
		{
			bool removed = false;

			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (string.IsNullOrWhiteSpace(list[i]))
				{
					list.RemoveAt(i);
					removed = true;
				}
			}

			return removed;
		}

		public static void RemoveStartsWith(this List<string> list, string prefix, bool ignoreCase)
		{
			var prefixes = new List<string>() { prefix };

			RemoveStartsWith(list, prefixes, ignoreCase);
		}

		public static void RemoveStartsWith(this List<string> list, List<string> prefixes, bool ignoreCase)
		{
			List<int> matches = new List<int>();

			GetStartsWith(list, ref matches, prefixes, ignoreCase);

			DeleteMatches(list, matches);
		}

		public static void RemoveEndsWith(this List<string> list, string suffix, bool ignoreCase)
		{
			var suffixes = new List<string>() { suffix };

			RemoveEndsWith(list, suffixes, ignoreCase);
		}

		public static void RemoveEndsWith(this List<string> list, List<string> suffixes, bool ignoreCase)
		{
			List<int> matches = new List<int>();

			GetEndsWith(list, ref matches, suffixes, ignoreCase);

			DeleteMatches(list, matches);
		}

		// remove values in a list that match a pattern, for example:
		// list.RemoveMatches("^[a-z]+[0-9]+\.png$")
		// removes "Logo128.png" and "Logo2.png" but not "Logo.png"

		// note the list passed in is not useful unless it contains pathnames, which
		// are expected to have slashes, so if lastPathComponent is false and pattern
		// contains "^", it will be impossible for the
		// string to match the pattern

		public static void RemoveMatches(this List<string> list, string pattern, bool lastPathComponent = false)
		{
			var patterns = new List<string>() { pattern };

			RemoveMatches(list, patterns, lastPathComponent);
		}

		public static void RemoveMatches(this List<string> list, List<string> patterns, bool lastPathComponent = false)
		{
			List<int> matches = new List<int>();

			GetMatches(list, ref matches, patterns, lastPathComponent);
			DeleteMatches(list, matches);
		}

		internal static void GetStartsWith(List<string> list, ref List<int> matches, List<string> prefixes, bool ignoreCase)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string test = list[i];
				foreach (var pattern in prefixes)
				{
					if (test.StartsWith(pattern, ignoreCase, null))
					{
						matches.Add(i);
						break;
					}
				}
			}
		}

		internal static void GetEndsWith(List<string> list, ref List<int> matches, List<string> suffixes, bool ignoreCase)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string test = list[i];
				foreach (var pattern in suffixes)
				{
					if (test.EndsWith(pattern, ignoreCase, null))
					{
						matches.Add(i);
						break;
					}
				}
			}
		}

		internal static void GetMatches(List<string> list, ref List<int> matches, List<string> patterns, bool lastPathComponent)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string test = list[i];
				if (lastPathComponent)
				{
					// Only the text after the last backslash is tested. For example,
					// "a\b\Logo2.png" is tested as "Logo2.png".
					var index = test.LastIndexOf('\\');
					if (index >= 0)
						test = test.Remove(0, index + 1);
				}
				foreach (var pattern in patterns)
				{
					// Patterns are regular expressions, matched without regard to case.
					if (Regex.IsMatch(test, pattern, RegexOptions.IgnoreCase))
					{
						matches.Add(i);
						break;
					}
				}
			}
		}


		/// <summary>
		/// The indices are removed highest first, so earlier removals do not shift later ones.
		/// Indices out of range are ignored. When the count of indices equals the list length, the
		/// list is cleared without checking the indices.
		/// </summary>
		public static void DeleteMatches(List<string> list, List<int> matches)
		{
			if (matches.Count == list.Count)
			{
				list.Clear();
			}
			else
			{
				foreach (var index in matches.OrderByDescending(x => x))
				{
					if (index >= 0 && index < list.Count)
					{
						list.RemoveAt(index);
					}
				}
			}
		}
	}
}
