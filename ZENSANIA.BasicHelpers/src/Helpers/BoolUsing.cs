/*
 * Calls the callback with true on construction and false on Dispose, bracketing a using block.
 */
namespace ZENSANIA.BasicHelpers.Helpers;

public class BoolUsing : IDisposable
{
    private readonly Func<bool, bool> _func;

    public BoolUsing(Func<bool, bool> func)
    {
        _func = func;
        _func.Invoke(true);
    }

    public void Dispose()
    {
        _func.Invoke(false);
    }
}
