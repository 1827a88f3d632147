// Stands in for the scripting runtime's Python language configs: what its support server offers completion for.
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class PythonLanuageConfigs
  {
    public PythonServerConfigs Server { get; } = new PythonServerConfigs();
  }

  public sealed class PythonServerConfigs
  {
    public PythonCompletionConfigs Completion { get; } = new PythonCompletionConfigs();
  }

  public sealed class PythonCompletionConfigs
  {
    /// <summary>The modules whose names completion offers.</summary>
    public ICollection<string> Modules { get; } = new List<string>();
  }
}
