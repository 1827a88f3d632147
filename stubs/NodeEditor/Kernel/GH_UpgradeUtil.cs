// Stands in for the node editor's Grasshopper.Kernel.GH_UpgradeUtil: puts a new component in the place of an old one.
using System;
using System.Linq;
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Kernel
{
  public static class GH_UpgradeUtil
  {
    /// <summary>
    /// The new component takes the old one's place in its document, with its nickname and the nicknames, access and
    /// set data of the parameters at the same positions; false when the old one is in no document.
    /// </summary>
    public static bool SwapComponents(IGH_Component oldComponent, IGH_Component newComponent)
    {
      var document = oldComponent.OnPingDocument();
      if (document == null)
        return false;
      newComponent.NickName = oldComponent.NickName;
      CopyParams(oldComponent.Params.Input, newComponent.Params.Input);
      CopyParams(oldComponent.Params.Output, newComponent.Params.Output);
      int index = document.Objects.IndexOf(oldComponent);
      document.RemoveObject(oldComponent, false);
      document.AddObject(newComponent, false, index);
      return true;
    }

    static void CopyParams(System.Collections.Generic.List<IGH_Param> from, System.Collections.Generic.List<IGH_Param> to)
    {
      for (int i = 0; i < Math.Min(from.Count, to.Count); i++)
      {
        to[i].NickName = from[i].NickName;
        to[i].Access = from[i].Access;
        if (from[i] is GH_Param<Types.IGH_Goo> source && to[i] is GH_Param<Types.IGH_Goo> target)
        {
          target.PersistentData.Clear();
          foreach (var path in source.PersistentData.Paths)
            target.PersistentData.AppendRange(source.PersistentData.get_Branch(path), path);
          if (source is Param_ScriptVariable sourceVariable && target is Param_ScriptVariable targetVariable && sourceVariable.TypeHint != null)
            targetVariable.TypeHint = targetVariable.Hints.FirstOrDefault(h => h.GetType() == sourceVariable.TypeHint.GetType()) ?? sourceVariable.TypeHint;
        }
      }
    }
  }
}
