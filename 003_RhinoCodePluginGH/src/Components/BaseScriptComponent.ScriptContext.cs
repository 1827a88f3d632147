/*
 * This nested ScriptContext ties the generic scripting context to a Grasshopper component. It
 * builds run, debug and profile groups over ProxyDocument and hands language startup to Registrar.
 * On each change it rebuilds the Code object's input and output parameter sets from the owner's
 * params, stores the code and resets the owner's solve state. The script and any non-default
 * editor bounds are written to and read back from the component's archive. Nested commands and a
 * menu let the editor convert the script to instance form, insert overrides, apply templates and
 * toggle two options saved in ScriptConfigs.
 */
using Drawing = System.Drawing;

using Eto;
using Eto.Drawing;
using Eto.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;

using GH_IO.Serialization;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Text;

using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using static RhinoCodeEditor.CodeEditorDashboard;
using RhinoCodeEditor.Themes;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;
using RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

using RhinoCodePluginGH.Properties;
using RhinoCodePluginGH.Parameters;

namespace RhinoCodePluginGH.Components
{
  public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam> : GH_Component, IScriptComponent
    where TScriptParam : BaseScriptParam, new()
    where TLibraryParam : BaseScriptLibraryParam, new()
  {
    #region GH Script Context

    protected partial class ScriptContext : ScriptContext<Grasshopper1Script>
    {
      #region RunContext/DebugContext/ProfileContext implementation

      /// <summary>
      /// All three group factories receive the same ProxyDocument, so run, debug and profile builds
      /// share one document context.
      /// </summary>
      protected override RunGroup CreateRunGroup(Code code, RunContext context) => new Grasshopper1RunGroup(code, context, ProxyDocument);
      protected override DebugGroup CreateDebugGroup(Code code, DebugContext context) => new Grasshopper1DebugGroup(code, context, ProxyDocument);
      protected override ProfileGroup CreateProfileGroup(Code code, ProfileContext context) => new Grasshopper1ProfileGroup(code, context, ProxyDocument);
      #endregion

      #region CodeContext/ScriptContext implementation

      /// <summary>
      /// These four overrides differ only in whether a query responder is passed and whether
      /// startup is synchronous; each forwards to the matching Registrar method.
      /// </summary>
      protected override void InitLanguages(LanguageQueryResponder responder, LanguageSpec languageSpec)
      {
        Registrar.StartScriptingLanguages(responder, languageSpec);
      }

      protected override void InitLanguages(LanguageSpec languageSpec)
      {
        Registrar.StartScriptingLanguages(languageSpec);
      }

      protected override Task InitLanguagesAsync(LanguageQueryResponder responder, LanguageSpec languageSpec)
      {
        // The Registrar task is returned without awaiting, so completion and any failure surface
        // to whoever awaits this call.
        return Registrar.StartScriptingLanguagesAsync(responder, languageSpec);
      }

      protected override Task InitLanguagesAsync(LanguageSpec languageSpec)
      {
        return Registrar.StartScriptingLanguagesAsync(languageSpec);
      }

      protected override void OnCodeCreated(Code code)
      {
        // New code takes its parameter sets from the component, and EnforceParamsOnCreate decides
        // whether the run signature is also regenerated.
        UpdateCode(code, EnforceParamsOnCreate);
      }

      protected override void OnCodeChanged(Code code)
      {
        // Stays false when there is no script, which makes every parameter below auto-declared.
        var autoDeclare = false;

        if (Script?.GetInstanceInfo() is { } info)
        {
          autoDeclare = info.HasInstance;

          // A pending mode transition means the parameter sets must be rebuilt; the transition is
          // reset first, and the rebuild skips UpdateRunScriptSignature.
          if (info.ModeTransition != Grasshopper1Script.ScriptModeTransition.None)
          {
            info.ResetTransition();

            UpdateCode(code, updateSignature: false);
          }
        }

        // make sure user-hidden return values are always 'AutoDeclare'
        // thus regenerate them when auto-declare becomes true
        foreach (var p in code.Inputs.Concat(code.Outputs))
        {
          // The shared document and environment params are skipped, so this loop never flips their
          // AutoDeclare flag.
          if (ReferenceEquals(p, Grasshopper1Script.DocumentParam) || ReferenceEquals(p, Grasshopper1Script.EnvironParam)) continue;

          // AutoDeclare is the inverse of the instance flag; for example, HasInstance true gives
          // AutoDeclare false on every other input and output.
          p.AutoDeclare = !autoDeclare;
        }

        // Diagnostics run only while an editor is visible, and only errors are requested.
        if (HasVisibleEditor)
        {
          // diagnose on code change
          code.Diagnostics.Set(code.Diagnose(new DiagnoseOptions { Errors = true }));
        }
      }

      /// <summary>
      /// Runs the plain change handling first, then pushes any supplied parameter specs back to the
      /// component; a null list leaves that side's parameters as they are.
      /// </summary>
      protected override void OnCodeChanged(Code code, IEnumerable<ScriptParamSpec> inputs = null, IEnumerable<ScriptParamSpec> outputs = null)
      {
        OnCodeChanged(code);

        if (inputs is { })
        {
          m_owner.UpdateInputParameters(code.Language.Id, inputs);
        }

        if (outputs is { })
        {
          m_owner.UpdateOutputParameters(code.Language.Id, outputs);
        }
      }

      protected override void OnScriptObjectChanged(Code code)
      {
        // Unlike a text change, a changed script object always regenerates the run signature.
        UpdateCode(code, updateSignature: true);
      }

      protected override void OnDebugStopped()
      {
        // Besides switching later solutions to Run, this flag makes GetBuildKind refuse Debug.
        IsDebugStopped = true;

        SolutionKind = BuildKind.Run;
      }

      /// <summary>
      /// Downgrades the requested kind to Run when it can't be honoured. Example: SolutionKind
      /// Debug, code has debug controls, Rhino has a main window but no editor is visible, so the
      /// result is Run.
      /// </summary>
      protected override BuildKind GetBuildKind(Code code)
      {
        var kind = SolutionKind;

        if (BuildKind.Debug == kind)
        {
          var isDebugAllowed = !IsDebugStopped
                               && code.HasDebugControls;

          // When Rhino has a main window, Debug also needs a visible editor; with a zero handle
          // this check is skipped.
          if (RhinoApp.MainWindowHandle() != IntPtr.Zero)
          {
            isDebugAllowed &= ScriptEditor.HasVisibleEditor;
          }

          kind = isDebugAllowed ? BuildKind.Debug : BuildKind.Run;
        }

        // Profile falls back to Run when the code has no profiler; a downgraded Debug is already
        // Run and passes through unchanged.
        if (BuildKind.Profile == kind)
        {
          kind = code.HasProfiler ? BuildKind.Profile : BuildKind.Run;
        }

        return kind;
      }

      /// <summary>
      /// Returns null when the document isn't the active one, so callers must accept a missing
      /// reporter.
      /// </summary>
      protected ScriptContextStatusResponder CreateProgressReporter(GH_Document document)
      {
        if (!IsDocumentOpen(document))
        {
          return null;
        }

        return new ScriptContextStatusResponder(m_owner);
      }

      /// <summary>
      /// Compares document IDs and returns false when Grasshopper has no active document.
      /// </summary>
      protected bool IsDocumentOpen(GH_Document document)
      {
        var activeDocID = Grasshopper.Instances.ActiveDocument?.DocumentID;
        var refDocID = document.DocumentID;

        if (activeDocID is null) return false;

        return activeDocID == refDocID;
      }

      private void ReBuildScriptFromDefault()
      {
        // When no default language resolves, nothing is rebuilt and the component only gets an
        // error message.
        if (GetDefaultLanguage() is { } language)
        {
          ReBuildScript(language);
        }
        else m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to determine language for script");
      }

      private void ReBuildScript(ILanguage language)
      {
        SetScript(language);

        // Only a supported language becomes the saved default, but the configs are saved in either
        // case before the rebuild.
        if (SupportedLanguages.Contains(language))
        {
          ScriptConfigs.Current.DefaultLanguage = language.Id;
        }
        
        ScriptConfigs.Save();

        ReBuild();
      }

      /// <summary>
      /// Replaces both parameter sets, optionally regenerates the signature, then stores the code
      /// and resets the owner's solve state.
      /// </summary>
      private void UpdateCode(Code code, bool updateSignature)
      {
        code.Inputs.Set(GetContextInputs());
        code.Outputs.Set(GetContextOutputs());

        if (updateSignature)
        {
          Script?.UpdateRunScriptSignature();
        }

        code.Store();

        m_owner.ResetSolveState();
      }

      private ScriptParamSet GetContextInputs()
      {
        var inputs = new ScriptParamSet(ConvertDirection.Incoming);
        // The short-circuit keeps GetInstanceInfo from being called when there is no script.
        var hasInstance = HasScript && Script.GetInstanceInfo().HasInstance;

        // add public input parameters
        foreach (var p in m_owner.Params.Input.OfType<ScriptVariableParam>())
        {
          var newIn = p.CreateScriptParam();

          // Visible inputs are auto-declared only outside instance mode.
          newIn.AutoDeclare = !hasInstance;

          inputs.Add(newIn);
        }

        // Document, environment and project-server arguments are added unless the script is C# in
        // instance mode; a non-C# script gets them in either mode.
        if (!(hasInstance && LanguageSpec.CSharp.Matches(Script.LanguageSpec)))
        {
          inputs.Add(Grasshopper1Script.DocumentParam);
          inputs.Add(Grasshopper1Script.EnvironParam);

          foreach (var param in RhinoCode.ProjectServers.GetArguments(Script.LanguageSpec))
          {
            // Each project-server argument is wrapped as an auto-declared param under its own
            // name.
            var newParam = new RhinoCodePlatform.GH.ScriptParam(param, param.Name)
              { AutoDeclare = true };
            inputs.Add(newParam);
          }
        }

        return inputs;
      }

      /// <summary>
      /// Outputs follow the same AutoDeclare rule as inputs but never receive the document,
      /// environment or server extras.
      /// </summary>
      private ScriptParamSet GetContextOutputs()
      {
        var outputs = new ScriptParamSet(ConvertDirection.Outgoing);

        var hasInstance = HasScript && Script.GetInstanceInfo().HasInstance;

        // add public output parameters
        foreach (var p in m_owner.Params.Output.OfType<ScriptVariableParam>())
        {
          var newIn = p.CreateScriptParam();
          newIn.AutoDeclare = !hasInstance;

          outputs.Add(newIn);
        }

        return outputs;
      }
      #endregion

      #region IO implementation

      /// <summary>
      /// Event handler that expires the owner's display with a redraw; both arguments are ignored.
      /// </summary>
      private void Document_LocationChanged(object _1, EventArgs _2)
      {
        m_owner.OnDisplayExpired(redraw: true);
      }

      /// <summary>
      /// The script is written under the key "Script" only when present; editor bounds are written
      /// in either case, and the method always returns true.
      /// </summary>
      public virtual bool Write(GH_IWriter writer)
      {
        if (HasScript)
        {
          writer.SetScript(nameof(Script), Script);
        }

        WriteEditorBounds(writer);

        return true;
      }

      public virtual bool Read(GH_IReader reader)
      {
        var script = new Grasshopper1Script();

        // try first: 'Script', fallback if needed: 'PersistentScript'
        if (reader.TryGetScript(nameof(Script), ref script) ||
            reader.TryGetScript("PersistentScript", ref script))
        {
          // When code already exists, only the text is copied across and the method returns early,
          // so editor bounds are not read on this path.
          if (TryGetCode(out var code))
          {
            // just set text without to trigger language init
            Script.Text = script.Text;
            code.Text.Set(script.Text);

            return true;
          }
          else
          {
            // Otherwise languages for the stored spec are started before the script is assigned.
            InitLanguages(script.LanguageSpec);

            Script = script;
          }
        }

        // Reached when no script entry was found, or after a fresh script was installed.
        ReadEditorBounds(reader);

        return true;
      }
      #endregion

      #region Editor bounds

      private void WriteEditorBounds(GH_IWriter writer)
      {
        // Bounds are saved only when they differ from the editor default, as a System.Drawing
        // rectangle in a "ScriptEditor" chunk.
        if (TryGetBoundsState(out var bounds))
        {
          var chunk = writer.CreateChunk("ScriptEditor");
          var rect = new Drawing.Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);

          chunk.SetDrawingRectangle("StartBounds", rect);
        }
      }

      private void ReadEditorBounds(GH_IReader reader)
      {
        if (reader.FindChunk("ScriptEditor") is { } chunk)
        {
          var rect = chunk.GetDrawingRectangle("StartBounds");

          // Converts back to an Eto rectangle; the restored value only seeds StartBounds.
          var bounds = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
          ScriptEditor.StartBounds = bounds;
        }
      }

      /// <summary>
      /// Live editor bounds take priority over StartBounds; a result equal to DefaultBounds means
      /// there is nothing to save, so it is reset to default and false is returned.
      /// </summary>
      private bool TryGetBoundsState(out Rectangle bounds)
      {
        bounds = HasEditor
          ? ScriptEditor.GetBounds()
          : ScriptEditor.StartBounds;

        if (bounds == ScriptEditor.DefaultBounds)
        {
          bounds = default;

          return false;
        }

        return true;
      }
      #endregion

      #region Commands

      /// <summary>
      /// Shared base for the commands that rewrite script text into instance form; each is disabled
      /// while the editor is executing.
      /// </summary>
      private abstract class BaseScriptInstanceCommand : ScriptContextCommand<ScriptContext, Grasshopper1Script>
      {
        protected BaseScriptInstanceCommand(string id, ScriptContext context, string iconId)
          : base(id, context, iconId) { }

        public override void OnStateChanged() => Enabled = !m_editor.IsExecuting;

        /// <summary>
        /// Asks Grasshopper1Script for a transformer for the current language, passing the owner's
        /// MarshInputs and the editor's space-indent setting; nothing changes when there is no code
        /// or no transformer is available.
        /// </summary>
        protected void Apply(bool addSolve, bool addPreview)
        {
          if (m_context.TryGetCode(out var code))
          {
            if (Grasshopper1Script.TryGetScriptInstanceTransformer(code.Language.Id, addSolve, addPreview, m_context.m_owner.MarshInputs, new FormatOptions() { IndentWithSpaces = m_editor.GetEditingOptions(code.Language.Id).WhiteSpaceIndent }, out var transformer, out var transformOptions))
            {
              code.Text.Transform(transformer, transformOptions);
            }
          }
        }
      }

      private sealed class AddScriptInstanceCommand : BaseScriptInstanceCommand
      {
        public static string ID { get; } = "gh1Editor.addScriptInstance";

        public AddScriptInstanceCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Convert To GH_ScriptInstance (GH_Component SDK Mode)";
          Description = "Convert script to an implementation of GH_ScriptInstance that behaves like a grasshopper component";
        }

        /// <summary>
        /// The base state (not executing) is combined with &amp;=, so the command is enabled only
        /// for an existing script that isn't yet an instance.
        /// </summary>
        public override void OnStateChanged()
        {
          base.OnStateChanged();

          if (m_context.Script is { } script)
          {
            Enabled &= !script.GetInstanceInfo().HasInstance;

            return;
          }

          Enabled = false;
        }

        public override Task OnExecute(CommandArgs args)
        {
          if (m_context.Script is { } script)
          {
            // Input marshalling is switched off on both the owner and the script before Apply
            // runs.
            m_context.m_owner.m_marshInputs = false;
            script.MarshInputs = false;

            Apply(addSolve: false, addPreview: false);
          }

          return Task.CompletedTask;
        }
      }

