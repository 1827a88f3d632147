/*
 * Checks the three steps of localized interpolation. Converting an interpolated string to
 * LocalizedStringHandler gives the formatted text and each hole's formatted value.
 * TemplateFromSource turns a source literal into its template and hole list, or gives null.
 * FillHoles writes the saved values into a translated template by matching each hole's text.
 */
using Rhino.UI;
using Xunit;

namespace HostSdk.Tests
{
  public class LocalizedStringHandlerTests
  {
    [Fact]
    public void BuildsTakesTemplateAndFillsTranslation()
    {
      int count = 7;
      string name = "Ann";
      // Alignment is applied when formatting: 7 with width 3 becomes "  7", and Ann with -5 is
      // padded on the right to "Ann  ".
      LocalizedStringHandler handler = $"{count,3} of {name,-5}!";
      Assert.Equal("  7 of Ann  !", handler.Text);
      Assert.Equal(new[] { "  7", "Ann  " }, handler.Values);

      var template = LocalizedStringHandler.TemplateFromSource("$\"{count,3} of {name,-5}!\"", out var holes);
      Assert.Equal("{count,3} of {name,-5}!", template);
      Assert.Equal(new[] { "{count,3}", "{name,-5}" }, holes);

      // a translation may reorder and repeat holes
      Assert.Equal("Ann  :  7 (Ann  )", LocalizedStringHandler.FillHoles("{name,-5}:{count,3} ({name,-5})", holes, handler.Values));
    }

    [Theory]
    [InlineData("\"plain\"", null)]
    [InlineData("$\"\"\"raw\"\"\"", null)]
    [InlineData("$\"a\" + b", null)]
    [InlineData("$\"no end", null)]
    [InlineData("$\"bad \\q\"", null)]
    [InlineData("$\"x}\"", null)]
    [InlineData("$\"{{a}} \\t\\u0041\"", "{{a}} \tA")]
    [InlineData("@$\"say \"\"{w}\"\"\"", "say \"{w}\"")]
    [InlineData("$\"{f(\"}\")} {b ? 1 : 2}\"", "{f(\"}\")} {b ? 1 : 2}")]
    public void TemplateFromSource(string source, string expected)
    {
      Assert.Equal(expected, LocalizedStringHandler.TemplateFromSource(source, out _));
    }

    /// <summary>
    /// "{p}" and "{p.X}" both start with "{p", and the expected "1" shows that "{p.X}" is matched
    /// whole. An escaped "{{p}}" stays literal text, and a hole with no match such as "{q}" gives
    /// null.
    /// </summary>
    [Theory]
    [InlineData("{p.X} {p}", "1 P")]
    [InlineData("{{p}} {p}", "{p} P")]
    [InlineData("{q}", null)]
    public void FillHolesPicksLongestHole(string localized, string expected)
    {
      Assert.Equal(expected, LocalizedStringHandler.FillHoles(localized, new[] { "{p}", "{p.X}" }, new[] { "P", "1" }));
    }
  }
}
