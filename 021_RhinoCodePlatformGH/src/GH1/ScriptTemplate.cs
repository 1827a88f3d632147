/*
 * Holds a version 1 component script: its base script data plus marshalling flags and what a built
 * component shows, such as nickname, category, exposure and image. Read and Write extend the base
 * serializer with these keys. WriteCode and ReadCode keep all of it as one JSON string in a
 * node-editor archive chunk, with the JSON read back into the same instance. ReadParams then
 * replaces the inputs and outputs with the parameters that the component chunk lists beside the
 * script.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GH_IO.Serialization;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH.Display;

namespace RhinoCodePlatform.GH1;

/// <summary>
/// A script of a version 1 node-editor script component: the script with how its values are
/// marshalled and what its component shows. It is kept in a document archive as one JSON item.
/// </summary>
public class ScriptTemplate : Script, IScriptArchive
{
  const string DATA_ITEM = "Data";

  /// <summary>
  /// Inputs and outputs marshal by default and guids don't; Read changes a flag only when its key
  /// is present, so older JSON keeps these defaults.
  /// </summary>
  public bool MarshInputs { get; set; } = true;
  public bool MarshOutputs { get; set; } = true;
  public bool MarshGuids { get; set; }

  /// <summary>
  /// Name is the base Title under another name, so setting either changes both.
  /// </summary>
  public string Name { get => Title; set => Title = value; }
  public Uri Base => Uri;
  public string NickName { get; set; } = string.Empty;
  public string Description { get; set; } = string.Empty;
  public string SubCategory { get; set; } = string.Empty;
  public ScriptExposure Exposure { get; set; } = ScriptExposure.primary;
  public ScriptImageSet Image { get; set; } = ScriptImageSet.Empty;

  /// <summary> Whitespace alone counts as no script. </summary>
  public bool HasScript => !string.IsNullOrWhiteSpace(Text);
  public virtual bool IsContextual => false;

  /// <summary>
  /// Parameters that already implement IScriptParameter pass through unchanged; the others are
  /// wrapped in a ParamView.
  /// </summary>
  IEnumerable<IScriptParameter> IScriptArchive.Inputs => Inputs.Select(ParamView.Of);
  IEnumerable<IScriptParameter> IScriptArchive.Outputs => Outputs.Select(ParamView.Of);

  public ScriptTemplate() { }
  public ScriptTemplate(LanguageIdentity langId) : base(langId) { }
  /// <summary>
  /// Only the template's ScriptParam inputs and outputs are kept; OfType drops parameters of any
  /// other type.
  /// </summary>
  public ScriptTemplate(Template template) : base(template.Text)
  {
    Title = template.Title;
    LanguageSpec = template.LanguageSpec;
    SetInputsArray(template.Inputs.OfType<ScriptParam>().ToArray());
    SetOutputsArray(template.Outputs.OfType<ScriptParam>().ToArray());
  }
  public ScriptTemplate(string text) : base(text) { }
  public ScriptTemplate(Uri uri) : base(uri) { }
  public ScriptTemplate(IStorage storage) : base(storage) { }
  public ScriptTemplate(Code code) : base(code) { }
  public ScriptTemplate(ScriptTemplate script) : base(script)
  {
    MarshInputs = script.MarshInputs;
    MarshOutputs = script.MarshOutputs;
    MarshGuids = script.MarshGuids;
    NickName = script.NickName;
    Description = script.Description;
    SubCategory = script.SubCategory;
    Exposure = script.Exposure;
    // The image set is assigned, not copied, so both scripts refer to the same set.
    Image = script.Image;
  }

  public override void Read(IReader reader)
  {
    // Every key below is optional; a missing key leaves the current value in place.
    base.Read(reader);
    if (reader.TryReadBoolean("marshInputs", out var marshInputs)) MarshInputs = marshInputs;
    if (reader.TryReadBoolean("marshOutputs", out var marshOutputs)) MarshOutputs = marshOutputs;
    if (reader.TryReadBoolean("marshGuids", out var marshGuids)) MarshGuids = marshGuids;
    if (reader.TryReadString("nickname", out var nickName)) NickName = nickName;
    if (reader.TryReadString("description", out var description)) Description = description;
    if (reader.TryReadString("subcategory", out var subCategory)) SubCategory = subCategory;
    if (reader.TryReadEnum("exposure", out ScriptExposure exposure)) Exposure = exposure;
    if (reader.TryRead<ScriptImageSet>("image", out var image)) Image = image;
  }

  public override void Write(IWriter writer)
  {
    base.Write(writer);
    writer.WriteBoolean("marshInputs", MarshInputs);
    writer.WriteBoolean("marshOutputs", MarshOutputs);
    writer.WriteBoolean("marshGuids", MarshGuids);
    writer.WriteString("nickname", NickName);
    writer.WriteString("description", Description);
    writer.WriteString("subcategory", SubCategory);
    writer.WriteEnum("exposure", Exposure);
    // Without any image, no "image" key is written, so reading it back keeps whatever Image
    // already holds.
    if (Image.HasImage || Image.Rendered.HasImage)
      writer.Write("image", Image);
  }

  /// <summary> Writes the script into a document archive chunk. </summary>
  public bool WriteCode(GH_IWriter writer)
  {
    // The whole script, base data included, becomes one JSON string under the "Data" item.
    writer.SetString(DATA_ITEM, JsonStream.Write(this));
    return true;
  }

  /// <summary> Reads a script written by <see cref="WriteCode"/>; false when the chunk holds none. </summary>
  public bool ReadCode(GH_IReader reader)
  {
    string data = null;
    // This fails when the item is missing or the JSON root is not an object, for example an array.
    if (!reader.TryGetString(DATA_ITEM, ref data) || JsonNode.Parse(data) is not JsonObject json)
      return false;

    // Reading happens in place, so values the JSON lacks keep their current values.
    Read(new JsonDataReader(json));
    return true;
  }

  /// <summary> Takes the inputs and outputs from the script parameters of the component chunk holding the script. </summary>
  public bool ReadParams(GH_IReader component)
  {
    // This always returns true, so in GetScripts whether a script is kept depends on ReadCode.
    SetInputsArray(ScriptParamTemplate.GetParams(component, "param_input"));
    SetOutputsArray(ScriptParamTemplate.GetParams(component, "param_output"));
    return true;
  }

  /// <summary> A script parameter seen as a component parameter. </summary>
  sealed class ParamView : IScriptParameter
  {
    readonly ScriptParam m_param;

    ParamView(ScriptParam param)
    {
      m_param = param;
      // Access is copied into the view's own settable property, so setting it later leaves the
      // wrapped ScriptParam unchanged.
      Access = param.Access;
    }

    public static IScriptParameter Of(ScriptParam param) => param as IScriptParameter ?? new ParamView(param);

    public string VariableName => m_param.Name;
    public string PrettyName => m_param.PrettyName;
    public string Description => m_param.Description;
    public ScriptParamAccess Access { get; set; }
    /// <summary>
    /// A wrapped parameter never reports a value converter.
    /// </summary>
    public IParamValueConverter Converter => null;
  }
}
