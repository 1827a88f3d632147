using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using RhinoCodePlatform.GH.Constraints;

static class RhinoBuildConstants
{
  public static string RegistryRoot { get { return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", MAJOR_VERSION); } }

  public const string GoogleAnalyticsRhinoTrackingID = @"UA-000000-0";
  public const string VERSION_STRING = @"9.0.25051.00306";
  public const string MAJOR_MINOR_VERSION_STRING = @"9.0";
  public const string MAJOR_VERSION_STRING = @"9";
  public const int MAJOR_VERSION = 9;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2025;
  public const int MONTH = 2;
  public const int DAY_OF_MONTH = 20;
  public const int HOUR = 0;
  public const int MINUTE = 30;
  public const bool PRE_RELEASE = true;
  public const bool USE_COMMERCIAL_LICENSE = false;
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953A29B7-895D-4389-9374-F5106F10D17D");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B"); //This is the license for the V6 WIP
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
}

namespace RhinoCodePlatform.GH
{
  /// <summary>
  /// Base class for any Grasshopper Script type.
  /// <br>Provides the <see cref="SourceCode"/> and serialization code to build a see <see cref="SourceCode"/>.<br/>
  /// When extending this class please provide implementation of the <see cref="IScriptType"/> interface
  /// and conversion constructors as they are required by RhinoCode. See <see cref="ScriptComponent"/> as an example.<br/>
  /// Also please remember to define a method to create the <see cref="Code"/> by implementing: <br/>
  /// <br/>
  ///  - <see cref="CreateCode"/><br/>
  ///  - <see cref="IScript.CreateCode(Uri)"/><br/>
  /// <br/>
  /// </summary>
  public abstract class Script : SourceCode, IScript, IDisposable, IScriptType
  {
    public static void RemoveStorage(IStorage storage)
    {
    }

    private static ScriptStorage CreateStorage(Uri ownerUri, Script code)
    {
      return new ScriptStorage(ownerUri, code);
    }

    protected Code? m_cachedCode = null;
    public bool HasCode => m_cachedCode != null;
    public bool HasBuildError { get; private set; } = false;

    public Code? GetCode()
    {
      return m_cachedCode;
    }

    public bool TryGetCode(out Code? code)
    {
      code = null;
      if (m_cachedCode is { } cachedCode)
      {
        code = cachedCode;
        return true;
      }

      return false;
    }

    /// <remarks>
    /// This method will fail to create a <see cref="Code"/> when the <see cref="Script.Uri"/> is not set.
    /// Use <see cref="Script.CreateCode(Uri)"/> to provide an <see cref="Uri"/> if needed.
    /// </remarks>
    /// <inheritdoc/>
    public override Code? CreateCode()
    {
      m_cachedCode = base.CreateCode();
      return m_cachedCode;
    }

    /// <summary>
    /// Create a <see cref="Script"/> <see cref="Code"/> using the default <see cref="IStorage"/> with the provided <paramref name="ownerUri"/> as it's owner.<br/>
    /// If a <see cref="Script.Uri"/> is present, it will be used for the <see cref="Code"/> URI.
    /// </summary>
    /// <param name="ownerUri">A required <see cref="Uri"/> to create the script's <see cref="IStorage"/> with.</param>
    public virtual Code? CreateCode(Uri ownerUri)
    {
      m_cachedCode = base.CreateCode();
      // Storage is attached only when the base code has none. This keeps a storage that the base
      // CreateCode already provided.
      if (!m_cachedCode.HasStorage)
      {
        m_cachedCode.Load(CreateStorage(ownerUri, this));
      }

      // The assembly that defines Script is always added as a compile reference, so script code
      // can use these types.
      m_cachedCode.References.Add(typeof(global::RhinoCodePlatform.GH.Script).Assembly);
      return m_cachedCode;
    }

