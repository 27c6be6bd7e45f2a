/*
 * Stand-in for Ookii.Dialogs.Wpf's folder and file dialogs, handing on to WPF's own
 * Microsoft.Win32.OpenFolderDialog and OpenFileDialog.
 */
using System.Windows;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf;

public class VistaFolderBrowserDialog
{
    public string Description { get; set; } = string.Empty;

    public bool UseDescriptionForTitle { get; set; }

    public string SelectedPath { get; set; } = string.Empty;

    public bool? ShowDialog() => Show(null);

    public bool? ShowDialog(Window owner) => Show(owner);

    private bool? Show(Window? owner)
    {
        var dialog = new OpenFolderDialog
        {
            Title = UseDescriptionForTitle ? Description : string.Empty,
            InitialDirectory = SelectedPath,
        };
        var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        if (result == true)
            SelectedPath = dialog.FolderName;
        return result;
    }
}

public class VistaOpenFileDialog
{
    public string Title { get; set; } = string.Empty;

    public string Filter { get; set; } = string.Empty;

    public bool CheckFileExists { get; set; } = true;

    public bool Multiselect { get; set; }

    public string FileName { get; set; } = string.Empty;

    public string InitialDirectory { get; set; } = string.Empty;

    public bool? ShowDialog() => Show(null);

    public bool? ShowDialog(Window owner) => Show(owner);

    private bool? Show(Window? owner)
    {
        var dialog = new OpenFileDialog
        {
            Title = Title,
            Filter = Filter,
            CheckFileExists = CheckFileExists,
            Multiselect = Multiselect,
            FileName = FileName,
            InitialDirectory = InitialDirectory,
        };
        var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        if (result == true)
            FileName = dialog.FileName;
        return result;
    }
}
