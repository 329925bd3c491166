/*
 * Sorts items by a property read through reflection, comparing its text chunk by chunk so digit
 * runs compare as numbers and other runs compare ordinally, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Calvotro.ModuleConfigurator.CommonLibrary
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Sorts by the text of the named property, numbers inside the text compared by value, so
		/// COM2 comes before COM10.
		/// </summary>
		public static IOrderedEnumerable<T> OrderByNatural<T>(this IEnumerable<T> source, string propertyName)
		{
			// An unknown property name throws at call time, before the sequence is enumerated.
			var property = typeof(T).GetProperty(propertyName) ?? throw new ArgumentException(propertyName, nameof(propertyName));
			// A null property value sorts as empty text.
			return source.OrderBy(item => Convert.ToString(property.GetValue(item, null)) ?? string.Empty, new NaturalComparer());
		}

		private class NaturalComparer : IComparer<string>
		{
			/// <summary>
			/// Splits text into runs of digits and non-digits, e.g. "COM10" gives "COM" and "10".
			/// </summary>
			private static readonly Regex Chunks = new Regex(@"\d+|\D+");

			public int Compare(string x, string y)
			{
				var xChunks = Chunks.Matches(x).Cast<Match>().Select(m => m.Value).ToList();
				var yChunks = Chunks.Matches(y).Cast<Match>().Select(m => m.Value).ToList();
				for (int i = 0; i < Math.Min(xChunks.Count, yChunks.Count); i++)
				{
					// Chunks compare as numbers only when both start with a digit: for "COM2" and
					// "COM10", "COM" ties, then 2 < 10.
					int result = char.IsDigit(xChunks[i][0]) && char.IsDigit(yChunks[i][0])
						? decimal.Parse(xChunks[i]).CompareTo(decimal.Parse(yChunks[i]))
						: string.Compare(xChunks[i], yChunks[i], StringComparison.OrdinalIgnoreCase);
					if (result != 0)
					{
						return result;
					}
				}

				// When all shared chunks tie, fewer chunks sorts first, so "COM" comes before
				// "COM1".
				return xChunks.Count.CompareTo(yChunks.Count);
			}
		}
	}
}
