using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class SaveAllCodesCommand : BaseCommand
{
  public SaveAllCodesCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnCommandExecute(CodeEditor rce)
  {
    foreach (var code in rce.Codes)
    {
      if (code.StoredStatus > Rhino.Runtime.Code.Code.StorageStatus.Actual)
      {
        if (!code.Storage.IsReadOnly)
        {
          code.Store();
        }
      }

      // Save runs once for every open code, including codes that were not stored.
      ScriptObject.Save();
    }

    // Recomputes once, after all codes have been handled.
    ScriptObject.ReCompute(Rhino.Runtime.Code.Execution.BuildKind.Release);
  }
}
