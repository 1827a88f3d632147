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

    public bool Contains<T>() where T : ILanguage
    {
      lock (m_languages)
        return m_languages.OfType<T>().Any();
    }

    /// <summary>The spec of the first registered language with a specifier for the extension (".md" or "md"), or null.</summary>
    public LanguageSpec SpecOfExtension(string extension)
    {
      var ext = (extension ?? string.Empty).TrimStart('.');
      foreach (var language in this)
      {
        foreach (var specifier in (language as ISpecifiedLanguage)?.Specifiers ?? Enumerable.Empty<ILanguageSpecifier>())
        {
          if (specifier is UriExtensionLanguageSpecifier u && string.Equals(u.Extension, ext, System.StringComparison.OrdinalIgnoreCase))
            return u.Spec;
          if (specifier is StorageExtensionLanguageSpecifier s && string.Equals(s.Extension.TrimStart('.'), ext, System.StringComparison.OrdinalIgnoreCase))
            return new LanguageSpec(language.Id.Taxon, language.Id.Version.ToString(2));
        }
      }
      return null;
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
