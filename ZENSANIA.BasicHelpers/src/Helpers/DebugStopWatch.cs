/*
 * Times a block used in a using statement: construction optionally writes a start line to the
 * console and starts the clock, and Dispose stops it and writes the message with the elapsed
 * milliseconds.
 */
using System.Diagnostics;

namespace ZENSANIA.BasicHelpers.Helpers;

public class DebugStopWatch : IDisposable
{
    private readonly string _message;
    private readonly bool _printStartLine;
    private readonly Stopwatch _stopwatch = new Stopwatch();

    public DebugStopWatch(string message, bool printStartLine = true)
    {
        this._printStartLine = printStartLine;
        this._message = message;
        if (_printStartLine)
            Console.WriteLine("Start " + message);

        this._stopwatch.Start();
    }

    public void Dispose()
    {
        _stopwatch.Stop();
        var startString = _printStartLine ? "Ende  " : "";
        Console.WriteLine($"{startString}{_message} ({this._stopwatch.ElapsedMilliseconds}ms)");
    }
}
