/*
 * Opens a script editor window filled with sample scripts held in memory. RunCommand activates the
 * code platforms and builds a CodeEditor with three libraries: an editable explorer library, and
 * read-only templates and examples libraries. It then shows the templates view and the editor, and
 * returns success. The nested CustomScript is one extra template whose generated code has fixed
 * text that cannot be edited.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using Eto.Forms;
using Eto.Drawing;

using RhinoCodePlatform.Rhino3D;
using RhinoCodeEditor;

namespace RhinoCodePlugin.Commands.Tests
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestCustomScriptEditorCommand : Command
  {
    public TestCustomScriptEditorCommand()
    {
      // Rhino only creates one instance of each command class defined in a
      // plug-in, so it is safe to store a refence in a static property.
      Instance = this;
    }

    ///<summary>The only instance of this command.</summary>
    public static TestCustomScriptEditorCommand Instance { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "TestCustomScriptEditor";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Activation runs before the editor and any of its source entries are created.
      Code.RhinoCode.Platforms.Activate();

      // The fixed Guid gives this editor a stable identity. The wildcard spec admits every
      // language.
      var codeEditor = new CodeEditor(options: new CodeEditorOptions() {
          Id = new Guid("B449339C-28DB-421E-8C44-284BFCA72D6D"),
          LanguageSpec = "*.*.*",
          ShowBrowser = true,
          MinimizeOnExecute = true
      }) {
        // Each library's URI is built relative to Code.RhinoCode.Base. Only the explorer library
        // is left writable. The templates and examples libraries pass isReadOnly: true.
        ExplorerLibrary = new Rhino.Runtime.Code.Execution.SourceLibrary(new Uri(Code.RhinoCode.Base, "testExplorer")) {
          new Rhino.Runtime.Code.Execution.SourceCode("Script B.py", "#! python\nimport os\n\nprint(os)\nprint(42)")
        },
        TemplatesLibrary = new Rhino.Runtime.Code.Execution.SourceLibrary(new Uri(Code.RhinoCode.Base, "testTemplates"), isReadOnly: true) {
          new Rhino.Runtime.Code.Execution.SourceCode("*.*.markdown", "README", "# Templates\n"),
          new Rhino.Runtime.Code.Execution.SourceCode("Template A", "#! python2\nimport os\n\nprint(os)"),
          new Rhino.Runtime.Code.Execution.SourceCode("Template B", "import os\n\nprint(os)", new Uri(new Uri(Code.RhinoCode.Base, "python"),
          "Examples/ExampleB.py3")),
          new Rhino.Runtime.Code.Execution.SourceCode("Template B", "import os\n\nprint(os)",
            new Uri(new Uri(Code.RhinoCode.Base, "python"), "Examples/Example C.py2")), new CustomScript()
        },
        ExamplesLibrary = new Rhino.Runtime.Code.Execution.SourceLibrary(new Uri(Code.RhinoCode.Base, "testExamples"), isReadOnly: true) {
          new Rhino.Runtime.Code.Execution.SourceCode("*.*.markdown", "README", "# Examples\n"),
          new Rhino.Runtime.Code.Execution.SourceCode("Example A", "#! python2\nimport os\n\nprint(os)"),
          new Rhino.Runtime.Code.Execution.SourceCode("Example B", "import os\n\nprint(os)", new Uri(new Uri(Code.RhinoCode.Base, "python"),
          "Examples/ExampleB.py3")),
          new Rhino.Runtime.Code.Execution.SourceCode("Example C", "import os\n\nprint(os)",
            new Uri(new Uri(Code.RhinoCode.Base, "python"), "Examples/Example C.py2"))
        }
      };

      // Templates are requested before Show is called.
      codeEditor.ShowTemplates();
      codeEditor.Show();

      return Result.Success;
    }

    /// <summary>
    /// Template entry titled EMPTY.py. Every Code object it creates is locked to fixed text.
    /// </summary>
    class CustomScript : Rhino.Runtime.Code.Execution.SourceCode
    {
      public override Rhino.Runtime.Code.Code CreateCode()
      {
        var code = base.CreateCode();

        // The base code is created first, then its text is set and marked read-only, so users
        // cannot type into it.
        code.Text.Set("EMPTY", true);
        code.Text.IsReadOnly = true;

        return code;
      }

      public CustomScript()
      {
        // Title is assigned before SetLanguageSpec is called, so that call runs with the title
        // already in place.
        Title = "EMPTY.py";

        SetLanguageSpec();
      }
    }

  }
}
