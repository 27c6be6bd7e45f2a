/*
 * Checks how an item's cloud and backup paths follow its configuration and nested groups, and how
 * settings reach disk. Each edit is expected to be written at once, either to SyncSettings.json in
 * the configuration folder or to AppSettings.json with rolling backups. A reload through
 * StaticAppSettings is expected to rebuild the same data.
 */
using FileClouder.Helper;
using FileClouder.Model;
using FileClouder.ViewModel;
using Kind = FileClouder.Model.SyncItem.SyncItemType;

namespace FileClouder.Tests;

public class SettingsAndPathsTests : FileClouderTest
{
    [Fact]
    public void Paths_follow_the_nested_groups_and_are_null_outside_a_configuration()
    {
        var inner = AddGroups("Outer", "Inner");
        var file = AddItem(inner, Kind.File, Local("doc.txt"), "Doc");
        var folder = AddItem(inner, Kind.Folder, Local("Dir"), "Dir");

        // Worked path for a file: the configuration folder, then each group name from outer to
        // inner, then the item's Name, then the file name, giving Cloud/Outer/Inner/Doc/doc.txt. A
        // folder item stops at its Name, giving Cloud/Outer/Inner/Dir.
        Assert.Equal(Path.Combine(Cloud, "Outer", "Inner", "Doc", "doc.txt"), file.GetDestinationPath());
        Assert.Equal(Path.Combine(Cloud, "Outer", "Inner", "Dir"), folder.GetDestinationPath());
        Assert.Equal("Outer", inner.GetParent().Name);
        Assert.Null(inner.GetParent().GetParent());
        // The backup path ignores the groups: BackupSyncItem in the configuration folder, then a
        // subfolder named by the item's ID.
        Assert.Equal(Path.Combine(Cloud, "BackupSyncItem", file.ID.ToString()), file.GetBackupDirectoryPath());

        // An item in no group of any configuration has nothing to resolve against, so each path
        // helper is expected to give null rather than throw.
        var orphan = new SyncItem("Orphan") { SourcePath = Local("x") };
        Assert.Null(orphan.GetDestinationPath());
        Assert.Null(orphan.GetBackupDirectoryPath());
        Assert.Null(orphan.GetSyncItemParents());
    }

    [Fact]
    public async Task Settings_start_empty_save_each_change_and_load_again()
    {
        Assert.Empty(StaticAppSettings.AppSettings.SyncConfigurations);
        var group = AddGroups("Group");
        var main = new ViewModelLocator().Main;
        main.AppSettings = StaticAppSettings.AppSettings;
        main.SelectedConfiguration = main.AppSettings.SyncConfigurations[0];
        main.SelectedItemGroup = group;
        main.AddSyncItem();
        var added = group.SyncItems.Single();

        // No save is called here: the item added through the view model must already be in
        // SyncSettings.json, so auto-save has to be in force.
        Assert.Contains(added.ID.ToString(), File.ReadAllText(Path.Combine(Cloud, "SyncSettings.json")));
        StaticAppSettings.LoadSettings();
        var loaded = StaticAppSettings.AppSettings.SyncConfigurations.Single().SyncSettings.ItemGroups.Single().SyncItems.Single();
        Assert.NotSame(added, loaded);
        Assert.Equal((added.ID, "Neuer Sync Item"), (loaded.ID, loaded.Name));

        await StaticAppSettings.LoadSettingsAsync();
        var config = StaticAppSettings.AppSettings.SyncConfigurations.Single();
        Assert.Equal(Cloud, config.Path);
        Assert.Equal(added.ID, config.SyncSettings.ItemGroups.Single().SyncItems.Single().ID);

        File.WriteAllText(Path.Combine(Cloud, "SyncSettings.json"), "{ broken");
        // A corrupt SyncSettings.json must surface as a JsonException or a subclass, since
        // ThrowsAnyAsync accepts those.
        await Assert.ThrowsAnyAsync<System.Text.Json.JsonException>(StaticAppSettings.LoadSettingsAsync);
    }

    [Fact]
    public void Auto_save_keeps_at_most_five_backups_and_nothing_while_change_tracking_is_off()
    {
        var config = AddConfiguration();
        var file = Path.Combine(StaticAppSettings.AppSettingsPath, "AppSettings.json");
        // Eight renames each trigger a save, so the file must end with the last name, while only
        // five .bak files may remain.
        for (var i = 0; i < 8; i++)
            config.Name = $"Name {i}";

        Assert.Contains("Name 7", File.ReadAllText(file));
        Assert.Equal(5, Directory.GetFiles(StaticAppSettings.AppSettingsPath, "AppSettings.json.*.bak").Length);

        // With NoChangeTracking set on the configuration, a rename must no longer reach the file.
        config.NoChangeTracking = true;
        config.Name = "Unsaved";
        Assert.DoesNotContain("Unsaved", File.ReadAllText(file));
    }
}
