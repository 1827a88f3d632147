/*
 * Exposes the active workspace's window, a control board the host hands in, and theme notices as
 * one style change. The window is stored in the workspace and triggers through TriggerWorkspace.
 * The control board lives only in this object, so it starts null and triggers through Trigger.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor
{
  /// <summary>
  /// The style of the editor's active workspace: its saved window and the control board the host
  /// hands in. Theme changes come from the theme registry.
  /// </summary>
  internal sealed class RCEStyle : WorkspaceProperty<StyleScope, IStyleChange>, IStyle
  {
    /// <summary>
    /// Constants taken from Theme; changing them there changes them here.
    /// </summary>
    public const int LayoutSpacing = Theme.LayoutSpacing;
    public const int LayoutPadding = Theme.LayoutPadding;
    public const int MinItemHeight = Theme.TrayHeight;

    /// <summary>
    /// A new window opens at the theme's minimum size.
    /// </summary>
    public static WorkspaceStyle DefaultStyle { get; } = new WorkspaceStyle
    {
      Window = new WorkspaceEditorWindow(Point.Empty, Theme.WindowMinimumSize)
    };

    private readonly StyleChange _change = new StyleChange();
    private IControlBoard _controlBoard;

    public RCEStyle(RCE rce, Workspace workspace) : base(workspace)
    {
      // Starts with scope Any before any setter runs.
      _change.SetScope(StyleScope.Any);
    }

    public override IStyleChange CurrentChange => _change;

    public WorkspaceEditorWindow Window
    {
      get => m_workspace.Style.Window;
      set
      {
        m_workspace.Style.Window = value;
        _change.SetScope(StyleScope.Window);
        TriggerWorkspace();
      }
    }

    public IControlBoard ControlBoard
    {
      get => _controlBoard;
      set
      {
        _controlBoard = value;
        _change.SetScope(StyleScope.ControlBoard);
        Trigger();
      }
    }

    /// <summary>
    /// Stores nothing; it only marks the Theme flag and triggers.
    /// </summary>
    public void TriggerThemeChange()
    {
      _change.SetScope(StyleScope.Theme);
      Trigger();
    }

    private sealed class StyleChange : PropertyChange<StyleScope>, IStyleChange
    {
      public override StyleScope Scope { get; protected set; }

      public bool ThemeChanged => Scope.HasFlag(StyleScope.Theme);

      public bool WindowChanged => Scope.HasFlag(StyleScope.Window);

      public bool ControlBoardChanged => Scope.HasFlag(StyleScope.ControlBoard);

      /// <summary>
      /// Flags build up until Reset, so one change may report the window, the control board and the
      /// theme at once.
      /// </summary>
      public override void SetScope(StyleScope scope) => Scope |= scope;

      public override void Reset()
      {
        base.Reset();
        Scope = StyleScope.None;
      }
    }
  }
}
