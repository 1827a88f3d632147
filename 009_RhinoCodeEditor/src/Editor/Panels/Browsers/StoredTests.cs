using System.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// The outcome of running a test case or a group of them: passed or failed, how long it took and
/// the exception a failure threw.
/// </summary>
internal sealed class TestResult : IEquatable<TestResult>
{
    /// <summary>
    /// No run yet.
    /// </summary>
    public static TestResult Empty { get; } = new TestResult(true, TimeSpan.Zero, null);

    private readonly Exception _exception;

    public TestResult(bool success, TimeSpan duration, Exception exception)
    {
        Success = success;
        Duration = duration;
        _exception = exception;
    }

    public bool Success { get; }

    public TimeSpan Duration { get; }

    public bool TryGetException(out Exception exception)
    {
        exception = _exception;
        return exception is not null;
    }

    /// <summary>
    /// A group passes when every result given passes; its duration is theirs added.
    /// </summary>
    public static TestResult Combine(IEnumerable<TestResult> results)
    {
        var all = results.Where(r => !ReferenceEquals(r, Empty)).ToArray();
        if (all.Length == 0)
            return Empty;

        var failure = all.FirstOrDefault(r => !r.Success);
        return new TestResult(failure is null, new TimeSpan(all.Sum(r => r.Duration.Ticks)), failure?._exception);
    }

    public bool Equals(TestResult other) =>
        other is not null && Success == other.Success && Duration == other.Duration && Equals(_exception, other._exception);

    public override bool Equals(object obj) => Equals(obj as TestResult);

    public override int GetHashCode() => Success.GetHashCode() ^ Duration.GetHashCode();

    public static bool operator ==(TestResult a, TestResult b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(TestResult a, TestResult b) => !(a == b);
}

/// <summary>
/// A folder of test cases.
/// </summary>
internal sealed class StoredTestGroup : ILibraryPath, IEquatable<StoredTestGroup>
{
    public StoredTestGroup(Uri uri, LanguageSpec languageSpec, bool isRoot = false)
    {
        Uri = uri.ToDirectoryUri();
        LanguageSpec = languageSpec;
        IsRoot = isRoot;
    }

    public Uri Uri { get; }

    public LanguageSpec LanguageSpec { get; }

    public bool IsRoot { get; }

    public string Title => Uri.GetEndpointTitle();

    public bool Equals(StoredTestGroup other) => other is not null && Uri.Equals(other.Uri);

    public override bool Equals(object obj) => Equals(obj as StoredTestGroup);

    public override int GetHashCode() => Uri.GetHashCode();

    public override string ToString() => Title;
}

/// <summary>
/// A test case: a script that passes when it runs to its end without throwing.
/// </summary>
internal sealed class StoredTestCase : StorageEntry
{
    public StoredTestCase(Uri uri) : base(uri) { }

    public string Description => Uri?.IsFile == true ? Uri.LocalPath : Uri?.ToString();

    /// <summary>
    /// Builds and runs the case's code; what it throws fails the case instead of being thrown.
    /// </summary>
    public async Task<TestResult> TryRunTestAsync()
    {
        var watch = Stopwatch.StartNew();
        try
        {
            var code = CreateCode();
            await Task.Run(() => code.Run(new RunContext(LOC.STR("Run Test"))));
            return new TestResult(true, watch.Elapsed, null);
        }
        catch (Exception ex)
        {
            return new TestResult(false, watch.Elapsed, ex);
        }
    }
}

/// <summary>
/// The test cases of a folder of a storage site, grouped by sub-folder, with the last result of
/// each case run.
/// </summary>
internal sealed class StoredTestsLibrary : ILibrary
{
    private readonly IStorageSite _site;
    private readonly StoredTestGroup _root;
    private readonly Dictionary<Uri, TestResult> _results = new Dictionary<Uri, TestResult>();

    public StoredTestsLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec)
    {
        _site = site;
        LanguageSpec = languageSpec ?? LanguageSpec.Any;
        _root = new StoredTestGroup(directory, LanguageSpec, true);
    }

    public Uri Base => _root.Uri;

    public LanguageSpec LanguageSpec { get; }

    public bool Events { get; set; }

    public LibraryEventFilter EventsFilter { get; set; }

    public event Action<ILibrary> Changed;

    public bool HasResults => _results.Count > 0;

    public IEnumerable<StoredTestGroup> GetPaths() => new[] { _root };

    IEnumerable<ILibraryPath> ILibrary.GetPaths() => GetPaths();

    /// <summary>
    /// The sub-folders of the group and the scripts of the library's language in it.
    /// </summary>
    public LibraryShelf<StoredTestGroup, StoredTestCase> Traverse(StoredTestGroup group)
    {
        var groups = new List<StoredTestGroup>();
        if (group.Uri.IsFile && Directory.Exists(group.Uri.LocalPath))
        {
            foreach (var dir in Directory.GetDirectories(group.Uri.LocalPath).OrderBy(d => d, StringComparer.Ordinal))
                groups.Add(new StoredTestGroup(new Uri(dir), LanguageSpec));
        }

        var cases = (_site.Query(group.Uri, LanguageSpec)?.GetCodes() ?? Enumerable.Empty<ICode>())
            .Select(c => new StoredTestCase(c.Uri))
            .Where(c => LanguageSpec == LanguageSpec.Any ? c.LanguageSpec != LanguageSpec.Any : LanguageSpec.Matches(c.LanguageSpec));

        return new LibraryShelf<StoredTestGroup, StoredTestCase>(groups, cases);
    }

    public LibraryShelf<StoredTestGroup, StoredTestCase> Traverse(StoredTestGroup group, ILibraryFilter filter) => Traverse(group).Filter(filter);

    ILibraryShelf ILibrary.Traverse(ILibraryPath path) => Traverse(AsGroup(path));

    ILibraryShelf ILibrary.Traverse(ILibraryPath path, ILibraryFilter filter) => Traverse(AsGroup(path), filter);

    public IEnumerable<ICode> GetCodes() => Traverse(_root).Codes;

    public void SetResults(StoredTestCase testCase, TestResult result)
    {
        _results[testCase.Uri] = result;
    }

    public void ClearResults() => _results.Clear();

    public bool TryGetLastResults(StoredTestCase testCase, out TestResult result) => _results.TryGetValue(testCase.Uri, out result);

    /// <summary>
    /// A group's result combines the results of the cases run under it, at any depth.
    /// </summary>
    public bool TryGetLastResults(StoredTestGroup group, out TestResult result)
    {
        var folder = group.Uri.AbsoluteUri;
        var under = _results.Where(r => r.Key.AbsoluteUri.StartsWith(folder, StringComparison.Ordinal)).Select(r => r.Value).ToArray();
        result = under.Length > 0 ? TestResult.Combine(under) : null;
        return result is not null;
    }

    private StoredTestGroup AsGroup(ILibraryPath path) => path as StoredTestGroup ?? new StoredTestGroup(path.ToAbsolute(this), LanguageSpec, path.IsRoot);
}
