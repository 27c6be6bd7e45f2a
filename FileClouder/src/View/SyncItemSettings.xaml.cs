/*
 * Code-behind for the sync item settings user control; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace FileClouder.View
{
    /// <summary>
    /// Interaction logic for SyncItemSettings.xaml
    /// </summary>
    public partial class SyncItemSettings : UserControl
    {
        public SyncItemSettings()
        {
            this.InitializeComponent();
        }
    }
}
