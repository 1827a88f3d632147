// Stands in for the scripting runtime's editing event args raised when an error message is expanded in an edit context.
namespace Rhino.Runtime.Code.Editing
{
  /// <summary>The position and message of the expanded error; the editor's handler reads neither, so only the constructor is stood in.</summary>
  public sealed class EditorContextErrorExpandedArgs : System.EventArgs
  {
    public EditorContextErrorExpandedArgs(Text.TextPosition position, string message)
    {
    }
  }
}
