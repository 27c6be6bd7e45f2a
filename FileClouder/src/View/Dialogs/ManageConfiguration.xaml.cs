/*
 * Modal dialog for managing configurations whose buttons report cancel or confirm to the caller
 * through DialogResult.
 */
using System.Windows;

namespace FileClouder.View.Dialogs
{
    /// <summary>
    /// Interaktionslogik für ManageConfiguration.xaml
    /// </summary>
    public partial class ManageConfiguration : Window
    {
        public ManageConfiguration()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works while the window was opened with ShowDialog, which
            // then returns false.
            DialogResult = false;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true to the caller, so the caller can tell confirm from cancel.
            DialogResult = true;
            Close();
        }
    }
}
