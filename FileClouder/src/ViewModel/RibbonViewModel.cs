/*
 * The ribbon's commands, each enabled by the main window's current selection. Main is read only
 * once it has been created, so the ribbon never asks for it while it is being built.
 */
using System.Windows;
using FileClouder.Helper;
using FileClouder.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace FileClouder.ViewModel
{
    /// <summary>
    /// Every command's enabled state comes from a predicate that reads Main and its current
    /// selection; bound controls re-query these predicates only when CanExecuteChanged is raised,
    /// which ValidateRibbon does for all of them.
    /// </summary>
    public class RibbonViewModel : ViewModelBase
    {
        private string _newName = string.Empty;

        /// <summary>
        /// The actions use Main! because a bound ribbon button runs its command only while the
        /// predicate is true, and each predicate already checks Main and the selection that action
        /// reads.
        /// </summary>
        public RibbonViewModel()
        {
            AddConfigurationCommand = new RelayCommand(() => Main!.AddConfiguration(), () => Main != null);
            ModifyConfigurationCommand = new RelayCommand(() => Main!.ModifyConfiguration(Main.SelectedConfiguration), () => Main?.SelectedConfiguration != null);
            DeleteConfigurationCommand = new RelayCommand(() => Main!.DeleteConfiguration(), () => Main?.SelectedConfiguration != null);
            AddItemGroupCommand = new RelayCommand(AddItemGroup, () => Main?.SelectedConfiguration?.SyncSettings != null);
            // Deleting a group hands Main.DeleteNode the selected configuration's top-level group
            // list together with the selected group's ID; the predicate requires both the loaded
            // SyncSettings and a selected group.
            DeleteItemGroupCommand = new RelayCommand(() => Main!.DeleteNode(Main.SelectedConfiguration.SyncSettings!.ItemGroups, Main.SelectedItemGroup.ID),
                () => Main?.SelectedConfiguration?.SyncSettings != null && Main.SelectedItemGroup != null);
            AddSyncItemCommand = new RelayCommand(() => Main!.AddSyncItem(), () => Main?.SelectedItemGroup != null);
            DeleteSyncItemCommand = new RelayCommand(() => Main!.DeleteSyncItem(Main.SelectedSyncItem), HasSyncItem);
            ActivateSymlinkCommand = new RelayCommand(() => Main!.ActivateSymlink(Main.SelectedSyncItem), HasSyncItem);
            DeactivateSymlinkCommand = new RelayCommand(DeactivateSymlink, HasSyncItem);
            RenameSyncItemCommand = new RelayCommand(RenameSyncItem, HasSyncItem);
            BackupCommand = new RelayCommand(() => SyncItemHelper.CreateBackup(Main!.SelectedSyncItem).ValidateOperationResult(true), HasSyncItem);
            // SaveCommand has no predicate, so RelayCommand treats it as always executable, even
            // before any configuration is loaded.
            SaveCommand = new RelayCommand(StaticAppSettings.SaveSettings);
        }

        public RelayCommand AddConfigurationCommand { get; }
        public RelayCommand ModifyConfigurationCommand { get; }
        public RelayCommand DeleteConfigurationCommand { get; }
        public RelayCommand AddItemGroupCommand { get; }
        public RelayCommand DeleteItemGroupCommand { get; }
        public RelayCommand AddSyncItemCommand { get; }
        public RelayCommand DeleteSyncItemCommand { get; }
        public RelayCommand ActivateSymlinkCommand { get; }
        public RelayCommand DeactivateSymlinkCommand { get; }
        public RelayCommand RenameSyncItemCommand { get; }
        public RelayCommand BackupCommand { get; }
        public RelayCommand SaveCommand { get; }

        /// <summary>The new name typed into the ribbon for the rename command.</summary>
        public string NewName { get => _newName; set => Set(ref _newName, value); }

        /// <summary>
        /// ContainsCreated is false until something has first resolved MainWindowViewModel, so
        /// until then this is null, every predicate that reads it returns false, and the commands
        /// start disabled instead of creating the main view model.
        /// </summary>
        private static MainWindowViewModel? Main =>
            SimpleIoc.Default.ContainsCreated<MainWindowViewModel>() ? SimpleIoc.Default.GetInstance<MainWindowViewModel>() : null;

        /// <summary>
        /// Call this after the selected configuration, group or item changes, because the
        /// predicates are not re-evaluated on their own; it raises CanExecuteChanged on all twelve
        /// commands.
        /// </summary>
        public void ValidateRibbon()
        {
            foreach (var command in new[]
                     {
                         AddConfigurationCommand, ModifyConfigurationCommand, DeleteConfigurationCommand, AddItemGroupCommand,
                         DeleteItemGroupCommand, AddSyncItemCommand, DeleteSyncItemCommand, ActivateSymlinkCommand,
                         DeactivateSymlinkCommand, RenameSyncItemCommand, BackupCommand, SaveCommand
                     })
                command.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// This predicate is shared by five commands (delete, activate, deactivate, rename and
        /// backup), which all act on Main.SelectedSyncItem.
        /// </summary>
        private static bool HasSyncItem() => Main?.SelectedSyncItem != null;

        /// <summary>
        /// The new group goes under the selected group when one is selected; with no group selected
        /// it becomes a top-level group of the selected configuration. For example, with group A
        /// selected, A.Children grows by one and ItemGroups is unchanged.
        /// </summary>
        private static void AddItemGroup()
        {
            // The ! on SyncSettings relies on AddItemGroupCommand's predicate, which enables the
            // command only when the selected configuration has SyncSettings loaded.
            var itemGroups = Main!.SelectedItemGroup?.Children ?? Main.SelectedConfiguration.SyncSettings!.ItemGroups;
            itemGroups.Add(new ItemGroup { Name = "Neue Gruppe" });
        }

        /// <summary>
        /// The selected item is captured before the message box, so the item that was selected when
        /// the command ran is the one that is deactivated.
        /// </summary>
        private static void DeactivateSymlink()
        {
            var syncItem = Main!.SelectedSyncItem;
            // The default is No, so accepting the box without choosing keeps the cloud files; Yes
            // passes true to delete them, and Cancel leaves everything unchanged.
            var answer = ThreadingHelper.ShowDxMessageBox("Sollen die Dateien im Cloud-Ordner gelöscht werden?", "Symlink deaktivieren",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
            if (answer == MessageBoxResult.Cancel)
                return;

            SyncItemHelper.DeactivateSymlink(syncItem, answer == MessageBoxResult.Yes).ValidateOperationResult();
            // The item's flags are re-read from the file system even when deactivation reported a
            // failure, because the return value of ValidateOperationResult is ignored here.
            SyncItemHelper.ValidateSyncItem(syncItem);
        }

        /// <summary>
        /// This method is an instance method because it reads NewName. The item's Name changes only
        /// when ValidateOperationResult returns true for the rename, so a failed rename leaves the
        /// displayed name as it was.
        /// </summary>
        private void RenameSyncItem()
        {
            var syncItem = Main!.SelectedSyncItem;
            if (SyncItemHelper.RenameSyncItem(syncItem, NewName).ValidateOperationResult())
                syncItem.Name = NewName;
        }
    }
}
