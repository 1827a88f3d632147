/*
 * Project server for the proxy languages that adds nothing to execution: it reports no arguments
 * for any language or project and declines to prepare any run context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;

namespace RhinoCodePlatform.Projects.Proxies;

/// <summary>
/// Implementation of <see cref="BaseRhino3DProjectServer"/> for Rhino Code Proxy.
/// </summary>
public sealed class ProxyProjectServer : BaseRhino3DProjectServer
{
  #region methods

  /// <inheritdoc />
  public override IEnumerable<Param> GetArguments(LanguageSpec languageSpec)
  {
    return Enumerable.Empty<Param>();
  }

  /// <inheritdoc />
  public override IEnumerable<Param> GetArguments(IProject project, Code code)
  {
    return Enumerable.Empty<Param>();
  }

  /// <inheritdoc />
  public override bool TryPrepareContext(LanguageSpec languageSpec, RunContext context)
  {
    // Returning false tells the caller that no context was prepared, and the context argument is
    // left untouched.
    return false;
  }

  /// <inheritdoc />
  public override bool TryPrepareContext(IProject project, Code code, RunContext context)
  {
    return false;
  }

  /// <inheritdoc />
  public override bool TryInvoke(string endpoint, InvokeContext context)
  {
    throw new NotImplementedException();
  }

  #endregion
}
