// Stands in for the scripting runtime's query over registered languages as a script context reads it: the languages that passed a filter, and the latest of them for a spec.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageRegistryQuery
  {
    readonly ILanguage[] m_languages;

    public LanguageRegistryQuery(IEnumerable<ILanguage> languages) { m_languages = languages.ToArray(); }

    /// <summary>The languages of the query, in registration order.</summary>
    public IEnumerable<ILanguage> Query() => m_languages;

    public bool Contains(ILanguage language) => m_languages.Contains(language);

    /// <summary>The language of the highest version that matches the spec, or null.</summary>
    public ILanguage QueryLatest(LanguageSpec spec) =>
      m_languages.Where(l => spec.Matches(l.Id)).OrderByDescending(l => l.Id.Version).FirstOrDefault();

    /// <summary>A filter over the registry's entries reads as a query of their languages.</summary>
    public static implicit operator LanguageRegistryQuery(LanguageRegistryEntryQuery entries) => new LanguageRegistryQuery(entries);
  }
}
