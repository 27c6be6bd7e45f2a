/*
 * Polls a condition until it is true, first without delay and then every 25 milliseconds.
 * TimeoutException is thrown once the timeout passes, one second by default, and
 * OperationCanceledException on cancellation.
 */
using System.Diagnostics;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class TaskHelpers
{
    public static async Task WaitForCondition(Func<bool> condition, 
        TimeSpan?           timeout           = null,
        CancellationToken   cancellationToken = default)
    {
        timeout ??= TimeSpan.FromMilliseconds(1000);

        var sw = Stopwatch.StartNew();

        while (!condition())
        {
            if (cancellationToken.IsCancellationRequested)
                throw new OperationCanceledException(cancellationToken);

            if (sw.Elapsed >= timeout)
            {
                throw new TimeoutException(string.Format("Waiting timed out after {0}ms waiting for the source to be non-null.", timeout?.TotalMilliseconds));
            }

            // Passing the token also ends the delay early, throwing TaskCanceledException.
            await Task.Delay(25, cancellationToken);
        }
    }
}
