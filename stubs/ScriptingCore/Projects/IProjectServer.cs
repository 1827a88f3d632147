// Stands in for the scripting runtime's project server contract: what callers that list or pick servers read of one.
namespace Rhino.Runtime.Code.Projects
{
  public interface IProjectServer
  {
    ProjectServerIdentity Id { get; }
    System.Collections.Generic.IEnumerable<Execution.Param> GetArguments(Languages.LanguageSpec languageSpec);
    System.Collections.Generic.IEnumerable<Storage.IStorageFilter> StorageFilters { get; }
    IProject CreateProject(Storage.IStorage storage);
    bool TryPrepareContext(Languages.LanguageSpec languageSpec, Execution.RunContext context);
    bool TryPrepareContext(IProject project, Code code, Execution.RunContext context);
  }
}
