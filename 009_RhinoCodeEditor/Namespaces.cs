// The namespace Markdown/MarkdownCode.cs and MarkdownEditor.cs import while its only file (ParamsPreview.cs) is pending; they use none of its members.
namespace RhinoCodeEditor.Editor.Panels.Codes.Previews { }
