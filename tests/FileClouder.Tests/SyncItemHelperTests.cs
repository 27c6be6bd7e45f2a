/*
 * Exercises SyncItemHelper and SymlinkHelper on real files in the per-test temporary folders, so
 * the machine running them must allow creating symbolic links. Activation either moves local data
 * to the item's cloud path and leaves a link behind, or links cloud data that is already there.
 * The results are checked through file contents, LinkTarget values, zip entries and the item's
 * flags.
 */
using System.IO.Compression;
using FileClouder.Helper;
using FileClouder.Model;
using Kind = FileClouder.Model.SyncItem.SyncItemType;

namespace FileClouder.Tests;

public class SyncItemHelperTests : FileClouderTest
{
    /// <summary>
    /// Both flags are off here; the file activation test sets the first one and then finds a backup
    /// zip.
    /// </summary>
    private static readonly CreateSymlinkSettings LocalToCloud = new(SymlinkCreationType.LocalToCloud, false, false);

    /// <summary>
    /// After asserting success, this revalidates the item, so SymlinkActive, ExistsInSyncFolder and
    /// SourceExists match the file system before the test reads them.
    /// </summary>
    private static void Activate(SyncItem item, CreateSymlinkSettings settings)
    {
        Assert.True(SyncItemHelper.ActivateSymlink(item, settings).Successful);
        SyncItemHelper.ValidateSyncItem(item);
    }

