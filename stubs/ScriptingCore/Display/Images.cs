// Stands in for the scripting runtime's display images: an image (bitmap bytes or SVG text) and sets of a light and a dark image.
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  public abstract class Image : ISerializable
  {
    public virtual bool HasImage => true;

    public abstract void Read(IReader reader);
    public abstract void Write(IWriter writer);
  }

  /// <summary>Encoded bitmap bytes of a square image of the given size.</summary>
  public sealed class Bitmap : Image
  {
    public static Bitmap Empty { get; } = new Bitmap();

    public byte[] Bytes { get; private set; } = Array.Empty<byte>();
    public int Size { get; private set; }

    [DataConstructor]
    Bitmap() { }

    public Bitmap(byte[] bytes, int size)
    {
      Bytes = bytes ?? Array.Empty<byte>();
      Size = size;
    }

    public override bool HasImage => Bytes.Length > 0;

    public override void Read(IReader reader)
    {
      if (reader.TryReadString("bytes", out var bytes))
        Bytes = Convert.FromBase64String(bytes);
      if (reader.TryReadInt32("size", out var size))
        Size = size;
    }

    public override void Write(IWriter writer)
    {
      writer.WriteString("bytes", Convert.ToBase64String(Bytes));
      writer.WriteInt32("size", Size);
    }
  }

  /// <summary>An image as SVG text.</summary>
  public sealed class Svg : Image
  {
    public static Svg Empty { get; } = new Svg();

    public string SvgData { get; private set; } = string.Empty;

    [DataConstructor]
    Svg() { }

    public Svg(string svgData) { SvgData = svgData ?? string.Empty; }

    public override bool HasImage => SvgData.Length > 0;

    public override void Read(IReader reader)
    {
      if (reader.TryReadString("svg", out var svg))
        SvgData = svg;
    }

    public override void Write(IWriter writer) => writer.WriteString("svg", SvgData);
  }

  /// <summary>A light and a dark image; either may be missing.</summary>
  public class ImageSet : ISerializable
  {
    public static ImageSet Empty { get; } = new ImageSet();

    public Image Light { get; protected set; }
    public Image Dark { get; protected set; }

    public virtual bool HasImage => Light?.HasImage == true || Dark?.HasImage == true;

    [DataConstructor]
    protected ImageSet() { }

    public ImageSet(Image light, Image dark)
    {
      Light = light;
      Dark = dark;
    }

    public ImageSet(ImageSet imageSet) : this(imageSet?.Light, imageSet?.Dark) { }

    public virtual void Read(IReader reader)
    {
      if (reader.TryRead<Image>("light", out var light))
        Light = light;
      if (reader.TryRead<Image>("dark", out var dark))
        Dark = dark;
    }

    public virtual void Write(IWriter writer)
    {
      if (Light is not null)
        writer.Write<Image>("light", Light);
      if (Dark is not null)
        writer.Write<Image>("dark", Dark);
    }
  }

  public class ImageSet<TLight, TDark> : ImageSet where TLight : Image where TDark : Image
  {
    public new TLight Light { get => (TLight)base.Light; protected set => base.Light = value; }
    public new TDark Dark { get => (TDark)base.Dark; protected set => base.Dark = value; }

    public ImageSet(TLight light, TDark dark) : base(light, dark) { }
  }

  public class SvgSet : ImageSet<Svg, Svg>
  {
    public SvgSet(Svg light, Svg dark) : base(light, dark) { }
  }
}
