// Stands in for the scripting runtime's source code as a script model: identity, title, language and parameters apart from a built code, and the code it makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public partial class Template : ISerializable
  {
    Param[] m_inputs = Array.Empty<Param>();
    Param[] m_outputs = Array.Empty<Param>();
    readonly IStorage m_storage;

    public Guid Id { get; set; }
    public string Title { get; set; }
    public LanguageSpec LanguageSpec { get; set; } = LanguageSpec.Any;
    public Guid EnvironId { get; set; }
    public IEnumerable<Param> Inputs { get => m_inputs; set => m_inputs = value?.ToArray() ?? Array.Empty<Param>(); }
    public IEnumerable<Param> Outputs { get => m_outputs; set => m_outputs = value?.ToArray() ?? Array.Empty<Param>(); }

    public Template() { }

    public Template(string text) { Text = text; }

    /// <summary>A source at a uri holds the text stored there, when a storage site reaches it.</summary>
    public Template(Uri uri)
    {
      Uri = uri;
      if (uri is not null && uri.IsAbsoluteUri && RhinoCode.StorageSites.Exists(uri) && uri.TryGetStorage(out var storage))
      {
        m_storage = storage;
        Text = StorageCharData.GetCharacters(storage.Load().Data, null);
      }
    }

    public Template(IStorage storage)
    {
      m_storage = storage;
      Uri = storage.Uri;
      Title = storage.Title;
      Text = StorageCharData.GetCharacters(storage.Load().Data, null);
    }

    public Template(Template source)
    {
      Text = source.Text;
      Uri = source.Uri;
      Id = source.Id;
      Title = source.Title;
      LanguageSpec = source.LanguageSpec;
      EnvironId = source.EnvironId;
      Inputs = source.Inputs;
      Outputs = source.Outputs;
      m_storage = source.m_storage;
    }

    /// <summary>A code of the latest language matching the spec, with this source's text, title and parameters.</summary>
    public virtual Code CreateCode()
    {
      var language = RhinoCode.Languages.QueryLatest(LanguageSpec) ?? throw new LanguageMissingException(LanguageSpec);
      var code = language.CreateCode();
      if (m_storage is not null)
        code.Load(m_storage);
      else
        code.Text.Set(Text ?? string.Empty);
      if (Uri is not null)
        code.Uri = Uri;
      code.Title = Title;
      code.EnvironId = EnvironId;
      code.Inputs.Set(Inputs);
      code.Outputs.Set(Outputs);
      return code;
    }

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("title", out var title))
        Title = title;
      if (reader.TryReadString("text", out var text))
        Text = text;
      if (reader.TryRead<LanguageSpec>("language", out var spec))
        LanguageSpec = spec;
      ReadInputs(reader, "inputs");
      ReadOutputs(reader, "outputs");
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("title", Title);
      writer.WriteString("text", Text);
      writer.Write("language", LanguageSpec);
      WriteInputs(writer, "inputs");
      WriteOutputs(writer, "outputs");
    }

    protected virtual void ReadInputs(IReader reader, string name)
    {
      if (reader.TryReadArray<Param>(name, out var inputs))
        Inputs = inputs;
    }

    protected virtual void ReadOutputs(IReader reader, string name)
    {
      if (reader.TryReadArray<Param>(name, out var outputs))
        Outputs = outputs;
    }

    protected virtual void WriteInputs(IWriter writer, string name) => writer.WriteArray(name, Inputs);

    protected virtual void WriteOutputs(IWriter writer, string name) => writer.WriteArray(name, Outputs);
  }
}
