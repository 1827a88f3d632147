// Stands in for the scripting runtime's language query responders: the callbacks a caller waiting for languages gets about their loading and status.
using System;

namespace Rhino.Runtime.Code
{
  public class ProgressChangedEventArgs : EventArgs { }
}

namespace Rhino.Runtime.Code.Languages
{
  public enum LanguageLoadPhase
  {
    Query,
    Load,
    Init,
    Complete,
  }

  /// <summary>How far the loading of the languages a spec names has come (Value from 0 to 1).</summary>
  public sealed class LanguageLoadProgressReport
  {
    public LanguageSpec LanguageSpec { get; }
    public LanguageLoadPhase Phase { get; }
    public float Value { get; }
    public string Message { get; }
    public bool IsComplete => Phase == LanguageLoadPhase.Complete;

    public LanguageLoadProgressReport(LanguageSpec languageSpec, LanguageLoadPhase phase, float value, string message)
    {
      LanguageSpec = languageSpec;
      Phase = phase;
      Value = value;
      Message = message;
    }
  }

  public abstract class LanguageQueryResponder : ILanguageQueryResponder, ILanguageQueryResponderAsync
  {
    public virtual void LoadProgressChanged(LanguageLoadProgressReport report) { }

    public virtual void StatusChanged(ILanguage language, ProgressChangedEventArgs args) { }
  }
}
