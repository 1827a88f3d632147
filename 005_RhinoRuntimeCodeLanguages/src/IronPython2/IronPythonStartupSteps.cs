namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// Reports the steps of a runtime start to the language's status.
  /// </summary>
  public sealed class IronPythonStartupSteps
  {
    readonly ILanguage m_language;

    public IronPythonStartupSteps(ILanguage language)
    {
      m_language = language;
    }

    public void Step(string message, float progress) => m_language.Status.BeginStep(message, progress);
  }
}
