/*
 * Builds runtime code objects for Rhino script and Grasshopper projects and stores their
 * serialized form. CreateCode looks up the newest language configuration for the project's spec
 * and fails with LanguageException if none is found or if it reports errors. It then loads the new
 * code from the project's Uri storage, or, when there is no Uri, from the Base64 text embedded in
 * the project through GetStorageState. The constructors that take a Uri or an ICode run InitCode,
 * which settles the spec, CanExecute and the binary flag. Read and Write keep the text and a
 * "binary" flag, and the nested converter writes a "type" tag that tells component sources apart
 * from commands.
 */
using RhinoCodePlatform.Rhino3D.Languages;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  [DataSerializer(typeof(Rhino3DCodeConverter))]
  internal abstract class Rhino3DCode : ProjectCode
  {
    public override Code CreateCode()
    {
      // QueryLatest returns the newest registered language configuration that matches
      // LanguageSpec, or null when nothing matches.
      var languageConfig = RhinoCode.Languages.QueryLatest(LanguageSpec);

      if (languageConfig is null)
      {
        var failMessage = Rhino.UI.Localization.LocalizeString(
          "Can not determine code language for {0}", 18);

        throw new LanguageException(string.Format(failMessage, this));
      }

      if (languageConfig.Status.IsErrored)
      {
        throw new LanguageException(
          Rhino.UI.Localization.LocalizeString(
            "Language runtime initialization has errors", 19
            )
          );
      }

      // The runtime code is created under this project's Id, so it keeps the project's identity.
      var code = languageConfig.CreateCode(Id);

      // A Uri-backed project reads straight from its storage. Otherwise GetStorageState supplies
      // the content, normally taken from the embedded text.
      if (this.HasUri())
      {
        code.Load(Uri.GetStorage());
      }
      else
      {
        code.Load(GetStorageState());
      }

      code.SetTitle(this);

      code.SetEnviron(this);

      return code;
    }

    /// <summary>
    /// This is set only from the serialized "binary" field, from a probe of a Grasshopper 1
    /// archive, or by the copy constructor.
    /// </summary>
    public bool IsBinarySource { get; private set; }

    public bool IsGrasshopper => Grasshopper1.GrasshopperSpec.Matches(LanguageSpec);

    public bool IsGrasshopper1 => Grasshopper1.Grasshopper1Spec.Matches(LanguageSpec);

    public bool CanPublish { get => base.CanPublish; set => base.CanPublish = value; }
    public bool IsLegacy { get => base.IsLegacy; set => base.IsLegacy = value; }

    public static LanguageSpec RhinoScriptSpec { get; } = new LanguageSpec("*.*.rhinoscript");

    [DataConstructor]
    protected Rhino3DCode()
    { }

    public Rhino3DCode(Uri uri, string title)
      : base(uri, title)
    {
      InitCode();
    }

    public Rhino3DCode(Uri uri)
      : base(uri)
    {
      InitCode();
    }

    public Rhino3DCode(ICode code)
      : base(code)
    {
      InitCode();
    }

    /// <summary>
    /// The copy constructor does not run InitCode. It copies the flag directly, so no spec query
    /// and no archive probe take place.
    /// </summary>
    public Rhino3DCode(Rhino3DCode code)
      : base(code)
    {
      IsBinarySource = code.IsBinarySource;
    }

    public class Rhino3DCodeConverter : DataTypeSerializer
    {
      public override bool TryWriteType(IWriter writer, Type dataType)
      {
        if (typeof(Rhino3DCode).IsAssignableFrom(dataType))
        {
          // Only component sources get a "type" tag. Every other Rhino3DCode subclass writes no
          // tag and is read back as Rhino3DCommand.
          if (typeof(Rhino3DComponentSource).IsAssignableFrom(dataType))
          {
            writer.WriteString("type", "components");
          }

          return true;
        }

        return false;
      }

      public override bool TryReadType(
        IReader reader,
        out Type dataType)
      {
        // This is the default when the "type" tag is missing or holds any value other than
        // "components".
        dataType = typeof(Rhino3DCommand);

        if (reader.TryReadString("type", out string t))
        {
          if (t == "components") dataType = typeof(Rhino3DComponentSource);
        }

        // The method returns true on every path, so this converter claims every type it is asked
        // to read.
        return true;
      }
    }

    public virtual void OnEdited()
    {
      OnCodeChanged();
    }

    protected StorageState GetStorageState()
    {
      StorageState state;

      // The placeholder file name is never opened. Only its extension matters: .gh marks the
      // Base64 payload as binary and .ghx marks it as XML.
      var s = new Uri(
        IsBinarySource
         ? "file:///script.gh"
         : "file:///script.ghx");

      // Embedded text takes precedence. The Uri's storage is used only when there is no text.
      if (this.HasText())
      {
        state = new StorageState(
          s, StorageData.FromBase64(Text), StorageEvent.Unknown
          );
      }
      else
      {
        state = Uri.GetStorage().Load();
      }

      return state;
    }

    protected virtual void InitCode()
    {
      // If the registry resolves a spec for this project, it replaces the current one. Otherwise
      // the existing LanguageSpec stays as it is.
      if (RhinoCode.Languages.TryQuerySpec(this, out LanguageSpec spec, true))
      {
        LanguageSpec = spec;
      }

      // This has to run after the spec is settled, because GetLanguage depends on LanguageSpec.
      CanExecute = GetLanguage().Capabilities.CanExecute;

      InitBinarySource();
    }

    private void InitBinarySource()
    {
      if (IsGrasshopper1 && this.HasUri())
      {
        // IsBinaryArchive returns a nullable result, and an undetermined answer (null) becomes
        // false.
        IsBinarySource = Grasshopper1.IsBinaryArchive(Uri) ?? default;
      }
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);

      ReadText(reader);

      // The stored flag is applied first, and InitBinarySource can then override it for a
      // Grasshopper 1 project that has a Uri. In effect, the field decides the format only for
      // projects that embed their text.
      if (reader.TryReadBoolean("binary", out bool value))
      {
        IsBinarySource = value;
      }

      InitBinarySource();
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);

      WriteText(writer);

      // The flag is written only for embedded binary content. Uri-backed projects probe the file
      // again when read, and false is the default when the field is absent.
      if (!this.HasUri() && IsBinarySource)
      {
        writer.WriteBoolean("binary", IsBinarySource);
      }
    }
  }
}
