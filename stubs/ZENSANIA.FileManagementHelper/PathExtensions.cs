/*
 * Stand-in for ZENSANIA.FileManagementHelper's path string extensions: expanding and inserting
 * %NAME% environment variables, and trailing directory separators.
 */
namespace ZENSANIA.FileManagementHelper.Helper;

public static class PathExtensions
{
    private static readonly string[] WindowsPathVariables =
        ["USERPROFILE", "APPDATA", "LOCALAPPDATA", "PROGRAMDATA", "PROGRAMFILES", "PROGRAMFILES(X86)", "PUBLIC", "TEMP", "SYSTEMROOT", "ONEDRIVE"];

    public static string? ReplacePathVariables(this string? path) =>
        path == null ? null : Environment.ExpandEnvironmentVariables(path);

    public static string InsertWindowsPathVariables(this string path)
    {
        var match = WindowsPathVariables
            .Select(name => (Name: name, Value: Environment.GetEnvironmentVariable(name)?.TrimEnd('\\', '/')))
            .Where(v => !string.IsNullOrEmpty(v.Value) && path.StartsWith(v.Value, StringComparison.OrdinalIgnoreCase)
                        && (path.Length == v.Value.Length || path[v.Value.Length] is '\\' or '/'))
            .OrderByDescending(v => v.Value!.Length)
            .FirstOrDefault();

        return match.Name == null ? path : $"%{match.Name}%{path[match.Value!.Length..]}";
    }

    public static string AddTrailingSlashes(this string path) =>
        path.EndsWith(Path.DirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;
}
