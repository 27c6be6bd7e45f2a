/*
 * Reads nested property values by a dotted, case-insensitive path. Each root runtime type and path
 * is resolved once to a PropertyInfo chain and cached in a static thread-safe dictionary. Get
 * walks the chain, Get<T> converts the result or falls back to a default, and TryGet turns the
 * exception for an unknown segment into false.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class SimplePath
{
    // Simple cache: type+path -> property chain
    private static readonly ConcurrentDictionary<(Type type, string path), PropertyInfo[]> _cache =
        new ConcurrentDictionary<(Type type, string path), PropertyInfo[]>();

    // Gets nested property value by dotted path (case-insensitive).
    // Example: Get(anObject, "ObjectGeneric.Rowguid")
    public static object Get(object root, string path)
    {
        if (root == null) return null;
        if (string.IsNullOrWhiteSpace(path)) return root;

        // The key holds the runtime type, so objects of different types never share a chain.
        var chain = GetPropertyChain(root.GetType(), path);

        object current = root;
        foreach (var prop in chain)
        {
            // A null intermediate value ends the walk with null rather than throwing; "A.B" on an
            // object whose A is null gives null.
            if (current == null) return null;
            current = prop.GetValue(current);
        }

        return current;
    }

    // Typed getter with simple conversions (numbers, enums).
    public static T Get<T>(object root, string path, T defaultValue = default)
    {
        var value = Get(root, path);
        if (value == null) return defaultValue;

        var targetType = typeof(T);
        // For int? the conversion targets int, so nullable targets accept the same values as their
        // underlying types.
        var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;

        try
        {
            // Enums
            if (underlying.IsEnum)
            {
                if (value is string s)
                    return (T)Enum.Parse(underlying, s, ignoreCase: true);

                // Numbers are first changed to the enum's underlying type, so a long 2 becomes the
                // member with value 2 of an int-based enum.
                return (T)Enum.ToObject(underlying, Convert.ChangeType(value, Enum.GetUnderlyingType(underlying))!);
            }

            // Direct assignment if possible (includes Guid/DateTime/string etc.)
            if (underlying.IsInstanceOfType(value))
                return (T)value;

            // Common conversions (numbers->string, etc.)
            return (T)Convert.ChangeType(value, underlying)!;
        }
        catch
        {
            // A failed parse or conversion, such as the string "abc" to int, returns defaultValue
            // instead of throwing.
            return defaultValue;
        }
    }

    // TryGet variant
    public static bool TryGet(object root, string path, out object value)
    {
        try
        {
            value = Get(root, path);
            return true;
        }
        catch
        {
            value = null;
            return false;
        }
    }

    // --- internals ---

    private static PropertyInfo[] GetPropertyChain(Type rootType, string path)
    {
        return _cache.GetOrAdd((rootType, path), static key =>
        {
            var t = key.type;
            var segments = key.path.Split('.');
            var chain = new PropertyInfo[segments.Length];

            for (int i = 0; i < segments.Length; i++)
            {
                var seg = segments[i];
                // IgnoreCase lets "rowguid" match Rowguid; two properties that differ only by case
                // make GetProperty throw AmbiguousMatchException.
                var pi = t.GetProperty(seg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                if (pi == null)
                    throw new ArgumentException($"Property '{seg}' not found on type {t.FullName}.");
                chain[i] = pi;
                t = pi.PropertyType;
            }
            return chain;
        });
    }
}
