/*
 * Runs one stored test case given by the caller, then signals that test results changed. The case
 * arrives only through TestCaseCommandArgs passed to Execute, so running the command without
 * arguments does nothing. The editor first waits until the case's language is ready. Failures
 * during the run are logged and shown as an error notification instead of propagating.
 */
using System.Threading.Tasks;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

/// <summary>
/// Wraps the single test case handed to Execute.
/// </summary>
readonly struct TestCaseCommandArgs(StoredTestCase testCase)
{
    public StoredTestCase TestCase { get; } = testCase;
}

[CommandId("editor.runTestCase")]
internal sealed class RunTestCaseCommand : WithEditorReadyNotEmbeddedCommand, ICommandWithArgs<TestCaseCommandArgs>
{
    TestCaseCommandArgs? ICommandWithArgs<TestCaseCommandArgs>.Arguments { get; set; }

    public void Execute(TestCaseCommandArgs args)
    {
        using var _ = new ArgsProvider<TestCaseCommandArgs>(this, args);
        base.Execute();
    }
    
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.TestsDirectoryChanged;
    
    public RunTestCaseCommand()
    {
        Title = Rhino.UI.LOC.STR("Run Selected Test Case");
        Description = Rhino.UI.LOC.STR("Run selected test case in Tests panel");
    }
    
    public override async Task ExecuteWith(RCE rce)
    {
        if (!TryGetTestCaseFromArgs(out var testCase))
        {
            return;
        }

        // The wait sits outside the try block, so an exception from it is not caught by this
        // command.
        await rce.WaitLanguageReadyAsync(testCase);
        
        try
        {
            await rce.Browser.Tests.RunTestCase(testCase);
            // Triggered only after a successful run, so commands scoped to TestResultsChanged,
            // such as clearing results, re-evaluate; a failed run skips it.
            rce.ActiveState.Trigger(StateScope.TestResultsChanged);
        }
        catch (Exception error)
        {
            Rhino.Runtime.Code.RhinoCode.Logger.Error($"Unknown error running test case | {error}");
            rce.NotifyError(Rhino.UI.LOC.STR("Error Running Test Case"));
        }
    }
    
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Adds the tests-directory requirement on top of the base enablement; it can only turn
        // Enabled off.
        Enabled &= rce.ActiveState.HasTestsDirectory;
    }

    private bool TryGetTestCaseFromArgs(out StoredTestCase testCase)
    {
        // Placeholder value; callers read testCase only when this returns true.
        testCase = null!;
        if (((ICommandWithArgs<TestCaseCommandArgs>)this).Arguments is { } args)
        {
            testCase = args.TestCase;
            return true;
        }

        return false;
    }
}
