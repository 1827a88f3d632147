using System;
using System.Collections.Generic;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Projects.Proxies;

/// <summary>
/// Stored Python module that creates the proxy source module below.
/// </summary>
internal sealed class ProxyPythonModule(LanguageSpec spec, Uri uri) : PythonModule(spec, uri)
{
  /// <inheritdoc />
  public override LanguageSourceLibrary CreateSourceLibrary()
  {
    // Passes itself as the owning library to keep the source module tied to this module.
    return new ProxyPythonSourceModule(LanguageSpec, this);
  }
}

internal sealed class ProxyPythonSourceModule(LanguageSpec spec, ILanguageLibrary library)
  : PythonSourceModule(spec, library);

/// <summary>
/// Implementation of <see cref="Languages.Language{TCode}"/> for Rhino Code Platform Projects.
/// </summary>
public sealed class ProxyPython3 : Language<Code>
{
  #region constants

  /// <inheritdoc />
  public override LanguageIdentity Id { get; } =
    new LanguageIdentity("ProxyPython3", "teltera.proxy.python", new Version(3, 0, 0));

  /// <summary>
  /// A collection of language specifiers for Python 3 that are supported.
  /// </summary>
  public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
    StorageExtensionLanguageSpecifier.Python3Specifiers;

  #endregion

  #region methods

  /// <inheritdoc />
  public override LanguageStoredLibrary CreateLibrary(Uri uri)
  {
    // Stored libraries are tagged as Python 3 here and as Python 2 in ProxyPython2, though both
    // share the same identity string.
    return new ProxyPythonModule(LanguageSpec.Python3, uri);
  }

  /// <inheritdoc />
  public override LanguageSourceLibrary CreateLibrary(string name)
  {
    throw new NotImplementedException();
  }

  /// <inheritdoc />
  public override Code CreateCode()
  {
    throw new NotImplementedException();
  }

  #endregion
}

/// <summary>
/// Implementation of <see cref="Languages.Language{TCode}"/> for Rhino Code Platform Projects.
/// </summary>
public sealed class ProxyPython2 : Language<Code>
{
  #region constants

  /// <inheritdoc />
  public override LanguageIdentity Id { get; } =
    new LanguageIdentity("ProxyPython2", "teltera.proxy.python", new Version(2, 0, 0));

  /// <summary>
  /// A collection of language specifiers for Python 2 that are supported.
  /// </summary>
  public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
    StorageExtensionLanguageSpecifier.Python2Specifiers;

  #endregion

  #region methods

  /// <inheritdoc />
  public override LanguageStoredLibrary CreateLibrary(Uri uri)
  {
    // Python 2 libraries use the same module type; only the language spec differs.
    return new ProxyPythonModule(LanguageSpec.Python2, uri);
  }

  /// <inheritdoc />
  public override LanguageSourceLibrary CreateLibrary(string name)
  {
    throw new NotImplementedException();
  }

  /// <inheritdoc />
  public override Code CreateCode()
  {
    throw new NotImplementedException();
  }

  #endregion
}
