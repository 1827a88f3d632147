/*
 * Wraps a script's source with display metadata (nickname, description, image, group, exposure)
 * and a lazily created, cached Code object that is used to build it. Callers fill the cache
 * through CreateCode or TryCacheCode, which first checks that the language is resolved and ready.
 * TryBuild, ExpireCache and Dispose then act only on that cached object and do nothing when it is
 * absent. The constructors resolve the language spec from an identity, text, a URI, storage or
 * another script. Read and Write persist the metadata and skip values equal to their defaults,
 * which reading restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Display;

namespace RhinoCodePlatform.Rhino3D.GH;

public abstract class Script : SourceCode, IScript
{
    const string DEFAULT_GROUP = "Default";

    /// <summary>
    /// Null until a Code is created or passed to the constructor, and reset to null by Dispose;
    /// HasCode, TryGetCode, TryBuild and ExpireCache all key off it.
    /// </summary>
    protected Code? m_cachedCode;
    public bool HasCode => m_cachedCode != null;

    public Code? GetCode()
    {
        return m_cachedCode;
    }

    public bool TryGetCode(out Code? code)
    {
        code = null;
        // The field is read once into a local, so the null check and the returned value refer to
        // the same object.
        var cachedCode = m_cachedCode;
        if (cachedCode is not null)
        {
            code = cachedCode;
            return true;
        }

        return false;
    }

    public override Code CreateCode()
    {
        m_cachedCode = base.CreateCode();
        return m_cachedCode;
    }

    /// <summary>
    /// Each call replaces the cache with a fresh Code. A ScriptStorage tied to ownerUri is attached
    /// only when the base-created code has no storage. This assembly is then added as a reference
    /// so the script can use its types.
    /// </summary>
    public virtual Code CreateCode(Uri? ownerUri)
    {
        m_cachedCode = base.CreateCode();

        if (m_cachedCode.HasStorage == false)
        {
            m_cachedCode.Load(CreateStorage(ownerUri, this));
        }

        m_cachedCode.References.Add(typeof(Script).Assembly);

        return m_cachedCode;
    }

    public bool TryCacheCode(Uri? ownerUri, out Code? code, out string? errorMessage)
    {
        code = null;
        errorMessage = null;

        // An existing cache is returned as is, so repeated calls never rebuild the Code.
        if (HasCode)
        {
            code = m_cachedCode;
            return true;
        }

        if (LanguageSpec == LanguageSpec.Any)
        {
            errorMessage = "Can not determine input code language";
            return false;
        }

        // When no language matches, the result is null and creation still proceeds; only a found
        // but not-ready language stops it here.
        var exists = RhinoCode.Languages.QueryLatest(LanguageSpec);
        if (exists is not null && exists.Status.IsReady == false)
        {
            errorMessage = $"Language {exists.Id} is not yet ready or failed initialization";
            return false;
        }

        try
        {
            code = CreateCode(ownerUri);
            m_cachedCode = code;

            return true;
        }
        catch (Exception e)
        {
            // Any failure in CreateCode is turned into a false return with the exception message
            // rather than propagating.
            errorMessage = e.Message;
        }

        return false;
    }

    public IStorage CreateStorage()
    {
        return Uri.GetStorage();
    }

    #region fields

    public new LanguageSpec LanguageSpec
    {
        get => base.LanguageSpec;
        set => base.LanguageSpec = value;
    }

    public new string Title
    {
        get => base.Title;
        // A null title falls back to DefaultTitle, so Title is never null after assignment.
        set => base.Title = value ?? DefaultTitle;
    }

    public new string Text
    {
        get => base.Text;
        // A null text is stored as an empty string.
        set => base.Text = value ?? string.Empty;
    }

    public string Nickname { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public ImageSet Image { get; set; } = ImageSet.Empty;

    public string Group { get; set; } = DEFAULT_GROUP;

    public ScriptExposure Exposure { get; set; } = ScriptExposure.Level1;

    public IEnumerable<ScriptParam> Inputs
    {
        // Entries from the base that are not ScriptParam are filtered out of this view; the setter
        // materializes the sequence into an array.
        get => base.Inputs.OfType<ScriptParam>();
        protected set => base.Inputs = value.ToArray();
    }

    public IEnumerable<ScriptParam> Outputs
    {
        get => base.Outputs.OfType<ScriptParam>();
        protected set => base.Outputs = value.ToArray();
    }

    /// <summary>
    /// Set only by Build, so it stays false until a build has run.
    /// </summary>
    public bool HasBuildError { get; private set; }

    #endregion

    #region CTOR

    public Script()
    {
        SetDefaults();
    }

    public Script(LanguageIdentity langId)
    {
        SetDefaults();

        // Prefers the spec the registered language derives for this script; if the identity is
        // unknown or yields no spec, the identity itself is used as the spec.
        if (RhinoCode.Languages.OfIdentity(langId) is { } language &&
            language.TryGetSpec(this, out var spec))
        {
            LanguageSpec = spec;
        }
        else
        {
            LanguageSpec = langId;
        }
    }

    public Script(string text)
        : base(text)
    {
        SetDefaults();
        LanguageSpec = RhinoCode.Languages.QuerySpec(this);
    }

    public Script(Uri uri)
        : base(uri)
    {
        SetDefaults();

        Uri = uri;
        LanguageSpec = RhinoCode.Languages.QuerySpec(this, true);
    }

    public Script(IStorage storage)
        : base(storage)
    {
        SetDefaults();

        Uri = storage.Uri;
        LanguageSpec = RhinoCode.Languages.QuerySpec(this, true);
    }

    /// <summary>
    /// Unlike the other constructors, this one does not call SetDefaults, so Id and Title are
    /// whatever the base copy provides.
    /// </summary>
    public Script(ICode code)
        : base(code)
    {
        LanguageSpec = code.LanguageSpec;
        EnvironId = code.EnvironId;

        Inputs = code.Inputs.OfType<ScriptParam>();
        Outputs = code.Outputs.OfType<ScriptParam>();
    }

    public Script(Script script)
        : base(script)
    {
        SetDefaults();

        Uri = script.Uri;

        // The source's spec is kept unless it is Any, in which case the spec is queried again for
        // the copy.
        if (script.LanguageSpec != LanguageSpec.Any)
        {
            LanguageSpec = script.LanguageSpec;
        }
        else
        {
            LanguageSpec = RhinoCode.Languages.QuerySpec(this, true);
        }

        EnvironId = script.EnvironId;
        Nickname = script.Nickname;
        Description = script.Description;
        Image = script.Image;
        Group = script.Group;
        Exposure = script.Exposure;
        Inputs = script.Inputs;
        Outputs = script.Outputs;
    }

    public Script(Code code)
        : this((ICode)code)
    {
        // Seeds the cache with the given Code, so HasCode is true immediately without calling
        // CreateCode.
        m_cachedCode = code;
    }

    #endregion

    public virtual void ExpireCache()
    {
        if (TryGetCode(out var code))
        {
            code!.ExpireCache();
        }
    }

    public virtual bool TryBuild(RunContext context, out DiagnosticSet diagnostics)
    {
        diagnostics = DiagnosticSet.Empty;
        // Without cached code this returns false with empty diagnostics; it never creates the Code
        // itself.
        return TryGetCode(out var code) && Build(code!, context, out diagnostics);
    }

    protected bool Build(Code code, RunContext context, out DiagnosticSet diagnostics)
    {
        bool succeeded = code.TryBuild(context, out diagnostics);
        HasBuildError = succeeded == false;

        return succeeded;
    }

    static ScriptStorage CreateStorage(Uri? ownerUri, Script code)
    {
        return new ScriptStorage(ownerUri, code);
    }

    public static void RemoveStorage(IStorage storage)
    {
        // intentionally empty as storages are written to project on document serialization call
    }

    /// <summary>
    /// Gives scripts without an Id a new Guid, and empty titles the default title.
    /// </summary>
    private void SetDefaults()
    {
        //NOTE: important for loading of older version scripts
        if (Id == Guid.Empty) { Id = Guid.NewGuid(); }

        if (string.IsNullOrEmpty(Title))
        {
            Title = DefaultTitle;
        }
    }

    public void Dispose()
    {
        if (TryGetCode(out var code))
        {
            // The cache is expired and its storage passed to RemoveStorage before the field is
            // cleared, since both steps need the cached object.
            code!.ExpireCache();

            RemoveStorage(m_cachedCode!.Storage);

            m_cachedCode = null;
        }

        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }

    public override void Read(IReader reader)
    {
        base.Read(reader);

        this.ReadId(reader);

        if (reader.TryReadString("nickname", out var nickname))
        {
            Nickname = nickname;
        }

        if (reader.TryReadString("description", out var description))
        {
            Description = description;
        }

        if (reader.TryRead<ImageSet>("image", out var image))
        {
            Image = image;
        }

        // The legacy key is read before "group", so when both are present the newer value wins.
        if (reader.TryReadString("subcat", out var subCategory))
        {
            Group = subCategory; // legacy
        }

        if (reader.TryReadString("group", out var group))
        {
            Group = group;
        }

        if (reader.TryReadEnum<ScriptExposure>("exposure", out var exposure))
        {
            Exposure = exposure;
        }

        ReadParams(reader);
    }

    public override void Write(IWriter writer)
    {
        base.Write(writer);

        this.WriteId(writer);

        if (!string.IsNullOrEmpty(Nickname))
        {
            writer.WriteString("nickname", Nickname);
        }

        if (!string.IsNullOrEmpty(Description))
        {
            writer.WriteString("description", Description);
        }

        if (Image.HasImage)
        {
            writer.Write("image", Image);
        }

        // Defaults are omitted; on reading, the property initializers supply Default and Level1
        // again.
        if (!string.IsNullOrEmpty(Group) && Group != DEFAULT_GROUP)
        {
            writer.WriteString("group", Group);
        }

        if (Exposure != ScriptExposure.Level1)
        {
            writer.WriteEnum("exposure", Exposure);
        }

        if (Inputs.Any())
        {
            // Hidden inputs are not persisted, while every output is written.
            writer.WriteArray("inputs", Inputs.OfType<ScriptParam>().Where(sp => sp.IsHidden == false));
        }

        if (Outputs.Any())
        {
            writer.WriteArray("outputs", Outputs);
        }
    }

    protected override void ReadParams(IReader reader)
    {
        // Each list is replaced only when its array is present, so a missing key leaves the
        // current parameters untouched.
        if (reader.TryReadArray("inputs", out ScriptParam[] inputs))
        {
            Inputs = inputs;
        }

        if (reader.TryReadArray("outputs", out ScriptParam[] outputs))
        {
            Outputs = outputs;
        }
    }
}
