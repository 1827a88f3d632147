using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Commands;
using Xunit;

namespace CodeEditor.Tests
{
  // The editor's jobs through its own commands on a shown editor (headless platform).
  [Collection("editor windows")]
  public class EditorJobTests : IDisposable
  {
    readonly string m_folder = Path.Combine(Path.GetTempPath(), "editor-jobs-" + Guid.NewGuid().ToString("N"));

    public EditorJobTests() => Directory.CreateDirectory(m_folder);

    public void Dispose() => Directory.Delete(m_folder, true);

    Uri WriteFile(string name, string text)
    {
      var path = Path.Combine(m_folder, name);
      File.WriteAllText(path, text);
      return new Uri(path);
    }

    // A template makes a new code of its language with the template's text, with a storage that is not stored yet: it can be edited and saved.
    [Fact]
    public void NewCodeFromTemplate()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var template = new Template("// template\n") { Title = "Template", LanguageSpec = LanguageSpec.CSharp };

      EditorTests.Window(editor).ActiveCommands.Execute(new CodeNewOfTemplateCommand(template, string.Empty, string.Empty)).Wait(TimeSpan.FromSeconds(30));

      Assert.Equal("// template\n", (string)editor.ActiveCode.Text);
      Assert.True(LanguageSpec.CSharp.Matches(editor.ActiveCode.Language.Id));
      Assert.True(editor.ActiveCode.HasStorage);
      Assert.Equal(StorageStatus.None, editor.ActiveCode.StoredStatus);
      Assert.True(EditorTests.Window(editor).ActiveCommands.Find("editor.saveCodeAs").Enabled);
    }

