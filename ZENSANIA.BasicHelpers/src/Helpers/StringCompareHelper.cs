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

		int maxPathLength = length;
		int distance = GetDistance(sourceString, targetString);
		// "kitten" against "sitting" has distance 3 and length 7, giving (7 - 3) / 7 ≈ 0.5714.
		var similarity = (maxPathLength - distance) / (double) maxPathLength;

		if (similarity < minimum)
			return 0;

		return Math.Round(similarity, 4);
	}

	public static int GetDistance(string storedValue, string value)
	{
		var gapArray = new int[storedValue.Length];

		if (gapArray.Length == 0)
			return value.Length;

		for (var i = 0; i < gapArray.Length; i++)
			gapArray[i] = i + 1;

		for (var i = 0; i < value.Length; i++)
		{
			var destPos1 = i;
			var destPos2 = i;
			var n = value[i];

			for (var j = 0; j < storedValue.Length; j++)
			{
				int result;
                var num = destPos1;
				destPos1 = destPos2;
				// gapArray holds the previous row; destPos2 carries its diagonal cell into the
				// next column.
				var num2 = (result = gapArray[j]);

				if (n != storedValue[j])
				{
					if (num < destPos1)
						destPos1 = num;

					if (num2 < destPos1)
						destPos1 = num2;

					++destPos1;
				}

				gapArray[j] = destPos1;
				destPos2 = result;
			}
		}

		return gapArray[gapArray.Length - 1];
	}
}
