namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// Keeps every folder, so matches inside them can be reached, and the codes whose title the
/// search criteria pass.
/// </summary>
internal sealed class SearchCriteriaLibraryFilter : ILibraryFilter
{
    private readonly ExplorerTrayCriteria _criteria;

    public SearchCriteriaLibraryFilter(ExplorerTrayCriteria criteria) => _criteria = criteria;

    public bool Passes(ILibraryPath path) => true;

    public bool Passes(ICode code) => _criteria.Passes(code.Title);
}

/// <summary>
/// Orders library paths by the last segment of their location, ignoring case.
/// </summary>
internal sealed class LibraryPathSorterByUriEndpoint : IComparer<ILibraryPath>
{
    public int Compare(ILibraryPath x, ILibraryPath y) =>
        StringComparer.OrdinalIgnoreCase.Compare(x?.Uri?.GetEndpointTitle(), y?.Uri?.GetEndpointTitle());
}
