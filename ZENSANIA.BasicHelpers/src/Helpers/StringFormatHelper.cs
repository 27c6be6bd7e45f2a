/*
 * Joins only the values that are not null, empty or whitespace.
 */
using System.Linq;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class StringFormatHelper
{
	public static string SecureJoin(string separator, params string[] values)
	{
		return string.Join(separator, values.Where(s => !string.IsNullOrWhiteSpace(s)));
	}
}
