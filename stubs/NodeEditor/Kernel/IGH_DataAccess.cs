// Stands in for the node editor's Grasshopper.Kernel.IGH_DataAccess: what a component reads and writes during one iteration of its solution.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public interface IGH_DataAccess
  {
    int Iteration { get; }
    void DisableGapLogic(int paramIndex);
    bool GetData<T>(int index, ref T destination);
    bool GetDataList<T>(int index, List<T> list);
    bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
    bool SetData(int paramIndex, object data);
    bool SetDataList(int paramIndex, IEnumerable data);
    bool SetDataTree(int paramIndex, IGH_Structure tree);
    bool SetDataTree(int paramIndex, IGH_DataTree tree);
  }
}
