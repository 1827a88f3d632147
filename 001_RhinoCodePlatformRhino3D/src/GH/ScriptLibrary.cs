using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH;

/// <summary>
/// Represents a script library, containing one or more codes.
/// </summary>
public abstract class ScriptLibrary : SourceLibrary, IScriptValue
{
  private ILanguageLibrary _library;

  /// <summary>
  /// Gets the name of the library. This name corresponds to the storage's title without extension.
  /// </summary>
  public string Name => Uri.GetEndpointTitleNoSeparator();

  /// <summary>
  /// Gets or sets the base Uri path location of this Library.
  /// </summary>
  public Uri Uri
  {
    get => Base;
    protected set => Base = value;
  }

  /// <summary>
  /// Creates an executable ILanguageLibrary.
  /// </summary>
  public ILanguageLibrary CreateLibrary()
  {
    // Built once and cached; a null language leaves the cache empty, returns null, and is tried
    // again on the next call.
    if (_library is null)
    {
      var language = RhinoCode.Languages.QueryLatest(LanguageSpec);

      if (language is not null)
      {
        // With in-memory codes, the library is named and filled from them; with none, it is loaded
        // from the Uri.
        if (Codes.Any())
        {
          var library = language.CreateLibrary(Name);

          foreach (var code in Codes)
          {
            library.Add(code);
          }

          _library = library;
        }
        else
        {
          _library = language.CreateLibrary(Uri);
        }

        // Adds Invalid to the event filter without clearing any flags that are already set.
        _library.EventsFilter |= LibraryEventFilter.Invalid;


        return _library;
      }
    }
    else
    {
      return _library;
    }

    return null;
  }

  public ScriptLibrary() : base(RhinoCode.Base, LanguageSpec.Any, false)
  {
  }

  public ScriptLibrary(LanguageSpec langSpec) :
    base(RhinoCode.Base, LanguageSpec.Any, false)
  {
    LanguageSpec = langSpec;
  }

  public ScriptLibrary(Uri basePath) :
    this(basePath, LanguageSpec.Any)
  {
    // Throws StorageSiteException when the path cannot be queried; otherwise takes the first
    // concrete language among the stored codes, or keeps Any.
    LanguageSpec = QueryLanguageSpec(basePath, LanguageSpec.Any);
  }

  public ScriptLibrary(Uri basePath, LanguageSpec langSpec) : base(basePath, langSpec, save: false)
  {
  }

  LanguageSpec QueryLanguageSpec(Uri basePath, LanguageSpec langSpec)
  {
    if (RhinoCode.StorageSites.TryQuerySites(basePath, langSpec, out var library))
    {
      foreach (var code in library.Codes)
      {
        if (code.LanguageSpec != LanguageSpec.Any)
          return code.LanguageSpec;
      }
    }
    else
    {
      throw new StorageSiteException(
        $"Error querying library from {basePath}", basePath);
    }

    return LanguageSpec;
  }

  protected abstract Script CreateScript(Uri uri);

}
