/*
 * Nests a console splitter in the main editor form: a panel splitter over the consoles tab tray
 * whose first panel is exposed as the editing area.
 */
using System.ComponentModel;
using Eto.Forms;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Panels.Splitters;
using RhinoCodeEditor.Forms;

namespace RhinoCodeEditor.Editor
{
  internal sealed partial class RCE : BaseForm, ICommandsControl, INotifyPropertyChanged, IOptionsControl, IStatedControl, IStyledControl
  {
    private class ConsoleSplitter : PanelSplitter<ConsolePanel.ConsolesTabTray>
    {
      public Panel EditingArea => panel1;
    }
  }
}
