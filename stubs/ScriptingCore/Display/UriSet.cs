// Stands in for the scripting runtime's link of a display item (a help page) for light and dark display; empty uris when there is none.
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  public sealed class UriSet : ISerializable
  {
    static readonly Uri s_none = new Uri(string.Empty, UriKind.Relative);

    public static UriSet Empty { get; } = new UriSet();

    public Uri Light { get; private set; } = s_none;
    public Uri Dark { get; private set; } = s_none;
    public bool HasUri => Light.OriginalString.Length > 0;

    public Uri GetUri(Appearance appearance) => appearance == Appearance.Dark ? Dark : Light;

    [DataConstructor]
    UriSet() { }

    public UriSet(Uri light, Uri dark)
    {
      Light = light ?? s_none;
      Dark = dark ?? Light;
    }

    public UriSet(Uri uri) : this(uri, uri) { }

    public void Read(IReader reader)
    {
      if (reader.TryReadString("light", out var light))
        Light = new Uri(light, UriKind.RelativeOrAbsolute);
      Dark = reader.TryReadString("dark", out var dark) ? new Uri(dark, UriKind.RelativeOrAbsolute) : Light;
    }

    public void Write(IWriter writer)
    {
      writer.WriteString("light", Light.OriginalString);
      writer.WriteString("dark", Dark.OriginalString);
    }
  }
}
