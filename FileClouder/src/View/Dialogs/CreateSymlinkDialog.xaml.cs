/*
 * Modal dialog for the create-symlink settings; OK and Cancel report to the caller through
 * DialogResult.
 */
using System.Windows;

namespace FileClouder.View.Dialogs
{
    public partial class CreateSymlinkDialog : Window
    {
        public CreateSymlinkDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
