/*
 * A Grasshopper generic-object parameter that serves as an input or output variable of a script
 * component. It carries a variable name (NickName), an optional human-readable name (Name), an
 * optional tooltip that overrides Description, an access mode and a value converter (type hint).
 * Menu handlers first record an undo event and then call a private Set* method, which applies the
 * value, raises change events, redraws and calls ParamsApply on the owning IScriptObject so the
 * script side picks up the change. Read and Write persist the converter id, flags, tooltip and
 * access, and UpdateConverters remaps the converter when the host language or parameter type
 * changes. Each undo action stores a value and swaps it with the current one on every undo or
 * redo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo;

using GH_IO.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;

using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

using RhinoCodePluginGH.Controls;

namespace RhinoCodePluginGH.Parameters
{
  public sealed class ScriptVariableParam : Param_GenericObject, IScriptParameter
  {
    /// <summary>
    /// User-entered tooltip. While it is blank, Description follows the converter's description
    /// through UpdateFromConverter; otherwise Description is set to this text.
    /// </summary>
    private string _descriptionOverride = string.Empty;
    /// <summary>
    /// Archive layout marker. Its integer value is written under "ScriptParameterVersion" by Write.
    /// </summary>
    private enum ArchiveVersion
    {
      ReleaseEight = 0,
      ReleaseEightPointSeven = 1,
      ReleaseEightPointTen = 2
    }

    /// <summary>
    /// The GooConverter is the default, and the Converter setter also falls back to it when given
    /// null.
    /// </summary>
    private IParamValueConverter _converter = Grasshopper1.GooConverter; // Set default variant converter.

    public override Guid ComponentGuid { get; } = new Guid("08908DF5-FA14-4982-9AB2-1AA0927566AA");

    public override GH_Exposure Exposure { get; } = GH_Exposure.hidden;

    /// <summary>
    /// When false, Menu_AppendHintItems adds only an empty converter selector instead of the list
    /// of hints.
    /// </summary>
    public bool ShowHints { get; set; } = true;

    #region Assembly Resource IO

    private System.Drawing.Bitmap _icon;

    #endregion

    #region Properties

    /// <summary>
    /// Chooses which access menu an input shows: three Item/List/Tree entries when true, or a
    /// single List toggle when false.
    /// </summary>
    public bool AllowTreeAccess
    {
      get;
      set;
    }

    /// <summary>
    /// True when the parameter has any error-level runtime message, or when its converter is a
    /// MissingConverter. Read installs a MissingConverter when a stored hint id cannot be resolved.
    /// </summary>
    public bool HasErrors
    {
      get
      {
        if
        (
          RuntimeMessages(GH_RuntimeMessageLevel.Error).Any() ||
          this.Converter is MissingConverter
        )
        {
          return true;
        }

        return false;
      }
    }

    // NickName is the reference name in the script so map to VariableName.
    public override string NickName
    {
      get
      {
        return base.NickName;
      }
      set
      {
        base.NickName = value;
      }
    }

    // Name is the pretty name.
    public override string Name
    {
      get
      {
        return base.Name;
      }
      set
      {
        base.Name = value;
      }
    }

    #endregion

    /// <summary>
    /// The default variable name is "var".
    /// </summary>
    public ScriptVariableParam()
      : this("var") { }

    /// <summary>
    /// After both assignments, Name and NickName hold the same text, so HasPrettyName starts out
    /// false.
    /// </summary>
    public ScriptVariableParam(string name)
    {
      VariableName = name;
      PrettyName = name;

      Category = "Maths";
      SubCategory = "Script";

      // Sets the script icon and, because no tooltip is set yet, copies the default converter's
      // description into Description.
      UpdateFromConverter();
    }

    /// <summary>
    /// The base data is read first. Every extra item below is optional, and an item that is absent
    /// leaves the current value in place.
    /// </summary>
    public override bool Read(GH_IReader reader)
    {
      bool readData = base.Read(reader);

      // Check for converter and hasn't been set by previous scripting component (ScriptParams)
      if (reader.ItemExists("TypeHintID"))
      {
        // GetConverter can return a converter whose id differs from the one requested, and that
        // mismatch is treated as "not found".
        Guid hintId = reader.GetGuid("TypeHintID");
        this.Converter = Grasshopper1.GetConverter(hintId);
        if (this.Converter.Id.Id != hintId)
        {
          // The MissingConverter keeps the requested id. Write then saves that same id back, so
          // the hint survives a round trip, and OnVolatileDataCollected reports the error.
          this.Converter = new MissingConverter(hintId, $"Parameter \"{GetParamRepr()}\" failed to find Type Hint. (Missing Hint: {hintId})");
        }
        else if (Converter.Id.Id == CastConverter.Identity.Id)
        {
          // A cast hint stores extra data that only a fresh CastConverter can read. If that read
          // fails, the converter returned by GetConverter stays in place.
          CastConverter cb = new CastConverter();
          if (cb.Read(reader))
          {
            this.Converter = cb;
          }
        }
      }

      var ch = false;
      if (reader.TryGetBoolean("ShowTypeHints", ref ch))
      {
        ShowHints = ch;
      }

      var th = false;
      if (reader.TryGetBoolean("AllowTreeAccess", ref th))
      {
        AllowTreeAccess = th;
      }

      var tt = string.Empty;
      if (reader.TryGetString("ToolTip", ref tt))
      {
        ToolTip = tt;
      }

      if (reader.ItemExists("ScriptParamAccess"))
      {
        try
        {
          // The stored integer is cast to GH_ParamAccess. Any exception while reading is
          // swallowed, and the current Access is kept.
          Access = (GH_ParamAccess)reader.GetInt32("ScriptParamAccess");
        }
        catch { }
      }

      // Enforce rational default
      if (string.IsNullOrEmpty(NickName) && !string.IsNullOrEmpty(Name))
      {
        // Example: NickName "" with Name "x" becomes NickName "x" with Name "". In the other
        // branch, an empty Name with NickName "a" gets Name "a", so the parameter has no pretty
        // name.
        NickName = Name;
        Name = string.Empty;
      }
      else if (string.IsNullOrEmpty(Name))
      {
        Name = NickName;
      }

      return readData;
    }

    /// <summary>
    /// The base data is written first, then the hint, flags, tooltip, access and archive version
    /// that Read looks for.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      bool writeData = base.Write(writer);

      if (Converter is MissingConverter mc)
      {
        // A missing hint writes the id it failed to resolve, not its own id, so reopening the file
        // once the hint is available restores it.
        writer.SetGuid("TypeHintID", mc.ConverterId);
      }
      else
      {
        writer.SetGuid("TypeHintID", this.Converter.Id.Id);

        ScriptParamTemplate.SetConverterData(writer, Converter);
      }

      if (Converter is CastConverter cc)
      {
        // CastConverter writes its own extra data here, which is the data Read passes to
        // CastConverter.Read.
        cc.Write(writer);
      }

      writer.SetBoolean("ShowTypeHints", ShowHints);
      writer.SetBoolean("AllowTreeAccess", AllowTreeAccess);
      writer.SetString("ToolTip", ToolTip);

      writer.SetInt32("ScriptParamAccess", (int)Access);

      writer.SetInt32("ScriptParameterVersion", (int)ScriptParameterVersion);
      return writeData;
    }

    /// <summary>
    /// Append the component menu items, including parent's menu items.
    /// </summary>
    /// <param name="menu"></param>
    public override bool AppendMenuItems(ToolStripDropDown menu)
    {
      // The base menu is built first and then rearranged. Its first item is removed, and the
      // variable-name box, the Name and Tooltip submenus and a separator (plus Preview for
      // outputs) are inserted at the top.
      bool baseResult = base.AppendMenuItems(menu);

      menu.MinimumSize = new System.Drawing.Size(width: 200, height: 0);

      #region Replace Params.Input stuff with our own custom stuff

      ToolStripTextBox textBox = new ToolStripTextBox
      {
        BorderStyle = BorderStyle.FixedSingle
      };

      textBox.TextBox.Width = 200;
      // Tag keeps the name from when the menu opened, so Escape can restore it after live edits.
      textBox.Text = VariableName;
      textBox.Tag = VariableName;

      // TextChanged applies each keystroke as an edit, while KeyDown commits or reverts and closes
      // the menu.
      textBox.KeyDown += OnVariableNameKeyDown;
      textBox.TextChanged += OnVariableNameChange;

      // Human-readable pretty name
      string prettyName = HasPrettyName ? PrettyName : string.Empty;

      // Insert custom pretty name field
      var nameItem = Menu_AppendItem(menu, "Name (for humans, optional):");
      // Enter in this box is handled by OnPrettyNameKeyDown. The field starts empty when Name
      // equals NickName.
      var nameItemTextBox = Menu_AppendTextItem(nameItem.DropDown, prettyName, OnPrettyNameKeyDown, null, true, 200, true);
      nameItemTextBox.ToolTipText = "This is .Name property of input parameter";

      // Remove Name item that will show in the menu...
      menu.Items.Remove(nameItem);

      // Insert custom tooltip field
      var descItem = Menu_AppendItem(menu, "Tooltip (optional):");

      // The tooltip box is multiline and accepts Return. Because OnToolTipKeyDown commits on
      // Enter, Return commits the text instead of adding a line break.
      var descItemTextBox = Menu_AppendTextItem(descItem.DropDown, this.ToolTip, OnToolTipKeyDown, null, true, 200, true);
      descItemTextBox.ToolTipText = "This is .Description property of input parameter";
      descItemTextBox.TextBox.AcceptsReturn = true;
      descItemTextBox.TextBox.Multiline = true;
      descItemTextBox.AutoSize = false;
      descItemTextBox.Height = 100;

      // Both submenu items are appended only to build them and are then taken out, so they can be
      // reinserted at fixed positions at the top.
      menu.Items.Remove(descItem);

      // Rmove VariableName from from Name generic menu entry, since it is used as NickName for input param...
      // Visualization: if param is name 'var' we should not display it twice
      // variable name
      // or variable name (human-readable name)
      menu.Items.RemoveAt(0);

      // Add preview toggle as a first entry for output parameter Menu
      if (Kind == GH_ParamKind.output)
      {
        // The Preview item is appended and then moved to index 0. The four inserts below push it
        // down, so for outputs it ends up just under the separator.
        var menu_preview = Menu_AppendItem(menu, "Preview", Menu_PreviewToggled, AssemblyResources.GetImage("Object_Preview_On_20x20"), true, !Hidden);
        menu_preview.ToolTipText = Hidden ? "Enable Preview" : "Disable Preview";
        menu.Items.Remove(menu_preview);
        menu.Items.Insert(0, menu_preview);
      }

      // Each insert goes to index 0, so the inserts run in reverse. The final order from the top
      // is text box, Name, Tooltip, separator.
      menu.Items.Insert(0, new ToolStripSeparator());
      menu.Items.Insert(0, descItem);
      menu.Items.Insert(0, nameItem);
      menu.Items.Insert(0, textBox);

      #endregion

      return baseResult;
    }

    /// <summary>
    /// Called by the grasshopper UI AFTER AppendMenuItems + additional implementer menu items.
    /// </summary>
    /// <param name="menu"></param>
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
      // Only inputs get the Required toggle and the access items. Every parameter gets the
      // converter hint items at the end.
      base.AppendAdditionalMenuItems(menu);

      if (this.Kind == GH_ParamKind.input)
      {
        #region "Optional || Required" modifier

        // Horizontal divider
        Menu_AppendSeparator(menu);

        // The item is checked when the input is not Optional, and clicking it flips Optional
        // through OnRequiredClicked.
        var additionalItem = Menu_AppendItem(menu, "Required", OnRequiredClicked, AssemblyResources.GetImage("Modifier_InputIsRequired"), true, !base.Optional);
        additionalItem.ToolTipText = "When checked, input is required for script to run";

        #endregion

        if (AllowTreeAccess)
        {
          #region "Item || List || Tree" access

          // Input Parameter Access Settings
          Menu_AppendItem(menu, "Item Access", Menu_ItemAccessClicked, AssemblyResources.GetImage("Access_Item_16x16"), true, Access == GH_ParamAccess.item);
          Menu_AppendItem(menu, "List Access", Menu_ListAccessClicked, AssemblyResources.GetImage("Access_List_16x16"), true, Access == GH_ParamAccess.list);
          Menu_AppendItem(menu, "Tree Access", Menu_TreeAccessClicked, AssemblyResources.GetImage("Access_Tree_16x16"), true, Access == GH_ParamAccess.tree);

          #endregion
        }
        else
        {
          #region "List" access

          // Input Parameter Access Settings
          Menu_AppendItem(menu, "List", Menu_ListToggled, true, Access == GH_ParamAccess.list);

          #endregion

        }
      }

      // Append Converters
      Menu_AppendHintItems(menu);
    }

    /// <summary>
    /// Missing and cast hints get no extract item. Goo hints use the base implementation. Any other
    /// hint gets a custom item, enabled only when the parameter has no incoming wires.
    /// </summary>
    protected override void Menu_AppendExtractParameter(ToolStripDropDown menu)
    {
      if (Converter is MissingConverter || Converter is CastConverter)
      {
        return;
      }

      if (Converter is GooConverter)
      {
        base.Menu_AppendExtractParameter(menu);
        return;
      }

      Menu_AppendItem(menu, "Extract parameter", Menu_ExtractClicked, SourceCount == 0);
    }

    #region Help Source

    /// <summary>
    /// Builds the HTML help page from a fixed title, description and remark.
    /// </summary>
    protected override string HtmlHelp_Source()
    {
      GH_HtmlFormatter formatter = new GH_HtmlFormatter(this)
      {
        Title = "Script parameter",
        Description = "Represents a collection of Script variables. This parameter type is used in Script components in order to convert and simplify input data. All data in Grasshopper is stored in special classes that make it harder to use the data directly. This parameter type converts a number of Grasshopper types into the corresponding primitive type: (integers, floating point numbers, strings, On3dPoints, OnCircles etc.). <BR><BR> Esoteric types are not converted and will be exposed without translation. Use the utility methods of the scripting language to gain more information regarding input data.",
        ContactURI = "https://forum.example/"
      };

      formatter.AddRemark("By default, all data that flows through a Script parameter is stored as a Variant (System.Object in .NET), however you can specify a type hint which will cause data to be stored as, or converter to a non-generic type. Only override the type hint when you are certain the hint is valid. For example, it is not allowed to add a [Color] hint when the input data is of type Brep.");

      return formatter.HtmlFormat();
    }

    #endregion Help Source

    #region Event Handlers

    /// <summary>
    /// Enter raises NickNameAccepted for the live-edited name, and Escape restores the name saved
    /// in Tag. Any other key returns early, so the menu stays open.
    /// </summary>
    private void OnVariableNameKeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        ToolStripTextBox textBox = sender as ToolStripTextBox;
        if (textBox == null) return;

        switch (e.KeyCode)
        {
          case Keys.Enter:
            OnObjectChanged(GH_ObjectEventType.NickNameAccepted);
            break;
          case Keys.Escape:
            VariableName = $"{textBox.Tag}";
            break;
          default:
            return;
        }

        // Disposing the owning drop-down closes the menu. The component layout is then expired so
        // the label is redrawn.
        textBox.Owner.Dispose();

        Attributes.GetTopLevel.ExpireLayout();
        Instances.RedrawCanvas();
      }
      catch { /* Unimportant exception. */ }
    }

    /// <summary>
    /// Whitespace-only text is ignored so a name can never be blank. The equality check runs before
    /// Trim, so "a " still differs from an existing "a" and is then applied as "a".
    /// </summary>
    private void OnVariableNameChange(object sender, EventArgs e)
    {
      try
      {
        ToolStripTextBox textBox = sender as ToolStripTextBox;

        if (textBox == null) return;
        string nickName = textBox.Text;

        if (string.IsNullOrWhiteSpace(nickName)) return;     // Empty fallback

        if (VariableName == nickName) return;                // Don't waste time...

        nickName = nickName.Trim();

        // The undo event is recorded before the change, because the undo action captures the
        // current, old name in its constructor.
        RecordVariableNameUndoEvent("Variable Name Change");
        SetVariableName(nickName);
      }
      catch { /* Unimportant exception. */ }
    }

    /// <summary>
    /// A blank pretty name falls back to VariableName. That makes Name equal NickName again, so
    /// HasPrettyName becomes false.
    /// </summary>
    private void OnPrettyNameKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
    {
      try
      {
        if (Keys.Enter == e.KeyCode)
        {
          string value = sender.Text?.Trim() ?? string.Empty;
          if (string.IsNullOrWhiteSpace(value))
          {
            // Fallback version of the pretty (human) name is the nick name.
            value = VariableName;
          }

          RecordPrettyNameUndoEvent("Variable Name (Human-readable) Change");
          SetPrettyName(value);
        }
      }
      catch { /* Unimportant exception. */ }
    }

    /// <summary>
    /// A blank tooltip is accepted. The ToolTip setter then restores the converter's description as
    /// Description.
    /// </summary>
    private void OnToolTipKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
    {
      try
      {
        if (Keys.Enter == e.KeyCode)
        {
          string value = sender.Text?.Trim() ?? string.Empty;

          RecordTooltipUndoEvent("Variable Tooltip Change");
          SetTooltip(value);
        }
      }
      catch { /* Unimportant exception. */ }
    }

    /// <summary>
    /// The undo record captures the old Optional value, and then the value is flipped.
    /// </summary>
    private void OnRequiredClicked(object sender, EventArgs e)
    {
      RecordOptionalUndoEvent("Input Is Required/Optional Changed");

      SetOptional(!base.Optional);
    }

    /// <summary>
    /// The early returns in the three access handlers avoid undo records that would change nothing.
    /// </summary>
    private void Menu_ItemAccessClicked(object sender, EventArgs e)
    {
      if (Access == GH_ParamAccess.item) return;

      RecordAccessUndoEvent("Variable Access Change (Item)");
      SetAccess(GH_ParamAccess.item);
    }

    private void Menu_ListAccessClicked(object sender, EventArgs e)
    {
      if (Access == GH_ParamAccess.list) return;

      RecordAccessUndoEvent("Variable Access Change (List)");
      SetAccess(GH_ParamAccess.list);
    }

    private void Menu_TreeAccessClicked(object sender, EventArgs e)
    {
      if (Access == GH_ParamAccess.tree) return;

      RecordAccessUndoEvent("Variable Access Change (Tree)");
      SetAccess(GH_ParamAccess.tree);
    }

    /// <summary>
    /// Toggles between item and list. Any other access value raises an assertion and falls back to
    /// item access.
    /// </summary>
    private void Menu_ListToggled(object sender, EventArgs e)
    {
      RecordAccessUndoEvent("Variable Access Toggle");

      switch (Access)
      {
        case GH_ParamAccess.item:
          SetAccess(GH_ParamAccess.list);
          break;
        case GH_ParamAccess.list:
          SetAccess(GH_ParamAccess.item);
          break;
        default:
          Tracing.Assert(new Guid("{CD55F9F7-73D8-4707-9286-9BD475931A00}"), $"Script Variable Parameter has an invalid Access flag: {Access}");
          SetAccess(GH_ParamAccess.item);
          break;
      }
    }

    /// <summary>
    /// Lists the converters for the owning component's language. An empty selector is shown when
    /// hints are hidden, the converter is null or no converters exist.
    /// </summary>
    private void Menu_AppendHintItems(ToolStripDropDown menu)
    {
      IEnumerable<IParamValueConverter> converters = Grasshopper1.GetConverters(GetScriptLanguageSpec());

      if (!ShowHints || Converter == null || !converters.Any())
      {
        menu.Items.Add(ConverterSelectorMenuItem.CreateEmpty());
        return;
      }

      var converterMenu = new ConverterSelectorMenuItem(Converter, converters)
      {
        Image = AssemblyResources.GetImage("TypeHints_16x16")
      };

      converterMenu.ConverterSelected += Menu_HintConverterSelected;
      menu.Items.Add(converterMenu);
    }

    /// <summary>
    /// Picking the converter instance that is already current does nothing, so no empty undo record
    /// is made.
    /// </summary>
    private void Menu_HintConverterSelected(object sender, EventArgs e)
    {
      if (sender is ConverterSelectorMenuItem converterMenu &&
          !ReferenceEquals(Converter, converterMenu.Converter))
      {
        RecordConverterUndoEvent("Variable Hint Change");

        SetConverter(converterMenu.Converter);
      }
    }

    /// <summary>
    /// Asks the converter to build a standalone parameter holding this parameter's persistent data,
    /// placed 120 units to the left. It adds that parameter to the document with an undo record,
    /// wires it in as a source and recomputes. If there is no document, the new parameter is
    /// discarded.
    /// </summary>
    private void Menu_ExtractClicked(object sender, EventArgs e)
    {
      var param = Converter.CreateParameter(PersistentData, -1);
      param.CreateAttributes();
      param.NewInstanceGuid();
      param.Attributes.Selected = false;
      param.Attributes.Pivot = new System.Drawing.PointF(Attributes.Pivot.X - 120, Attributes.Pivot.Y);
      param.Attributes.ExpireLayout();

      if (param.Attributes is GH_FloatingParamAttributes f)
      {
        f.PerformLayout();
      }

      GH_Document doc = OnPingDocument();
      if (doc == null)
      {
        Tracing.Assert(new Guid("{D74F80C4-CA72-4dbd-8597-450D27098F55}"), "Document could not be located.");
        return;
      }

      doc.UndoUtil.CreateAddObjectEvent("Script Param Extract", param);
      doc.AddObject(param, false);
      AddSource(param);
      ExpireSolution(true);
    }

    /// <summary>
    /// Uses the document's built-in preview undo record, then flips Hidden.
    /// </summary>
    private void Menu_PreviewToggled(object sender, EventArgs e)
    {
      RecordPreviewUndoEvent("Preview");

      SetHidden(!Hidden);
    }

    #endregion

    #region IScriptComponent Support

    #region Properties

    /// <summary>
    /// The variable name is stored in NickName. While there is no pretty name, Name follows it, so
    /// the two stay equal. Example: "x"/"x" set to "y" gives "y"/"y", but Name "Radius" with
    /// NickName "r" set to "rad" keeps Name "Radius".
    /// </summary>
    public string VariableName
    {
      get => base.NickName;
      set
      {
        if (!HasPrettyName)
        {
          base.Name = value;
        }
        base.NickName = value;
      }
    }

    /// <summary>
    /// The pretty name is stored directly in Name, so setting it to the NickName text clears
    /// HasPrettyName.
    /// </summary>
    public string PrettyName
    {
      get => base.Name;
      set => base.Name = value;
    }

    /// <summary>
    /// A whitespace-only value makes UpdateFromConverter restore the converter description, because
    /// HasToolTip is then false. Any other value replaces Description directly.
    /// </summary>
    public string ToolTip
    {
      get => _descriptionOverride;
      set
      {
        _descriptionOverride = value;
        
        if (string.IsNullOrWhiteSpace(_descriptionOverride))
        {
          UpdateFromConverter();
        }
        else
        {
          Description = _descriptionOverride;
        }
      }
    }

    /// <summary>
    /// Maps by offset from ScriptParamAccess.Item, using GH_ParamAccess values item=0, list=1 and
    /// tree=2. For example, list access maps to Item + 1.
    /// </summary>
    ScriptParamAccess IScriptParameter.Access
    {
      get { return ScriptParamAccess.Item + (int)Access; }
      set { Access = (GH_ParamAccess)(value - ScriptParamAccess.Item); }
    }

    /// <summary>
    /// The setter does not refresh the icon or description. Callers follow it with
    /// UpdateFromConverter where that is needed.
    /// </summary>
    public IParamValueConverter Converter
    {
      get => _converter;
      set
      {
        if (value == null) // When would be be null?!
        {
          value = Grasshopper1.GooConverter;
        }

        this._converter = value;
      }
    }

    /// <summary>
    /// Builds the runtime description of this variable. A file-path hint gives the File kind, and
    /// outputs carry no persistent data and are not attached. The visibility flag is the inverse of
    /// Hidden.
    /// </summary>
    public RhinoCodePlatform.GH.ScriptParam CreateScriptParam()
    {
      ScriptParamAccess access = ScriptParamAccess.Item + (int)Access;
      ScriptParamKind kind = Converter is FilePathConverter ? ScriptParamKind.File : ScriptParamKind.Regular;

      var paramPersistData = (Kind == GH_ParamKind.output) ? null : PersistentData;
      var paramAttach = (Kind != GH_ParamKind.output);
      
      var scriptParam = new GH_ScriptParam(VariableName, GetParamType(), PrettyName, this.Description, access, paramPersistData, kind, false, paramAttach, !Hidden, Optional);

      return scriptParam;
    }

    public bool HasPrettyName
    {
      // Null is treated as empty on both sides, so a null Name and an empty NickName count as
      // having no pretty name.
      get { return (this.Name ?? string.Empty) != (this.NickName ?? string.Empty); }
    }

    public bool HasToolTip
    {
      get { return !string.IsNullOrWhiteSpace(_descriptionOverride); }
    }

    /// <summary>
    /// Item access uses the converter's target type directly, while list and tree access wrap it
    /// through ListConverter or TreeConverter. Any other case yields ParamType.Any.
    /// </summary>
    public ParamType GetParamType()
    {
      var converter = Converter;
      if (converter != null)
      {
        switch (Access)
        {
          case GH_ParamAccess.item:
            return converter.TargetType;
          case GH_ParamAccess.list:
            return ListConverter.GetTargetType(converter);
          case GH_ParamAccess.tree:
            return TreeConverter.GetTargetType(converter);
        }
      }

      return ParamType.Any;
    }

    #endregion

    /// <summary>
    /// The legacy nickname becomes both names. The legacy instance id is kept, and the incoming
    /// wires are re-added. UpdateFromConverter runs last because the Converter setter alone does
    /// not refresh the icon or description.
    /// </summary>
    public static ScriptVariableParam FromLegacyInput(Param_ScriptVariable legacy)
    {
      var result = new ScriptVariableParam(legacy.NickName)
      {
        Access = legacy.Access,
        AllowTreeAccess = legacy.AllowTreeAccess,
        ShowHints = legacy.ShowHints
      };

      var typeHint = legacy.TypeHint;
      if (typeHint != null)
      {
        result.Converter = Grasshopper1.GetConverter(typeHint.HintID);
      }

      result.NewInstanceGuid(legacy.InstanceGuid);

      // Connect the incoming wires.
      foreach (var sourceParam in legacy.Sources)
      {
        result.AddSource(sourceParam);
      }

      result.UpdateFromConverter();

      return result;
    }

    /// <summary>
    /// Outputs carry over only the name, the access mode and the instance id.
    /// </summary>
    public static ScriptVariableParam FromLegacyOutput(Param_GenericObject legacy)
    {
      var result = new ScriptVariableParam(legacy.NickName)
      {
        Access = legacy.Access
      };

      result.NewInstanceGuid(legacy.InstanceGuid);

      return result;
    }

    #endregion IScriptComponent Support

    #region Undo Actions

    /// <summary>
    /// Each Record* method below captures the current state through its action's constructor, and
    /// does nothing when the parameter is not in a document.
    /// </summary>
    private void RecordVariableNameUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new VariableNameUndoAction(this)));
    }

    private void RecordPrettyNameUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new PrettyNameUndoAction(this)));
    }

    private void RecordTooltipUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new TooltipUndoAction(this)));
    }

    private void RecordOptionalUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new OptionalUndoAction(this)));
    }

    private void RecordAccessUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new AccessUndoAction(this)));
    }

    private void RecordConverterUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordEvent(new GH_UndoRecord(name, new ConverterUndoAction(this)));
    }

    private void RecordPreviewUndoEvent(string name)
    {
      GH_Document doc = OnPingDocument();

      if (doc == null)
        return;

      doc.UndoUtil.RecordPreviewEvent(name, this);
    }

    /// <summary>
    /// Undo and redo both call the same update, which applies the stored value and keeps the
    /// previous one. One record therefore alternates between the two states each time it is
    /// replayed.
    /// </summary>
    private abstract class StateUndoAction<TState> : GH_ObjectUndoAction
    {
      protected TState m_state;

      protected abstract void UpdateScriptVariableParam(ScriptVariableParam scriptParam);

      protected StateUndoAction(Guid object_id) : base(object_id) { }

      /// <summary>
      /// An object that is not a ScriptVariableParam is skipped.
      /// </summary>
      protected sealed override void Object_Redo(GH_Document doc, IGH_DocumentObject obj)
      {
        var scriptParam = obj as ScriptVariableParam;
        if (scriptParam == null)
          return;

        UpdateScriptVariableParam(scriptParam);
      }

      protected sealed override void Object_Undo(GH_Document doc, IGH_DocumentObject obj)
      {
        var scriptParam = obj as ScriptVariableParam;
        if (scriptParam == null)
          return;

        UpdateScriptVariableParam(scriptParam);
      }
    }

    /// <summary>
    /// Stores the variable name. Replaying it goes through SetVariableName, so validation and
    /// ParamsApply run again.
    /// </summary>
    private sealed class VariableNameUndoAction : StateUndoAction<string>
    {
      public VariableNameUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        m_state = scriptParam.VariableName;
      }

      protected override void UpdateScriptVariableParam(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.VariableName;
        scriptParam.SetVariableName(m_state);
        m_state = preState;
      }
    }

    /// <summary>
    /// Stores the pretty name and swaps it in through SetPrettyName.
    /// </summary>
    private sealed class PrettyNameUndoAction : StateUndoAction<string>
    {
      public PrettyNameUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        m_state = scriptParam.PrettyName;
      }

      protected override void UpdateScriptVariableParam(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.PrettyName;
        scriptParam.SetPrettyName(m_state);
        m_state = preState;
      }
    }

    /// <summary>
    /// Stores the tooltip. Swapping it back in through SetTooltip also restores the converter
    /// description when the stored tooltip is blank.
    /// </summary>
    private sealed class TooltipUndoAction : StateUndoAction<string>
    {
      public TooltipUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        m_state = scriptParam.ToolTip;
      }

      protected override void UpdateScriptVariableParam(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.ToolTip;
        scriptParam.SetTooltip(m_state);
        m_state = preState;
      }
    }

    /// <summary>
    /// Stores Optional and swaps it in through SetOptional, which recomputes the solution.
    /// </summary>
    private sealed class OptionalUndoAction : StateUndoAction<bool>
    {
      public OptionalUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        m_state = scriptParam.Optional;
      }

      protected override void UpdateScriptVariableParam(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.Optional;
        scriptParam.SetOptional(m_state);
        m_state = preState;
      }
    }

    /// <summary>
    /// Uses the same swap pattern as StateUndoAction, written directly against GH_ObjectUndoAction,
    /// for the access mode.
    /// </summary>
    private sealed class AccessUndoAction : GH_ObjectUndoAction
    {
      private GH_ParamAccess _accessState;

      public AccessUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        _accessState = scriptParam.Access;
      }

      protected override void Object_Redo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (!(obj is ScriptVariableParam scriptParam))
        {
          return;
        }

        UpdateScript(scriptParam);
      }

      protected override void Object_Undo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (!(obj is ScriptVariableParam scriptParam))
        {
          return;
        }

        UpdateScript(scriptParam);
      }

      private void UpdateScript(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.Access;
        scriptParam.SetAccess(_accessState);
        _accessState = preState;
      }
    }

    /// <summary>
    /// Keeps a reference to the converter instance itself, not its id, and swaps it in through
    /// SetConverter.
    /// </summary>
    private sealed class ConverterUndoAction : GH_ObjectUndoAction
    {
      private IParamValueConverter _converterState;

      public ConverterUndoAction(ScriptVariableParam scriptParam)
        : base(scriptParam.InstanceGuid)
      {
        _converterState = scriptParam.Converter;
      }

      protected override void Object_Redo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (!(obj is ScriptVariableParam scriptParam))
        {
          return;
        }

        UpdateScript(scriptParam);
      }

      protected override void Object_Undo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (!(obj is ScriptVariableParam scriptParam))
        {
          return;
        }

        UpdateScript(scriptParam);
      }

      private void UpdateScript(ScriptVariableParam scriptParam)
      {
        var preState = scriptParam.Converter;
        scriptParam.SetConverter(_converterState);
        _converterState = preState;
      }
    }

    #endregion

    #region Component Overrides

    protected override System.Drawing.Bitmap Icon => _icon;

    /// <summary>
    /// Any hint other than Goo adds a first line naming it. For example, a converter named "int"
    /// gives "{Type Hint: int}" followed by the base description.
    /// </summary>
    public override string InstanceDescription
    {
      get
      {
        if (Converter is GooConverter)
        {
          return base.InstanceDescription;
        }

        var builder = new StringBuilder();
        builder.AppendFormat("{{Type Hint: {0}}}", Converter.Id.Name);
        builder.AppendLine();
        builder.Append(base.InstanceDescription);
        return builder.ToString();
      }
    }

    #endregion

    #region Component Methods

    /// <summary>
    /// Null falls back to LanguageSpec.Any. The current converter is first replaced by the instance
    /// with the same id from this language's set, except for file-path hints. Language-specific
    /// remapping then follows, and the icon and description are refreshed at the end.
    /// </summary>
    public void UpdateConverters(LanguageSpec langSpec)
    {
      langSpec ??= LanguageSpec.Any;

      var converters = Grasshopper1.GetConverters(langSpec);

      var prevConverter = Converter;
      if (prevConverter != null && prevConverter.Id != FilePathConverter.Identity)
      {
        var foundSameConv = converters.FirstOrDefault(h => h.Id == prevConverter.Id);
        if (foundSameConv != null)
        {
          Converter = foundSameConv;
        }
      }

      if (LanguageSpec.Python.Matches(langSpec))
      {
        // For Python, a Goo hint becomes the configured Python converter, and double or non-file
        // string hints become the Python float or string converters.
        if (Converter is GooConverter)
        {
          Converter = Grasshopper1.GetConfiguredPythonConverter();
        }
        else if (Converter.TargetType.Type == typeof(double))
        {
          Converter = Grasshopper1.PythonFloatConverter;
        }
        else if (Converter.TargetType.Type == typeof(string) && Converter.Id != FilePathConverter.Identity)
        {
          Converter = Grasshopper1.PythonStringConverter;
        }
      }
      else if (LanguageSpec.CSharp.Matches(langSpec))
      {
        // For C#, the Python dynamic converter falls back to Goo, and double or non-file string
        // hints become the plain double or string converters.
        if (Converter is PythonDynamicConverter)
        {
          Converter = Grasshopper1.GooConverter;
        }
        else if (Converter.TargetType.Type == typeof(double))
        {
          Converter = Grasshopper1.DoubleConverter;
        }
        else if (Converter.TargetType.Type == typeof(string) && Converter.Id != FilePathConverter.Identity)
        {
          Converter = Grasshopper1.StringConverter;
        }
      }
      else if (Converter == null)
      {
        Converter = Grasshopper1.GooConverter;
      }

      UpdateFromConverter();
    }

    public void UpdateConverters(LanguageSpec langSpec, ParamType paramType)
    {
      var prevConverter = Converter;
      // Looks up a converter for the requested type. A file-path hint is kept when the found
      // converter targets Any or the same type. With no match, a specific type gets a
      // CastConverter, and Any sets null, which the setter turns into Goo. The icon and
      // description are not refreshed here.
      if (Grasshopper1.TryGetConverter(langSpec, paramType.Type, out var converter))
      {
        if (prevConverter is FilePathConverter &&
            (converter.TargetType == ParamType.Any || converter.TargetType == prevConverter.TargetType))
        {
          return;
        }

        Converter = converter;
      }
      else
      {
        if (paramType != ParamType.Any)
        {
          Converter = new CastConverter(paramType);
        }
        else
        {
          Converter = null;
        }
      }
    }

    #endregion

    #region GH_Component Overrides

    /// <summary>
    /// Runs after data collection. ValidateVariableName clears the runtime messages, so the
    /// missing-hint error must be added after it.
    /// </summary>
    protected override void OnVolatileDataCollected()
    {
      base.OnVolatileDataCollected();

      // Dirty runtime side of things...
      ValidateVariableName();

      // Conitionally create converter object with the reference to the document
      if (Converter is FilePathConverter)
      {
        GH_Document doc = OnPingDocument();

        if (doc != null && Grasshopper1.TryGetDocumentUri(doc, out Uri uri))
        {
          // A new FilePathConverter is built on each collection, so it picks up the document's
          // current location.
          Converter = new FilePathConverter(uri);
        }
      }

      if (Converter is MissingConverter mc)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, mc.MissingMessage);
      }
    }

    #endregion

    #region Param<T> Commit

    /// <summary>
    /// The Set* methods below share one pattern: assign, raise an object-changed event, redraw, and
    /// push the change to the owning script through UpdateScriptObject. They are used both by menu
    /// handlers and by undo actions.
    /// </summary>
    private void SetVariableName(string name)
    {
      VariableName = name;

      ValidateVariableName();

      OnObjectChanged(GH_ObjectEventType.Custom, VariableName);
      Attributes.GetTopLevel.ExpireLayout();
      Instances.RedrawCanvas();
      UpdateScriptObject();
    }

    private void SetPrettyName(string name)
    {
      // Unlike SetVariableName, there is no validation here, since the pretty name is not a script
      // identifier.
      PrettyName = name;

      OnObjectChanged(GH_ObjectEventType.Custom, PrettyName);
      Attributes.GetTopLevel.ExpireLayout();
      Instances.RedrawCanvas();
      UpdateScriptObject();
    }

    private void SetTooltip(string tooltip)
    {
      ToolTip = tooltip;

      OnObjectChanged(GH_ObjectEventType.Custom, ToolTip);
      Attributes.GetTopLevel.ExpireLayout();
      Instances.RedrawCanvas();
      UpdateScriptObject();
    }

    private void SetOptional(bool optional)
    {
      Optional = optional;

      OnObjectChanged("optional_changed", Optional);
      Attributes.GetTopLevel.ExpireLayout();
      Instances.RedrawCanvas();
      UpdateScriptObject();
      // Changing Optional recomputes the solution, while the name and tooltip setters only redraw.
      ExpireSolution(true);
    }

    private void SetAccess(GH_ParamAccess access)
    {
      Access = access;

      OnObjectChanged(GH_ObjectEventType.Options);
      UpdateScriptObject();
      ExpireSolution(true);
    }

    /// <summary>
    /// Refreshes the icon and description from the new converter, then expires through the private
    /// overload, which picks the component or the parameter depending on Kind.
    /// </summary>
    private void SetConverter(IParamValueConverter converter)
    {
      Converter = converter;

      UpdateFromConverter();

      OnObjectChanged("hint_changed", converter);
      UpdateScriptObject();
      ExpireSolution();
    }

    /// <summary>
    /// Only the preview is expired, with no solution recompute, and then all views are redrawn.
    /// </summary>
    private void SetHidden(bool hidden)
    {
      Hidden = hidden;

      OnObjectChanged(GH_ObjectEventType.PreviewCaps);

      ExpirePreview(redraw: false);
      Instances.RedrawAll();
    }

    /// <summary>
    /// A null bitmap is ignored, keeping the previous icon. Otherwise the cached icon is dropped so
    /// the new one is drawn.
    /// </summary>
    private void SetIcon(System.Drawing.Bitmap bitmap)
    {
      if (bitmap == null)
      {
        return;
      }

      this._icon = bitmap;
      DestroyIconCache();
      OnObjectChanged(GH_ObjectEventType.Icon);
    }

    /// <summary>
    /// The generic script icon is always set first and is then replaced by the converter's own icon
    /// when one exists. Description changes only while no tooltip override is set.
    /// </summary>
    private void UpdateFromConverter()
    {
      SetIcon(AssemblyResources.GetBitmap(GetType().Assembly, "Param_Script_24x24"));

      var converter = this.Converter;
      if (converter == null)
      {
        if (!HasToolTip)
        {
          Description = "Contains a collection of script-friendly data";
        }
        return;
      }

      if (!HasToolTip)
      {
        Description = converter.Description;
      }

      if (ConverterSelectorMenuItem.TryGetConverterIcon(converter, out System.Drawing.Bitmap bitmap))
      {
        SetIcon(bitmap);
      }
    }

    /// <summary>
    /// Lets the owning script component rebuild its parameters. It does nothing when the owner is
    /// not an IScriptObject.
    /// </summary>
    private void UpdateScriptObject()
    {
      var scriptObj = Attributes.GetTopLevel.DocObject as IScriptObject;
      scriptObj?.ParamsApply();
    }

    #endregion

    #region Private Helper Methods

    /// <summary>
    /// Clears all runtime messages, then checks the name only when the owner has a specific
    /// language with syntax support. Reserved keywords are a warning in Python and an error
    /// otherwise, and invalid identifiers are an error.
    /// </summary>
    private void ValidateVariableName()
    {
      ClearRuntimeMessages();

      var langSpec = GetScriptLanguageSpec();
      if (langSpec != LanguageSpec.Any)
      {
        var languageId = RhinoCode.Languages.QueryLatest(langSpec);
        if (languageId != null)
        {
          var support = languageId.Support;
          if (support != null)
          {
            var paramRepr = GetParamRepr();
            var failedMessageParam = false;
            var failedMessageLevel = GH_RuntimeMessageLevel.Error;
            var failedMessageText = new StringBuilder();

            failedMessageText.Append(Kind == GH_ParamKind.input ? "Input" : "Output");

            if (support.Syntax.Keywords.Contains(VariableName))
            {
              failedMessageParam = true;
              failedMessageText.Append($" parameter \"{paramRepr}\"");

              if (LanguageSpec.Python.Matches(langSpec))
              {
                failedMessageLevel = GH_RuntimeMessageLevel.Warning;
                failedMessageText.AppendLine($" is using reserved keyword \"{VariableName}\" as variable name.");
                failedMessageText.Append(" Script either fails to run or might override a builtin function.");
              }
              else
              {
                failedMessageText.Append($" can not use reserved keyword \"{VariableName}\" as variable name.");
              }
            }
            else if (!support.Syntax.IsValidParam(VariableName))
            {
              failedMessageParam = true;
              failedMessageText.Append($" parameter name \"{VariableName}\" is invalid identifier");
            }

            if (failedMessageParam)
            {
              AddRuntimeMessage(failedMessageLevel, failedMessageText.ToString());
            }
          }
        }
      }
    }

    /// <summary>
    /// Example: pretty name "Radius" with variable "r" gives "Radius (r)". Without a pretty name,
    /// the result is just "r".
    /// </summary>
    private string GetParamRepr()
    {
      var parRepr = VariableName;
      if (HasPrettyName)
      {
        parRepr = $"{PrettyName} ({VariableName})";
      }
      return parRepr;
    }

    /// <summary>
    /// An output has no solution of its own to recompute, so the owning component is expired
    /// instead. An input expires itself.
    /// </summary>
    private void ExpireSolution()
    {
      if (Kind == GH_ParamKind.output)
      {
        Attributes.GetTopLevel.DocObject.ExpireSolution(true);
        return;
      }

      ExpireSolution(true);
    }

    /// <summary>
    /// Returns LanguageSpec.Any unless the owning object is an IScriptObject with a non-null
    /// language spec.
    /// </summary>
    private LanguageSpec GetScriptLanguageSpec()
    {
      LanguageSpec spec = LanguageSpec.Any;

      if (Attributes.GetTopLevel.DocObject is IScriptObject script)
      {
        if (script.LanguageSpec is { } component_spec)
        {
          spec = component_spec;
        }
      }

      return spec;
    }

    /// <summary>
    /// This is the value Write stores under "ScriptParameterVersion".
    /// </summary>
    private static ArchiveVersion ScriptParameterVersion { get; } = ArchiveVersion.ReleaseEightPointTen;

    #endregion
  }
}
