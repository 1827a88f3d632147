// Stands in for the node editor's Grasshopper.GUI.Script.IGH_ScriptEditor: the window a script editor library supplies.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Script
{
  public interface IGH_ScriptEditor
  {
    void Initialize(GH_ScriptEditor editor, GH_ScriptLanguage language, IGH_DocumentObject owner);
    Point CurrentPosition { get; }
    void SetCurrentPosition(Point position);
    void RegisterAssemblies(List<GH_CustomReference> customReferences = null);
    void AddButton(GH_ScriptEditorButton button);
    void SetSourceCode(GH_CodeBlocks code);
    Task<GH_CodeBlocks> GetSourceCodeAsync();
    void AppendSourceCode(List<string> code);
    void FocusOnSource();
    void CenterFormOnCursor(bool limitToScreen);
    Eto.Forms.Window Owner { get; set; }
    bool Visible { get; set; }
    void Show();
    void Show(object owner);
    void Close();
    event Action SourceCodeChanged;
    event Action EditorClosed;
  }
}
