/*
 * Converts a GH_Structure of goo values into a DataTree typed by the item converter's target type,
 * keeping every branch path. The constructor builds the list type, tree type and AddRange method
 * once through reflection, and every Cast reuses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public class Grasshopper1TreeConverter : ParamValueCollectionConverter
  {
    readonly Type _itemsEnumType;
    readonly Type _itemsType;
    readonly Type _treeType;
    readonly MethodInfo _treeAddRange;

    public Grasshopper1TreeConverter(IParamValueConverter itemConverter) :
      base(itemConverter,
        new Guid("177A0E74-11DD-421D-8214-BEA5E2757B22"),
        "Data Structures", "Tree Converter",
        "Converts tree of values using given item converter")
    {
      _itemsEnumType = typeof(IEnumerable<>).MakeGenericType(TargetType);
      _itemsType = typeof(List<>).MakeGenericType(TargetType);
      _treeType = typeof(DataTree<>).MakeGenericType(TargetType);

      // AddRange is looked up with an IEnumerable of the target type plus a GH_Path, which matches
      // the list built for each branch.
      _treeAddRange = _treeType.GetMethod
        ("AddRange", new[] { _itemsEnumType, typeof(GH_Path) });
    }

    public override bool Cast(object data, out object target)
    {
      if (data is GH_Structure<IGH_Goo> tree)
      {
        var targetTree = (IGH_DataTree)Activator.CreateInstance(_treeType);

        for (int i = 0; i < tree.PathCount; i++)
        {
          var branchPath = tree.get_Path(i);
          var items = (IList)Activator.CreateInstance(_itemsType);
          foreach (var d in tree.Branches[i])
          {
            // Each item is unwrapped to its script variable and passed to the item converter
            // first. If that fails, the raw goo is kept when it already fits the target type.
            // Otherwise a default value (0 for int) or null is added, so each branch keeps its
            // item count.
            var var = d?.ScriptVariable();

            // try convert script variable through item converter first
            // if failed then just add data as they are to our items
            if (d != null && ValueConverter.Cast(var, out var cast)) 
              items.Add(cast);
            else items.Add(TargetType.IsInstanceOfType(d) ? d
              : (TargetType.IsValueType ? Activator.CreateInstance(TargetType) : null));
          }
          _treeAddRange.Invoke(targetTree, new object[] { items, branchPath });
        }

        target = targetTree;
        return true;
      }
      target = null;
      return false;
    }
  }
}
