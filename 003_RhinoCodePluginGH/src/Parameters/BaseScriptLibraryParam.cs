/*
 * Script-library variant of the base parameter, working in path mode from the start. When wired,
 * its menu offers a library language; when not wired, it offers a "Set one" submenu with one entry
 * for each storage site and language. Picking an entry asks the storage site for a path and stores
 * it as the persistent value. Watching builds one library object per item and re-solves the
 * document when that library reports a change.
 */
using System.Windows.Forms;

using Eto.Forms;

using Grasshopper.Kernel;

using Rhino.Runtime.Code.Env;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Extensions;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

using RhinoCodePluginGH.Controls;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// Base class of a
/// Rhino Code Script Library Parameters.
/// </summary>
public abstract class BaseScriptLibraryParam : BaseParam<ScriptLibraryType, Grasshopper1ScriptLibrary>
{
    /// <summary>
    /// Libraries built by BeginWatch, kept so EndWatch can switch their events off.
    /// </summary>
    private readonly List<Rhino.Runtime.Code.ILibrary> _libraries = new();

    public BaseScriptLibraryParam(
        string guid,
        string icon,
        string name,
        string nickname,
        string description,
        string category,
        string subCategory) : base(guid, icon, name, nickname, description, category, subCategory)
    {
        // No menu item here toggles this; only Read can change it.
        TreatInputAsPath = true;
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);

        int index = HideDefaultSetMenuItems(menu);

        // Wired data gets only the language list; local data gets the set submenu in place of the
        // hidden defaults.
        if (DataType == GH_ParamData.remote)
        {
            AppendScriptLanguageMenuItems(menu);
            return;
        }

        AppendSetScriptMenuItems(menu, index);
    }

    private void AppendScriptLanguageMenuItems(ToolStripDropDown menu)
    {
        Menu_AppendSeparator(menu);
        menu.Items.Add(new MenuLabel { Text = "Library Language" });

        foreach (var editorLanguage in GetLanguages())
        {
            menu.Items.Add(new MenuLanguageItem(
                editorLanguage,
                editorLanguage.GetTitle(),
                AssemblyResources.GetEditorLanguageBitmap(editorLanguage.Id, RhinoCodeEditor.Themes.IconSize.Small),
                OnSetLanguageClicked,
                true,
                SourceLanguageFamilySpec != LanguageSpec.Any && SourceLanguageFamilySpec.Matches(editorLanguage.Id)));
        }
    }

    private void AppendSetScriptMenuItems(ToolStripDropDown menu, int startIndex)
    {
        var sourceSetMenu = new ToolStripMenuItem("Set one " + Name);
        // Disabled while wires feed the parameter.
        sourceSetMenu.Enabled = SourceCount == 0;
        sourceSetMenu.Image = AssemblyResources.GetEditorLanguageBitmap(LanguageSpec.Any, RhinoCodeEditor.Themes.IconSize.Small);

        var sourceSetMenuAt = sourceSetMenu;

        // One entry for each pair of storage site and language, e.g. 2 sites and 3 languages give
        // 6 entries.
        foreach (var storageSite in Rhino.Runtime.Code.RhinoCode.StorageSites.WhereCanOpen<Eto.Forms.Form>())
        {
            foreach (var language in GetLanguages())
            {
                sourceSetMenuAt.DropDownItems.Add(new MenuLanguageStorageItem(
                    language,
                    storageSite,
                    $"Set \"{language.GetTitle()}\" from \"{storageSite.Id.Name}\"",
                    AssemblyResources.GetEditorLanguageBitmap(language.Id, RhinoCodeEditor.Themes.IconSize.Small),
                    OnSetLibraryClicked,
                    true,
                    false));
            }
        }

        // With -1 the submenu goes last; otherwise it takes the index of the last hidden Set item,
        // just above it.
        menu.Items.Insert(startIndex < 0 ? menu.Items.Count : startIndex, sourceSetMenu);
    }

    private void OnSetLibraryClicked(object? sender, EventArgs e)
    {
        if( sender is MenuLanguageStorageItem mis)
        {
            using (var context = mis.StorageSite.Open<Eto.Forms.Window>(
                            Rhino.UI.RhinoEtoApp.MainWindow,
                            Rhino.Runtime.Code.Storage.StorageSiteTheme.Empty))
            {
                // A null result, such as a cancelled dialog, sets nothing.
                var storage = context.GetPath($"Set one {mis.Language.Id}");

                if (storage is { })
                {
                    try
                    {
                        // Replaces all persistent data with this one library; a throw becomes a
                        // runtime error with no undo or re-solve.
                        SetPersistentData(new ScriptLibraryType(new Grasshopper1ScriptLibrary(storage, mis.Language)));

                        RecordUndoEvent("Set " + Name);
                        ExpireSolution(true);
                    }
                    catch
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error creating library from {storage}");
                    }
                }
            }
        }
    }
    #region overrides

    protected override void BeginWatch(ScriptLibraryType script)
    {
        var library = script.Value.CreateLibrary();
        if (library is not null)
        {
            // The expire is marshalled onto the Eto application thread through InvokeAsync.
            library.Changed += async (l) =>
            {
                await Eto.Forms.Application.Instance.InvokeAsync(() => ExpireSolution(true));
            };

            // Events are enabled after the handler is attached.
            library.Events = true;
            _libraries.Add(library);
        }
    }

    protected override void EndWatch()
    {
        // Events are switched off, but handlers stay attached; the list is then emptied for the
        // next solution.
        foreach (var library in _libraries)
            library.Events = false;

        _libraries.Clear();
    }

    #endregion

}
