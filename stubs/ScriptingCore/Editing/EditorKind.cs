// Stands in for the scripting runtime's editor kinds: how a language's codes are edited.
namespace Rhino.Runtime.Code.Editing
{
  public enum EditorKind
  {
    Inaccessible,
    RequireEditing,
    SelfEditing,
    CodeEditor,
    /// <summary>Edited in a visual editor of its own (not as text).</summary>
    Visual,
    /// <summary>Edited as a whole script in the full editor: the kind executable languages are registered with.</summary>
    FullScript = RequireEditing,
  }
}
