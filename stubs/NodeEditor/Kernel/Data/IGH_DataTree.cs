// Stands in for the node editor's Grasshopper.Kernel.Data.IGH_DataTree: a tree of plain values of any item type.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Data
{
  public interface IGH_DataTree
  {
    IList<GH_Path> Paths { get; }
    int BranchCount { get; }
    int DataCount { get; }
    System.Collections.IList Branch(GH_Path path);
  }
}
