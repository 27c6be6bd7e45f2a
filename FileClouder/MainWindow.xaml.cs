/*
 * The main window: runs Main.LoadedCommand when loaded, shows windows sent as OpenWindowAsDialog
 * modally, and locks or unlocks itself on BusyIndicator messages, which may come from background
 * threads.
 */
using System.Windows;
using FileClouder.Helper;
using FileClouder.Model;
using FileClouder.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace FileClouder
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<OpenWindowAsDialog>(this, message =>
            {
                message.Window.Owner = this;
                message.Window.ShowDialog();
            });
            Messenger.Default.Register<BusyIndicator>(this, message =>
            {
                if (message.IsBusy)
                    ThreadingHelper.ShowLoadingbar(message.Text);
                else
                    ThreadingHelper.HideLoadingbar();
            });
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)DataContext).LoadedCommand.Execute(null);
        }
    }
}
