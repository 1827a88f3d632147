using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.GH.Display;

/// <summary> A script's icon rendered to bitmaps for light and dark display. </summary>
public class RenderedSet : ImageSet<Bitmap, Bitmap>
{
  public static new RenderedSet Empty { get; } = new RenderedSet();

  [DataConstructor]
  protected RenderedSet() : base(null, null) { }

  readonly byte[] m_ico;

  public RenderedSet(Bitmap light, Bitmap dark) : base(light, dark) { }

  /// <summary> With the icon file made already (read from the stream). </summary>
  public RenderedSet(Bitmap light, Bitmap dark, System.IO.Stream ico) : base(light, dark)
  {
    using var data = new System.IO.MemoryStream();
    ico.Position = 0;
    ico.CopyTo(data);
    m_ico = data.ToArray();
  }

  /// <summary> The light bitmap as an icon file (one PNG image); empty without one. </summary>
  public byte[] ICOData
  {
    get
    {
      if (m_ico is not null)
        return m_ico;
      if (Light is not { HasImage: true } light)
        return Array.Empty<byte>();

      using var ico = new System.IO.MemoryStream();
      using var writer = new System.IO.BinaryWriter(ico);
      writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
      var size = (byte)(light.Size >= 256 ? 0 : light.Size);
      writer.Write(size); writer.Write(size); writer.Write((byte)0); writer.Write((byte)0);
      writer.Write((short)1); writer.Write((short)32);
      writer.Write(light.Bytes.Length); writer.Write(22);
      writer.Write(light.Bytes);
      return ico.ToArray();
    }
  }
}
