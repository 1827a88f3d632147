/*
 * Memory stream that keeps every byte written to it and forwards the same bytes to an optional
 * second stream; Contents reads the kept bytes back as text.
 */
using System.IO;
using System.Text;

namespace RhinoCodePlatform.GH;

/* Stream used in debugging */
public sealed class ScriptStream : MemoryStream
{
    public Encoding TextEncoding { get; set; } = Encoding.UTF8;

    private readonly Stream _other;

    public ScriptStream(Stream? other = null)
    { _other = other; }

    /// <summary>
    /// Decodes the whole buffer with TextEncoding, UTF-8 unless changed.
    /// </summary>
    public string Contents => TextEncoding.GetString(ToArray());

    public override void Write(byte[] buffer, int offset, int count)
    {
        // After disposal CanWrite is false, so bytes are no longer kept but may still be
        // forwarded.
        if (CanWrite)
        {
            base.Write(buffer, offset, count);
        }

        if (_other?.CanWrite ?? false)
        {
            _other?.Write(buffer, offset, count);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The other stream is flushed here but not disposed.
        if (disposing)
        {
            _other?.Flush();
        }

        base.Dispose(disposing);
    }
}
