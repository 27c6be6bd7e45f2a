using System;
using System.Linq;

namespace ZENSANIA.BasicHelpers.Extensions;

/// <summary>
/// String extension methods
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Checks whether provide string starts with any of state strings
    /// </summary>
    /// <param name="str"></param>
    /// <param name="searchString"></param>
    /// <returns></returns>
    public static bool StartsWithAny(this string str, params string[] searchString)
    {
        if (string.IsNullOrWhiteSpace(str)) return false;

        if (searchString == null || searchString.Length == 0) return false;

        foreach (var s in searchString)
        {
            if (str.StartsWith(s)) return true;
        }

        return false;
    }

    /// <summary>
    /// Truncates string
    /// </summary>
    /// <param name="inputString"></param>
    /// <param name="maxLength"></param>
    /// <param name="suffix"></param>
    /// <returns></returns>
    public static string? Truncate(this string? inputString, int maxLength, string suffix = "...")
    {
        if (inputString == null || inputString.Length <= maxLength)
            return inputString;

        // Calculate truncated length
        var truncatedLength = Math.Max(maxLength - suffix.Length, 0);

        // Return truncated string with the suffix
        return inputString.Substring(0, truncatedLength) + suffix;
    }

    /// <summary>
    /// Cleans up strings for deserializing to be able to safely try deserializing.
    /// E.g. tries to clean up strings which are prefixed with some other text and will not deserialize.
    /// </summary>
    /// <param name="content"></param>
    /// <param name="startCharacters">Characters to consider as start positions for clean-based checks (e.g., '{' or '[')</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static string CleanForDeserialization(this string content, params char[] startCharacters)
    {
        if (string.IsNullOrEmpty(content))
        {
            return content;
        }

        // Basic sanitization: remove nulls and BOM, trim leading whitespace/noise
        content = content.Replace("\0", string.Empty);
        if (content.Length > 0 && content[0] == '\uFEFF')
        {
            content = content[1..];
        }

        content = content.TrimStart();

        // If no start markers were provided, return sanitized content.
        if (startCharacters == null || startCharacters.Length == 0)
        {
            return content;
        }

        // Find the earliest occurrence among the provided start characters
        var startIndex = -1;
        foreach (var ch in startCharacters)
        {
            var idx = content.IndexOf(ch);
            if (idx >= 0)
            {
                if (startIndex < 0 || idx < startIndex)
                {
                    startIndex = idx;
                }
            }
        }

        if (startIndex > 0)
        {
            content = content[startIndex..];
        }
        else if (startIndex < 0)
        {
            throw new InvalidOperationException($"No valid start character ({string.Join(", ", startCharacters.Select(c => $"'{c}'"))}) found in content");
        }

        return content;
    }
}
