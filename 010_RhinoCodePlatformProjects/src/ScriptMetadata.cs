using Rhino.Runtime.Code.Serialization;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.GH1;

namespace RhinoCodePlatform.Projects;

/// <summary>
/// Per-script settings a project keeps for a component script, matched to the script by Id (two
/// entries of one Id are equal). Empty values keep the script's own, and are not written; the
/// file form is the one of the older component source's metadata.
/// </summary>
public sealed class ScriptMetadata : ISerializable, IEquatable<ScriptMetadata>
{
  public Guid Id { get; private set; } = Guid.Empty;
  public string Name { get; private set; } = string.Empty;
  public string NickName { get; private set; } = string.Empty;
  public string Description { get; private set; } = string.Empty;
  public string SubCategory { get; private set; } = string.Empty;
  public ScriptExposure? Exposure { get; private set; }
  public ScriptImageSet Image { get; set; } = ScriptImageSet.Empty;

  [DataConstructor]
  private ScriptMetadata() { }

  public ScriptMetadata(IScriptArchive script)
  {
    Id = script.Id;
    Name = script.Name;
    NickName = script.NickName;
    Description = script.Description;
    SubCategory = script.SubCategory;
    Exposure = script.Exposure;
    Image = script.Image;
  }

  /// <summary>
  /// Puts the kept settings on the script.
  /// </summary>
  public void UpdateScriptComponent(IScriptArchive script)
  {
    if (Id == Guid.Empty)
      return;

    if (!string.IsNullOrEmpty(Name)) script.Name = Name;
    if (!string.IsNullOrEmpty(NickName)) script.NickName = NickName;
    if (!string.IsNullOrEmpty(Description)) script.Description = Description;
    if (!string.IsNullOrEmpty(SubCategory)) script.SubCategory = SubCategory;
    if (Exposure.HasValue) script.Exposure = Exposure.Value;
    if (Image is not null && (Image.HasImage || Image.Rendered.HasImage)) script.Image = Image;
  }

  public bool Equals(ScriptMetadata other) => other is not null && Id == other.Id;

  public override bool Equals(object obj) => Equals(obj as ScriptMetadata);

  public override int GetHashCode() => Id.GetHashCode();

  public void Read(IReader reader)
  {
    Id = reader.ReadGuid("id");
    if (reader.TryReadString("name", out var name)) Name = name;
    if (reader.TryReadString("nickname", out var nickName)) NickName = nickName;
    if (reader.TryReadString("description", out var description)) Description = description;
    if (reader.TryReadString("subcat", out var subCategory)) SubCategory = subCategory;
    if (reader.TryReadEnum("exposure", out ScriptExposure exposure)) Exposure = exposure;
    if (reader.TryRead<ScriptImageSet>("image", out var image)) Image = image;
  }

  /// <summary>
  /// The primary exposure, like an unset one, is not written, so reading back keeps the script's own.
  /// </summary>
  public void Write(IWriter writer)
  {
    writer.WriteGuid("id", Id);
    if (!string.IsNullOrEmpty(Name)) writer.WriteString("name", Name);
    if (!string.IsNullOrEmpty(NickName)) writer.WriteString("nickname", NickName);
    if (!string.IsNullOrEmpty(Description)) writer.WriteString("description", Description);
    if (!string.IsNullOrEmpty(SubCategory)) writer.WriteString("subcat", SubCategory);
    if (Exposure.HasValue && Exposure != ScriptExposure.primary) writer.WriteEnum("exposure", Exposure.Value);
    if (Image.HasImage || Image.Rendered.HasImage) writer.Write("image", Image);
  }
}
