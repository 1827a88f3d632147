using System;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;

using RhinoCodeEditor.Logger.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Logger
{
  /// <summary>
  /// Defines the main window for the Code Editor console.
  /// </summary>
  partial class RCL : RhinoCodeEditor.Forms.BaseForm
  {
    #region Properties

    /// <summary>
    /// Gets the command associated with copying log content to the 
    /// current clipboard.
    /// </summary>
    public Command CopyContentsCommand => m_copyContentsCommand;

    /// <summary>
    /// Gets the command associated with saving log content to disk.
    /// </summary>
    public Command SaveContentsCommand => m_saveContentsCommand;

    /// <summary>
    /// Gets the command associated with clearing the log content.
    /// </summary>
    public Command ClearContentsCommand => m_clearContentsCommand;

    #endregion

    #region Methods

    /// <inheritdoc/>
    public override void UpdateTheme()
    {
      // Console may be null before the layout is built. In that case the call does nothing.
      Console?.UpdateTheme();
    }

    /// <summary>
    /// Opens the Rhino Code Logger.
    /// </summary>
    public static void Open(Window owner)
    {
      // There is only one log window at a time. Repeated calls bring the existing window forward.
      if (!(s_instance is RCL screen))
      {
        screen = new RCL();
        // The owner is set only when the window is created.
        screen.Owner = owner;
        screen.Show();
      }

      screen.BringToFront();
    }

    /// <summary>
    /// Triggered from <see cref="RhinoCodeEditor.Editor.RCE"/> to update theme on open Console.
    /// </summary>
    public static void ChangeTheme(Theme theme)
    {
      // The theme argument is not used. The console re-reads the current theme itself.
      if (s_instance is RCL cons)
        cons.UpdateTheme();
    }

    #endregion

    #region Commands

    /// <summary>
    /// A command that simply shows the Rhino Code Log form.
    /// </summary>
    class LogConsoleCommand : RhinoCodeEditor.Commands.BaseCommand
    {
      /// <summary>
      /// The same title serves as both the command's name and its label.
      /// </summary>
      public LogConsoleCommand() : base(nameof(LogConsoleCommand),
        RCL.Title, RCL.Title, "Opens the Rhino Code Log screen.",
        Resources.Icons.ConsoleIcon32, Resources.Icons.ConsoleIcon24)
      { }
    }

    #endregion
  }
}