    public bool TryCacheCode(Uri ownerUri, out Code? code, out Diagnosis? diagnosis)
    {
      code = null;
      diagnosis = null;
      // Once code is cached, later calls return it without checking the language again.
      // ExpireCache does not clear m_cachedCode.
      if (HasCode)
      {
        code = m_cachedCode;
        return true;
      }

      // A script whose language is still LanguageSpec.Any cannot be built. A diagnosis is returned
      // instead of attempting CreateCode.
      if (LanguageSpec.Any == LanguageSpec)
      {
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, "Can not determine input code language"));
        return false;
      }

      var language = RhinoCode.Languages.QueryLatest(LanguageSpec);
      // A language that is not found (null) is not rejected here. Only a language that is found
      // but not ready stops code creation.
      if (language is not null && !language.Status.IsReady)
      {
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, $"Language {language.Id} is not yet ready or failed initialization"));
        return false;
      }

      try
      {
        code = CreateCode(ownerUri);
        m_cachedCode = code;
        return true;
      }
      catch (Exception ex)
      {
        // Exceptions from CreateCode are turned into an error diagnosis, and the method returns
        // false with code left null.
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, ex.Message));
      }

      return false;
    }

    public new LanguageSpec LanguageSpec { get => base.LanguageSpec; set => base.LanguageSpec = value; }

    /// <summary>
    /// A null assignment falls back to Code.DefaultTitle, so Title never holds null through this
    /// setter.
    /// </summary>
    public new string Title { get => base.Title; set => base.Title = value ?? Code.DefaultTitle; }
    /// <summary>
    /// A null assignment becomes an empty string.
    /// </summary>
    public new string Text { get => base.Text; set => base.Text = value ?? string.Empty; }

    /// <summary>
    /// The getter casts every base input to ScriptParam. A non-ScriptParam entry in the base
    /// collection would throw when the sequence is enumerated.
    /// </summary>
    public IEnumerable<ScriptParam> Inputs { get => base.Inputs.Cast<ScriptParam>(); protected set => SetInputsArray(value.ToArray()); }
    public IEnumerable<ScriptParam> Outputs { get => base.Outputs.Cast<ScriptParam>(); protected set => SetOutputsArray(value.ToArray()); }

    /// <summary> Create a <see cref="IStorage"/> from the current <see cref="Script"/> <see cref="Uri"/>. </summary>
    /// <returns> <see cref="IStorage"/> created from this <see cref="Script"/> <see cref="Uri"/>. </returns>
    public IStorage CreateStorage()
    {
      return Uri.GetStorage();
    }

    /// <summary>
    /// (User defined external) <see cref="Libraries"/> are <see cref="ISourceLibrary"/> that
    /// were referenced when compiling the <see cref="Code"/> of this <see cref="Script"/>.<br/>
    /// This set of external libraries can then be used to prevent users from deleting a library
    /// if and external source might break due to this change or if users should be warned.
    /// </summary>
    /// <inheritdoc cref="Script.References"/>
    public ICollection<ILanguageLibrary> Libraries { get; set; } = new HashSet<ILanguageLibrary>();

    /// <remarks>
    /// <see cref="Libraries"/> are <see cref="ISourceLibrary"/> that actually
    /// provide the internally used <see cref="ISourceLibrary.SourceFiles"/> imported into the <see cref="Code"/>.<br/>
    /// In contrast to all other <see cref="ICode.References"/> and <see cref="Libraries"/>, <see cref="ISourceLibrary"/> are
    /// assembled as source code snippets instead of already assembled binary code.
    /// </remarks>
    /// <inheritdoc cref="ICode.References"/>
    public ICollection<CompileReference> References { get; set; } = new HashSet<CompileReference>();

    /// <summary>
    /// Create empty <see cref="Script"/>. See <see cref="CreateCode()"/> and <see cref="IScript.CreateCode(Uri)"/>.
    /// This will set this <see cref="Script"/>'s unique <see cref="Script.Id"/>,
    /// and the Title to <see cref="Code.DefaultTitle"/>.
    /// </summary>
    public Script()
    {
      SetDefaults();
    }

    /// <summary>
    /// Create new <see cref="Script"/> with the <see cref="ILanguage"/> from <paramref name="langId"/>.
    /// See also <see cref="Script.Script()"/>.
    /// </summary>
    /// <param name="langId">A <see cref="LanguageIdentity"/> identifying the <see cref="ILanguage"/> for this script.</param>
    public Script(LanguageIdentity langId) : base()
    {
      SetDefaults();

      // A spec from the language is preferred. If the language is not registered or gives no spec,
      // the bare identity is used.
      if (RhinoCode.Languages.OfIdentity(langId) is { } language && language.TryQuerySpecs(this, out var spec))
        LanguageSpec = spec;
      else
        LanguageSpec = langId;
    }

    /// <summary>
    /// Create a new <see cref="Script"/> from the provided source <see cref="string"/> <paramref   name="text"/>.<br/>
    /// This method queries the output <see cref="ILanguage"/> by using the <see cref="ILanguageQuery"/> object.
    /// </summary>
    /// <param name="text">The source text to set this <see cref="ICode"/> to.</param>
    /// <seealso cref="Script"/>
    public Script(string text) : base(text)
    {
      SetDefaults();
      LanguageSpec = RhinoCode.Languages.QuerySpec(this)!;
    }

    /// <summary>
    /// Create new <see cref="Script"/> with 
    /// an the input <see cref="Uri"/> as the <see cref="SourceCode.Uri"/>.
    /// </summary>
    /// <param name="uri">Uri to use as this object's <see cref="SourceCode.Uri"/>.</param>
    public Script(Uri uri) : base(uri)
    {
      SetDefaults();
      Uri = uri;

      // The spec is queried only after Uri is set, since this QuerySpec overload takes the script
      // itself as input.
      LanguageSpec = RhinoCode.Languages.QuerySpec(this, true)!;
    }

    /// <summary>
    /// Create new <see cref="Script"/> with 
    /// an the input <see cref="Uri"/> as the <see cref="SourceCode.Uri"/>.
    /// </summary>
    /// <param name="storage">Storage to use for this object's <see cref="SourceCode"/>.</param>
    public Script(IStorage storage) : base(storage)
    {
      SetDefaults();
      Uri = storage.Uri;
      LanguageSpec = RhinoCode.Languages.QuerySpec(this, true)!;
    }

    /// <summary>
    /// Construct a new script from the passed <see cref="ICode"/>.<br/>
    /// This method will always fail to set an <see cref="Script.Uri"/> and you <b>MUST</b> call the <see cref="ICode.Load(IStorage)"/>
    /// method with a valid <see cref="IStorage"/> before creating or building the <see cref="Script.CreateCode(Uri)"/>.
    /// </summary>
    /// <param name="code">The <see cref="ICode"/> to copy.</param>
    public Script(ICode code) : base(code)
    {
      LanguageSpec = code.LanguageSpec;
      EnvironId = code.EnvironId;
      // OfType silently drops parameters that are not ScriptParam, instead of failing as the
      // Inputs getter would.
      SetInputsArray(code.Inputs.OfType<ScriptParam>().ToArray());
      SetOutputsArray(code.Outputs.OfType<ScriptParam>().ToArray());
    }

    /// <summary>
    /// Construct a new script from the passed <see cref="Script"/>.
    /// </summary>
    /// <param name="script">The <see cref="Script"/> to copy.</param>
    public Script(Script script) : base(script)
    {
      SetDefaults();

      Uri = script.Uri;
      // An explicit language from the source script is kept. Only LanguageSpec.Any triggers a new
      // query against this script.
      if (script.LanguageSpec != LanguageSpec.Any)
        LanguageSpec = script.LanguageSpec;
      else
      {
        LanguageSpec = RhinoCode.Languages.QuerySpec(this, true)!;
      }

      EnvironId = script.EnvironId;
      SetInputsArray(script.Inputs.ToArray());
      SetOutputsArray(script.Outputs.ToArray());
    }

    /// <summary>
    /// Construct a new script from the passed <see cref="Code"/>.<br/>
    /// This code will always fail to set an <see cref="Script.Uri"/> and you <b>MUST</b> call the <see cref="ICode.Load(IStorage)"/>
    /// method with a valid <see cref="IStorage"/> before executing or building the cached <see cref="Code"/>.
    /// </summary>
    /// <param name="code">The <see cref="Code"/> to copy.</param>
    public Script(Code code) : this((ICode)code)
    {
      // The passed Code instance itself becomes the cache, so HasCode is true right after
      // construction.
      m_cachedCode = code;
    }

    public virtual void ExpireCache()
    {
      if (TryGetCode(out var code))
      {
        code.ExpireCache();
      }
    }

    public virtual bool TryBuild(RunContext context, out Diagnosis diagnosis)
    {
      diagnosis = Diagnosis.Empty;
      // With no cached code this returns false with Diagnosis.Empty, so callers cannot tell "not
      // created" from a build failure by the diagnosis alone.
      if (TryGetCode(out var code)) return TryBuild(code, context, out diagnosis);
      return false;
    }

    protected void SetInputsArray(ScriptParam[]? inputs)
    {
      base.Inputs = inputs;
    }

    protected void SetOutputsArray(ScriptParam[]? outputs)
    {
      base.Outputs = outputs;
    }

    protected bool TryBuild(Code code, RunContext context, out Diagnosis diagnosis)
    {
      // HasBuildError reflects only the most recent build attempt.
      HasBuildError = !code.TryBuild(context, out diagnosis);
      return !HasBuildError;
    }

    private void SetDefaults()
    {
      // Existing values are kept. A new Guid is generated only when Id is still empty, and a title
      // only when Title is null or empty.
      if (Id == Guid.Empty) Id = Guid.NewGuid();
      if (string.IsNullOrEmpty(Title)) Title = Code.DefaultTitle;
    }

    public void Dispose()
    {
      if (TryGetCode(out var code))
      {
        code.ExpireCache();
        // The cached code's storage is passed to RemoveStorage before the cache is cleared.
        RemoveStorage(m_cachedCode!.Storage);
        m_cachedCode = null;
      }

      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);
      this.ReadId(reader, "id");
      ReadInputs(reader, "inputs");
      ReadOutputs(reader, "outputs");
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);
      this.WriteId(writer, "id");
      WriteInputs(writer, "inputs");
      WriteOutputs(writer, "outputs");
    }

    protected override void ReadInputs(IReader reader, string name)
    {
      // A missing or unreadable array keeps the existing inputs instead of clearing them.
      if (reader.TryReadArray<ScriptParam>(name, out var inputs))
      {
        SetInputsArray(inputs);
      }
    }

    protected override void ReadOutputs(IReader reader, string name)
    {
      if (reader.TryReadArray<ScriptParam>(name, out var outputs))
      {
        SetOutputsArray(outputs);
      }
    }

    protected override void WriteInputs(IWriter writer, string name)
    {
      // An empty parameter list writes no key at all. ReadInputs then leaves the current inputs
      // unchanged when the key is missing.
      if (Inputs.Any())
      {
        // Hidden inputs are left out of the written array. Outputs are written in full.
        writer.WriteArray(name, Inputs.OfType<ScriptParam>().Where(sp => !sp.IsHidden));
      }
    }

    protected override void WriteOutputs(IWriter writer, string name)
    {
      if (Outputs.Any())
      {
        writer.WriteArray(name, Outputs);
      }
    }
  }
}
namespace RhinoCodePlatform.GH
{
  /// <summary>
  /// Script options scribe user choices in the <c>component.json</c> file in the user <see cref="RhinoCode.Directory"/>.
  /// </summary>
  public sealed class ScriptConfigs
  {
    #region static helpers
    private const string ComponentSchemaV1 = "https://files.teltera.com/schemas/rhinocode/component.schema.v1.json";
    private static readonly string s_componentFile;
    private static readonly FileStorage s_componentStorage;
    private static readonly bool s_hasStorage = false;
    /// <summary>
    /// Null-valued properties are left out of the written JSON, and the output is indented.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOptions = new() { WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

