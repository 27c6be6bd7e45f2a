/*
 * Stand-in for ZENSANIA.FileManagementHelper's model classes: the copy and compress instructions
 * and their settings, with only the members FileClouder calls.
 */
namespace ZENSANIA.FileManagementHelper.Model;

public class FileToCopy
{
    public string SourcePath { get; set; } = string.Empty;

    /// <summary>The full path of the target file.</summary>
    public string Destination { get; set; } = string.Empty;
}

public class DirectoryToCopy
{
    public string SourceDirectory { get; set; } = string.Empty;

    /// <summary>The folder that receives the contents of SourceDirectory.</summary>
    public string Destination { get; set; } = string.Empty;
}

public class CopyFilesSettings
{
    public bool Overwrite { get; set; }

    public bool RemoveSource { get; set; }
}

public class FileToCompress
{
    public string FilePath { get; set; } = string.Empty;

    public string PathInArchive { get; set; } = string.Empty;
}

public class DirectoryToCompress
{
    public string DirectoryPath { get; set; } = string.Empty;

    public string PathInArchive { get; set; } = string.Empty;
}

public class CompressorSettings
{
    public CompressionLevel CompressionLevel { get; set; }
}

/// <summary>Same values as System.IO.Compression.CompressionLevel.</summary>
public enum CompressionLevel
{
    Optimal = 0,
    Fastest = 1,
    NoCompression = 2,
    SmallestSize = 3
}

public class ProcessCallbackData
{
}
