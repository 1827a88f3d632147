// The using lines the part's files leave to the project.
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Threading;
global using System.Threading.Tasks;
global using Rhino.Runtime.Code;
global using Rhino.Runtime.Code.Languages;
global using Rhino.Runtime.Code.Storage;
global using Rhino.Runtime.Code.Environments;
global using Rhino.Runtime.Code.Editing;
global using Rhino.Runtime.Code.Text;
global using Rhino.Runtime.Code.Diagnostics;
global using Eto.Forms;
global using Eto.Drawing;
// Eto.Forms has a Theme type too; the part's files mean the editor's theme.
global using Theme = RhinoCodeEditor.Themes.Theme;
// The workspace records are read as WorkspaceState and WorkspaceStyle; their only copies are declared State and Style (Editor/Properties/State.cs).
global using WorkspaceState = RhinoCodeEditor.Editor.Properties.State;
global using WorkspaceStyle = RhinoCodeEditor.Editor.Properties.Style;
// The editor's workspace records (Editor/Properties) are named without importing their namespace.
global using Workspace = RhinoCodeEditor.Editor.Properties.Workspace;
global using WorkspaceEditor = RhinoCodeEditor.Editor.Properties.WorkspaceEditor;
global using WorkspaceEditorWindow = RhinoCodeEditor.Editor.Properties.WorkspaceEditorWindow;
global using RecentCode = RhinoCodeEditor.Editor.Properties.RecentCode;
global using Snapshot = RhinoCodeEditor.Editor.Properties.Snapshot;
global using Notification = RhinoCodeEditor.Editor.Properties.Notification;
global using ErrorNotification = RhinoCodeEditor.Editor.Properties.ErrorNotification;
global using RunErrorNotification = RhinoCodeEditor.Editor.Properties.RunErrorNotification;
// The storage change notices (StorageChangedEventArgs, StorageChangeKind) the editor state reads.
global using Rhino.Runtime.Code.Storage.Local;
// The project model (IProject, ProjectCode) Editor/Dialogs/ProjectEditCommandDialog.cs uses; it imports only Rhino.Runtime.Code.Platform.
global using Rhino.Runtime.Code.Projects;
// The host's localization shorthand and application Editor/Commands/Help.cs uses without importing Rhino.UI or Rhino.
global using LOC = Rhino.UI.LOC;
global using RhinoApp = Rhino.RhinoApp;
// The browser trays' search boxes are the editor's own (Editor/Controls/SearchBox.cs), not Eto's.
global using SearchBox = RhinoCodeEditor.Editor.Controls.SearchBox;
// The script parameter (Rhino.Runtime.Code.Execution) Editor/Panels/Codes/Previews/ParamsPreview.cs names without importing its namespace.
global using Param = Rhino.Runtime.Code.Execution.Param;
// Editor/Commands/Options.cs starts a shell process without importing System.Diagnostics.
global using Process = System.Diagnostics.Process;
global using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
