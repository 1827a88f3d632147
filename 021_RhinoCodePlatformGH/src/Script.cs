using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.GH;

/// <summary>
/// This base type is implemented by all Grasshopper Script components in a RhinoCode.Platform for Grasshopper
/// installation and is what makes CodeScript and RhinoCode.Platform compatible. They don't just share code, they
/// share <see cref="ICode"/> instances which triggers a powerful synergy.
/// <para>
/// The implementing GH <see cref="IScriptObject"/> Component interface <see cref="IScriptEditor"/> must:
///  1. provide implementation for creating a pop-out
///  2. provide access to standard outputs used during execution and debugging
/// </para>
/// </summary>
/// <remarks>
/// This class isn't supposed to be derived by any plugin and used only for RhinoCode.Platform for Grasshopper
/// <see cref="IScriptObject"/> contracts and the definition archive IO.
/// </remarks>
public abstract class Script<TScriptInstance> : Script where TScriptInstance : class
{
    /// <summary>
    /// Holds the compiled instance for one build kind and one code signature. A change to either
    /// invalidates it.
    /// </summary>
    protected CompileCache m_cachedCompile = CompileCache.Empty;

    public Script() : base()
    { }
    public Script(LanguageIdentity langId) : base(langId)
    { }
    public Script(ICode code) : base(code)
    { }
    public Script(string text) : base(text)
    { }
    public Script(Uri storageUri) : base(storageUri)
    { }
    public Script(IStorage storage) : base(storage)
    { }
    public Script(Script script) : base(script)
    { }

    /// <summary>
    /// Recompiles only when the build kind or the code signature differs from the cache. The result
    /// may still be null when compilation produced no matching type.
    /// </summary>
    public TScriptInstance? GetInstance(BuildKind build)
    {
        if (!m_cachedCompile.IsValid(build, m_cachedCode))
        {
            Compile(build);
        }
        return m_cachedCompile.Instance;
    }

    public ExecuteScope? WithContext(ExecuteContext context) => m_cachedCode?.WithContext(context);
    public DebugScope? WithDebug(DebugContext context) => m_cachedCode?.WithDebug(context);
    public ProfileScope? WithProfile(ProfileContext context) => m_cachedCode?.WithProfile(context);

    protected virtual void Compile(BuildKind build)
    {
        if (m_cachedCode == null)
            return;

        // The compile context is given a null first argument.
        m_cachedCode.Compile(new CompileContext(null, build), out var assembly);
        if (assembly != null)
        {
            var fullName = typeof(TScriptInstance).FullName;
            m_cachedCompile = new CompileCache(m_cachedCode.Signature, build);
            foreach (var type in assembly.DefinedTypes)
            {
                // Takes the first defined type that either is TScriptInstance or derives directly
                // from it. A type derived through an intermediate base is not matched.
                if (type.BaseType!.FullName == fullName ||
                    type.FullName == fullName)
                {
                    // The instance is created with a parameterless constructor.
                    m_cachedCompile = new CompileCache((TScriptInstance) Activator.CreateInstance(type), m_cachedCode.Signature, build);
                    break;
                }
            }
        }
        else
        {
            // When no assembly is produced, the signature is cached with no instance, so the same
            // code is not recompiled for the same build.
            m_cachedCompile = new CompileCache(m_cachedCode.Signature, build);
        }
    }

    protected class CompileCache
    {
        public BuildKind Build { get; }
        public TScriptInstance? Instance { get; }
        public string Signature { get; } = string.Empty;

        private CompileCache()
        {}

        public CompileCache(string signature, BuildKind build)
        {
            Signature = signature;
            Build = build;
        }
        public CompileCache(TScriptInstance? instance, string signature, BuildKind build) : this(signature, build)
        {
            Instance = instance;
        }

        /// <summary>
        /// A null code counts as an empty signature, so Empty stays valid for null code until the
        /// build kind changes.
        /// </summary>
        public virtual bool IsValid(BuildKind build, Code? code) => build == Build && (code?.Signature ?? string.Empty) == Signature;

        public static CompileCache Empty { get; } = new ();
    }
}
