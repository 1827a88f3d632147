namespace RhinoWindows.CommonDialog
{
  /// <summary>
  /// Represents a common dialog box that displays available colors along with controls that enable the user to define custom colors.
  /// </summary>
  public class ColorDialog
  {
    /// <summary>
    /// Process-wide hook shared by every ColorDialog instance; once set, it replaces the built-in
    /// dialog for all callers.
    /// </summary>
    static ShowDialogFunction? _showDialogFunction = null;
    /// <summary>
    /// Set an optional custom ShowDialog function which will be called whenever this class's ShowDialog funcitons are called
    /// </summary>
    /// <param name="function">A function which has the same signature as this class's ShowDialog functions. It gets called at the beginning of the true ShowDialogs functions before any actual dialog is shown.</param>
    public static void SetDialogFuction(ShowDialogFunction function)
    {
      // A null argument is ignored, so a hook once installed can never be cleared through this
      // method.
      if (function != null)
        _showDialogFunction = function;
    }

    /// <summary>
    /// Runs a common dialog box with a default owner.
    /// </summary>
    /// <returns>false if the dialog was canceled, true if ok was clicked</returns>
    public bool ShowDialog()
    {
      return ShowDialog(null);
    }

    /// <summary>
    /// Runs a common dialog box with the specified owner.
    /// </summary>
    /// <param name="parentWindow">Any object that implements IWin32Window that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>false if the dialog was canceled, true if ok was clicked</returns>
    public bool ShowDialog(object? parentWindow)
    {
      if (_showDialogFunction != null)
      {
        // The hook takes the dialog by ref, so it may substitute another instance, but that
        // replacement is discarded here; only changes made to this instance's properties survive.
        ColorDialog dlg = this;
        // The hook fully replaces the built-in display: its result is returned as-is and no
        // default dialog is shown afterwards.
        return _showDialogFunction(ref dlg, parentWindow);
      }
      System.Windows.Forms.IWin32Window? owner = Forms.WindowsInterop.ObjectAsIWin32Window(parentWindow);
      // Falls back to the application main window when the given object cannot be used as a Win32
      // owner, including null.
      if (owner == null)
        owner = RhinoWinApp.MainWindow;

      var color = new Rhino.Display.Color4f(Color);
      // On cancel the method returns before writing back, so Color keeps its previous value.
      if (!Rhino.UI.Dialogs.ShowColorDialog(owner, ref color, IncludeAlpha))
        return false;
      var c = color.AsSystemColor();
      Color = c;
      return true;
    }

    private System.Drawing.Color _color;
    /// <summary>
    /// Gets or sets the color selected by the user.
    /// </summary>
    public System.Drawing.Color Color { get => _color; set => _color = value; }

    /// <summary>
    /// Gets or sets the color selected by the user.
    /// </summary>
    public System.Windows.Media.Color MediaColor
    {
      // Converts channel by channel, so the Drawing and Media views hold the same ARGB bytes.
      get => System.Windows.Media.Color.FromArgb(_color.A, _color.R, _color.G, _color.B);
      set => _color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
    }

    private bool _includeAlpha;
    /// <summary>
    /// Gets or sets a value indicating whether the dialog box allows users to
    /// specify colors with alpha (opacity) values.
    /// </summary>
    public bool IncludeAlpha { get => _includeAlpha; set => _includeAlpha = value; }

    /// <summary>
    /// Describes an optional handler for ShowDialog function calls
    /// </summary>
    /// <param name="colorDialog">The ColorDialog that is performing ShowDialog</param>
    /// <param name="parentWindow">The parent window for the ColorDialog</param>
    /// <returns>A bool defining whether or not the OK button was pressed (true) or the cancel button was pressed (false)</returns>
    public delegate bool ShowDialogFunction(ref ColorDialog colorDialog, object? parentWindow);
  }
}