    static ScriptConfigs()
    {
      s_componentFile = Path.Combine(RhinoCode.Directory, "component.json");
      if (!File.Exists(s_componentFile))
      {
        try
        {
          File.Create(s_componentFile).Close();
        }
        catch (Exception err)
        {
          RhinoCode.Logger.Error($"Error creating component settings | {err}");
          // Returning here leaves s_componentStorage unassigned and s_hasStorage false, so Save
          // and LoadComponent become no-ops. Current keeps its default values.
          return; // if we can't create the file, we can't use the storage
        }
      }

      try
      {
        s_componentStorage = new FileStorage(s_componentFile);
        // s_hasStorage is set before the first load, so the saved choices are read at startup.
        s_hasStorage = true;
        LoadComponent();
        s_componentStorage.Changed += OnConfigStorageChanged;
        // Change events are switched on only after the handler is attached, so any change
        // notification is routed to LoadComponent.
        s_componentStorage.Events = true;
      }
      catch (Exception err)
      {
        RhinoCode.Logger.Error($"Error loading component settings | {err}");
      }
    }

    private static void OnConfigStorageChanged(object? sender, StorageChangedEventArgs e)
    {
      LoadComponent();
    }

    /// <summary>
    /// The property initializer gives Current default values. A successful load of a file whose
    /// "$schema" matches ComponentSchemaV1 and that has a "configs" entry replaces the whole
    /// instance.
    /// </summary>
    public static ScriptConfigs Current { get; private set; } = new ScriptConfigs();

