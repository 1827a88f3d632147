/*
 * Builds the component editor panel from the editable component's current values. It lays out an
 * exclusion box, icon, name, nickname, description, sub-category and exposure controls in one
 * table. The sub-category box is given the scripts of every component source in the project, so it
 * can offer the sub-categories already in use. Handlers are attached after the controls are
 * filled. OnCommandEdited is then called once so the starting values are handled like edits.
 */
using Eto.Forms;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.UI;

using RhinoCodeEditor.Controls;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.Projects;

using System;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

/// <summary>
/// Builds the component editor: the exclusion box, icon, name, nickname, description, sub-category
/// (offered from every component of the project's sources) and exposure of the component.
/// </summary>
internal sealed partial class ComponentEditContext
{
  static readonly EditorIdentity s_id = new EditorIdentity("Component Editor", "rhino3d.projects.component");

  public ComponentEditContext(Rhino3DProject project, Rhino3DComponentEditable component, EditorTheme theme)
    : base(s_id, project, component, theme)
  {
    _unsupported = component.Exposure == ProjectCodeExposure.Unsupported;
    // Exclusion has no flag of its own: the box is checked when the script exposure is Deleted. It
    // is disabled for unsupported components.
    _exclude = new CheckBox { Text = Localization.LocalizeString("Exclude from build", 69), Checked = component.ScriptExposure == ScriptExposure.Deleted, Enabled = !_unsupported };
    _svgSelector = new SVGSelector(component.Image);
    _nameBox = new NameBox(component);
    _nickNameBox = new NickNameBox(component);
    _descriptionBox = new DescriptionBox(component);
    // Gathers the scripts, in any language, of every Rhino3DComponentSource among the project's
    // codes. This is the pool the sub-category box draws on.
    _subcategoryBox = new SubCategoryBox(component, project.GetCodes().OfType<Rhino3DComponentSource>().SelectMany(s => s.GetScripts(LanguageSpec.Any)));
    _exposureSelector = new DropDown();
    // Each of the five keys is also the text shown.
    foreach (var key in new[] { "Level1", "Level2", "Level3", "Level4", "Legacy" })
      _exposureSelector.Items.Add(key, key);
    // Level2 to Level4 select their own key. Every other exposure, Deleted included, selects
    // "Level1", so this switch never selects "Legacy".
    _exposureSelector.SelectedKey = component.ScriptExposure switch
    {
      ScriptExposure.Level2 => "Level2",
      ScriptExposure.Level3 => "Level3",
      ScriptExposure.Level4 => "Level4",
      _ => "Level1",
    };

    _layout = new TableLayout
    {
      Spacing = new Eto.Drawing.Size(4, 4),
      Rows =
      {
        new TableRow(_exclude),
        new TableRow(new Label { Text = Localization.LocalizeString("Icon", 70) }, _svgSelector),
        new TableRow(new Label { Text = Localization.LocalizeString("Name", 71) }, _nameBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Nickname", 72) }, _nickNameBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Description", 73) }, _descriptionBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Sub-category", 74) }, _subcategoryBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Exposure", 75) }, _exposureSelector),
        null,
      },
    };

    // Only exclusion, name and nickname changes are heard here; both text boxes share the
    // OnCommandEdited handler.
    _exclude.CheckedChanged += OnExcludeChanged;
    _nameBox.TextChanged += OnCommandEdited;
    _nickNameBox.TextChanged += OnCommandEdited;
    SetExcludeState();
    OnCommandEdited(this, EventArgs.Empty);
  }
}
