using GH_IO.Serialization;

using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.GH1;
using RhinoCodePlatform.Rhino3D.GH1.Params;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public interface IGrasshopper1Script : IScript
  {
    public ScriptExposure Exposure { get; }
  }

  /// <summary>
  /// Represents a contextual Grasshopper component.
  /// </summary>
  /// <seealso cref="Rhino.Runtime.Code.Execution.SourceCode" />
  /// <seealso cref="IGrasshopper1Script" />
  public sealed class Grasshopper1Script_Contextual : SourceCode, IGrasshopper1Script, IGH_ContextualComponent
  {
    private const string DEFAULT_GROUP = "Default";

    private GH_Archive _archive;
    private GH_Document _doc;

    /// <summary>
    /// Gets or sets the title of this component.
    /// </summary>
    public new string Title
    {
      get => base.Title;
      // Null titles fall back to the default title, and null text falls back to an empty string.
      set => base.Title = value ?? Rhino.Runtime.Code.Code.DefaultTitle;
    }

    /// <summary>
    /// Gets or sets the text representation (e.g source code) of this component.
    /// </summary>
    public new string Text
    {
      get => base.Text;
      set => base.Text = value ?? string.Empty;
    }

    /// <summary>
    /// Gets or sets the computed hierarchical inputs of this component.
    /// </summary>
    public new IEnumerable<ScriptParam> Inputs
    {
      get => base.Inputs.OfType<ScriptParam>();
      // Only ScriptParam entries are kept, and the sequence is copied to an array.
      private set => base.Inputs = value.OfType<ScriptParam>().ToArray();
    }

    /// <summary>
    /// Gets or sets the computed hierarchical outputs of this component.
    /// </summary>
    public new IEnumerable<ScriptParam> Outputs
    {
      get => base.Outputs.OfType<ScriptParam>();
      private set => base.Outputs = value.OfType<ScriptParam>().ToArray();
    }

    /// <summary>
    /// Gets or sets the language spec of this component.
    /// </summary>
    public LanguageSpec LanguageSpec { get; set; } = new LanguageSpec("teltera.gh1ctx.grasshopper", "1");

    /// <summary>
    /// Gets or sets the nickname of this component.
    /// </summary>
    public string Nickname { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the description of this component.
    /// </summary>
    public string Description { get; set; } = "Grasshopper Contextual Component";

    /// <summary>
    /// Gets or sets the image associated with this component.
    /// </summary>
    public ImageSet Image { get; set; } = ImageSet.Empty;

    /// <summary>
    /// Gets or sets the group of this component.
    /// </summary>
    public string Group { get; set; } = DEFAULT_GROUP;

    /// <summary>
    /// Gets or sets the element exposure of this component.
    /// </summary>
    public ScriptExposure Exposure { get; set; } = ScriptExposure.Level1;

    /// <summary>
    /// Gets or sets the libraries used by this component.
    /// </summary>
    public ICollection<ILanguageLibrary> Libraries { get; set; } = new HashSet<ILanguageLibrary>();

    /// <summary>
    /// Gets or sets the references to be used by this component.
    /// </summary>
    public ICollection<CompileReference> References { get; set; } = new HashSet<CompileReference>();

    GH_IO.Serialization.GH_Archive IGH_ContextualComponent.Archive => _archive;

    [DataConstructor] private Grasshopper1Script_Contextual() { }

    /// <summary>
    /// The archive must hold a "Definition" object; otherwise construction throws before any field
    /// except the archive is set.
    /// </summary>
    public Grasshopper1Script_Contextual(Guid id, string title, GH_Archive archive)
    {
      _archive = archive;

      var doc = new GH_Document();
      if (!_archive.ExtractObject(doc, "Definition"))
        throw new Exception("Unable to extract definition from archive");

      Id = id;
      Title = title;
      Uri = new Uri($"{RhinoCode.Base}grasshopper/1/{id.ToString().ToLower()}/");
      // Text holds the whole archive as Base64; Read rebuilds the archive from it, so the two must
      // stay in step.
      Text = System.Convert.ToBase64String(archive.Serialize_Binary());
      Inputs = Grasshopper1.GetInputs(doc).ToArray();
      Outputs = Grasshopper1.GetOutputs(doc).ToArray();

      UpdateFromDocumentProperties();
    }

    /// <summary>
    /// Creates the <see cref="GH_ContextualComponent"/> attributes based on the given <see cref="GH_Component"/>.
    /// </summary>
    public void CreateAttributes(GH_Component component)
    {
      component.Attributes = new GH_ScriptComponentAttributes_Contextual(component);
      component.Params.RepairParamAssociations();
    }

    /// <summary>
    /// Registers the input parameters of the given <see cref="GH_Component"/>.
    /// </summary>
    public void RegisterInputs(GH_Component component)
    {
      foreach (GH_ContextParam p in Inputs.OfType<GH_ContextParam>())
      {
        IGH_Param param = p.CreateParameter(GH_ParameterSide.Input);
        // Every context parameter uses tree access so whole data trees pass through to the inner
        // definition.
        param.Access = GH_ParamAccess.tree;
        component.Params.RegisterInputParam(param);
      }
    }

    /// <summary>
    /// Registeres the output parameters of the given <see cref="GH_Component"/>.
    /// </summary>
    public void RegisterOutputs(GH_Component component)
    {
      foreach (GH_ContextParam p in Outputs.OfType<GH_ContextParam>())
      {
        IGH_Param param = p.CreateParameter(GH_ParameterSide.Output);
        param.Access = GH_ParamAccess.tree;
        component.Params.RegisterOutputParam(param);
      }
    }

    /// <summary>
    /// Solves this contextual component.
    /// </summary>
    public void Solve(GH_Component component, IGH_DataAccess dataAccess)
    {
      if (TryEnsureDoc(component))
      {
        SetInputs(component, dataAccess);

        _doc.Enabled = true;
        // The inner document is enabled, then solved silently between pushing inputs and pulling
        // outputs.
        _doc.NewSolution(false, GH_SolutionMode.Silent);

        SetOutputs(component, dataAccess);
        ReportErrors(component);
      }
    }

    /// <summary>
    /// Executes pre-solve operations for this contextual component.
    /// </summary>
    public void BeforeSolve(GH_Component component)
    {
      if (TryEnsureDoc(component))
      {
        var attributes = (GH_ScriptComponentAttributes_Contextual)((GH_DocumentObject)component).Attributes;
        foreach (GH_Component scriptComponent in _doc.Objects.OfType<IScriptObject>())
        {
          ((GH_DocumentObject)scriptComponent).Attributes = attributes.CreateCaptureAttributes(scriptComponent);
        }
      }
    }

    /// <summary>
    /// Executes post-solve operations for this contextual component.
    /// </summary>
    public void AfterSolve(GH_Component component) { }

    /// <summary>
    /// Provides the clipping box hint for viewport wires and meshes.
    /// </summary>
    public BoundingBox GetClipBox(GH_Component component) => Grasshopper1Extensions_Component.GetClipBox(component);

    /// <summary>
    /// Draws viewport wires for the given <see cref="GH_Component"/>.
    /// </summary>
    public void DrawWires(GH_Component component, IGH_PreviewArgs args) => Grasshopper1Extensions_Component.DrawViewportWires(component, args);

    /// <summary>
    /// Draws viewport meshes for the given <see cref="GH_Component"/>.
    /// </summary>
    public void DrawMeshes(GH_Component component, IGH_PreviewArgs args) => Grasshopper1Extensions_Component.DrawViewportMeshes(component, args);

    #region Solve

    /// <summary>
    /// Tries to ensure the existence of the computation <see cref="GH_Document"/>,
    /// from which to extract relevant source code to use for consecutive solutions.
    /// </summary>
    /// <remarks>
    /// This method attempts to extract the solution definition once, then stores it in memory for future solutions.
    /// </remarks>
    bool TryEnsureDoc(GH_Component component)
    {
      // A failed lookup leaves _doc null, so every later solve extracts the document and checks
      // the parameters again.
      if (_doc is null)
      {
        bool error = false;
        var doc = Grasshopper1.ExtractDocument(_archive);
        foreach (GH_ContextParam p in Inputs.OfType<GH_ContextParam>())
        {
          if (p.TryFindTarget(doc)) continue;
          // Each missing target is reported separately before failing, so all unmatched names are
          // listed at once.
          error |= true;
          component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can not find associated context parameter for input \"" + p.Name + "\"");
        }

        foreach (GH_ContextParam p in Outputs.OfType<GH_ContextParam>())
        {
          if (p.TryFindTarget(doc)) continue;
          error |= true;
          component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can not find associated context parameter for output \"" + p.Name + "\"");
        }

        if (error)
        {
          return false;
        }
        else
        {
          _doc = doc;
          return true;
        }
      }

      return true;
    }

    /// <summary>
    /// Sets that values of the input parameters of the given <paramref name="component"/>
    /// to the corresponding target parameters defined in this contextual component's <see cref="Inputs"/>.
    /// </summary>
    void SetInputs(GH_Component component, IGH_DataAccess dataAccess)
    {
      // Inputs are matched to component parameters by position, so the order of Inputs must equal
      // the registration order.
      for (int i = 0, n = component.Params.Input.Count; i < n; ++i)
      {
        ((GH_ContextParam)Inputs.ElementAt(i)).SetFrom(component, dataAccess, i);
      }
    }

    /// <summary>
    /// Sets that values of the output parameters of the given <paramref name="component"/>
    /// to the corresponding target parameters defined in this contextual component's <see cref="Outputs"/>.
    /// </summary>
    void SetOutputs(GH_Component component, IGH_DataAccess dataAccess)
    {
      for (int i = 0, n = component.Params.Output.Count; i < n; ++i)
      {
        ((GH_ContextParam)Outputs.ElementAt(i)).SetTo(component, dataAccess, i);
      }
    }

    void ReportErrors(GH_Component component)
    {
      foreach (IGH_ActiveObject obj in _doc.Objects.OfType<IGH_ActiveObject>())
      {
        foreach (string message in obj.RuntimeMessages(GH_RuntimeMessageLevel.Error))
        {
          var m = $"{message}: component \"{obj.Name}\" ({obj.InstanceGuid})";
          component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, m);
        }
      }
    }
    #endregion

    private void UpdateFromDocumentProperties()
    {
      // An archive without definition properties leaves the constructor's defaults unchanged.
      var properties = _archive.GetRootNode.FindChunk("Definition")?.FindChunk("DefinitionProperties");
      if (properties is null) return;

      string description = properties.GetString("Description");
      Description = description;

      string data = string.Empty;
      properties.TryGetString("IconImageData", ref data);
      // The icon is used only when the data contains SVG markup; other icon data is ignored.
      if (data.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0)
      {
        var svg = new Svg(data);
        Image = new ImageSet(svg, svg);
      }
    }

    public static bool TryReadScript(IReader reader, out IGrasshopper1Script script)
    {
      script = null;
      try
      {
        var scr = new Grasshopper1Script_Contextual();
        // Any read failure is logged and reported as false, with script left null.
        scr.Read(reader);
        script = scr;
        return true;
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error deserializing {typeof(Grasshopper1Script_Contextual)} | {ex}");
      }

      return false;
    }

    #region Serialization
    public override void Read(IReader reader)
    {
      base.Read(reader);
      this.ReadId(reader);

      _archive = new GH_Archive();
      // Text is read by base.Read and must be valid Base64 of a binary archive, or this throws.
      _archive.Deserialize_Binary(Convert.FromBase64String(Text));

      if (reader.TryReadString("nickname", out string nickname))
        Nickname = nickname;

      if (reader.TryReadString("description", out string description))
        Description = description;

      if (reader.TryReadArray("inputs", out GH_ContextParam[] inputs))
        Inputs = inputs;

      if (reader.TryReadArray("outputs", out GH_ContextParam[] outputs))
        Outputs = outputs;

      if (reader.TryRead("image", out ImageSet img))
        Image = img;

      // "subcat" is read first so a "group" entry, when present, takes precedence.
      if (reader.TryReadString("subcat", out string subcat))
        Group = subcat;

      if (reader.TryReadString("group", out string group))
        Group = group;

      if (reader.TryReadEnum("exposure", out ScriptExposure exposure))
        Exposure = exposure;
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);
      this.WriteId(writer);

      if (!string.IsNullOrEmpty(Nickname))
      {
        writer.WriteString("nickname", Nickname);
      }
      
      if (!string.IsNullOrEmpty(Description))
      {
        writer.WriteString("description", Description);
      }

      if (Inputs.Any())
      {
        // Inputs, hidden ones included, are written in full like outputs, so a read back holds
        // the same inputs that were saved.
        writer.WriteArray("inputs", Inputs);
      }
      
      if (Outputs.Any())
      {
        writer.WriteArray("outputs", Outputs);
      }

      if (Image.HasImage)
      {
        writer.Write("image", Image);
      }

      // Default group and exposure values are omitted, and Read leaves them at their defaults when
      // absent.
      if (!string.IsNullOrEmpty(Group) && Group != DEFAULT_GROUP)
      {
        writer.WriteString("group", Group);
      }

      if (Exposure != ScriptExposure.Level1)
      {
        writer.WriteEnum("exposure", Exposure);
      }
    }
    #endregion

    public void Dispose() { }
  }
}