    public static void Save() => StoreComponent();

    private static void LoadComponent()
    {
      // Every access point checks s_hasStorage first. The static constructor returns early, before
      // the storage is assigned, when component.json cannot be created. s_hasStorage is set to
      // true once the storage is assigned.
      if (!s_hasStorage) return; // early exit if storage was not loaded
      try
      {
        var data = s_componentStorage.Load();
        var text = StorageCharData.GetCharacters(data.Data, null);
        // An empty file, such as the one created by the static constructor, is skipped without
        // logging, and Current is left unchanged.
        if (!string.IsNullOrEmpty(text))
        {
          // The file is first parsed as a loose dictionary so the "$schema" value can be checked
          // before the "configs" section is bound to ScriptConfigs.
          var schema = JsonStream.Read<Dictionary<string, JsonElement>>(text, null);
          if (schema.TryGetValue("$schema", out var schemaVersion))
          {
            var schemaVersionString = JsonSerializer.Deserialize<string>(schemaVersion.GetRawText(), s_jsonOptions);
            // Only an exact string match with ComponentSchemaV1 is accepted. Any other schema
            // value is logged and ignored.
            if (schemaVersionString == ComponentSchemaV1)
            {
              RhinoCode.Logger.Info($"Parsing component schema \"{schemaVersion}\" in {s_componentFile}");
              if (schema.TryGetValue("configs", out var configElem))
              {
                Current = JsonStream.Read<ScriptConfigs>(configElem.GetRawText(), s_jsonOptions);
              }
            }
            else
            {
              RhinoCode.Logger.Error($"Unknown component schema \"{schemaVersionString}\" in {s_componentFile}");
            }
          }
          else
          {
            RhinoCode.Logger.Error($"Can not detect component schema in {s_componentFile}");
          }
        }
      }
      catch (Exception err)
      {
        RhinoCode.Logger.Error($"Error reading component from {s_componentFile} | {err}");
      }
    }

