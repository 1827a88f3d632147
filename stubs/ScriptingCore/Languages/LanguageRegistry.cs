// Stands in for the scripting runtime's language registry.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageRegistry : IEnumerable<ILanguage>
  {
    readonly List<ILanguage> m_languages = new List<ILanguage>();

    public void Register(ILanguage language)
    {
      lock (m_languages)
        m_languages.Add(language);
    }

    /// <summary>The registered language of the highest version that matches the spec, or null.</summary>
    public ILanguage QueryLatest(LanguageSpec spec)
    {
      lock (m_languages)
        return m_languages.Where(l => spec.Matches(l.Id)).OrderByDescending(l => l.Id.Version).FirstOrDefault();
    }

    public IEnumerator<ILanguage> GetEnumerator()
    {
      lock (m_languages)
        return m_languages.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
