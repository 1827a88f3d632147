/*
 * A write-only memory stream that mirrors every write to a terminal control and, when asked, to
 * the platform's output as well. Each write is kept in the underlying buffer, decoded as UTF-8 and
 * queued onto the UI thread for the terminal, so writes may come from any thread. The error flag
 * picks the error or normal channel on both targets.
 */
using Eto.Forms;
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Controls;

sealed class TerminalStream : MemoryStream
{
    private readonly bool _platformWrite;
    private readonly bool _errorStream;
    private ITerminal? _terminal;

    public override bool CanRead => false;

    public bool IsErrorStream => _errorStream;

    private readonly object _writeLock = new object();
    public TerminalStream(ITerminal terminal, bool platformWrite, bool errorStream = false)
    {
        _terminal = terminal;
        _platformWrite = platformWrite;
        _errorStream = errorStream;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // The lock keeps buffer appends and the order in which output is queued in step when
        // several threads write at once.
        lock (_writeLock)
        {
            base.Write(buffer, offset, count);
            // Copied to a local so the queued callback uses the terminal held at write time, not
            // the null that disposal later stores in the field.
            var terminal = _terminal;
            var output = System.Text.Encoding.UTF8.GetString(buffer, offset, count);
            if (_errorStream)
            {
                Application.Instance.InvokeAsync(() => {
                    terminal.WriteError(output);
                });
                if (_platformWrite)
                {
                    RhinoCode.Platforms.WriteError(output);
                }
            }
            else
            {
                Application.Instance.InvokeAsync(() => {
                    terminal.Write(output);
                });
                if (_platformWrite)
                {
                    RhinoCode.Platforms.Write(output);
                }
            }
        }
    }

    public override void Flush()
    {
        // MemoryStream reports CanWrite as false once closed, so a flush after disposal returns
        // early.
        if (!CanWrite)
            return;
        lock (_writeLock)
        {
            base.Flush();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Runs before base disposal, since after it CanWrite is false and Flush would do
            // nothing.
            Flush();
            _terminal = null;
        }
        base.Dispose(disposing);
    }
}
