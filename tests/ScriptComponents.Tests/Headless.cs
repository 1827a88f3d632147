using System.Linq;
using System.Reflection;
using EtoHeadless;

namespace ScriptComponents.Tests
{
  /// <summary>
  /// Sets up the headless Eto platform, with the machine's font families listed (the script editor
  /// picks its font from them).
  /// </summary>
  public static class Headless
  {
    public static void Initialize()
    {
      HeadlessPlatform.Initialize();
      Eto.Platform.Instance.Add(() => DispatchProxy.Create<Eto.Drawing.Fonts.IHandler, FontsHandler>());
    }

    public class FontsHandler : HeadlessHandler
    {
      protected override object Invoke(MethodInfo method, object[] args)
      {
        if (method.Name == "get_AvailableFontFamilies")
          return System.Drawing.FontFamily.Families.Select(f => new Eto.Drawing.FontFamily(f.Name)).ToList();
        return base.Invoke(method, args);
      }
    }
  }
}
