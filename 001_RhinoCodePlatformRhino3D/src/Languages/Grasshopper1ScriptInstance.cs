/*
 * Gives script classes a base that is driven through a RunContext. The invoke method pulls the
 * host component and data access out of the context and calls the subclass's non-public RunScript
 * by reflection, passing visible inputs and then visible outputs. It then copies the output slots
 * back into the context. Print and Reflect write to the console, and AddRuntimeMessage forwards to
 * the host component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Grasshopper.Kernel;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public class Grasshopper1ScriptInstance : GH_ScriptInstance
  {
    private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;

    public virtual void Print(string text)
    {
      Console.WriteLine(text);
    }

    public virtual void Print(string format, params object[] args)
    {
      Console.WriteLine(string.Format(format, args));
    }

    public virtual void Reflect(object obj)
    {
      Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj));
    }

    public virtual void Reflect(object obj, string method_name)
    {
      Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj, method_name));
    }

    public Grasshopper1ScriptInstance() { Initialize(); }

    /// <summary>
    /// Sealed and empty, so subclasses cannot run through this overload; the RunContext overload
    /// does the work.
    /// </summary>
    public sealed override void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration,
      List<object> inputs, IGH_DataAccess DA)
    {
    }

    public virtual void InvokeRunScript(RunContext context, Rhino.Runtime.Code.Code code)
    {
      Component = context.Inputs.Get<GH_Component>("__gh_component__");
      GrasshopperDocument = Component.OnPingDocument();
      Iteration = context.Inputs.Get<IGH_DataAccess>("__gh_dataAccess__").Iteration;
      RhinoDocument = Rhino.RhinoDoc.ActiveDoc;
      // Only non-public instance methods are searched. Without a RunScript, the call returns after
      // the fields above are set.
      MethodInfo methodInfo = GetType().GetMethod("RunScript", FLAGS);
      if (methodInfo is null) return;

      var arguments = new List<object>();
      // acc counts the visible inputs, so it marks where the output arguments begin in the array.
      int acc = 0;
      foreach (var p in code.Inputs.OfType<ScriptParam>())
      {
        if (p.IsHidden)
          continue;

        if (context.Inputs.TryGet(p, out object val))
          arguments.Add(val);
        else
          arguments.Add(p.ValueType.DefaultValue);

        acc++;
      }

      foreach (var p in code.Outputs.OfType<ScriptParam>())
      {
        if (p.IsHidden)
          continue;

        if (context.Outputs.TryGet(p, out object val))
          arguments.Add(val);
        else
          arguments.Add(p.ValueType.DefaultValue);
      }

      object[] args = arguments.ToArray();
      // Invoke writes by-reference parameter values back into args, which is why the outputs are
      // read from this same array.
      methodInfo.Invoke(this, args);

      int acc2 = 0;
      // This loop skips hidden outputs, matching the order in which output arguments were added.
      foreach (var item in code.Outputs.OfType<ScriptParam>())
      {
        if (item.IsHidden)
          continue;

        // Example: two visible inputs, one hidden input and two visible outputs give acc 2, so the
        // outputs are read from args[2] and args[3].
        context.Outputs.Set(item, args[acc + acc2]);
        acc2++;
      }
    }

    public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
    {
      Component?.AddRuntimeMessage(level, text);
    }

    /// <summary>Safely dispose of this instance.</summary>
    public void InvokeDispose()
    {
      Dispose();
      GC.SuppressFinalize(this);
    }

    protected virtual void Initialize() { }
    protected virtual void Dispose() { }
    
    public Rhino.RhinoDoc RhinoDocument;
    public GH_Document GrasshopperDocument;
    public IGH_Component Component;
    public int Iteration;
  }
}