    private static void StoreComponent()
    {
      if (!s_hasStorage) return;
      try
      {
        // The document is always written with the current schema and the whole Current instance
        // under "configs", the same shape LoadComponent expects.
        var document = new Dictionary<string, object?>()
        {
          { "$schema", ComponentSchemaV1 },
          { "configs", Current }
        };

        string text = JsonStream.Write(document, s_jsonOptions);
        // The Changed handler is detached around Store so that writing the file does not raise a
        // reload that would replace Current with what was just written. It is attached again
        // afterwards.
        s_componentStorage.Changed -= OnConfigStorageChanged;
        s_componentStorage.Store(new StorageCharData(text));
        s_componentStorage.Changed += OnConfigStorageChanged;
      }
      catch (Exception err)
      {
        RhinoCode.Logger.Error($"Error writing component to {s_componentFile} | {err}");
      }
    }
    #endregion

    /// <summary>
    /// Default language spec to use when querying scripts by <see cref="LanguageSpec"/>.
    /// </summary>
    [JsonPropertyName("defaultLanguage")]
    public LanguageSpec DefaultLanguage { get; set; } = LanguageSpec.Any;

    /// <summary>
    /// Opens the console component when prompting the action to edit a task.
    /// </summary>
    [JsonPropertyName("openConsoleOnEdit")]
    public bool OpenConsoleOnEdit { get; set; } = true;

