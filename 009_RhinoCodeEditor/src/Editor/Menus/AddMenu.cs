/*
 * Base for context menus that list the editable languages matching a spec and pass the clicked
 * language to the subclass's AddCode.
 */
using RhinoCodeEditor.Interface;

namespace RhinoCodeEditor.Editor.Menus;

internal abstract class AddMenu : BaseContextMenu
{
    protected readonly RCE m_rce;
    protected readonly Rhino.Runtime.Code.Languages.LanguageSpec m_langSpec = Rhino.Runtime.Code.Languages.LanguageSpec.Any;

    protected abstract void AddCode(Rhino.Runtime.Code.Languages.ILanguage lang);

    /// <summary>
    /// The items are built inside this constructor, before a subclass constructor body runs;
    /// AddCode is only captured here and called later on a click.
    /// </summary>
    public AddMenu(RCE rce, Rhino.Runtime.Code.Languages.LanguageSpec langSpec)
    {
        m_rce = rce;
        m_langSpec = langSpec;
        // Create language menus
        BuildLanguageMenu(this, m_langSpec, AddCode);
    }
}
