/*
 * Holds the loaded app settings and a chain of selections for the main window: configuration, then
 * item group, then sync item. Each selection change asks the locator's ribbon to revalidate.
 * Loading runs on a background task behind a busy indicator, then returns to the UI thread to
 * refresh the settings and the selections. The editing actions open dialogs by messenger, then
 * read the result from the dialog's view model in the locator. They rely on the handler showing
 * the dialog modally, so that DialogResult is already set when Send returns.
 */
using ZENSANIA.BasicHelpers.Extensions;
using FileClouder.Helper;
using FileClouder.Model;
using FileClouder.View.Dialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Force.DeepCloner;
using ZENSANIA.DataTransfer.DTO.Common;

namespace FileClouder.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {

        #region private properties

        private AppSettings _appSettings;
        /// <summary>
        /// Created in the constructor; the ribbon and the dialog view models used below are all
        /// reached through this instance.
        /// </summary>
        private readonly ViewModelLocator _locator;
        private SyncConfiguration _selectedConfiguration;
        private ItemGroup _selectedItemGroup;
        private SyncItem _selectedSyncItem;

        #endregion

        #region public properties

        public AppSettings AppSettings
        {
            get => _appSettings;
            set
            {
                if (_appSettings == value)
                    return;
                _appSettings = value;
                RaisePropertyChanged(() => AppSettings);
            }
        }

        public SyncConfiguration SelectedConfiguration
        {
            get => _selectedConfiguration;
            set
            {
                if (_selectedConfiguration == value)
                    return;
                _selectedConfiguration = value;
                // Clearing the group and item stops them from pointing into the previous
                // configuration; going through the setters means the ribbon is revalidated for
                // each change.
                SelectedItemGroup = null;
                SelectedSyncItem = null;

                _locator.Ribbon.ValidateRibbon();
                RaisePropertyChanged(() => SelectedConfiguration);
            }
        }

        public ItemGroup SelectedItemGroup
        {
            get => _selectedItemGroup;
            set
            {
                if (_selectedItemGroup == value)
                    return;
                _selectedItemGroup = value;
                _locator.Ribbon.ValidateRibbon();
                RaisePropertyChanged(() => SelectedItemGroup);
            }
        }

        public SyncItem SelectedSyncItem
        {
            get => _selectedSyncItem;
            set
            {
                if (_selectedSyncItem == value)
                    return;
                _selectedSyncItem = value;
                _locator.Ribbon.ValidateRibbon();
                RaisePropertyChanged(() => SelectedSyncItem);
            }
        }

        #endregion

        #region constructor

        public MainWindowViewModel()
        {
            _locator = new ViewModelLocator();
            AppSettings = StaticAppSettings.AppSettings;
            SelectedConfiguration = AppSettings?.SyncConfigurations?.FirstOrDefault();
            // Must follow the configuration assignment, because that setter resets
            // SelectedItemGroup to null.
            SelectedItemGroup = SelectedConfiguration?.SyncSettings?.ItemGroups?.FirstOrDefault();
        }

        #endregion

        #region load

        #region loaded