    [Fact]
    public void ActivateSymlink_moves_a_file_to_the_cloud_links_it_and_backs_it_up()
    {
        WriteFile(Local("notes.txt"), "my notes");
        var item = AddItem(AddGroups("Docs"), Kind.File, Local("notes.txt"), "Notes");

        Activate(item, new CreateSymlinkSettings(SymlinkCreationType.LocalToCloud, true, false));

        var destination = Path.Combine(Cloud, "Docs", "Notes", "notes.txt");
        Assert.Equal(destination, item.GetDestinationPath());
        // The local path must now be a link to the cloud copy, and reading through it must still
        // give the original text.
        Assert.Equal(destination, new FileInfo(Local("notes.txt")).LinkTarget);
        Assert.Equal("my notes", File.ReadAllText(Local("notes.txt")));
        Assert.True(item.SymlinkActive && item.ExistsInSyncFolder && item.SourceExists);
        using var backup = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(item.GetBackupDirectoryPath(), "*.zip")));
        // Only a Source entry is expected, because nothing was at the destination before the move.
        Assert.Equal("Source/notes.txt", Assert.Single(backup.Entries).FullName);
    }

    [Fact]
    public void ActivateSymlink_moves_a_folder_and_only_links_data_already_in_the_cloud()
    {
        WriteFile(Local("Game", "saves", "slot1.sav"));
        var group = AddGroups("Games");
        var folder = AddItem(group, Kind.Folder, Local("Game"), "Game");
        Activate(folder, LocalToCloud);
        Assert.Equal(folder.GetDestinationPath(), new DirectoryInfo(Local("Game")).LinkTarget);
        Assert.True(File.Exists(Path.Combine(Cloud, "Games", "Game", "saves", "slot1.sav")));
        Assert.True(File.Exists(Local("Game", "saves", "slot1.sav")));

        // With data at both ends, a LocalToCloud activation must fail and leave the local file
        // untouched. Once the local folder is deleted, the same call only links the existing cloud
        // folder, so the local path then reads the cloud text.
        WriteFile(Path.Combine(Cloud, "Games", "Existing", "cloud.txt"), "cloud");
        WriteFile(Local("Existing", "cloud.txt"), "local");
        var existing = AddItem(group, Kind.Folder, Local("Existing"), "Existing");
        Assert.False(SyncItemHelper.ActivateSymlink(existing, LocalToCloud).Successful);
        Assert.Equal("local", File.ReadAllText(Local("Existing", "cloud.txt")));
        Directory.Delete(Local("Existing"), true);
        Activate(existing, LocalToCloud);
        Assert.Equal("cloud", File.ReadAllText(Local("Existing", "cloud.txt")));

        WriteFile(Path.Combine(Cloud, "Games", "FromCloud", "cloud.txt"), "cloud");
        var fromCloud = AddItem(group, Kind.Folder, Local("FromCloud"), "FromCloud");
        // CloudToLocal with no local folder is expected to create the link straight to the cloud
        // data.
        Activate(fromCloud, new CreateSymlinkSettings(SymlinkCreationType.CloudToLocal, false, false));
        Assert.True(fromCloud.SymlinkActive);
        Assert.Equal("cloud", File.ReadAllText(Local("FromCloud", "cloud.txt")));
    }

    [Fact]
    public void DeactivateSymlink_brings_the_data_back_and_deletes_the_cloud_copy_on_request()
    {
        WriteFile(Local("a.txt"), "file");
        WriteFile(Local("Dir", "b.txt"), "folder");
        var group = AddGroups("Group");
        var file = AddItem(group, Kind.File, Local("a.txt"), "File");
        var folder = AddItem(group, Kind.Folder, Local("Dir"), "Dir");
        Activate(file, LocalToCloud);
        Activate(folder, LocalToCloud);

        Assert.True(SyncItemHelper.DeactivateSymlink(file, deleteCloudFiles: true).Successful);
        Assert.True(SyncItemHelper.DeactivateSymlink(folder, deleteCloudFiles: false).Successful);

        Assert.Null(new FileInfo(Local("a.txt")).LinkTarget);
        Assert.Equal("file", File.ReadAllText(Local("a.txt")));
        // With deleteCloudFiles, the whole item folder Group/File goes, not just a.txt. Without
        // it, the folder's cloud copy stays beside the restored local folder.
        Assert.False(Directory.Exists(Path.Combine(Cloud, "Group", "File")));
        Assert.Null(new DirectoryInfo(Local("Dir")).LinkTarget);
        Assert.Equal("folder", File.ReadAllText(Local("Dir", "b.txt")));
        Assert.True(File.Exists(Path.Combine(Cloud, "Group", "Dir", "b.txt")));

        var notLinked = AddItem(group, Kind.File, Local("plain.txt"), "Plain");
        WriteFile(Local("plain.txt"), "plain");
        Assert.True(SyncItemHelper.DeactivateSymlink(notLinked, true).Successful);
        Assert.Equal("plain", File.ReadAllText(Local("plain.txt")));
    }

    [Fact]
    public void RenameSyncItem_moves_a_linked_cloud_folder_and_relinks_it()
    {
        WriteFile(Local("Dir", "b.txt"), "folder");
        // The source path keeps the %FILECLOUDER_LOCAL% placeholder, so activation and renaming
        // have to expand it. The variable stays set for the rest of the process, and this assembly
        // disables parallel test runs.
        Environment.SetEnvironmentVariable("FILECLOUDER_LOCAL", Local());
        var folder = AddItem(AddGroups("Group"), Kind.Folder, Path.Combine("%FILECLOUDER_LOCAL%", "Dir"), "Dir");
        Activate(folder, LocalToCloud);

        // Renaming must move the cloud folder from Dir to Renamed and point the local link at the
        // new place.
        Assert.True(SyncItemHelper.RenameSyncItem(folder, "Renamed").Successful);

        Assert.False(Directory.Exists(Path.Combine(Cloud, "Group", "Dir")));
        Assert.Equal(Path.Combine(Cloud, "Group", "Renamed"), new DirectoryInfo(Local("Dir")).LinkTarget);
        Assert.Equal("folder", File.ReadAllText(Local("Dir", "b.txt")));
    }

    [Fact]
    public void CreateBackup_archives_destination_and_source_and_fails_for_an_unknown_type()
    {
        WriteFile(Local("Dir", "local.txt"));
        var group = AddGroups("Group");
        var folder = AddItem(group, Kind.Folder, Local("Dir"), "Dir");
        // Writing into the destination first gives the backup content on both sides, so its
        // entries appear under Destination/ and Source/, relative to each root.
        WriteFile(Path.Combine(folder.GetDestinationPath(), "sub", "cloud.txt"));

        Assert.True(SyncItemHelper.CreateBackup(folder).Successful);

        using (var zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(folder.GetBackupDirectoryPath()))))
            Assert.Equal(["Destination/sub/cloud.txt", "Source/local.txt"], zip.Entries.Select(e => e.FullName).Order());
        // The test name calls the cast value 7 an unknown type, and a failed result with this
        // ShortMessage is expected rather than an exception.
        var unknown = AddItem(group, (SyncItem.SyncItemType)7, Local("Dir"), "Unknown");
        var result = SyncItemHelper.CreateBackup(unknown);
        Assert.False(result.Successful);
        Assert.Equal("Item Type does not exist", result.ShortMessage);
    }

    [Fact]
    public void ValidateAllSyncItems_sets_the_flags_from_the_file_system()
    {
        WriteFile(Local("local.txt"));
        var group = AddGroups("Group");
        var localOnly = AddItem(group, Kind.File, Local("local.txt"), "Local");
        var cloudOnly = AddItem(group, Kind.Folder, Local("missing"), "CloudOnly");
        Directory.CreateDirectory(cloudOnly.GetDestinationPath());
        // The flags are preset to wrong values, so the test proves that validation overwrites true
        // as well as false.
        localOnly.SymlinkActive = cloudOnly.SourceExists = true;

        Assert.True(SyncItemHelper.ValidateAllSyncItems().Successful);

        Assert.Equal((false, true, false), (localOnly.ExistsInSyncFolder, localOnly.SourceExists, localOnly.SymlinkActive));
        Assert.Equal((true, false, false), (cloudOnly.ExistsInSyncFolder, cloudOnly.SourceExists, cloudOnly.SymlinkActive));
    }

    [Fact]
    public void GetRealPath_resolves_a_link_and_throws_for_a_missing_path()
    {
        WriteFile(Local("target", "file.txt"));
        Directory.CreateSymbolicLink(Local("link"), Local("target"));

        Assert.Equal(Local("target"), SymlinkHelper.GetRealPath(Local("link")));
        Assert.Equal(Local("target", "file.txt"), SymlinkHelper.GetRealPath(Local("link", "file.txt")));
        // Assert.Throws demands exactly IOException, so a subclass such as FileNotFoundException
        // would fail here.
        Assert.Throws<IOException>(() => SymlinkHelper.GetRealPath(Local("missing")));
    }
}
