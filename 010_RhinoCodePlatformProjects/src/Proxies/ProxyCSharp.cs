/*
 * Registers a proxy C# language with id "teltera.proxy.csharp" and version 9.0.0 that accepts the
 * standard C# storage specifiers. Opening a URI yields a ProxyCSharpModule, a CSharpLibrary whose
 * source-library factory returns the matching ProxyCSharpSourceModule, so the proxy library types
 * stay paired.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Projects.Proxies;

internal sealed class ProxyCSharpModule(LanguageSpec spec, Uri uri) : CSharpLibrary(spec, uri)
{
  /// <inheritdoc />
  public override LanguageSourceLibrary CreateSourceLibrary()
  {
    return new ProxyCSharpSourceModule(LanguageSpec, this);
  }
}

internal sealed class ProxyCSharpSourceModule(LanguageSpec spec, ILanguageLibrary library)
  : CSharpSourceLibrary(spec, library);

/// <summary>
/// Implementation of <see cref="Languages.Language{TCode}"/> for Rhino Code Platform Projects.
/// </summary>
public sealed class ProxyCSharp : Language<Code>
{
  #region constants

  /// <inheritdoc />
  public override LanguageIdentity Id { get; } =
    new LanguageIdentity("ProxyCSharp", "teltera.proxy.csharp", new Version(9, 0, 0));

  /// <summary>
  /// A collection of language specifiers for C# that are supported.
  /// </summary>
  public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
    StorageExtensionLanguageSpecifier.CSharpSpecifiers;

  #endregion

  #region methods

  /// <inheritdoc />
  public override LanguageStoredLibrary CreateLibrary(Uri uri)
  {
    // Every URI is opened with the fixed LanguageSpec.CSharp, whatever the file.
    return new ProxyCSharpModule(LanguageSpec.CSharp, uri);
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
