/*
 * Base class for compiled script instances run inside a Grasshopper component. InvokeRunScript
 * reads the component and data access from the run context, then finds a non-public instance
 * RunScript method by reflection. It calls that method with the visible inputs followed by the
 * visible outputs, and copies the output arguments back into the context. Print and Reflect write
 * to the console.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Runtime.Code.Execution;
using System.Linq;
using System.Windows.Forms;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

public class Grasshopper1ScriptInstance : GH_ScriptInstance
{
  private const BindingFlags FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;

  public RhinoDoc RhinoDocument;
  public GH_Document GrasshopperDocument;
  public IGH_Component Component;
  public int Iteration;

  public virtual void Print(string text) => Console.WriteLine(text);
  public virtual void Print(string format, params object[] args) => Console.WriteLine(string.Format(format, args));
  public virtual void Reflect(object obj) => Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj));
  public virtual void Reflect(object obj, string method_name) => Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj, method_name));

  public Grasshopper1ScriptInstance() : base()
  {
    Initialize();
  }

  /// <summary>
  /// The legacy entry point is sealed and empty, so subclasses run only through the RunContext
  /// overload.
  /// </summary>
  public sealed override void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA) { }

  public virtual void InvokeRunScript(RunContext context, Rhino.Runtime.Code.Code code)
  {
    // The component and data access come from context inputs stored under these fixed keys.
    Component = context.Inputs.Get<GH_Component>("__gh_component__");
    GrasshopperDocument = (Component as IGH_DocumentObject).OnPingDocument();
    Iteration = context.Inputs.Get<IGH_DataAccess>("__gh_dataAccess__").Iteration;
    RhinoDocument = RhinoDoc.ActiveDoc;

    // Without a RunScript method, the call does nothing.
    if (GetType().GetMethod("RunScript", FLAGS) is not MethodInfo method)
      return;

    List<object> parameters = [];

    // Counts the visible inputs, which is the index where the output arguments begin in args.
    int itemOffset = 0;

    foreach (ScriptParam p in code.Inputs.OfType<ScriptParam>())
    {
      if (p.IsHidden)
        continue;

      if (context.Inputs.TryGet(p, out object value))
        parameters.Add(value);
      else
        parameters.Add(p.ValueType.DefaultValue);

      itemOffset++;
    }

    foreach (ScriptParam p in code.Outputs.OfType<ScriptParam>())
    {
      if (p.IsHidden)
        continue;

      if (context.Outputs.TryGet(p, out object value))
        parameters.Add(value);
      else
        parameters.Add(p.ValueType.DefaultValue);
    }

    object[] args = [.. parameters];
    // Reflection writes by-ref and out arguments back into args, which is why the array is read
    // again below. With 2 visible inputs, the first visible output is args[2].
    method.Invoke(this, args);
    int p1 = 0;
    foreach (ScriptParam p in code.Outputs.OfType<ScriptParam>())
    {
      // This reads back values RunScript wrote into the output arguments. Hidden outputs are skipped
      // since args does not include them.
      if (p.IsHidden)
        continue;

      context.Outputs.Set(p, args[itemOffset + p1], shared: true, outputToScope: true);
      p1++;
    }
  }

  public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

  /// <summary>
  /// The message is dropped when Component is not an IGH_ActiveObject.
  /// </summary>
  public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
  {
    (Component as IGH_ActiveObject)?.AddRuntimeMessage(level, text);
  }

  /// <summary>
  /// Calls the overridable Dispose and suppresses finalization.
  /// </summary>
  public void InvokeDispose()
  {
    Dispose();
    GC.SuppressFinalize(this);
  }

  protected virtual void Initialize() { }

  protected virtual void Dispose() { }
}
