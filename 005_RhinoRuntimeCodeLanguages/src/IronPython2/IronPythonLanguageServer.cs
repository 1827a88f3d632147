/*
 * Completes the dotted name ending at the caret. It imports the configured modules into a fresh
 * scope and evaluates dir() either on the part before the last dot, or on builtins plus the
 * imported module names when there is no dot. The names are then filtered by the part after the
 * dot. Hover offers nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using IronPython.Runtime;
using Microsoft.Scripting.Hosting;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// Completes the dotted name before the caret: members of what the name before the last dot
  /// evaluates to, or else the builtins and the configured modules, in a scope that imported those
  /// modules.
  /// </summary>
  public sealed class IronPythonLanguageServer : ISupport
  {
    /// <summary>
    /// The "|$" branch lets the match succeed with an empty value when no name ends the text. For
    /// example, text ending in "foo(" gives an empty word, so every name is offered.
    /// </summary>
    static readonly Regex s_dottedName = new Regex(@"[A-Za-z_][\w\.]*$|$");

    readonly IronPythonRuntime m_runtime;
    readonly PythonServerConfigs m_configs;

    public SupportCapabilities Capabilities { get; } = new SupportCapabilities { CanComplete = true };

    public IronPythonLanguageServer(IronPythonRuntime runtime, PythonServerConfigs configs)
    {
      m_runtime = runtime;
      m_configs = configs;
    }

    public IEnumerable<CompletionInfo> Complete(SupportRequest request, ICode code, int position, CompleteOptions options)
    {
      string text = code.Text;
      // The caret is clamped to the text length. For "math.sq" the word is "math.sq", the dot is
      // at 4, and the prefix is "sq".
      string word = s_dottedName.Match(text.Substring(0, Math.Min(position, text.Length))).Value;
      int dot = word.LastIndexOf('.');
      string prefix = word.Substring(dot + 1);

      ScriptScope scope = m_runtime.ScriptEngine.CreateScope();
      var modules = new List<string>();
      // A module whose import fails is left out of both the scope and the offered names.
      foreach (string module in m_configs.Completion.Modules)
      {
        try
        {
          m_runtime.ScriptEngine.Execute($"import {module}", scope);
          modules.Add(module);
        }
        catch (Exception)
        {
          // a module that is not installed offers no names
        }
      }

      IEnumerable<string> names;
      try
      {
        // The text before the dot is evaluated as Python, so "os.path.jo" lists dir(os.path). Any
        // evaluation error yields no completions.
        names = dot < 0
          ? modules.Concat(m_runtime.ScriptEngine.Execute<PythonList>("dir(__import__('builtins'))", scope).Cast<string>())
          : m_runtime.ScriptEngine.Execute<PythonList>($"dir({word.Substring(0, dot)})", scope).Cast<string>();
      }
      catch (Exception)
      {
        return Enumerable.Empty<CompletionInfo>();
      }

      // Matching is by case-sensitive prefix; duplicates are dropped and the names are sorted.
      return names.Where(n => n.StartsWith(prefix, StringComparison.Ordinal)).Distinct().OrderBy(n => n)
        .Select(n => new CompletionInfo(n, CompletionKind.Text)).ToArray();
    }

    public IEnumerable<HoverInfo> Hover(SupportRequest request, ICode code, int position, HoverOptions options) => Enumerable.Empty<HoverInfo>();
  }
}
