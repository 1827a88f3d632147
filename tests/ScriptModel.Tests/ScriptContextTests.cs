/*
 * Drives a ScriptContext for C# scripts through a minimal script object and opens its editor on
 * the headless platform. A solve follows a fixed order: TryBeginExec opens a run group and exec
 * context, PrepareStreams readies its streams, the input x is set, and the code is fetched and
 * executed. The output y and the captured text are then read, and EndExec closes the group. The
 * editor test reaches the editor's internal object by reflection to run its runCode and
 * closeEditor commands. A last test checks how a null text is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EtoHeadless;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Themes;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.Themes;
using RhinoRoslyn;
using Xunit;

namespace ScriptModel.Tests
{
  // The script context of part 016 driving a C# script (part 007's language) for a script object, and
  // the script editor it opens, on the headless platform.
  public class ScriptContextTests
  {
    /// <summary>
    /// Only gives the editor a platform identity and debug controls; it has no references, and
    /// pause and resume do nothing.
    /// </summary>
    sealed class TestPlatform : Rhino.Runtime.Code.Platform.Platform
    {
      public override IEnumerable<CompileReference> References => Enumerable.Empty<CompileReference>();
      public override Rhino.Runtime.Code.Platform.PlatformIdentity Id { get; } = new("Test", "Test", string.Empty, "test", "test", new Version(1, 0));
      public override Rhino.Runtime.Code.Execution.Debugging.IDebugControls CreateDebugControls() => new Rhino.Runtime.Code.Execution.Debugging.DebugControls();
      public override void Pause(Rhino.Runtime.Code.Platform.PauseContext context) { }
      public override void Resume() { }
    }

    /// <summary>
    /// One shared instance: the editor asks for debug controls by this instance's Id, and the
    /// editor test registers this same instance.
    /// </summary>
    static readonly TestPlatform s_platform = new();

    public sealed class CSharpScript : Script
    {
      public CSharpScript() { LanguageSpec = LanguageSpec.CSharp; }
    }

    /// <summary>
    /// Passes null for the last two base arguments and names the test platform's identity for debug
    /// controls.
    /// </summary>
    sealed class Editor : ScriptEditor
    {
      public Editor(IScriptObject owner) : base(Guid.NewGuid(), owner, null, null) { }
      protected override Rhino.Runtime.Code.Platform.PlatformIdentity GetDebugControlsPlatform() => s_platform.Id;
    }

    /// <summary>
    /// Every build is a Run, and each group factory just wraps the code, and the context when
    /// given, in the stock group. Code, object and language changes are ignored, so the only setup
    /// is the params added in OnCodeCreated.
    /// </summary>
    sealed class Context : ScriptContext<CSharpScript>
    {
      public Context(IScriptObject owner) : base(owner, new Editor(owner)) { }
      protected override BuildKind GetBuildKind(Code code) => BuildKind.Run;
      protected override RunGroup CreateRunGroup(Code code) => new RunGroup(code);
      protected override DebugGroup CreateDebugGroup(Code code) => new DebugGroup(code);
      protected override ProfileGroup CreateProfileGroup(Code code) => new ProfileGroup(code);
      protected override RunGroup CreateRunGroup(Code code, RunContext context) => new RunGroup(code, context);
      protected override DebugGroup CreateDebugGroup(Code code, DebugContext context) => new DebugGroup(code, context);
      protected override ProfileGroup CreateProfileGroup(Code code, ProfileContext context) => new ProfileGroup(code, context);
      // The object's params become the code's, as a script component declares them.
      protected override void OnCodeCreated(Code code)
      {
        // These names must match what ReCompute sets and reads and the script text's variables x
        // and y.
        code.Inputs.Add(new Param("x", typeof(int)));
        code.Outputs.Add(new Param("y", typeof(int)));
      }
      protected override void OnCodeChanged(Code code) { }
      protected override void OnCodeChanged(Code code, IEnumerable<ScriptParamSpec> inputs = null, IEnumerable<ScriptParamSpec> outputs = null) { }
      protected override void OnScriptObjectChanged(Code code) { }
      protected override void InitLanguages(LanguageQueryResponder responder, LanguageSpec languageSpec) { }
      protected override void InitLanguages(LanguageSpec languageSpec) { }
      protected override Task InitLanguagesAsync(LanguageQueryResponder responder, LanguageSpec languageSpec) => Task.CompletedTask;
      protected override Task InitLanguagesAsync(LanguageSpec languageSpec) => Task.CompletedTask;
    }

    // A script object as a node-editor component plays it: a solve runs the script once on its
    // input through the context, inside the run group of the solve.
    sealed class ScriptObject : IScriptObject
    {
      public Context Context { get; }
      public int X { get; set; }
      public object Y { get; private set; }
      public string Output { get; private set; }
      public List<string> Errors { get; } = new List<string>();

      public ScriptObject(string text)
      {
        Context = new Context(this);
        Context.SetText(text);
      }

      /// <summary>
      /// All work runs synchronously and a completed task is returned. When TryBeginExec refuses,
      /// nothing runs and Y and Output keep their previous values.
      /// </summary>
      public Task ReCompute(BuildKind kind)
      {
        if (Context.TryBeginExec(new ContextIdentity("solve"), out var group, out var context, out _))
        {
          Context.PrepareStreams(context);
          context.Inputs.Set("x", X);
          // The results of TryGetCode and TryExecCode are not checked here; the tests judge the
          // run by Errors, Y and Output instead.
          Context.TryGetCode(out var code);
          Context.TryExecCode(code, context, out var output, out _);
          Output = output;
          Y = context.Outputs.Get("y");
          // The output is read before EndExec closes the group and its context.
          Context.EndExec(group, context);
        }
        return Task.CompletedTask;
      }

      public Task ReCompute() => ReCompute(BuildKind.Run);
      public Task ReBuild() => Task.CompletedTask;
      public Task ReBuild(BuildKind kind) => Task.CompletedTask;
      /// <summary>
      /// Each diagnosis is flattened into its messages, so HasErrors and the tests' Assert.Empty
      /// see every reported message.
      /// </summary>
      public void AddError(Diagnosis diagnosis) => Errors.AddRange(diagnosis.Select(d => d.Message));
      public void AddError(BuildContext context, Diagnosis diagnosis) => AddError(diagnosis);
      public void AddError(BuildContext context, Exception exception) => Errors.Add(exception.Message);
      public Guid Id { get; } = Guid.NewGuid();
      public Uri Base { get; } = new Uri("rhinocode:///grasshopper/test/");
      public string Name { get; set; } = "Script";
      public string NickName { get; set; } = "Script";
      public string Description { get; set; }
      public LanguageSpec LanguageSpec { get; set; } = LanguageSpec.CSharp;
      public string Text { get; set; }
      public Uri Uri => Base;
      public bool MarshInputs { get; set; }
      public bool MarshOutputs { get; set; }
      public bool MarshGuids { get; set; }
      /// <summary>
      /// The object declares no params of its own; the code gets its params from OnCodeCreated.
      /// </summary>
      public IEnumerable<IScriptParameter> Inputs => Enumerable.Empty<IScriptParameter>();
      public IEnumerable<IScriptParameter> Outputs => Enumerable.Empty<IScriptParameter>();
      public IEnumerable<ILanguageLibrary> SharedLibraries => Enumerable.Empty<ILanguageLibrary>();
      public bool ShowProgress(float progress, string message) => true;
      public bool HasExternScript { get; set; }
      public bool CaptureScript { get; set; }
      public bool CaptureOutput { get; set; }
      public bool HasScript => Context.HasScript;
      public bool HasErrors => Errors.Count > 0;
      public bool TryGetCode(out Code code) => Context.TryGetCode(out code);
      public void ParamsApply() { }
      public void ParamsCollect() { }
      public void RecordScriptState(string name) { }
      public void Expire() { }
      public void ReDraw() { }
      public Eto.Drawing.Rectangle GetBounds() => new Eto.Drawing.Rectangle(700, 300, 100, 60);
      public void Modify() { }
      public void Save() { }
    }

    /// <summary>
    /// Registers the C# language once per process. The Contains check keeps a second run of this
    /// constructor's logic from registering it again.
    /// </summary>
    static ScriptContextTests()
    {
      if (!RhinoCode.Languages.Contains<TelteRaCSharp>())
        RhinoCode.Languages.Register(new TelteRaCSharp());
    }

    [Fact]
    public void ContextRunsTheScriptOnItsInputsThroughTheRunGroup()
    {
      // With X = 20 the script sets y = 20 * 2 + 1 = 41 and writes "x is 20" to the console.
      var obj = new ScriptObject("using System;\nConsole.WriteLine($\"x is {x}\");\ny = x * 2 + 1;\n") { X = 20 };

      obj.ReCompute(BuildKind.Run).Wait();

      Assert.Empty(obj.Errors);
      // Y holds a boxed int, so it equals the int 41 only if the script's output is an int.
      Assert.Equal(41, obj.Y);
      // With no editor open the output is kept by the context and handed back.
      Assert.Equal("x is 20", obj.Output.Trim());
    }

    [Fact]
    public void EditorOpensForTheScriptItsRunCommandWritesIntoTheTerminalAndItsCloseCommandHidesIt()
    {
      // An editor needs the headless platform, a theme and the registered test platform. ??= and
      // Contains keep anything a previous test already set up.
      HeadlessPlatform.Initialize();
      ThemeRegistry.ActiveTheme ??= new Rhino3DTheme();
      if (!RhinoCode.Platforms.Contains(s_platform))
        RhinoCode.Platforms.Register(s_platform);
      // X = 21 prints y=43 while the output y is set to 0, so only the console text shows that the
      // editor's run happened.
      var obj = new ScriptObject("using System;\nConsole.Write($\"y={x * 2 + 1}\");\ny = 0;\n") { X = 21 };
      obj.ReCompute(BuildKind.Run).Wait();
      // Kept bounds place the editor (the headless platform has no screens to place it beside the object).
      obj.Context.ScriptEditor.StartBounds = new Eto.Drawing.Rectangle(100, 100, 550, 600);

      // Opens the editor with no parent window and invariant cultures; it must succeed and be
      // visible.
      Assert.True(obj.Context.BeginEdit(null, CultureInfo.InvariantCulture, CultureInfo.InvariantCulture));
      try
      {
        Assert.True(obj.Context.HasVisibleEditor);
        var editor = obj.Context.ScriptEditor.CodeEditor;
        // The internal editor object is reachable only through the private m_rce field, so the
        // test depends on that field's name.
        var rce = (RCE)typeof(RhinoCodeEditor.CodeEditor).GetField("m_rce", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
        // The editor works on the context script's own Code object, not on a separate one.
        Assert.Same(obj.Context.Script.GetCode(), editor.ActiveCode);

        var run = rce.ActiveCommands.Find("editor.runCode");
        Assert.True(run.HasBoundCommand);
        // The command's wait is capped at 60 seconds and its result is not checked; the terminal
        // poll below decides.
        rce.ActiveCommands.Execute(run).Wait(TimeSpan.FromSeconds(60));

        string terminal() => rce.Console.Terminal.Children.OfType<RhinoCodeEditor.Controls.Terminal>().Single().Text;
        // Polls the single terminal every 20 ms for up to 30 seconds, since the text may arrive
        // after the command task ends.
        var until = DateTime.Now.AddSeconds(30);
        while (!terminal().Contains("y=43") && DateTime.Now < until)
          Thread.Sleep(20);
        Assert.Contains("y=43", terminal());
        // What went to the editor's terminal is not also kept as the object's output.
        Assert.DoesNotContain("y=43", obj.Output);

        // The bound close command closes the editor (hidden, to be shown again); an edited script closes without the
        // save prompt.
        editor.ActiveCode.Text.Set((string)editor.ActiveCode.Text + "\n");
        // Closing an edited text must not block on a save prompt. The close only hides the editor,
        // so an editor still exists until EndEdit.
        rce.ActiveCommands.Execute("editor.closeEditor").Wait(TimeSpan.FromSeconds(60));
        Assert.False(obj.Context.HasVisibleEditor);
      }
      finally
      {
        // EndEdit runs in finally so the editor is ended even when an assertion fails; afterwards
        // the context has no editor at all.
        Assert.True(obj.Context.EndEdit());
      }
      Assert.False(obj.Context.HasEditor);
    }

    [Fact]
    public void SetTextStoresNullAsEmpty()
    {
      var obj = new ScriptObject("y = x;");
      obj.ReCompute(BuildKind.Run).Wait();

      // A null text must be stored as the empty string, both in the script and as read back by
      // GetText.
      obj.Context.SetText(null);

      Assert.Equal(string.Empty, obj.Context.Script.Text);
      Assert.Equal(string.Empty, obj.Context.GetText());
    }
  }
}
