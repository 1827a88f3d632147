/*
 * Defines an abstract Roslyn C# language, generic over its code type and fixed at C# 9. It lists
 * the specifiers that claim a text or file for this language, and it creates stored and source
 * libraries that carry the same language version as the language itself.
 */
using System;
using System.Collections.Generic;

using Microsoft.CodeAnalysis.CSharp;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn.Core;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
  /// <summary>
  /// Abstract base class defining a CS language.
  /// </summary>
  public abstract class CSharp<TCode> : RoslynLanguage<TCode, LanguageVersion> where TCode : CSharpCode
  {
    /// <summary>
    /// Supporting service for Roslyn C# server related functionality.
    /// </summary>
    #region Members
    protected ISupport s_roslynCSServer;
    #endregion

    #region Properties
    /// <inheritdoc/>
    public sealed override IEnumerable<ILanguageSpecifier> Specifiers
    {
      get
      {
        // The hash-bang text specifier is yielded before any storage extension specifier, so
        // callers that scan in order meet it first.
        yield return TextLanguageSpecifier.HashBang;
        foreach (StorageExtensionLanguageSpecifier specifier in StorageExtensionLanguageSpecifier.CSharpSpecifiers)
          yield return specifier;
      }
    }

    /// <summary>
    /// Gets the C# lang version.
    /// </summary>
    public LanguageVersion CSharpVersion { get; } = LanguageVersion.CSharp9;
    #endregion

    /// <summary>
    /// The "9.0" version passed here matches the CSharp9 default of CSharpVersion.
    /// </summary>
    public CSharp(string name, string taxonomy) 
      : base(name, taxonomy, System.Version.Parse("9.0"), "CS")
    {
    }

    #region Library
    /// <inheritdoc/>
    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      // Both library factories pass CSharpVersion, so the libraries they create use the language's
      // own version.
      return new CSharpLibrary(LanguageSpec.CSharp, uri, CSharpVersion);
    }

    /// <inheritdoc/>
    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      return new CSharpSourceLibrary(LanguageSpec.CSharp, name, CSharpVersion);
    }
    #endregion
  }
}
