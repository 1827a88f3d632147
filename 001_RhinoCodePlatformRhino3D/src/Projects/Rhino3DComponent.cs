/*
 * Presents one script found in a Grasshopper component source as a read-only project item. Title,
 * nickname, description, group, exposure and image are read from and written to the shared
 * IScript, and Group falls back to the source's title when empty. Exposure also sets CanPublish
 * and IsLegacy. OnEdited pushes the script's current metadata into the source, where it is stored
 * by script Id, and CreateCode builds code from the source template under this component's Id.
 */
using Eto.Forms;
using Grasshopper.Kernel;
using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.Projects.Editors;
using RhinoCodePlatform.Rhino3D.Templates;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using System;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  /// <summary>
  /// A component created from a <see cref="Rhino3DComponentSource"/> source.
  /// </summary>
  sealed class Rhino3DComponent : Rhino3DCode
  {
    public new string Title
    {
      get => base.Title;
      set
      {
        base.Title = value;
        // Copies the stored base title, not the raw value, so both hold the same text.
        _script.Title = base.Title;
      }
    }

    public string Nickname
    {
      get => _script.Nickname;
      set => _script.Nickname = value;
    }

    public string Description
    {
      get => _script.Description;
      set => _script.Description = value;
    }

    public string Group
    {
      get => _script.Group;
      set
      {
        _script.Group = value;
        // Setting null or empty stores the source title instead.
        if (string.IsNullOrEmpty(_script.Group))
          _script.Group = _source.Title;
      }
    }

    public ScriptExposure Exposure
    {
      get => _script.Exposure;
      set
      {
        _script.Exposure = value;
        // Excluded components are not published, and only Legacy exposure marks the item as
        // legacy.
        CanPublish = _script.Exposure != ScriptExposure.Excluded;
        IsLegacy = _script.Exposure == ScriptExposure.Legacy;
      }
    }

    public ImageSet Image
    {
      get => _script.Image;
      set => _script.Image = value;
    }


    readonly Rhino3DComponentSource _source;
    readonly IScript _script;

    /// <summary>
    /// Code comes from the source's template, with its Id reset through ResetCodeId to this
    /// component's Id.
    /// </summary>
    public override Code CreateCode() =>
      ResetCodeId(((Template)_source).CreateCode(), Id);

#pragma warning disable
    public Rhino3DComponent(Rhino3DComponentSource source, IScript script)
      : base(source)
    {
      _source = source;
      _script = script;

      Id = script.Id;
      LanguageSpec = script.LanguageSpec;
      Text = script.Text;
      Uri = script.Uri;

      Title = script.Title;
      Nickname = script.Nickname;
      Description = script.Description;
      Group = script.Group;

      if (string.IsNullOrEmpty(Group))
        Group = _source.Title;

      Image = script.Image;
      // The item is marked read-only.
      IsReadOnly = true;

      Exposure = script.Exposure;

      // Hidden script parameters are left out of the inputs and outputs.
      Inputs = script.Inputs.Where(p => !p.IsHidden);
      Outputs = script.Outputs.Where(p => !p.IsHidden);
    }
#pragma warning restore

    /// <summary>
    /// The copy shares the same source and script objects, so metadata edits on either reach both.
    /// </summary>
    public Rhino3DComponent(Rhino3DComponent component)
      : this(component._source, component._script)
    { }

    public override ProjectCode Duplicate() =>
      new Rhino3DComponent(this);

    public override void OnEdited()
    {
      // Metadata is saved into the source first, then the source raises its own edit notification.
      _source.SetScriptData(_script);
      _source.OnEdited();
    }

    public override bool CanEdit<TControl>() =>
      typeof(TControl).IsAssignableFrom(typeof(TableLayout));

    public override ITemplateEditContext<TControl> Edit<TControl>(
      ILibrary library,
      EditorTheme theme)
    {
      if (typeof(Control).IsAssignableFrom(typeof(TControl)))
      {
        if (library is Rhino3DProject r3d)
          return (ITemplateEditContext<TControl>)new ComponentEditContext(r3d, this, theme);
      }
      return null;
    }
  }
}
