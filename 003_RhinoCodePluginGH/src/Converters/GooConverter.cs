/*
 * Unwraps Grasshopper goo into the value its ScriptVariable returns and passes anything else
 * through, and Cast always succeeds.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code.Execution;
using System;

namespace RhinoCodePluginGH.Converters
{
  public class GooConverter : ParamValueConverter, IGH_TypeHint
  {
    public string TypeName => Name;
    public Guid HintID => Id;
    public override Type TargetType { get; } = typeof(object);

    public GooConverter() : base(new Guid("6A184B65-BAA3-42d1-A548-3915B401DE53"), "Grasshopper", "No Type Hint", "No conversion") { }

    public override bool Cast(object data, out object target)
    {
      //if data is wrapped goo, unwrap it
      var temp = data;
      // Only IGH_Goo instances are unwrapped; any other value reaches target as the same object.
      if (data is IGH_Goo goo)
        temp = goo.ScriptVariable();
      target = temp;
      return true;
    }
  }
}
