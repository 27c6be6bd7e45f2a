/*
 * The choices of the create-symlink dialog that SyncItemHelper.ActivateSymlink follows.
 */
using GalaSoft.MvvmLight;

namespace FileClouder.Model
{
    /// <summary>
    /// Every property setter goes through ObservableObject.Set, which raises PropertyChanged only
    /// when the new value differs from the stored one, so a bound dialog control can edit these
    /// choices directly.
    /// </summary>
    public class CreateSymlinkSettings : ObservableObject
    {
        private SymlinkCreationType _creationType;
        private bool _createBackup;
        private bool _overwriteExistingCloudFiles;

        /// <summary>
        /// The constructor writes the backing fields rather than the properties, so building an
        /// instance raises no PropertyChanged; the create-symlink dialog's view model starts from
        /// LocalToCloud, with a backup and without overwriting cloud files.
        /// </summary>
        public CreateSymlinkSettings(SymlinkCreationType creationType, bool createBackup, bool overwriteExistingCloudFiles)
        {
            _creationType = creationType;
            _createBackup = createBackup;
            _overwriteExistingCloudFiles = overwriteExistingCloudFiles;
        }

        public SymlinkCreationType CreationType { get => _creationType; set => Set(ref _creationType, value); }

        public bool CreateBackup { get => _createBackup; set => Set(ref _createBackup, value); }

        public bool OverwriteExistingCloudFiles { get => _overwriteExistingCloudFiles; set => Set(ref _overwriteExistingCloudFiles, value); }
    }
}
