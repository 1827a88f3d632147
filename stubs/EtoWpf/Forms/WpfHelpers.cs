// Stands in for Eto's WPF helpers: an Eto control's native WPF element (its handler's control object).
namespace Eto.Forms
{
  public static class WpfHelpers
  {
    public static System.Windows.FrameworkElement ToNative(this Control control, bool attach = false)
    {
      if (attach && !control.Loaded)
      {
        control.AttachNative();
      }
      return control?.ControlObject as System.Windows.FrameworkElement;
    }
  }
}
