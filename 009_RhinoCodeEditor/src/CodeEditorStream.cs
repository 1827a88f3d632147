/*
 * Turns the bytes a script run writes into text for the editor console's terminal. The two factory
 * methods make one stream for standard output and one for standard error. Each Write decodes its
 * bytes as UTF-8 and queues the text onto the UI thread, where it goes to the terminal's normal or
 * error writer. The stream can only be written to: reading, seeking and length all throw.
 */
using System.Text;
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor
{
    /// <summary>
    /// A stream a run writes into: its text goes to the editor console's terminal, as output or as
    /// error text.
    /// </summary>
    internal sealed class CodeEditorStream : Stream
    {
        private readonly RCE _rce;
        private readonly bool _isError;
        /// <summary>
        /// The decoder keeps state between calls. A multi-byte UTF-8 character split across two
        /// Write calls is held back by the first call and completed by the second.
        /// </summary>
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

        private CodeEditorStream(RCE rce, bool isError)
        {
            _rce = rce;
            _isError = isError;
        }

        public static Stream CreateStandardOutput(BuildKind buildKind, RCE rce) => new CodeEditorStream(rce, isError: false);

        public static Stream CreateStandardError(BuildKind buildKind, RCE rce) => new CodeEditorStream(rce, isError: true);

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var chars = new char[_decoder.GetCharCount(buffer, offset, count)];
            _decoder.GetChars(buffer, offset, count, chars, 0);
            var text = new string(chars);
            // A write that only begins a multi-byte character decodes to no text yet, so nothing
            // is queued for it.
            if (text.Length == 0)
                return;

            // AsyncInvoke queues the terminal update on the UI thread and returns at once, so the
            // writing run does not wait for the console.
            Application.Instance.AsyncInvoke(() =>
            {
                if (_isError)
                    _rce.Console.Terminal.WriteError(text);
                else
                    _rce.Console.Terminal.Write(text);
            });
        }

        /// <summary>
        /// Nothing is buffered here, because each Write already hands its text on.
        /// </summary>
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
