/*
 * Clears the stored test results. The command is enabled only while a tests directory is set and
 * the Tests browser reports results.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.clearTestResults")]
internal sealed class TestsClearResultsCommand : WithEditorReadyNotEmbeddedCommand
{
	public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.TestsDirectoryChanged | StateScope.TestResultsChanged;
	
	public TestsClearResultsCommand()
	{
		Title = LOC.STR("Clear Test Results");
		Description = LOC.STR("Clear test results in Tests panel");
	}

	public override Task ExecuteWith(RCE rce)
	{
		// Results are reset through the active state, not the browser.
		rce.ActiveState.ResetTestResults();
		return Task.CompletedTask;
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);
		// Both conditions are needed; the scope includes TestResultsChanged, so the check re-runs
		// after runs and resets.
		Enabled &= rce.ActiveState.HasTestsDirectory && rce.Browser.Tests.HasResults;
	}
}
