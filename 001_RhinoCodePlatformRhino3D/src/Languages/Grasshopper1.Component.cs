/*
 * Helpers for a Grasshopper component: three preview helpers that compute a clip box and draw
 * wires and meshes, and an estimate of how many solve iterations the component's input data will
 * cause. The preview helpers walk the component's parameters with the same filter. They skip input
 * parameters whose data is not local, and any parameter that cannot preview or is hidden. The
 * estimate pairs each input's volatile data with its access mode and then picks a counting rule
 * based on which modes are present.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.Languages;

public static class Grasshopper1Extensions_Component
{
  /// <summary>
  /// Get a unified clipping box for a component's input preview objects.
  /// </summary>
  public static BoundingBox GetClipBox(
    this GH_Component component)
  {
    var clipBox = BoundingBox.Empty;

    foreach (var param in component.Params)
    {
      // Output parameters always pass this check. An input passes only when its DataType is local.
      if (param.Kind == GH_ParamKind.input
        && param.DataType != GH_ParamData.local)
        continue;

      if (param is not IGH_PreviewObject preview
        || !preview.IsPreviewCapable || preview.Hidden)
        continue;

      // The box grows from Empty. If no parameter qualifies, the result stays BoundingBox.Empty.
      clipBox.Union(preview.ClippingBox);
    }

    return clipBox;
  }

  /// <summary>
  /// Draw all wires for a component's input preview objects.
  /// </summary>
  public static void DrawViewportWires(
    this GH_Component component,
    IGH_PreviewArgs args)
  {
    foreach (var param in component.Params)
    {
      if (param.Kind == GH_ParamKind.input
        && param.DataType != GH_ParamData.local)
        continue;

      if (param is not IGH_PreviewObject preview
        || !preview.IsPreviewCapable || preview.Hidden)
        continue;

      preview.DrawViewportWires(args);
    }
  }

  /// <summary>
  /// Draw all geometry for a component's input preview objects.
  /// </summary>
  public static void DrawViewportMeshes(
    this GH_Component component,
    IGH_PreviewArgs args)
  {
    foreach (var param in component.Params)
    {
      if (param.Kind == GH_ParamKind.input
        && param.DataType != GH_ParamData.local)
        continue;

      if (param is not IGH_PreviewObject preview
        || !preview.IsPreviewCapable || preview.Hidden)
        continue;

      preview.DrawViewportMeshes(args);
    }
  }

  public static int IterationGuesstimate(this GH_Component component)
  {
    // collect inputs with their sources and access modes
    (IGH_Structure, GH_ParamAccess)[] inputs
      = new (IGH_Structure, GH_ParamAccess)[component.Params.Input.Count];
    for (int i = 0; i < inputs.Length; ++i)
    {
      inputs[i] = (component.Params.Input[i].VolatileData, component.Params.Input[i].Access);
    }

    return IterationGuesstimate(inputs);
  }

  /// <summary>
  /// Only tree inputs, or no inputs at all, gives 1. No item inputs gives the largest branch count
  /// among list inputs. Otherwise the largest item branch is summed for each branch index.
  /// </summary>
  private static int IterationGuesstimate(
    params (IGH_Structure source, GH_ParamAccess access)[] inputs)
  {
    // count up input parameter modes
    int itemCount = 0;
    int listCount = 0;
    int treeCount = 0;

    foreach ((_, GH_ParamAccess access) in inputs)
    {
      switch (access)
      {
        case GH_ParamAccess.item:
          itemCount += 1;
          break;
        case GH_ParamAccess.list:
          listCount += 1;
          break;
        case GH_ParamAccess.tree:
          treeCount += 1;
          break;
      }
    }

    // run once if there are only tree inputs
    if ((itemCount == 0) && (listCount == 0))
    {
      return 1;
    }

    // run as many times as required for the longest list input parameter
    if (itemCount == 0)
    {
      // List inputs with 3 and 5 branches give 5. If every list input has no branches this returns
      // 0, because this early return is not floored at 1.
      int maxListPartitions = 0;

      foreach ((IGH_Structure? structure, GH_ParamAccess access) in inputs)
      {
        if (access == GH_ParamAccess.list)
          maxListPartitions = Math.Max(maxListPartitions, structure.PathCount);
      }

      return maxListPartitions;
    }

    // Both item and list inputs set the number of branch indices to walk, while tree inputs are
    // ignored.
    int maxItemPartitions = 0;
    foreach ((IGH_Structure structure, GH_ParamAccess access) in inputs)
    {
      if (access == GH_ParamAccess.tree)
        continue;

      maxItemPartitions = Math.Max(maxItemPartitions, structure.PathCount);
    }

    int dataCount = 0;

    // Example: item input A has branches of 2 and 4 items, and item input B has one branch of 3.
    // That gives two iterations. Iteration 0 yields max(1,2,3) = 3. Iteration 1 yields max(1,4,3)
    // = 4, because B reuses its last branch. The total is 7.
    for (int iteration = 0; iteration < maxItemPartitions; iteration++)
    {
      // Starting at 1 makes an empty branch still count as one iteration.
      int listSize = 1;
      foreach ((IGH_Structure? structure, GH_ParamAccess access) in inputs)
      {
        // List inputs add to the branch count above but not to the item count here. Inputs with no
        // branches are skipped so the index below cannot become -1.
        if (access != GH_ParamAccess.item || structure.PathCount <= 0)
          continue;

        var innerList = structure.get_Branch(Math.Min(iteration, structure.PathCount - 1));
        listSize = Math.Max(listSize, innerList.Count);
      }

      dataCount += listSize;
    }

    // The result is floored at 1, so an item-mode component is estimated to run at least once.
    return Math.Max(dataCount, 1);
  }
}
