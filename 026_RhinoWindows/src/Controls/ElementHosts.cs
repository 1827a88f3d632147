using System.Windows;
using System.Windows.Forms.Integration;
using Eto.Forms;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// A Windows Forms window holding WPF content, for native dialogs and dock bars; HostObject is the
  /// page or control it was made for.
  /// </summary>
  public class WpfElementHostBase : ElementHost
  {
    public object HostObject { get; set; }
  }

  /// <summary>
  /// Holds a WPF element; its view model is the element's data context.
  /// </summary>
  public class WpfElementHost : WpfElementHostBase
  {
    public WpfElementHost(FrameworkElement element)
    {
      Child = element;
    }

    public object ViewModel => (Child as FrameworkElement)?.DataContext;
  }

  /// <summary>
  /// Holds an Eto control through its native WPF element.
  /// </summary>
  public class EtoElementHost : WpfElementHostBase
  {
    public EtoElementHost(Control control, object hostObject = null)
    {
      Control = control;
      HostObject = hostObject;
      Child = control.ToNative(true);
    }

    public Control Control { get; }
  }
}
