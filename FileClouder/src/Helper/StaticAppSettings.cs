using System.Configuration;
using System.IO;
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.SerializeHelper.AppSettingsManager;
using FileClouder.Model;

namespace FileClouder.Helper;

public static class StaticAppSettings
{
    private static readonly Dictionary<Guid, AppSettingsManager<SyncSettings>> _syncSettingsManagers = [];
    private static readonly object _syncLock = new();

    private static AppSettingsManager<AppSettings>? _appSettingsManager;

    // Lazy initialization - manager is only created when first accessed
    private static AppSettingsManager<AppSettings> AppSettingsManager
    {
        get
        {
            _appSettingsManager ??= new AppSettingsManager<AppSettings>(
                AppSettingsPath,
                SettingsSerializationFormat.Json,
                options: options =>
                {
                    options.AutoLoadEnabled = false;
                    options.AutoSaveEnabled = true;
                    options.BackupsEnabled = true;
                    options.BackupRetention = 5;
                    options.ObserveCollectionChanges = true;
                    options.CreateDefault = () => new AppSettings();
                });

            return _appSettingsManager;
        }
    }
    public static string AppSettingsPath
    {
        get
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "FileClouder");
        }
    }

    public static AppSettings AppSettings { get; set; }

    public static string? UpdateServerAdress =>
        (ConfigurationManager.GetSection("customAppSettingsGroup/customAppSettings") as System.Collections.Specialized.NameValueCollection)
        ?.Get("UpdateServerAdress");

    /// <summary>
    /// Gets or creates an <see cref="AppSettingsManager{TSettings}"/> for a <see cref="SyncSettings"/>
    /// instance bound to the <see cref="SyncConfiguration.Path"/> of the given configuration.
    /// One manager is kept per configuration ID so concurrent/subsequent calls reuse the same instance.
    /// </summary>
    /// <param name="config">The sync configuration used to derive the settings file path.</param>
    /// <returns>The manager handling <see cref="SyncSettings"/> serialization for this configuration.</returns>
    public static AppSettingsManager<SyncSettings> GetOrCreateSyncSettingsManager(SyncConfiguration config)
    {
        lock (_syncLock)
        {
            if (!_syncSettingsManagers.TryGetValue(config.ID, out var manager))
            {
                manager = new AppSettingsManager<SyncSettings>(
                    config.Path,
                    SettingsSerializationFormat.Json,
                    options: options =>
                    {
                        options.AutoLoadEnabled = false;
                        options.AutoSaveEnabled = true;
                        options.BackupsEnabled = true;
                        options.BackupRetention = 5;
                        options.ObserveCollectionChanges = true;
                        options.CreateDefault = () => new SyncSettings();
                    });
                _syncSettingsManagers[config.ID] = manager;
            }

            return manager;
        }
    }

    public static async Task LoadSettingsAsync()
    {
        // Load without auto-save to prevent writes during loading
        AppSettingsManager.AutoSaveEnabled = false;
        
        // A failed load throws, as in LoadSettings, and leaves autosave off so nothing overwrites the file
        var loadAppSettings = await AppSettingsManager.LoadAsync();
        if (!loadAppSettings.Successful)
            throw loadAppSettings.GetException() ?? new InvalidOperationException(loadAppSettings.ShortMessage);
        AppSettings = AppSettingsManager.Current;

        // Load each sync configuration's own settings file.
        if (AppSettings?.SyncConfigurations != null)
        {
            foreach (var syncConfiguration in AppSettings.SyncConfigurations)
            {
                var manager = GetOrCreateSyncSettingsManager(syncConfiguration);
                manager.AutoSaveEnabled = false;
                var loadSyncSettings = await manager.LoadAsync();
                if (!loadSyncSettings.Successful)
                    throw loadSyncSettings.GetException() ?? new InvalidOperationException(loadSyncSettings.ShortMessage);
                syncConfiguration.SyncSettings = manager.Current;
            }

            // Re-enable autosave after loading
            foreach (var syncConfiguration in AppSettings.SyncConfigurations)
                GetOrCreateSyncSettingsManager(syncConfiguration).AutoSaveEnabled = true;
        }

        // Re-enable autosave after loading
        AppSettingsManager.AutoSaveEnabled = true;
    }
    public static void LoadSettings()
    {
        // Track managers whose autosave we disable during loading so we can guarantee
        // re-enablement even if a load throws or returns an error.
        var disabledManagers = new List<AppSettingsManager<SyncSettings>>();

        try
        {
            // Load without auto-save to prevent writes during loading
            AppSettingsManager.AutoSaveEnabled = false;

            var loadAppSettings = AppSettingsManager.Load();
            if (!loadAppSettings.Successful)
            {
                loadAppSettings.ValidateOperationResult();
                throw loadAppSettings.GetException() 
                      ?? new InvalidOperationException(loadAppSettings.ShortMessage ?? "Fehler beim Laden der Anwendungseinstellungen.");
            }

            AppSettings = AppSettingsManager.Current;

            // Load each sync configuration's own settings file.
            if (AppSettings?.SyncConfigurations == null)
                return;

            foreach (var syncConfiguration in AppSettings.SyncConfigurations)
            {
                var manager = GetOrCreateSyncSettingsManager(syncConfiguration);
                manager.AutoSaveEnabled = false;
                disabledManagers.Add(manager);

                var loadSyncSettings = manager.Load();
                if (!loadSyncSettings.Successful)
                {
                    loadSyncSettings.ValidateOperationResult();
                    throw loadSyncSettings.GetException() 
                          ?? new InvalidOperationException(loadSyncSettings.ShortMessage ?? "Fehler beim Laden der Synchronisationseinstellungen.");
                }

                syncConfiguration.SyncSettings = manager.Current;
            }
        }
        finally
        {
            // Re-enable autosave after loading (guaranteed, even on partial failure)
            if (AppSettings?.SyncConfigurations != null)
            {
                foreach (var manager in disabledManagers)
                    manager.AutoSaveEnabled = true;
            }

            AppSettingsManager.AutoSaveEnabled = true;
        }
    }
    public static void SaveSettings()
    {
        var saveResult = AppSettingsManager.Save();
        if (!saveResult.Successful)
        {
            saveResult.ValidateOperationResult();
            return;
        }

        // Each sync configuration owns its own settings file - save them individually.
        if (AppSettings?.SyncConfigurations == null)
            return;

        foreach (var syncConfiguration in AppSettings.SyncConfigurations)
        {
            var syncSaveResult = GetOrCreateSyncSettingsManager(syncConfiguration).Save();
            syncSaveResult.ValidateOperationResult();
        }
    }

    [Obsolete("Auto-save is now handled by AppSettingsManager. This method is no longer needed.")]
    public static OperationResult SaveAppSettings(AppSettings appSettings)
    {
        // No-op: AppSettingsManager handles auto-save
        return new OperationResult();
    }

    [Obsolete("Auto-save is now handled by AppSettingsManager. This method is no longer needed.")]
    public static OperationResult SaveSyncConfiguration(SyncConfiguration syncConfiguration)
    {
        // No-op: Each sync configuration's own AppSettingsManager handles auto-save
        return new OperationResult();
    }
}
