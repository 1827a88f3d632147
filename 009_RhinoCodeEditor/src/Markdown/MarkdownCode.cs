/*
 * A code type for Markdown documents, built on PlainText and adding nothing of its own.
 */
using RhinoCodeEditor.Editor.Panels.Codes.Previews;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Markdown;

public sealed class MarkdownCode : PlainText
{
  public MarkdownCode(ILanguage lang) : base(lang)
  {
  }
}
