/*
 * Checks that the text loader turns a language identity into the matching text language class by
 * its taxon, and that the code such a language creates cannot be compiled, run, debugged or
 * profiled and is not cached.
 */
using System;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Languages.Text;
using Xunit;

namespace Platform.Tests
{
  public class TextLanguageTests
  {
    // The loader picks the language by the identity's family; an unknown family is plain text.
    [Theory]
    [InlineData("teltera.rhinocode.json", typeof(JsonLanguage))]
    [InlineData("teltera.rhinocode.yaml", typeof(YamlLanguage))]
    [InlineData("teltera.rhinocode.ini", typeof(IniLanguage))]
    [InlineData("teltera.rhinocode.gitDotFile", typeof(GitDotFileLanguage))]
    [InlineData("teltera.rhinocode.text", typeof(TextLangauge))]
    [InlineData("teltera.rhinocode.csv", typeof(TextLangauge))]
    public void StartTextLanguageChoosesByFamily(string taxon, Type expected)
    {
      // The name and version are the same in every case, so only the taxon can decide the type.
      var language = TextLoader.StartTextLanguage(new LanguageIdentity("Some Text", taxon, new Version(1, 0)));

      Assert.IsType(expected, language);
      // The language keeps the taxon it was given, including the unrecognised csv one.
      Assert.Equal(taxon, language.Id.Taxon.ToString());
    }

    [Fact]
    public void TextCodeOffersNoBuildOrRun()
    {
      var code = TextLoader.StartTextLanguage(new LanguageIdentity("JSON", "teltera.rhinocode.json", new Version(1, 0))).CreateCode();

      Assert.IsType<TextCode>(code);
      // The four flags are joined with OR, so the assertion fails if any one of them is true.
      Assert.False(code.CanCompile || code.CanRun || code.CanDebug || code.CanProfile);
      Assert.False(code.IsCached());
    }
  }
}