        // ReSharper disable once InconsistentNaming
        private RelayCommand _loadedCommand;

        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(LoadedCommand_Execute, () => true));
            }
        }

        private void LoadedCommand_Execute()
        {

            MessengerInstance.Send(new BusyIndicator(true) { Text = "Lade Einstellungen..." });

            // Captured on the calling UI thread so the continuation below can set bound properties
            // and show a MessageBox there.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Run(() =>
            {
                StaticAppSettings.LoadSettings();
                SyncItemHelper.ValidateAllSyncItems(null);
            }).ContinueWith(task =>
            {

                // The busy indicator is hidden before the fault check, so it closes on both the
                // error path and the success path.
                MessengerInstance.Send(new BusyIndicator(false));

                if (task.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException from the task, so the user
                    // sees the underlying message; the German fallback covers a missing exception.
                    MessageBox.Show(task.Exception?.GetBaseException()?.Message ??
                                     "Fehler beim Laden der Einstellungen.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                AppSettings = StaticAppSettings.AppSettings;
                // Same order as in the constructor: choose the configuration first, then its first
                // group.
                SelectedConfiguration = AppSettings?.SyncConfigurations?.FirstOrDefault();
                SelectedItemGroup = SelectedConfiguration?.SyncSettings?.ItemGroups?.FirstOrDefault();

            }, uiScheduler);
        }
        #endregion

        #endregion

        #region methods

        public void ActivateSymlink(params SyncItem[] syncItems)
        {
            // An empty set of items ends the call before any dialog opens.
            if(!syncItems.HasItems())
                return;

            // Presets the dialog's settings; the same settings object is read back by the loop
            // after the dialog is confirmed.
            _locator.CreateSymlinkDialog.SymlinkSettings = new CreateSymlinkSettings(SymlinkCreationType.LocalToCloud, true, false);
            var dialog = new CreateSymlinkDialog();
            MessengerInstance.Send(new OpenWindowAsDialog(dialog));

            if (dialog.DialogResult != true) return;

            // Started and not awaited, so the method returns at once; the busy messages are sent
            // from this background thread.
            Task.Factory.StartNew(() =>
            {
                MessengerInstance.Send(new BusyIndicator(true) { Text = "Aktiviere Symlink" });
                foreach (var syncItem in syncItems)
                {
                    // An exception is shown like a failed result and the next item still runs.
                    try
                    {
                        SyncItemHelper.ActivateSymlink(syncItem, _locator.CreateSymlinkDialog.SymlinkSettings).ValidateOperationResult(false);
                        // Each item is revalidated right after its symlink attempt, so its state
                        // reflects the result.
                        SyncItemHelper.ValidateSyncItem(syncItem);
                    }
                    catch (Exception e)
                    {
                        new OperationResult(e).ValidateOperationResult(false);
                    }
                }
                MessengerInstance.Send(new BusyIndicator(false));
            });
        }

        public void AddConfiguration()
        {

            // Change tracking stays off while the new configuration is edited and is switched on
            // only once it is added; after a cancel the object is simply dropped.
            _locator.ManageConfiguration.SyncConfiguration = new SyncConfiguration() { NoChangeTracking = true };

            var dialog = new ManageConfiguration();
            MessengerInstance.Send(new OpenWindowAsDialog(dialog));

            if (dialog.DialogResult != true)
                return;
            var config = _locator.ManageConfiguration.SyncConfiguration;

            AppSettings.SyncConfigurations.Add(config);
            config.NoChangeTracking = false;

            // Its SyncSettings are loaded as LoadSettings does, so groups and items can be added at once.
            var syncSettingsManager = StaticAppSettings.GetOrCreateSyncSettingsManager(config);
            if (syncSettingsManager.Load().ValidateOperationResult())
                config.SyncSettings = syncSettingsManager.Current;
        }

        public void AddSyncItem()
        {
            // Does nothing when no group is selected.
            SelectedItemGroup?.SyncItems?.Add(new SyncItem("Neuer Sync Item"));
        }

        public void DeleteConfiguration()
        {
            if (SelectedConfiguration != null)
                AppSettings.SyncConfigurations.Remove(SelectedConfiguration);
        }

        /// <summary>
        /// Searches one level at a time. If any group at this level has the ID, the first such
        /// group is removed and the search stops. Otherwise it recurses into every group that has
        /// children. For example, an ID held only by a grandchild is missed at the top level, then
        /// found and removed inside the child list that holds it. Every group's Children must be
        /// non-null for Any to run.
        /// </summary>
        public void DeleteNode(System.Collections.ObjectModel.ObservableCollection<ItemGroup> collection,
           Guid nodeID)
        {
            if (collection == null)
                return;
            if (collection.Any(x => x.ID == nodeID))
            {
                collection.Remove(collection.FirstOrDefault(x => x.ID == nodeID));
            }
            else
            {
                foreach (var subCollection in collection.Where(x => x.Children.Any()))
                    DeleteNode(subCollection.Children, nodeID);
            }
        }

        public void DeleteSyncItem(SyncItem syncItem)
        {
            // Requires a selected item group.
            SelectedItemGroup.SyncItems.Remove(syncItem);
        }

        public void ModifyConfiguration(SyncConfiguration configuration)
        {
            // The dialog edits a shallow copy, so a cancel leaves the original's own fields
            // untouched; nested objects are still shared with the original.
            _locator.ManageConfiguration.SyncConfiguration = configuration.ShallowClone();

            var dialog = new ManageConfiguration();
            MessengerInstance.Send(new OpenWindowAsDialog(dialog));

            if (dialog.DialogResult != true) return;
            // Swaps the edited copy in at the same position to keep the order: an entry at index 2
            // is removed and the copy is inserted at index 2.
            var index = AppSettings.SyncConfigurations.IndexOf(configuration);
            AppSettings.SyncConfigurations.Remove(configuration);
            AppSettings.SyncConfigurations.Insert(index, _locator.ManageConfiguration.SyncConfiguration);
        }

        #endregion

    }
}
