/*
 * Checks how an icon resource composes its id from theme, name, size, style, appearance and frame,
 * and that a clone under a new name keeps the other parts; Resource is a bare subclass that
 * exposes IconResource's two constructors.
 */
using Rhino.Runtime.Code.Display;
using RhinoCodeEditor.Themes;
using Xunit;

namespace CodeEditor.Tests
{
  public class IconResourceTests
  {
    sealed class Resource : IconResource
    {
      public Resource(string id, string themeId, IconStyle style, IconSize size, Appearance appearance, int frame)
        : base(id, themeId, style, size, appearance, frame) { }

      public Resource(string id, IconResource icon) : base(id, icon) { }

      public override string GetResourceId() => Id;
    }

    /// <summary>
    /// The first row shows the full order: theme, name, size, style word, appearance, hover, frame,
    /// then .svg. The other rows show that a null or empty theme becomes "default", and that
    /// default size and style, light appearance and frame -1 add no suffix, while frame 0 does.
    /// </summary>
    [Theory]
    [InlineData("t", "run", IconStyle.HighlightedHover, IconSize.Menu, Appearance.Dark, 2, "t.run.menu.highlighted.dark.hover.frame2.svg")]
    [InlineData(null, "run", IconStyle.Default, IconSize.Default, Appearance.Light, -1, "default.run.svg")]
    [InlineData("", "a.b", IconStyle.Collapsed, IconSize.Compact, Appearance.Light, 0, "default.a.b.compact.collapsed.frame0.svg")]
    [InlineData("t", "x", IconStyle.Hover, IconSize.Default, Appearance.Light, -1, "t.x.hover.svg")]
    public void IdsCarryTheSuffixesInTheirOrder(string theme, string id, IconStyle style, IconSize size, Appearance appearance, int frame, string expected)
    {
      Assert.Equal(expected, new Resource(id, theme, style, size, appearance, frame).Id);
    }

    [Fact]
    public void ACloneUnderAnotherIdTakesTheNewId()
    {
      var icon = new Resource("run", "t", IconStyle.Default, IconSize.Compact, Appearance.Light, -1);
      // The clone keeps theme "t" and the compact size and swaps only the name.
      Assert.Equal("t.stop.compact.svg", new Resource("stop", icon).Id);
    }
  }
}
