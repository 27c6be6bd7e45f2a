/*
 * The settings files: AppSettings (the configurations, in the program's folder) and SyncSettings
 * (a configuration's item groups, in that configuration's cloud folder), and SyncConfiguration.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using GalaSoft.MvvmLight;

namespace FileClouder.Model
{
    public class AppSettings : ObservableObject
    {
        private ObservableCollection<SyncConfiguration> _syncConfigurations = [];

        public ObservableCollection<SyncConfiguration> SyncConfigurations { get => _syncConfigurations; set => Set(ref _syncConfigurations, value ?? []); }
    }

    public class SyncSettings : ObservableObject
    {
        private ObservableCollection<ItemGroup> _itemGroups = [];

        public ObservableCollection<ItemGroup> ItemGroups { get => _itemGroups; set => Set(ref _itemGroups, value ?? []); }
    }

    public class SyncConfiguration : ObservableObject
    {
        private Guid _id = Guid.NewGuid();
        private string _name = string.Empty;
        private string _path = string.Empty;
        private SyncSettings? _syncSettings;

        public Guid ID { get => _id; set => Set(ref _id, value); }

        public string Name { get => _name; set => Set(ref _name, value); }

        /// <summary>The cloud-synced folder.</summary>
        public string Path { get => _path; set => Set(ref _path, value); }

        /// <summary>Lives in its own file in Path.</summary>
        [JsonIgnore]
        public SyncSettings? SyncSettings { get => _syncSettings; set => Set(ref _syncSettings, value); }

        /// <summary>While true no change is reported, so nothing is saved while a dialog edits the configuration.</summary>
        [JsonIgnore]
        public bool NoChangeTracking { get; set; }

        public override void RaisePropertyChanged(string propertyName = null)
        {
            if (!NoChangeTracking)
                base.RaisePropertyChanged(propertyName);
        }
    }
}
