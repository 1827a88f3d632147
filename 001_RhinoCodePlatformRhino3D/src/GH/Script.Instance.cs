using System;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH
{
  /// <summary>
  /// Script i.e.:
  /// <list type="bullet">
  /// <item>Script model and metadata.</item>
  /// <item>Cached compiled instance of the script type per build kind.</item>
  /// <item>Script runtime execution environment.</item>
  /// </list>
  /// </summary>
  public abstract class Script<TScriptInstance> : Script where TScriptInstance : class
  {
    protected CompileCache m_cachedCompile = CompileCache.Empty;

    public Script()
    {
    }

    public Script(LanguageIdentity langId) : base(langId)
    {
    }

    public Script(string text) : base(text)
    {
    }

    public Script(Uri storageUri) : base(storageUri)
    {
    }

    public Script(IStorage storage) : base(storage)
    {
    }

    public Script(Script script) : base(script)
    {
    }

    /// <summary>
    /// Gets the compiled instance for the given build, compiling first if the cache is out of date.
    /// </summary>
    public TScriptInstance GetInstance(BuildKind build = BuildKind.Execute)
    {
      // The cache is rebuilt when the build kind changes or the code signature changes, so
      // switching between execute and debug recompiles.
      if (!m_cachedCompile.IsValid(build, m_cachedCode))
        Compile(build);
      return m_cachedCompile.Instance;
    }

    protected bool TryGetInstance
      (BuildKind build, out Code code, out TScriptInstance instance)
    {
      instance = default;
      if (TryGetCode(out code))
      {
        try
        {
          var scriptInstance = GetInstance(build);
          if (scriptInstance != null)
          {
            instance = scriptInstance;
            return true;
          }
        }
        catch { }
      }
      return false;
    }

    /// <summary>Opens an Execution Scope using the Execution Context.</summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public ExecuteScope ExecuteWith(ExecuteContext context)
    {
      // Returns null when there is no cached code, and a using block on null is skipped without
      // error.
      return m_cachedCode?.ExecuteWith(context);
    }

    /// <summary>Opens a Debugging Scope using the Debugging Context.</summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public DebugScope DebugWith(DebugContext context)
    {
      return m_cachedCode?.DebugWith(context);
    }

    /// <summary>Opens a Profiling Scope using the Profiling Context.</summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public ProfileScope ProfileWith(ProfileContext context)
    {
      return m_cachedCode?.ProfileWith(context);
    }

    /// <summary>
    /// Compile into Runtime type and cache the created instance.
    /// </summary>
    protected virtual void Compile(BuildKind build)
    {
      // With no code the cache is left as it is, so later GetInstance calls try to compile again.
      if (m_cachedCode == null)
        return;

      if (m_cachedCode.TryCompile(new CompileContext(build: build), out Assembly script_asm))
      {
        var scriptTypeFullName = typeof(TScriptInstance).FullName;
        // The first type that derives directly from TScriptInstance, or is that type, is created;
        // deeper descendants do not match.
        foreach (var definedType in script_asm.DefinedTypes)
          if (definedType.BaseType?.FullName == scriptTypeFullName || definedType.FullName == scriptTypeFullName)
          {
            m_cachedCompile = new CompileCache
              ((TScriptInstance)Activator.CreateInstance(definedType),
              m_cachedCode.Signature, build);
            return;
          }
      }

      // A failed compile or a missing type still stores the signature, so that code is not
      // recompiled until it changes and the instance stays null.
      m_cachedCompile = new CompileCache(m_cachedCode.Signature, build);
    }

    protected class CompileCache
    {
      public BuildKind Build { get; }
      /// <summary>
      /// Empty keeps an empty signature, which would match code with no signature, but its default
      /// build kind can differ from the build asked for.
      /// </summary>
      public string Signature { get; } = string.Empty;
      public TScriptInstance Instance { get; }

      private CompileCache() { }
      public CompileCache(string signature, BuildKind build)
      {
        Signature = signature;
        Build = build;
      }
      public CompileCache(TScriptInstance instance, string signature, BuildKind build) : this(signature, build)
      {
        Instance = instance;
      }

      public virtual bool IsValid(BuildKind build, Code code)
      {
        if (build != Build)
          return false;

        var codeSignature = code?.Signature;

        // A null or empty code signature is treated as empty so that it compares equal to a cache
        // that stored an empty one.
        if (string.IsNullOrEmpty(codeSignature))
          codeSignature = string.Empty;

        return codeSignature == Signature;
      }

      public static CompileCache Empty { get; } = new CompileCache();
    }
  }
}
