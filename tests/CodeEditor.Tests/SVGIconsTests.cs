using EtoHeadless;
using RhinoCodeEditor.Themes;
using Xunit;

namespace CodeEditor.Tests
{
  public class SVGIconsTests
  {
    // The SVG renderer is a native library of another OS, missing here: an existing resource
    // still gives an icon (a blank one of the size asked for), a missing one gives none.
    [Theory]
    [InlineData("test.icon.svg", true)]
    [InlineData("test.missing.svg", false)]
    public void ResourcesGiveBlankIconsWhereTheRendererIsMissing(string resourceId, bool found)
    {
      HeadlessPlatform.Initialize();

      Assert.Equal(found, SVGIcons.TryGetIconFromResource(resourceId, 16, 16, typeof(SVGIconsTests).Assembly, out var icon));
      Assert.Equal(found, icon is not null);
    }
  }
}
