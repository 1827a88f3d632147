// The namespace Markdown/MarkdownCode.cs and MarkdownEditor.cs import while its only file (ParamsPreview.cs) is pending; they use none of its members.
namespace RhinoCodeEditor.Editor.Panels.Codes.Previews { }
// Imported by Editor/Commands/LayoutToggleArgs.cs and declared nowhere; the file uses none of its members.
namespace RhinoCodeEditor.Ai { }
// Imported by BrowserFilterAction.cs and declared nowhere; the file uses none of its members.
namespace Rhino.Runtime.Code.Memory { }
// Imported by Editor/Panels/StatusBoard.cs and StatusPanel.cs and declared nowhere; they use none of its members.
namespace Rhino.Runtime.Code.Languages.Syntax { }
// Imported by the editor commands, menus and controls (Editor/Commands, Editor/Menus, Editor/Controls) and declared nowhere; those files use none of their members.
namespace RhinoCodeEditor.Interface { }
namespace RhinoCodeEditor.Collections { }
namespace RhinoCodeEditor.Drawing { }
namespace RhinoCodeEditor.Highlighting { }
namespace RhinoCodeEditor.Languages { }
namespace RhinoCodeEditor.Controls.Dialogs { }
namespace RhinoCodeEditor.Editor.Actions { }
namespace RhinoCodeEditor.Editor.Browser { }
namespace RhinoCodeEditor.Editor.Inputs { }
namespace RhinoCodeEditor.Editor.Languages { }
namespace RhinoCodeEditor.Editor.Panels.Explorers { }
namespace RhinoCodeEditor.Editor.Panels.Messages { }
namespace RhinoCodeEditor.Editor.Panels.Outline { }
namespace RhinoCodeEditor.Editor.Panels.Toolbar { }
namespace Rhino.Runtime.Code.Collections { }
namespace Rhino.Runtime.Code.Contexts { }
namespace Rhino.Runtime.Code.History { }
namespace Rhino.Runtime.Code.Servers { }
namespace Rhino.Runtime.Code.Threading { }
// Imported by Debugger/Views/CallStackView.cs and IExpressionsViewItem.cs and declared nowhere; they use none of its members.
namespace RhinoCodeEditor.Debugger.Debugging { }
// Imported by Debugger/RCD.Delegates.cs and Profiler/RCP.Delegates.cs and declared nowhere; they use none of its members.
namespace RhinoCodeEditor.Utilities { }
// Imported by Profiler/RCP.cs and declared nowhere; it uses none of its members.
namespace RhinoCodeEditor.Themes.Menus { }
// Imported by Editor/Panels/Browsers/HelpTray.cs and declared nowhere; the file uses none of their members.
namespace RhinoCodeEditor.Editor.Guest { }
namespace RhinoCodeEditor.Platform.Support { }
// Imported by Editor/Panels/Browsers/TestsTray.cs and declared nowhere; the file uses none of its members.
namespace RhinoCodeEditor.Layouts { }
// Imported by the project commands (Editor/Commands/Project*Command.cs) and declared nowhere; they use none of their members.
namespace RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree.Items { }
