using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Logger.Controls;

namespace RhinoCodeEditor.Logger
{
  /// <summary>
  /// The log window's layout, its one instance and its commands (copy, save, clear).
  /// </summary>
  partial class RCL
  {
    #region Fields

    static RCL s_instance;

    readonly Command m_copyContentsCommand;
    readonly Command m_saveContentsCommand;
    readonly Command m_clearContentsCommand;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the window's title.
    /// </summary>
    public static new string Title => "Rhino Code Log";

    /// <summary>
    /// Gets the console showing the log content.
    /// </summary>
    public LogConsole Console { get; } = new LogConsole();

    #endregion

    #region Constructors

    RCL()
    {
      s_instance = this;
      base.Title = Title;
      ClientSize = new Size(700, 500);

      m_copyContentsCommand = new Command((s, e) => Console.CopyContents()) { MenuText = "Copy" };
      m_clearContentsCommand = new Command((s, e) => Console.ClearContents()) { MenuText = "Clear" };
      m_saveContentsCommand = new Command(OnSaveContents) { MenuText = "Save" };

      Content = new TableLayout(
        new TableRow(new TableCell(Console, true)) { ScaleHeight = true },
        new TableRow(new StackLayout
        {
          Orientation = Orientation.Horizontal,
          Spacing = 5,
          Padding = 5,
          Items = { new Button { Command = m_copyContentsCommand }, new Button { Command = m_saveContentsCommand }, new Button { Command = m_clearContentsCommand } }
        }));

      Closed += (s, e) => s_instance = null;
      UpdateTheme();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens the log window and writes the content to it.
    /// </summary>
    public static void Open(Window owner, string content)
    {
      Open(owner);
      s_instance.Console.Write(content);
    }

    void OnSaveContents(object sender, EventArgs e)
    {
      using (var dialog = new SaveFileDialog { Title = Title })
      {
        dialog.Filters.Add(new FileFilter("Text", ".txt", ".log"));
        if (dialog.ShowDialog(this) == DialogResult.Ok && !string.IsNullOrEmpty(dialog.FileName))
          Console.SaveContents(dialog.FileName);
      }
    }

    #endregion
  }
}
