namespace RhinoCodePlatform.GH;

/// <summary> Provides noth context and script contents for editing. </summary>
public abstract class ScriptLibraryContext<TScriptLibrary> where TScriptLibrary : ScriptLibrary
{
    /// <summary> The scoped library context of selection and user data. </summary>
    public TScriptLibrary Library { get; protected set; }
    /// <summary> The script editing context embedded into the active UI. </summary>
    public ScriptEditor ScriptEditor { get; protected set; }

    /// <summary> This context holder is only ever created by a derived library. </summary>
    protected ScriptLibraryContext()
    { }
}
