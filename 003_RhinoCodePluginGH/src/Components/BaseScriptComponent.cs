/*
 * Provides the shared base for Grasshopper components that run a script, parameterised by the
 * script and library parameter types they create. Write and Read persist the parameter toggles,
 * marshalling flags, tooltip and an archive version, and hand the script itself to the
 * ScriptContext held in Context. Read then passes the stored version to UpdateFromVersion, which
 * runs whichever legacy upgrades still apply. The marshalling flags live both in fields and on
 * Context.Script and are copied across whenever a script exists. The context menu reads the Shift
 * key to decide which advanced toggles appear, and each toggle records an undo event before
 * changing a flag and expiring the solution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using GH_IO.Serialization;

using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePluginGH.Parameters;

namespace RhinoCodePluginGH.Components
{
  /// <summary>
  /// Base class for custom script components.
  /// </summary>
  /// <typeparam name="TScriptParam">Script parameter type.</typeparam>
  /// <typeparam name="TLibraryParam">Library parameter type.</typeparam>
  public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam> : GH_Component,
    IScriptObject,
    IScriptComponent,
    IScriptAttribute,
    IScriptCommand,
    IGH_VariableParameterComponent
    where TScriptParam : BaseScriptParam, new()
    where TLibraryParam : BaseScriptLibraryParam, new()
  {
    #region constants and fields

    /// <summary>
    /// Archive key whose mere presence in a read archive marks the component as a user object; its
    /// value is not read here.
    /// </summary>
    private const string ICON_OVERRIDE = "IconOverride";

    // used for reading and writing
    private const string SCRIPT_COMPONENT_VERSION = "ScriptComponentVersion";
    private const string COPY_CHUNK = "CopiedParameters";
    private const string PARAMS_CHUNK = "Params";
    private const string PARAM_CHUNK = "Param";
    private const string COUNT_ENTRY = "Count";

    // command instance
    protected bool m_hasArguments;
    /// <summary>
    /// Command context kept alongside the document and run mode the component works with.
    /// </summary>
    protected Command m_command;
    protected RhinoDoc m_doc;
    protected RunMode m_runMode;

    //// input parameters -------------------------
    private const string ScriptInputParamName = "script";
    private const string ScriptInputParamDesc = "Script to execute";
    private const string LibraryInputParamName = "library";
    private const string LibraryInputParamDesc = "Library or libraries to execute script with";

    /// <summary>
    /// Backing fields for the optional script and library inputs; Read restores them from archives
    /// that contain the matching entries.
    /// </summary>
    protected bool m_useScriptInputParam;
    protected bool m_useLibraryInputParam;

    //// output parameters ------------------------
    private const string SCRIPT_OUTPUT_PARAM_NAME = "script";
    private const string SCRIPT_OUTPUT_PARAM_DESCRIPTION = "Script being executed";

    private const string SCRIPT_OUTPUT_STREAM_PARAM_NAME = "out";
    private const string SCRIPT_OUTPUT_STREAM_PARAM_DESCRIPTION = "Standard output and error contents collected during script run";
    private const int SCRIPT_OUTPUT_STREAM_PARAM_INDEX = 0;

    /// <summary>
    /// Backing fields for the optional script and standard output parameters, restored the same way
    /// by Read.
    /// </summary>
    protected bool m_useScriptOutputParam;
    protected bool m_useStandardOutputParam;

    // script instance state
    protected ScriptContext Context;
    /// <summary>
    /// Derived from InstanceGuid again on every Read, so it follows the guid restored by the
    /// archive.
    /// </summary>
    protected Uri m_baseUri;
    protected Bitmap m_icon;
    protected Bitmap m_defaultIcon;
    /// <summary>
    /// Set by Read from whether the archive holds an icon override entry.
    /// </summary>
    protected bool m_isUserObject;

    #endregion

    #region custom overrides

    /// <summary>
    /// Writes the base component data first, then the flags, tooltip and version under fixed keys,
    /// and the script context last; Read looks these keys up by name, so renaming a property
    /// changes its archive key.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      var rc = base.Write(writer);

      writer.SetBoolean(nameof(UsingScriptInputParam), UsingScriptInputParam);
      writer.SetBoolean(nameof(UsingLibraryInputParam), UsingLibraryInputParam);
      writer.SetBoolean(nameof(UsingScriptOutputParam), UsingScriptOutputParam);
      writer.SetBoolean(nameof(UsingStandardOutputParam), UsingStandardOutputParam);
      writer.SetBoolean(nameof(GraftStandardOutputLines), GraftStandardOutputLines);

      writer.SetBoolean(nameof(MarshInputs), MarshInputs);
      writer.SetBoolean(nameof(MarshOutputs), MarshOutputs);
      writer.SetBoolean(nameof(MarshGuids), MarshGuids);

      writer.SetString("Tooltip", Tooltip);

      // Stores the current archive version so that Read can tell which upgrades an older file
      // needs.
      writer.SetInt32(SCRIPT_COMPONENT_VERSION, (int)s_archiveVersion);

      Context.Write(writer);

      return rc;
    }

    /// <summary>
    /// Restores state in a fixed order: base data, flags, tooltip, script context, then version
    /// upgrades. The upgrades need the restored parameters and script in place, so they must run
    /// last.
    /// </summary>
    public override bool Read(GH_IReader reader)
    {
      var rc = base.Read(reader);
      m_baseUri = CreateBaseUri(InstanceGuid);
      // TryGet calls leave a field unchanged when its key is absent, so older archives keep
      // whatever value the field already held.
      reader.TryGetBoolean(nameof(UsingScriptInputParam), ref m_useScriptInputParam);
      reader.TryGetBoolean(nameof(UsingLibraryInputParam), ref m_useLibraryInputParam);
      reader.TryGetBoolean(nameof(UsingScriptOutputParam), ref m_useScriptOutputParam);
      reader.TryGetBoolean(nameof(UsingStandardOutputParam), ref m_useStandardOutputParam);
      reader.TryGetBoolean(nameof(GraftStandardOutputLines), ref m_graftStandardOutputLines);

      reader.TryGetBoolean(nameof(MarshInputs), ref m_marshInputs);
      reader.TryGetBoolean(nameof(MarshOutputs), ref m_marshOutputs);
      reader.TryGetBoolean(nameof(MarshGuids), ref m_marshGuids);

      string tt = string.Empty;
      // A stored tooltip also becomes the component description; without the entry both keep their
      // current values.
      if (reader.TryGetString("Tooltip", ref tt))
      {
        Tooltip = tt;
        this.Description = tt;
      }

      m_isUserObject = reader.ItemExists(ICON_OVERRIDE);

      // Must run before the marshalling flags are pushed, since the script being configured comes
      // from this read.
      Context.Read(reader);

      if (Context.HasScript)
      {
        Context.Script.MarshInputs = m_marshInputs;
        Context.Script.MarshOutputs = m_marshOutputs;
        Context.Script.MarshGuids = m_marshGuids;
      }

      int ver = 0;
      // A stored version selects which upgrades run, for example version 2 runs only the C# guid
      // upgrade.
      if (reader.TryGetInt32(SCRIPT_COMPONENT_VERSION, ref ver))
      {
        UpdateFromVersion(reader, (ArchiveVersion)ver);
        return rc;
      }

      // no version entry in the archive, so treat it as a legacy one.
      UpdateFromVersion(reader, ArchiveVersion.ReleaseEight);
      return rc;
    }

    /// <summary>
    /// Applies cumulative upgrades by threshold: a negative version skips everything; below 1
    /// rebuilds parameters and reads legacy marshalling keys; below 3 also turns off guid
    /// marshalling for C#. For example, version 0 runs all three upgrades, version 2 runs one, and
    /// version 3 runs none.
    /// </summary>
    void UpdateFromVersion(GH_IReader reader, ArchiveVersion version)
    {
      if ((int)version < 0)
      {
        // do nothing.
        return;
      }

      if ((int)version < 1)
      {
        UpgradeLegacyScriptParams(reader);
        UpgradeLegacyScriptParamMarshalling(reader);
      }

      if ((int)version < 3)
      {
        UpgradeLegacyCSharpGuidMarshalling(reader);
      }
    }

    /// <summary>
    /// Rebuilds both parameter lists in their original order, converting legacy types in place so
    /// that wire connections can be reattached afterwards.
    /// </summary>
    private void UpgradeLegacyScriptParams(GH_IReader e)
    {
      var inputs = Params.Input.ToArray();
      Params.Input.Clear();
      foreach (var x in inputs)
      {
        // Legacy script variable inputs become ScriptVariableParam; every other input is kept as
        // it is.
        if (x is Param_ScriptVariable parameter)
        {
          Params.Input.Add(ScriptVariableParam.FromLegacyInput(parameter));
        }
        else
        {
          Params.Input.Add(x);
        }
      }

      var outputs = Params.Output.ToArray();
      Params.Output.Clear();
      foreach (var x in outputs)
      {
        // Outputs are only re-added when they match a case: string and ScriptVariableParam outputs
        // are kept, generic object outputs are converted, and any other type is not put back.
        switch (x)
        {
          case Param_String _:
          case ScriptVariableParam _:
            Params.Output.Add(x);
            break;
          case Param_GenericObject param:
            Params.Output.Add(ScriptVariableParam.FromLegacyOutput(param));
            break;
        }
      }

      // Runs after both lists are rebuilt so that associations and variable parameter settings
      // apply to the final parameter objects.
      Params.RepairParamAssociations();
      VariableParameterMaintenance();
    }

    /// <summary>
    /// Maps legacy marshalling keys onto the current flags, setting both the field and the script
    /// so that they stay equal.
    /// </summary>
    private void UpgradeLegacyScriptParamMarshalling(GH_IReader reader)
    {
      if (!Context.HasScript) return; // script param probably not instantiated yet

      // Starts at true but is only applied when the key exists, so a missing key leaves the
      // current flag alone.
      bool marshalPyInputs = true;
      if (reader.TryGetBoolean("MarshalPython3Inputs", ref marshalPyInputs))
      {
        m_marshInputs = marshalPyInputs;
        Context.Script.MarshInputs = marshalPyInputs;
      }

      // Runs after the archived input flag is read, so a Python 3 script that has an instance
      // always ends up with input marshalling off, whatever the archive said.
      if (LanguageSpec.Python3.Matches(Context.Script.LanguageSpec) && Context.Script.GetInstanceInfo().HasInstance)
      {
        m_marshInputs = false;
        Context.Script.MarshInputs = false;
      }

      bool marshalPyOutputs = true;
      if (reader.TryGetBoolean("MarshalPython3Outputs", ref marshalPyOutputs))
      {
        m_marshOutputs = marshalPyOutputs;
        Context.Script.MarshOutputs = marshalPyOutputs;
      }

      bool marshalGuids = true;
      if (reader.TryGetBoolean("MarshalGuids", ref marshalGuids))
      {
        m_marshGuids = marshalGuids;
        Context.Script.MarshGuids = marshalGuids;
      }
    }

    /// <summary>
    /// Archives below version 3 get guid marshalling turned off for C# scripts; scripts in other
    /// languages keep their flag.
    /// </summary>
    private void UpgradeLegacyCSharpGuidMarshalling(GH_IReader _)
    {
      if (!Context.HasScript) return; // script param probably not instantiated yet
      if (LanguageSpec.CSharp.Matches(Context.Script.LanguageSpec))
      {
        m_marshGuids = false;
        Context.Script.MarshGuids = false;
      }
    }

    public override void CreateAttributes()
    {
      Attributes = new ComponentAttributes(this);
    }

    /// <summary>
    /// A null bitmap is ignored and the current icon stays; otherwise the icon cache is dropped so
    /// the next draw uses the new bitmap, and an icon change is announced.
    /// </summary>
    protected void SetIcon(Bitmap bitmap)
    {
      if (bitmap == null) return;
      m_icon = bitmap;
      DestroyIconCache();
      OnObjectChanged(GH_ObjectEventType.Icon);
    }

    #endregion

    #region events

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);

      ToolStripMenuItem item;

      // Holding Shift while the menu opens reveals the advanced items below.
      var altkey = Eto.Forms.Keyboard.Modifiers.HasFlag(Eto.Forms.Keys.Shift);
      var hasScript = Context.HasScript;
      var isPython = hasScript && LanguageSpec.Python.Matches(Context.Script.LanguageSpec);
      var isPython3 = hasScript && LanguageSpec.Python3.Matches(Context.Script.LanguageSpec);

      // Only languages that can execute and use the code editor are kept.
      var languages = RhinoCode.Languages.WherePasses(l =>
          l.Capabilities.CanExecute &&
          l.Capabilities.EditorKind == Rhino.Runtime.Code.Editing.EditorKind.CodeEditor);

      Menu_AppendSeparator(menu);

      // TOOLTIP ITEM
      var tooltipDropDown = Menu_AppendItem(menu, $"Tooltip (optional):");
      var tooltipTextBox = Menu_AppendTextItem(
          tooltipDropDown.DropDown,
          Tooltip,
          Menu_TooltipKeyDown,
          null,
          true,
          200,
          true);
      tooltipTextBox.TextBox.AcceptsReturn = true;
      tooltipTextBox.TextBox.Multiline = true;
      tooltipTextBox.AutoSize = false;
      tooltipTextBox.Height = 100;
      // Moves the tooltip entry near the top: inserting the separator at index 1 and then the
      // tooltip at index 1 leaves the tooltip at 1 with its separator right after it.
      menu.Items.Remove(tooltipDropDown);
      menu.Items.Insert(1, new ToolStripSeparator());
      menu.Items.Insert(1, tooltipDropDown);

      // The script instance may add its own menu items, but only when no solve is running, the
      // last run did not error and an instance exists. The call is dynamic and goes through
      // TryExecCode, and its results are discarded.
      if (hasScript && !_state.IsSolving && !_state.ErrorFlags.HasFlag(ErrorFlags.Errored) && _state.HasInstance)
      {
        Context.TryExecCode(
            () => {
              dynamic instance = _state.InstanceObj;
              instance.AppendAdditionalMenuItems(menu);
            },
            _state.InstanceCode,
            new RunContext(false, false),
            out _, out _);
      }

      if (hasScript)
      {
        // Editing and export are disabled while the script comes from the script input parameter;
        // export also needs the script to have code.
        item = Menu_AppendItem(menu, "&Open Script Editor", Menu_OpenScriptEditorClicked, !UsingScriptInputParam);
        item.Font = new Font(item.Font, FontStyle.Bold);
        item.ToolTipText = "Open script in editor";

        item = Menu_AppendItem(menu, "Export Script", Menu_SaveScriptClicked, !UsingScriptInputParam && Context.Script?.GetCode() is not null);
        item.ToolTipText = "Save component script to file";
      }

      Menu_AppendSeparator(menu);

      // Each toggle records an undo event before flipping its flag so that undo restores the
      // earlier value, then expires the solution to recompute with the new setting.
      item = Menu_AppendItem(menu, "Standard Output/Error Parameter (\"out\")", (s, e) => {
        RecordParameterUndoEvent("Toggle Output Param", ParamUndoAction.Param.StandardOutputParam);
        UsingStandardOutputParam = !UsingStandardOutputParam;
        ExpireSolution(true);
      }, true, UsingStandardOutputParam);
      item.ToolTipText = "Toggle showing output parameter containing standard output and error outputs";

      if (hasScript || UsingScriptInputParam)
      {
        // Shown with Shift held, when there is no script yet, or for scripts matching
        // LanguageSpec.Python. The check mark is inverted: checked means guids are not marshalled.
        if (altkey || !hasScript || LanguageSpec.Python.Matches(Context.Script.LanguageSpec))
        {
          item = Menu_AppendItem(menu, "Avoid Marshalling Output Guids", (s, e) => {
            RecordParameterUndoEvent("Toggle Marshalling Guids", ParamUndoAction.Param.MarshGuid);
            MarshGuids = !MarshGuids;
            ExpireSolution(true);
          }, true, !MarshGuids);
          item.ToolTipText = $"Output Guids are being {(MarshGuids ? "looked up" : "preserved")}. Click to {(MarshGuids ? "preserve them" : "look them up")}.";
        }

        item = Menu_AppendItem(menu, "Avoid Grafting Output Lines", (s, e) => {
          RecordParameterUndoEvent("Toggle Split Output Lines", ParamUndoAction.Param.GraftOutputLines);
          GraftStandardOutputLines = !GraftStandardOutputLines;
          ExpireSolution(true);
        }, true, !GraftStandardOutputLines);
        item.ToolTipText = $"Output {(GraftStandardOutputLines ? "is" : "is not")} being split into single lines. Click to {(GraftStandardOutputLines ? "not split them" : "split them")}.";
      }

      if (altkey)
      {
        Menu_AppendSeparator(menu);

        item = Menu_AppendItem(menu, "Script Input Parameter (\"script\")", (s, e) => {
          RecordParameterUndoEvent("Toggle Script Param", ParamUndoAction.Param.ScriptParam);
          UsingScriptInputParam = !UsingScriptInputParam;
          ExpireSolution(true);
        }, true, UsingScriptInputParam);
        item.ToolTipText = $"Toggles an input parameter to take the script text or script file/storage path";

        item = Menu_AppendItem(menu, "Library Input Parameter (\"library\")", (s, e) => {
          RecordParameterUndoEvent("Toggle Library Param", ParamUndoAction.Param.LibraryParam);
          UsingLibraryInputParam = !UsingLibraryInputParam;
          ExpireSolution(true);
        }, true, UsingLibraryInputParam);
        item.ToolTipText = $"Toggles an input parameter to take a support library to execute the script with";
      }


      if (altkey)
      {
        Menu_AppendSeparator(menu);

        item = Menu_AppendItem(menu, "Script Output Parameter (\"script\")", (s, e) => {
          RecordParameterUndoEvent("Toggle Script Output Param", ParamUndoAction.Param.ScriptOutputParam);
          UsingScriptOutputParam = !UsingScriptOutputParam;
          ExpireSolution(true);
        }, true, UsingScriptOutputParam);
        item.ToolTipText = $"Toggles an output parameter to extract script being executed in this component.\nThis is only supported in Rhino >= 8.7";
      }

      if (altkey && isPython)
      {
        Menu_AppendSeparator(menu);
        item = Menu_AppendItem(menu, "Default Python Hint");
        var py_cnv_drop = item.DropDown;
        item.ToolTipText = "Set default hint to be used on python component input and output parameters";

        var curConverter = Grasshopper1.GetConfiguredPythonConverter();
        var vConv = Grasshopper1.GooConverter;
        item = Menu_AppendItem(py_cnv_drop, vConv.Id.Name, Menu_SelectGooConverter, true, vConv.Id.Id == curConverter.Id.Id);
        item.ToolTipText = vConv.Description;

        vConv = Grasshopper1.PythonDynamicConverter;
        item = Menu_AppendItem(py_cnv_drop, vConv.Id.Name, Menu_SelectPythonDynamicConverter, true, vConv.Id.Id == curConverter.Id.Id);
        item.ToolTipText = vConv.Description;
      }

      if (altkey)
      {
        Menu_AppendSeparator(menu);

        item = Menu_AppendItem(menu, "Copy Parameters");
        var paramsdrop = item.DropDown;
        item.ToolTipText = "Copy input and outputs parameters to clipboard. Copied parameters can later be pasted on other script components";
        item = Menu_AppendItem(paramsdrop, "Copy Inputs && Outputs", Menu_CopyParams);
        item.ToolTipText = "Copy input and outputs parameters to clipboard. Copied parameters can later be pasted on other script components";
        item = Menu_AppendItem(paramsdrop, "Copy Inputs", Menu_CopyInputs);
        item.ToolTipText = "Copy input parameters to clipboard. Copied parameters can later be pasted on either side of other script components";
        item = Menu_AppendItem(paramsdrop, "Copy Outputs", Menu_CopyOutputs);
        item.ToolTipText = "Copy output parameters to clipboard. Copied parameters can later be pasted on either side of other script components";

        item = Menu_AppendItem(menu, "Paste Parameters");
        var pasteparamsdrop = item.DropDown;
        item.ToolTipText = "Paste input and outputs parameters from clipboard and override existing";
        item = Menu_AppendItem(pasteparamsdrop, "Paste Inputs && Outputs", Menu_PasteParams);
        item.ToolTipText = "Paste input and outputs parameters from clipboard and override existing";
        item = Menu_AppendItem(pasteparamsdrop, "Paste Inputs", Menu_PasteInputs);
        item.ToolTipText = "Paste input parameters from clipboard and override existing";
        item = Menu_AppendItem(pasteparamsdrop, "Paste Outputs", Menu_PasteOutputs);
        item.ToolTipText = "Paste outputs parameters from clipboard and override existing";
      }

      // A value of 1 means that marshalling is turned off in that direction.
      int notInput = MarshInputs ? 0 : 1;
      int notOutput = MarshOutputs ? 0 : 1;
      bool isPy = UsingScriptInputParam || isPython3;
      bool isPyNot = isPy && (notInput > 0 || notOutput > 0);
      // Shown when Shift is held, or when the script is Python 3 (or comes from the script input)
      // and marshalling is off in some direction. For example, a Python 3 script with MarshInputs
      // false and no Shift gets only a checked "Avoid Marshalling Inputs (Python 3)" item.
      if (altkey || isPyNot)
      {
        Menu_AppendSeparator(menu);

        // With Shift held and a script input parameter, the Python items move into a "Python 3
        // Options" submenu.
        bool group = altkey && UsingScriptInputParam;
        bool clear = altkey && hasScript;

        if (clear && hasScript)
        {
          item = Menu_AppendItem(menu, "Discard Caches", Menu_DestroyAssemblyCaches, true);
          item.ToolTipText = "Erase all cached compiler results. Ideally you should never have to do this.";
        }

        if (isPy)
        {
          var ms = group ? Menu_AppendItem(menu, "Python 3 Options").DropDown : menu;

          // Without Shift, an item appears only while its option is already on, and its label
          // gains a "(Python 3)" suffix so the user can turn the option off again.
          if ((notInput > 0 && !altkey) || clear || group)
          {
            item = Menu_AppendItem(ms, "Avoid Marshalling Inputs", Menu_MarshalInputs, true, notInput > 0);
            item.ToolTipText = string.Format(
                "When enabled, inputs will not be marshalled into native python types." +
                "\nFor example, input dotnet lists (List<>) will not be marshalled into native python lists (list)." +
                "\nThis is good for performance when component is receiving data from another python 3 component," +
                "\nsince components do not need to convert data to and from dotnet types." +
                "\nThis option is automatically activated when converting to GH_ScriptInstance (GH_Component SDK Mode).");
            if (notInput > 0 && !altkey)
            {
              item.Text += $" (Python 3)";
            }
          }

          if ((notOutput > 0 && !altkey) || clear || group)
          {
            item = Menu_AppendItem(ms, "Avoid Marshalling Outputs", Menu_MarshalOutputs, true, notOutput > 0);
            item.ToolTipText = string.Format(
                "When enabled, native python outputs will not be marshalled into dotnet types." +
                "\nFor example, output native python lists will not be marshalled into dotnet lists." +
                "\nThis is good for performance when component is sending data to another python 3 component," +
                "\nsince components do not need to convert data to and from dotnet types.");
            if (notOutput > 0 && !altkey)
            {
              item.Text += $" (Python 3)";
            }
          }
        }
      }

      if (altkey && hasScript)
      {
        Menu_AppendSeparator(menu);

        item = Menu_AppendItem(menu, "Reset Icon", (s, e) => {
          // Resets only when the latest matching language and its editor bitmap are both found;
          // otherwise the click does nothing. The icon override is cleared, a copied bitmap is
          // installed and the display is redrawn.
          if (RhinoCode.Languages.QueryLatest(Context.Script.LanguageSpec) is
            ILanguage language &&
            AssemblyResources.GetEditorLanguageBitmap(
              language.Id,
              RhinoCodeEditor.Themes.IconSize.Default) is Image image)
          {
            SetIconOverride(null);
            SetIcon(new Bitmap(image));
            OnDisplayExpired(true);
          }
        });
        item.ToolTipText = "Reset component icon to default script language icon";
      }

      Menu_AppendSeparator(menu);
    }

    /// <summary>
    /// Opens the script from the context, which owns the script and its editor.
    /// </summary>
    void Menu_OpenScriptEditorClicked(object sender, EventArgs e)
    {
      Context.OpenScript();
    }
    #endregion
  }
}
