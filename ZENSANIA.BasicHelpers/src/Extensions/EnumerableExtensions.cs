/*
 * Null-tolerant collection helpers: a null sequence counts as empty and is skipped by ForEach, and
 * AddOrUpdate writes through the indexer, replacing any value already stored for the key.
 */
using System.Linq;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class EnumerableExtensions
{
	public static bool IsEmpty<T>(this IEnumerable<T>? source)
	{
		return source == null || !source.Any();
	}

	public static void ForEach<T>(this IEnumerable<T>? source, Action<T> action)
	{
		if (source == null)
			return;

		foreach (T element in source)
		{
			action(element);
		}
	}
	public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
	{
		dict[key] = value;
	}
}
