/*
 * Messenger messages: BusyIndicator shows or hides the loading state, OpenWindowAsDialog asks the
 * main window to show a window modally.
 */
using System.Windows;

namespace FileClouder.Model
{
    public class BusyIndicator(bool isBusy)
    {
        public bool IsBusy { get; } = isBusy;

        public string Text { get; set; } = string.Empty;
    }

    public class OpenWindowAsDialog(Window window)
    {
        public Window Window { get; } = window;
    }
}
