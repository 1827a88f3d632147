/*
 * Checks how a Markdown code opens in an editor. CreateCode starts the Markdown language and sets
 * the code's text. Edit returns a MarkdownEditContext that switches its panel between a rendered
 * HTML preview and a text area. The constructor starts the headless UI platform before any of
 * this.
 */
using System;
using Eto.Forms;
using EtoHeadless;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Languages.Markdown;
using Xunit;

namespace Platform.Tests
{
  public class MarkdownTests
  {
    public MarkdownTests()
    {
      HeadlessPlatform.Initialize();
    }

    static MarkdownCode CreateCode(string text)
    {
      var language = MarkdownLoader.StartMarkdownLanguage(new LanguageIdentity("Markdown", "teltera.markdig.markdown", new Version(0, 30, 4)));
      var code = (MarkdownCode) language.CreateCode();
      code.Text.Set(text);
      return code;
    }

    // A Markdown code with text opens in its rendered preview; Edit shows the text, Preview renders it again.
    [Fact]
    public void MarkdownCodeOpensInPreview()
    {
      var code = CreateCode("# Title\n\nSome *text*.");

      using var context = (MarkdownEditContext) code.Edit<Control>(new EditorOptions(), EditorTheme.Default);

      Assert.False(context.IsEditing);
      var preview = ((Panel) context.Control).Content;
      // The preview's Html property is read by reflection, so the test depends only on the
      // property's name.
      var html = (string) preview.GetType().GetProperty("Html").GetValue(preview);
      Assert.Contains("<h1", html);
      Assert.Contains("<em>text</em>", html);

      context.Edit();
      var area = Assert.IsAssignableFrom<TextArea>(((Panel) ((Panel) context.Control).Content).Content);
      Assert.Equal("# Title\n\nSome *text*.", area.Text);

      context.Preview();
      // Switching back to Preview puts the same preview control back instead of creating a new
      // one.
      Assert.Same(preview, ((Panel) context.Control).Content);
    }

    // An empty code opens for editing; a control other than a panel gets no editor.
    [Fact]
    public void EmptyCodeOpensForEditingAndOnlyPanelsGetAnEditor()
    {
      var code = CreateCode(string.Empty);

      using var context = (MarkdownEditContext) code.Edit<Control>(new EditorOptions(), EditorTheme.Default);

      Assert.True(context.IsEditing);
      // Asking for a TextArea instead of a Control gives null.
      Assert.Null(code.Edit<TextArea>(new EditorOptions(), EditorTheme.Default));
    }
  }
}
