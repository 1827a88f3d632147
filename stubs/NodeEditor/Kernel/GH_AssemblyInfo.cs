// Stands in for the node editor's Grasshopper.Kernel.GH_AssemblyInfo: the identity a component library declares.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
  public abstract class GH_AssemblyInfo
  {
    public virtual string Name => null;
    public virtual Guid Id => Guid.Empty;
    public virtual string Description => null;
    public virtual Bitmap Icon => null;
    public virtual string Version => null;
    public virtual string AuthorName => null;
    public virtual string AuthorContact => null;
    public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
  }
}
