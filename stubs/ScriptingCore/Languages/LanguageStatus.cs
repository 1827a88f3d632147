// Stands in for the scripting runtime's language init status: the steps of its start, a pending yes/no query (put to the user through the host's UI when a caller waits on the language) and the end result.
using System;
using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageStatus
  {
    readonly ILanguage m_language;
    float m_progress;
    readonly object m_asking = new object();

    public LanguageStatus() { }

    public LanguageStatus(ILanguage language) { m_language = language; }

    /// <summary>Raised with the language at each step and at the end of its start.</summary>
    public event Action<ILanguage, ProgressChangedEventArgs> StatusChanged;

    public string Message { get; private set; } = string.Empty;
    /// <summary>The step's progress (0 to 1) and message.</summary>
    public IProgressState Progress => new ProgressState(m_progress, Message);
    /// <summary>The status as it stands now.</summary>
    public LanguageStatusState CurrentState => new LanguageStatusState(m_progress);
    public bool IsComplete { get; private set; }
    public Diagnostic Error { get; private set; }
    public bool IsErrored => Error is not null;
    public QueryYesNo Query { get; private set; }

    public bool IsReady => IsComplete && Error is null;

    public void BeginStep(string message, float progress)
    {
      Message = message;
      m_progress = progress;
      StatusChanged?.Invoke(m_language, new ProgressChangedEventArgs());
    }

    public void BeginQuery(QueryYesNo query)
    {
      Query = query;
    }

    /// <summary>How the host's UI puts a language's start question to its user: true for Yes, false for No, null when it got no answer. Unset, a question waits for an answer given another way.</summary>
    public static Func<ILanguage, QueryYesNo, bool?> QueryUser { get; set; }

    /// <summary>For a caller waiting on the language's start: puts its pending question to the user and gives the language the answer (Yes starts its runtime, No ends its start); unanswered, the question stays pending.</summary>
    internal void AskQuery()
    {
      lock (m_asking)
      {
        if (Query is { } query && QueryUser?.Invoke(m_language, query) is bool yes)
          query.Answer(yes);
      }
    }

    public void EndInit()
    {
      Query = null;
      m_progress = 1f;
      IsComplete = true;
      StatusChanged?.Invoke(m_language, new ProgressChangedEventArgs());
    }

    public void EndInit(string message, Diagnostic error)
    {
      Message = message;
      Error = error;
      EndInit();
    }
  }

  public interface IProgressState
  {
    float Value { get; }
    string Message { get; }
  }

  sealed class ProgressState : IProgressState
  {
    public float Value { get; }
    public string Message { get; }

    public ProgressState(float value, string message) { Value = value; Message = message; }
  }

  /// <summary>A status read at one moment.</summary>
  public sealed class LanguageStatusState
  {
    public float Progress { get; }

    public LanguageStatusState(float progress) { Progress = progress; }
  }

  public sealed class QueryChoice
  {
    public bool IsYes { get; }

    public QueryChoice(bool isYes) { IsYes = isYes; }
  }

  public sealed class QueryYesNo
  {
    readonly Action<QueryChoice> m_answered;

    public string Message { get; }

    public QueryYesNo(string message, Action<QueryChoice> answered)
    {
      Message = message;
      m_answered = answered;
    }

    public void Answer(bool yes) => m_answered(new QueryChoice(yes));
  }

  public class RuntimeInitError : Diagnostic
  {
    public RuntimeInitError(string id, LanguageIdentity language, Exception exception)
      : base(id, DiagnosticSeverity.Error, $"Error initializing {language.Name} | {exception.Message}") { }
  }

  public class RuntimeInitCancelledError : Diagnostic
  {
    public RuntimeInitCancelledError(string id, LanguageIdentity language)
      : base(id, DiagnosticSeverity.Error, $"Initializing {language.Name} was cancelled") { }
  }
}