    /// <summary>
    /// The <see cref="Guid"/> of the Python component hint to use when creating new scripts using the empty python component.
    /// </summary>
    [JsonPropertyName("defaultPythonHint")]
    public Guid DefaultPythonHint { get; set; } = Guid.Empty;

    /// <summary>
    /// When set to true, closes the editor when a file was saved by a user.
    /// </summary>
    [JsonPropertyName("closeEditorOnSave")]
    public bool CloseEditorOnSave { get; set; } = false;
  }

  public abstract class ScriptLibrary : SourceLibrary, IScriptType
  {
    private ILanguageLibrary? _library;

    protected abstract Script CreateScript(Uri uri);
    public abstract bool WriteLibrary(GH_IO.Serialization.GH_IWriter writer);
    public abstract bool ReadLibrary(GH_IO.Serialization.GH_IReader reader);

    public string Name { get => Uri.GetEndpointTitleNoSeparator(); }
    public Uri Uri { get => Base; protected set => Base = value; }

    public ILanguageLibrary CreateLibrary()
    {
      // The library is built once and cached. Later changes to the codes or LanguageSpec do not
      // rebuild it.
      if (_library is not null) return _library;

      var language = RhinoCode.Languages.QueryLatest(LanguageSpec);
      if (language is not null)
      {
        var codes = GetCodes().ToArray();
        // When codes are present, an in-memory library named after the endpoint is filled with
        // them. Otherwise, the library is created from the Uri.
        if (codes.Any())
        {
          var library = language.CreateLibrary(Name);
          foreach (var code in codes)
            library.Add(code);
          _library = library;
        }
        else
        {
          _library = language.CreateLibrary(Uri);
        }

        _library.EventsFilter |= LibraryEventFilter.CodeAdded;
        return _library;
      }

      // Reached only when no registered language matches LanguageSpec.
      throw new LanguageMissingException(LanguageSpec);
    }

    #region explicit IScriptType
    LanguageSpec IScriptType.LanguageSpec { get => LanguageSpec; set => LanguageSpec = value; }
    #endregion

    #region constructors
    public ScriptLibrary() : base(RhinoCode.Base, LanguageSpec.Any) { }
    /// <summary>
    /// The base receives LanguageSpec.Any, and the given spec is assigned afterwards.
    /// </summary>
    public ScriptLibrary(LanguageSpec langSpec) : base(RhinoCode.Base, LanguageSpec.Any) => LanguageSpec = langSpec;

