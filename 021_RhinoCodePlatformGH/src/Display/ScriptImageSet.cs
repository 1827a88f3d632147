using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.GH.Display;

/// <summary> A script's icon as set, with its rendered bitmaps. </summary>
public class ScriptImageSet : ImageSet
{
  public static new ScriptImageSet Empty { get; } = new ScriptImageSet();

  public RenderedSet Rendered { get; private set; } = RenderedSet.Empty;

  [DataConstructor]
  protected ScriptImageSet() { }

  public ScriptImageSet(ImageSet image, RenderedSet rendered) : base(image)
  {
    Rendered = rendered ?? RenderedSet.Empty;
  }

  public override void Read(IReader reader)
  {
    base.Read(reader);
    if (reader.TryRead<RenderedSet>("rendered", out var rendered))
      Rendered = rendered;
  }

  /// <summary> A rendered set without images writes no key, so <see cref="Read"/> keeps the empty one. </summary>
  public override void Write(IWriter writer)
  {
    base.Write(writer);
    if (Rendered.HasImage)
      writer.Write("rendered", Rendered);
  }
}
