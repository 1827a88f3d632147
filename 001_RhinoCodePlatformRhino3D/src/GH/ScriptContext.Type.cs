/*
 * Runs a caller-supplied action against the compiled script instance inside an execution,
 * debugging or profiling scope, chosen by the build kind. Both WithInstance overloads first call
 * TryGetInstance, which gets the code and build kind and then asks the script for its cached
 * instance. The script recompiles that instance when the cached build or signature no longer
 * matches. The second overload also captures the script's standard output and error and returns
 * their combined text.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using RhinoCodePlatform;
using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.GH
{
  public abstract class ScriptContext<TScript, TScriptInstance> :
    ScriptContext<TScript> where TScript : Script<TScriptInstance>
    where TScriptInstance : class
  {
    public ScriptContext
      (IScriptObject scriptObject, ILibrary templates, ILibrary examples) :
      base(scriptObject, templates, examples)
    {
    }

    /// <summary>Retrieve instance of script and run on it given action.</summary>
    /// <param name="contextName"></param>
    /// <param name="action"></param>
    /// <returns>Success or failure</returns>
    public bool WithInstance(string contextName, Action<Code, TScriptInstance> action,
      bool allowDebug = true, bool swallowErrors = false)
    {
      // Returns false without running the action when there is no code or no instance; errors from
      // getting the instance are already reported unless swallowErrors is set.
      if (!TryGetInstance
            (out var buildKind, out var code, out var instance, allowDebug, swallowErrors))
        return false;

      switch (buildKind)
      {
        case BuildKind.Execute:
          var executeScript = (Script<TScriptInstance>)m_script;
          var executeContext = new ExecuteContext(contextName) { SaveCode = false };
          // Each branch of both overloads sets the same python.keepScope option on its context, so
          // the modes differ only in the kind of scope opened.
          executeContext.Options.Add("python.keepScope", true);
          // The action runs while the scope is open, and the using closes the scope afterwards.
          // Exceptions from the action are not caught here and leave this method.
          using (executeScript.ExecuteWith(executeContext))
            action(code, instance);
          break;
        case BuildKind.Debug:
          var debugScript = (Script<TScriptInstance>)m_script;
          var debugContext = new Rhino.Runtime.Code.Execution.Debugging.DebugContext(contextName) { SaveCode = false };
          debugContext.Options.Add("python.keepScope", true);
          using (debugScript.DebugWith(debugContext))
            try
            {
              action(code, instance);
            }
            catch (Exception e)
            {
              // In this overload only the debug branch catches exceptions. HandleDebugException
              // may claim the exception; otherwise it is shown on the component as a debugging
              // error.
              if (!HandleDebugException(e))
                m_component.AddExceptionMessage($"Error debugging script {code.Title}", e);
            }
          break;
        case BuildKind.Profile:
          var profileScript = (Script<TScriptInstance>)m_script;
          var profileContext = new Rhino.Runtime.Code.Execution.Profiling.ProfileContext(contextName) { SaveCode = false };
          profileContext.Options.Add("python.keepScope", true);
          // As with Execute, exceptions thrown while profiling propagate to the caller.
          using (profileScript.ProfileWith(profileContext))
            action(code, instance);

          break;
      }
      // Returns true once the action has had its chance to run, even if the debug branch caught an
      // exception.
      return true;
    }

    public bool WithInstance
      (string contextName, Action<BuildKind, ExecuteContext, Code, TScriptInstance> action,
      out string output, bool allowDebug = true, bool swallowErrors = false)
    {
      // Set first so that output is empty on every false return.
      output = string.Empty;
      if (!TryGetInstance
            (out var buildKind, out var code, out var instance, allowDebug, swallowErrors))
        return false;

      if (instance == null)
        return false;

      // Console and error streams are created for every run. A debug output stream exists only for
      // Debug builds and is null otherwise.
      ScriptStream consoleStream = new ScriptStream(ScriptEditor.StandardOutput);
      ScriptStream errorStream = new ScriptStream(ScriptEditor.StandardError);
      ScriptStream debugStream = buildKind == BuildKind.Debug ? new ScriptStream(ScriptEditor.DebugStandardOutput) : null;

      switch (buildKind)
      {
        case BuildKind.Execute:
          var executeScript = (Script<TScriptInstance>)m_script;
          var executeContext = new ExecuteContext(contextName)
          {
            OutputStream = consoleStream,
            ErrorStream = errorStream,
            SaveCode = false
          };
          executeContext.Options.Add("python.keepScope", true);
          using (var executeScope = executeScript.ExecuteWith(executeContext))
            try
            {
              // The action receives the context held by the open scope, not the local variable
              // directly.
              action(BuildKind.Execute, executeScope.Context, code, instance);
            }
            catch (Exception e)
            {
              // Unlike the first overload, all three branches here catch exceptions from the
              // action and report them on the component. The method still returns true and still
              // collects the output.
              m_component.AddExceptionMessage($"Error running script {code.Title}", e);
            }
          break;
        case BuildKind.Debug:
          var debugScript = (Script<TScriptInstance>)m_script;
          var debugContext = new Rhino.Runtime.Code.Execution.Debugging.DebugContext(contextName)
          {
            OutputStream = consoleStream,
            ErrorStream = errorStream,
            SaveCode = false,
            DebugOutputStream = debugStream,
          };
          debugContext.Options.Add("python.keepScope", true);
          using (var debugScope = debugScript.DebugWith(debugContext))
            try
            {
              action(BuildKind.Debug, debugScope.Context, code, instance);
            }
            catch (Exception e)
            {
              if (!HandleDebugException(e))
                m_component.AddExceptionMessage($"Error debugging script {code.Title}", e);
            }
          break;
        case BuildKind.Profile:
          var profileScript = (Script<TScriptInstance>)m_script;
          var profileContext = new Rhino.Runtime.Code.Execution.Profiling.ProfileContext(contextName)
          {
            OutputStream = consoleStream,
            ErrorStream = errorStream,
            SaveCode = false,
          };
          profileContext.Options.Add("python.keepScope", true);
          using (var profileScope = profileScript.ProfileWith(profileContext))
            try
            {
              action(BuildKind.Profile, profileScope.Context, code, instance);
            }
            catch (Exception e)
            {
              m_component.AddExceptionMessage($"Error profiling script {code.Title}", e);
            }

          break;
      }

      // The console text comes first and the error text directly after it, read before the streams
      // are disposed. For example, console "a\n" and error "b" give "a\nb".
      output = consoleStream.Contents + errorStream.Contents;
      consoleStream?.Dispose();
      errorStream?.Dispose();
      debugStream?.Dispose();

      return true;
    }

    #region Methods

    /// <summary>Retrieve compiled instance of the script for the current build kind.</summary>
    /// <param name="buildKind"></param>
    /// <param name="code"></param>
    /// <param name="instance"></param>
    /// <param name="allowDebug"></param>
    /// <param name="swallowErrors"></param>
    /// <returns>Success or failure. If false, instance will be null</returns>
    protected bool TryGetInstance
      (out BuildKind buildKind, out Code code, out TScriptInstance instance,
      bool allowDebug = true, bool swallowErrors = false)
    {
      // Set before anything else so that every false return leaves instance null.
      instance = null;

      if (TryGetCode(out buildKind, out code, allowDebug))
      {
        var script = (Script<TScriptInstance>)m_script;
        try
        {
          // GetInstance recompiles when the cached build kind or code signature differs from the
          // current one. For example, switching from Execute to Debug forces a new compile.
          var scriptInstance = script.GetInstance(buildKind);
          // A compile that found no type matching TScriptInstance caches a null instance, which
          // ends here as a false return.
          if (scriptInstance != null)
          {
            instance = scriptInstance;
            return true;
          }
        }
        catch (Exception e)
        {
          // With swallowErrors set, the failure is silent and only the false return signals it.
          if (!swallowErrors)
            m_component.AddExceptionMessage("Failed to get instance from script", e);
        }
      }

      return false;
    }

    #endregion
  }
}
