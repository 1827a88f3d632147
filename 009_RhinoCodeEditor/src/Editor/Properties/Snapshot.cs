using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodeEditor.Editor.Properties;

/// <summary>
/// An open code as a workspace keeps it: its uri, title, language and text.
/// </summary>
internal sealed class Snapshot : IEquatable<Snapshot>, ISerializable
{
  public Uri? Uri { get; private set; }
  public string Title { get; private set; } = string.Empty;
  public LanguageSpec LanguageSpec { get; private set; } = LanguageSpec.Any;
  public string Text { get; private set; } = string.Empty;

  [DataConstructor]
  public Snapshot()
  {
  }

  public Snapshot(Code code)
  {
    Uri = code.Uri;
    Title = code.Title;
    LanguageSpec = code.LanguageSpec;
    Text = code.Text.ToString();
  }

  /// <summary>
  /// A code of the latest registered language the spec matches, back on its storage when that
  /// still exists, with the text the snapshot kept and the editor's debug controls.
  /// </summary>
  public Code CreateCode(Rhino.Runtime.Code.Execution.Debugging.IDebugControls debugControls)
  {
    var language = RhinoCode.Languages.QueryLatest(LanguageSpec)
      ?? throw new Rhino.Runtime.Code.Registry.LanguageMissingException(LanguageSpec);
    var code = language.CreateCode();
    if (Uri is not null && RhinoCode.StorageSites.Exists(Uri) && RhinoCode.StorageSites.CreateStorage(Uri) is { } storage)
      code.Load(storage);
    else if (Uri is not null)
      code.Uri = Uri;
    code.Title = Title;
    code.Text.Set(Text);
    code.DebugControls = debugControls;
    return code;
  }

  public bool Equals(Snapshot? other) =>
    other is not null && Uri == other.Uri && Title == other.Title &&
    LanguageSpec.Equals(other.LanguageSpec) && Text == other.Text;

  public override bool Equals(object? obj) => Equals(obj as Snapshot);

  public override int GetHashCode() => (Uri, Title, LanguageSpec, Text).GetHashCode();

  public override string ToString() => Title;

  public void Read(IReader reader)
  {
    if (reader.TryReadString("uri", out var uri))
      Uri = uri.ToUri();
    if (reader.TryReadString("title", out var title))
      Title = title;
    if (reader.TryRead<LanguageSpec>("languageSpec", out var spec))
      LanguageSpec = spec;
    if (reader.TryReadString("text", out var text))
      Text = text;
  }

  public void Write(IWriter writer)
  {
    if (Uri is not null)
      writer.WriteString("uri", Uri.AbsoluteUri);
    writer.WriteString("title", Title);
    writer.Write("languageSpec", LanguageSpec);
    writer.WriteString("text", Text);
  }
}
