/*
 * Undo and redo commands over the editor's action history, plus two toggles for execution options.
 * Each undo or redo comes in two forms: one acts on the most recent action of any kind, and one
 * acts only on actions of the active script, matched by its code Id. UpdateState peeks the next
 * history entry to build the title and the enabled state, and ExecuteWith then applies it through
 * rce.Actions. The toggles flip a flag in ActiveOptions, while LaunchOptions decides whether they
 * are available at all.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.redoLastAction", Keys.None, true, false)]
sealed class RedoLastActionCommand : WithInitCommand
{
  /// <summary>
  /// Fallback title for when nothing is left to redo. s_titleEx takes the action's name, so an
  /// action named Paste gives "Redo Paste".
  /// </summary>
  static readonly string s_title = L("Redo");
  static readonly string s_titleEx = L("Redo {0}");

  public RedoLastActionCommand()
  {
    Title = s_title;
    Description = L("Redo last editor action");
  }

  /// <summary>
  /// The change kinds this command declares, combined as bit flags. ActionsChanged belongs here
  /// because the title and the enabled state come from the redo history.
  /// </summary>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.ActionsChanged |
    StateScope.PreviewChanged;

  public override Task ExecuteWith(RCE rce)
  {
    rce.Actions.RedoLast(rce);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Peeking does not consume the entry. ActionIdentity.None marks an empty redo history.
    var action = rce.Actions.PeekRedo();
    if (action != ActionIdentity.None)
    {
      Title = string.Format(s_titleEx, action.Name);
      Enabled = Enabled;
    }
    else
    {
      // With nothing to redo, the title carries the launch title instead and the command is
      // disabled. A LaunchOptions.Title of Editor gives "Redo (Editor)".
      Title = s_title + " (" + rce.LaunchOptions.Title + ")";
      Enabled = false;
    }
  }
}

[CommandId("editor.redoLastCodeAction", Keys.None, true, false)]
sealed class RedoLastCodeActionCommand : WithInitCommand
{
  static readonly string s_title = L("Redo");
  static readonly string s_desc = L("Redo last action");
  /// <summary>
  /// Takes the action name and the script title, so Paste in main.py gives "Redo Paste (main.py)".
  /// </summary>
  static readonly string s_titleEx = L("Redo {0} ({1})");
  static readonly string s_descEx = L("Redo last action for script ({0})");

  public RedoLastCodeActionCommand()
  {
    Title = s_title;
    Description = L("Redo last action");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.ActionsChanged |
    StateScope.PreviewChanged;

  public override Task ExecuteWith(RCE rce)
  {
    // With no active code document there is nothing to scope the redo to, so execution does
    // nothing.
    var code = rce.ActiveState.ActiveCode?.Code;
    if (code is not null)
      rce.Actions.RedoLast(rce, code.Id);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Checked before looking at the active script, so an empty overall redo history disables the
    // command even when the per-code branch below is skipped.
    Enabled = Enabled && rce.Actions.RedoCount > 0;

    var code = rce.ActiveState.ActiveCode?.Code;
    // When no code is active, the title and description keep whatever the previous update set.
    if (code is not null)
    {
      // Peeks only the actions recorded for this code Id, so redo entries belonging to other
      // scripts are ignored.
      var action = rce.Actions.PeekRedo(code.Id);
      if (action != ActionIdentity.None)
      {
        Title = string.Format(s_titleEx, action.Name, code.Title);
        Description = string.Format(s_descEx, code.Title);
        Enabled = Enabled;
      }
      else
      {
        Title = s_title;
        Description = s_desc;
        Enabled = false;
      }
    }
  }
}

[CommandId("editor.toggleMinimizeOnExec", Keys.None, true, true)]
sealed class ToggleMinimizeOnExecuteCommand : WithEditorReadyCommand
{
  public ToggleMinimizeOnExecuteCommand()
  {
    Title = L("Toggle Minimize Editor on Execute");
    Description = L("Enable or disable minimizing editor when running script " +
      "to allow interaction with main user interface");
  }

  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.EditorOptions;

  public override Task ExecuteWith(RCE rce)
  {
    // The flip goes to ActiveOptions. UpdateOptions then copies the new value into Highlighted so
    // the shown state follows it.
    rce.ActiveOptions.MinimizeOnExecute = !rce.ActiveOptions.MinimizeOnExecute;
    UpdateOptions(rce);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // LaunchOptions gates availability. When the launch disables minimizing, the command stays
    // disabled and its StateScope is cleared to None, so it no longer declares any state changes.
    Enabled = Enabled && rce.LaunchOptions.MinimizeOnExecute;
    if (!rce.LaunchOptions.MinimizeOnExecute)
      StateScope = StateScope.None;
  }

  public override void UpdateOptions(RCE rce)
  {
    Highlighted = rce.ActiveOptions.MinimizeOnExecute;
  }
}

[CommandId("editor.toggleRecordUndoOnExec", Keys.None, true, true)]
sealed class ToggleRecordUndoOnExecuteCommand : WithEditorReadyCommand
{
  public ToggleRecordUndoOnExecuteCommand()
  {
    Title = L("Toggle Record Undo on Execute");
    Description = L("Enable or disable recording undo operation " +
      "so changes made to document can be undone later.");
  }

  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.EditorOptions;

  public override Task ExecuteWith(RCE rce)
  {
    rce.ActiveOptions.RecordUndoOnExecute = !rce.ActiveOptions.RecordUndoOnExecute;
    UpdateOptions(rce);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Same gating as the minimize toggle, but on the RecordUndoOnExecute launch flag.
    Enabled = Enabled && rce.LaunchOptions.RecordUndoOnExecute;
    if (!rce.LaunchOptions.RecordUndoOnExecute)
      StateScope = StateScope.None;
  }

  public override void UpdateOptions(RCE rce)
  {
    Highlighted = rce.ActiveOptions.RecordUndoOnExecute;
  }
}

[CommandId("editor.undoLastAction", Keys.None, true, false)]
sealed class UndoLastActionCommand : WithInitCommand
{
  static readonly string s_title = L("Undo");
  static readonly string s_titleEx = L("Undo {0}");

  public UndoLastActionCommand()
  {
    Title = s_title;
    Description = L("Undo last editor action");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.ActionsChanged |
    StateScope.PreviewChanged;

  public override Task ExecuteWith(RCE rce)
  {
    rce.Actions.UndoLast(rce);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Same scheme as redo: the next undo entry is peeked without being popped, and None means the
    // undo history is empty.
    var action = rce.Actions.PeekUndo();
    if (action != ActionIdentity.None)
    {
      Title = string.Format(s_titleEx, action.Name);
      Enabled = Enabled;
    }
    else
    {
      Title = s_title + " (" + rce.LaunchOptions.Title + ")";
      Enabled = false;
    }
  }
}

[CommandId("editor.undoLastCodeAction", Keys.None, true, false)]
sealed class UndoLastCodeActionCommand : WithInitCommand
{
  static readonly string s_title = L("Undo");
  static readonly string s_desc = L("Undo last action");
  static readonly string s_titleEx = L("Undo {0} ({1})");
  static readonly string s_descEx = L("Undo last action for script ({0})");

  public UndoLastCodeActionCommand()
  {
    Title = s_title;
    Description = L("Undo last action");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.ActionsChanged |
    StateScope.PreviewChanged;

  public override Task ExecuteWith(RCE rce)
  {
    var code = rce.ActiveState.ActiveCode?.Code;
    if (code is not null)
      rce.Actions.UndoLast(rce, code.Id);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Unlike the per-code redo, there is no overall count check here. The enabled state comes only
    // from the per-code peek, and with no active code it stays as the base update left it.
    var code = rce.ActiveState.ActiveCode?.Code;
    if (code is not null)
    {
      var action = rce.Actions.PeekUndo(code.Id);
      if (action != ActionIdentity.None)
      {
        Title = string.Format(s_titleEx, action.Name, code.Title);
        Description = string.Format(s_descEx, code.Title);
        Enabled = Enabled;
      }
      else
      {
        Title = s_title;
        Description = s_desc;
        Enabled = false;
      }
    }
  }
}
