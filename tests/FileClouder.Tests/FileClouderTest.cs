using FileClouder.Helper;
using FileClouder.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileClouder.Tests;

/// <summary>
/// Each test works in temporary folders of its own: ApplicationData (XDG_CONFIG_HOME), a local
/// folder and a cloud folder, and starts from settings loaded from an empty folder.
/// </summary>
public abstract class FileClouderTest : IDisposable
{
    protected readonly string Root = Directory.CreateTempSubdirectory("FileClouder.Tests").FullName;

    static FileClouderTest()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("FileClouder.AppData").FullName);
    }

    protected FileClouderTest()
    {
        if (Directory.Exists(StaticAppSettings.AppSettingsPath))
            Directory.Delete(StaticAppSettings.AppSettingsPath, true);
        StaticAppSettings.LoadSettings();
        Directory.CreateDirectory(Local());
    }

    protected string Cloud => Path.Combine(Root, "cloud");

    protected string Local(params string[] parts) => Path.Combine([Root, "local", .. parts]);

    /// <summary>Adds a configuration for Cloud and loads its SyncSettings, as MainWindowViewModel.AddConfiguration does.</summary>
    protected SyncConfiguration AddConfiguration(string path = null)
    {
        var config = new SyncConfiguration { Name = "Cloud", Path = path ?? Cloud };
        StaticAppSettings.AppSettings.SyncConfigurations.Add(config);
        var manager = StaticAppSettings.GetOrCreateSyncSettingsManager(config);
        Assert.True(manager.Load().Successful);
        config.SyncSettings = manager.Current;
        return config;
    }

    /// <summary>A chain of nested groups in a new configuration; returns the innermost.</summary>
    protected ItemGroup AddGroups(params string[] names)
    {
        var groups = AddConfiguration().SyncSettings.ItemGroups;
        ItemGroup group = null;
        foreach (var name in names)
        {
            group = new ItemGroup { Name = name };
            groups.Add(group);
            groups = group.Children;
        }

        return group;
    }

    protected static SyncItem AddItem(ItemGroup group, SyncItem.SyncItemType type, string sourcePath, string name = "Item")
    {
        var item = new SyncItem(name) { Type = type, SourcePath = sourcePath };
        group.SyncItems.Add(item);
        return item;
    }

    protected static void WriteFile(string path, string content = "data")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
    }

    public void Dispose()
    {
        Directory.Delete(Root, true);
        GC.SuppressFinalize(this);
    }
}
