// Stands in for the host SDK's plug-in load results.
namespace Rhino.PlugIns
{
  public enum LoadReturnCode
  {
    Success,
    ErrorShowDialog
  }
}
