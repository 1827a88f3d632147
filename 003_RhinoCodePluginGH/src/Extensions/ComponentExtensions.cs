/*
 * Estimates how many times a Grasshopper component will run its solution, based on the access kind
 * and data tree shape of its input parameters. The public overload takes each input's volatile
 * data and access mode, and the private overload does the counting.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace RhinoCodePluginGH.Extensions
{
  public static class ComponentExtensions
  {
    /// <summary>
    /// Test method for predicting iteration cound (need to accommodate for graft / repeat dehaviors of input params)..
    /// </summary>
    public static int IterationGuesstimate(this GH_Component component)
    {
      (IGH_Structure, GH_ParamAccess)[] inputs = new (IGH_Structure, GH_ParamAccess)[component.Params.Input.Count];
      for (int i = 0; i < inputs.Length; i++)
      {
        inputs[i] = (component.Params.Input[i].VolatileData, component.Params.Input[i].Access);
      }

      return IterationGuesstimate(inputs);
    }

    /// <summary>
    /// Estimate from (data, access) pairs. With no item or list inputs the result is 1. With only
    /// list and tree inputs it is the largest branch count among the list inputs. Otherwise it
    /// sums, over the branch indices of the largest non-tree input, the biggest item count found in
    /// the item inputs at that branch.
    /// </summary>
    private static int IterationGuesstimate(params (IGH_Structure, GH_ParamAccess)[] inputs)
    {
      int itemCount = 0;
      int listCount = 0;
      int treeCount = 0;
      foreach ((_, GH_ParamAccess access) in inputs)
      {
        switch (access)
        {
          case GH_ParamAccess.item:
            itemCount++;
            break;
          case GH_ParamAccess.list:
            listCount++;
            break;
          case GH_ParamAccess.tree:
            treeCount++;
            break;
        }
      }
      if (itemCount == 0 && listCount == 0)
      {
        return 1;
      }

      if (itemCount == 0)
      {
        // no item count, what's max branch count
        int maxBranchCount = 0;
        foreach ((IGH_Structure data, GH_ParamAccess access) in inputs)
        {
          if (access == GH_ParamAccess.list)
          {
            maxBranchCount = Math.Max(maxBranchCount, data.PathCount);
          }
        }
        return maxBranchCount;
      }

      int maxPathCount = 0;
      foreach ((IGH_Structure data, GH_ParamAccess access) in inputs)
      {
        if (access != GH_ParamAccess.tree)
        {
          maxPathCount = Math.Max(maxPathCount, data.PathCount);
        }
      }

      int iterationCount = 0;
      // Worked example: item input A has branches of 3 and 5 items, and item input B has one
      // branch of 4 items, so maxPathCount is 2. At branch 0 the count is max(1, 3, 4) = 4. At
      // branch 1, A gives 5 and B reuses its last branch with 4, so the count is 5. The total is
      // 9.
      for (int branchIndex = 0; branchIndex < maxPathCount; branchIndex++)
      {
        int branchCount = 1;
        foreach ((IGH_Structure data, GH_ParamAccess access) in inputs)
        {
          if (access == GH_ParamAccess.item && data.PathCount > 0)
          {
            // An input with fewer branches than branchIndex reuses its last branch, so shorter
            // trees still count toward later branch indices.
            var branch = data.get_Branch(Math.Min(branchIndex, data.PathCount - 1));
            branchCount = Math.Max(branchCount, branch.Count);
          }
        }
        iterationCount += branchCount;
      }

      // The result is at least 1, even when every non-tree input has no branches.
      return Math.Max(iterationCount, 1);
    }
  }
}
