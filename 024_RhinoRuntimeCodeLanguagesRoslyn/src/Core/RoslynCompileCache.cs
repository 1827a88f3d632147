using System;
using System.Linq; 
using System.Reflection; 
using System.Runtime.CompilerServices;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  /// <summary>
  /// Contains the inner cache of a Code object.
  /// This object is disposable.
  /// </summary>
  internal class RoslynCompileCache<TLangVersion> : CompileCache<Assembly>
  {
    #region Members

    /// <summary>
    /// The compiled assembly must contain this type and entry method, or construction fails when
    /// reflection returns null.
    /// </summary>
    private readonly Type _scriptClassType;
    private readonly MethodInfo _scriptClassEntryMethod;
    private readonly Uri _sourceUri;
    private readonly string _libSignature;
    private readonly object _scope;

    public bool IsAsyncRunScript { get; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a new Cache object.
    /// </summary>
    /// <param name="code">The code that performed the cache.</param>
    /// <param name="cache">The cache value.</param>
    /// <param name="context">The build context.</param>
    public RoslynCompileCache(RoslynCode<TLangVersion> code, Assembly cache, BuildContext context) : base(code, cache, context)
    {
      if (code == null)
        throw new ArgumentNullException(nameof(code));
      if (cache == null)
        throw new ArgumentNullException(nameof(cache));

      // setup the execution
      _scriptClassType = base.CachedObject.GetType("__RhinoCodeScript__");
      _scriptClassEntryMethod = _scriptClassType.GetMethod("__RunScript__");
      // An async entry method is recognised by its compiler-emitted state machine attribute, and
      // tells callers to use RunScriptAsync.
      this.IsAsyncRunScript = _scriptClassEntryMethod.CustomAttributes.Any(a => a.AttributeType == typeof(AsyncStateMachineAttribute));

      // remember the path of the code to determine cache validity
      _sourceUri = code.Uri;
      // A missing library set and an empty signature compare equal.
      _libSignature = code.Libraries?.Signature ?? string.Empty;

      // create the object associated to the script
      _scope = Activator.CreateInstance(_scriptClassType);
    }

    #endregion

    #region IsValid

    /// <summary>
    /// Determines if the cache is still valid.
    /// </summary>
    /// <param name="code">The code object, it may change between caches.</param>
    /// <param name="context">The CachePolicy used to determine if the cache is valid.</param>
    /// <returns>The validity flag.</returns>
    public override bool IsValid(Code code, BuildContext context)
    {
      // Source and library checks add to the base validity rules and never relax them.
      if (!base.IsValid(code, context))
        return false;

      // only the strict policy checks source and libraries
      if (CachePolicy.Strict != context.CachePolicy)
        return true;

      // some programs can switch path
      if (!_sourceUri.Equals(code.Uri))
        return false;

      // A changed library signature means the assembly was built against different references.
      if (_libSignature != (code.Libraries?.Signature ?? string.Empty))
        return false;

      return true;
    }

    #endregion

    #region Run

    /// <summary>
    /// Exceptions thrown by the script arrive wrapped by reflection invocation.
    /// </summary>
    public void RunScript(RunContext context)
    {
      _scriptClassEntryMethod.Invoke(_scope, new object[] { context });
    }

    /// <summary>
    /// Only valid when IsAsyncRunScript is true; otherwise the cast of the return value fails.
    /// </summary>
    public Task RunScriptAsync(RunContext context)
    {
      return (Task)_scriptClassEntryMethod.Invoke(_scope, new object[] { context });
    }

    #endregion
  }
}
