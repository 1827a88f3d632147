using System;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// A Python module stored in a folder, used as a library of IronPython codes.
  /// </summary>
  public sealed class IronPythonModule : LanguageStoredLibrary
  {
    readonly IronPythonRuntime m_runtime;

    public IronPythonModule(IronPythonRuntime runtime, LanguageSpec languageSpec, Uri uri) : base(languageSpec, uri)
    {
      m_runtime = runtime;
    }

    public override LanguageSourceLibrary CreateSourceLibrary() => new IronPythonSourceModule(m_runtime, LanguageSpec, this);
  }

  /// <summary>
  /// The sources of a Python module, held in memory.
  /// </summary>
  public sealed class IronPythonSourceModule : LanguageSourceLibrary
  {
    public IronPythonSourceModule(IronPythonRuntime runtime, LanguageSpec languageSpec, string name) : base(languageSpec, name) { }

    public IronPythonSourceModule(IronPythonRuntime runtime, LanguageSpec languageSpec, ILanguageLibrary library) : base(languageSpec, library) { }
  }
}
