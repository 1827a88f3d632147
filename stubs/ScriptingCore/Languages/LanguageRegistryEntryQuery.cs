// Stands in for the scripting runtime's queries over the registered languages: filter them, pick the latest for a code, list those still starting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageRegistryEntryQuery : IEnumerable<ILanguage>
  {
    readonly IEnumerable<ILanguage> m_languages;

    public LanguageRegistryEntryQuery(IEnumerable<ILanguage> languages) { m_languages = languages.ToArray(); }

    public LanguageRegistryEntryQuery WherePasses(Func<ILanguage, bool> filter) => new LanguageRegistryEntryQuery(m_languages.Where(filter));

    public LanguageRegistryEntryQuery WherePasses(LanguageSpec spec) => WherePasses(l => spec.Matches(l.Id));

    /// <summary>The language of the highest version that matches the spec, or null.</summary>
    public ILanguage QueryLatest(LanguageSpec spec) =>
      m_languages.Where(l => spec.Matches(l.Id)).OrderByDescending(l => l.Id.Version).FirstOrDefault();

    /// <summary>The language of the highest version that matches the code's spec, or null.</summary>
    public ILanguage QueryLatest(ICode code) =>
      m_languages.Where(l => code.LanguageSpec.Matches(l.Id)).OrderByDescending(l => l.Id.Version).FirstOrDefault();

    /// <summary>The languages that load the code: those its spec matches, and only the ready ones when asked.</summary>
    public LanguageRegistryEntryQuery WhereLoads(ICode code, bool ready) =>
      new LanguageRegistryEntryQuery(m_languages.Where(l => code.LanguageSpec.Matches(l.Id) && (!ready || l.Status.IsReady)));

    /// <summary>The languages matching the spec whose start has not completed yet.</summary>
    public IEnumerable<ILanguage> QueryAwaiting(LanguageSpec spec) => m_languages.Where(l => spec.Matches(l.Id) && !l.Status.IsComplete);

    public IEnumerable<ILanguage> QueryAwaiting() => QueryAwaiting(LanguageSpec.Any);

    public IEnumerator<ILanguage> GetEnumerator() => m_languages.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
