/*
 * Wraps a Grasshopper 1 definition as a runnable Code object. The definition is parsed into
 * Archive, from storage or from the text, and TryEnsureDoc turns it into a GH_Document. That
 * document comes from the context's storage state, or else from the _cache field, or else is built
 * from Archive and stored in _cache. Execute loads the Grasshopper editor, gets a document and
 * branches on the "grasshopper.runner.asCommand" option. RunAsScript moves context inputs into the
 * document's input params, solves the document, checks runtime messages with TryCaptureMessages
 * and copies output params back to the context. Edit opens the document in the editor and zooms
 * the canvas to the object whose id matches Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;

using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Plugin;

using Rhino;
using Rhino.Commands;

using GH_IO.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;

using Rhino.UI;
using Rhino.Geometry;

using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Languages;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;
using System.Runtime.CompilerServices;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1
{
  /// <summary>
  /// GH1 code class
  /// </summary>
  /// <since>8.2</since>
  public sealed class Grasshopper1Code : Code
  {
    /// <summary>
    /// Document built from Archive and reused across runs until ExpireCache disposes it; the
    /// IsCached overloads only test whether it is set.
    /// </summary>
    private GH_Document _cache;

    /// <summary>
    /// Set by the serializer's Read and by OnTextChanged; TryEnsureDoc builds _cache from it when
    /// no storage state supplies a document.
    /// </summary>
    public GH_Archive Archive { get; private set; }

    /// <summary>
    /// GH1 code constructor
    /// </summary>
    /// <param name="lang"></param>
    /// <since>8.2</since>
    public Grasshopper1Code(ILanguage lang)
    : base(lang)
    {
      m_storageSerializer = new Grasshopper1Serializer();
    }

    /// <summary>
    /// Must be called before running the code.
    /// </summary>
    /// <param name="context"></param>
    /// <since>8.2</since>
    protected override void BeginStreams(RunContext context)
    {
      return;
    }

    /// <summary>
    /// Must be called after running the code.
    /// </summary>
    /// <param name="resetPolicy"></param>
    /// <since>8.2</since>
    protected override void EndStreams(ResetStreamPolicy resetPolicy)
    {
      return;
    }

    /// <summary>
    /// Edit the code.
    /// </summary>
    /// <param name="options"></param>
    /// <param name="theme"></param>
    /// <typeparam name="TControl"></typeparam>
    /// <returns></returns>
    /// <since>8.2</since>
    public override IEditContext<TControl> Edit<TControl>(EditorOptions options, EditorTheme theme)
    {
      // When there is no storage Uri and no document can be built, this throws LanguageException,
      // so the zoom below is never reached.
      OpenDocumentInGH();
      // Need to zoom to extents:
      var doc = Instances.ActiveDocument;
      if (doc is null)
        return null;
      
      // Null when the active canvas document holds no object with this code's Id, in which case
      // nothing is zoomed.
      var obj = doc.FindObject(Id, ignoreIndex: true);
      if (obj is null)
        return null;

      var attributeBounds = obj.Attributes.Bounds;
      // Centre of the object's attribute bounds, e.g. X=100, Width=40, Top=20, Height=10 gives
      // (120, 25).
      var center_pt = new PointF(attributeBounds.X + 0.5f * attributeBounds.Width, attributeBounds.Top + 0.5f * attributeBounds.Height);
      var new_view = new GH_NamedView("zui_zoom", center_pt, 3f);
      new_view.SetToViewport(Instances.ActiveCanvas, 400);

      // Always null: editing happens in the Grasshopper editor, so no edit context is returned.
      return null;
    }

    /// <summary>
    /// Opens the GH1 document refer to by the stored Uri.
    /// </summary>
    void OpenDocumentInGH()
    {
      var rsi = new GH_RhinoScriptInterface();
      // Without a storage Uri the document comes from the cache or the archive and is added to the
      // server as a new document; it is flagged modified so the editor treats it as unsaved.
      if (Storage?.Uri is null)
      {
        if (TryEnsureDoc(out GH_Document ghDocument))
        {
          rsi.ShowEditor();
          Instances.DocumentServer.AddDocument(ghDocument);
          Instances.ActiveCanvas.Document = ghDocument;
          Instances.ActiveCanvas.Document.IsModified = true;
          Instances.ActiveCanvas.Refresh();
        }
        else
        {
          throw new LanguageException("Script does not have valid uri".Localize());
        }
      }
      else
      {
        rsi.ShowEditor();
        // Reads the path from this code's Uri property, not from Storage.Uri.
        rsi.OpenDocument(Uri.LocalPath);
      }
      
      Instances.DocumentEditor?.Focus();
    }
    public override bool IsCached()
    {
      return _cache is not null;
    }

    public override bool IsCached(BuildContext context)
    {
      return IsCached();
    }

    public override void ExpireCache()
    {
      // Disposing before clearing the field releases the document; the next TryEnsureDoc rebuilds
      // it from Archive.
      _cache?.Dispose();
      _cache = null;
    }

    public override ReadOnlyContextOptions GetContextOptionsDefaults()
    {
      // With asCommand defaulting to false, Execute takes the RunAsScript path unless the caller
      // opts in.
      return new ReadOnlyContextOptions(new Dictionary<string, object>
      {
        {"grasshopper.runner.asCommand", false},
      });
    }
    
    protected override void BeginTrace(IExecTracer tracer)
    {
      // Tracing is not supported for this language, so both trace hooks throw.
      throw new NotSupportedException();
    }

    protected override void EndTrace()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Compile is done in the execution context because in GH1, to prepare a GH document for execution,
    /// component linkages must be made.
    /// </summary>
    /// <param name="context"></param>
    /// <since>8.2</since>
    protected override void Compile(BuildContext context)
    {
      return;
    }

    /// <summary>
    /// All execution of the GH file happens in the Execute function. 
    /// </summary>
    /// <param name="context"></param>
    /// <exception cref="ExecuteException"></exception>
    /// <since>8.2</since>
    protected override void Execute(RunContext context)
    {
      // ensure we have a gh document to calculated
      if (TryEnsureGrasshopper(out GH_RhinoScriptInterface rsi))
      {
        if (TryEnsureDoc(context, out GH_Document ghDoc))
        {
          var runAsCommand = context.Options.Get("grasshopper.runner.asCommand", false);
          if (runAsCommand)
          {
            // The document and its event server are switched on only for the run; they are
            // switched off again afterwards unless the document's KeepOpen property is set.
            ghDoc.Enabled = true;
            ghDoc.EventServer.Enabled = true;

            Grasshopper1.ExpireCache(ghDoc);
            
            RunAsCommand(context, ghDoc, rsi);

            if (!ghDoc.Properties.KeepOpen)
            {
              ghDoc.EventServer.Enabled = false;
              ghDoc.Enabled = false;
              
              // Drops the cached document, so the next command run starts from a freshly built
              // one.
              ExpireCache();
            }
          }
          else
            RunAsScript(context, ghDoc);
        }
        else
          throw new ExecuteException("Error extracting Grasshopper document".Localize());
      }
      else
        throw new ExecuteException("Error loading Grasshopper".Localize());
    }

    private static void RunAsCommand(RunContext context, GH_Document ghDoc, GH_RhinoScriptInterface scriptInterface)
    {
      // These values come in through reserved input names that the calling command supplies.
      Command cmd = context.Inputs.Get<Command>("__rhino_command__");
      RunMode runMode = context.Inputs.Get<RunMode>("__rhino_runmode__");
      // The document's own Rhino document takes precedence over the one passed in as an input.
      var rhinoDoc = ghDoc.RhinoDocument ?? context.Inputs.Get<RhinoDoc>("__rhino_doc__");

      foreach (var cmdObject in ghDoc.Objects.OfType<IScriptCommand>())
      {
        cmdObject.SetArguments(cmd, rhinoDoc, runMode);
      }

      var result = scriptInterface.RunInCommandContext(ghDoc, cmd, rhinoDoc, runMode);

      // An exit code reported by any script object replaces the command result; if several report
      // one, the last in object order wins.
      foreach (var cmdObject in ghDoc.Objects.OfType<IScriptObject>())
      {
        if(cmdObject.TryGetCode(out Code code) && code.TryGetLastExitCode(out int code_result))
          result = (Result) code_result;
      }

      // Messages are checked only while the result is still Success, and any captured error
      // downgrades it to Failure.
      if (result == Result.Success && TryCaptureMessages(context, ghDoc, out string errors))
      {
        RhinoCode.Logger.Error($"Error running grasshopper command \"{cmd.EnglishName}\" | {errors}");
        
        RhinoApp.WriteLine(errors.TrimEnd());
        
        result = Result.Failure;
      }
      
      // set result to output
      context.Outputs.Set("__rhino_command_result__", result);
    }

    private static void RunAsScript(RunContext context, GH_Document ghDoc)
    {
      // visit input params grabbing data from the visit context
      var inputs = Grasshopper1.GetInputs(ghDoc).ToArray();
      // Output params are expired before solving so they hold fresh data once the solution
      // completes.
      var outputs = Grasshopper1.GetOutputs(ghDoc).ToArray();
      
      foreach (var input in inputs)
      {
        input.SetFrom(context);
      }
      foreach (var output in outputs)
      {
        output.Expire();
      }
      
      // Passed to NewSolution, where true expires every object rather than only what changed.
      var expireAll = context.Options.Get("grasshopper.runner.expireAll", false);

      ghDoc.Enabled = true;
      ghDoc.EventServer.Enabled = true;
      // Preview is turned off and the solution runs silently.
      ghDoc.PreviewMode = GH_PreviewMode.Disabled;
      ghDoc.NewSolution(expireAll, GH_SolutionMode.Silent);
      ghDoc.EventServer.Enabled = false;
      ghDoc.Enabled = false;

      // A captured error throws before any output is copied to the context.
      if (TryCaptureMessages(context, ghDoc, out string errors))
        throw new ExecuteException(errors);

      // visit output params providing a way to access data after grasshopper is done executing
      foreach (var output in outputs)
      {
        output.SetTo(context);
      }

      // extract gh1 document to output for consumption by other languages
      var docOutputName = context.Options.Get("grasshopper.runner.extractDoc", string.Empty);
      // The extractDoc option names an output that receives the solved GH_Document itself.
      if (!string.IsNullOrEmpty(docOutputName))
        context.Outputs.Set<object>(docOutputName, ghDoc);
    }

    protected override void OnTextChanged(TextChange args)
    {
      base.OnTextChanged(args);

      // Archive is replaced only when the new text parses; on failure the previous archive is
      // kept.
      if (args.Success && GH_ArchiveIO.TryReadArchive(new StorageState(Uri, new StorageCharData(Text!)), out GH_Archive archive))
        Archive = archive;
    }

    protected override void OnStorageSet(CodeStorageSetEventArgs args)
    {
      base.OnStorageSet(args);
      
      // clear file path forcing file save as for the next save
      if (Storage is null && _cache is not null) _cache.FilePath = string.Empty;
    }

    private static bool TryCaptureMessages(RunContext context, GH_Document ghDoc, [NotNullWhen(true)] out string errors)
    {
      errors = null;
      // With skipErrors set, this reports no messages and errors stays null, whatever the document
      // holds.
      if (context.Options.Get("grasshopper.runner.skipErrors", false))
        return false; // always return success at this location

      var warnAsError = context.Options.Get("grasshopper.runner.warningsAreErrors", false);
      var messageLevel = GH_RuntimeMessageLevel.Error;
      // With warningsAreErrors set, messages are queried at Warning level as well as Error level.
      if (warnAsError)
        messageLevel = GH_RuntimeMessageLevel.Warning;

      var anyError = false;
      var errorSb = new StringBuilder();
      // Only active objects are checked, since they are the ones that carry runtime messages.
      foreach (var obj in ghDoc.Objects.OfType<IGH_ActiveObject>())
      {
        // With warningsAreErrors set, each object yields its Error messages followed by its
        // Warning messages; otherwise only Error messages are read.
        foreach (var msg in warnAsError ? obj.RuntimeMessages(GH_RuntimeMessageLevel.Error).Concat(obj.RuntimeMessages(messageLevel)) : obj.RuntimeMessages(messageLevel))
        {
          errorSb.Append(msg);
          errorSb.Append(" on component ");
          // Each message becomes one line, e.g. "Input failed on component Sum"; the NickName is
          // used, falling back to Name when it is null.
          errorSb.AppendLine(obj.NickName ?? obj.Name);
          anyError = true;
        }
      }

      if (anyError)
      {
        errors = errorSb.ToString();
        return true;
      }

      return false;
    }

    private bool TryEnsureGrasshopper([MaybeNullWhen(false)] out GH_RhinoScriptInterface scriptInterface)
    {
      // Always succeeds once the editor is loaded, with the banner suppressed.
      scriptInterface = new GH_RhinoScriptInterface();
      scriptInterface.DisableBanner();
      scriptInterface.LoadEditor();

      return true;
    }

    private bool TryEnsureDoc(BuildContext context, [MaybeNullWhen(false)] out GH_Document ghDoc)
    {
      // A document extracted from the storage state is returned without being stored in _cache.
      if (context.StorageState is { } state && Grasshopper1.TryExtractDocument(state, out ghDoc))
        return true;

      // Next comes the cached document, and last the one built from Archive by the overload below.
      if (IsCached(context))
      {
        ghDoc = _cache;
        return true;
      }
      return TryEnsureDoc(out ghDoc);
    }
    
    private bool TryEnsureDoc([MaybeNullWhen(false)] out GH_Document ghDoc)
    {
      if (_cache is not null)
      {
        ghDoc = _cache;
        return true;
      }

      // A document built from the archive and Uri is cached, so later calls reuse it until
      // ExpireCache.
      if (Grasshopper1.TryExtractDocument(Archive, Uri, out ghDoc))
      {
        _cache = ghDoc;
        return true;
      }

      return false;
    }
    
    /// <summary>
    /// Snapshot pairing a code object with the archive read for it, returned by the serializer's
    /// Read.
    /// </summary>
    public sealed class Grasshopper1CodeState : CodeState
    {
      public GH_Archive Archive { get; }
      
      public Grasshopper1CodeState(ICode code, GH_Archive archive) : base(code)
      {
        Archive = archive;
      }
    }

    public sealed class Grasshopper1Serializer : CodeStorageSerializer<Grasshopper1Code, Grasshopper1CodeState>
    {
      public override StorageData Write(Grasshopper1Code code, StorageState currentState, StorableSerializerContext context)
      {
        // Returns the stored data unchanged; this writer does not serialize the live document.
        return currentState.Data;
      }

      public override Grasshopper1CodeState Read(StorageState currentState, ICode code)
      {
        // Builds a detached state, whereas the overload below assigns the archive straight onto
        // the code.
        return new Grasshopper1CodeState(code, GH_ArchiveIO.ReadArchive(currentState, currentState.Uri));
      }

      public override void Read(Grasshopper1Code code, StorageState currentState)
      {
        code.Archive = GH_ArchiveIO.ReadArchive(currentState, currentState.Uri);
      }
    }
  }
}
