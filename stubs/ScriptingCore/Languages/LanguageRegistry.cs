// Stands in for the scripting runtime's language registry.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageRegistry : IEnumerable<ILanguage>
  {
    readonly List<ILanguage> m_languages = new List<ILanguage>();

    public event Registry.ItemRegisterd<ILanguage> Registered;

    /// <summary>Raised when a language awaited while loading is loaded; languages here load as they register.</summary>
    public event System.Action<ILanguage> AwaitingLoaded;

    /// <summary>Registers the language; one registered without capabilities (none of its own, none given) can run its code.</summary>
    public void Register(ILanguage language)
    {
      if (language is Language { RegisteredCapabilities: null } bare)
        bare.RegisteredCapabilities = LanguageCapabilities.ExecutableText;
      lock (m_languages)
        m_languages.Add(language);
      Registered?.Invoke(language);
      AwaitingLoaded?.Invoke(language);
    }

    /// <summary>Registers the language the loader makes for the identity, with the capabilities and specifiers it is registered under.</summary>
    public void Register(LanguageIdentity identity, LanguageCapabilities capabilities, IEnumerable<ILanguageSpecifier> specifiers, System.Func<LanguageIdentity, ILanguage> loader)
    {
      var language = loader(identity);
      if (language is Language known)
        known.RegisteredCapabilities = capabilities;
      // a language that starts nothing of its own (the text formats) is ready once made
      if (!language.Status.IsComplete && language.Status.Query is null)
        language.Status.EndInit();
      lock (m_languages)
        m_specifiers[language] = specifiers.ToArray();
      Register(language);
    }

    readonly Dictionary<ILanguage, ILanguageSpecifier[]> m_specifiers = new Dictionary<ILanguage, ILanguageSpecifier[]>();

    /// <summary>The specifiers the language was registered with, else its own.</summary>
    public IEnumerable<ILanguageSpecifier> GetSpecifiers(ILanguage language)
    {
      lock (m_languages)
        if (m_specifiers.TryGetValue(language, out var specifiers))
          return specifiers;
      return (language as ISpecifiedLanguage)?.Specifiers ?? Enumerable.Empty<ILanguageSpecifier>();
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
        foreach (var specifier in GetSpecifiers(language))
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

    public LanguageRegistryEntryQuery QueryRegistered() => new LanguageRegistryEntryQuery(this);

    public LanguageRegistryEntryQuery WherePasses(LanguageSpec spec) => QueryRegistered().WherePasses(l => spec.Matches(l.Id));

    public LanguageRegistryEntryQuery WherePasses(System.Func<ILanguage, bool> filter) => QueryRegistered().WherePasses(filter);

    /// <summary>The registered languages that can run code.</summary>
    public LanguageRegistryEntryQuery WhereExecuteCapable() => WherePasses(l => l.Capabilities.CanExecute);

    /// <summary>A language is loaded once registered; the responder hears that each spec's loading is complete.</summary>
    public void WaitLoadComplete(LanguageSpec spec, LanguageQueryResponder responder = null) =>
      responder?.LoadProgressChanged(new LanguageLoadProgressReport(spec, LanguageLoadPhase.Complete, 1f, string.Empty));

    public void WaitLoadComplete(IEnumerable<LanguageSpec> specs, LanguageQueryResponder responder = null)
    {
      foreach (var spec in specs)
        WaitLoadComplete(spec, responder);
    }

    public System.Threading.Tasks.Task WaitStatusCompleteAsync(IEnumerable<LanguageSpec> specs, LanguageQueryResponder responder = null) =>
      System.Threading.Tasks.Task.WhenAll(specs.Select(spec => WaitStatusCompleteAsync(spec, responder)));

    /// <summary>Returns when every language matching the spec has ended its start (or waits for the user to answer its query); the responder hears each status change.</summary>
    public void WaitStatusComplete(LanguageSpec spec, ILanguageQueryResponder responder) =>
      WaitStatus(spec, responder).GetAwaiter().GetResult();

    public System.Threading.Tasks.Task WaitStatusCompleteAsync(LanguageSpec spec, LanguageQueryResponder responder = null) =>
      WaitStatus(spec, responder);

    public System.Threading.Tasks.Task WaitStatusCompleteAsync(LanguageSpec spec, ILanguageQueryResponderAsync responder) =>
      WaitStatus(spec, responder);

    /// <summary>Completes when every language matching the spec has ended its start or asks the user a question; the responder hears each status change.</summary>
    System.Threading.Tasks.Task WaitStatus(LanguageSpec spec, ILanguageQueryResponder responder)
    {
      var loading = responder as ILanguageLoadProgressReporter;
      loading?.LoadProgressBegin();
      responder?.LoadProgressChanged(new LanguageLoadProgressReport(spec, LanguageLoadPhase.Complete, 1f, string.Empty));
      loading?.LoadProgressEnd();
      var waits = new List<System.Threading.Tasks.Task>();
      foreach (var language in WherePasses(spec))
      {
        language.Status.AskQuery();
        var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
        System.Action<ILanguage, ProgressChangedEventArgs> changed = null;
        changed = (l, args) =>
        {
          responder?.StatusChanged(l, args);
          if (language.Status.IsComplete)
          {
            language.Status.StatusChanged -= changed;
            done.TrySetResult(true);
          }
        };
        language.Status.StatusChanged += changed;
        if (language.Status.IsComplete || language.Status.Query is not null)
        {
          language.Status.StatusChanged -= changed;
          done.TrySetResult(true);
        }
        waits.Add(done.Task);
      }
      return System.Threading.Tasks.Task.WhenAll(waits);
    }

    public int Count
    {
      get { lock (m_languages) return m_languages.Count; }
    }

    public IEnumerator<ILanguage> GetEnumerator()
    {
      lock (m_languages)
        return m_languages.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
