/*
 * Sets up the IronPython 2.7 language. The constructor builds the runtime, then starts it at once
 * if it is already configured, or asks the user first. Start initializes the runtime, runs the
 * subclass InitRuntime hook and creates the language server from the same configs. Runtime,
 * environments and support are all served from the two fields that Start fills.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages.IronPython2.Diagnostics;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  ///   IronPython2.7 Language Implementation
  /// </summary>
  public abstract class IronPython<TCode> : Language<TCode>, IIronPython where TCode : IronPythonCode
  {
    protected IronPythonRuntime m_runtime;
    protected IronPythonLanguageServer m_langserver;

    public override LanguageIdentity Id { get; }

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers
    {
      get
      {
        // The hash-bang text specifier is yielded before the Python 2 file-extension specifiers.
        yield return TextLanguageSpecifier.HashBang;

        foreach (StorageExtensionLanguageSpecifier specifier in StorageExtensionLanguageSpecifier.Python2Specifiers)
          yield return specifier;
      }
    }

    public sealed override IRuntime Runtime => m_runtime;

    public sealed override IEnvirons Environs => m_runtime.Environs;

    public sealed override ISupport Support => m_langserver;

    public string RuntimeId { get; }

    public IronPython(string name, string taxonomy) : base()
    {
      // Id and RuntimeId share the version 2.7.12, and a subclass formats the runtime id from
      // these numbers through the abstract CreateRuntimeId.
      Id = new LanguageIdentity(name, taxonomy, new Version(2, 7, 12));
      RuntimeId = CreateRuntimeId(2, 7, 12);

      m_runtime = new IronPythonRuntime(this);
      if (m_runtime.IsConfigured)
      {
        Start();
        return;
      }

      // When the runtime is not configured, startup waits on a yes/no query. Only a yes answer
      // calls Start, and a no ends initialization with the IPY002 cancellation error.
      Status.BeginQuery(
        new QueryYesNo(
          "Initialize IronPython Runtime?",
          (q) =>
          {
            if (q.IsYes)
            {
              Start();
            }
            else
            {
              Status.EndInit("Cancelled Initializing IronPython", new RuntimeInitCancelledError("IPY002", Id));
            }
          }
        )
      );
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
      => new IronPythonModule(m_runtime, LanguageSpec.Python2, uri);

    public override LanguageSourceLibrary CreateLibrary(string name)
      => new IronPythonSourceModule(m_runtime, LanguageSpec.Python2, name);

    void Start()
    {
      try
      {
        PythonLanuageConfigs configs = new PythonLanuageConfigs();

        IronPythonStartupSteps steps = new IronPythonStartupSteps(this);
        m_runtime.InitRuntime(steps);

        // The subclass hook runs after the runtime is initialized and before the language server
        // is built, so changes it makes to configs reach configs.Server.
        InitRuntime(configs);
        m_langserver = new IronPythonLanguageServer(m_runtime, configs.Server);

        Status.EndInit();

        try
        {
          // Initialization is already reported as finished here, so a failure in this hook is only
          // logged and does not become IPY001.
          OnRuntimeReady();
        }
        catch (Exception e)
        {
          RhinoCode.Logger.Error($"Error calling OnRuntimeReady | {e}");
        }
      }
      catch (Exception e)
      {
        Status.EndInit("Error Initializing IronPython", new RuntimeInitError("IPY001", Id, e));
        RhinoCode.Logger.Error($"Error Initializing IronPython | {e.Message}\n{e.StackTrace}");
      }
    }

    protected abstract string CreateRuntimeId(int major, int minor, int patch);

    protected virtual void InitRuntime(PythonLanuageConfigs configs) { }

    protected virtual void OnRuntimeReady() { }
  }
}
