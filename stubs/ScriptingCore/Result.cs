// Stands in for the scripting runtime's result of an operation: success, or failure with a message and the exception behind it.
using System;

namespace Rhino.Runtime.Code
{
  public sealed class Result
  {
    public static Result Ok { get; } = new Result(true, string.Empty, null);

    public static Result Fail(string message) => new Result(false, message, null);

    public static Result Fail(string message, Exception exception) => new Result(false, message, exception);

    public bool Success { get; }
    public bool Failure => !Success;
    public string Message { get; }
    public Exception Exception { get; }

    Result(bool success, string message, Exception exception)
    {
      Success = success;
      Message = message;
      Exception = exception;
    }

    public override string ToString() => Success ? "Ok" : Message;
  }
}
