using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor;
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Panels.Browsers;
using Xunit;

namespace Host.Tests
{
  // The start program, started once for all the tests (it loads its plug-ins once).
  static class StartProgram
  {
    // The languages' start questions (IronPython's on a fresh home) are answered Yes, as a user answers them on the command line.
    static StartProgram()
    {
      Program.Start();
      var stdin = Console.In;
      Console.SetIn(new StringReader("Yes\nYes\n"));
      RhinoCode.Languages.WaitStatusComplete(LanguageSpec.Any, null);
      Console.SetIn(stdin);
    }

    public static void Once() { }
  }

  // The script editors of the start program (TestCustomScriptEditor's, a component's, one a host opens with its file
  // site), their commands run as the menus run them; a file dialog reads its answer from the command line.
  public class ScriptEditorTests : IDisposable
  {
    static ScriptEditorTests()
    {
      StartProgram.Once();
    }

    readonly string m_folder = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));

    public ScriptEditorTests() => Directory.CreateDirectory(m_folder);

    public void Dispose() => Directory.Delete(m_folder, true);

    // Runs the action with the lines typed on the command line.
    static void Typing(string lines, Action action)
    {
      var stdin = Console.In;
      Console.SetIn(new StringReader(lines));
      try
      {
        action();
      }
      finally
      {
        Console.SetIn(stdin);
      }
    }

    static void Execute(RCE rce, string id, string lines) =>
      Typing(lines, () => Assert.True(rce.ActiveCommands.Execute(id).Wait(TimeSpan.FromSeconds(60))));

    static RCE OpenTestEditor()
    {
      Typing(string.Empty, () => Program.RunCommand("TestCustomScriptEditor"));
      return Application.Instance.Windows.OfType<RCE>().Last();
    }

    [Fact]
    public void OpenOpensTheFileTyped()
    {
      var rce = OpenTestEditor();
      var path = Path.Combine(m_folder, "notes.txt");
      File.WriteAllText(path, "some notes\n");

      Execute(rce, "editor.openCode", path + "\n");

      Assert.Equal(new Uri(path), rce.ActiveState.ActiveCode.Code.Uri);
      Assert.Equal("some notes\n", (string)rce.ActiveState.ActiveCode.Code.Text);
    }

    // An editor opened with its file site, as a host opens it.
    static RCE OpenEditorWithFileSite()
    {
      var editor = new CodeEditor(new CodeEditorOptions { StorageSite = RhinoCode.StorageSites.LocalSite<Form>() });
      editor.Show();
      return (RCE)typeof(CodeEditor).GetField("m_rce", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
    }

    // Save As asks the editor's file site (as a host gives it) where: the code is written to the file typed and kept there.
    [Fact]
    public void SaveAsStoresTheCodeInTheFileTypedThroughTheEditorsSite()
    {
      var rce = OpenEditorWithFileSite();
      var path = Path.Combine(m_folder, "Old.cs");
      File.WriteAllText(path, "// a script\n");
      Execute(rce, "editor.openCode", path + "\n");
      var code = rce.ActiveState.ActiveCode.Code;
      code.Text.Set("// an edited script\n");
      var copy = Path.Combine(m_folder, "New.cs");

      Execute(rce, "editor.saveCodeAs", copy + "\n");

      Assert.Equal("// an edited script\n", File.ReadAllText(copy));
      Assert.Equal(new Uri(copy), code.Uri);
    }

    [Fact]
    public void ChangeExplorerDirectoryExploresTheFolderTyped()
    {
      var rce = OpenTestEditor();

      Execute(rce, "editor.explorerChangeDir", m_folder + "\n");

      Assert.Equal(new Uri(m_folder).LocalPath.TrimEnd('/'), rce.ActiveState.ExplorerDirectory.LocalPath.TrimEnd('/'));
    }

    // The change of folder is an editor action: Undo goes back to the folder explored before, Redo to the one typed.
    [Fact]
    public void UndoAndRedoTheExplorersChangeOfFolder()
    {
      var rce = OpenTestEditor();
      var before = rce.ActiveState.ExplorerDirectory;
      Execute(rce, "editor.explorerChangeDir", m_folder + "\n");

      Execute(rce, "editor.undoLastAction", string.Empty);
      Assert.Equal(before, rce.ActiveState.ExplorerDirectory);

      Execute(rce, "editor.redoLastAction", string.Empty);
      Assert.Equal(new Uri(m_folder).LocalPath.TrimEnd('/'), rce.ActiveState.ExplorerDirectory.LocalPath.TrimEnd('/'));
    }

    [Fact]
    public void ExportScriptWritesTheComponentsScriptToTheFileTyped()
    {
      var path = Path.Combine(m_folder, "Exported.cs");
      Typing("C# Script\n\n\n", () => Program.RunCommand("NodeSolve"));

      Typing("Export Script\n" + path + "\n", () => Program.RunCommand("NodeMenu"));

      Assert.Contains("RunScript", File.ReadAllText(path));
    }

    // The picker lists the languages and templates; the one picked (clicked) closes it and makes a new code.
    [Fact]
    public void NewMakesACodeOfTheLanguagePicked()
    {
      var rce = OpenTestEditor();

      PickFrom(rce, "editor.newCode", "New C#");

      Until(() => rce.ActiveState.ActiveCode is not null);
      Assert.True(LanguageSpec.CSharp.Matches(rce.ActiveState.ActiveCode.Code.Language.Id));
    }

    // A new code is not stored yet, so it can be edited and saved: Save As writes it, as edited, to the file typed.
    [Fact]
    public void SaveAsWritesANewCodeToTheFileTyped()
    {
      var rce = OpenEditorWithFileSite();
      PickFrom(rce, "editor.newCode", "New C#");
      Until(() => rce.ActiveState.ActiveCode is not null);
      var code = rce.ActiveState.ActiveCode.Code;
      Assert.False(rce.ActiveState.ActiveCode.ReadOnly);
      code.Text.Set("// a new script\n");
      var path = Path.Combine(m_folder, "New.cs");

      Execute(rce, "editor.saveCodeAs", path + "\n");

      Assert.Equal("// a new script\n", File.ReadAllText(path));
      Assert.Equal(new Uri(path), code.Uri);
    }

    // Shown, the help tray lists the help libraries; a library opened lists what the term typed matches, and the match-case
    // toggle keeps only what matches the term's case.
    [Fact]
    public void HelpTrayListsTheHelpLibrariesAndTheMatchCaseToggleFiltersThem()
    {
      SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
      var rce = OpenTestEditor();
      var path = Path.Combine(m_folder, "Script.cs");
      File.WriteAllText(path, "// a script\n");
      Execute(rce, "editor.openCode", path + "\n");

      Execute(rce, "rhinocode.editor.showHelpTray", string.Empty);
      var tree = TreeOf(rce.Browser.Help);
      Until(() => tree.Enabled && tree.DataStore is TreeGridItem { Children.Count: > 0 });
      var library = ((TreeGridItem)tree.DataStore).Children.Cast<TreeGridItem>().First(i => (string)i.Values[1] == "RhinoCommon");

      var box = rce.Browser.Help.SearchBox;
      box.Text = "geometry";
      ((TextControl.ICallback)((Eto.ICallbackSource)box).Callback).OnTextChanged(box, EventArgs.Empty);
      Until(() => rce.ActiveState.ActiveHelpSearchCriteria.SearchTerm == "geometry");
      library.Expanded = true;
      ((TreeGridView.ICallback)((Eto.ICallbackSource)tree).Callback).OnExpanded(tree, new TreeGridViewItemEventArgs(library));
      Until(() => Titles(library).Contains("Rhino.Geometry"));
      Assert.Contains("Rhino.Geometry", Titles(library));

      Execute(rce, "editor.toggleHelpMatchCase", string.Empty);
      Until(() => !Titles(library).Contains("Rhino.Geometry"));
      Assert.DoesNotContain("Rhino.Geometry", Titles(library));
    }

    static string[] Titles(TreeGridItem item) => item.Children.Cast<TreeGridItem>().Select(c => c.Values[1] as string).ToArray();

    [Fact]
    public void OpenRecentReopensTheFilePicked()
    {
      var rce = OpenTestEditor();
      var a = Path.Combine(m_folder, "a.txt");
      var b = Path.Combine(m_folder, "b.txt");
      File.WriteAllText(a, "a\n");
      File.WriteAllText(b, "b\n");
      Execute(rce, "editor.openCode", a + "\n");
      Execute(rce, "editor.openCode", b + "\n");

      PickFrom(rce, "editor.openRecentCode", "a.txt @ " + new Uri(a));

      Until(() => rce.ActiveState.ActiveCode.Code.Uri == new Uri(a));
      Assert.Equal(new Uri(a), rce.ActiveState.ActiveCode.Code.Uri);
    }

    // Waits (up to 30 s) for what the editor does in the background, running the host's UI loop meanwhile as the start
    // program does: a picked command waiting for its language, a tray listing its library.
    static void Until(Func<bool> done)
    {
      var until = DateTime.Now.AddSeconds(30);
      Program.RunUntil(Task.Run(() =>
      {
        while (!done() && DateTime.Now < until)
          Thread.Sleep(20);
      }));
    }

    // Runs the command on the UI loop, as a menu does, and clicks the item of the picker it opens that has the title: the
    // picker closes and the command ends once the item's own command has run.
    static void PickFrom(RCE rce, string id, string title)
    {
      SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
      var command = rce.ActiveCommands.Execute(id);
      var item = Application.Instance.Windows.OfType<RhinoCodeEditor.Editor.Dialogs.Prompt>().Last()
        .Children.OfType<CommandPromptItem>().First(i => i.Title == title);
      ((Control.ICallback)((Eto.ICallbackSource)item).Callback).OnMouseUp(item, new MouseEventArgs(MouseButtons.Primary, Keys.None, default));
      Program.RunUntil(Task.WhenAny(command, Task.Delay(TimeSpan.FromSeconds(30))));
      Assert.True(command.IsCompleted);
    }

    // The items given their own .py3 and .py2 addresses show with the rest.
    [Fact]
    public void TemplatesAndExamplesShowTheItemsOfTheirOwnAddresses()
    {
      var rce = OpenTestEditor();

      Assert.Equal(new[] { "EMPTY.py", "README", "Template A", "Template B", "Template B" }, Titles(rce.Browser.Templates));
      Assert.Equal(new[] { "Example A", "Example B", "Example C", "README" }, Titles(rce.Browser.Examples));
    }

    [Fact]
    public void OpenProjectOpensTheProjectFileTyped()
    {
      var rce = OpenTestEditor();
      File.WriteAllText(Path.Combine(m_folder, "hello.py"), "print('hi')");
      var rhc = Path.Combine(m_folder, "Old.rhc");
      File.WriteAllText(rhc, "<RhinoScriptCompilerProject><Plugin><PluginName>Old Tools</PluginName><SemanticVersion>1.2.3</SemanticVersion></Plugin>" +
        "<Commands><Command><Path>hello.py</Path><Name>Say Hello</Name></Command></Commands></RhinoScriptCompilerProject>");

      Execute(rce, "editor.projectOpen", rhc + "\n");

      Assert.Equal("Old Tools", rce.ActiveState.ActiveProject.Project.Identity.Name);
    }

    // Select All (on the text clicked into) then a case transform change the text of a Markdown code being edited.
    [Fact]
    public void SelectAllThenUpperCaseTransformsTheCodesText()
    {
      var rce = OpenTestEditor();
      var path = Path.Combine(m_folder, "notes.md");
      File.WriteAllText(path, "# Some notes\n");
      Execute(rce, "editor.openCode", path + "\n");
      Execute(rce, "editor.showMarkdownEditor", string.Empty);
      var area = rce.Children.OfType<TextArea>().First(a => a.Text == "# Some notes\n");
      area.Focus();

      Execute(rce, "editor.selectAll", string.Empty);
      Execute(rce, "editor.transformSelectedToUpper", string.Empty);

      Assert.Equal("# SOME NOTES\n", (string)rce.ActiveState.ActiveCode.Code.Text);
    }

    static TreeGridView TreeOf(BaseBrowserTreeTray tray) =>
      (TreeGridView)typeof(BaseBrowserTreeTray).GetField("m_treeControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tray);

    // The code editor control the editing area shows for the active code.
    static Ed.Eto.Ed CodeEditor(RCE rce) => (Ed.Eto.Ed)rce.Codes.Editors.ActiveEditContext.Control;

    // Opens a C# file with the text in the editor.
    RCE OpenCSharp(string text)
    {
      var rce = OpenTestEditor();
      var path = Path.Combine(m_folder, "Sums.cs");
      File.WriteAllText(path, text);
      Execute(rce, "editor.openCode", path + "\n");
      return rce;
    }

    // The C# code shows in the code editor control; what is typed there goes into the code, which Save writes to its file.
    [Fact]
    public void AnEditInTheCodeEditorIsSavedToTheCSharpFile()
    {
      var rce = OpenCSharp("// sums\n");
      var editor = CodeEditor(rce);
      Assert.Equal("// sums\n", editor.Text);

      editor.Text = "// sums of two\n";
      Execute(rce, "editor.saveCode", string.Empty);

      Assert.Equal("// sums of two\n", File.ReadAllText(rce.ActiveState.ActiveCode.Code.Uri.LocalPath));
    }

    // Select All (the code editor has the focus once it is ready) then a case transform change the C# code's text.
    [Fact]
    public void SelectAllThenUpperCaseTransformsTheCSharpCodesText()
    {
      var rce = OpenCSharp("// sums\n");

      Execute(rce, "editor.selectAll", string.Empty);
      Execute(rce, "editor.transformSelectedToUpper", string.Empty);

      Assert.Equal("// SUMS\n", (string)rce.ActiveState.ActiveCode.Code.Text);
    }

    // The line and column go into the command's prompt, and Enter takes them.
    [Fact]
    public void GoToLineMovesTheCodeEditorsCursor()
    {
      var rce = OpenCSharp("// sums\nvar a = 1;\nvar b = 2;\n");

      EnterInto(rce, "editor.gotoCodeLine", "3:5");

      Assert.Equal("// sums\nvar a = 1;\n".Length + 4, CodeEditor(rce).CaretIndex);
    }

    // Running a code that does not compile marks the error in the code editor.
    [Fact]
    public void ACompileErrorIsMarkedOnItsLineInTheCodeEditor()
    {
      var rce = OpenCSharp("// sums\nint a = 1\n");

      SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
      Program.RunUntil(Task.WhenAny(rce.ActiveCommands.Execute("editor.runCode"), Task.Delay(TimeSpan.FromSeconds(30))));

      Assert.Contains(CodeEditor(rce).Diagnostics, d => d.StartLine == 2 && d.Severity == "Error");
    }

    // Typing "Math." in the code editor (on the UI loop) lists Math's members.
    [Fact]
    public void TypingMathDotListsSqrt()
    {
      var rce = OpenCSharp("using System;\nclass Sums\n{\n  double Root(double x) => \n}\n");
      var editor = CodeEditor(rce);
      SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());

      editor.Text = "using System;\nclass Sums\n{\n  double Root(double x) => Math.\n}\n";

      Program.RunUntil(Task.WhenAny(editor.CompletionList, Task.Delay(TimeSpan.FromSeconds(30))));
      Assert.True(editor.CompletionList.IsCompleted);
      Assert.Contains("Sqrt", editor.CompletionList.Result);
    }

    // Runs the command on the UI loop, as a menu does, types the value into the prompt it opens and presses Enter: the prompt
    // closes and the command ends.
    static void EnterInto(RCE rce, string id, string value)
    {
      SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
      var command = rce.ActiveCommands.Execute(id);
      var input = Application.Instance.Windows.OfType<RhinoCodeEditor.Editor.Dialogs.Prompt>().Last().Children.OfType<TextBox>().First();
      input.Text = value;
      ((Control.ICallback)((Eto.ICallbackSource)input).Callback).OnKeyDown(input, new KeyEventArgs(Keys.Enter, KeyEventType.KeyDown));
      Program.RunUntil(Task.WhenAny(command, Task.Delay(TimeSpan.FromSeconds(30))));
      Assert.True(command.IsCompleted);
    }

    static string[] Titles(BaseBrowserTreeTray tray)
    {
      var tree = TreeOf(tray);
      Until(() => tree.DataStore is not null);
      return ((TreeGridItem)tree.DataStore).Children.Select(c => (c.GetType().GetProperty("Code")?.GetValue(c) as ICode)?.Title).OrderBy(t => t, StringComparer.Ordinal).ToArray();
    }
  }
}
