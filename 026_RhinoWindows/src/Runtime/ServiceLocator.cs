/*
 * Hands out Windows implementations of platform services by type. GetService<T> tests T against a
 * fixed list of concrete types in order and returns a new instance of the first match, or null
 * when none matches. The zoo client is found by reflection in ZooClient.dll beside this assembly.
 */
using Rhino.Runtime;
using RhinoWindows.Forms;
using RhinoWindows.WindowsLocalization;
using System;
using System.IO;
using System.Reflection;

namespace RhinoWindows.Runtime
{
  public class ServiceLocator : Rhino.Runtime.IPlatformServiceLocator
  {
    public T GetService<T>()
      where T : class
    {
      var genericType = typeof(T);

      // IsAssignableFrom also matches base types and interfaces, so an interface shared by several
      // listed types resolves to the earliest one.
      if (genericType.IsAssignableFrom(typeof(RhinoWindows.WindowsLocalization.LocalizationUtils)))
        return new RhinoWindows.WindowsLocalization.LocalizationUtils() as T;

      if (genericType.IsAssignableFrom(typeof(RhinoWindows.Forms.DialogServices)))
        return new DialogServices() as T;

      if (genericType.IsAssignableFrom(typeof(RhinoWindows.Runtime.PanelsServices)))
        return new PanelsServices() as T;

      if (genericType.IsAssignableFrom(typeof(RhinoWindows.Forms.StackedDialogPageService)))
        return new StackedDialogPageService() as T;

      if (genericType.IsAssignableFrom(typeof(RhinoWindows.Forms.EtoStylePageService)))
        return new RhinoWindows.Forms.EtoStylePageService() as T;

      if (genericType.IsAssignableFrom(typeof(Rhino.Runtime.IZooClientUtilities)))
        return GetZooClientInterface() as T;

      if (genericType.IsAssignableFrom(typeof(WinSettingsWriteErrorService)))
        return new WinSettingsWriteErrorService() as T;

      if (genericType.IsAssignableFrom(typeof(WindowsOperatingSystemInformation)))
        return new WindowsOperatingSystemInformation() as T;
      

      return default;
    }

    static Rhino.Runtime.IZooClientUtilities GetZooClientInterface()
    {
      Type type = typeof(Rhino.Runtime.IZooClientUtilities);

      var dir = Path.GetDirectoryName(typeof(ServiceLocator).Assembly.Location);
      var fullPath = Path.Combine(dir, "ZooClient.dll");
      var assembly = HostUtils.LoadAssemblyFrom(fullPath);
      // The first exported non-abstract type implementing IZooClientUtilities is created through
      // its parameterless constructor; null is returned if there is none.
      foreach (var t in assembly.GetExportedTypes())
      {
        if (!t.IsAbstract && type.IsAssignableFrom(t))
        {
          return Activator.CreateInstance(t) as Rhino.Runtime.IZooClientUtilities;
        }
      }
      return null;
    }
  }
}
