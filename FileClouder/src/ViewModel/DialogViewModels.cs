/*
 * The view models of the two dialogs: the create-symlink settings and the configuration being
 * added or modified.
 */
using FileClouder.Model;
using GalaSoft.MvvmLight;

namespace FileClouder.ViewModel
{
    public class CreateSymlinkDialogViewModel : ViewModelBase
    {
        private CreateSymlinkSettings _symlinkSettings = new(SymlinkCreationType.LocalToCloud, true, false);

        public CreateSymlinkSettings SymlinkSettings { get => _symlinkSettings; set => Set(ref _symlinkSettings, value); }
    }

    public class ManageConfigurationViewModel : ViewModelBase
    {
        private SyncConfiguration _syncConfiguration = new();

        public SyncConfiguration SyncConfiguration { get => _syncConfiguration; set => Set(ref _syncConfiguration, value); }
    }
}
