using IronPython.Runtime;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// IronPython 2.7's func_code, which IronPython 3 names __code__.
  /// </summary>
  internal static class PythonFunctionExtensions
  {
    extension(PythonFunction function)
    {
      public FunctionCode func_code => function.__code__;
    }
  }
}
