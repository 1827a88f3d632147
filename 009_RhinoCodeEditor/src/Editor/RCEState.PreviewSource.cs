/*
 * Builds a SourceCode from an ICode for the editor's preview, keeping the source's Id, inputs and
 * outputs.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace RhinoCodeEditor.Editor
{
	partial class RCEState
	{
		private sealed class PreviewSource : SourceCode
		{
			public static bool TryCreate(ICode code, out PreviewSource sourceCode)
			{
				sourceCode = null;
				// Any constructor failure yields false with a null result.
				try
				{
					sourceCode = new PreviewSource(code);
					return true;
				}
				catch { }
				return false;
			}

			private PreviewSource(ICode code) : base(code)
			{
				Id = code.Id;
				Inputs = code.Inputs;
				Outputs = code.Outputs;
			}

			public override bool Equals(ICode other)
			{
				if (other is null)
					return false;

				if (Id != other.Id)
					return false;

				// A match needs the same Id plus equal title and text.
				return this.EqualsTitle(other) && this.EqualsText(other);
			}
		}
	}
}
