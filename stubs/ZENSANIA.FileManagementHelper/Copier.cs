/*
 * Stand-in for ZENSANIA.FileManagementHelper's Copier: copies or moves files and whole folders.
 * A failure comes back as a failed OperationResult; nothing is thrown.
 */
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.FileManagementHelper.Model;

namespace ZENSANIA.FileManagementHelper;

public static class Copier
{
    public static OperationResult CopyMoveFiles(List<FileToCopy> files, CopyFilesSettings settings)
    {
        try
        {
            foreach (var file in files)
            {
                if (!CopyFile(file.SourcePath, file.Destination, settings.Overwrite))
                    return new OperationResult(false, $"Die Datei existiert bereits: {file.Destination}");

                if (settings.RemoveSource)
                    File.Delete(file.SourcePath);
            }

            return new OperationResult();
        }
        catch (Exception exception)
        {
            return new OperationResult(exception);
        }
    }

    public static OperationResult CopyMoveFiles(List<DirectoryToCopy> directories, CopyFilesSettings settings)
    {
        try
        {
            foreach (var directory in directories)
            {
                var source = new DirectoryInfo(directory.SourceDirectory);
                Directory.CreateDirectory(directory.Destination);
                foreach (var subDirectory in source.EnumerateDirectories("*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(Path.Combine(directory.Destination, Path.GetRelativePath(source.FullName, subDirectory.FullName)));

                foreach (var file in source.EnumerateFiles("*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(directory.Destination, Path.GetRelativePath(source.FullName, file.FullName));
                    if (!CopyFile(file.FullName, target, settings.Overwrite))
                        return new OperationResult(false, $"Die Datei existiert bereits: {target}");
                }

                if (settings.RemoveSource)
                    source.Delete(true);
            }

            return new OperationResult();
        }
        catch (Exception exception)
        {
            return new OperationResult(exception);
        }
    }

    private static bool CopyFile(string source, string target, bool overwrite)
    {
        if (!overwrite && File.Exists(target))
            return false;

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target))!);
        File.Copy(source, target, overwrite);
        return true;
    }
}
