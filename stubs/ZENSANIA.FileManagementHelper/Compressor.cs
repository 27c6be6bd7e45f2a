/*
 * Stand-in for ZENSANIA.FileManagementHelper's Compressor: writes files and folders into a zip
 * archive with System.IO.Compression.
 */
using System.IO.Compression;
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.FileManagementHelper.Model;

namespace ZENSANIA.FileManagementHelper;

public static class Compressor
{
    public static OperationResult CompressToZipfile(List<FileToCompress> files, string archivePath, CompressorSettings settings) =>
        Compress(archivePath, files.Select(f => (f.FilePath, Path.Combine(f.PathInArchive, Path.GetFileName(f.FilePath)))), settings);

    public static OperationResult CompressToZipfile(List<DirectoryToCompress> directories, string archivePath, CompressorSettings settings) =>
        Compress(archivePath, directories.SelectMany(d => Directory.EnumerateFiles(d.DirectoryPath, "*", SearchOption.AllDirectories)
            .Select(f => (f, Path.Combine(d.PathInArchive, Path.GetRelativePath(d.DirectoryPath, f))))), settings);

    private static OperationResult Compress(string archivePath, IEnumerable<(string File, string Entry)> entries, CompressorSettings settings)
    {
        try
        {
            using var archive = ZipFile.Open(archivePath, ZipArchiveMode.Create);
            foreach (var (file, entry) in entries)
                archive.CreateEntryFromFile(file, entry.Replace('\\', '/'), (System.IO.Compression.CompressionLevel)settings.CompressionLevel);

            return new OperationResult();
        }
        catch (Exception exception)
        {
            return new OperationResult(exception);
        }
    }
}
