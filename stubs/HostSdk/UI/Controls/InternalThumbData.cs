// Stands in for the host SDK's thumbnail data of the content UI (Rhino.UI.Controls): one shown content, its preview cache entry, and the thumbnail sizes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using Rhino.Display;
using Rhino.Render;

namespace Rhino.UI.Controls
{
  public enum Sizes
  {
    Medium,
    Large
  }

  public enum Modes
  {
    List,
    Grid
  }

  public enum Shapes
  {
    Square,
    Wide
  }

  /// <summary>A content's cached preview: the render hash it was made for and the job that makes it.</summary>
  public class ContentHash
  {
    public uint Hash { get; set; }
    public Guid Id { get; set; }
    public PreviewJobSignature PJS { get; set; }
    public Bitmap Bitmap { get; set; }
  }

  /// <summary>One content as a thumbnail; a change of a shown value is announced.</summary>
  public class InternalThumbData : INotifyPropertyChanged
  {
    string m_name;
    bool m_selected;
    bool m_child_selected;
    bool m_in_use;
    Bitmap m_image;
    List<string> m_tags;

    public event PropertyChangedEventHandler PropertyChanged;

    public Guid Id { get; set; }
    public RenderContent Content { get; set; }
    public InternalThumbData Parent { get; set; }
    public List<InternalThumbData> Children { get; set; }
    public ContentHash Hash { get; set; }
    public PreviewAppearance PreviewAppearance { get; set; }
    public List<Color4f> InUseColor { get; set; }

    public string Name { get { return m_name; } set { Set(ref m_name, value); } }
    public bool Selected { get { return m_selected; } set { Set(ref m_selected, value); } }
    public bool ChildSelected { get { return m_child_selected; } set { Set(ref m_child_selected, value); } }
    public bool InUse { get { return m_in_use; } set { Set(ref m_in_use, value); } }
    public Bitmap Image { get { return m_image; } set { Set(ref m_image, value); } }
    public List<string> Tags { get { return m_tags; } set { Set(ref m_tags, value); } }

    void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return;
      field = value;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>Thumbnail height in pixels for a size.</summary>
    public static int GetPreviewHeigth(Sizes size, Shapes shape)
    {
      return size == Sizes.Large ? 128 : 64;
    }

    /// <summary>Thumbnail width in pixels: wide thumbnails are twice as wide as high.</summary>
    public static int GetPreviewWidth(Sizes size, Shapes shape)
    {
      return GetPreviewHeigth(size, shape) * (shape == Shapes.Wide ? 2 : 1);
    }
  }
}
