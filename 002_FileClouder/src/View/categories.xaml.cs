/*
 * Code-behind for the Categories user control; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace FileClouder.View
{
    /// <summary>
    /// Interaktionslogik für Categories.xaml
    /// </summary>
    public partial class Categories : UserControl
    {
        public Categories()
        {
            this.InitializeComponent();
        }
    }
}
