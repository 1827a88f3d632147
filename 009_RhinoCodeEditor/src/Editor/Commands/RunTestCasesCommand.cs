/*
 * Runs a batch of stored test cases, either those passed in TestCasesCommandArgs or, without
 * arguments, all cases reported by the Tests browser. It waits for each distinct language among
 * the cases to be ready, then runs them together and signals that test results changed. Errors
 * from the run are logged and reported as a notification.
 */
using System.Linq;
using System.Threading.Tasks;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

readonly struct TestCasesCommandArgs(IEnumerable<StoredTestCase> testCases)
{
    /// <summary>
    /// The collection expression copies the sequence into a new array, so a lazy enumerable is
    /// enumerated once, at construction.
    /// </summary>
    public StoredTestCase[] TestCases { get; } = [..testCases];
}

[CommandId("editor.runTestCases")]
internal sealed class RunTestCasesCommand : WithEditorReadyNotEmbeddedCommand, ICommandWithArgs<TestCasesCommandArgs>
{
    TestCasesCommandArgs? ICommandWithArgs<TestCasesCommandArgs>.Arguments { get; set; }

    public void Execute(TestCasesCommandArgs args)
    {
        using var _ = new ArgsProvider<TestCasesCommandArgs>(this, args);
        base.Execute();
    }
    
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.TestsDirectoryChanged;
    
    public RunTestCasesCommand()
    {
        Title = Rhino.UI.LOC.STR("Run Test Cases");
        Description = Rhino.UI.LOC.STR("Run test cases in Tests panel");
    }
    
    public override async Task ExecuteWith(RCE rce)
    {
        if (!TryGetTestCasesFromArgs(out var testCases))
        {
            // Falls back to every test case the Tests browser returns.
            testCases = await rce.Browser.Tests.GetTestCasesAsync();
        }

        // Languages are deduplicated and awaited one after another. For example, three cases in
        // one language and one in another cause two waits; an empty list causes none.
        foreach (var lang in testCases.Select(tc => tc.LanguageSpec).ToHashSet())
        {
            await rce.WaitLanguageReadyAsync(lang);
        }

        // Only the run itself is guarded; errors from the language waits or from fetching cases
        // propagate.
        try
        {
            await rce.Browser.Tests.RunTestCases(testCases);
            rce.ActiveState.Trigger(StateScope.TestResultsChanged);
        }
        catch (Exception error)
        {
            Rhino.Runtime.Code.RhinoCode.Logger.Error($"Unknown error running test cases | {error}");
            rce.NotifyError(Rhino.UI.LOC.STR("Error Running Test Cases"));
        }
    }
    
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Can only narrow the base result: without a tests directory the command is disabled.
        Enabled &= rce.ActiveState.HasTestsDirectory;
    }

    private bool TryGetTestCasesFromArgs(out StoredTestCase[] testCases)
    {
        // Placeholder value; callers read testCases only when this returns true.
        testCases = null!;
        if (((ICommandWithArgs<TestCasesCommandArgs>)this).Arguments is { } args)
        {
            testCases = args.TestCases;
            return true;
        }

        return false;
    }
}