      private sealed class AddSolveCommand : BaseScriptInstanceCommand
      {
        public static string ID { get; } = "gh1Editor.addSolveMethods";

        public AddSolveCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Add SolveInstance Overrides";
          Description = "Click to insert before/after override methods";
        }

        /// <summary>
        /// Enabled only for an instance script that has no solve overrides yet, and only while the
        /// editor isn't executing.
        /// </summary>
        public override void OnStateChanged()
        {
          base.OnStateChanged();

          if (m_context.Script is { } script)
          {
            var info = script.GetInstanceInfo();
            var hasInstance = info.HasInstance;

            Enabled &= hasInstance && !info.HasSolveOverrides;
          }
          else Enabled = false;
        }

        public override Task OnExecute(CommandArgs args)
        {
          Apply(addSolve: true, addPreview: false);

          return Task.CompletedTask;
        }
      }

      private sealed class AddPreviewCommand : BaseScriptInstanceCommand
      {
        public static string ID { get; } = "gh1Editor.addPreviewMethods";

        public AddPreviewCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Add Preview Overrides";
          Description = "Click to insert preview override methods";
        }

        /// <summary>
        /// Enabled only for an instance script that has no preview overrides yet, and only while
        /// the editor isn't executing.
        /// </summary>
        public override void OnStateChanged()
        {
          base.OnStateChanged();

          if (m_context.Script is { } script)
          {
            var info = script.GetInstanceInfo();
            var hasInstance = info.HasInstance;

            Enabled &= hasInstance && !info.HasPreviewOverrides;
          }
          else Enabled = false;
        }

        public override Task OnExecute(CommandArgs args)
        {
          Apply(addSolve: false, addPreview: true);

          return Task.CompletedTask;
        }
      }

      private sealed class ApplyTemplateCommand : ScriptContextCommand<ScriptContext, Grasshopper1Script>
      {
        public static string ID { get; } = "gh1Editor.applyTemplate";

        /// <summary>
        /// One pick-list entry per template; executing it replaces the script through the context's
        /// ApplyTemplate.
        /// </summary>
        private sealed class ASTC : CodeEditorCommand
        {
          private readonly ScriptContext _context;
          private readonly SourceCode _template;

          public ASTC(ScriptContext context, SourceCode template)
            : base("gh1Editor.applySpecificTemplate", context.ScriptEditor.CodeEditor, template.LanguageSpec)
          {
            _context = context;
            _template = template;
            Title = _template.Title;
            Description = $"Replace current script with \"{_template.Title}\" template";
          }

          public override Task OnExecute(CommandArgs args)
          {
            _context.ApplyTemplate(_template);

            return Task.CompletedTask;
          }
        }

        public ApplyTemplateCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Apply Template";
          Description = "Replace current script with selected template";
        }

        public override void OnStateChanged() => Enabled = !m_editor.IsExecuting;

        /// <summary>
        /// Offers only templates whose language spec matches the current script; nothing is shown
        /// when none match or no editor is visible.
        /// </summary>
        public override async Task OnExecute(CommandArgs args)
        {
          if (m_context.HasVisibleEditor)
          {
            var spec = m_context.Script.LanguageSpec;
            var templates = TemplatesLibrary.Where(t => spec.Matches(t.LanguageSpec));

            if (templates.Any())
            {
              await m_context.ScriptEditor.CodeEditor.PromptPickCommandAsync(
                templates.Select(t => new ASTC(m_context, t)));
            }
          }
        }
      }

      private sealed class CloseOnSaveCommand : ScriptContextCommand<ScriptContext, Grasshopper1Script>
      {
        public static string ID { get; } = "gh1Editor.closeOnSave";

        public CloseOnSaveCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Close Editor On Save";
          Description = "Close editor when changes to script are saved";

          // The highlight mirrors the stored option at construction and after every options
          // change.
          Highlighted = ScriptConfigs.Current.CloseEditorOnSave;
        }

        public override void OnOptionsChanged()
        {
          base.OnOptionsChanged();

          Highlighted = ScriptConfigs.Current.CloseEditorOnSave;
        }

        public override Task OnExecute(CommandArgs args)
        {
          if (m_context.HasVisibleEditor)
          {
            // Toggles the saved option, persists it, then signals an editor options change.
            ScriptConfigs.Current.CloseEditorOnSave = !ScriptConfigs.Current.CloseEditorOnSave;
            ScriptConfigs.Save();

            TriggerEditorOptionsChanged();
          }

          return Task.CompletedTask;
        }
      }

      private sealed class OpenConsoleOnEditCommand : ScriptContextCommand<ScriptContext, Grasshopper1Script>
      {
        public static string ID { get; } = "gh1Editor.openConsoleOnEdit";

        public OpenConsoleOnEditCommand(ScriptContext context)
          : base(ID, context, ID)
        {
          Title = "Show Terminal Tray On Open";
          Description = "Open terminal tray when editor is opened";

          Highlighted = ScriptConfigs.Current.OpenConsoleOnEdit;
        }

        public override void OnOptionsChanged()
        {
          base.OnOptionsChanged();

          Highlighted = ScriptConfigs.Current.OpenConsoleOnEdit;
        }

        public override Task OnExecute(CommandArgs args)
        {
          if (m_context.HasVisibleEditor)
          {
            // Toggles the saved option, persists it, then signals an editor options change.
            ScriptConfigs.Current.OpenConsoleOnEdit = !ScriptConfigs.Current.OpenConsoleOnEdit;
            ScriptConfigs.Save();

            TriggerEditorOptionsChanged();
          }

          return Task.CompletedTask;
        }
      }

      /// <summary>
      /// Menu titled "Grasshopper". Refresh clears and rebuilds the items on every call, so
      /// repeated refreshes don't duplicate entries, in a fixed order: the instance commands, then
      /// templates, then the two option toggles.
      /// </summary>
      private sealed class EditorMenu : RhinoCodeEditor.CodeEditorDashboard.Menu
      {
        private readonly EditorControls _controls;

        public EditorMenu(EditorControls controls)
        {
          _controls = controls;

          MenuItem.Text = "Grasshopper";
        }

        public override void Refresh(Theme theme)
        {
          this.MenuItem.Items.Clear();

          this.MenuItem.Items.Add(_controls.AddScriptInstance.CreateMenuItem());
          this.MenuItem.Items.Add(_controls.AddSolve.CreateMenuItem());
          this.MenuItem.Items.Add(_controls.AddPreview.CreateMenuItem());
          this.MenuItem.Items.Add(new SeparatorMenuItem());
          this.MenuItem.Items.Add(_controls.ApplyTemplate.CreateMenuItem());
          this.MenuItem.Items.Add(new SeparatorMenuItem());
          this.MenuItem.Items.Add(_controls.CloseOnSave.CreateMenuItem());
          this.MenuItem.Items.Add(_controls.OpenConsoleOnEdit.CreateMenuItem());
        }
      }

      private sealed partial class EditorDashboard : Dashboard
      {
        private readonly EditorControls _controls;

        public EditorDashboard(EditorControls controls)
        {
          _controls = controls;
        }
      }
      #endregion
    }
    #endregion
  }
}
