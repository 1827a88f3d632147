// Stands in for the scripting runtime's execution exceptions: a script's error with its place, and the exit a script asks for.
using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecuteException : Exception
  {
    public string Details { get; }
    public TextPosition Position { get; }

    public ExecuteException(string message) : this(message, message, TextPosition.None, null) { }

    public ExecuteException(string message, string details, TextPosition position, Exception inner) : base(message, inner)
    {
      Details = details;
      Position = position;
    }
  }

  /// <summary>Thrown by a script in place of ending the process (Environment.Exit).</summary>
  public class SystemExitException : Exception
  {
    public int ExitCode { get; }

    public SystemExitException(int exitCode) : base($"Exit code {exitCode}") { ExitCode = exitCode; }
  }

  /// <summary>Thrown out of a run that the script ended with an exit code.</summary>
  public class ExitException : ExecuteException
  {
    public int ExitCode { get; }

    public ExitException(int exitCode, Exception inner) : base($"Exit code {exitCode}", inner?.ToString(), TextPosition.None, inner) { ExitCode = exitCode; }
  }
}
