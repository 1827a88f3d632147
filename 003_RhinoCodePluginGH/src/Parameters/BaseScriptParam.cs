/*
 * Script-source variant of the base parameter, in text mode by default, with an "Input Is Path"
 * toggle and state tag. When wired, its menu offers an "Automatic" choice plus an override
 * language; when not wired, it offers a "Set one" submenu with one entry for each storage site and
 * language. Loading from that submenu skips a script whose URI is already set. Watching opens one
 * storage object per script and re-solves the document when it changes.
 */
using System.Linq;
using System.Windows.Forms;

using Eto.Forms;

using Grasshopper.Kernel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodeEditor.Extensions;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

using RhinoCodePluginGH.Controls;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// Base class of a
/// Rhino Code Script Parameters.
/// </summary>
public abstract class BaseScriptParam : BaseParam<ScriptType, Grasshopper1Script>
{
    /// <summary>
    /// Storages opened by BeginWatch, kept so EndWatch can turn their events off.
    /// </summary>
    private readonly List<IStorage> _storages = new();

    #region pcr

    public BaseScriptParam(
        string guid,
        string icon,
        string name,
        string nickname,
        string description,
        string category,
        string subCategory) : base(guid, icon, name, nickname, description, category, subCategory)
    {
        // Inputs are script text until the user toggles Input Is Path.
        TreatInputAsPath = false;
    }

    #endregion

    #region overrides

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);

        // Enabled only for wired data; checked when path mode is on.
        var inputIsPathMenu = Menu_AppendItem(menu,
            "Input Is Path",
            OnTreatInputAsPathClicked,
            AssemblyResources.GetImage("Modifier_InputIsPath"),
            DataType == GH_ParamData.remote,
            TreatInputAsPath);

        inputIsPathMenu.ToolTipText = "When checked, input string is treated as script path";

        // Placed next to the Synchronise item added by the base class.
        Menu_MoveItem(inputIsPathMenu, "Synchronise");

        var index = HideDefaultSetMenuItems(menu);

        if (DataType == GH_ParamData.remote)
        {
            AppendScriptLanguageMenuItems(menu);
            return;
        }

        // Index + 1 places the submenu just below the last hidden Set item; with -1 it goes to the
        // top.
        AppendSetScriptMenuItems(menu, index + 1);
    }

    private void AppendScriptLanguageMenuItems(ToolStripDropDown menu)
    {
        Menu_AppendSeparator(menu);
        menu.Items.Add(new MenuLabel { Text = "Script Language (Override)" });

        // Checked when no override is set; clicking resets the override to Any.
        Menu_AppendItem(menu,
                        "Automatic",
                        OnAutomaticLanguageClicked,
                        true,
                        SourceLanguageFamilySpec == LanguageSpec.Any);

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
        sourceSetMenu.Enabled = SourceCount == 0;
        sourceSetMenu.Image = AssemblyResources.GetEditorLanguageBitmap(LanguageSpec.Any, RhinoCodeEditor.Themes.IconSize.Small);

        var sourceSetMenuAt = sourceSetMenu;

        foreach (var storageSite in Rhino.Runtime.Code.RhinoCode.StorageSites.WhereCanOpen<Eto.Forms.Form>())
        {
            foreach (var language in GetLanguages())
            {
                sourceSetMenuAt.DropDownItems.Add(new MenuLanguageStorageItem(
                    language,
                    storageSite,
                    $"Set \"{language.GetTitle()}\" from \"{storageSite.Id.Name}\"",
                    AssemblyResources.GetEditorLanguageBitmap(language.Id, RhinoCodeEditor.Themes.IconSize.Small),
                    OnSetScriptClicked,
                    true,
                    false));
            }
        }

        // Unlike the library variant, no -1 check is needed here, because the caller passes index
        // + 1.
        menu.Items.Insert(startIndex, sourceSetMenu);
    }

    public override GH_StateTagList StateTags
    {
        get
        {
            var stateTags = base.StateTags;

            // Tag shown whenever path mode is on.
            if (TreatInputAsPath)
                stateTags.Add(new StateTag_InputIsPath());

            return stateTags;
        }
    }

    private void OnSetScriptClicked(object? sender, EventArgs e)
    {
        var mis = sender as MenuLanguageStorageItem;

        try
        {
            using (var context = mis.StorageSite.Open<Eto.Forms.Window>(
                Rhino.UI.RhinoEtoApp.MainWindow,
                Rhino.Runtime.Code.Storage.StorageSiteTheme.Empty))
            {
                // Load filters by the language's specifiers; null, such as a cancelled dialog,
                // sets nothing.
                var storage = context.Load(mis.Language.Specifiers, $"Set one {mis.Language.Id}");

                if (storage is { })
                {
                    // check for duplicates
                    foreach (var selectedScript in PersistentData.AllData(true).OfType<ScriptType>())
                    {
                        if (selectedScript.Value is { } script)
                        {
                            // Same URI as a script already set: leave without change, undo or
                            // re-solve.
                            if (script.Uri == storage.Uri)
                            {
                                return;
                            }
                        }
                    }

                    // Replaces all persistent data with this single script.
                    SetPersistentData(new ScriptType(new Grasshopper1Script(storage)));

                    RecordUndoEvent("Set " + Name);
                    ExpireSolution(true);
                }
            }
        }
        catch(StorageSiteException o)
        {
            // Only storage-site errors are caught; the failing target URI is reported.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error reading script from {o.TargetUri}");
        }
    }

    #endregion

    #region overrides

    protected override void BeginWatch(ScriptType script)
    {
        var storage = script.Value.CreateStorage();
        // With no storage, this item is simply not watched.
        if(storage is not null)
        {
            storage.Changed += async (s , e) =>
            {
                // The expire is marshalled onto the Eto application thread through InvokeAsync.
                await Eto.Forms.Application.Instance.InvokeAsync(() => ExpireSolution(true));
            };

            storage.Events = true;
            _storages.Add(storage);
        }
    }

    protected override void EndWatch()
    {
        // Events are switched off and the list is cleared; handlers stay attached.
        foreach (var storage in _storages)
            storage.Events = false;

        _storages.Clear();
    }

    #endregion
}
