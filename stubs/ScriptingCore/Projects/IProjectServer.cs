// Stands in for the scripting runtime's project server contract: what callers that list or pick servers read of one.
namespace Rhino.Runtime.Code.Projects
{
  public interface IProjectServer
  {
    ProjectServerIdentity Id { get; }
    System.Collections.Generic.IEnumerable<Execution.Param> GetArguments(Languages.LanguageSpec languageSpec);
  }
}
