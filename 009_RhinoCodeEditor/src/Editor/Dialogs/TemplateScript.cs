namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// A template a new script can start from, listed by its title.
/// </summary>
sealed class TemplateScript
{
    public Template Template { get; }

    public TemplateScript(Template template) => Template = template;

    public override string ToString() => Template.Title ?? Template.Uri?.GetEndpointTitle() ?? string.Empty;
}
