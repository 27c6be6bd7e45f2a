/*
 * Code-behind for the sync item grid user control; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace FileClouder.View
{
    /// <summary>
    /// Interaction logic for SyncItemGrid.xaml
    /// </summary>
    public partial class SyncItemGrid : UserControl
    {
        public SyncItemGrid()
        {
            this.InitializeComponent();
        }
    }
}
