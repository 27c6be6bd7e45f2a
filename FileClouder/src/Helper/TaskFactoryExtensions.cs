/*
 * Runs an action as a task while a nested dispatcher frame keeps the WPF UI pumping messages, then
 * surfaces any task failure through Wait.
 */
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FileClouder.Helper
{
    public static class TaskFactoryExtensions
    {
        public static void ExecuteAndWaitNonBlocking(this TaskFactory taskFactory, System.Action action)
        {
            var task = taskFactory.StartNew(action);

            var nestedFrame = new DispatcherFrame();
            task.ContinueWith(_ => nestedFrame.Continue = false);

            Dispatcher.PushFrame(nestedFrame);

            task.Wait();
        }
    }
}
