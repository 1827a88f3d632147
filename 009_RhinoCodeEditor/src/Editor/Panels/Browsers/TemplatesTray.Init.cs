using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class TemplatesTray
  {
    public TemplatesTray(RCE rce)
      : base(rce, LOC.STR("Templates"),
        rce.ActiveCommands.Find<TemplatesOpenItemCommand>(),
        rce.ActiveCommands.Find<TemplatesAddItemCommand>(),
        rce.ActiveCommands.Find<TemplatesRenameItemCommand>(),
        rce.ActiveCommands.Find<TemplatesRemoveItemCommand>(),
        rce.ActiveCommands.Find<TemplatesChangeDirectoryCommand>())
    {
      StateScope |= StateScope.TemplatesDirectoryChanged;
    }

    /// <summary>
    /// The templates the registered languages offer, titled by their names.
    /// </summary>
    public IEnumerable<Template> ScriptTemplates =>
      RhinoCode.Languages.SelectMany(l => l.Templates.Select(t => new Template(t.Value) { Title = t.Key, LanguageSpec = l.Id }));

    protected override ILibrary CreateLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec) =>
      new ItemsLibrary(site, directory, languageSpec);

    /// <summary>
    /// The templates follow the state's templates directory.
    /// </summary>
    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      if (rce.ActiveState.CurrentChange.TemplatesDirectoryChanged)
        _ = ExploreAsync(rce, rce.ActiveState.TemplatesDirectory);
    }

    public partial class ItemsLibrary
    {
      public ItemsLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec) : base(site, directory, languageSpec) { }

      /// <summary>
      /// Each file of the folder is a template of the language its name gives.
      /// </summary>
      protected override StoredTemplate CreateEntry(ICode code)
      {
        var template = new StoredTemplate { Uri = code.Uri, Title = code.Title };
        template.QuerySpec(true);
        return template;
      }
    }
  }
}
