using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

internal sealed class StoredTemplate : StorageEntry
{
	public StoredTemplate(ICode icode) : base(icode)
	{
	}

	public StoredTemplate(ICode icode, Uri uri) : base(icode, uri)
	{
	}

	/// <summary>
	/// Stored templates are unstored on creation, so the new code is not tied to the template file.
	/// </summary>
	public override Code CreateCode()
	{
		// unbound templates cannot share the same id, or
		// they will appear as one and saving will overwrite one
		// another
		Id = Guid.NewGuid();

		var code = base.CreateCode();
		code.Unstore();

		return code;
	}
}
