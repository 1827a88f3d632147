/*
 * Opens the selected test case's script in the editor. The code comes from the case's CreateCode
 * and is passed through GetCode before opening.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.testsOpenItem", addToMenu: false)]
internal sealed class TestsOpenItemCommand : WithExplorerCommand
{
	public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
	
	public TestsOpenItemCommand()
	{
		Title = LOC.STR("Open Selected Test Case");
		Description = LOC.STR("Open selected test case script in editor");
	}

	public override async Task ExecuteWith(RCE rce)
	{
		// Each step must yield a value: no selection, a null item, or a null code at either stage
		// leaves nothing opened.
		if (rce.Browser.Tests.TryGetSelectedCode(out StoredTestCase? item)
			&& item?.CreateCode() is { } code
			&& await GetCode(rce, code) is { } oped)
		{
			OpenCode(rce, oped);
		}
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);
		// Overwrites the base enablement with the selection check alone.
		Enabled = rce.Browser.Tests.HasSelectedCode;
	}
}
