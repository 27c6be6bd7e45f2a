/*
 * A local file or folder (SourcePath) that can be moved into the cloud folder and linked back,
 * with the state flags that SyncItemHelper.ValidateSyncItem reads off the file system.
 */
using GalaSoft.MvvmLight;

namespace FileClouder.Model
{
    public class SyncItem : ObservableObject
    {
        public enum SyncItemType
        {
            File,

            Folder
        }

        private Guid _id = Guid.NewGuid();
        private string _name = string.Empty;
        private string _sourcePath = string.Empty;
        private SyncItemType _type;
        private bool _existsInSyncFolder;
        private bool _sourceExists;
        private bool _symlinkActive;

        public SyncItem()
        {
        }

        public SyncItem(string name)
        {
            _name = name;
        }

        public Guid ID { get => _id; set => Set(ref _id, value); }

        public string Name { get => _name; set => Set(ref _name, value); }

        public string SourcePath { get => _sourcePath; set => Set(ref _sourcePath, value); }

        public SyncItemType Type { get => _type; set => Set(ref _type, value); }

        public bool ExistsInSyncFolder { get => _existsInSyncFolder; set => Set(ref _existsInSyncFolder, value); }

        public bool SourceExists { get => _sourceExists; set => Set(ref _sourceExists, value); }

        public bool SymlinkActive { get => _symlinkActive; set => Set(ref _symlinkActive, value); }
    }
}
