// Stands in for the scripting runtime's image of a platform image object (a bitmap of the drawing library, for example): kept as it is, written as its bytes.
using System;
using System.ComponentModel;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  public sealed class ImageInstance<T> : Image where T : class
  {
    [DataConstructor]
    ImageInstance() { }

    public ImageInstance(T instance) { Instance = instance; }

    public T Instance { get; private set; }

    public override bool HasImage => Instance is not null;

    /// <summary>Reads the instance back from its bytes through the type's own converter.</summary>
    public override void Read(IReader reader)
    {
      if (reader.TryReadString("bytes", out var bytes))
        Instance = TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(Convert.FromBase64String(bytes)) as T;
    }

    /// <summary>Writes the instance's bytes when the type's converter gives them.</summary>
    public override void Write(IWriter writer)
    {
      var converter = TypeDescriptor.GetConverter(typeof(T));
      if (Instance is not null && converter.CanConvertTo(typeof(byte[])))
        writer.WriteString("bytes", Convert.ToBase64String((byte[])converter.ConvertTo(Instance, typeof(byte[]))));
    }
  }
}
