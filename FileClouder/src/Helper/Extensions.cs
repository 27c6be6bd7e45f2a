using System.Windows;
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.FileManagementHelper.Helper;
using FileClouder.Model;
using GalaSoft.MvvmLight.Messaging;
using Result = ZENSANIA.DataTransfer.DTO.Common.Result;

namespace FileClouder.Helper;

public static class Extensions
{
    /// <summary>Flatten a tree using a depth-first traversal.</summary>
    /// <typeparam name="T">The tree node type.</typeparam>
    /// <param name="source">The root to flatten.</param>
    /// <param name="fnRecurse">The recursion function that yields children.</param>
    /// <returns>An enumerable of flattened elements.</returns>
    public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> fnRecurse)
    {
        if (source != null)
        {
            var enumerators = new Stack<IEnumerator<T>>();
            try
            {
                enumerators.Push(source.GetEnumerator());
                while (enumerators.Count > 0)
                {
                    var top = enumerators.Peek();
                    while (top.MoveNext())
                    {
                        yield return top.Current;
                        var e = fnRecurse(top.Current);
                        if (e != null)
                        {
                            top = e.GetEnumerator();
                            enumerators.Push(top);
                        }
                    }

                    enumerators.Pop().Dispose();
                }
            }
            finally
            {
                while (enumerators.Count > 0)
                    enumerators.Pop().Dispose();
            }
        }
    }

    /// <summary>
    /// Derives the on-disk backup directory for this sync item by combining the
    /// parent configuration path with the <c>BackupSyncItem</c> subfolder and the
    /// item's own identifier.
    /// </summary>
    /// <param name="item">The sync item whose backup directory to resolve.</param>
    /// <returns>
    /// The full backup directory path, or <c>null</c> when the owning configuration
    /// cannot be found or its configured path is unset.
    /// </returns>
    public static string? GetBackupDirectoryPath(this SyncItem item)
    {
        var configurationPath = item?.GetSyncItemParents()?.Configuration?.Path;
        return configurationPath == null
            ? null
            : Path.Combine(configurationPath, "BackupSyncItem", item.ID.ToString());
    }

    /// <summary>
    /// Resolves the on-disk destination for this sync item.
    /// The path is rooted at the parent configuration, with every ancestor item group prepended as a
    /// subfolder up to (and including) the item's own group, followed by the item's name. For
    /// <see cref="SyncItem.SyncItemType.File" /> entries the source file name is appended as well.
    /// </summary>
    /// <param name="item">The sync item to resolve the destination for.</param>
    /// <returns>The full destination path, or <c>null</c> when the parents/configuration path cannot be determined.</returns>
    public static string? GetDestinationPath(this SyncItem item)
    {
        var parents = item?.GetSyncItemParents();
        if (parents == null)
            return null;

        var configPath = parents.Configuration?.Path;
        var target = parents.ItemGroup.Name;

        if (string.IsNullOrWhiteSpace(configPath) || string.IsNullOrWhiteSpace(target))
            return null;

        // Walk up the group hierarchy, prepending each ancestor group name as a parent folder.
        for (var group = parents.ItemGroup.GetParent(); group != null; group = group.GetParent())
            target = Path.Combine(group.Name, target);

        target = Path.Combine(configPath, target, item.Name);

        // For files, the destination is a directory holding the file itself - append the file's name.
        if (item.Type == SyncItem.SyncItemType.File)
            target = Path.Combine(target, Path.GetFileName(item.SourcePath.ReplacePathVariables()) ?? string.Empty);

        return target.ReplacePathVariables();
    }

    /// <summary>
    /// The parents of a sync item: the configuration it belongs to and the <see cref="ItemGroup" /> that
    /// directly contains it. Returned by <see cref="GetSyncItemParents"/>.
    /// </summary>
    /// <param name="Configuration">The owning sync configuration (holds the destination base path).</param>
    /// <param name="ItemGroup">The item group that directly contains the sync item.</param>
    public record SyncItemParents(SyncConfiguration? Configuration, ItemGroup? ItemGroup);

    /// <summary>
    /// Walks up the item-group hierarchy of a given item group and returns the parent group, if any.
    /// </summary>
    /// <param name="itemGroup">The item group whose direct parent is looked up.</param>
    /// <returns>The parent <see cref="ItemGroup"/>, or <c>null</c> when the group has no parent (it is a root).</returns>
    public static ItemGroup? GetParent(this ItemGroup itemGroup)
    {
        foreach (var root in StaticAppSettings.AppSettings.SyncConfigurations)
        {
            var parent = root.SyncSettings?.ItemGroups.Flatten(x => x.Children).FirstOrDefault(x =>
                x.Children?.Select(y => y.ID).Contains(itemGroup.ID) ?? false);
            if (parent != null)
                return parent;
        }

        return null;
    }

    /// <summary>
    /// Looks up the configuration and the item group that directly contain this sync item.
    /// </summary>
    /// <param name="item">The sync item to resolve.</param>
    /// <returns>The parents, or <c>null</c> when the item cannot be located.</returns>
    public static SyncItemParents? GetSyncItemParents(this SyncItem item)
    {
        foreach (var root in StaticAppSettings.AppSettings.SyncConfigurations)
        {
            var itemGroup = root.SyncSettings?.ItemGroups.Flatten(x => x.Children).FirstOrDefault(x =>
                x.SyncItems?.Select(y => y.ID).Contains(item.ID) ?? false);
            if (itemGroup != null)
                return new SyncItemParents(root, itemGroup);
        }

        return null;
    }

    /// <summary>
    /// Checks if a sync item path is a simlink.
    /// It determines the type of the item by analyzing whether the source directory or file exists
    /// and then checks the file attributes for the presence of <see cref="FileAttributes.ReparsePoint"/>,
    /// which is a common indication of a symbolic link.
    /// </summary>
    /// <param name="item">The sync item to check. Must contain a valid source path.</param>
    /// <returns>
    /// <c>true</c> if the source path refers to an existing directory or file with
    /// <see cref="FileAttributes.ReparsePoint"/>; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="IOException">
    /// An I/O error occurred while accessing the file or directory metadata.
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    /// The caller does not have the required permissions to access the file system object.
    /// </exception>
    public static bool IsSymlink(this SyncItem item)
    {
        var sourcePath = item.SourcePath.ReplacePathVariables();
        if (string.IsNullOrWhiteSpace(sourcePath)) return false;

        switch (item.Type)
        {
            case SyncItem.SyncItemType.File:
                if (!File.Exists(sourcePath)) return false;
                var fileInfo = new FileInfo(sourcePath);
                return fileInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);

            case SyncItem.SyncItemType.Folder:
                if (!Directory.Exists(sourcePath)) return false;
                var directoryInfo = new DirectoryInfo(sourcePath);
                return directoryInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);

            default:
                return false;
        }
    }

    /// <summary>
    /// Returns a true or false if the operation result is successful.
    /// We show a success message if the operation is successful for user interaction.
    /// We show a error message if the operation is not successful for user feedback.
    /// </summary>
    public static bool ValidateOperationResult(this OperationResult operationResult, bool showSuccess = false)
    {
        if (!operationResult.Successful)
        {
            Messenger.Default.Send(new BusyIndicator(false));
            MessageBox.Show(operationResult.ShortMessage + "\n" + 
                            "\n" + 
                            operationResult.DetailedMessage, "Fehler",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            return false;
        }

        if (showSuccess)
        {
            Messenger.Default.Send(new BusyIndicator(false));
            MessageBox.Show("Operation erfolgreich ausfgeführt");
        }

        return true;
    }
}
