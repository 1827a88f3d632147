/*
 * A Grasshopper persistent-parameter base that turns wired-in values into script objects. After
 * each data collection it stops the old watchers, then sends every remote item through UpdateData.
 * UpdateData casts a pending source either as a path (with the document URI) or as text, applies
 * any language override, rejects items with no language, and may start a disk watcher through the
 * subclass's BeginWatch. Three flags, TreatInputAsPath, ExpireOnDiskEvent and
 * SourceLanguageFamilySpec, drive this. Menu handlers change them with undo and re-solve, and
 * Write/Read persist them.
 */
using System.Windows.Forms;

using Eto.Drawing;
using static Grasshopper.Instances;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using Rhino.Runtime.Code.Languages;
using RhinoCodePluginGH.Tags;
using RhinoCodePluginGH.Types;
using RhinoCodePlatform.GH1.IO;

namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// TGoo wraps a TGooValue script object, so UpdateData can reach Value.LanguageSpec and Value.Uri
/// and call the CastFromSource methods.
/// </summary>
public abstract class BaseParam<TGoo , TGooValue> : GH_PersistentParam<TGoo>
    where TGoo : BaseType<TGooValue>
    where TGooValue : RhinoCodePlatform.GH.IScriptType
{
    #region properties

    public override Guid ComponentGuid { get; }

    protected override System.Drawing.Bitmap Icon { get; }

    /// <summary>
    /// Root URI for this instance, built from InstanceGuid; Read rebuilds it because base.Read
    /// restores the saved InstanceGuid.
    /// </summary>
    public Uri Base { get; private set; }

    /// <summary>
    /// Any means no override: UpdateData keeps the language the source carries and reports an error
    /// if that is also Any.
    /// </summary>
    protected LanguageSpec SourceLanguageFamilySpec { get; set; } = LanguageSpec.Any;

    #endregion

    #region pcr

    public BaseParam(
        string guid,
        string icon,
        string name,
        string nickname,
        string description,
        string category,
        string subCategory)
        : base(
            name,
            nickname,
            description,
            category,
            subCategory)
    {
        // The guid string must parse, or construction throws.
        ComponentGuid = new Guid(guid);
        Icon = AssemblyResources.GetBitmap(GetType().Assembly, icon);
        Base = CreateBaseUri(InstanceGuid);

        // Only a warning; the parameter is still created and usable once languages exist.
        if (!Rhino.Runtime.Code.RhinoCode.Languages.Any())
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There are no registered languages.");
    }

    #endregion

    #region overrides

    public override void AddedToDocument(GH_Document document)
    {
        // The handler detaches itself on the first document removal, so watchers stop when any
        // document closes; RemovedFromDocument detaches it too.
        DocumentServer.DocumentRemoved += DocumentServer_DocumentRemoved;

        base.AddedToDocument(document);
    }

    private Uri CreateBaseUri(Guid id)
    {
        // E.g. RhinoCode.Base + "grasshopper/1/" + the lower-case guid + "/"; the trailing slash
        // makes relative URIs resolve beneath this folder.
        return new($"{Rhino.Runtime.Code.RhinoCode.Base}grasshopper/1/{id.ToString().ToLower()}/");
    }

    private void DocumentServer_DocumentRemoved(GH_DocumentServer sender, GH_Document doc)
    {
        // Detaching first means this runs at most once per subscription.
        DocumentServer.DocumentRemoved -= DocumentServer_DocumentRemoved;
        EndWatch();
    }

    public override void RemovedFromDocument(GH_Document document)
    {
        // Removing a handler that is not attached does nothing, so this is fine after
        // DocumentServer_DocumentRemoved already ran.
        DocumentServer.DocumentRemoved -= DocumentServer_DocumentRemoved;
        EndWatch();

        base.RemovedFromDocument(document);
    }

    protected override GH_GetterResult Prompt_Singular(ref TGoo value)
    {
        // Cancelling disables Grasshopper's default set prompts; subclasses hide those items and
        // add their own menus.
        return GH_GetterResult.cancel;
    }

    protected override GH_GetterResult Prompt_Plural(ref List<TGoo> values)
    {
        return GH_GetterResult.cancel;
    }

    protected IEnumerable<ILanguage> GetLanguages()
    {
        // Only languages that can execute feed the language and set menus.
        return Rhino.Runtime.Code.RhinoCode.Languages.WhereExecuteCapable();
    }

    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);

        // Enabled only for wired (remote) data; checked only when wired and ExpireOnDiskEvent is
        // on.
        var synchriniseMenu = Menu_AppendItem(
            menu,
            "Synchronise",
            OnSynchronizeClicked,
            AssemblyResources.GetImage("Modifier_Synchronize"),
            DataType == GH_ParamData.remote,
            DataType == GH_ParamData.remote && ExpireOnDiskEvent);

        synchriniseMenu.ToolTipText = "When checked, this parameter triggers an update when the file(s) on the disk change.";

        Menu_MoveItem(synchriniseMenu, "Simplify");
    }

    public override GH_StateTagList StateTags
    {
        get
        {
            var stateTags = base.StateTags;

            // The tag follows the flag alone, whatever the data type.
            if (ExpireOnDiskEvent)
                stateTags.Add(new StateTag_Synchronize());

            return stateTags;
        }
    }

    /// <summary>
    /// Hides items by prefix, so "Set one Script Source" matches "Set one". Returns the index of
    /// the last hidden item, or -1 if none matched.
    /// </summary>
    protected int HideDefaultSetMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
        var startIndex = -1;
        var names = new[] { "Set one", "Set Multiple" };

        foreach (ToolStripItem item in menu.Items)
        {
            if(names.Any(n=>item.Text.StartsWith(n)))
            {
                item.Visible = false;
                startIndex = menu.Items.IndexOf(item);
            }
        }

        return startIndex;
    }

    protected void OnTreatInputAsPathClicked(object? sender, EventArgs e)
    {
        RecordUndoEvent("Treat Input As Path");
        // ExpireSolution(true) recomputes, so the new mode applies at once.
        TreatInputAsPath = !TreatInputAsPath;
        ExpireSolution(true);
    }

    protected void OnSynchronizeClicked(object? sender, EventArgs e)
    {
        RecordUndoEvent("Synchronise Files");
        ExpireOnDiskEvent = !ExpireOnDiskEvent;
        ExpireSolution(true);
    }

    protected void OnAutomaticLanguageClicked(object? sender, EventArgs e)
    {
        RecordUndoEvent("Change " + Name + " Language To Automatic");
        SourceLanguageFamilySpec = LanguageSpec.Any;
        ExpireSolution(true);
    }

    protected void OnSetLanguageClicked(object? sender, EventArgs e)
    {
        if (sender is Controls.MenuLanguageItem item)
        {
            RecordUndoEvent("Change " + Name + " Language");
            // Senders other than a MenuLanguageItem are ignored and record no undo.
            SourceLanguageFamilySpec = item.Language.Id.LanguageSnaphotSpec;
            ExpireSolution(true);
        }
    }

    protected bool TreatInputAsPath { get; set; }
    protected bool ExpireOnDiskEvent { get; set; }

    protected override void OnVolatileDataCollected()
    {
        // Syncing needs paths: e.g. ExpireOnDiskEvent true and TreatInputAsPath false gives false
        // here, and Write then saves false.
        ExpireOnDiskEvent = ExpireOnDiskEvent && TreatInputAsPath;
        base.OnVolatileDataCollected();

        // Old watchers stop before UpdateVolatileData starts new ones, so only the current items
        // are watched.
        EndWatch();
        UpdateVolatileData();
    }

    private void UpdateVolatileData()
    {
        // Locally set data is left as it is; only wired values are converted.
        if(DataType == GH_ParamData.remote)
        {
            foreach (var branch in m_data.Branches)
            {
                for (int i = 0; i < branch.Count; i++)
                {
                    // Null entries are skipped and stay null.
                    if (branch[i] is { } scriptType)
                    {
                        // A failed item becomes null, so downstream gets an empty entry instead of
                        // the unconverted value.
                        if (UpdateData(scriptType,out var outData))
                            branch[i] = outData;
                        else
                            branch[i] = default(TGoo);
                    }
                }
            }
        }
    }

    private bool UpdateData(TGoo data,out TGoo outData, bool overrideLanguageSpec = true)
    {
        outData = data;

        // Only values still waiting for a delayed cast are cast; others already hold their script.
        if (outData.AwaitingDelayedCast)
        {
            try
            {
                if (TreatInputAsPath)
                {
                    var doc = OnPingDocument();

                    // The document URI is passed when there is one; otherwise the path is cast
                    // with null.
                    if (doc is not null && Grasshopper1.TryGetDocumentUri(doc, out var uri))
                    {
                        outData.CastFromSourceAsPath(uri);
                    }
                    else
                    {
                        outData.CastFromSourceAsPath(null);
                    }
                }
                else
                {
                    outData.CastFromSourceAsText();
                }
            }
            catch(Exception e)
            {
                // A cast error is reported, but the item still goes through the language check
                // below.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error , e.Message);
            }
        }

        if (overrideLanguageSpec && SourceLanguageFamilySpec != LanguageSpec.Any)
        {
            // The override is written on the result of Duplicate, not on the incoming data.
            outData = data.Duplicate() as TGoo;
            outData.Value.LanguageSpec = SourceLanguageFamilySpec;
        }

        // Neither the source nor an override names a language, so the item is dropped.
        if (outData.Value.LanguageSpec == LanguageSpec.Any)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can not determine language for " + Name + ". Set override language on parameter");
            outData = default(TGoo);

            return false;
        }

        // Watching starts only after a successful conversion; if BeginWatch throws, the item is
        // reported and its caller sets it to null.
        if (ExpireOnDiskEvent)
        {
            try
            {
                BeginWatch(outData);
            }
            catch
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to watch {outData.Value.Uri}");
                return false;
            }
        }

        return true;
    }

    public override bool Write(GH_IWriter writer)
    {
        var result = base.Write(writer);
        // Keys written here are the ones Read looks for.
        writer.SetBoolean("TreatInputAsPath", TreatInputAsPath);
        writer.SetBoolean("ExpireOnDiskEvent", ExpireOnDiskEvent);
        writer.SetLanguageSpec("SourceLanguageFamilySpec", SourceLanguageFamilySpec);

        return result;
    }

    public override bool Read(GH_IReader reader)
    {
        var result = base.Read(reader);
        Base = CreateBaseUri(InstanceGuid);

        // A missing key leaves the current value, the constructor's default.
        bool treatInputAsPath = false;
        if (reader.TryGetBoolean("TreatInputAsPath", ref treatInputAsPath))
        {
            TreatInputAsPath = treatInputAsPath;
        }

        bool expireOnDiskEvent = false;
        if (reader.TryGetBoolean("ExpireOnDiskEvent", ref expireOnDiskEvent))
        {
            ExpireOnDiskEvent = expireOnDiskEvent;
        }

        // Three keys are tried in order, and the first found wins. If none is present,
        // SourceLanguageFamilySpec keeps its current value.
        LanguageSpec languageFamilySpec = null;
        if (reader.TryGetLanguageSpec("SourceLanguageFamilySpec", ref languageFamilySpec))
        {
            SourceLanguageFamilySpec = languageFamilySpec;
            return result;
        }

        LanguageSpec languageSpec = null;
        if (reader.TryGetLanguageSpec("SourceLanguageIdentity", ref languageSpec))
        {
            SourceLanguageFamilySpec = languageSpec;
            return result;
        }

        LanguageSpec sourceLanguageSpec = null;
        if (reader.TryGetLanguageSpec("SourceLanguageSpec", ref sourceLanguageSpec))
        {
            SourceLanguageFamilySpec = sourceLanguageSpec;
        }

        return result;
    }

    #endregion

    #region abstract

    /// <summary>
    /// Called once for each converted item on every solution; EndWatch must release everything
    /// these calls started.
    /// </summary>
    protected abstract void BeginWatch(TGoo data);

    protected abstract void EndWatch();

    #endregion
}
