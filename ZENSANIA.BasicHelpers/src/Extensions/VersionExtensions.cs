/*
 * Builds a SingleFileInfo description of a file on disk. It reads the file's version resource,
 * reduces the file version string to a numeric prefix, works out a path relative to an optional
 * base directory, and hashes the content with MD5. The file is opened twice: once for its version
 * info and once to stream it through the hash.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ZENSANIA.DataTransfer.DTO.Releaser;
using Version = System.Version;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class VersionExtensions
{
    private static readonly Regex FileVersionRegex = new("^(\\d{1,10}\\.){2,3}(\\d{1,10})", RegexOptions.Compiled);

    public static SingleFileInfo ToSingleFileInfo(this FileInfo fileInfo, string? baseDirectory = null)
    {
        if (fileInfo is null)
        {
            throw new ArgumentNullException(nameof(fileInfo));
        }

        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException("File does not exist", fileInfo.FullName);
        }

        var sourceFullPath = fileInfo.FullName;
        // The base is made absolute so that GetRelativePath compares two full paths.
        var normalizedBase = string.IsNullOrWhiteSpace(baseDirectory) ? null : Path.GetFullPath(baseDirectory);
        var versionInfo = FileVersionInfo.GetVersionInfo(sourceFullPath);
        var cleanedFileVersion = SanitizeVersionString(versionInfo?.FileVersion);

        // Handle both "x.y.z.w" and "x.y.z.w-extra" e.g. 2.31.0.2-dev
        Version? parsedVersion = null;
        if (!string.IsNullOrWhiteSpace(cleanedFileVersion))
        {
            _ = Version.TryParse(cleanedFileVersion, out parsedVersion);
        }

        // If no base was given, relative stays null and RelativeFilePath is left unset.
        var relative = normalizedBase is not null ? Path.GetRelativePath(normalizedBase, sourceFullPath) : null;

        if (!string.IsNullOrWhiteSpace(relative))
        {
            // Forward slashes are turned into the platform separator and any leading separators
            // are removed.
            relative = relative.Replace("/", Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture))
                               .TrimStart(Path.DirectorySeparatorChar);
        }

        var fileInfoObj = new SingleFileInfo
        {
            Filename = fileInfo.Name,
            SourceFullFilePath = sourceFullPath,
            DirectoryPath = fileInfo.DirectoryName,
            BaseDirectory = normalizedBase,
            RelativeFilePath = string.IsNullOrWhiteSpace(relative) ? null : relative,
            FileExtension = fileInfo.Extension,
            FileHash = CalculateMd5(sourceFullPath),
            CreationDate = fileInfo.CreationTime,
            ModifyDate = fileInfo.LastWriteTime,
            Size = fileInfo.Length,
            ProductVersion = string.IsNullOrWhiteSpace(versionInfo?.ProductVersion) ? null : versionInfo.ProductVersion,
            CompanyName = string.IsNullOrWhiteSpace(versionInfo?.CompanyName) ? null : versionInfo.CompanyName,
            FileDescription = string.IsNullOrWhiteSpace(versionInfo?.FileDescription) ? null : versionInfo.FileDescription,
            InternalName = string.IsNullOrWhiteSpace(versionInfo?.InternalName) ? null : versionInfo.InternalName
        };

        // Exactly one of these is set. A parsed value goes to FileVersion; otherwise a non-blank
        // raw string is kept as text in FileVersionString.
        if (parsedVersion is not null)
        {
            fileInfoObj.FileVersion = parsedVersion;
        }
        else if (!string.IsNullOrWhiteSpace(versionInfo?.FileVersion))
        {
            fileInfoObj.FileVersionString = versionInfo.FileVersion;
        }

        // Fills ModuleVersion from the raw text only when ModuleVersion is still null and
        // FileVersionString parses as a Version.
        if (fileInfoObj.ModuleVersion is null &&
            !string.IsNullOrWhiteSpace(fileInfoObj.FileVersionString) &&
            Version.TryParse(fileInfoObj.FileVersionString, out var parsed))
        {
            fileInfoObj.ModuleVersion = new ModuleVersion(parsed);
        }

        return fileInfoObj;
    }

    /// <summary>
    /// Streams the file through MD5 and returns the 16-byte digest as 32 lowercase hex characters.
    /// </summary>
    private static string CalculateMd5(string filePath)
    {
        using var stream = File.OpenRead(filePath);
        using var md5 = System.Security.Cryptography.MD5.Create();
        var hashBytes = md5.ComputeHash(stream);
        var sb = new StringBuilder(hashBytes.Length * 2);

        foreach (var hashByte in hashBytes)
        {
            sb.Append(hashByte.ToString("x2", CultureInfo.InvariantCulture));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Tries the regex prefix first. If that fails, the raw value goes to Version.TryParse, and the
    /// normalised ToString result is returned, so "1.02" becomes "1.2". Returns null when neither
    /// step succeeds.
    /// </summary>
    private static string? SanitizeVersionString(string? rawVersion)
    {
        if (string.IsNullOrWhiteSpace(rawVersion))
            return null;

        var match = FileVersionRegex.Match(rawVersion);
        if (match.Success)
            return match.Value;

        // Try .NET's standard parser as fallback
        if (!Version.TryParse(rawVersion, out var parsed))
            return null;

        // Return normalized version (removes leading zeros, etc.)
        return parsed.ToString();
    }
}