    public ScriptLibrary(Uri basePath) : this(basePath, LanguageSpec.Any)
    {
      // The spec comes from the first code in the site whose language is not Any. If none has one,
      // the current LanguageSpec (Any) is kept.
      LanguageSpec = QueryLanguageSpec(basePath, LanguageSpec.Any);
    }

    public ScriptLibrary(Uri basePath, LanguageSpec langSpec) : base(basePath, langSpec) { }

    public ScriptLibrary(Uri basePath, ILanguage language) : this(basePath, language.Id) { }

    /// <summary>A library of the same uri and language spec holding the same codes.</summary>
    public ScriptLibrary(ScriptLibrary library) : this(library.Uri, library.LanguageSpec)
    {
      foreach (var code in library)
        Add(code);
    }

    private LanguageSpec QueryLanguageSpec(Uri basePath, LanguageSpec langSpec)
    {
      if (RhinoCode.StorageSites.TryQuerySites(basePath, langSpec, out var library))
      {
        foreach (var code in library!.GetCodes())
        {
          if (code.LanguageSpec != LanguageSpec.Any)
          {
            return code.LanguageSpec;
          }
        }
      }
      else
      {
        // A base path that cannot be resolved to a storage site throws instead of falling back to
        // Any.
        throw new StorageSiteException($"Error querying library from {basePath}", basePath);
      }

      return LanguageSpec;
    }
    #endregion
  }

  public class ScriptParam : Param
  {
    public string PrettyName { get; protected set; } = string.Empty;
    public string Description { get; protected set; } = string.Empty;
    public ScriptParamAccess Access { get; protected set; }
    public ScriptParamKind Kind { get; protected set; }
    public bool IsHidden { get; protected set; }
    public bool? IsPreviewCapable { get; protected set; } = null;
    public bool? IsOptional { get; protected set; } = null;

    [DataConstructor]
    protected ScriptParam() { }

    public ScriptParam(string name, Type type, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool isStrict = true, bool? isPreviewCapable = null, bool? isOptional = null) : base(name, type, isStrict)
    {
      Name = name;
      PrettyName = prettyName;
      Description = description;
      Access = access;
      Kind = kind;
      IsHidden = isHidden;
      IsPreviewCapable = isPreviewCapable;
      IsOptional = isOptional;
    }

    public ScriptParam(string name, ParamType paramType, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool isStrict = true, bool? isPreviewCapable = null, bool? isOptional = null) : base(name, paramType, isStrict)
    {
      Name = name;
      PrettyName = prettyName;
      Description = description;
      Access = access;
      Kind = kind;
      IsHidden = isHidden;
      IsPreviewCapable = isPreviewCapable;
      IsOptional = isOptional;
    }

    public ScriptParam(Param param, string prettyName) : this(param, prettyName, string.Empty, ScriptParamAccess.Item) { }

    public ScriptParam(Param param, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool isStrict = true, bool? isPreviewCapable = null, bool? isOptional = null) : base(param)
    {
      PrettyName = prettyName;
      Description = description;
      Access = access;
      Kind = kind;
      IsHidden = isHidden;
      IsPreviewCapable = isPreviewCapable;
      IsOptional = isOptional;
      // The copied Param carries its own strictness, so isStrict is applied after the base copy to
      // override it.
      IsStrict = isStrict;
    }

    public string GetTaggedDescription()
    {
      // A null IsOptional counts as optional. For example, a description "Radius" with IsOptional
      // unset gives "Radius (Optional)". Only an explicit false removes the tag.
      return $"{Description}{(IsOptional ?? true ? " (Optional)" : string.Empty)}";
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);
      if (reader.TryReadString("pretty", out var prettyName))
      {
        PrettyName = prettyName;
      }

      if (reader.TryReadString("desc", out var description))
      {
        Description = description;
      }

      if (reader.TryReadEnum<ScriptParamAccess>("access", out var access))
      {
        Access = access;
      }

      if (reader.TryReadEnum<ScriptParamKind>("kind", out var kind))
      {
        Kind = kind;
      }

