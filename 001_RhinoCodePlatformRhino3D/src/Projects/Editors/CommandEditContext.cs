/*
 * Edits a script command's settings: name, icon, command kind, help URL and exclusion. Controls
 * report changes through OnCommandEdited, which sets Result from the name and help URL checks.
 * ApplyEdits copies the control values onto m_code and raises its edited notification. Checking
 * exclude disables the name, icon and kind controls.
 */
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor.Controls;

using RhinoCodePlatform.Projects;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

internal sealed partial class CommandEditContext : BaseEditContext<Rhino3DCommandEditable>
{
  readonly TableLayout _layout;
  readonly CheckBox _exclude;
  readonly SVGSelector _svgSelector;
  readonly NameBox _nameBox;
  readonly DropDown _kindSelector;
  readonly HelpUrlBox _helpUrlBox;
  readonly bool _unsupported;

  #region Construction

  public override Control GetWidget()
  {
    return _layout;
  }

  #endregion

  #region Editor

  public override void ApplyEdits()
  {
    // Nothing is written when the name fails validation or the command is unsupported.
    if (!_nameBox.Result.Success || _unsupported)
    {
      return;
    }

    var name = _nameBox.Text;
    var kind = Rhino3DCommandKind.Normal;
    // An unrecognized key leaves the kind Normal; "transparent&hidden" combines both flags.
    switch (_kindSelector.SelectedKey)
    {
      case "normal":
        kind = Rhino3DCommandKind.Normal;
        break;
      case "hidden":
        kind = Rhino3DCommandKind.Hidden;
        break;
      case "transparent":
        kind = Rhino3DCommandKind.Transparent;
        break;
      case "transparent&hidden":
        kind = Rhino3DCommandKind.Transparent | Rhino3DCommandKind.Hidden;
        break;
    }

    var uri = _helpUrlBox.Text.ToUri();
    // The help URL is replaced only when the text converts to a Uri, otherwise the previous value
    // stays; the same Uri fills both parts of the set.
    if (uri is not null)
    {
      m_code.HelpURL = new UriSet(uri, uri);
    }

    m_code.Title = name;
    m_code.Image = _svgSelector.Svgs;
    m_code.Kind = kind;
    // Exclusion counts only while the checkbox is enabled, and an unset check state counts as
    // unchecked.
    m_code.IsExcluded = _exclude.Enabled && _exclude.Checked.GetValueOrDefault();

    m_code.OnEdited();
  }

  #endregion

  #region Helper

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _layout.Dispose();
    }
    base.Dispose(disposing);
  }

  void OnExcludeChanged(object sender, EventArgs e)
  {
    SetExcludeState();
  }
  void SetExcludeState()
  {
    var val = _exclude.Checked ?? false;
    _svgSelector.Enabled = !val;
    _nameBox.Enabled = !val;
    _kindSelector.Enabled = !val;
  }

  void OnCommandEdited(object sender, EventArgs args)
  {
    // The name check comes first, so a bad name reports its own message even when the URL is also
    // invalid.
    if (_nameBox.Result.Success)
    {
      if (_helpUrlBox.Result.Success)
      {
        Result = Rhino.Runtime.Code.Result.Ok;
      }
      else
      {
        Result = Rhino.Runtime.Code.Result.Fail(_helpUrlBox.Result.Message);
      }
    }
    else
    {
      Result = Rhino.Runtime.Code.Result.Fail(_nameBox.Result.Message);
    }
    OnEdited();
  }

  sealed class NameBox : ValidatedTextBox
  {
    readonly string[] _invalids = [];

    public NameBox(Rhino3DProject project, Rhino3DProjectCode code)
    {
      Text = code.Title;
      ToolTip = Localization.LocalizeString("Enter Rhino command name", 13);

      // Holds the titles of every other code in the project, matched by Id, so keeping this
      // command's own title is not a duplicate.
      _invalids = project.GetCodes().Where(c => c.Id != code.Id).Select(c => c.Title).ToArray();
    }

    public override void Validate()
    {
      // Validation fails by throwing, checking for an empty name, then the Rhino3DCommand naming
      // rules, then duplicates.
      if (string.IsNullOrEmpty(Text))
        throw new Exception(Localization.LocalizeString("Command name is required", 3));

      Rhino3DCommand.ValidateCommandName(Text);

      if (_invalids.Contains(Text))
        throw new Exception(Localization.LocalizeString("Command with same name already exists", 14));
    }
  }
  sealed class HelpUrlBox : ValidatedUrlBox { }

  #endregion
}
