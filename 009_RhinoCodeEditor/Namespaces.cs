// The namespace Markdown/MarkdownCode.cs and MarkdownEditor.cs import while its only file (ParamsPreview.cs) is pending; they use none of its members.
namespace RhinoCodeEditor.Editor.Panels.Codes.Previews { }
// Imported by Editor/Commands/LayoutToggleArgs.cs and declared nowhere; the file uses none of its members.
namespace RhinoCodeEditor.Ai { }
// Imported by BrowserFilterAction.cs and declared nowhere; the file uses none of its members.
namespace Rhino.Runtime.Code.Memory { }
// Imported by Editor/Panels/StatusBoard.cs and StatusPanel.cs and declared nowhere; they use none of its members.
namespace Rhino.Runtime.Code.Languages.Syntax { }
