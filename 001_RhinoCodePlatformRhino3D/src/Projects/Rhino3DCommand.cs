/*
 * Models a Rhino command item of a project whose title is kept as a valid command name. Titles
 * assigned through Title or built in the kind-based constructors pass through CreateCommandName,
 * which keeps ASCII letters, digits and underscores and turns spaces into underscores. Those
 * constructors set Kind and then call InitCode, which derives a name from the Uri endpoint when no
 * title exists. Copying with flatten moves the source bytes into Text as Base64 and drops the Uri.
 * Kind is serialized next to the base data, and editing goes through a CommandEditContext bound to
 * a Rhino3DProject.
 */
using Eto.Forms;
using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Projects.Editors;
using RhinoCodePlatform.Rhino3D.Templates;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  /// <summary>
  /// A Rhino 3D command.
  /// </summary>
  sealed class Rhino3DCommand : Rhino3DCode
  {
    /// <summary>
    /// Written only when non-zero; see Write and Read.
    /// </summary>
    public Rhino3DCommandKind Kind { get; set; }

    #region title/name handling
    /// <summary>
    /// Characters allowed in a command name; lowercase input matches after upper-casing with the
    /// invariant culture.
    /// </summary>
    const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789";

    /// <summary>
    /// Validate a command name, meaning the title of the project item.
    /// A command name should be a single word with letters, numbers, and underscores.
    /// </summary>
    public static void ValidateCommandName(string name)
    {
      // The name must not be null, since foreach on null throws; an empty name passes.
      foreach (var c in name)
      {
        var s = c.ToString(CultureInfo.InvariantCulture);
        if (s == " ")
        {
          // Space characters are replaced with underscores when the command name
          // is created, so they are allowed here.
          continue;
        }

        // Each character is checked alone, e.g. "a" passes as "A" while "-" or "é" throws.
        if (!chars.Contains(s.ToUpperInvariant()))
        {
          throw new Exception(Rhino.UI.Localization.LocalizeString(
            "Invalid character",
            17));
        }
      }
    }

    public new string Title
    {
      get => base.Title;
      // Normalizes on assignment, so reading Title back can differ from the value set, e.g. "my
      // cmd-2.py" reads back as "my_cmd2".
      set => base.Title = CreateCommandName(value);
    }
    #endregion

    /// <summary>
    /// Pass-through to the inherited member it hides, as are LanguageSpec and CanPublish below.
    /// </summary>
    public new ImageSet Image
    {
      get => base.Image;
      set => base.Image = value;
    }

    public new LanguageSpec LanguageSpec
    {
      get => base.LanguageSpec;
      set => base.LanguageSpec = value;
    }

    public new bool CanPublish
    {
      get => base.CanPublish;
      set => base.CanPublish = value;
    }

    /// <summary>
    /// Used by deserialization; Kind stays at its default until Read runs.
    /// </summary>
    [DataConstructor]
    Rhino3DCommand() { }

    public Rhino3DCommand(Rhino3DCommandKind kind, Uri uri, string title)
      : base(uri, CreateCommandName(title))
    {
      Kind = kind;
      InitCode();
    }

    public Rhino3DCommand(Rhino3DCommandKind kind, Uri uri)
      : base(uri)
    {
      Kind = kind;
      // Normalizes whatever title the base constructor derived.
      Title = CreateCommandName(Title);
      InitCode();
    }

    public Rhino3DCommand(Rhino3DCommandKind kind, ICode code)
      : base(code)
    {
      Kind = kind;
      Title = CreateCommandName(Title);
      InitCode();
    }

    /// <summary>
    /// Copies another command without calling InitCode; with flatten the copy carries its source
    /// inline instead of through the Uri.
    /// </summary>
    public Rhino3DCommand(Rhino3DCommand code, bool flatten = false)
      : base(code)
    {
      Kind = code.Kind;
      if (flatten)
        EmbedSource();
    }

    /// <summary>
    /// Duplicates never flatten, so the copy keeps the same Uri.
    /// </summary>
    public override ProjectCode Duplicate() =>
      new Rhino3DCommand(this);

    /// <summary>
    /// True only when TControl is TableLayout or one of its base types.
    /// </summary>
    public override bool CanEdit<TControl>() =>
      typeof(TControl).IsAssignableFrom(typeof(TableLayout));

    public override ITemplateEditContext<TControl> Edit<TControl>(
      ILibrary library,
      EditorTheme theme)
    {
      // Returns null unless TControl is an Eto Control type and the library is a Rhino3DProject.
      if (typeof(Control).IsAssignableFrom(typeof(TControl)))
      {
        if (library is Rhino3DProject r3d)
          return (ITemplateEditContext<TControl>)new CommandEditContext(r3d, this, theme);
      }
      return null;
    }

    static string CreateCommandName(string name)
    {
      // Directory and extension go first, then characters are filtered one by one, keeping letter
      // case. Trace for "my cmd-2.py": "my cmd-2" becomes "my_cmd2", the space turned into "_" and
      // "-" removed.
      name = Path.GetFileNameWithoutExtension(name);
      bool prev = true;
      var n = string.Empty;
      foreach (var c in name)
      {
        var s = c.ToString(CultureInfo.InvariantCulture);
        if (s == " ")
        {
          // prev starts true and is never changed, so a space always becomes an underscore here.
          if (prev)
            s = "_";
          else
          {
            n += s;
            continue;
          }
        }
        // Leading underscores, including those from leading spaces, are skipped, so "  x" becomes
        // "x".
        if (s == "_" && n.Length == 0)
          continue;

        if (chars.Contains(s.ToUpperInvariant()))
          n += s;
      }
      return n;
    }

    protected override void InitCode()
    {
      base.InitCode();

      // NOTE: set the command name based on the endpoint when there is no title
      if (Uri is not null)
      {
        var title = Uri.GetEndpointTitle();
        if (!this.HasTitle())
        {
          // CreateCommandName strips any directory and extension from the endpoint title.
          Title = CreateCommandName(title);
        }
      }
    }

    void EmbedSource()
    {
      // Source that is already inline is left as is, and the Uri is kept in that case.
      if (this.HasText())
        return;

      // The Uri is still needed here; it is cleared only after the bytes are captured.
      var storage = Uri.GetStorage();

      var load = storage.Load();
      var data = load.Data;

      // NOTE: Grasshopper files embed as strings without BOM
      if (IsGrasshopper && !IsBinarySource)
      {
        // The bytes are read as characters to drop a byte order mark, then encoded to Base64.
        Text = ((StorageData)new StorageCharData(data, null).WithoutBOM()).ToBase64();
      }
      else
      {
        Text = data.ToBase64();
      }

      // Clearing the Uri leaves Text as the only source of this command.
      Uri = null;
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);

      // A missing kind leaves Kind unchanged, matching Write omitting a zero kind.
      if (reader.TryReadEnum<Rhino3DCommandKind>("kind", out var kind))
        Kind = kind;

      // Fix issue with component language version.
      if (Grasshopper1.GrasshopperSpec.Matches(LanguageSpec))
      {
        LanguageSpec = Grasshopper1.Grasshopper1Spec;
      }
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);

      // A zero kind produces no field.
      if (Kind != 0)
        writer.WriteEnum("kind", Kind);
    }
  }
}
