using GH_IO.Serialization;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.GH1;

/// <summary>
/// A whole node-editor document run as one script, its inputs and outputs taken from the
/// document's contextual components. The script text is the document archive.
/// </summary>
public class ScriptTemplateCTX : ScriptTemplate
{
  protected GH_Archive m_archive;

  public override bool IsContextual => true;

  protected ScriptTemplateCTX() { LanguageSpec = ScriptSpecs.Grasshopper1; }

  public ScriptTemplateCTX(Guid id, string title, GH_Archive archive) : base(archive.Serialize_Xml())
  {
    Id = id;
    Title = title;
    LanguageSpec = ScriptSpecs.Grasshopper1;
    m_archive = archive;
  }

  /// <summary> The archive is read back from the script text. </summary>
  public override void Read(IReader reader)
  {
    base.Read(reader);
    m_archive = new GH_Archive();
    m_archive.Deserialize_Xml(Text);
  }
}
