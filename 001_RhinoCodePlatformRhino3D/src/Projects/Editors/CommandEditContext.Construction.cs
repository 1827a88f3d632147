/*
 * Builds the command editor panel from the editable command's current values: an exclusion box, an
 * icon selector, name, kind and help boxes, laid out in one table. The controls are filled before
 * any handler is attached. The name and help boxes are then wired to OnCommandEdited, which also
 * runs once at the end, so the starting values go through the same path as later edits.
 */
using Eto.Forms;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Projects;
using Rhino.UI;

using RhinoCodeEditor.Controls;

using RhinoCodePlatform.Projects;

using System;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

/// <summary>
/// Builds the command editor: the exclusion box, icon, name, kind and help link of the command.
/// </summary>
internal sealed partial class CommandEditContext
{
  static readonly EditorIdentity s_id = new EditorIdentity("Command Editor", "rhino3d.projects.command");

  public CommandEditContext(Rhino3DProject project, Rhino3DCommandEditable command, EditorTheme theme)
    : base(s_id, project, command, theme)
  {
    // An unsupported command keeps its exclusion box disabled, so its exclusion cannot be toggled
    // from this panel.
    _unsupported = command.Exposure == ProjectCodeExposure.Unsupported;
    _exclude = new CheckBox { Text = Localization.LocalizeString("Exclude from build", 60), Checked = command.IsExcluded, Enabled = !_unsupported };
    _svgSelector = new SVGSelector(command.Image);
    _nameBox = new NameBox(project, command);
    _kindSelector = new DropDown();
    _kindSelector.Items.Add(Localization.LocalizeString("Normal", 61), "normal");
    _kindSelector.Items.Add(Localization.LocalizeString("Hidden", 62), "hidden");
    _kindSelector.Items.Add(Localization.LocalizeString("Transparent", 63), "transparent");
    _kindSelector.Items.Add(Localization.LocalizeString("Transparent & Hidden", 64), "transparent&hidden");
    // Kinds other than the three named here, Normal included, select the "normal" key. For
    // example, TransparentAndHidden selects "transparent&hidden".
    _kindSelector.SelectedKey = command.Kind switch
    {
      Rhino3DCommandKind.Hidden => "hidden",
      Rhino3DCommandKind.Transparent => "transparent",
      Rhino3DCommandKind.TransparentAndHidden => "transparent&hidden",
      _ => "normal",
    };
    // A help link without a uri shows an empty box rather than a text form of the missing link.
    _helpUrlBox = new HelpUrlBox { Text = command.HelpURL.HasUri ? command.HelpURL.Light.ToString() : string.Empty };

    // Each row is a label and its control; the trailing null row adds an empty row after the last
    // control.
    _layout = new TableLayout
    {
      Spacing = new Eto.Drawing.Size(4, 4),
      Rows =
      {
        new TableRow(_exclude),
        new TableRow(new Label { Text = Localization.LocalizeString("Icon", 65) }, _svgSelector),
        new TableRow(new Label { Text = Localization.LocalizeString("Name", 66) }, _nameBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Kind", 67) }, _kindSelector),
        new TableRow(new Label { Text = Localization.LocalizeString("Help", 68) }, _helpUrlBox),
        null,
      },
    };

    // The handlers are attached only after every control has its starting value, so filling the
    // controls above raises none of them.
    _exclude.CheckedChanged += OnExcludeChanged;
    _nameBox.TextChanged += OnCommandEdited;
    _helpUrlBox.TextChanged += OnCommandEdited;
    SetExcludeState();
    // Called once by hand so the initial name and help text are handled as if they had just been
    // edited.
    OnCommandEdited(this, EventArgs.Empty);
  }
}
