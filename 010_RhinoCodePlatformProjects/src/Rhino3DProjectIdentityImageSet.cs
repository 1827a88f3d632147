using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.Projects.Toolbars;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a <see cref="ImageSet"/> for Rhino3D specific languages.
/// </summary>
public class Rhino3DProjectIdentityImageSet : ImageSet
{
  /// <summary>
  /// Gets a read-only empty instance of <see cref="Rhino3DProjectIdentityImageSet"/>.
  /// </summary>
  public static Rhino3DProjectIdentityImageSet Empty { get; } = new Rhino3DProjectIdentityImageSet();

  /// <summary>
  /// Gets the component rendered icon definition set used for building the project.
  /// </summary>
  public RenderedSet ProjectIcon { get; protected set; } = RenderedSet.Empty;

  /// <summary>
  /// Gets the category icon that will be used by the project.
  /// </summary>
  public RenderedSet CategoryIcon { get; protected set; } = RenderedSet.Empty;

  /// <summary>
  /// Gets the tool-picker and toolbar icons that will be used by the project.
  /// </summary>
  public ILegacyBitmapSet ToolbarIcons { get; protected set; }

  #region Lifecycle

  /// <summary>
  /// Serializer entry point; starts every icon slot empty so absent keys read back as empty rather
  /// than null.
  /// </summary>
  [DataConstructor]
  protected Rhino3DProjectIdentityImageSet()
  {
    this.ProjectIcon = RenderedSet.Empty;
    this.CategoryIcon = RenderedSet.Empty;
    this.ToolbarIcons = LegacyBitmapSet.Empty;
  }
  /// <summary>
  /// Icon properties keep their initializer values here and ToolbarIcons stays null, which Write
  /// tolerates.
  /// </summary>
  public Rhino3DProjectIdentityImageSet(ImageSet imageSet) : base(imageSet) { }

  /// <summary>
  /// Toolbar icons are not copied by this overload; they remain null.
  /// </summary>
  public Rhino3DProjectIdentityImageSet(Rhino3DProjectIdentityImageSet imageSet) : base(imageSet)
  {
    this.ProjectIcon = imageSet.ProjectIcon;
    this.CategoryIcon = imageSet.CategoryIcon;
  }

  public Rhino3DProjectIdentityImageSet
  (
    Rhino3DProjectIdentityImageSet imageSet,
    RenderedSet projectIcon,
    RenderedSet categoryIcon,
    ILegacyBitmapSet toolbarIcons
  )
  : this (imageSet, projectIcon, categoryIcon)
  {
    this.ToolbarIcons = toolbarIcons;
  }

  public Rhino3DProjectIdentityImageSet
  (
    Rhino3DProjectIdentityImageSet imageSet,
    RenderedSet projectIcon,
    RenderedSet categoryIcon
  )
  : base(imageSet)
  {
    this.ProjectIcon = projectIcon;
    this.CategoryIcon = categoryIcon;
  }

  #endregion

  #region ISerializable implementation

  public override void Read(IReader reader)
  {
    base.Read(reader);

    if (reader.TryRead<RenderedSet>("projectIcon", out var projectIcon))
      this.ProjectIcon = projectIcon;

    if (reader.TryRead<RenderedSet>("categoryIcon", out var categoryIcon))
      this.CategoryIcon = categoryIcon;

    if (reader.TryRead<LegacyBitmapSet>("toolbarIcons", out var toolbarIcons))
      this.ToolbarIcons = toolbarIcons;
  }

  /// <summary>
  /// Icons without images are omitted, so Read leaves the empty defaults in place for them.
  /// </summary>
  public override void Write(IWriter writer)
  {
    base.Write(writer);

    if (this.ProjectIcon.HasImage)
      writer.Write("projectIcon", this.ProjectIcon);

    if (this.CategoryIcon.HasImage)
      writer.Write("categoryIcon", this.CategoryIcon);

    if (this.ToolbarIcons is null)
      return;

    if (this.ToolbarIcons.HasImage)
      writer.Write("toolbarIcons", this.ToolbarIcons);
  }

  #endregion ISerializable
}
