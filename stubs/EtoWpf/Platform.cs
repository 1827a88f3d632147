// Stands in for Eto's WPF platform: the platform object the Windows layer creates and styles; it registers no handlers (WPF does not run here).
namespace Eto.Wpf
{
  public class Platform : Eto.Platform
  {
    public override string ID => "Wpf";

    public override bool IsDesktop => true;

    public override bool IsWpf => true;
  }
}
