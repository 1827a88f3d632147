/*
 * Project identity that holds its image as a Rhino3DProjectIdentityImageSet: it starts with the
 * empty set, OnImageSet wraps any other ImageSet type, and the Image property casts the base
 * value. Reading expects that set type, and writing skips the image unless the set or its toolbar
 * icons hold an image.
 */
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.Projects.Toolbars;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;


namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a <see cref="ProjectIdentity"/> for Rhino3D specific languages.
/// </summary>
public sealed class Rhino3DProjectIdentity : ProjectIdentity
{
  public new Rhino3DProjectIdentityImageSet Image
  {
    get => (Rhino3DProjectIdentityImageSet) base.Image;
    set => base.Image = value; 
  }

  public Rhino3DProjectIdentity() => base.Image = Rhino3DProjectIdentityImageSet.Empty;
  protected override void OnImageSet(ImageSet image)
  {
    if (image is Rhino3DProjectIdentityImageSet image3dSet)
    {
      base.OnImageSet(image3dSet);
    }
    else
    {
      // A plain ImageSet is copied into the Rhino3D set type, so the Image cast keeps working.
      base.OnImageSet(new Rhino3DProjectIdentityImageSet(image));
    }
  }

  protected override void ReadImage(IReader reader, string name)
  {
    if (reader.TryRead<Rhino3DProjectIdentityImageSet>(name, out var image))
      m_image = image;
  }

  protected override void WriteImage(IWriter writer, string name)
  {
    if (m_image.HasImage || ((Rhino3DProjectIdentityImageSet) m_image).ToolbarIcons?.HasImage == true)
      writer.Write(name, m_image);
  }
}
