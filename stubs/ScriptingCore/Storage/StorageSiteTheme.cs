// Stands in for the scripting runtime's storage-site theme: the appearance a site's dialogs are shown in.
namespace Rhino.Runtime.Code.Storage
{
  public enum StorageSiteTheme
  {
    Empty,
    Default = Empty,
    Automatic,
    Light,
    Dark,
  }
}
