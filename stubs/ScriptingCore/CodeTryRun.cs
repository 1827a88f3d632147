// Stands in for the scripting runtime code's guarded runs: run, debug or profile a code and hand back what went wrong as a diagnosis instead of throwing; and setting a code's params from another code.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public bool TryRun(RunContext context, out Diagnosis diagnosis) => Try(() => Run(context), out diagnosis);

    public bool TryDebug(DebugContext context, out Diagnosis diagnosis) => Try(() => Debug(context), out diagnosis);

    public bool TryProfile(ProfileContext context, out Diagnosis diagnosis) => Try(() => Profile(context), out diagnosis);

    /// <summary>The inputs and outputs of this code become those of the source.</summary>
    public void SetParams(ICode source)
    {
      Inputs.Set(source.Inputs.ToArray());
      Outputs.Set(source.Outputs.ToArray());
    }

    static bool Try(Action action, out Diagnosis diagnosis)
    {
      try
      {
        action();
        diagnosis = Diagnosis.Empty;
        return true;
      }
      catch (CompileException compile)
      {
        diagnosis = compile.Diagnosis;
      }
      catch (ExecuteException execute)
      {
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, execute.Message));
      }
      return false;
    }
  }

  public static class CodeTextSignatures
  {
    /// <summary>A hash of the code's text: equal texts give equal signatures.</summary>
    public static string ComputeTextSignature(this ICode code)
    {
      using (var sha = SHA256.Create())
        return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(code.Text?.ToString() ?? string.Empty))).Replace("-", string.Empty);
    }
  }
}
