using System;
using Grasshopper;
using Grasshopper.Kernel;

namespace RhinoCodePluginGH
{
  public sealed class AssemblyInfo : GH_AssemblyInfo
  {
    public override string Name
      => @"RhinoCodePluginGH";

    public override Guid Id
      => new Guid(@"066d0a87-236f-4eae-a0f4-9e42f5327962");
  }
}
