/*
 * Scores how alike two strings are, from 0 to 1, as one minus their edit distance divided by the
 * longer length. GetDistance computes the Levenshtein distance with a single row array, and
 * Similarity scales the result and rounds it to four places, treating null as empty.
 */
using System;
using System.Linq;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class StringCompareHelper
{
	// https://stackoverflow.com/questions/6944056/c-sharp-string-comparison-to-return-a-similarity-score
	public static double Similarity(this string sourceString, string targetString, double minimum = 0.0)
	{
		if (sourceString == null)
			sourceString = string.Empty;

		if (targetString == null)
			targetString = string.Empty;

		if (sourceString == targetString)
			return 1;
		
		int length = Math.Max(sourceString.Length, targetString.Length);
		// The length ratio is an upper bound on the score, so lengths 2 and 10 with minimum 0.5
		// are rejected without computing a distance.
		if (Math.Min(sourceString.Length, targetString.Length) / (double) length < minimum)
			return 0;

		int distance = GetDistance(sourceString, targetString);
		// "kitten" against "sitting" has distance 3 and length 7, giving (7 - 3) / 7 ≈ 0.5714.
		var similarity = (length - distance) / (double) length;

		if (similarity < minimum)
			return 0;

		return Math.Round(similarity, 4);
	}

	public static int GetDistance(string storedValue, string value)
	{
		var row = new int[storedValue.Length];

		if (row.Length == 0)
			return value.Length;

		for (var i = 0; i < row.Length; i++)
			row[i] = i + 1;

		for (var i = 0; i < value.Length; i++)
		{
			var current = i;
			var diagonal = i;
			var character = value[i];

			for (var j = 0; j < storedValue.Length; j++)
			{
				var left = current;
				current = diagonal;
				// row still holds the previous row from column j on; diagonal carries its cell into
				// the next column.
				var above = row[j];

				if (character != storedValue[j])
				{
					if (left < current)
						current = left;

					if (above < current)
						current = above;

					++current;
				}

				row[j] = current;
				diagonal = above;
			}
		}

		return row[row.Length - 1];
	}
}
