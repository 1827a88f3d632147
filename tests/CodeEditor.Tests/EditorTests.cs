using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using EtoHeadless;
using Rhino.Runtime.Code;
using RhinoCodeEditor;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Themes;
using RhinoCodePlatform.Themes;
using RhinoRoslyn;
using Xunit;

namespace CodeEditor.Tests
{
  // The editor as hosts open it (the public CodeEditor entry) on the headless platform.
  [Collection("editor windows")]
  public class EditorTests
  {
    // The host that runs the codes (part 001 registers the real one).
    sealed class TestPlatform : Rhino.Runtime.Code.Platform.Platform
    {
      public override System.Collections.Generic.IEnumerable<Rhino.Runtime.Code.Execution.CompileReference> References => Enumerable.Empty<Rhino.Runtime.Code.Execution.CompileReference>();
      public override Rhino.Runtime.Code.Platform.PlatformIdentity Id { get; } = new("Test", "Test", string.Empty, "test", "test", new Version(1, 0));
      public override Rhino.Runtime.Code.Execution.Debugging.IDebugControls CreateDebugControls() => new Rhino.Runtime.Code.Execution.Debugging.DebugControls();
      public override void Pause(Rhino.Runtime.Code.Platform.PauseContext context) { }
      public override void Resume() { }
    }

    static readonly TestPlatform s_platform = new();
    static readonly TelteRaCSharp s_csharp = new();

    internal static RCE Window(RhinoCodeEditor.CodeEditor editor) =>
      (RCE)typeof(RhinoCodeEditor.CodeEditor).GetField("m_rce", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);

    /// <summary>A new editor on the headless platform, with the theme, the test platform and the C# language registered.</summary>
    internal static RhinoCodeEditor.CodeEditor Open()
    {
      HeadlessPlatform.Initialize();
      ThemeRegistry.ActiveTheme ??= new Rhino3DTheme();
      if (!RhinoCode.Languages.Contains<TelteRaCSharp>())
        RhinoCode.Languages.Register(s_csharp);
      if (!RhinoCode.Platforms.Contains(s_platform))
        RhinoCode.Platforms.Register(s_platform);
      return new RhinoCodeEditor.CodeEditor(new CodeEditorOptions { Title = "Test Editor", ShowConsole = true, DebugControlsPlatform = s_platform.Id });
    }

    static string TerminalText(RCE rce) =>
      rce.Console.Terminal.Children.OfType<RhinoCodeEditor.Controls.Terminal>().Single().Text;

    // A code added to a shown editor runs through the editor's run command in its language, and
    // what it writes lands in the console's terminal.
    [Fact]
    public void RunCommandWritesTheCodesOutputIntoTheTerminal()
    {
      using var editor = Open();
      var code = s_csharp.CreateCode();
      code.Text.Set("using System;\nConsole.Write(6 * 7);\n");
      editor.AddCode(code, true, false);
      editor.Show();

      var rce = Window(editor);
      Assert.Same(code, editor.ActiveCode);
      rce.ActiveCommands.Execute<CodeRunCommand>().Wait(TimeSpan.FromSeconds(60));

      var until = DateTime.Now.AddSeconds(30);
      while (!TerminalText(rce).Contains("42") && DateTime.Now < until)
        Thread.Sleep(20);
      Assert.Contains("42", TerminalText(rce));
    }
  }
}
