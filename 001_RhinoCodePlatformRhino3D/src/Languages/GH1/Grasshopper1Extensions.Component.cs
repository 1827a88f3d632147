using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1 {
  /// <summary>
  /// A set of static extension methods for extending Grasshopper components.
  /// </summary>
  public static class Grasshopper1Extensions_Component
  {
    #region Preview

    /// <summary>
    /// Gets the combined World Axis Aligned Bounding Box for all volatile data in all preview capable parameters.
    /// Output parameters are only used when they hold remote data.
    /// </summary>
    /// <returns>A new bounding box containing all clipping boxes.</returns>
    public static BoundingBox GetClipBox(this GH_Component component)
    {
      var box = BoundingBox.Empty;

      // Go through all parameters and extract their visible clipping boxes.
      foreach (IGH_Param param in component.Params)
      {
        // Outputs are counted only when they hold remote data. Inputs and remote outputs count
        // when they are preview capable and not hidden.
        if (param.Kind == GH_ParamKind.output && param.DataType != GH_ParamData.remote)
          continue;

        if (!(param is IGH_PreviewObject previewObject)) continue;
        if (!previewObject.IsPreviewCapable) continue;
        if (previewObject.Hidden) continue;
        // Params that are skipped leave the box Empty; with no qualifying param, an Empty box is
        // returned.
        box.Union(previewObject.ClippingBox);
      }

      return box;
    }

    /// <summary>
    /// Draws the wires of all previewable parameters.
    ///
    /// Preview is done in the following order : 
    /// <para>- NOT Hidden</para>
    /// <para>- IS preview capable.</para>
    /// <para>- Not GH_ParamKind.output without GH_ParamData.remote</para>
    /// </summary>
    /// <param name="component">The component to preview</param>
    /// <param name="args">Preview arguments</param>
    public static void DrawViewportWires(this GH_Component component, IGH_PreviewArgs args)
    {
      // Go through all preview-capable parameters and draw their wires.
      foreach (IGH_Param param in component.Params)
      {
        // Same filter as GetClipBox, so the drawn wires match the clipping box.
        if (param.Kind == GH_ParamKind.output && param.DataType != GH_ParamData.remote)
          continue;

        if (!(param is IGH_PreviewObject previewObject)) continue;
        if (!previewObject.IsPreviewCapable) continue;
        if (previewObject.Hidden) continue;
        previewObject.DrawViewportWires(args);
      }
    }

    /// <summary>
    /// Draws the meshes of all preview capable parameters.
    ///
    /// Preview is done in the following order : 
    /// <para>- NOT Hidden</para>
    /// <para>- IS preview capable.</para>
    /// <para>- Not GH_ParamKind.output without GH_ParamData.remote</para>
    /// </summary>
    /// <param name="component">The component to preview</param>
    /// <param name="args">Preview arguments</param>
    public static void DrawViewportMeshes(this GH_Component component, IGH_PreviewArgs args)
    {
      // Go through all preview-capable parameters and draw their meshes.
      foreach (IGH_Param param in component.Params)
      {
        // Same filter as GetClipBox, so the drawn meshes match the clipping box.
        if (param.Kind == GH_ParamKind.output && param.DataType != GH_ParamData.remote)
          continue;

        if (!(param is IGH_PreviewObject previewObject)) continue;
        if (!previewObject.IsPreviewCapable) continue;
        if (previewObject.Hidden) continue;
        previewObject.DrawViewportMeshes(args);
      }
    }

    #endregion
    #region Iteration managment
    /// <summary>
    /// Gets an indication of how many times this component is going to be invoked
    /// based on its current inputs. The loop associater algorithm is replicated.
    /// </summary>
    public static int IterationGuesstimate(this GH_Component component)
    {
      // Each input is paired with its volatile data and access mode, in input order.
      var inputs = new (IGH_Structure, GH_ParamAccess)[component.Params.Input.Count];
      for (int i = 0; i < inputs.Length; ++i)
        inputs[i] = (component.Params.Input[i].VolatileData, component.Params.Input[i].Access);

      return IterationGuesstimate(inputs);
    }
    private static int IterationGuesstimate(params (IGH_Structure, GH_ParamAccess)[] inputs)
    {
      int nitem = 0;
      int ntree = 0;
      int nlist = 0;
      foreach((_, var item) in inputs)
      {
        switch(item)
        {
          case GH_ParamAccess.item: nitem++; break;
          case GH_ParamAccess.tree: ntree++; break;
          case GH_ParamAccess.list: nlist++; break;
        }
      }
      // With only tree inputs, or no inputs at all, the component solves once.
      if(nitem == 0 && nlist == 0) // only trees
        return 1;

      // With no item inputs, there is one iteration per branch of the longest list input; tree
      // inputs are ignored. If every list input is empty, the result is 0.
      if (nitem == 0) // lists and/or trees
      {
        int maxBranch = 0;
        foreach ((var tree, var item) in inputs)
        {
          if (item != GH_ParamAccess.list)
            continue;
          maxBranch = Math.Max(maxBranch, tree.PathCount);
        }
        return maxBranch;
      }

      // With item inputs present, the path count comes from item and list inputs; tree inputs
      // never drive the loop.
      int maxPath = 0;
      foreach ((var tree, var item) in inputs)
      {
        if (item == GH_ParamAccess.tree)
          continue;

        maxPath = Math.Max(maxPath, tree.PathCount);
      }

      int iter = 0;
      for (int p = 0; p < maxPath; ++p)
      {
        // Each path costs at least one iteration, even when every item branch is empty. List
        // inputs never raise this count.
        int m = 1;
        foreach ((var tree, var item) in inputs)
        {
          if (item != GH_ParamAccess.item)
            continue;
          // Empty item inputs are skipped, so get_Branch is never called with index -1.
          if (tree.PathCount == 0)
            continue;
          // A shorter input keeps reusing its last branch. For example, item A has branches of 3
          // and 1 items and list B has 2 paths: path 0 gives 3 and path 1 gives 1, for 4
          // iterations in total.
          var list = tree.get_Branch(Math.Min(p, tree.PathCount - 1));
          m = Math.Max(m, list.Count);
        }
        iter += m;
      }
      // The item case never reports fewer than one iteration.
      return Math.Max(iter, 1);
    }
    #endregion
  }
}
