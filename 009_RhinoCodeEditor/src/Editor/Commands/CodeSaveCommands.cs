using Rhino.UI;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Saves the active script where it is stored (asking the launch storage site where, when it was
/// never stored). Hosts bind this id to save through their own documents.
/// </summary>
[CommandId("editor.saveCode", Keys.S, true, true)]
internal sealed class CodeSaveCommand : BaseSaveCodeCommand
{
    public CodeSaveCommand()
    {
        Title = Localization.LocalizeString("Save Script", 234);
    }

    public override Task ExecuteWith(RCE rce)
    {
        if (rce.ActiveState.ActiveCode is { } stateCode)
            SaveCode(rce, stateCode);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Saves the active script to a new place the launch storage site asks for.
/// </summary>
[CommandId("editor.saveCodeAs", Keys.S | Keys.Shift, true, true)]
internal sealed class CodeSaveAsCommand : BaseSaveCodeCommand
{
    public CodeSaveAsCommand()
    {
        Title = Localization.LocalizeString("Save Script As", 232);
    }

    public override Task ExecuteWith(RCE rce)
    {
        if (rce.ActiveState.ActiveCode is { } stateCode)
            SaveCode(rce, stateCode, saveAs: true);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Saves every open script that has changes since it was stored.
/// </summary>
[CommandId("editor.saveAllCodes", Keys.None, true, true)]
internal sealed class CodeSaveAllCommand : BaseSaveCodeCommand
{
    public CodeSaveAllCommand()
    {
        Title = Localization.LocalizeString("Save All Scripts", 239);
    }

    public override Task ExecuteWith(RCE rce)
    {
        foreach (var stateCode in rce.ActiveState.Codes.Where(c => c.Code.StoredStatus != StorageStatus.Stored).ToArray())
            SaveCode(rce, stateCode);
        return Task.CompletedTask;
    }
}
