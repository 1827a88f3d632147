/*
 * Wraps a Grasshopper definition as runnable code. It holds a parsed GH_Document, opens the
 * definition in the Grasshopper editor, and runs it either as a Rhino command or as a silent
 * solution whose inputs and outputs are bound to the run context. Each successful text change
 * re-parses the document. The nested serializer writes Document back out as a binary or XML
 * archive, choosing the format from the current storage state. At execution, a document extracted
 * from the context's storage state takes priority over the held Document.
 */
using System.Text;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using GH_IO;
using GH_IO.Serialization;
using Rhino.Commands;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using Rhino.UI;
using Code = Rhino.Runtime.Code.Code;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class Grasshopper1Code : Code
{
  public Grasshopper1Code(ILanguage lang)
    : base(lang) => m_serializer = new Grasshopper1Serializer(this);

  /// <summary>
  /// Starts as an empty document and is replaced after a successful text change or a serializer
  /// Load.
  /// </summary>
  public GH_Document Document { get; private set; } = new GH_Document();

  #region Code Implementations

  /// <summary>
  /// Opens the file at Uri in the Grasshopper editor itself and returns null instead of an edit
  /// context. If the active document holds an object with this code's Id, the canvas then zooms to
  /// it.
  /// </summary>
  public override Rhino.Runtime.Code.Editing.ICodeEditContext<TControl> Edit<TControl>(
    Rhino.Runtime.Code.Editing.EditorOptions options,
    Rhino.Runtime.Code.Editing.EditorTheme theme
  )
  {
    if (Uri is null)
    {
      // A Uri is required because the editor opens the definition from its local file path.
      throw new LanguageException(Localization.LocalizeString("Script does not have valid uri", 1));
    }

    GH_RhinoScriptInterface runner = new GH_RhinoScriptInterface();
    runner.OpenDocument(path: Uri.LocalPath);
    runner.ShowEditor();
    Instances.DocumentEditor?.Focus();

    // zoom to object
    GH_Document? doc = Instances.ActiveDocument;
    if (doc is not null)
    {
      IGH_DocumentObject? obj = doc.FindObject(Id, true);
      if (obj is not null)
      {
        var bounds = obj.Attributes.Bounds;
        // The center of the object's bounds is used as the target of the named view.
        var center = new System.Drawing.PointF(
          bounds.X + (0.5f * bounds.Width),
          bounds.Top + 0.5f * bounds.Height
        );
        var namedView = new GH_NamedView(
          name: "zui_zoom",
          centerPoint: center,
          zoom: 3.0f,
          type: GH_NamedViewType.active
        );
        namedView.SetToViewport(Instances.ActiveCanvas, 400);
      }
    }

    return null;
  }

  /// <summary>
  /// IsCached always returns true and Compile does nothing, so there is no build step and the
  /// definition is only solved in Execute.
  /// </summary>
  public override bool IsCached(BuildContext context)
  {
    return true;
  }

  /// <summary>
  /// Expires the cached script.
  /// </summary>
  public override void ExpireCache()
  {
  }

  protected override void Compile(BuildContext context)
  {
  }

  protected override void Execute(RunContext context)
  {
    // find grasshopper definition
    GH_Document ghDoc = Document;
    // When the context carries storage state, the document extracted from it replaces the held
    // Document.
    StorageState? state = context.StorageState;
    if (state is not null)
    {
      ghDoc = Grasshopper1.ExtractDocument(state);
    }

    if (ghDoc is null)
    {
      throw new ExecuteException(Localization.LocalizeString("Failed to extract Grasshopper definition", 2));
    }

    // determine execution mode
    if (context.Options.Get("grasshopper.runner.asCommand", false))
    {
      Grasshopper1.ExpireCache(ghDoc);
      RunAsCommand(context, ghDoc);
    }
    else
    {
      RunAsScript(context, ghDoc);
    }
  }

  private static void RunAsCommand(RunContext context, GH_Document ghDoc)
  {
    // Command mode requires "command", "doc" and "mode" entries in the context inputs.
    Command command = context.Inputs.Get<Command>("command");
    Rhino.RhinoDoc doc = context.Inputs.Get<Rhino.RhinoDoc>("doc");
    RunMode mode = context.Inputs.Get<RunMode>("mode");

    var runner = new GH_RhinoScriptInterface();
    runner.RunAsCommand(ghDoc, command, doc, mode);
  }

  private static void RunAsScript(RunContext context, GH_Document ghDoc)
  {
    // The parameters are materialized into arrays because they are enumerated both before and
    // after the solution.
    var inputParams = Grasshopper1.GetInputs(ghDoc).ToArray();
    var outputParams = Grasshopper1.GetOutputs(ghDoc).ToArray();

    // first run a full solution for the input param sources and outputs
    foreach (var param in inputParams)
    {
      // Inputs are assigned and outputs expired before NewSolution, so the solve uses context data
      // and recomputes the outputs.
      param.SetFrom(context);
    }

    foreach (var param in outputParams)
    {
      param.Expire();
    }

    // This option is passed to NewSolution and decides whether the whole document is expired, not
    // only the changed objects.
    bool expireAll = context.Options.Get("grasshopper.runner.expireAll", false);

    ghDoc.Enabled = true;
    ghDoc.NewSolution(expireAll, GH_SolutionMode.Silent);

    // check for errors
    GH_RuntimeMessageLevel warningLevel = GH_RuntimeMessageLevel.Error;
    if (context.Options.Get("grasshopper.runner.warningsAreErrors", false))
    {
      warningLevel = GH_RuntimeMessageLevel.Warning;
    }

    bool hasErrors = false;
    var runtimeMessages = new StringBuilder();
    // Messages from every active object are collected, one line each, in the form "<message> on
    // component <name>". Any collected message causes a throw, so no outputs are written.
    foreach (var comp in ghDoc.Objects.OfType<IGH_ActiveObject>())
    {
      var messages = comp.RuntimeMessages(GH_RuntimeMessageLevel.Error).AsEnumerable();
      if (warningLevel == GH_RuntimeMessageLevel.Warning)
      {
        messages = messages.Concat(comp.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
      }

      foreach (var message in messages)
      {
        runtimeMessages.Append(message);
        runtimeMessages.Append(" on component ");
        runtimeMessages.AppendLine(comp.NickName ?? comp.Name);
        hasErrors = true;
      }
    }

    if (hasErrors)
    {
      throw new ExecuteException(runtimeMessages.ToString());
    }

    // if there were no errors, extract the output data
    foreach (var param in outputParams)
    {
      param.SetTo(context);
    }

    // write the final Grasshopper document if requested
    string key = context.Options.Get("grasshopper.runner.extractDoc", string.Empty);
    if (!string.IsNullOrEmpty(key))
    {
      context.Outputs.Set(key, ghDoc);
    }
  }

  /// <summary>
  /// After the base handling, a successful change rebuilds Document from the current Text. A failed
  /// change keeps the previous Document.
  /// </summary>
  protected override void OnTextChanged(TextChange args)
  {
    base.OnTextChanged(args);

    // extract document now
    if (args.Success)
    {
      StorageState state = new StorageState(
        Uri,
        new StorageCharData(Text),
        StorageEvent.TextChange);

      Document = Grasshopper1.ExtractDocument(state);
    }
  }

  #endregion

  #region Code State

  /// <summary>
  /// A snapshot pairing the code with a document extracted from storage, without altering the live
  /// Document.
  /// </summary>
  sealed class Grasshopper1CodeState : CodeState
  {
    public Grasshopper1CodeState(ICode code, GH_Document document)
      : base(code) => Document = document;

    public GH_Document Document { get; }
  }

  sealed class Grasshopper1Serializer : CodeSerializer<Grasshopper1Code>
  {
    public Grasshopper1Serializer(Grasshopper1Code code)
      : base(code) { }

    public override StorageData Serialize(StorageState currentState)
    {
      GH_Archive archive = new GH_Archive();
      // The document is stored under the "Definition" object name, and the archive format follows
      // what the current storage state holds.
      archive.AppendObject(m_code.Document, "Definition");

      if (Grasshopper1.IsBinaryArchive(currentState))
        return new StorageData(archive.Serialize_Binary());
      else
        return new StorageCharData(archive.Serialize_Xml());
    }

    /// <summary>
    /// Deserialize only builds a state object and leaves m_code untouched, whereas Load replaces
    /// m_code.Document.
    /// </summary>
    public override CodeState Deserialize(StorageState currentState)
    {
      GH_Document ghDoc = Grasshopper1.ExtractDocument(currentState);
      return new Grasshopper1CodeState(m_code, ghDoc);
    }

    public override void Load(StorageState currentState)
    {
      GH_Document ghDoc = Grasshopper1.ExtractDocument(currentState);
      m_code.Document = ghDoc;
    }
  }

  #endregion
}
