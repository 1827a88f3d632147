namespace RhinoWindows.Controls
{
  /// <summary>
  /// A flat WPF button showing an icon, styled by themes/WpfStyles.xaml.
  /// </summary>
  public class IconButton : System.Windows.Controls.Button
  {
  }
}
