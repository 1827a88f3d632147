// Stands in for Eto's WPF controls namespace (Eto.Wpf.Controls), which the Windows layer imports but calls nothing from.
namespace Eto.Wpf.Controls
{
  static class NamespaceHolder
  {
  }
}
