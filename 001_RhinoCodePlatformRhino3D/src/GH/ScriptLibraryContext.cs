namespace RhinoCodePlatform.Rhino3D.GH;

/// <summary>
/// Represents a ScriptLibrary context. This context contains information
/// about a library and its opened editor.
/// </summary>
/// <typeparam name="TScriptLibrary">The type of the script library
/// in this context.</typeparam>
public abstract class ScriptLibraryContext<TScriptLibrary> where TScriptLibrary : ScriptLibrary
{
  /// <summary>
  /// Gets (or protected sets) the script library of this context.
  /// </summary>
  public TScriptLibrary Library { get; protected set; }

  /// <summary>
  /// Gets (or protected sets) the <see cref="ScriptEditor"/> in this context.
  /// If this is null it means the editor is not in view.
  /// </summary>
  public ScriptEditor ScriptEditor { get; protected set; }

  /// <summary>
  /// Only derived contexts can create an instance, and they set Library and ScriptEditor
  /// themselves.
  /// </summary>
  protected ScriptLibraryContext() { }
}
