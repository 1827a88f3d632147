/*
 * Wraps another exception, keeping its message, and returns that exception's full text minus its
 * final line as its string form.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  public class RoslynCodeException : Exception
  {
    private readonly string _stackTrace;

    public RoslynCodeException(Exception exception)
      : base(exception.Message)
    {
      string[] lines = exception.ToString().ToLines();

      // All lines except the last are rejoined with the platform newline.
      _stackTrace = string.Join(Environment.NewLine, lines.Take(lines.Length - 1));
    }

    public override string ToString() { return _stackTrace; }
  }
}
