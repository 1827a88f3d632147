// Stands in for Eto's WPF application handler: the one instance and whether the application is active.
namespace Eto.Wpf.Forms
{
  public class ApplicationHandler
  {
    public static ApplicationHandler Instance { get; } = new ApplicationHandler();

    public bool IsActive { get; set; }
  }
}