      if (reader.TryReadBoolean("hidden", out var isHidden))
      {
        IsHidden = isHidden;
      }

      if (reader.TryReadBoolean("previews", out var previews))
      {
        IsPreviewCapable = previews;
      }

      if (reader.TryReadBoolean("optional", out var optional))
      {
        IsOptional = optional;
      }
    }

    /// <summary>
    /// Default or empty values are not written, so a value that was read back as missing keeps the
    /// constructor default. Null flags stay null because the keys are absent.
    /// </summary>
    public override void Write(IWriter writer)
    {
      base.Write(writer);
      if (!string.IsNullOrEmpty(PrettyName))
        writer.WriteString("pretty", PrettyName);

      if (!string.IsNullOrEmpty(Description))
        writer.WriteString("desc", Description);

      // Enum values equal to default are skipped. On read, that missing key leaves the property at
      // its default.
      if (Access != default)
        writer.WriteEnum("access", Access);

      if (Kind != default)
        writer.WriteEnum("kind", Kind);

      if (IsHidden)
        writer.WriteBoolean("hidden", IsHidden);

      if (IsPreviewCapable.HasValue)
        writer.WriteBoolean("previews", IsPreviewCapable.Value);

      if (IsOptional.HasValue)
        writer.WriteBoolean("optional", IsOptional.Value);
    }
  }

  public class ScriptParamCTX<TConstraint> : ScriptParam where TConstraint : IConstraint
  {
    public TConstraint? Constraint { get; protected set; }
    protected Guid m_targetParamId;

    [DataConstructor]
    protected ScriptParamCTX() { }

    /// <summary>A parameter for a node-editor parameter (its id is kept as the target); the editor's access item, list and tree map to Item, List and Tree.</summary>
    protected ScriptParamCTX(string name, Guid targetParamId, Type type, TConstraint constraint, string prettyName, string description, Grasshopper.Kernel.GH_ParamAccess access, ScriptParamKind kind, bool isOptional)
      : base(name, type, prettyName, description, ScriptParamAccess.Item + (int)access, kind, isOptional: isOptional)
    {
      m_targetParamId = targetParamId;
      Constraint = constraint;
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);
      // ReadGuid is not a Try call, unlike the constraint read below. The "targetId" key is always
      // written by Write.
      m_targetParamId = reader.ReadGuid("targetId");
      if (reader.TryRead<TConstraint>("constraint", out var constraint))
      {
        Constraint = constraint;
      }
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);
      writer.WriteGuid("targetId", m_targetParamId);
      if (Constraint is not null)
      {
        writer.Write("constraint", Constraint);
      }
    }
  }

  public sealed class ScriptParamSet : ParamSet<ScriptParam>
  {
    public ScriptParamSet(ConvertDirection direction) : base(direction) { }
    public ScriptParamSet(IEnumerable<ScriptParam>? parameter, ConvertDirection direction) : base(parameter, direction) { }
    /// <summary>
    /// Parameters are added directly to the underlying list, without any duplicate or null check
    /// here.
    /// </summary>
    public void Add(ScriptParam param) => m_params.Add(param);
  }

  public class ScriptParamSpec : ParamSpec
  {
    public string PrettyName { get; }
    public string Description { get; }
    public ScriptParamAccess? Access { get; }
    public bool HasPrettyName { get; }
    public bool HasDescription { get; }
    public bool HasAccess { get; }

    public ScriptParamSpec(string name, ParamType type, string? prettyName = null, string? description = null, ScriptParamAccess? access = null) : base(name, type)
    {
      PrettyName = prettyName;
      Description = description;
      Access = access;
      // Whitespace-only names or descriptions count as absent, even though the raw string is still
      // stored.
      HasPrettyName = !string.IsNullOrWhiteSpace(PrettyName);
      HasDescription = !string.IsNullOrWhiteSpace(Description);
      HasAccess = Access.HasValue;
    }
  }
}
