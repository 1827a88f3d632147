using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Base of the editor's commands. The registry attaches each command to its editor; executing the
/// command runs ExecuteWith on that editor, and the editor calls UpdateOptions and UpdateState when
/// a change covers the command's scopes. A bound command stands in for this one when it is set.
/// </summary>
abstract class BaseCommand : RhinoCodeEditor.Commands.BaseCommand
{
  public virtual OptionsScope OptionsScope { get; protected set; } = OptionsScope.None;

  public virtual StateScope StateScope { get; protected set; } = StateScope.None;

  /// <summary>
  /// The editor the registry attached this command to.
  /// </summary>
  public RCE Editor { get; internal set; }

  public BoundCommand BoundCommand { get; internal set; }

  public bool HasBoundCommand => BoundCommand is not null;

  /// <summary>
  /// When true the command runs its bound command itself, otherwise the bound command runs in its
  /// place.
  /// </summary>
  public virtual bool HandlesBoundCommand => false;

  public virtual void UpdateOptions(RCE rce)
  {
  }

  public virtual void UpdateState(RCE rce)
  {
  }

  public virtual Task ExecuteWith(RCE rce) => Task.CompletedTask;

  protected override async void OnExecuted(EventArgs e)
  {
    base.OnExecuted(e);

    if (Editor is not RCE rce || !Enabled)
      return;

    try
    {
      if (HasBoundCommand && !HandlesBoundCommand)
        await BoundCommand.ExecuteWithArgs(rce, new RhinoCodeEditor.Commands.CommandArgs());
      else
        await ExecuteWith(rce);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error executing command \"{ID}\" | {ex}");
      rce.NotifyError(ex.Message);
    }
  }

  protected static string LocalizeString(string english, int contextId) =>
    Localization.LocalizeString(english, contextId);

  protected static string L(string english) => LOC.STR(english);
}
