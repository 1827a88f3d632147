/*
 * Declares an internal sealed exception that carries no message or data beyond the base Exception.
 */
using System;

namespace Rhino.Runtime.Code.Languages.IronPython.Exceptions
{
  internal sealed class ExitScriptException : Exception
  {
    public ExitScriptException() {

    }
  }
}
