using System.IO;
using System.Text;

namespace RhinoCodePlatform.Rhino3D.GH
{
  /// <summary>
  /// Script memory stream that can also write to a given stream.
  /// </summary>
  public sealed class ScriptStream : MemoryStream
  {
    readonly Stream _other;

    /// <summary>
    /// Text encoding of our stream.
    /// </summary>
    public Encoding TextEncoding { get; set; } = Encoding.UTF8;

    /// <summary>
    /// Creates a new instance of <see cref="ScriptStream" />.
    /// </summary>
    /// <param name="other">The other stream to buffer.</param>
    public ScriptStream(Stream other = default) => _other = other;

    /// <summary>
    /// Gets the text contents of the memory stream.
    /// </summary>
    /// <remarks>Based on the <see cref="TextEncoding" />.</remarks>
    public string Contents => TextEncoding.GetString(ToArray());

    /// <summary>
    /// Resets the stream.
    /// </summary>
    public void Reset()
    {
      // Truncating to zero also moves the position back to zero, so later writes start from the
      // beginning.
      SetLength(0);
    }

    /// <inheritdoc />
    public override void Write(byte[] buffer, int offset, int count)
    {
      // After disposal CanWrite is false, so output still reaches the other stream without
      // throwing here.
      if (CanWrite)
      {
        base.Write(buffer, offset, count);
      }

      // A null or non-writable other stream is skipped, so writing only to memory is valid.
      if (_other?.CanWrite is true)
      {
        _other?.Write(buffer, offset, count);
      }
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only flushed, not disposed, because the other stream is owned by the caller.
        _other?.Flush();
      }

      base.Dispose(disposing);
    }
  }
}
