// Stands in for the scripting runtime's language repository: the specs of the registered languages.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public static class LanguageRepository
  {
    public static List<LanguageSpec> GetLanguages() => RhinoCode.Languages.Select(l => (LanguageSpec)l.Id).ToList();
  }
}
