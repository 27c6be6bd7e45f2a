/*
 * Reusable picker that lets the user browse for a folder or a single file and exposes the result
 * as a bindable path. Clicking the browse button chooses the folder or file dialog from Mode. Each
 * dialog first expands path variables in the current SelectedPath so it can start at an existing
 * location. On confirmation it writes the chosen path back with Windows path variables inserted.
 * Because SelectedPath binds two-way by default, that write reaches the bound source, while a
 * cancelled dialog leaves it unchanged.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZENSANIA.FileManagementHelper.Helper;
using Ookii.Dialogs.Wpf;

namespace FileClouder.View.Controls
{
    /// <summary>
    /// Wiederverwendbares Control zur Auswahl von Dateien und Verzeichnissen.
    /// </summary>
    public partial class PathPicker : UserControl
    {
        /// <summary>
        /// Fallback filter matching every file, used as the FileFilter default and whenever a blank
        /// filter reaches the file dialog.
        /// </summary>
        private const string DefaultFileFilter = "Alle Dateien (*.*)|*.*";

        /// <summary>
        /// BindsTwoWayByDefault lets a plain XAML binding push the picked path back to its source
        /// without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedPathProperty =
            DependencyProperty.Register(
                nameof(SelectedPath),
                typeof(string),
                typeof(PathPicker),
                new FrameworkPropertyMetadata(
                    default(string),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Without an explicit Mode the picker selects folders.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                nameof(Mode),
                typeof(PathPickerMode),
                typeof(PathPicker),
                new PropertyMetadata(PathPickerMode.Folder));

        public static readonly DependencyProperty DialogTitleProperty =
            DependencyProperty.Register(
                nameof(DialogTitle),
                typeof(string),
                typeof(PathPicker),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FileFilterProperty =
            DependencyProperty.Register(
                nameof(FileFilter),
                typeof(string),
                typeof(PathPicker),
                new PropertyMetadata(DefaultFileFilter));

        public PathPicker()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Ausgewählter Dateisystempfad.
        /// </summary>
        public string SelectedPath
        {
            get => (string)this.GetValue(SelectedPathProperty);
            set => this.SetValue(SelectedPathProperty, value);
        }

        /// <summary>
        /// Bestimmt, ob ein Ordner oder eine Datei ausgewählt werden kann.
        /// </summary>
        public PathPickerMode Mode
        {
            get => (PathPickerMode)this.GetValue(ModeProperty);
            set => this.SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Titel des Öffnen-Dialogs.
        /// </summary>
        public string DialogTitle
        {
            get => (string)this.GetValue(DialogTitleProperty);
            set => this.SetValue(DialogTitleProperty, value);
        }

        /// <summary>
        /// Dateifilter des Dateidialogs im WPF-Format.
        /// </summary>
        public string FileFilter
        {
            get => (string)this.GetValue(FileFilterProperty);
            // Only this CLR setter replaces a blank filter with the default; bindings and styles
            // call SetValue directly and bypass it, so the file dialog checks again.
            set => this.SetValue(
                FileFilterProperty,
                string.IsNullOrWhiteSpace(value)
                    ? DefaultFileFilter
                    : value);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            switch (this.Mode)
            {
                case PathPickerMode.Folder:
                    this.ShowFolderDialog();
                    break;
                case PathPickerMode.File:
                    this.ShowFileDialog();
                    break;
                default:
                    // Reached only for a PathPickerMode value outside the two handled members,
                    // such as an integer cast to the enum.
                    throw new ArgumentOutOfRangeException(nameof(this.Mode), this.Mode, "Unbekannter PathPicker-Modus");
            }
        }

        private void ShowFolderDialog()
        {
            var dialog = new VistaFolderBrowserDialog
            {
                Description = string.IsNullOrWhiteSpace(this.DialogTitle)
                    ? "Ordner auswaehlen"
                    : this.DialogTitle,
                UseDescriptionForTitle = true
            };

            // A null SelectedPath gives null here, which the blank check below skips.
            var currentPath = this.SelectedPath?.ReplacePathVariables();
            // The dialog is preselected only with a folder that still exists on disk, so a stale
            // stored path falls back to the dialog's own start location.
            if (!string.IsNullOrWhiteSpace(currentPath) && Directory.Exists(currentPath))
            {
                dialog.SelectedPath = currentPath;
            }

            // GetWindow is null when the control is not inside a window; the dialog then opens
            // without an owner.
            var owner = Window.GetWindow(this);
            var isResultConfirmed = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed; on
            // cancel SelectedPath stays unchanged.
            if (isResultConfirmed == true && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                // Storing the path with variables inserted reverses the expansion done before the
                // dialog opened.
                this.SelectedPath = dialog.SelectedPath.InsertWindowsPathVariables();
            }
        }

        private void ShowFileDialog()
        {
            var dialog = new VistaOpenFileDialog
            {
                Title = string.IsNullOrWhiteSpace(this.DialogTitle)
                    ? "Datei auswaehlen"
                    : this.DialogTitle,
                Filter = string.IsNullOrWhiteSpace(this.FileFilter)
                    ? DefaultFileFilter
                    : this.FileFilter,
                CheckFileExists = true,
                Multiselect = false
            };

            var currentPath = this.SelectedPath?.ReplacePathVariables();
            if (!string.IsNullOrWhiteSpace(currentPath))
            {
                // An existing file preselects itself and its folder, an existing directory only
                // sets the start folder, and any other path leaves the dialog's defaults.
                if (File.Exists(currentPath))
                {
                    dialog.FileName = currentPath;
                    dialog.InitialDirectory = Path.GetDirectoryName(currentPath);
                }
                else if (Directory.Exists(currentPath))
                {
                    dialog.InitialDirectory = currentPath;
                }
            }

            var owner = Window.GetWindow(this);
            var isResultConfirmed = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();

            // Cancel leaves SelectedPath unchanged; a confirmed file is stored with variables
            // inserted, as in the folder case.
            if (isResultConfirmed == true && !string.IsNullOrWhiteSpace(dialog.FileName))
            {
                this.SelectedPath = dialog.FileName.InsertWindowsPathVariables();
            }
        }
    }

    /// <summary>
    /// Two path-picker modes with fixed values: Folder is 0, File is 1.
    /// </summary>
    public enum PathPickerMode
    {
        Folder = 0,
        File = 1
    }
}
