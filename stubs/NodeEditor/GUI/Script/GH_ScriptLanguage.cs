// Stands in for the node editor's Grasshopper.GUI.Script.GH_ScriptLanguage: the languages of the script editor.
namespace Grasshopper.GUI.Script
{
  public enum GH_ScriptLanguage
  {
    NotSpecified = 0,
    CSharp = 1,
    CS = CSharp,
    VisualBasic = 2,
    QuasiMsVisualBasic = VisualBasic,
  }
}
