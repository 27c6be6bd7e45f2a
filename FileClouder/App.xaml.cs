/*
 * The application: its resources hold the view model locator, and it starts MainWindow.
 */
using System.Windows;

namespace FileClouder
{
    public partial class App : Application
    {
    }
}
