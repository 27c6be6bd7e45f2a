/*
 * Drives MainWindowViewModel and the ribbon view model from ViewModelLocator against the settings
 * that the base class loads. The tests check how selection changes cascade, and which ribbon
 * commands are enabled at each depth of selection.
 */
using FileClouder.Helper;
using FileClouder.Model;
using FileClouder.ViewModel;
using GalaSoft.MvvmLight.Command;
using Kind = FileClouder.Model.SyncItem.SyncItemType;

namespace FileClouder.Tests;

public class ViewModelTests : FileClouderTest
{
    private readonly ViewModelLocator _locator = new();
    private readonly MainWindowViewModel _main;

    /// <summary>
    /// Each test starts from the freshly loaded AppSettings with no configuration selected.
    /// </summary>
    public ViewModelTests()
    {
        _main = _locator.Main;
        _main.AppSettings = StaticAppSettings.AppSettings;
        _main.SelectedConfiguration = null;
    }

    [Fact]
    public void Main_clears_the_selection_below_a_new_configuration_and_edits_items_groups_and_configurations()
    {
        var group = AddGroups("Top", "Child", "Grandchild");
        var child = group.GetParent();
        var other = AddConfiguration(Path.Combine(Root, "other"));
        _main.SelectedConfiguration = StaticAppSettings.AppSettings.SyncConfigurations[0];
        _main.SelectedItemGroup = group;
        _main.AddSyncItem();
        _main.SelectedSyncItem = group.SyncItems.Single();
        Assert.Equal("Neuer Sync Item", _main.SelectedSyncItem.Name);

        _main.DeleteSyncItem(_main.SelectedSyncItem);
        Assert.Empty(group.SyncItems);
        // DeleteNode gets only the top-level groups and the grandchild's ID, yet it must remove
        // the grandchild from Child's children and leave Top in place.
        _main.DeleteNode(_main.SelectedConfiguration.SyncSettings.ItemGroups, group.ID);
        Assert.Empty(child.Children);
        Assert.Single(_main.SelectedConfiguration.SyncSettings.ItemGroups);

        _main.SelectedSyncItem = AddItem(group, Kind.File, Local("x"));
        // Picking another configuration must clear both the group and the item selection.
        _main.SelectedConfiguration = other;
        Assert.Null(_main.SelectedItemGroup);
        Assert.Null(_main.SelectedSyncItem);
        // DeleteConfiguration acts on the current selection, which is now the second
        // configuration.
        _main.DeleteConfiguration();
        Assert.DoesNotContain(other, StaticAppSettings.AppSettings.SyncConfigurations);
    }

    [Fact]
    public void Ribbon_commands_follow_the_selection_and_add_item_groups()
    {
        var ribbon = _locator.Ribbon;
        RelayCommand[] configurationCommands = [ribbon.ModifyConfigurationCommand, ribbon.DeleteConfigurationCommand, ribbon.AddItemGroupCommand];
        RelayCommand[] groupCommands = [ribbon.DeleteItemGroupCommand, ribbon.AddSyncItemCommand];
        RelayCommand[] itemCommands =
            [ribbon.DeleteSyncItemCommand, ribbon.ActivateSymlinkCommand, ribbon.DeactivateSymlinkCommand, ribbon.RenameSyncItemCommand, ribbon.BackupCommand];
        var raised = 0;
        foreach (var command in configurationCommands.Concat(groupCommands).Concat(itemCommands).Append(ribbon.AddConfigurationCommand).Append(ribbon.SaveCommand))
            command.CanExecuteChanged += (_, _) => raised++;
        ribbon.ValidateRibbon();
        // There are 3 configuration, 2 group and 5 item commands, plus AddConfiguration and Save,
        // making 12. Each handler counts one CanExecuteChanged, so ValidateRibbon must raise it
        // exactly once per command.
        Assert.Equal(12, raised);

        void AssertEnabled(int configuration, int group, int item)
        {
            Assert.True(ribbon.AddConfigurationCommand.CanExecute(null) && ribbon.SaveCommand.CanExecute(null));
            Assert.Equal(configuration, configurationCommands.Count(c => c.CanExecute(null)));
            Assert.Equal(group, groupCommands.Count(c => c.CanExecute(null)));
            Assert.Equal(item, itemCommands.Count(c => c.CanExecute(null)));
        }

        // The enabled counts grow with the selection: none at first, then the three configuration
        // commands, then the two group commands, then all five item commands. AddConfiguration and
        // Save stay enabled throughout.
        AssertEnabled(0, 0, 0);
        _main.SelectedConfiguration = AddConfiguration();
        AssertEnabled(3, 0, 0);
        ribbon.AddItemGroupCommand.Execute(null);
        var top = Assert.Single(_main.SelectedConfiguration.SyncSettings.ItemGroups);
        _main.SelectedItemGroup = top;
        AssertEnabled(3, 2, 0);
        // With a group selected, AddItemGroup adds the new group beneath it, under the default
        // name, instead of at the top level.
        ribbon.AddItemGroupCommand.Execute(null);
        Assert.Equal("Neue Gruppe", Assert.Single(top.Children).Name);
        _main.SelectedSyncItem = AddItem(top, Kind.Folder, Local("x"));
        AssertEnabled(3, 2, 5);
    }
}
