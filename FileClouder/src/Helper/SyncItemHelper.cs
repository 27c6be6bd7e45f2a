/*
 * Moves sync items between their local source path and a cloud destination, links them with
 * symbolic links, backs them up to zip archives, renames linked folders and refreshes each item's
 * state flags. ValidateSyncItem recomputes ExistsInSyncFolder, SourceExists and SymlinkActive from
 * the file system. ActivateSymlink and DeactivateSymlink call it first, so their decisions use
 * current flags rather than stored ones. Most methods expand SourcePath with ReplacePathVariables
 * before use, and results come back as OperationResult values. CreateBackup and RenameSyncItem
 * turn exceptions into failed results, while the other methods let them propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.FileManagementHelper;
using ZENSANIA.FileManagementHelper.Helper;
using ZENSANIA.FileManagementHelper.Model;
using FileClouder.Annotations;
using FileClouder.Model;

namespace FileClouder.Helper
{
    public static class SyncItemHelper
    {
        /// <summary>
        /// Works in this order: refresh flags, create the destination's parent, optional backup,
        /// optional copy with source removal, then create the link. In LocalToCloud mode the copy
        /// runs only when the item is missing from the cloud or overwriting is allowed. For
        /// example, with ExistsInSyncFolder true and OverwriteExistingCloudFiles false, it skips
        /// straight to linking. CloudToLocal never copies and links to cloud data that must already
        /// exist.
        /// </summary>
        public static OperationResult ActivateSymlink(SyncItem syncItem, CreateSymlinkSettings settings)
        {
            ValidateSyncItem(syncItem);

            // Get source
            // Get destination
            // Checkt ob der destination path existiert. Wenn nein, dann erstell alle ordner
            // Move / Copy
            // Create Symlink


            var destinationPath = syncItem.GetDestinationPath();
            // The parent must exist before anything can be copied or linked at destinationPath,
            // and CreateDirectory also creates any missing ancestors.
            if (!Directory.Exists(Path.GetDirectoryName(destinationPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
            }

            // The backup runs before any data moves, so the archive holds the state from before
            // activation; its result is not checked, so a failed backup does not stop activation.
            if (settings.CreateBackup)
            {
                CreateBackup(syncItem, destinationPath);
            }


            var source = syncItem.SourcePath.ReplacePathVariables();
            if (syncItem.Type == SyncItem.SyncItemType.File)
            {
                if (settings.CreationType == SymlinkCreationType.LocalToCloud)
                {
                    if (!syncItem.ExistsInSyncFolder || settings.OverwriteExistingCloudFiles)
                    {
                        var copyInstruction = new List<FileToCopy>
                        {
                            new FileToCopy
                            {
                                SourcePath = source,
                                Destination = destinationPath
                            }
                        };

                        // RemoveSource asks the copier to remove the local original, which frees
                        // the source path for the link created below.
                        var copyResult = Copier.CopyMoveFiles(copyInstruction, new CopyFilesSettings
                        {
                            Overwrite = settings.OverwriteExistingCloudFiles,
                            RemoveSource = true
                        });

                        if (!copyResult.Successful)
                        {
                            return new OperationResult(false,
                                copyResult.ShortMessage);
                        }
                    }
                }

                // Runs in both creation modes; in CloudToLocal it is the only step after the
                // backup.
                var result = SymlinkHelper.CreateSymbolicLinkForFile(source,
                    destinationPath, true);
                if (!result.Successful)
                {
                    return result;
                }
            }
            // This is a separate if rather than an else-if, but Type holds a single value, so at
            // most one branch runs; any other type falls through to success with nothing done.
            if (syncItem.Type == SyncItem.SyncItemType.Folder)
            {
                if (settings.CreationType == SymlinkCreationType.LocalToCloud)
                {
                    if (!syncItem.ExistsInSyncFolder || settings.OverwriteExistingCloudFiles)
                    {
                        var copyInstruction = new List<DirectoryToCopy>
                        {
                            new DirectoryToCopy
                            {
                                SourceDirectory = source,
                                Destination = destinationPath.AddTrailingSlashes()
                            }
                        };

                        var copyResult = Copier.CopyMoveFiles(copyInstruction, new CopyFilesSettings
                        {
                            Overwrite = settings.OverwriteExistingCloudFiles,
                            RemoveSource = true
                        });

                        if (!copyResult.Successful)
                        {
                            return new OperationResult(false,
                                copyResult.ShortMessage);
                        }
                    }
                }

                var result = SymlinkHelper.CreateSymbolicLinkForDirectory(source,
                    destinationPath, true);
                if (!result.Successful)
                {
                    return result;
                }
            }

            return new OperationResult();
        }

        /// <summary>
        /// Zips the item's current data into a new archive in the item's backup directory. A caller
        /// may pass destinationPath to reuse a value it already computed; when it is null, it is
        /// recomputed.
        /// </summary>
        public static OperationResult CreateBackup(SyncItem syncItem, string destinationPath = null)
        {
            try
            {
                var destination = destinationPath ?? syncItem.GetDestinationPath();
                var backupDirectoryPath = syncItem.GetBackupDirectoryPath();

                // The name is built from local time to the second, so two backups into the same
                // backup directory within one second get the same archive name.
                var backupArchiveName = Path.Combine(backupDirectoryPath, DateTime.Now.ToString("yyyyMMdd_HHmmss") + $"-BackupSyncItem.zip");

                if (!Directory.Exists(backupDirectoryPath))
                {
                    Directory.CreateDirectory(backupDirectoryPath);
                }

                var source = syncItem.SourcePath.ReplacePathVariables();

                switch (syncItem.Type)
                {
                    case SyncItem.SyncItemType.File:

                        var filesToCompress = new List<FileToCompress>();

                        // Each side is added only if it exists, under the archive folder
                        // Destination or Source, so the list can be empty when neither exists.
                        if (File.Exists(destination))
                        {
                            filesToCompress.Add(new FileToCompress
                            {
                                FilePath = destination,
                                PathInArchive = "Destination",
                            });
                        }

                        if (File.Exists(source))
                        {
                            filesToCompress.Add(new FileToCompress
                            {
                                FilePath = source,
                                PathInArchive = "Source",
                            });
                        }

                        Compressor.CompressToZipfile(filesToCompress, backupArchiveName,
                            new CompressorSettings
                            {
                                CompressionLevel = CompressionLevel.Fastest,
                            });
                        return new OperationResult();
                    case SyncItem.SyncItemType.Folder:
                        var directoriesToCompress = new List<DirectoryToCompress>();

                        if (Directory.Exists(destination))
                        {
                            directoriesToCompress.Add(new DirectoryToCompress
                            {
                                DirectoryPath = destination,
                                PathInArchive = "Destination",
                            });
                        }

                        // Unlike the file branch, the source folder is left out while
                        // SymlinkActive is set, so the source path is not archived while it is a
                        // link.
                        if (Directory.Exists(source) && !syncItem.SymlinkActive)
                        {
                            directoriesToCompress.Add(new DirectoryToCompress
                            {
                                DirectoryPath = source,
                                PathInArchive = "Source",
                            });
                        }

                        Compressor.CompressToZipfile(directoriesToCompress, backupArchiveName,
                            new CompressorSettings
                            {
                                CompressionLevel = CompressionLevel.Fastest,
                            });
                        return new OperationResult();

                    default:
                        {
                            return new OperationResult(false, "Item Type does not exist");
                        }
                }
            }
            catch (Exception exception)
            {
                return new OperationResult(exception);
            }
        }

        /// <summary>
        /// Undoes activation by removing the link at the source path and copying the cloud data
        /// back there with overwrite. With deleteCloudFiles set, the copy removes its source and
        /// the cloud data is then deleted; without it, the cloud copy stays. File system exceptions
        /// are not caught here.
        /// </summary>
        public static OperationResult DeactivateSymlink(SyncItem syncItem, bool deleteCloudFiles)
        {
            ValidateSyncItem(syncItem);


            // The flags were just refreshed, so an item whose source is not a link returns success
            // untouched.
            if (!syncItem.SymlinkActive)
            {
                return new OperationResult();
            }

            var destinationPath = syncItem.GetDestinationPath();

            // Delete Symlink and copy files back to source directory
            var source = syncItem.SourcePath.ReplacePathVariables();

            if (syncItem.Type == SyncItem.SyncItemType.File)
            {
                // If the source path is gone, nothing is copied back and the cloud file stays as
                // it is.
                if (!File.Exists(source)) // Symlink doesnt exist anymore. Nothing to do.
                {
                    return new OperationResult();
                }
                // The link is removed first, so the copy writes a real file at the source path
                // instead of going through the link.
                File.Delete(source);

                var copyInstruction = new List<FileToCopy>
                {
                    new FileToCopy
                    {
                        SourcePath = destinationPath,
                        Destination = source
                    }
                };

                var copyResult = Copier.CopyMoveFiles(copyInstruction, new CopyFilesSettings
                {
                    Overwrite = true,
                    RemoveSource = deleteCloudFiles
                });

                if (!copyResult.Successful)
                {
                    return new OperationResult(false,
                        copyResult.ShortMessage);
                }

                // This deletes the whole directory holding the cloud file, recursively, not just
                // the file itself.
                if (deleteCloudFiles)
                {
                    var directoryName = Path.GetDirectoryName(destinationPath);
                    if (Directory.Exists(directoryName))
                    {
                        Directory.Delete(directoryName, true);
                    }
                }
            }
            if (syncItem.Type == SyncItem.SyncItemType.Folder)
            {
                if (!Directory.Exists(source)) // Symlink doesnt exist anymore. Nothing to do.
                {
                    return new OperationResult();
                }

                Directory.Delete(source, true);


                var copyInstruction = new List<DirectoryToCopy>
                {
                    new DirectoryToCopy
                    {
                        SourceDirectory = destinationPath.AddTrailingSlashes(),
                        Destination = source.AddTrailingSlashes()
                    }
                };

                var copyResult = Copier.CopyMoveFiles(copyInstruction, new CopyFilesSettings
                {
                    Overwrite = true,
                    RemoveSource = deleteCloudFiles
                });

                if (!copyResult.Successful)
                {
                    return new OperationResult(false,
                        copyResult.ShortMessage);
                }

                if (deleteCloudFiles)
                {
                    // Here only the destination folder itself is deleted, whereas the file branch
                    // deletes the destination's parent directory.
                    if (Directory.Exists(destinationPath))
                    {
                        Directory.Delete(destinationPath, true);
                    }
                }
            }

            return new OperationResult();
        }

        /// <summary>
        /// Renames only a folder item's cloud copy to newName inside the same parent; file items
        /// return success unchanged. If the item is linked, the link at SourcePath is recreated
        /// toward the new folder, with SourcePath expanded. The SyncItem itself is not
        /// updated.
        /// </summary>
        public static OperationResult RenameSyncItem(SyncItem syncItem, string newName)
        {
            try
            {
                if (syncItem.Type == SyncItem.SyncItemType.Folder)
                {
                    var destinationPath = syncItem.GetDestinationPath();
                    var currentDirectoryFullName = new DirectoryInfo(destinationPath).FullName;
                    // For a destination at a drive root, Parent is null, so Path.Combine throws
                    // and the catch returns a failed result.
                    var newDirectoryFullName = Path.Combine(new DirectoryInfo(destinationPath).Parent?.FullName, newName);

                    // If the cloud folder is missing, no move happens, yet an active link is still
                    // recreated toward the new path. If newName already exists, Directory.Move
                    // throws and the catch turns this into a failure.
                    if (Directory.Exists(currentDirectoryFullName))
                    {
                        Directory.Move(currentDirectoryFullName, newDirectoryFullName);
                    }

                    if (syncItem.SymlinkActive)
                    {
                        var result = SymlinkHelper.CreateSymbolicLinkForDirectory(syncItem.SourcePath.ReplacePathVariables(),
                            newDirectoryFullName,
                            true);
                        if (!result.Successful)
                        {
                            return result;
                        }
                    }
                }

                return new OperationResult();
            }
            catch (Exception exception)
            {
                return new OperationResult(exception);
            }
        }

        /// <summary>
        /// Walks every configuration's item groups and their Children via Flatten, then refreshes
        /// each SyncItem's flags. With no configurations the query is null and success is returned;
        /// exceptions from ValidateSyncItem are not caught.
        /// </summary>
        public static OperationResult ValidateAllSyncItems(Action<ProcessCallbackData> onProcess = null)
        {
            var syncItems = StaticAppSettings.AppSettings.SyncConfigurations?
                .SelectMany(x => x.SyncSettings.ItemGroups)
                .Flatten(x => x.Children)?
                .SelectMany(x => x.SyncItems)
                .ToList();
            if (syncItems == null)
                return new OperationResult();


            foreach (var syncItem in syncItems)
            {
                ValidateSyncItem(syncItem);
            }

            return new OperationResult();
        }

        /// <summary>
        /// Reads the file system and writes only the three flags. For a type other than File or
        /// Folder, both existence flags keep their old values while SymlinkActive is still
        /// recomputed.
        /// </summary>
        public static void ValidateSyncItem(SyncItem syncItem)
        {
            var destinationPath = syncItem.GetDestinationPath();
            switch (syncItem.Type)
            {
                case SyncItem.SyncItemType.File:
                    syncItem.ExistsInSyncFolder = File.Exists(destinationPath);
                    syncItem.SourceExists = File.Exists(syncItem.SourcePath.ReplacePathVariables());
                    break;

                case SyncItem.SyncItemType.Folder:
                    syncItem.ExistsInSyncFolder = Directory.Exists(destinationPath);
                    syncItem.SourceExists = Directory.Exists(syncItem.SourcePath.ReplacePathVariables());
                    break;
            }

            syncItem.SymlinkActive = syncItem.IsSymlink();
        }
    }
}
