/*
 * Edits a Grasshopper script component's settings: name, nickname, description, sub-category,
 * exposure level, icon and exclusion. OnCommandEdited turns the name and nickname checks into
 * Result. ApplyEdits copies all control values onto m_code and raises its edited notification.
 * Checking exclude disables the other controls and resets exposure to Level1, and an excluded
 * component is saved with Deleted exposure.
 */
using Eto.Forms;

using Rhino.UI;

using RhinoCodeEditor.Controls;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

internal sealed partial class ComponentEditContext : BaseEditContext<Rhino3DComponentEditable>
{
  readonly TableLayout _layout;
  readonly CheckBox _exclude;
  readonly SVGSelector _svgSelector;
  readonly NameBox _nameBox;
  readonly NickNameBox _nickNameBox;
  readonly DescriptionBox _descriptionBox;
  readonly SubCategoryBox _subcategoryBox;
  readonly DropDown _exposureSelector;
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
    // Only an unsupported component is skipped; fields are copied even when the name or nickname
    // checks failed.
    if (_unsupported)
    {
      return;
    }

    m_code.Title = _nameBox.Text;
    m_code.Nickname = _nickNameBox.Text;
    m_code.Description = _descriptionBox.Text;
    m_code.SubCategory = _subcategoryBox.Text;
    // Level1 is used for "Level1" and for unknown keys; "Legacy" maps to Primary.
    var script = ScriptExposure.Level1;
    switch (_exposureSelector.SelectedKey)
    {
      case "Level2":
        script = ScriptExposure.Level2;
        break;
      case "Level3":
        script = ScriptExposure.Level3;
        break;
      case "Level4":
        script = ScriptExposure.Level4;
        break;
      case "Legacy":
        script = ScriptExposure.Primary;
        break;
    }
    // Exclusion overrides the chosen level, so Level3 with exclude checked is stored as Deleted.
    if (_exclude.Enabled && _exclude.Checked.GetValueOrDefault())
    {
      script = ScriptExposure.Deleted;
    }
    m_code.ScriptExposure = script;

    m_code.Image = _svgSelector.Svgs;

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
    var val = _exclude.Checked.GetValueOrDefault();
    _svgSelector.Enabled = !val;
    _nameBox.Enabled = !val;
    _nickNameBox.Enabled = !val;
    _descriptionBox.Enabled = !val;
    _subcategoryBox.Enabled = !val;
    _exposureSelector.Enabled = !val;
    // An excluded component shows Level1 in its disabled selector.
    if (val)
    {
      _exposureSelector.SelectedKey = "Level1";
    }
    // Gives an enabled selector with no selection the same Level1 that ApplyEdits uses by default.
    if (_exposureSelector.Enabled && _exposureSelector.SelectedIndex < 0)
    {
      _exposureSelector.SelectedKey = "Level1";
    }
  }

  void OnCommandEdited(object sender, EventArgs args)
  {
    // The name check comes before the nickname check; description and sub-category never affect
    // Result.
    if (_nameBox.Result.Success)
    {
      if (_nickNameBox.Result.Success)
      {
        Result = Rhino.Runtime.Code.Result.Ok;
      }
      else
      {
        Result = Rhino.Runtime.Code.Result.Fail(_nickNameBox.Result.Message);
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
    public NameBox(Rhino3DComponentEditable component)
    {
      Text = component.Title;
      ToolTip = Localization.LocalizeString("Enter script component name", 24);
    }
    public override void Validate()
    {
      // Only an empty name fails; unlike command names, no naming rule or uniqueness check
      // applies.
      if (string.IsNullOrEmpty(Text))
        throw new Exception(Localization.LocalizeString("Component name is required", 25));
    }
  }

  sealed class NickNameBox : ValidatedTextBox
  {
    public NickNameBox(Rhino3DComponentEditable component)
    {
      Text = component.Nickname;
      ToolTip = Localization.LocalizeString("Enter script component nickname", 26);
    }
    public override void Validate()
    {
      if (string.IsNullOrEmpty(Text))
        throw new Exception(Localization.LocalizeString("Component nickname is required", 27));
    }
  }

  sealed class DescriptionBox : ValidatedTextBox
  {
    public DescriptionBox(Rhino3DComponentEditable component)
    {
      Text = component.Description;
      ToolTip = Localization.LocalizeString("Enter script component description", 28);
      Height = 50;
    }
    /// <summary>
    /// Any description is accepted, including an empty one.
    /// </summary>
    public override void Validate() { }
  }

  sealed class SubCategoryBox : ValidatedComboBox
  {
    public SubCategoryBox(Rhino3DComponentEditable component, IEnumerable<IScriptArchive> scripts)
    {
      // The set starts with the component's own sub-category and drops duplicates collected from
      // the other scripts.
      var subcategories = new HashSet<string>() { component.SubCategory };
      // An error while reading scripts is logged, and the names gathered up to that point are
      // still listed.
      try
      {
        foreach (var script in scripts)
          subcategories.Add(script.SubCategory);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error reading available sub-categories | {ex}");
      }
      Items.AddRange(subcategories.Select(sc => new ListItem { Text = sc }));
      SelectedIndex = 0;
      ToolTip = Localization.LocalizeString("Enter script component sub-category", 29);
    }
    protected override void Validate() { }
  }

  #endregion
}
