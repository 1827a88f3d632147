/*
 * Writes the component editor's field values back onto the component model. Name, nickname,
 * description and namespace are assigned directly. Tab visibility, subcategory and icon settings
 * each go through OnTagChanged with the tag name, the model's current value and the new value. A
 * final OnTagsChanged call comes after every individual tag update.
 */
using System;
using System.Drawing;
using Eto.Forms;
using Eto.Drawing;
using GrasshopperCode.Projects;
using RhinoCodeEditor.Controls;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.GrasshopperImpl;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors
{
  partial class ComponentEditContext : BaseEditContext<Rhino3DComponent>
  {
    public override void ApplyEdits()
    {
      Model.Name = m_name.Content.Text;
      Model.NickName = m_nickname.Content.Text;
      Model.Description = m_description.Content.Text;
      Model.Namespace = m_namespace.Content.Text;

      // A null Checked state counts as unchecked, and no previous value is passed for this tag.
      if (m_showInTabs.Content is CheckBox showHideCheckBox)
        OnTagChanged(nameof(ITagsObject.ShowInTabs), null, showHideCheckBox.Checked ?? false);

      // The subcategory field is optional, so it is skipped when it is absent or is not a
      // SubCategoryBox.
      if (m_subCategory is not null &&
        m_subCategory.Content is SubCategoryBox subCatBox)
      {
        OnTagChanged(nameof(Rhino3DComponent.TabSubcategory), Model.TabSubcategory, subCatBox.Text);

        if (subCatBox.SelectedItem is SubCategoryComboBoxItem item)
        {
          OnTagChanged(nameof(Rhino3DComponent.TabSubcategoryIcon), Model.TabSubcategoryIcon, item.File);
          OnTagChanged(nameof(Rhino3DComponent.TabSubcategoryDescription), Model.TabSubcategoryDescription, item.Description);
        }
        else
        {
          // With no list item selected, the icon and description are reported with the model's
          // current values as both old and new.
          OnTagChanged(nameof(Rhino3DComponent.TabSubcategoryIcon), Model.TabSubcategoryIcon, Model.TabSubcategoryIcon);
          OnTagChanged(nameof(Rhino3DComponent.TabSubcategoryDescription), Model.TabSubcategoryDescription, Model.TabSubcategoryDescription);
        }
      }

      var icon = m_icon as IconComboBox;
      var file = icon.Text;
      // The typed text stays the icon file unless a list item is selected, in which case its File
      // is used.
      if (icon.SelectedItem is IconBaseItem item1)
      {
        file = item1.File;

        OnTagChanged(
          nameof(ITagsObject.IconIndex),
          Model.IconIndex,
          item1.ComponentIconOption is ComponentIconOption.Index3D ?
            item1.IconIndex : 0);

        // Index3D icons clear the context, and other options use Tags.Contexts.
        OnTagChanged(
          nameof(ITagsObject.Context),
          Model.Context,
          item1.ComponentIconOption is ComponentIconOption.Index3D ?
            null : Tags.Contexts);

        // Drops the enum prefix, so Index3D is stored as "3D".
        OnTagChanged(
          nameof(ITagsObject.IconOption),
          Model.IconOption,
          item1.ComponentIconOption.ToString().Replace("Index", string.Empty)
        );
      }
      else
      {
        OnTagChanged(nameof(ITagsObject.IconIndex), Model.IconIndex, Model.IconIndex);
        OnTagChanged(nameof(ITagsObject.Context), Model.Context, Model.Context);
        OnTagChanged(nameof(ITagsObject.IconOption), Model.IconOption, Model.IconOption);
      }
      OnTagChanged(nameof(ITagsObject.Icon), Model.Icon, file);
      // Requests a redraw so the control shows the new icon.
      m_icon.Invalidate();

      OnTagsChanged();
    }

    class NameBox : ComponentTextBox
    {
      public override void Validate()
      { }
    }

    class NickNameBox : ComponentTextBox
    {
      public override void Validate()
      { }
    }

    class DescriptionBox : ComponentTextBox
    {
      public override void Validate()
      { }
    }

    class SubCategoryBox : ValidatedComboBox
    {
      protected override void Validate()
      { }
    }
  }
}
