// Stands in for the scripting runtime code's own hooks on its text changing and on its storage serializer.
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public sealed class TextChange
  {
    /// <summary>Whether the new text was taken.</summary>
    public bool Success { get; }

    public TextChange(bool success) { Success = success; }
  }

  public abstract partial class Code
  {
    /// <summary>The code's own way to write itself into its storage and read itself back; null for plain text.</summary>
    protected ICodeStorageSerializer m_storageSerializer;

    protected virtual void OnTextChanged(TextChange args) { }
  }
}
