/*
 * Declares a splitter nested in the editor window that is typed to the console panel's tab tray
 * and also exposes a separate editing-area panel.
 */
using Ed = Eto.Drawing;
using Ef = Eto.Forms;

using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Panels.Browsers;
using RhinoCodeEditor.Editor.Panels.Views;
using RhinoCodeEditor.Editor.Forms.Sections;

using RhinoCodeEditor.Themes;

using Rhino.Runtime.Code;
using System.ComponentModel;
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Editor.Panels.Views.Tooling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Bundling;
using Rhino.Runtime.Code.Compilers;
using Rhino.Runtime.Code.Execution.Profiling;
using RhinoCodeEditor.Editor.Panels.Browsers.Selectors;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Records;
using Rhino.Runtime.Code.Bundling.Patterns;
using Rhino.Runtime.Code.Viewing;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor
{
  /// <summary>
  /// Defines the main window for the Rhino Code Editor.
  /// </summary>
  partial class RCE : ICommandsControl, IOptionsControl, IStatedControl, IStyledControl, INotifyPropertyChanged
  {
    /// <summary>
    /// The generic argument ties this splitter to ConsolePanel.ConsolesTabTray rather than to any
    /// other tray type.
    /// </summary>
    class ConsoleSplitter : Panels.Splitters.PanelSplitter<ConsolePanel.ConsolesTabTray>
    {
      /// <summary>
      /// Getter-only, so the panel is fixed once the splitter is constructed and callers cannot
      /// swap it.
      /// </summary>
      public Ef.Panel EditingArea { get; }
    }
  }
}
