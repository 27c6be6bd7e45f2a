/*
 * Marshals work onto the WPF dispatcher and locks or unlocks the main window around long
 * operations. The loading-bar methods only toggle this lock through WaitAndLockMainWindow, which
 * disables the main window (and optionally the active window) and sets the application-wide wait
 * cursor. HideLoadingbar with its default argument reverses ShowLoadingbar. ShowDxMessageBox
 * unlocks first so the user can interact with the dialog.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace FileClouder.Helper
{
    public static class ThreadingHelper
    {
        public static void ShowLoadingbar(string text, int? percentage = null)
        {
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                WaitAndLockMainWindow(true);
            });
        }
        public static void ShowLoadingbar(string text, double current, double all)
        {
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                WaitAndLockMainWindow(true);
            });
        }
        public static void HideLoadingbar(bool unfreezeUi = true)
        {
            Application.Current.Dispatcher.BeginInvokeIfRequired(() =>
            {
                WaitAndLockMainWindow(!unfreezeUi);
            });
        }

        public static MessageBoxResult ShowDxMessageBox(string message, string title, MessageBoxButton button, MessageBoxImage image, MessageBoxResult preSelect)
        {
            HideLoadingbar();
            return Application.Current.Dispatcher.InvokeIfRequired(() => MessageBox.Show(message, title, button, image, preSelect));
        }
        /// <summary>
        /// On the UI thread the action runs at once. From another thread it is queued and the call
        /// returns without waiting, so several calls from one background thread run in the order
        /// they were made.
        /// </summary>
        public static void BeginInvokeIfRequired(this Dispatcher dispatcher, System.Action operation)
        {
            if (operation == null)
                return;

            if (dispatcher.CheckAccess())
                operation();
            else
                dispatcher.BeginInvoke(operation);
        }
        /// <summary>
        /// Blocks the caller until the UI thread has run the function and then returns its result;
        /// a null function yields default(T).
        /// </summary>
        public static T InvokeIfRequired<T>(this Dispatcher dispatcher, System.Func<T> operation)
        {
            if (operation == null)
                return default;

            if (dispatcher.CheckAccess())
                return operation();
            else
                return dispatcher.Invoke(operation);
        }

        public static void InvokeIfRequired(this Dispatcher dispatcher, System.Action operation)
        {
            if (operation == null)
                return;

            if (dispatcher.CheckAccess())
                operation();
            else
                dispatcher.Invoke(operation);
        }
        public static void WaitAndLockMainWindow(bool isWait, bool includeActiveWindow = false)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.IsEnabled = !isWait;
                    Application.Current.MainWindow.Focusable = !isWait;
                }

                if (includeActiveWindow)
                {
                    // SingleOrDefault throws if more than one window reports IsActive.
                    var activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    if (activeWindow != null)
                    {
                        activeWindow.IsEnabled = !isWait;
                        activeWindow.Focusable = !isWait;
                    }
                }

                // OverrideCursor applies to the whole application; setting it to null restores
                // each element's own cursor.
                Mouse.OverrideCursor = isWait ? Cursors.Wait : null;
            });
        }
    }
}