    // A file from a folder opens, is edited, and the save command writes the edit to the file.
    [Fact]
    public void OpenEditAndSaveAFile()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);
      var uri = WriteFile("Script.cs", "int a = 1;\n");

      CodeOpenTargetCodeCommand.Open(rce, new CodeOpenArgs(new StorageEntry(uri))).Wait(TimeSpan.FromSeconds(30));
      var code = editor.ActiveCode;
      Assert.Equal(uri, code.Uri);
      code.Text.Set("int a = 2;\n");
      Assert.Equal(StorageStatus.Modified, code.StoredStatus);

      rce.ActiveCommands.Execute<CodeSaveCommand>().Wait(TimeSpan.FromSeconds(30));

      Assert.Equal("int a = 2;\n", File.ReadAllText(uri.LocalPath));
      Assert.Equal(StorageStatus.Stored, code.StoredStatus);
    }

    // The open command asks the editor's file site (over the editor window) for a file; headless, the file
    // dialog reads the file's name from the command line.
    [Fact]
    public void OpenCommandOpensTheFileTypedThroughTheFileSite()
    {
      RhinoCodeEto.Activate();
      using var editor = EditorTests.Open();
      editor.Show();
      var uri = WriteFile("Script.cs", "int a = 1;\n");
      var stdin = Console.In;
      Console.SetIn(new StringReader(uri.LocalPath + "\n"));
      try
      {
        EditorTests.Window(editor).ActiveCommands.Execute<CodeOpenCommand>().Wait(TimeSpan.FromSeconds(30));
      }
      finally
      {
        Console.SetIn(stdin);
      }

      Assert.Equal(uri, editor.ActiveCode.Uri);
      Assert.Equal("int a = 1;\n", (string)editor.ActiveCode.Text);
    }

    // Opening a code refreshes the editor's state by itself: the commands that need a code or a recent code turn on.
    [Fact]
    public void OpeningACodeEnablesTheCommandsItsStateAllows()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);

      CodeOpenTargetCodeCommand.Open(rce, new CodeOpenArgs(new StorageEntry(WriteFile("Script.cs", "int a = 1;\n")))).Wait(TimeSpan.FromSeconds(30));

      Assert.True(rce.ActiveCommands.Find("editor.runCode").Enabled);
      Assert.True(rce.ActiveCommands.Find("editor.openRecentCode").Enabled);
    }

    // A run whose build fails records the build's errors on the code; the diagnostics tray lists each with its line.
    [Fact]
    public void FailedBuildListsItsErrorsInTheDiagnosticsTray()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);
      CodeOpenTargetCodeCommand.Open(rce, new CodeOpenArgs(new StorageEntry(WriteFile("Broken.cs", "using System;\nint a = 1\nConsole.WriteLine(b);\n")))).Wait(TimeSpan.FromSeconds(30));

      Assert.True(rce.ActiveCommands.Execute("editor.runCode").Wait(TimeSpan.FromSeconds(120)));

      var errors = editor.ActiveCode.Diagnostics.Where(d => d.Severity == Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity.Error).ToArray();
      Assert.Equal(new[] { ("CS1002", 2), ("CS0103", 3) }, errors.Select(d => (d.Id, d.Reference.Position.LineNumber)).OrderBy(e => e.Item2));
      Assert.Equal("Diagnostics (" + editor.ActiveCode.Diagnostics.Count() + ")", rce.Console.Diagnostics.Title);
    }

    // A replace in a code is recorded in that code's history: the code's undo turns on and puts the text back.
    [Fact]
    public void ReplaceAllIsUndoneThroughTheCodesUndo()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);
      CodeOpenTargetCodeCommand.Open(rce, new CodeOpenArgs(new StorageEntry(WriteFile("Script.cs", "int a = 1;\n")))).Wait(TimeSpan.FromSeconds(30));
      // The terms as the search tray hands them on when they are typed into its boxes.
      Assert.True(rce.ActiveState.ActiveSearchCriteria.TryWithSearch("1", "2", out var criteria));
      rce.ActiveState.SetSearchCriteria(criteria);

      Assert.True(rce.ActiveCommands.Execute("editor.replaceAll").Wait(TimeSpan.FromSeconds(30)));
      Assert.Equal("int a = 2;\n", (string)editor.ActiveCode.Text);
      Assert.True(rce.ActiveCommands.Find("editor.undoLastCodeAction").Enabled);

      Assert.True(rce.ActiveCommands.Execute("editor.undoLastCodeAction").Wait(TimeSpan.FromSeconds(30)));
      Assert.Equal("int a = 1;\n", (string)editor.ActiveCode.Text);
      Assert.False(rce.ActiveCommands.Find("editor.undoLastCodeAction").Enabled);
    }

    // The help tray's match-case toggle makes its search match the term's case; toggled again, case is ignored.
    [Fact]
    public void HelpMatchCaseToggleSetsTheHelpSearchFilter()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);
      bool passes(string name) =>
        rce.ActiveState.ActiveHelpSearchCriteria.TryWithSearch("Point", out var criteria) && criteria.ToEditorLibraryFilter().Criteria.Passes(name);

      rce.ActiveCommands.Execute("editor.toggleHelpMatchCase").Wait(TimeSpan.FromSeconds(30));
      Assert.True(rce.ActiveCommands.Find("editor.toggleHelpMatchCase").Highlighted);
      Assert.True(passes("Point3d"));
      Assert.False(passes("point3d"));

      rce.ActiveCommands.Execute("editor.toggleHelpMatchCase").Wait(TimeSpan.FromSeconds(30));
      Assert.True(passes("point3d"));
    }

    // The browser tray toggles on and off through its command.
    [Fact]
    public void ToggleBrowserTray()
    {
      using var editor = EditorTests.Open();
      editor.Show();
      var rce = EditorTests.Window(editor);
      var shown = rce.ActiveOptions.ShowBrowser;

      rce.ActiveCommands.Execute<BrowserToggleCommand>().Wait(TimeSpan.FromSeconds(30));
      Assert.Equal(!shown, rce.ActiveOptions.ShowBrowser);
      rce.ActiveCommands.Execute<BrowserToggleCommand>().Wait(TimeSpan.FromSeconds(30));
      Assert.Equal(shown, rce.ActiveOptions.ShowBrowser);
    }

    // The options dialog opens (and, headless, returns at once) through its command.
    [Fact]
    public void OpenOptionsDialog()
    {
      using var editor = EditorTests.Open();
      editor.Show();

      Assert.True(EditorTests.Window(editor).ActiveCommands.Execute<OpenEditorOptionsCommand>().Wait(TimeSpan.FromSeconds(30)));
    }
  }
}
