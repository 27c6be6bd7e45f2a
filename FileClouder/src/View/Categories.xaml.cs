/*
 * Code-behind for the Categories user control; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using FileClouder.Model;
using FileClouder.ViewModel;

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

        // TreeView.SelectedItem can't be bound, so the selected group is handed on here.
        private void ItemGroups_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((MainWindowViewModel)this.DataContext).SelectedItemGroup = e.NewValue as ItemGroup;
        }
    }
}
