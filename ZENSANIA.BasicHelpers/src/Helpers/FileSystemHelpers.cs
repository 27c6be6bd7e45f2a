/*
 * Empties a directory without removing it, deleting its files and then each subdirectory
 * recursively. A missing directory counts as Ok, and any exception is returned through Error
 * instead of being thrown.
 */
using ZENSANIA.DataTransfer.DTO.Common;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class FileSystemHelpers
{
    public static Result ClearDirectory(string directoryPath)
    {
        try
        {
            if (Directory.Exists(directoryPath))
            {
                var di = new DirectoryInfo(directoryPath);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            return new Ok();
        }
        catch(Exception e)
        {
            return new Error(e);
        }
    }
}
