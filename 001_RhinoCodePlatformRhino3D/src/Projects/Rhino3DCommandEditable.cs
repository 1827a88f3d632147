/*
 * Adds editing to a Rhino command script inside a project: whether it is excluded, whether the
 * project's languages support it, cloning, an Eto editor, and icon handling on save. The editor
 * comes from `Edit`, and `OnEdited` raises the code-changed notification after edits. `Write` may
 * swap the command's SVG image for a rendered bitmap set before the base class serializes it.
 */
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Projects;

using RhinoCodePlatform.Projects;

namespace RhinoCodePlatform.Rhino3D.Projects;

public sealed class Rhino3DCommandEditable : Rhino3DCommand
{
  public bool IsExcluded
  {
    // Any exposure at or above Excluded counts as excluded; setting false always resets to
    // Included, not to any earlier exposure.
    get => Exposure >= ProjectCodeExposure.Excluded;
    set => Exposure = value ? ProjectCodeExposure.Excluded : ProjectCodeExposure.Included;
  }

  public Rhino3DCommandEditable(Rhino3DCommandKind kind, ICode icode)
    : base(kind, icode)
  {
  }

  public Rhino3DCommandEditable(Rhino3DCommand code)
    : base(code, false)
  {
  }

  /// <summary>
  /// The command is marked supported only when its language spec matches one of the command specs
  /// the project supports, and `ToggleSupported` applies the result.
  /// </summary>
  public override void SetExposure(Rhino3DProject project)
  {
    var supported = project.GetSupportedCommandSpecs().Matches(LanguageSpec);

    ToggleSupported(supported);
  }

  public override ProjectCode Clone()
  {
    return new Rhino3DCommandEditable(this);
  }

  public void OnEdited()
  {
    OnCodeChanged();
  }

  #region IProjectCodeEditable

  public override bool CanEdit<TWidget>()
  {
    // The check runs from the widget type toward `TableLayout`, so it is true for `TableLayout`
    // itself and for any base type or interface of it, such as `Control`.
    return typeof(TWidget).IsAssignableFrom(typeof(TableLayout));
  }

  public override ITemplateEditContext Edit<TControl>(ILibrary library, EditorTheme theme)
  {
    // Null comes back unless the control type is an Eto control and the library is a
    // `Rhino3DProject`, so callers must handle a null edit context.
    if (typeof(Eto.Forms.Control).IsAssignableFrom(typeof(TControl)))
    {
      if (library is Rhino3DProject project)
      {
        return new Editors.CommandEditContext(project, this, theme);
      }
    }

    return null;
  }

  #endregion

  #region ISerializable

  public override void Write(Rhino.Runtime.Code.Serialization.IWriter writer)
  {
    // The `Image` property itself is replaced, so the rendered set stays on this object after the
    // write. The same bitmap set is passed twice, for light and dark. If rendering fails, the SVG
    // image is written unchanged.
    if (Image.HasImage)
    {
      // HACK: write rendered SVG icons
      if (Image.Light is Svg svg)
      {
        if (Rhino3DProjectServer.TryRenderSvg(svg, Rhino3DProject.GH1CommandIconSize, out var svgBitmapSet))
        {
          Image = new RhinoCodePlatform.GH.Display.ScriptImageSet(Image, new RhinoCodePlatform.GH.Display.RenderedSet(svgBitmapSet, svgBitmapSet));
        }
      }
    }

    base.Write(writer);
  }

  #endregion
}
