/*
 * Stand-in for ZENSANIA.DataTransfer's release DTOs: the file description that
 * VersionExtensions.ToSingleFileInfo fills. FileVersion keeps its value in FileVersionString.
 */
namespace ZENSANIA.DataTransfer.DTO.Releaser;

public class SingleFileInfo
{
    public string? Filename { get; set; }
    public string? SourceFullFilePath { get; set; }
    public string? DirectoryPath { get; set; }
    public string? BaseDirectory { get; set; }
    public string? RelativeFilePath { get; set; }
    public string? FileExtension { get; set; }
    public string? FileHash { get; set; }
    public DateTime CreationDate { get; set; }
    public DateTime ModifyDate { get; set; }
    public long Size { get; set; }
    public string? ProductVersion { get; set; }
    public string? CompanyName { get; set; }
    public string? FileDescription { get; set; }
    public string? InternalName { get; set; }
    public string? FileVersionString { get; set; }
    public ModuleVersion? ModuleVersion { get; set; }

    public Version? FileVersion
    {
        get => Version.TryParse(FileVersionString, out var version) ? version : null;
        set => FileVersionString = value?.ToString();
    }
}

public class ModuleVersion(Version version)
{
    public Version Version { get; } = version;
}
