/*
 * Code-behind for the ribbon user control, which loads its layout and hides the backstage button
 * once the ribbon has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileClouder.View
{
    /// <summary>
    /// Interaktionslogik für Ribbon.xaml
    /// </summary>
    public partial class Ribbon : UserControl
    {
        public Ribbon()
        {
            this.InitializeComponent();
        }

        private void RibbonControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The button is only hidden when it exists; Hidden, unlike Collapsed, keeps its layout
            // space reserved.
            if (this.RibbonControl.BackStageButton != null)
            {
                this.RibbonControl.BackStageButton.Visibility = Visibility.Hidden;
            }
        }
    }
}
