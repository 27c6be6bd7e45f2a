/*
 * Stand-in for ZENSANIA.DataTransfer's common result types: OperationResult, and the Result
 * family (Ok, Error) that FileSystemHelpers.ClearDirectory returns.
 */
namespace ZENSANIA.DataTransfer.DTO.Common;

public class OperationResult
{
    private readonly Exception? _exception;

    public OperationResult()
    {
        Successful = true;
    }

    public OperationResult(Exception exception)
    {
        _exception = exception;
        ShortMessage = exception.Message;
        DetailedMessage = exception.ToString();
    }

    public OperationResult(bool successful, string? shortMessage)
    {
        Successful = successful;
        ShortMessage = shortMessage;
    }

    public bool Successful { get; set; }

    public string? ShortMessage { get; set; }

    public string? DetailedMessage { get; set; }

    public Exception? GetException() => _exception;
}

public abstract class Result
{
}

public class Ok : Result
{
}

public class Error(Exception exception) : Result
{
    public Exception Exception { get; } = exception;
}
