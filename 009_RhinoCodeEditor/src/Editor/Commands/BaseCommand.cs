using Rhino.Runtime.Code.Projects;
using Rhino.UI;
using RhinoCodeEditor.Themes;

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

  /// <summary>
  /// Opens an item as a code of the editor: an item already open is activated, any other is made
  /// into a code (see GetCode) and opened. Errors are thrown to the caller.
  /// </summary>
  public static void OpenItem(RCE rce, ICode item, AddOptions options = null)
  {
    if (rce.ActiveState.FindCode(item) is { } open)
    {
      rce.ActiveState.ActivateCode(open.Code.Id);
      return;
    }

    OpenCode(rce, CreateCode(item), options);
  }

  /// <summary>
  /// Adds the code to the editor; a code of a self-editing language opens in its language's own
  /// editor instead.
  /// </summary>
  public static void OpenCode(RCE rce, Code code, AddOptions options = null)
  {
    if (code.Language.Capabilities.EditorKind == EditorKind.SelfEditing)
      code.Edit<Control>(rce.ActiveOptions.GetEditorOptions(), rce.ActiveOptions.GetEditorTheme());
    else
      rce.ActiveState.AddCode(code, options ?? AddOptions.Default);
  }

  public static void OpenProject(RCE rce, IProject project) => rce.ActiveState.OpenProject(project);

  /// <summary>
  /// The code of an item once its language is ready, or null (the error is logged and shown).
  /// </summary>
  public static async Task<Code> GetCode(RCE rce, ICode item)
  {
    await rce.WaitLanguageReadyAsync(item);
    try
    {
      return CreateCode(item);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error creating code | {ex}");
      rce.NotifyError(L("Error opening script"));
      return null;
    }
  }

  /// <summary>
  /// Asks the site for a storage to open; false when the user cancels.
  /// </summary>
  public static bool TryLoadCode(RCE rce, IStorageSite site, out ICode code)
  {
    using (var context = site.Open(rce, ThemeRegistry.StorageSiteTheme))
      code = context.Load(L("Open Script")) is { } storage ? new StorageEntry(storage.Uri) : null;
    return code is not null;
  }

  /// <summary>
  /// A code is itself, a template makes its code, any other item is loaded from its uri in the
  /// language its uri names.
  /// </summary>
  static Code CreateCode(ICode item)
  {
    switch (item)
    {
      case Code code:
        return code;
      case Template template:
        return template.CreateCode();
      case ProjectCode projectCode:
        return projectCode.CreateCode();
      default:
        var language = RhinoCode.Languages.QueryLatest(item.LanguageSpec) ?? throw new CodeLanguageNotFoundException(item.LanguageSpec);
        var storage = RhinoCode.StorageSites.CreateStorage(item.Uri) ?? throw new StorageException($"Can not open {item.Uri}");
        var created = language.CreateCode();
        created.Load(storage);
        return created;
    }
  }

  protected static string LocalizeString(string english, int contextId) =>
    Localization.LocalizeString(english, contextId);

  protected static string L(string english) => LOC.STR(english);
}
