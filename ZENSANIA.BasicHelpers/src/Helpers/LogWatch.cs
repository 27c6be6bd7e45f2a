/*
 * Measures elapsed time and reports it through the static Log delegate, which all instances share
 * and which must be assigned first, since the default delegate throws NotImplementedException.
 * Instances made by the constructors or by Start() report on Dispose. Start(msg) logs the message
 * at once and leaves Dispose silent, so the caller must call Stop.
 */
using System.Diagnostics;

namespace ZENSANIA.BasicHelpers.Helpers;

public class Logwatch : IDisposable
{
    private readonly Stopwatch _stopwatch = new Stopwatch();
    private static Action<string> _log;
    private readonly bool _disposeMode;
    private readonly string _msg;

    public static Action<string> Log
    {
        get => _log ?? new Action<string>(s =>
        {
            throw new NotImplementedException("No logging method set for Logwatch");
        }); 
        set => _log = value;
    }

    public Logwatch()
    {
        this._disposeMode = true;
    }

    public Logwatch(string msg)
    {
        this._disposeMode = true;
        this._msg = msg;
        Run();
    }

    private Logwatch(bool disposeMode)
    {
        this._disposeMode = disposeMode;
    }

    public static Logwatch Start(string msg)
    {
        var watch = new Logwatch(false);
        watch.Run(msg);
        return watch;
    }

    public static Logwatch Start()
    {
        var watch = new Logwatch();
        watch.Run();
        return watch;
    }

    public void Run()
    {
        _stopwatch.Start();
    }

    public void Run(string msg)
    {
        Log.Invoke(msg);
        Run();
    }

    public void Stop()
    {
        _stopwatch.Stop();
        Log.Invoke($"End ({_stopwatch.ElapsedMilliseconds}ms)");
        // Resetting after each report lets the same watch be run and stopped again from zero.
        _stopwatch.Reset();
    }

    public void Stop(string msg)
    {
        _stopwatch.Stop();
        Log.Invoke($"{msg} ({_stopwatch.ElapsedMilliseconds}ms)");
        _stopwatch.Reset();
    }

    public void Dispose()
    {
        if(this._disposeMode)
            this.Stop(_msg);
    }
}
